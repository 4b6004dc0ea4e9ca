<%@ Page Language="C#" MasterPageFile="~/Views/MasterPageEmpty.master" AutoEventWireup="true" CodeBehind="PageError.aspx.cs" Inherits="PageError" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><%= GetGlobalResourceObject("Resource", "ErrorPagina") %></h2>
</asp:Content>
