<%@ Page Language="C#" Inherits="NorlaVia._Sa.Mgmt.Menu.SaConfig" %>
