<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" />
<h2>[@title]</h2>
<div class="info">
类别：[@btit] [@ctit]<br />
区域：[@districtname] [@address]<br />
户型：[@room]室[@hall]厅[@toilet]卫[@kitchen]厨　面积：[@area]<br />
价格：[@price]　来源：[@agent]<br />
发布：[@pubdate]　浏览：[@hits]
</div>
<div class="contact">[@name][@mobile][@tel][@qq]</div>
<div class="content">[@content]</div>
<div class="images">[@Images]</div>
[@infbox]
</div>
