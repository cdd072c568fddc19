<%@ Page Language="C#" Inherits="NorlaVia._SU.Users.UpdatePassword" %>
