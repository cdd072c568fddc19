<%@ Page Language="C#" Inherits="PrilaRio.Module.Services.Details" %>
