/* 列表页、详细页的脚本（/js/module/uti.js?a=aid,bid,cid,id,trans） */

// 详细页的图片载入后再显示
function ig(img) { img.style.visibility = 'visible'; }

// 列表页“收藏”：把该行的标题和地址 POST 给本列表页（act=addfavorite, t, u），回复收藏编号，0 为已收藏过
function addFavorite(a, userid, id) {
	var t = document.getElementById('t' + id), x = new XMLHttpRequest();
	x.open('POST', location.pathname + location.search, true);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.onreadystatechange = function () {
		if (x.readyState != 4) return;
		var r = x.responseText;
		a.innerHTML = !/^\d+$/.test(r) ? '请先登录' : (r == '0' ? '已在收藏夹' : '已收藏');
	};
	x.send('act=addfavorite&t=' + encodeURIComponent(t.textContent) + '&u=' + encodeURIComponent(t.getAttribute('href')));
	return false;
}
