<%@ Page Language="C#" Inherits="NorlaVia._SU.Users.UpdatePassword" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>修改密码</title>
</head>
<body>
<h1>修改密码</h1>
<form id="password" method="post" onsubmit="return send(this);">
<input type="hidden" name="act" value="UpdatePassword" />
<dl><dt>原密码：</dt><dd><input type="password" name="old_password" maxlength="50" /></dd></dl>
<dl><dt>新密码：</dt><dd><input type="password" name="new_password" maxlength="50" /></dd></dl>
<dl><dt>确认新密码：</dt><dd><input type="password" name="rep_password" maxlength="50" /></dd></dl>
<p><input type="submit" value="修改密码" /></p>
</form>
<script type="text/javascript">
function send(f) {
	var x = new XMLHttpRequest();
	x.open('POST', location.href);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.onload = function () { alert(x.responseText == '1' ? '密码修改成功' : x.responseText == '0' ? '原密码不正确' : x.responseText); };
	x.send(new URLSearchParams(new FormData(f)).toString());
	return false;
}
</script>
</body>
</html>
