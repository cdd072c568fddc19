<%@ Page Language="C#" Inherits="NorlaVia.Wizard.Hunting.Default" %>
