<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConfigMgrInfo.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ConfigMgrInfo" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="true" OnNeedDataSource="RadGridDefault_NeedDataSource" />
</asp:Content>
