<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Toolbar.ascx.cs" Inherits="Includes_Toolbar" %>
<div class="toolbar">
    <asp:Label ID="lblTitulo" runat="server" />
    <asp:HyperLink ID="LinkReservar" runat="server" />
    <asp:Button ID="BotonReservar" runat="server" />
</div>
