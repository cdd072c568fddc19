<%@ Page Language="C#" Inherits="PrilaRio._SA.Mgmt.Menu.SAClsMgmtMenuBaseClass" %>
<style>.e:before{content:"编辑"}.d:before{content:"删除"}.e,.d{cursor:pointer;color:#00c}</style>
<p><a href="javascript:a_e(null,0,0);">添加父管理菜单</a> <a href="javascript:b_e(null,clsid,0,0);">添加子管理菜单</a></p>
<p id="strip"></p>
<script type="text/javascript">
function m(o){}
function post(d){var x=new XMLHttpRequest();x.open('POST',location.pathname,false);x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');x.send(d);location.reload();}
function a_e(o,aid,pri){var r=o?o.parentNode.parentNode.cells:null,t=prompt('父管理菜单',r?r[1].innerText:''),p=t&&prompt('优先级',pri);if(p!=null&&t)post('act=CLS_'+(aid?'UPDATE':'INSERT')+'&clsid='+aid+'&pri='+p+'&text='+encodeURIComponent(t));}
function cls_d(o,aid){if(confirm('删除该菜单和它的子菜单？'))post('act=CLS_DELETE&clsid='+aid+'&text='+encodeURIComponent(o.parentNode.parentNode.cells[1].innerText));}
function b_e(o,aid,bid,pri){var r=o?o.parentNode.parentNode.cells:null,t=prompt('子管理菜单',r?r[2].innerText:''),l=t&&prompt('管理地址',r?r[3].innerText:''),p=l&&prompt('优先级',pri||0);if(p!=null&&l)post('act=SUB_'+(bid?'UPDATE':'INSERT')+'&clsid='+aid+'&subid='+bid+'&pri='+p+'&text='+encodeURIComponent(t)+'&link='+encodeURIComponent(l));}
function sub_d(o,aid,bid){if(confirm('删除该子菜单？'))post('act=SUB_DELETE&clsid='+aid+'&subid='+bid+'&text='+encodeURIComponent(o.parentNode.parentNode.cells[2].innerText));}
var clsid=+(location.search.match(/[?&]aid=(\d+)/)||[0,0])[1],subid=0,s=[<% ShowMenuStripJavaScriptArrayList(ClsId); %>][0];
if(s){var h='<b>'+s[s.length-1][0]+'</b>';for(var i=0;i<s.length-1;i++)h+=' | <a href="'+s[i][0]+'">'+s[i][1]+'</a>';document.getElementById('strip').innerHTML=h;}
</script>
