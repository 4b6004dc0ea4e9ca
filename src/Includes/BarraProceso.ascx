<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="BarraProceso.ascx.cs" Inherits="Includes_BarraProceso" %>
<asp:UpdateProgress ID="UpdateProgress1" runat="server">
    <ProgressTemplate><asp:Literal ID="litCargando" runat="server" Text="<%$ Resources:Resource, Cargando %>" /></ProgressTemplate>
</asp:UpdateProgress>
