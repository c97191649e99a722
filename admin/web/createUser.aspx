<%@ Page Language="C#" CodeFile="createUser.aspx.cs" Inherits="admin_createUser" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>创建管理员</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>姓名</td><td><input type="text" id="c_Rname" runat="server" /> <asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>用户名</td><td><input type="text" id="c_Mname" runat="server" /> <asp:Label ID="Label2" runat="server" /></td></tr>
<tr><td>密码</td><td><input type="password" id="c_Mpassword" runat="server" /> <asp:Label ID="Label3" runat="server" /></td></tr>
<tr><td>确认密码</td><td><input type="password" id="c_Mpassword2" runat="server" /></td></tr>
<tr><td>电话</td><td><input type="text" id="c_Phone" runat="server" /></td></tr>
<tr><td>Email</td><td><input type="text" id="c_Email" runat="server" /></td></tr>
<tr><td>地址</td><td><input type="text" id="c_Address" runat="server" /></td></tr>
<tr><td>备注</td><td><textarea id="c_Remark" runat="server"></textarea></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="创建" onserverclick="Submit1_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
