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
<dl><dt>区域：</dt><dd><select name="districtid"><option value="0">请选择</option></select></dd></dl>
<dl><dt>类型：</dt><dd><select name="trans"><% TransDropDownList(7); %></select></dd></dl>
<dl><dt>分类：</dt><dd><select name="bid"><% Categories_B_DropDownList(7); %></select> <select name="cid"><option value="0">不限</option></select></dd></dl>
<dl><dt>标题：</dt><dd><input type="text" name="title" maxlength="50" size="50" /></dd></dl>
<dl><dt>价格：</dt><dd><input type="text" name="price" maxlength="20" value="0" />（元；0 为面议）</dd></dl>
<dl><dt>来源：</dt><dd><select name="agent"><option value="0">个人</option><option value="1">商家</option></select></dd></dl>
<dl><dt>新旧：</dt><dd><select name="newold"><option value="0">全新</option><option value="9">九成新</option><option value="7">七成新</option><option value="5">五成新</option></select></dd></dl>
<dl><dt>描述：</dt><dd><textarea name="content" rows="8" cols="60"><%=Server.HtmlEncode(Content)%></textarea></dd></dl>
<dl><dt>图片：</dt><dd><input type="file" accept="image/*" onchange="upload(this);" /><div id="uploaded"><% Images_Load(); %></div></dd></dl>
<dl><dt>联系人：</dt><dd><input type="text" name="name" maxlength="20" /></dd></dl>
<dl><dt>手机：</dt><dd><input type="text" name="mobile" maxlength="20" /></dd></dl>
<dl><dt>电话：</dt><dd><input type="text" name="tel" maxlength="30" /></dd></dl>
<dl><dt>QQ：</dt><dd><input type="text" name="qq" maxlength="20" /></dd></dl>
<p><input type="submit" value="<%=PostType%>" /> <% if (PrimaryKey > 0) { %><a href="?spell=<%=Spell%>&amp;act=del&amp;id=<%=PrimaryKey%>" onclick="return confirm('删除？');">删除</a><% } %></p>
</form>
<script type="text/javascript"><% JavaScriptEditData(); %>init('<%=Spell%>', window.<%=TableName%>_arraylist);</script>
</body>
</html>
