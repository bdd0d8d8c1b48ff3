<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSDTemplate_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSDTemplate_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:Label ID="LabelID" runat="server" Visible="false" />
    <asp:HiddenField ID="HiddenFieldCollectionID" runat="server" />
    <table>
        <tr><td><telerik:RadLabel ID="LabelNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelSiteDesc" runat="server" Text="Site" /></td><td><telerik:RadComboBox ID="ComboBoxListSite" runat="server" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelSeriesDesc" runat="server" Text="Number sequencing" /></td><td><telerik:RadComboBox ID="ComboBoxNumberSerieID" runat="server" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelOSImageDesc" runat="server" Text="Device collection" /></td><td><telerik:RadSearchBox ID="RadSearchBoxCollection" runat="server" OnSearch="RadSearchBoxCollection_Search" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelNamingFormatDesc" runat="server" Text="Naming template" /></td><td><telerik:RadTextBox ID="RadTextBoxNamingTemplate" runat="server" Width="300px" />
            <telerik:RadLabel ID="LabelNamingFormatExampleDesc" runat="server" Text="for example PC-####" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelOUDesc" runat="server" Text="Organizational unit" /></td><td><telerik:RadComboBox ID="RadComboBoxOU" runat="server" OnItemDataBound="RadComboBoxOU_ItemDataBound" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelAvailRolesDesc" runat="server" Text="MDT roles" /></td><td><telerik:RadListBox ID="RadListBoxRoles" runat="server" AllowTransfer="true" TransferToID="RadListBoxSelectedRoles" Width="200px" /></td></tr>
        <tr><td><telerik:RadLabel ID="LabelSelRolesDesc" runat="server" Text="Selected roles" /></td><td><telerik:RadListBox ID="RadListBoxSelectedRoles" runat="server" Width="200px" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</asp:Content>
