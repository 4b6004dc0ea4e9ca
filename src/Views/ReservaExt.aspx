<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReservaExt.aspx.cs" Inherits="ReservaExt" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>GRSalas</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><asp:Label ID="label1" runat="server" /></h2>
        <p><asp:Label ID="label1a" runat="server" /></p>
        <p><asp:Label ID="label2" runat="server" /></p>
        <p><asp:Label ID="label3" runat="server" /></p>
        <p><asp:Label ID="label4" runat="server" /></p>
        <p><asp:Label ID="label5" runat="server" /></p>
        <asp:Button ID="cmdAceptar" runat="server" Visible="false" OnClick="cmdAceptar_Click" />
        <asp:Button ID="cmdCancelar" runat="server" Visible="false" OnClick="cmdCancelar_Click" />
        <asp:Button ID="cmdSalir" runat="server" />
    </form>
</body>
</html>
