<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle] - 数据列表</title>
<script type="text/javascript" src="/js/paging.js"></script>
<script type="text/javascript">[@UpdateStatus]
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
// 刷新：把该条的发布时间改为现在（engine act=refreshsingleintegrated），回复的新时间写入本行的“发布时间”
function refresh_click(o,aid,bid,cid,id){
var x=new XMLHttpRequest();
x.open('POST','/module/backroom/engine.aspx',true);
x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');
x.onreadystatechange=function(){if(x.readyState==4)o.parentNode.parentNode.cells[4].textContent=x.responseText;};
x.send('act=refreshsingleintegrated&aid='+aid+'&bid='+bid+'&cid='+cid+'&id='+id);
}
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
