<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtPartners.DataList" %>
