<div id="body">
<h2>(@)分类信息</h2>
<div class="block" id="realty">[@Realty]</div>
<div class="block" id="fleamarket">[@FleaMarket]</div>
<div class="block" id="edu">[@Edu]</div>
<div class="block" id="vehicle">[@Vehicle]</div>
<div class="block" id="pet">[@Pet]</div>
<div class="block" id="recruit">[@Recruit]</div>
<div class="block" id="hunting">[@Hunting]</div>
</div>
