<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle] - 分类管理</title>
<script type="text/javascript">[@UpdateStatus]
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
</script>
</head>
<body>
<h2>[@PageTitle]</h2>
<table cellspacing="0" cellpadding="4" border="1">
<tr><th>编号</th><th>分类</th><th>子分类</th><th>优先级</th><th>前台</th><th>后台</th><th>编辑</th><th>删除</th></tr>
[@PagingList]
</table>
<form id="f" method="post" action="?aid=[@AId]">
<input type="hidden" name="aid" value="[@AId]" />
分类名称：<input type="text" name="tit" id="tit" />
优先级：<input type="text" name="pri" id="pri" value="0" />
<input type="submit" value="提交" />
</form>
<script type="text/javascript">if(act=='editstatus'){document.getElementById('f').action=location.search;document.getElementById('tit').value=tit;document.getElementById('pri').value=pri;}</script>
</body>
</html>
