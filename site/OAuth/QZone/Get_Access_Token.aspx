<%@ Page Language="C#" Inherits="PrilaRio.OAuth.QZone.Get_Access_Token" %>
