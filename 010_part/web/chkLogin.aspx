<%@ Page Language="C#" CodeFile="admin_ChkLogin.aspx.cs" Inherits="admin_chkLogin" %>
