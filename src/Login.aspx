<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>GRSalas</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="idiomasBanderas" runat="server" />
        <asp:Repeater ID="RpBanderas" runat="server" OnItemCommand="RpBanderas_ItemCommand" OnItemDataBound="RpBanderas_ItemDataBound">
            <ItemTemplate>
                <asp:ImageButton ID="BanderasImageButton" runat="server" CommandArgument='<%# Eval("CULTURA") %>' ImageUrl='<%# "App_Themes/img/" + Eval("CULTURA").ToString().Substring(0, 2).ToUpper() + "-flag.gif" %>' />
                <asp:HiddenField ID="descIdioma" runat="server" Value='<%# Eval("DESC_IDIOMA") %>' />
            </ItemTemplate>
        </asp:Repeater>
        <h1><asp:Label ID="Label4" runat="server" /></h1>
        <div id="trMessage" runat="server" class="mensaje"></div>
        <p><asp:Label ID="Label5" runat="server" AssociatedControlID="UsuarioTextBox" /> <asp:TextBox ID="UsuarioTextBox" runat="server" /></p>
        <p><asp:Label ID="Label6" runat="server" AssociatedControlID="ContrasenaTextBox" /> <asp:TextBox ID="ContrasenaTextBox" runat="server" TextMode="Password" /></p>
        <asp:Button ID="AceptarSbm" runat="server" Text="<%$ Resources:Resource, Aceptar %>" OnClick="AceptarSbm_Click" />
    </form>
</body>
</html>
