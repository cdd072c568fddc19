<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtCategories.Categories_A" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>一级分类</title>
<script type="text/javascript">function ms(o){} function m(o){} function del(o){return confirm('确定删除吗？');}</script>
</head>
<body>
<h2>一级分类</h2>
<form id="form1" runat="server">
<asp:DataGrid id="dataGrid1" runat="server" AutoGenerateColumns="false" CellPadding="4"
 OnEditCommand="OnEditCommand_Event" OnCancelCommand="OnCancelCommand_Event" OnUpdateCommand="OnUpdateCommand_Event"
 OnDeleteCommand="OnDeleteCommand_Event" OnItemCreated="OnItemCreated_Event">
<Columns>
<asp:BoundColumn DataField="aid" HeaderText="编号" ReadOnly="true" />
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><%# Eval("tit") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("tit") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="bCount" HeaderText="二级分类" ReadOnly="true" />
<asp:BoundColumn DataField="cCount" HeaderText="三级分类" ReadOnly="true" />
<asp:TemplateColumn HeaderText="目录"><ItemTemplate><%# Eval("dir") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("dir") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="优先级"><ItemTemplate><%# Eval("pri") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("pri") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="拼音"><ItemTemplate><%# Eval("spell") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("spell") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="状态"><ItemTemplate><%# Getstate((int)Eval("aid"),(byte)Eval("state")) %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("state") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="保存" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
<form method="post" action="">
名称：<input type="text" name="atit" /> 目录：<input type="text" name="dir" /> 优先级：<input type="text" name="pri" value="0" />
拼音：<input type="text" name="spell" /> 状态：<input type="text" name="state" value="1" /> <input type="submit" value="添加一级分类" />
</form>
</body>
</html>
