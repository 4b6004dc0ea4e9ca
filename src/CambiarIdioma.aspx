<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CambiarIdioma.aspx.cs" Inherits="CambiarIdioma" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>GRSalas</title>
</head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
