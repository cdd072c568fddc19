<%@ Page Language="C#" Inherits="NorlaVia.Tools.SMSReceiver.GetSMSReceiverCode" %>
<% ShowSMSReceiverCode(); %>
