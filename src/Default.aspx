<%@ Page Language="C#" MasterPageFile="~/MasterPages/MasterPage.master" Inherits="PageBase" Title="GRSalas" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server"></asp:Content>
