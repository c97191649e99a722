<%@ Page Language="C#" CodeFile="siteLog.aspx.cs" Inherits="admin_siteLog" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>站点日志</title></head>
<body>
<form id="form1" runat="server">
从 <asp:TextBox ID="date_f" runat="server" /> 到 <asp:TextBox ID="date_t" runat="server" />
管理员 <asp:TextBox ID="username" runat="server" />
<asp:Button ID="Button1" runat="server" Text="查询" OnClick="Button1_Click" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
	OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
	<Columns>
		<asp:BoundField DataField="LTime" HeaderText="时间" />
		<asp:BoundField DataField="MName" HeaderText="管理员" />
		<asp:BoundField DataField="LEvent" HeaderText="事件" />
	</Columns>
</asp:GridView>
</form>
</body>
</html>
