<%@ Page Language="C#" Inherits="PrilaRio.WebPageBaseClass" %>
