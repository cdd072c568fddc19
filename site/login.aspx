<%@ Page Language="C#" Inherits="PrilaRio.Login" %>
