<%@ Page Language="C#" CodeFile="vcMain.aspx.cs" Inherits="client_vcMain" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>站点管理</title></head>
<frameset rows="*">
<frame name="main" src="vcBase.aspx" />
</frameset>
</html>
