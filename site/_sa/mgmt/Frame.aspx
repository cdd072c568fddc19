<%@ Page Language="C#" Inherits="PrilaRio._SA.Mgmt.MenuFrame" %>
<script type="text/javascript">
function clsMouseover(o,id){var s=document.getElementById('sub'+id);s.style.visibility=s.style.visibility=='hidden'?'visible':'hidden';s.style.position=s.style.visibility=='hidden'?'absolute':'static';}
function gourl(o){parent.main.location=o.href;return false;}
</script>
