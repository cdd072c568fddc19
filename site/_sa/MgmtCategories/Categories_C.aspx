<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtCategories.Categories_C" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>三级分类</title>
<script type="text/javascript">function ms(o){} function m(o){} function del(o){return confirm('确定删除吗？');}</script>
</head>
<body>
<h2>三级分类</h2>
<form id="form1" runat="server">
<asp:DataGrid id="dataGrid1" runat="server" AutoGenerateColumns="false" CellPadding="4"
 OnEditCommand="OnEditCommand_Event" OnCancelCommand="OnCancelCommand_Event" OnUpdateCommand="OnUpdateCommand_Event"
 OnDeleteCommand="OnDeleteCommand_Event" OnItemCreated="OnItemCreated_Event">
<Columns>
<asp:TemplateColumn HeaderText="一级分类"><ItemTemplate><%# Eval("aid") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("aid") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="二级分类"><ItemTemplate><%# Eval("bid") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("bid") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="cid" HeaderText="编号" ReadOnly="true" />
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><%# Eval("tit") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("tit") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="优先级"><ItemTemplate><%# Eval("pri") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("pri") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="拼音"><ItemTemplate><%# Eval("spell") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("spell") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="保存" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
<form method="post" action="">
<input type="hidden" name="a_aid" value="0" /><input type="hidden" name="b_bid" value="0" />
名称（多个以空格分开）：<input type="text" name="tits" /> 拼音（同上）：<input type="text" name="spells" /> 优先级：<input type="text" name="pri" value="0" />
<input type="submit" value="添加三级分类" />
</form>
<script type="text/javascript">document.getElementsByName('a_aid')[0].value=(location.search.match(/[?&]aid=(\d+)/)||[0,0])[1];document.getElementsByName('b_bid')[0].value=(location.search.match(/[?&]bid=(\d+)/)||[0,0])[1];</script>
</body>
</html>
