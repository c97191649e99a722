<%@ Page Language="C#" CodeFile="vcManage.aspx.cs" Inherits="vcManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>网站设置</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>网站文件路径</td><td><input type="text" id="c_websrc" runat="server" /></td></tr>
<tr><th colspan="2">默认文档</th></tr>
<tr><td>HTML</td><td><input type="text" id="c_htmldoc" runat="server" /></td></tr>
<tr><td>ASP</td><td><input type="text" id="c_aspdoc" runat="server" /></td></tr>
<tr><td>CGI</td><td><input type="text" id="c_cgidoc" runat="server" /></td></tr>
<tr><td>PHP</td><td><input type="text" id="c_phpdoc" runat="server" /></td></tr>
<tr><td>ASP.NET 1.1</td><td><input type="text" id="c_asp1doc" runat="server" /></td></tr>
<tr><td>ASP.NET 2.0</td><td><input type="text" id="c_asp2doc" runat="server" /></td></tr>
<tr><th colspan="2">脚本映射</th></tr>
<tr><td>禁止下载</td><td><input type="text" id="c_undown" runat="server" size="80" /></td></tr>
<tr><td>ASP</td><td><input type="text" id="c_asp" runat="server" size="80" readonly="readonly" value=".asp,C:\WINDOWS\system32\inetsrv\asp.dll,5,GET,HEAD,POST,TRACE" /></td></tr>
<tr><td>CGI</td><td><input type="text" id="c_cgi" runat="server" size="80" /></td></tr>
<tr><td>PHP</td><td><input type="text" id="c_php" runat="server" size="80" /></td></tr>
<tr><td>ASP.NET 1.1</td><td><input type="text" id="c_asp1" runat="server" size="80" readonly="readonly" value=".aspx,C:\WINDOWS\Microsoft.NET\Framework\v1.1.4322\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG" /></td></tr>
<tr><td>ASP.NET 2.0</td><td><input type="text" id="c_asp2" runat="server" size="80" readonly="readonly" value=".aspx,C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
	<asp:Button ID="Button3" runat="server" Text="恢复默认脚本" OnClick="Button3_Click" /></td></tr>
</table>
</form>
</body>
</html>
