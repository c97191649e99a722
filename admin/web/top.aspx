<%@ Page Language="C#" CodeFile="top.aspx.cs" Inherits="top" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>top</title></head>
<body>
虚拟主机管理 当前用户: <asp:Label ID="Label1" runat="server" />
</body>
</html>
