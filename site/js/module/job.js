/* 招聘、求职、公司页的脚本 */

// 公司页的图片载入后再显示
function igDetail_load(img) { img.style.display = ''; }
