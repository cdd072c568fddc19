<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtCitySelects.Default" %>
