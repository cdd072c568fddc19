<%@ Page Language="C#" Inherits="NorlaVia.Wizard.Realty.Default" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title><%=PostType%><%=PageTitle%></title>
<script type="text/javascript" src="/js/subdomains.js"></script>
<script type="text/javascript" src="/js/area_dist.js"></script>
<script type="text/javascript" src="/js/category/<%=TableName%>.js"></script>
<script type="text/javascript" src="/js/wizard.js"></script>
</head>
<body>
<h1><%=PostType%><%=PageTitle%></h1>
<p id="userinfo" style="<%=UpdateUserInfoPageDisplayValue%>">请先<a href="/_su/Users/UpdateUserInfo.aspx?spell=<%=Spell%>">完善您的联系资料</a>（姓名、手机）。</p>
<form id="wizard" method="post">
<input type="hidden" name="act" value="sp_<%=TableName%>" />
<input type="hidden" name="id" value="0" />
<input type="hidden" name="userid" value="<%=o.UserId%>" />
<input type="hidden" name="cityid" value="0" />
<input type="hidden" name="igs" value="" />
<input type="hidden" name="title" value="公司资料" />
<dl><dt>区域：</dt><dd><select name="districtid"><option value="0">请选择</option></select></dd></dl>
<dl><dt>公司名称：</dt><dd><input type="text" name="company" maxlength="50" size="50" /></dd></dl>
<dl><dt>性质：</dt><dd><select name="type"><option value="1">国有企业</option><option value="2">外资企业</option><option value="3">合资企业</option><option value="4">私营企业</option><option value="5">事业单位</option><option value="6">个体经营</option><option value="7">其他</option></select></dd></dl>
<dl><dt>规模：</dt><dd><select name="scale"><option value="1">20人以下</option><option value="2">20-99人</option><option value="3">100-499人</option><option value="4">500-999人</option><option value="5">1000人以上</option></select></dd></dl>
<dl><dt>地址：</dt><dd><input type="text" name="address" maxlength="100" size="50" /></dd></dl>
<dl><dt>网址：</dt><dd><input type="text" name="website" maxlength="100" /></dd></dl>
<dl><dt>公司简介：</dt><dd><textarea name="introduce" rows="8" cols="60"></textarea></dd></dl>
<dl><dt>图片：</dt><dd><input type="file" accept="image/*" onchange="upload(this);" /><div id="uploaded"><% Images_Load(); %></div></dd></dl>
<dl><dt>联系人：</dt><dd><input type="text" name="name" maxlength="20" /></dd></dl>
<dl><dt>手机：</dt><dd><input type="text" name="mobile" maxlength="20" /></dd></dl>
<dl><dt>电话：</dt><dd><input type="text" name="tel" maxlength="30" /></dd></dl>
<dl><dt>传真：</dt><dd><input type="text" name="fax" maxlength="30" /></dd></dl>
<dl><dt>Email：</dt><dd><input type="text" name="email" maxlength="50" /></dd></dl>
<dl><dt>QQ：</dt><dd><input type="text" name="qq" maxlength="20" /></dd></dl>
<p><input type="submit" value="<%=PostType%>" /> <% if (PrimaryKey > 0) { %><a href="?spell=<%=Spell%>&amp;act=del&amp;id=<%=PrimaryKey%>" onclick="return confirm('删除？');">删除</a><% } %></p>
</form>
<script type="text/javascript"><% JavaScriptEditData(); %>init('<%=Spell%>', null);</script>
</body>
</html>
