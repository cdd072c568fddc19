<%@ Page Language="C#" Inherits="PrilaRio.MapAbc" %>
