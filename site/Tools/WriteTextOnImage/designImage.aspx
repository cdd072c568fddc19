<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.DesignImage" %>
