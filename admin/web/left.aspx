<%@ Page Language="C#" CodeFile="left.aspx.cs" Inherits="left" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>left</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>用户: <asp:Label ID="Label3" runat="server" /></td></tr>
<tr><td>上次登录: <asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>上次IP: <asp:Label ID="Label2" runat="server" /></td></tr>
<tr><td><asp:LinkButton ID="LinkButton1" runat="server" Text="退出" OnClick="LinkButton1_Click" /></td></tr>
<tr><th>站点</th></tr>
<tr><td><a href="siteManage.aspx" target="body">站点管理</a></td></tr>
<tr><td><a href="createSite.aspx" target="body">创建站点</a></td></tr>
<tr><td><a href="siteLog.aspx" target="body">站点日志</a></td></tr>
<tr><th>数据库</th></tr>
<tr><td><a href="databaseManage.aspx" target="body">数据库管理</a></td></tr>
<tr><td><a href="createMySQL.aspx" target="body">创建MySQL数据库</a></td></tr>
<tr><td><a href="createMSSQL.aspx" target="body">创建MSSQL数据库</a></td></tr>
<tr><td><a href="databaseLog.aspx" target="body">数据库日志</a></td></tr>
<tr><td><a href="database.aspx" target="body">数据库设置</a></td></tr>
<tr><th>管理员</th></tr>
<tr><td><a href="userManage.aspx" target="body">管理员列表</a></td></tr>
<tr><td><a href="createUser.aspx" target="body">创建管理员</a></td></tr>
<tr><th>系统</th></tr>
<tr><td><a href="iisBak.aspx" target="body">IIS备份</a></td></tr>
<tr><td><a href="databaseBak.aspx" target="body">数据备份</a></td></tr>
<tr><td><a href="iisResume.aspx" target="body">IIS恢复</a></td></tr>
<tr><td><a href="planTask.aspx" target="body">计划任务</a></td></tr>
<tr><td><a href="systemSet.aspx" target="body">系统设置</a></td></tr>
<tr><td><a href="vcManage.aspx" target="body">网站设置</a></td></tr>
<tr><td><a href="ftp.aspx" target="body">FTP</a></td></tr>
<tr><td><a href="systemLog.aspx" target="body">系统日志</a></td></tr>
</table>
</form>
</body>
</html>
