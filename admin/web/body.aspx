<%@ Page Language="C#" CodeFile="body.aspx.cs" Inherits="body" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>body</title></head>
<body>
欢迎使用虚拟主机管理系统
</body>
</html>
