<%@ Page Language="C#" Inherits="PrilaRio.OAuth.QZone.Get_Request_Token" %>
