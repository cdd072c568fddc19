<%@ Page Language="C#" Inherits="PrilaRio.Tools.IPSearch.Default" %>
