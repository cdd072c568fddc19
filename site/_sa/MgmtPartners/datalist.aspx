<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtPartners.DataList" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>合作伙伴链接</title>
</head>
<body>
<h2><a href="default.aspx">合作伙伴分类</a> &gt; 链接</h2>
<table cellspacing="0" cellpadding="4" border="1" style="border-collapse:collapse;">
<tr style="color:White;background-color:#799AE1;font-weight:bold;"><th>名称</th><th>图片</th><th>链接</th><th>优先级</th><th>编辑</th><th>删除</th></tr>
<% BindGrid(); %>
</table>
<form method="post" action="datalist.aspx">
<input type="hidden" name="act" value="submit" /><input type="hidden" name="aid" value="0" /><input type="hidden" name="id" value="0" />
名称：<input type="text" name="tit" maxlength="50" /> 优先级：<input type="text" name="pri" value="0" />
图片：<input type="text" name="src" /> 链接：<input type="text" name="url" />
<input type="submit" value="提交" />
</form>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
e('aid',(location.search.match(/[?&]aid=(\d+)/)||[0,0])[1]);
<% ShowUpdateData(); %>
</script>
</body>
</html>
