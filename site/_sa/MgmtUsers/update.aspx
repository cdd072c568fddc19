<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtUsers.Update" %>
