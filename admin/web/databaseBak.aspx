<%@ Page Language="C#" CodeFile="databaseBak.aspx.cs" Inherits="admin_databaseBak" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>数据库备份</title></head>
<body>
<form id="form1" runat="server">
备份文件 <asp:TextBox ID="c_dbbak" runat="server" Columns="60" /> <input type="submit" id="Button1" runat="server" value="开始备份" onserverclick="Button1_ServerClick" />
</form>
</body>
</html>
