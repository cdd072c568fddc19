<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtPartners.Default" %>
