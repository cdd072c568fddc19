<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtBasicinfo.Default" %>
<p><a href="?">缓存列表</a> <a href="?act=delAllCache">清除全部缓存</a> <a href="?act=cookielist">Cookies</a> <a href="?act=sessionlist">Session</a></p>
<table cellspacing="0" cellpadding="4" rules="all" border="1"><% DataListShow(); %></table>
