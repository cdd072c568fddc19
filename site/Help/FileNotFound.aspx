<%@ Page Language="C#" Inherits="NorlaVia.Help.FileNotFound" %>
