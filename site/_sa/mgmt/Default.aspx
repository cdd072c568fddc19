<%@ Page Language="C#" Inherits="PrilaRio._SA.Mgmt.Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>管理后台</title>
</head>
<frameset cols="180,*">
<frame name="menu" src="/_sa/mgmt/Frame.aspx" />
<frame name="main" src="/_sa/mgmt/MainFrame.aspx" />
</frameset>
</html>
