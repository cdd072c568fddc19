<%@ Page Language="C#" Inherits="PrilaRio.Module.Company.Details" %>
