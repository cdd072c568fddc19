<div id="body">
<div class="navigate">[@Navigate]</div>
<div class="paging">[@Paging]</div>
</div>
