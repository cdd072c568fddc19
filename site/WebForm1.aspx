<%@ Page Language="C#" Inherits="NorlaVia.WebForm1" %>
