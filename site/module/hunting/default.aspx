<%@ Page Language="C#" Inherits="PrilaRio.Module.Hunting.Default" %>
