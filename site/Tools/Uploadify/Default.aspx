<%@ Page Language="C#" Inherits="PrilaRio.Tools.Uploadify.Default" %>
