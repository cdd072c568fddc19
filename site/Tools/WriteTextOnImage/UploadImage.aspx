<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.UploadImage" %>
<form id="uploadForm" runat="server" enctype="multipart/form-data">
<input type="file" id="uploadFile" runat="server" /> <input type="submit" value="上传图片" />
</form>
<script type="text/javascript">
var p = window.parent;
if (!p.asyncCompleted) p.asyncCompleted = function (src, message) { if (src) location.href = src; else alert(message); };
<%= UploadNotifyJavaScript %>
</script>
