<%@ Page Language="C#" Inherits="NorlaVia._SA.CreateStoreProcedure.Default" %>
<form method="post" action="Default.aspx">
数据表：<select name="tableName" onchange="this.form.spTargetUrl.value='/wizard/'+this.value.toLowerCase()+'/';"><%= GetSqlDatabaseTableNames() %></select>
生成目录：<input type="text" name="spTargetUrl" size="30" />
存储过程模板：<input type="text" name="storeProcedureSqlURL" value="/_sa/CreateStoreProcedure/tpls/storeProcedure.sql" size="50" />
说明模板：<input type="text" name="storeProcedureTxtURL" value="/_sa/CreateStoreProcedure/tpls/storeProcedure.txt" size="50" />
<input type="submit" value="生成" />
</form>
<form method="get" action="Default.aspx">
预览表单：<select name="tableName"><%= GetSqlDatabaseTableNames() %></select> <input type="submit" value="预览" />
</form>
<script type="text/javascript">document.forms[0].tableName.onchange();</script>
<% if (!string.IsNullOrEmpty(Request.QueryString["tableName"])) PostFormElements(Request.QueryString["tableName"]); %>
