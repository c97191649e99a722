<%@ Page Language="C#" CodeFile="showError.aspx.cs" Inherits="admin_showError" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>showError</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label1" runat="server" />
<asp:Button ID="Button1" runat="server" Text="返回" />
</form>
</body>
</html>
