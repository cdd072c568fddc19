<%@ Page Language="C#" Inherits="PrilaRio.Module.Hunting.Details" %>
