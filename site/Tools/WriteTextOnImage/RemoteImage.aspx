<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.RemoteImage" %>
