<%@ Page Language="C#" Inherits="NorlaVia.Tools.ServerExplorer.Default" %>
