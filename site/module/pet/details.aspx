<%@ Page Language="C#" Inherits="PrilaRio.Module.Pet.Details" %>
