<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order-View.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.Default" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
</asp:Content>
