/* 发布向导的表单脚本：页面输出 e('列名','值'); 填表，区域由 /js/subdomains.js、/js/area_dist.js，
   小分类由 /js/category/{表}.js（[[bid],[cid],['tit']]）给出；图片经 /wizard/UploadFiles/Default.aspx 上传 */
var values = {};
function e(name, value) { values[name] = value; }

function form() { return document.getElementById('wizard'); }

function fill(name, keys, texts) {
	var s = form()[name];
	if (!s) return;
	s.options.length = 1;
	for (var i = 0; i < keys.length; i++) s.options[s.options.length] = new Option(texts[i], keys[i]);
}

function districts() {
	var f = form(), c = f.cityid.value, k = [], t = [];
	if (window.area_dist) for (var i = 0; i < area_dist[0].length; i++) if (area_dist[0][i] == c) { k.push(area_dist[1][i]); t.push(area_dist[2][i]); }
	fill('districtid', k, t);
}

function categories(list) {
	var f = form(), b = f.bid.value, k = [], t = [];
	if (list) for (var i = 0; i < list[0].length; i++) if (list[0][i] == b) { k.push(list[1][i]); t.push(list[2][i]); }
	fill('cid', k, t);
}

function apply() {
	var f = form();
	for (var n in values) if (f[n] && f[n].type != 'file') f[n].value = values[n];
}

// spell: 城市拼音；list: 小分类数组
function init(spell, list) {
	var f = form();
	if (window.subdomains && !values.cityid) for (var i = 0; i < subdomains[2].length; i++) if (subdomains[2][i] == spell) f.cityid.value = subdomains[0][i];
	apply();
	districts();
	if (f.cid) { categories(list); f.bid.onchange = function () { categories(list); }; }
	apply();
}

function upload(input) {
	var data = new FormData(), x = new XMLHttpRequest();
	data.append('Filedata', input.files[0]);
	x.open('POST', '/wizard/UploadFiles/Default.aspx');
	x.onload = function () {
		if (x.responseText.charAt(0) != '/') { alert(x.responseText); return; }
		var f = form();
		f.igs.value = f.igs.value ? f.igs.value + ',' + x.responseText : x.responseText;
		document.getElementById('uploaded').innerHTML += '<dl><dt><img src="' + x.responseText + '" height="60" /></dt></dl>';
	};
	x.send(data);
}

function removeImage(a, igid) {
	var x = new XMLHttpRequest();
	x.open('POST', location.href);
	x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	x.onload = function () { if (x.responseText == '0') a.parentNode.parentNode.parentNode.removeChild(a.parentNode.parentNode); };
	x.send('act=removeimage&igid=' + igid);
}

function igload(img, igid) {
	var x = new XMLHttpRequest();
	x.open('HEAD', img.src);
	x.onload = function () { document.getElementById('kb' + igid).innerHTML = Math.ceil((x.getResponseHeader('Content-Length') || 0) / 1024); };
	x.send();
}
