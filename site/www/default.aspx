<%@ Page Language="C#" Inherits="NorlaVia.WebPageBaseClass" %>
