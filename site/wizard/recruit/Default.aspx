<%@ Page Language="C#" Inherits="NorlaVia.Wizard.Recruit.Default" %>
