<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtAccessData.Post" %>
