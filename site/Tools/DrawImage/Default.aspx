<%@ Page Language="C#" Inherits="PrilaRio.Tools.DrawImage.Default" %>
