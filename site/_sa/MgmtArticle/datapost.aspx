<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtArticle.DataPost" ValidateRequest="false" %>
