<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtLogFiles.Default" %>
