<%@ Page Language="C#" Inherits="PrilaRio._SA.XmlRotator.Default" %>
<script type="text/javascript">function removeXml(o){return confirm('确定删除吗？');}</script>
<table cellspacing="0" cellpadding="4" rules="all" border="1"><tr><th>标题</th><th>大图</th><th>小图</th><th>编辑</th><th>删除</th></tr><% BindGrid1(); %></table>
