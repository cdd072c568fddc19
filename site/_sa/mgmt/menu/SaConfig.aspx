<%@ Page Language="C#" Inherits="NorlaVia._Sa.Mgmt.Menu.SaConfig" %>
<form id="form1" runat="server"></form>
