<div id="body" class="detail">
<input type="hidden" id="aid" value="[@aid]" /><input type="hidden" id="id" value="[@id]" />
<div class="main topic">
<h2>专题：[@tit]</h2>
<div class="summary">[@summary]</div>
<div class="content">[@src][@content]</div>
[@Images]
[@infbox]
</div>
<div class="category">[@category]</div>
</div>
