<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle]</title>
<meta name="keywords" content="[@Keywords]" />
<meta name="description" content="[@Description]" />
[@HeadStyles][@HeadScript]
</head>
<body>
<div id="header">
<div class="signbar">[@SignBar]</div>
<h1><a href="/">[@SiteName]</a></h1> <a href="http://www.[@Host]/wizard/cities.aspx">[切换城市]</a>
<form action="/realty/a1.htm" method="get"><input type="text" name="wd" value="[@Word]" /> <input type="submit" value="搜索" /></form>
<div class="navigate">[@Navigate]</div>[@MiddleToolBar]
</div>
