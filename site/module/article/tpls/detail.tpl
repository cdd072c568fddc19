<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" />
<h2>[@tit]</h2>
<div class="info">[@atit] [@btit] [@ctit]　来源：[@source]　作者：[@author]　发布：[@pubdate]　浏览：[@hits]</div>
<div class="summary">[@summary]</div>
<div class="content">[@content]</div>
[@Images]
[@infbox]
</div>
