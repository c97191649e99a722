<%@ Page Language="C#" CodeFile="userManage.aspx.cs" Inherits="userManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>管理员列表</title></head>
<body>
<form id="form1" runat="server">
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
	OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging" OnRowCommand="GridView1_RowCommand">
	<Columns>
		<asp:BoundField DataField="MID" HeaderText="ID" />
		<asp:BoundField DataField="MName" HeaderText="用户名" />
		<asp:BoundField DataField="RName" HeaderText="姓名" />
		<asp:BoundField DataField="Phone" HeaderText="电话" />
		<asp:BoundField DataField="Email" HeaderText="Email" />
		<asp:BoundField DataField="LastLoginDate" HeaderText="最后登录" />
		<asp:BoundField DataField="LastLoginIP" HeaderText="登录IP" />
		<asp:TemplateField HeaderText="操作">
			<ItemTemplate>
				<asp:Button ID="button1" runat="server" Text="设置" CommandName="设置" CommandArgument='<%# Eval("MID") %>' />
				<asp:Button ID="button2" runat="server" Text="删除" CommandName="删除" CommandArgument='<%# Eval("MID") %>' />
			</ItemTemplate>
		</asp:TemplateField>
	</Columns>
</asp:GridView>
<a href="createUser.aspx">创建管理员</a>
</form>
</body>
</html>
