<%@ Page Language="C#" Inherits="PrilaRio.Module.FleaMarket.Default" %>
