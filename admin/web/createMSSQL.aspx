<%@ Page Language="C#" CodeFile="createMSSQL.aspx.cs" Inherits="admin_createMSSQL" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>创建MSSQL数据库</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>数据库名</td><td><input type="text" id="c_dbname" runat="server" /></td></tr>
<tr><td>密码</td><td><input type="password" id="c_Password1" runat="server" /></td></tr>
<tr><td>大小(M)</td><td><input type="text" id="c_size" runat="server" /></td></tr>
<tr><td>到期时间</td><td><input type="text" id="c_stopdate" runat="server" /> <input type="checkbox" id="c_nodate" runat="server" />永不过期</td></tr>
<tr><td>备注</td><td><textarea id="c_remark" runat="server"></textarea></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="创建" onserverclick="Button1_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
