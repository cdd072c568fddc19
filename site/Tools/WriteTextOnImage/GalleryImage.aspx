<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.GalleryImage" %>
<% GalleryDirectory(); %>
