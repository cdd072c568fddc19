<%@ Page Language="C#" Inherits="PrilaRio.Module.Vehicle.Details" %>
