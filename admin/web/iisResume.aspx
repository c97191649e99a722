<%@ Page Language="C#" CodeFile="iisResume.aspx.cs" Inherits="admin_iisResume" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>IIS恢复</title></head>
<body>
IIS恢复
</body>
</html>
