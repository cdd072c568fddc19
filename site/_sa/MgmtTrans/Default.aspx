<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtTrans.Default" %>
