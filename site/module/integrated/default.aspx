<%@ Page Language="C#" Inherits="PrilaRio.Module.Integrated.Default" %>
