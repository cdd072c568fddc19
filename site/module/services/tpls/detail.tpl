<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" /><input type="hidden" id="encodedtitle" value="[@EncodedTitle]" />
<h2>[@tit]</h2>
<div class="info">[@summary]　网址：[@url]　更新：[@pubdate]　浏览：[@hits]</div>
[@src]
<div class="content">[@content]</div>
<div class="rbox">[@RelatedList]</div>
</div>
