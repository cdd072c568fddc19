<%@ Page Language="C#" Inherits="PrilaRio.Module.Article.Default" %>
