/* 分页条（WebUti.SqlPaging、SQLPagination）“到 [ ] 页 确定”的脚本 */

// 打开框中所填的页（1 到 n），地址同分页条上页码链接的地址，只换 pg=
function paging_click(o, n) {
	var ul = o.parentNode.parentNode, v = ul.getElementsByTagName('input')[0].value, a = ul.querySelector('a[href*="pg="]');
	if (/^\d+$/.test(v) && v >= 1 && v <= n && a) location.href = a.href.replace(/pg=\d+/, 'pg=' + parseInt(v, 10));
	return false;
}
