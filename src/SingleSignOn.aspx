<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SingleSignOn.aspx.cs" Inherits="SingleSignOn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>GRSalas</title>
</head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
