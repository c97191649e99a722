<%@ Page Language="C#" CodeFile="ftp.aspx.cs" Inherits="ftp" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8"><title>FTP</title></head>
<body>
FTP
</body>
</html>
