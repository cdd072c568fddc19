<%@ Page Language="C#" Inherits="NorlaVia._SA.Mgmt.Menu.SuConfig" %>
<form id="form1" runat="server"></form>
