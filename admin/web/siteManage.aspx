<%@ Page Language="C#" CodeFile="siteManage.aspx.cs" Inherits="admin_siteManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>站点管理</title>
<script type="text/javascript">
function SelectAll(checked) {
	var boxes = document.getElementsByTagName("input");
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].type == "checkbox") boxes[i].checked = checked;
}
</script>
</head>
<body>
<form id="form1" runat="server">
域名: <asp:TextBox ID="searchDomain" runat="server" />
<asp:Button ID="Button4" runat="server" Text="查询" OnClick="Button4_Click" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
	OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging" OnRowCommand="GridView1_RowCommand">
	<Columns>
		<asp:TemplateField>
			<HeaderTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></HeaderTemplate>
			<ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate>
		</asp:TemplateField>
		<asp:BoundField DataField="SID" HeaderText="ID" />
		<asp:BoundField DataField="SName" HeaderText="用户名" />
		<asp:BoundField DataField="SState" HeaderText="状态" />
		<asp:BoundField DataField="SSize" HeaderText="空间(M)" />
		<asp:BoundField DataField="SConnects" HeaderText="连接数" />
		<asp:BoundField DataField="CreateDate" HeaderText="创建日期" />
		<asp:BoundField DataField="StopDate" HeaderText="到期日期" />
		<asp:BoundField DataField="SDomain" HeaderText="绑定" />
		<asp:TemplateField HeaderText="操作">
			<ItemTemplate>
				<asp:Button ID="button1" runat="server" Text="停止" CommandName="停止" CommandArgument='<%# Eval("SName") %>' />
				<asp:Button ID="button2" runat="server" Text="删除" CommandName="删除" CommandArgument='<%# Eval("SID") + "|" + Eval("SName") %>' />
				<asp:Button ID="button3" runat="server" Text="设置" CommandName="设置" CommandArgument='<%# Eval("SID") %>' />
			</ItemTemplate>
		</asp:TemplateField>
	</Columns>
</asp:GridView>
<asp:Button ID="Button7" runat="server" Text="批量启动" OnClick="Button7_Click" />
<asp:Button ID="Button6" runat="server" Text="批量停止" OnClick="Button6_Click" />
<asp:Button ID="Button5" runat="server" Text="批量删除" OnClick="Button5_Click" />
</form>
</body>
</html>
