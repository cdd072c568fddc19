<%@ Page Language="C#" Inherits="PrilaRio.Module.FleaMarket.Details" %>
