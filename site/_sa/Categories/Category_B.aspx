<%@ Page Language="C#" Inherits="NorlaVia._SA.Categories.Category_B" %>
<script type="text/javascript">function ms(o){}</script>
<table cellspacing="0" cellpadding="4" rules="all" border="1"><tr><th>名称 (子分类数)</th><th>优先级</th><th>拼音</th><th>交易类型</th><th>编辑</th></tr><% ShowPaging(); %></table>
