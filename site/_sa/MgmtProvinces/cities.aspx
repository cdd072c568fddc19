<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtProvinces.Cities" %>
<script type="text/javascript" src="/js/paging.js"></script>
<form method="post" action="" id="submitBox">
<input type="hidden" name="provinceid" value="0" /><input type="hidden" name="cityid" value="0" />
城市名称：<input type="text" name="cityname" /> 英文：<input type="text" name="alphabet" /> 拼音：<input type="text" name="spell" />
优先级别：<input type="text" name="pri" value="0" /> 颜色：<input type="text" name="foreColor" /> 运行状态：<input type="text" name="state" value="1" />
<input type="submit" value="提交" />
</form>
<script type="text/javascript">
function ms(o){}
function del(o,n){return confirm('确定删除吗？');}
function submitBoxHandler(){document.getElementById('submitBox').style.display='';}
function e(n,v){var o=document.getElementsByName(n)[0];if(o)o.value=v;}
e('provinceid',location.search.match(/provinceid=(\d+)/)[1]);
<% EditStatus_Load(); %>
</script>
