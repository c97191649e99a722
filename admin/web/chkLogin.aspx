<%@ Page Language="C#" CodeFile="chkLogin.aspx.cs" Inherits="admin_chkLogin" %>
