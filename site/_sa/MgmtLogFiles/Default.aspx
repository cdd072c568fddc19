<%@ Page Language="C#" Inherits="NorlaVia._SA.MgmtLogFiles.Default" %>
<script type="text/javascript">
// 日志中的 IP 链接：用本站的 IP 查询（/Tools/IPSearch）查看该 IP 所在地
function ipv(o){o.href='/Tools/IPSearch/Default.aspx?ip='+encodeURIComponent(o.textContent);o.target='_blank';return false;}
</script>
