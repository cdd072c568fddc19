<div id="footer">[@ICP] 查询 [@SqlQuery] 次，用时 [@StopWatch]</div>
</body>
</html>
