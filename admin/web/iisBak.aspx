<%@ Page Language="C#" CodeFile="iisBak.aspx.cs" Inherits="admin_iisBak" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>IIS备份</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>备份主机</td><td><asp:TextBox ID="c_iisbak" runat="server" Columns="60" /> <input type="submit" id="Button1" runat="server" value="备份" onserverclick="Button1_ServerClick" /></td></tr>
<tr><td>备份主机数据</td><td><asp:TextBox ID="c_iisdbbak" runat="server" Columns="60" /> <input type="submit" id="Button2" runat="server" value="备份" onserverclick="Button2_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
