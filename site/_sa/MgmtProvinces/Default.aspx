<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtProvinces.Default" %>
<script type="text/javascript" src="/js/paging.js"></script>
<form method="post" action="">
<input type="hidden" name="provinceid" value="0" />
省份名称：<input type="text" name="provincename" /> 英文拼音：<input type="text" name="alphabet" />
优先级别：<input type="text" name="pri" value="0" /> 运行状态：<input type="text" name="state" value="1" />
<input type="submit" value="提交" />
</form>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
<% EditStatus_Load(); %>
</script>
