<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtAccessData.C" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>三级服务分类</title>
</head>
<body>
<h2><a href="A.aspx">服务分类</a> &gt; 三级分类 <a href="post.aspx" onclick="this.href+=location.search;">发布条目</a></h2>
<table cellspacing="0" cellpadding="4" border="1" style="border-collapse:collapse;">
<tr style="color:White;background-color:#799AE1;font-weight:bold;"><th>编号</th><th>名称</th><th>优先级</th><th>状态</th><th>编辑</th><th>删除</th></tr>
<% PagingShow(); %>
</table>
<form method="post" action="c.aspx">
<input type="hidden" name="aid" value="0" /><input type="hidden" name="bid" value="0" /><input type="hidden" name="cid" value="0" />
名称：<input type="text" name="tit" maxlength="20" /> 优先级：<input type="text" name="pri" value="0" />
状态：<select name="state"><option value="1">显示</option><option value="0">隐藏</option></select>
<input type="submit" value="提交" />
</form>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function eye(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
eye('aid',(location.search.match(/[?&]aid=(\d+)/)||[0,0])[1]);
eye('bid',(location.search.match(/[?&]bid=(\d+)/)||[0,0])[1]);
<% UpdateShow(); %>
</script>
</body>
</html>
