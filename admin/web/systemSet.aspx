<%@ Page Language="C#" CodeFile="systemSet.aspx.cs" Inherits="systemSet" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>系统设置</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>用户组</td><td><input type="text" id="c_userGroup" runat="server" />
	<input type="submit" id="Button4" runat="server" value="保存" onserverclick="Button4_ServerClick" />
	<input type="submit" id="Button2" runat="server" value="重置" onserverclick="Button2_ServerClick" /></td></tr>
<tr><td>日志保留天数</td><td><input type="text" id="c_logdays" runat="server" />
	<asp:Button ID="Button6" runat="server" Text="保存" OnClick="Button6_Click" />
	<asp:Button ID="Button5" runat="server" Text="重置" OnClick="Button5_Click" /></td></tr>
</table>
</form>
</body>
</html>
