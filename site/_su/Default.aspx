<%@ Page Language="C#" Inherits="NorlaVia._SU.Default" %>
<script type="text/javascript">
function m(o) {}
function post(data, done) {
	var x = new XMLHttpRequest();
	x.open('POST', location.href);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.onload = function () { done(x.responseText); };
	x.send(data);
}
function refresh(a, id) { post('act=refresh&id=' + id, function (t) { a.innerHTML = t == '0' ? '已刷新' : t; }); }
function remove(a, id) {
	if (!confirm('删除这条信息？')) return;
	post('act=remove&id=' + id, function (t) { if (t == id) { var dl = a.parentNode.parentNode; dl.parentNode.removeChild(dl); } else alert(t); });
}
</script>
