<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtPartners.Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>合作伙伴分类</title>
<style type="text/css">.hide{display:none;}</style>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function slideEffectScriptViewer(o){alert(o.nextSibling.innerHTML);}
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
window.onload=function(){<% ShowUpdateData(); %>};
</script>
</head>
<body>
<h2>合作伙伴分类</h2>
<table cellspacing="0" cellpadding="4" border="1" style="border-collapse:collapse;">
<tr style="color:White;background-color:#799AE1;font-weight:bold;"><th>编号</th><th>名称（链接数）</th><th>显示模式</th><th>优先级</th><th>显示条数</th><th>滚动脚本</th><th>滚动效果</th><th>编辑</th><th>删除</th></tr>
<% BindGrid(); %>
</table>
<form method="post" action="default.aspx">
<input type="hidden" name="act" value="submit" /><input type="hidden" name="aid" value="0" />
<p>名称：<input type="text" name="tit" maxlength="50" /> 优先级：<input type="text" name="pri" value="0" />
显示模式：<select name="imageShowMode"><option value="False">文字</option><option value="True">图片</option></select>
显示条数：<input type="text" name="displayNumber" value="10" />
滚动效果：<select name="isRunSlideEffect"><option value="False">不运行</option><option value="True">运行</option></select></p>
<p>滚动脚本：<textarea name="slideEffectScript" rows="4" cols="60"><%=Server.HtmlEncode(slideEffectScript)%></textarea></p>
<p><input type="submit" value="提交" /></p>
</form>
</body>
</html>
