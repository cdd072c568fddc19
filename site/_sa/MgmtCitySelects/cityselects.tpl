<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>[@PageTitle] - [@SiteName]</title>
<script type="text/javascript">var cities=[@CityJavaScript],host='[@Host]';</script>
</head>
<body>
<h1>[@SiteName]：[@ViewModeTitle]</h1>
<div class="viewmode">[@ViewMode]</div>
<select name="provinceid">[@ProvinceOptions]</select>
<div class="arealist">[@AreaList]</div>
<div id="footer">[@ICP]</div>
</body>
</html>
