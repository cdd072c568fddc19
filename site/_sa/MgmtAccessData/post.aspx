<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtAccessData.Post" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>发布服务条目</title>
<script type="text/javascript" src="/js/subdomains.js"></script>
<script type="text/javascript">
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
function saveReturnMode(o){var x=new XMLHttpRequest();x.open('POST','?act=ajaxPostReturnMode',false);x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');x.send('returnMode='+o.value);}
<% Fields_Load(false); %>
window.onload=function(){
for(var i=0;i<subdomains[0].length;i++)document.getElementsByName('cityid')[0].options.add(new Option(subdomains[1][i],subdomains[0][i]));
e('cid',cid);<% XmlConfig_Load(); Fields_Load(true); %>
};
</script>
</head>
<body>
<h2><a href="A.aspx">服务分类</a> &gt; 发布条目</h2>
<form method="post" action="post.aspx">
<input type="hidden" name="id" value="0" />
<p>城市：<select name="cityid"></select>
一级分类：<select name="aid"><% DropDownList_A(); %></select>
二级分类：<select name="bid"><option value="0">无</option><% DropDownList_B(); %></select>
三级分类编号：<input type="text" name="cid" value="0" /></p>
<p>名称：<input type="text" name="tit" maxlength="50" /> 首字母：<input type="text" name="alphabet" maxlength="1" /></p>
<p>网址：<input type="text" name="url" /> 图片：<input type="text" name="src" /></p>
<p>摘要：<input type="text" name="summary" size="60" /></p>
<p>内容：<textarea name="eBox1" id="eBox1" rows="8" cols="60"><%=Server.HtmlEncode(m_Content)%></textarea></p>
<p>优先级：<input type="text" name="pri" value="0" /> 状态：<select name="state"><option value="1">显示</option><option value="0">隐藏</option></select></p>
<p>前景色：<input type="text" name="foreColor" /> 背景色：<input type="text" name="backColor" />
粗体：<select name="fontBold"><option value="False">否</option><option value="True">是</option></select>
样式：<input type="text" name="cssText" /></p>
<p>保存后：<select name="returnMode" onchange="saveReturnMode(this);"><option value="0">继续发布</option><option value="1">修改刚保存的条目</option><option value="2">条目列表</option></select>
<input type="submit" value="提交" /></p>
</form>
</body>
</html>
