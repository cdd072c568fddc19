<div id="body" class="detail">
<h2>[@company]</h2>
<div class="info">
公司性质：[@type]　公司规模：[@scale]<br />
公司地址：[@address][@website]
</div>
<div class="contact">[@name][@mobile][@tel][@fax][@email][@qq]</div>
<h3>公司介绍</h3><div class="content">[@introduce]</div>
<div class="images">[@Images]</div>
[@Positions]
<div class="from">信息来自[@SiteName]</div>
</div>
