<div id="body" class="detail">
<h2>[@title]</h2>
<div class="info">
姓名：[@name]　性别：[@sex]　年龄：[@age]<br />
求职类别：[@btit] [@ctit]<br />
工作区域：[@districtname]<br />
期望薪资：[@salary]　经验：[@workyears]　学历：[@degree]<br />
发布：[@pubdate]
</div>
<div class="contact">[@mobile][@tel][@email][@qq][@website]</div>
<h3>自我介绍</h3><div class="content">[@introduce]</div>
<h3>教育经历</h3><div class="content">[@eduexperience]</div>
<h3>工作经历</h3><div class="content">[@workexperience]</div>
<div class="images">[@Images]</div>
<form method="post" action=""><input type="hidden" name="act" value="hunting_interviewer" /><input type="hidden" name="interviewee_userid" value="[@userid]" /><input type="submit" value="邀请面试" /></form>
[@infbox]
</div>
