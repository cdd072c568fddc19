<%@ Page Language="C#" Inherits="NorlaVia._SA.Mgmt.Menu.SuConfig" %>
