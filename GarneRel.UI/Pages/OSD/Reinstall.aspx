<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Reinstall.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Reinstall" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentScript" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        if (!window.Sys) window.Sys = { Application: { add_load: function (f) { window.addEventListener('load', f); } } };
        function showRadWindowAssignMetaDataRole() {
            __radWin('RadWindowAssignMetaDataRole', '/Pages/OSD/AssignMetaDataRole.aspx', 'Package Variables', '1090px', '600px', true, 'AssignMetaDataRoleClose');
        }
        function AssignMetaDataRoleClose() { document.getElementById('<%= RadBtnSaveWithMetadata.ClientID %>').click(); }
        function showRadwindowAdbrowser() { }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxyReinstall" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelReinstall" runat="server" LoadingPanelID="RadAjaxLoadingPanel1">
        <table>
            <tr>
                <td>
                    <table>
                        <tr>
                            <td><asp:Label ID="LabelOSDesc" runat="server" Text="Collection" /></td>
                            <td><telerik:RadComboBox ID="DrpDwnLstCollection" runat="server" Width="220px" /></td>
                        </tr>
                        <tr id="trApplyChanges" runat="server">
                            <td></td>
                            <td><asp:CheckBox ID="CheckBoxUpdateComputers" runat="server" Text="Update computer settings" Checked="true" AutoPostBack="true" OnCheckedChanged="CheckBoxUpdateComputers_CheckedChanged" /></td>
                        </tr>
                        <tr>
                            <td><asp:Label ID="LabelPrimaryUser" runat="server" Text="Primary user" Visible="false" /></td>
                            <td><telerik:RadSearchBox ID="RadSearchBoxPrimaryUser" runat="server" Width="220px" Visible="false" /></td>
                        </tr>
                        <tr id="trOU" runat="server">
                            <td><asp:Label ID="LabelOUDesc" runat="server" Text="Organizational unit" /></td>
                            <td><telerik:RadComboBox ID="DrpDwnLstOU" runat="server" Width="220px" AutoPostBack="true" OnSelectedIndexChanged="DrpDwnLstOU_SelectedIndexChanged" /></td>
                        </tr>
                        <tr id="trOSInstall" runat="server">
                            <td></td>
                            <td><asp:CheckBox ID="CheckBoxAllowInstall" runat="server" Text="Allow OS installation" /></td>
                        </tr>
                        <tr id="trUSMT" runat="server">
                            <td></td>
                            <td>
                                <asp:CheckBox ID="CheckBoxUSMT" runat="server" Text="Keep user data (USMT)" />
                                <asp:CheckBox ID="CheckBoxPXE" runat="server" Text="Clear PXE" />
                            </td>
                        </tr>
                    </table>
                </td>
                <td id="tdMDTRoles" runat="server">
                    <telerik:RadSearchBox ID="RadSearchBoxAvailable" runat="server" EmptyMessage="Search roles" OnSearch="RadSearchBoxAvailable_Search" />
                    <telerik:RadListBox ID="RadListBoxRoles" runat="server" AllowTransfer="true" TransferToID="RadListBoxSelectedRoles" OnItemDataBound="RadListBoxRoles_ItemDataBound" />
                    <asp:Label ID="LabelSeletedRoles" runat="server" Text="Selected roles" />
                    <telerik:RadListBox ID="RadListBoxSelectedRoles" runat="server" />
                </td>
            </tr>
            <tr>
                <td id="tdButtons" runat="server" colspan="2">
                    <telerik:RadButton ID="RadBtnSaveWithMetadata" runat="server" Text="Reinstall with package variables" OnClick="RadBtnSaveWithMetadata_Click" />
                    <telerik:RadButton ID="ButtonReinstall" runat="server" Text="Reinstall" OnClick="ButtonReinstall_Click" />
                    <telerik:RadButton ID="ButtonClose" runat="server" Text="Close" OnClick="ButtonClose_Click" />
                </td>
            </tr>
        </table>
    </telerik:RadAjaxPanel>
</asp:Content>
