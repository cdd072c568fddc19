<%@ Page Language="C#" Inherits="PrilaRio.Module.Realty.Details" %>
