<%@ Page Language="C#" CodeFile="createSite.aspx.cs" Inherits="admin_createSite" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>创建站点</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>用户名</td><td><input type="text" id="c_username" runat="server" /></td></tr>
<tr><td>密码</td><td><input type="text" id="c_pass1" runat="server" /></td></tr>
<tr><td>空间(M)</td><td><input type="text" id="c_size" runat="server" /></td></tr>
<tr><td>连接数</td><td><input type="text" id="c_connects" runat="server" /></td></tr>
<tr><td>到期日期</td><td><input type="text" id="c_stopdate" runat="server" /> <input type="checkbox" id="c_nodate" runat="server" />永不过期</td></tr>
<tr><td>域名</td><td><asp:TextBox ID="c_domain" runat="server" />
	<asp:Button ID="Button2" runat="server" Text="添加" OnClick="Button2_Click" />
	<asp:Button ID="Button3" runat="server" Text="移除" OnClick="Button3_Click" />
	<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" /></td></tr>
<tr><td>脚本</td><td><input type="checkbox" id="c_asp" runat="server" />asp
	<input type="checkbox" id="c_php" runat="server" />php
	<input type="checkbox" id="c_cgi" runat="server" />cgi
	<input type="checkbox" id="c_asp1" runat="server" />asp.net1
	<input type="checkbox" id="c_asp2" runat="server" />asp.net2
	<input type="checkbox" id="c_ban" runat="server" />IP绑定</td></tr>
<tr><td>选项</td><td><input type="checkbox" id="c_allownoname" runat="server" />允许匿名访问
	<input type="checkbox" id="c_runnow" runat="server" />立即启动</td></tr>
<tr><td>备注</td><td><textarea id="c_remark" runat="server"></textarea></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="创建" onserverclick="Button1_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
