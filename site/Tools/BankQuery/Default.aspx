<%@ Page Language="C#" Inherits="NorlaVia.Tools.BankQuery.Default" %>
