<%@ Page Language="C#" Inherits="PrilaRio.JALMENIA.MgmtGatherer.XmlRegexUtilEdiotr" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>采集规则</title>
<script type="text/javascript">function ms(o){} function m(o){} function del(o){return confirm('确定删除吗？');}</script>
</head>
<body>
<h2>采集规则</h2>
<form id="form1" runat="server">
<asp:DataGrid id="dataGrid1" runat="server" AutoGenerateColumns="false" CellPadding="4"
 OnEditCommand="OnEditCommand_Event" OnCancelCommand="OnCancelCommand_Event" OnUpdateCommand="OnUpdateCommand_Event"
 OnDeleteCommand="OnDeleteCommand_Event" OnItemCreated="OnItemCreated_Event">
<Columns>
<asp:BoundColumn DataField="c" HeaderText="规则" ReadOnly="true" />
<asp:TemplateColumn HeaderText="d"><ItemTemplate><%# HttpUtility.HtmlEncode(Eval("d")) %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("d") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="e"><ItemTemplate><%# HttpUtility.HtmlEncode(Eval("e")) %></ItemTemplate><EditItemTemplate> <asp:TextBox runat="server" Text='<%# Eval("e") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="保存" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
