<%@ Page Language="C#" Inherits="PrilaRio.Tools.ServerExplorer" %>
<form id="form1" runat="server" enctype="multipart/form-data">
<input type="file" id="UploadFile" runat="server" /> <input type="submit" value="上传" />
</form>
