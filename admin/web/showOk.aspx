<%@ Page Language="C#" CodeFile="showOk.aspx.cs" Inherits="admin_showOk" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>showOk</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label1" runat="server" />
<asp:Button ID="Button1" runat="server" Text="返回" />
</form>
</body>
</html>
