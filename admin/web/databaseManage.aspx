<%@ Page Language="C#" CodeFile="databaseManage.aspx.cs" Inherits="admin_databaseManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>数据库管理</title></head>
<body>
<form id="form1" runat="server">
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false"
	OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
	<Columns>
		<asp:BoundField DataField="DBName" HeaderText="数据库名" />
		<asp:BoundField DataField="DBType" HeaderText="类型" />
		<asp:BoundField DataField="DBSize" HeaderText="大小(M)" />
		<asp:BoundField DataField="CreateDate" HeaderText="创建日期" />
		<asp:BoundField DataField="StopDate" HeaderText="到期日期" />
		<asp:BoundField DataField="DBState" HeaderText="状态" />
		<asp:BoundField DataField="MName" HeaderText="管理员" />
		<asp:TemplateField HeaderText="操作">
			<ItemTemplate>
				<asp:Button ID="Button1" runat="server" Text="停止" CommandName="停止" CommandArgument='<%# Eval("DBID") + "|" + Eval("DBName") + "|" + Eval("DBType") %>' OnClientClick="return confirm('确认要停止此数据库吗？')" />
				<asp:Button ID="Button2" runat="server" Text="删除" CommandName="删除" CommandArgument='<%# Eval("DBID") + "|" + Eval("DBName") + "|" + Eval("DBType") %>' OnClientClick="return confirm('确认要删除此数据库吗？')" />
				<asp:Button ID="Button3" runat="server" Text="设置" CommandName="设置" CommandArgument='<%# Eval("DBID") + "|" + Eval("DBName") + "|" + Eval("DBType") %>' />
			</ItemTemplate>
		</asp:TemplateField>
	</Columns>
</asp:GridView>
</form>
</body>
</html>
