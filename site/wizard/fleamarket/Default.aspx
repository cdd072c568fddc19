<%@ Page Language="C#" Inherits="NorlaVia.Wizard.Fleamarket.Default" %>
