<%@ Page Language="C#" Inherits="PrilaRio._SA.Mgmt.Menu.Default" %>
<style>.e:before{content:"编辑"}.d:before{content:"删除"}.e,.d{cursor:pointer;color:#00c}</style>
<p><a href="javascript:a_e(null,0);">添加父管理菜单</a></p>
<script type="text/javascript">
function m(o){}
function post(d){var x=new XMLHttpRequest();x.open('POST',location.pathname,false);x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');x.send(d);location.reload();}
function a_e(o,aid){var t=prompt('父管理菜单',o?o.parentNode.parentNode.cells[1].innerText:'');if(t)post('act=CLS_'+(aid?'UPDATE':'INSERT')+'&clsid='+aid+'&text='+encodeURIComponent(t));}
function cls_d(o,aid){if(confirm('删除该菜单和它的子菜单？'))post('act=CLS_DELETE&clsid='+aid+'&text='+encodeURIComponent(o.parentNode.parentNode.cells[1].innerText));}
function b_e(o,aid,bid){var r=o?o.parentNode.parentNode.cells:null,t=prompt('子管理菜单',r?r[2].innerText:''),l=t&&prompt('管理地址',r?r[3].innerText:'');if(l)post('act=SUB_'+(bid?'UPDATE':'INSERT')+'&clsid='+aid+'&subid='+bid+'&text='+encodeURIComponent(t)+'&link='+encodeURIComponent(l));}
function sub_d(o,aid,bid){var r=o.parentNode.parentNode.cells;if(confirm('删除该子菜单？'))post('act=SUB_DELETE&clsid='+aid+'&subid='+bid+'&text='+encodeURIComponent(r[2].innerText)+'&link='+encodeURIComponent(r[3].innerText));}
</script>
