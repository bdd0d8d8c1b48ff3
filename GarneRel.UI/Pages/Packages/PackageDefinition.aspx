<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageDefinition.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.PackageDefinition" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadPanelBar ID="RadPanelBarDefinition" runat="server" />
</asp:Content>
