<%@ Page Language="C#" Inherits="PrilaRio.Tools.FileUpload.Default" %>
<form method="post" enctype="multipart/form-data"><input type="file" name="uploadFile" /> <input type="submit" value="上传" /></form>
<script type="text/javascript"><%= UploadFileCompletedScript %></script>
