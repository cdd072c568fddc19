<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle] - 编辑</title>
</head>
<body>
<h2>[@PageTitle]</h2>
<p><a href="datalist.aspx?aid=[@AId]&bid=[@BId]&cid=[@CId]">数据列表</a></p>
<form method="post" action="">
<input type="hidden" name="cityid" value="[@cityid]" />
<p>标题：<input type="text" name="tit" value="[@tit]" /></p>
<p>链接：<input type="text" name="url" value="[@url]" /></p>
<p>发布时间：<input type="text" name="pubdate" value="[@pubdate]" /> 到期时间：<input type="text" name="bakdate" value="[@bakdate]" /></p>
<p>图片：<input type="text" name="src" value="[@src]" /></p>
<p>摘要：<textarea name="summary">[@summary]</textarea></p>
<p>内容：<textarea name="eBox1" id="eBox1">[@content]</textarea></p>
<p>优先级：<input type="text" name="pri" value="[@pri]" /> 首字母：<input type="text" name="alphabet" value="[@alphabet]" /></p>
<p>前景色：<input type="text" name="foreColor" value="[@foreColor]" /> 背景色：<input type="text" name="backColor" value="[@backColor]" />
粗体：<select name="fontBold"><option value="False">否</option><option value="True">是</option></select>
样式：<input type="text" name="cssText" value="[@cssText]" /></p>
<p><input type="submit" value="提交" /></p>
</form>
[@E_Clent]
<script type="text/javascript">
var f=document.forms[0];for(var i=0;i<f.elements.length;i++){var x=f.elements[i];if(x.value.indexOf('[@')==0)x.value=x.name=='pri'?'0':'';}
f.fontBold.value='[@fontBold]'=='True'?'True':'False';
</script>
</body>
</html>
