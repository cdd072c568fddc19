<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtUsers.Default" %>
<script type="text/javascript" src="/js/paging.js"></script>
<script type="text/javascript">function ms(o){} function del(o,n){return confirm('确定删除吗？');}</script>
