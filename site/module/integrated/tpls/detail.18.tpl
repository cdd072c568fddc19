<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" />
<div class="main news">
<h2>[@tit]</h2>
<div class="info">[@atit] [@btit] [@ctit]　发布：[@pubdate]　浏览：[@hits]</div>
<div class="summary">[@summary]</div>
<div class="content">[@src][@content]</div>
[@Images]
[@infbox]
</div>
<div class="category">[@category]</div>
</div>
