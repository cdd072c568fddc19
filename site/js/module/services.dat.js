/* 电话黄页列表页、详细页的脚本 */

// 详细页的图片载入后再显示
function igloader(img) { img.style.visibility = 'visible'; }

// 列表的鼠标悬停效果：指向的一行加底色，移开时去掉
function ulms(ul) {
	var li = window.event && window.event.target.closest('li');
	if (!li || li.parentNode != ul) return;
	li.style.backgroundColor = '#eef3ff';
	li.onmouseleave = function () { this.style.backgroundColor = ''; };
}
