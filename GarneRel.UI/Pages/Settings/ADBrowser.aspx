<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ADBrowser.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ADBrowser" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <asp:HiddenField ID="HiddenField1" runat="server" />
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server" />
    <telerik:RadComboBox ID="RadComboDomains" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DrpDwnLstOU_SelectedIndexChanged" />
    <p><asp:Label ID="LabelAD" runat="server" /></p>
    <telerik:RadTreeView ID="RadTreeViewAD" runat="server" Height="450px" OnNodeExpand="RadTreeViewAD_NodeExpand" OnNodeDataBound="RadTreeViewAD_NodeDataBound" OnNodeClick="RadTreeViewAD_Click" />
    <p>LDAP path: <asp:Label ID="LabelldapPath" runat="server" /></p>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
