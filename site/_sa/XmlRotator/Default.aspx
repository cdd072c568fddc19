<%@ Page Language="C#" Inherits="PrilaRio._SA.XmlRotator.Default" %>
<script type="text/javascript">function removeXml(o){return confirm('确定删除吗？');}</script>
