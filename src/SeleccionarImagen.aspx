<%@ Page Language="C#" MasterPageFile="~/Views/MasterPageEmpty.master" AutoEventWireup="true" CodeBehind="SeleccionarImagen.aspx.cs" Inherits="SeleccionarImagen" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagName="Toolbar" TagPrefix="uc" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Toolbar ID="Toolbar" runat="server" />
    <h2><asp:Label ID="lblTituloPagina" runat="server" /></h2>
    <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="cmdGuardar" runat="server" Text="<%$ Resources:Resource, Guardar %>" OnClick="Guardar_Click" />
    <asp:Button ID="cmdSalir" runat="server" Text="<%$ Resources:Resource, Salir %>" OnClick="Salir_Click" />
</asp:Content>
