<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtArticle.DataList" %>
