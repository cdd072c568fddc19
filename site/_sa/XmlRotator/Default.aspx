<%@ Page Language="C#" Inherits="NorlaVia._SA.XmlRotator.Default" %>
<form id="form1" runat="server"></form>
