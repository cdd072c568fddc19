<%@ Page Language="C#" Inherits="PrilaRio.Module.Wizard.CitySelects" %>
