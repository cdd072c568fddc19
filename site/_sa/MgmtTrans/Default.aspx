<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtTrans.Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>交易类型</title>
<script type="text/javascript">function ms(o){} function m(o){} function del(o){return confirm('确定删除吗？');}</script>
</head>
<body>
<h2>交易类型</h2>
<form id="form1" runat="server">
<asp:DataGrid id="dataGrid1" runat="server" AutoGenerateColumns="false" CellPadding="4"
 OnEditCommand="OnEditCommand_Event" OnCancelCommand="OnCancelCommand_Event" OnUpdateCommand="OnUpdateCommand_Event"
 OnDeleteCommand="OnDeleteCommand_Event" OnItemCreated="OnItemCreated_Event">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:TemplateColumn HeaderText="一级分类"><ItemTemplate><%# Eval("aid") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("aid") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="交易类型"><ItemTemplate><%# Eval("trans") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("trans") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><%# Eval("tit") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("tit") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="目录"><ItemTemplate><%# Eval("spell") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("spell") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="优先级"><ItemTemplate><%# Eval("pri") %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("pri") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="保存" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
