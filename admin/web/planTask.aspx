<%@ Page Language="C#" CodeFile="planTask.aspx.cs" Inherits="admin_planTask" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>计划任务</title></head>
<body>
<form id="form1" runat="server">
每天执行时间(HH:mm) <input type="text" id="Text1" runat="server" />
<input type="submit" id="Button1" runat="server" value="修改" onserverclick="Button1_ServerClick" />
<input type="submit" id="Button2" runat="server" value="运行" onserverclick="Button2_ServerClick" />
</form>
</body>
</html>
