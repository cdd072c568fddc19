<%@ Page Language="C#" Inherits="PrilaRio.Tools.ServerExplorer" %>
