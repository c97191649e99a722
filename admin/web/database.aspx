<%@ Page Language="C#" CodeFile="database.aspx.cs" Inherits="database" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>数据库设置</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>MSSQL数据库文件路径</td><td><input type="text" id="c_sqlsrc" runat="server" /> <input type="submit" id="Button1" runat="server" value="保存" onserverclick="Button1_ServerClick" /></td></tr>
<tr><td>sa密码</td><td><input type="text" id="c_sa" runat="server" /> <input type="submit" id="Button2" runat="server" value="保存" onserverclick="Button2_ServerClick" /></td></tr>
<tr><td>root密码</td><td><input type="text" id="c_root" runat="server" /> <input type="submit" id="Button3" runat="server" value="保存" onserverclick="Button3_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
