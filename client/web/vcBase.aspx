<%@ Page Language="C#" CodeFile="vcBase.aspx.cs" Inherits="client_vcBase" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>站点信息</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td colspan="2">站点信息</td></tr>
<tr><td>IP：</td><td><asp:Label ID="l_ip" runat="server" /></td></tr>
<tr><td>FTP用户名：</td><td><asp:Label ID="l_ftp" runat="server" /></td></tr>
<tr><td>到期日期：</td><td><asp:Label ID="l_stopdate" runat="server" /></td></tr>
<tr><td>脚本：</td><td><asp:Label ID="l_scripts" runat="server" /></td></tr>
<tr><td>连接数：</td><td><asp:Label ID="l_connects" runat="server" /></td></tr>
<tr><td colspan="2">FTP</td></tr>
<tr><td>FTP地址：</td><td><asp:Label ID="c_ip" runat="server" /></td></tr>
<tr><td>FTP用户名：</td><td><asp:Label ID="c_ftp" runat="server" /></td></tr>
<tr><td>到期日期：</td><td><asp:Label ID="c_stopdate" runat="server" /></td></tr>
<tr><td>密码：</td><td><input type="text" id="c_password" runat="server" /> <input type="submit" id="Button1" value="修改密码" runat="server" onserverclick="Button1_ServerClick" /></td></tr>
</table>
<table>
<tr><td colspan="3">域名 (IP：<asp:Label ID="c_ip2" runat="server" />)</td></tr>
<%= tdHTML %>
<tr><td>添加域名：</td><td><input type="text" id="c_add_domains" runat="server" /></td><td><input type="submit" id="Button2" value="添加" runat="server" onserverclick="Button2_ServerClick" /></td></tr>
</table>
<table>
<tr><td>默认文档：</td><td><input type="text" id="c_sindex" runat="server" /></td><td><input type="submit" id="Button3" value="修改" runat="server" onserverclick="Button3_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
