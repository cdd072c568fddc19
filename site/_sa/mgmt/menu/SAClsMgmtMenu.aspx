<%@ Page Language="C#" Inherits="PrilaRio._SA.Mgmt.Menu.SAClsMgmtMenuBaseClass" %>
