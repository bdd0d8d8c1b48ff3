<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Computer_Edit.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Computer_Edit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function ShowAssignPackageVariableForm() {
                radopen('/Pages/OSD/AssignMetaDataComputer.aspx', 'RadWindowAssignMetadata');
            }
            function showRadwindowAdbrowser() {
                radopen('/Pages/Settings/ADBrowser.aspx', 'RadWindowADBrowser');
            }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="hf_collectionIds" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="LabelComputerNameDesc" runat="server" Text="Computer name" /></td>
            <td><asp:Label ID="LabelComputerName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelOU" runat="server" Text="Organizational Unit" /></td>
            <td><telerik:RadComboBox ID="DrpDwnLstOURad" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DrpDwnLstOURad_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="label_PrimaryUser" runat="server" Text="Primary user" /></td>
            <td><telerik:RadSearchBox ID="RadSearchBoxPrimaryUser" runat="server" EmptyMessage="domain\username" /></td>
        </tr>
        <tr id="trMDT1" runat="server"><td colspan="2">MDT Roles</td></tr>
        <tr id="trMDT2" runat="server">
            <td colspan="2">
                <telerik:RadSearchBox ID="RadSearchBoxAvailable" runat="server" EmptyMessage="Search roles" OnSearch="RadSearchBoxAvailable_Search" />
                <telerik:RadListBox ID="RadListBoxRoles" runat="server" AllowTransfer="true" TransferToID="RadListBoxSelectedRoles" OnItemDataBound="RadListBoxRoles_ItemDataBound" />
                <telerik:RadListBox ID="RadListBoxSelectedRoles" runat="server" />
            </td>
        </tr>
        <tr id="trMDT3" runat="server" visible="false"><td colspan="2"></td></tr>
        <tr id="trMDT4" runat="server">
            <td colspan="2">
                <asp:CheckBox ID="CheckBoxAllowInstall" runat="server" Text="Allow OS installation" />
                <asp:CheckBox ID="CheckBoxUSMT" runat="server" Text="Keep user data (USMT)" />
            </td>
        </tr>
    </table>
    <asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</asp:Content>
