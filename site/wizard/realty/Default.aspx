<%@ Page Language="C#" Inherits="NorlaVia.Wizard.Realty.Default" %>
