<%@ Page Language="C#" Inherits="PrilaRio.Wizard.CustomErrors" %>
