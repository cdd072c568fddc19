<%@ Page Language="C#" Inherits="NorlaVia._SU.Default" %>
