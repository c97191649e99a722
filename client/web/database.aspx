<%@ Page Language="C#" CodeFile="database.aspx.cs" Inherits="client_database" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>数据库信息</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>IP：</td><td><%= ip %></td></tr>
<tr><td>数据库名：</td><td><%= HttpUtility.HtmlEncode(dbname) %></td></tr>
<tr><td>类型：</td><td><%= dbtype %></td></tr>
<tr><td>大小(M)：</td><td><%= dbsize %></td></tr>
<tr><td>创建日期：</td><td><%= createdate %></td></tr>
<tr><td>到期日期：</td><td><%= stopStr %></td></tr>
<tr><td>状态：</td><td><%= dbstate == "1" ? "运行" : "停止" %> <input type="submit" id="Button2" value="启动" runat="server" onserverclick="Button2_ServerClick" /> <input type="submit" id="Button1" value="停止" runat="server" onserverclick="Button1_ServerClick" /></td></tr>
<tr><td>数据库密码：</td><td><input type="text" id="c_password1" runat="server" /> <input type="submit" id="Button3" value="修改" runat="server" onserverclick="Button3_ServerClick" /></td></tr>
<tr><td>FTP密码：</td><td><input type="text" id="c_password2" runat="server" /> <input type="submit" id="Button4" value="修改" runat="server" onserverclick="Button4_ServerClick" /></td></tr>
</table>
</form>
</body>
</html>
