<%@ Page Language="C#" Inherits="NorlaVia.Wizard.UploadFiles.Default" %>
