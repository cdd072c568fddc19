<%@ Page Language="C#" Inherits="PrilaRio.Module.Recruit.Details" %>
