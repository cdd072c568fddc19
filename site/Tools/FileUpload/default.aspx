<%@ Page Language="C#" Inherits="PrilaRio.Tools.FileUpload.Default" %>
