<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Import.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Import" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockImport" runat="server">
        <script type="text/javascript">
            function showRadwindowImportValidate() {
                var w = GetRadWindow();
                var owner = w ? w.BrowserWindow : window;
                owner.radopen('/Pages/OSD/ImportValidate.aspx', 'RadwindowImportValidate');
            }
        </script>
    </telerik:RadCodeBlock>
    <table>
        <tr><td>Site</td></tr>
        <tr><td><telerik:RadComboBox ID="DropDownListSites" runat="server" /></td></tr>
        <tr><td>OSD Collection</td></tr>
        <tr><td><telerik:RadComboBox ID="DrpDwnLstCollection" runat="server" /></td></tr>
        <tr id="trRolesDesc" runat="server"><td>MDT Roles</td></tr>
        <tr id="trRoles" runat="server">
            <td>
                <telerik:RadListBox ID="ListBoxRoles" runat="server" AllowTransfer="true" TransferToID="ListBoxSelectedRoles" SelectionMode="Multiple" />
                <telerik:RadListBox ID="ListBoxSelectedRoles" runat="server" SelectionMode="Multiple" />
            </td>
        </tr>
        <tr id="trOUSep" runat="server"><td><hr /></td></tr>
        <tr id="trOUDesc" runat="server"><td>Organizational Unit</td></tr>
        <tr id="trOU" runat="server"><td><telerik:RadComboBox ID="DrpDwnLstOU" runat="server" /></td></tr>
        <tr><td>Data file</td></tr>
        <tr><td><telerik:RadAsyncUpload ID="RadAsyncUploadImport" runat="server" MaxFileInputsCount="1" /></td></tr>
    </table>
    <telerik:RadNotification ID="RadNotificationFormatPopup" runat="server" Title="Data file format" VisibleOnPageLoad="true" AutoCloseDelay="0" Position="TopRight" Width="420px" />
    <telerik:RadButton ID="ButtonImport" runat="server" Text="Import" OnClick="ButtonImport_Click" />
</asp:Content>
