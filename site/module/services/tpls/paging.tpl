<div id="body">
<div class="paging">[@Paging]</div>
</div>
