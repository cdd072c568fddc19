<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtCitySelects.Default" %>
<form method="post" action=""><input type="hidden" name="act" value="buildStaticCitiesPage" /><input type="submit" value="生成城市选择静态页面" /></form>
