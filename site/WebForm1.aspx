<%@ Page Language="C#" Inherits="NorlaVia.WebForm1" %>
<form id="form1" runat="server">
<% Pagination(); %>
</form>
