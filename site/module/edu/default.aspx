<%@ Page Language="C#" Inherits="PrilaRio.Module.Edu.Default" %>
