<%@ Page Language="C#" Inherits="NorlaVia.Tools.WriteTextOnImage.DesignImage" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>在图片上写字</title>
<style type="text/css"><%= DynamicCssText %></style>
</head>
<body>
<div id="sceneDiv" style="position:relative"><div id="imageBox"></div></div>
<form method="post" action="Successfully.aspx">
<%= InputHiddenFields %>
<p>文字 <textarea name="textBox" rows="2" cols="40"></textarea></p>
<p>字体 <select name="fontFamily"><% FontFamilyDropDownList(); %></select>
大小 <input name="fontSize" value="24" size="3" />
颜色 <input name="foreColor" value="#ff0000" size="8" />
<select name="Bold"><option value="">常规</option><option value="1">粗体</option></select>
<select name="Italic"><option value="">正体</option><option value="1">斜体</option></select>
<select name="Underline"><option value="">无下划线</option><option value="1">下划线</option></select></p>
<p>位置 x <input name="x" value="10" size="4" /> y <input name="y" value="10" size="4" /> (图片 <%= ImageWidth %> x <%= ImageHeight %>)
<input type="submit" value="生成图片" /></p>
</form>
</body>
</html>
