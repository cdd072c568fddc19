<%@ Page Language="C#" Inherits="NorlaVia._SA.Categories.Category_A" %>
<script type="text/javascript">function ms(o){}</script>
<table cellspacing="0" cellpadding="4" rules="all" border="1"><tr><th>名称 (子分类数)</th><th>目录</th><th>优先级</th><th>spell</th><th>状态</th><th>编辑</th></tr><% ShowPaging(); %></table>
