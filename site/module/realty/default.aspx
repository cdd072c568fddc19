<%@ Page Language="C#" Inherits="PrilaRio.Module.Realty.Default" %>
