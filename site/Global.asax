<%@ Application Language="C#" Inherits="PrilaRio.Global" %>
