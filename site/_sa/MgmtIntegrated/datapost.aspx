<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtIntegrated.DataPost" ValidateRequest="false" %>
