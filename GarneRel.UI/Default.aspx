<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="GarneRel.UI.Default" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadBinaryImage ID="RadBinaryImageLogo" runat="server" AlternateText="" />
</asp:Content>
<asp:Content ID="ContentScriptBody" ContentPlaceHolderID="ContentplaceholderScriptBody" runat="server">
    <telerik:RadScriptBlock ID="RadScriptCompViewCheck" runat="server" />
</asp:Content>
