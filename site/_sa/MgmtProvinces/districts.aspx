<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtProvinces.Districts" %>
