<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtDatabase.Access" %>
