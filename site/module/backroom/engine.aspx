<%@ Page Language="C#" Inherits="PrilaRio.Module.Backroom.Engine" %>
