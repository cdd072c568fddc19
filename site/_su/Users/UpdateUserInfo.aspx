<%@ Page Language="C#" Inherits="NorlaVia._SU.Users.UpdateUserInfo" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>联系资料</title>
<script type="text/javascript" src="/js/wizard.js"></script>
</head>
<body>
<h1>联系资料</h1>
<form id="wizard" method="post">
<input type="hidden" name="act" value="sp_UpdateUserInfo" />
<input type="hidden" name="userid" value="<%=o.UserId%>" />
<dl><dt>昵称：</dt><dd><input type="text" name="nickname" maxlength="50" /></dd></dl>
<dl><dt>性别：</dt><dd><select name="gender"><option value="1">男</option><option value="0">女</option></select></dd></dl>
<dl><dt>姓名：</dt><dd><input type="text" name="name" maxlength="20" /></dd></dl>
<dl><dt>手机：</dt><dd><input type="text" name="mobile" maxlength="20" /></dd></dl>
<dl><dt>电话：</dt><dd><input type="text" name="tel" maxlength="30" /></dd></dl>
<dl><dt>QQ：</dt><dd><input type="text" name="qq" maxlength="20" /></dd></dl>
<p><input type="submit" value="保存" /></p>
</form>
<script type="text/javascript"><% JavaScriptEditData(); %>apply();</script>
</body>
</html>
