<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.Successfully" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>图片生成成功</title>
<script type="text/javascript">
function image_load(img) { }
function saveImageAs() { window.open(document.getElementById("img").src); }
</script>
</head>
<body>
<div><%= ResultString %></div>
<div><%= ImageAttributes %></div>
</body>
</html>
