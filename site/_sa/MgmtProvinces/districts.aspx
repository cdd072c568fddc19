<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtProvinces.Districts" %>
<script type="text/javascript" src="/js/paging.js"></script>
<form method="post" action="" id="submitBox">
<input type="hidden" name="districtid" value="0" />
区县名称（多个以空格分开）：<input type="text" name="districtname" /> 拼音：<input type="text" name="alphabet" />
优先级别：<input type="text" name="pri" value="0" />
<input type="submit" value="提交" />
</form>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function submitBoxHandler(){document.getElementById('submitBox').style.display='';}
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
<% EditStatus_Load(); %>
</script>
