<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>选择城市 - [@ViewModeTitle]</title>
<script type="text/javascript">var cities=[@CityJavaScript];</script>
</head>
<body>
<h1>选择城市（[@ViewModeTitle]）</h1>
<div class="viewmode">[@ViewMode]</div>
<form action="/wizard/cities.aspx" method="post">
<select name="provinceid">[@ProvinceOptions]</select>
</form>
<div class="arealist">[@AreaList]</div>
<div id="footer">[@ICP] [@Host]</div>
</body>
</html>
