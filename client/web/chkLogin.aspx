<%@ Page Language="C#" CodeFile="chkLogin.aspx.cs" Inherits="client_chkLogin" %>
