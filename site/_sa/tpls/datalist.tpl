<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle] - 数据列表</title>
<script type="text/javascript">[@UpdateStatus]
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
</script>
</head>
<body>
<h2>[@PageTitle]</h2>
<p><a href="RootList.aspx?aid=[@AId]">分类列表</a> <a href="datapost.aspx?aid=[@AId]&bid=[@BId]&cid=[@CId]">添加数据</a></p>
<table cellspacing="0" cellpadding="4" border="1">
<tr><th>编号</th><th>标题</th><th>点击</th><th>优先级</th><th>发布时间</th><th>编辑</th><th>删除</th></tr>
[@PagingList]
</table>
</body>
</html>
