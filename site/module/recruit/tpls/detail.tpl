<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" />
<h2>[@title]</h2>
<div class="info">
公司：<a href="/company/[@userid].htm">[@company]</a><br />
职位类别：[@btit] [@ctit]<br />
工作区域：[@districtname]<br />
薪资：[@salary]　经验：[@workyears]　学历：[@degree]<br />
发布：[@pubdate]
</div>
<div class="contact">[@name][@mobile][@tel][@qq]</div>
<div class="content">[@content]</div>
<div class="images">[@Images]</div>
[@infbox]
</div>
