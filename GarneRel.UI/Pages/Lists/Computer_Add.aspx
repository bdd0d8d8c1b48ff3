<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Computer_Add.aspx.cs" Inherits="GarneRel.UI.Pages.Lists.Computer_Add" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function updateQuickView() {
                var name = document.querySelector('input[name$="RadTextBoxName"]');
                var label = document.querySelector('span[id$="LabelQOName"]');
                if (name && label) label.textContent = name.value;
            }
            function ShowAssignPackageVariableForm() {
                radopen('/Pages/OSD/AssignMetaDataComputer.aspx', 'RadWindowAssignMetadata');
            }
            function closeRadwindowAdbrowser(sender, args) {
                __doPostBack('', '');
            }
        </script>
    </telerik:RadScriptBlock>
    <telerik:RadTabStrip ID="RadTabStrip1" runat="server" MultiPageID="RadMultiPageAddComputer" SelectedIndex="0">
        <Tabs>
            <telerik:RadTab Text="General" Value="general" PageViewID="RadPageViewGeneral" />
            <telerik:RadTab Text="Operating System" Value="os" PageViewID="RadPageViewOS" />
            <telerik:RadTab Text="MDT" Value="mdt" PageViewID="RadPageViewMDT" />
        </Tabs>
    </telerik:RadTabStrip>
    <telerik:RadAjaxPanel ID="RadAjaxPanelGeneral" runat="server">
        <table>
            <tr>
                <td>
                    <telerik:RadMultiPage ID="RadMultiPageAddComputer" runat="server" SelectedIndex="0">
                        <telerik:RadPageView ID="RadPageViewGeneral" runat="server">
                            <table>
                                <tr>
                                    <td><asp:Label ID="LabelTemplateDesc" runat="server" Text="Template" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxTemplate_SelectedIndexChanged" /></td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelNameDesc" runat="server" Text="Computer name" /></td>
                                    <td>
                                        <telerik:RadTextBox ID="RadTextBoxName" runat="server" />
                                        <asp:Image ID="ImageLocked" runat="server" AlternateText="Locked" Visible="false" />
                                        <telerik:RadToolTip ID="RadToolTipLocked" runat="server" TargetControlID="ImageLocked" Text="The name is given by the naming template." />
                                    </td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelMACBiosDesc" runat="server" Text="Identify by" /></td>
                                    <td>
                                        <asp:RadioButtonList ID="RadioButtonListIDType" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="RadioButtonListIDType_SelectedIndexChanged">
                                            <asp:ListItem Value="mac" Text="MAC Address" Selected="True" />
                                            <asp:ListItem Value="smbios" Text="BIOS GUID" />
                                        </asp:RadioButtonList>
                                        <telerik:RadMaskedTextBox ID="RadTextBoxMAC" runat="server" OnLoad="RadTextBoxMAC_Load" />
                                        <telerik:RadMaskedTextBox ID="RadMaskedTextUUID" runat="server" Visible="false" OnLoad="RadMaskedTextUUID_Load" />
                                    </td>
                                </tr>
                            </table>
                            <telerik:RadListBox ID="RadListBoxQOMDTRoles" runat="server" Visible="false" />
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewOS" runat="server">
                            <table>
                                <tr>
                                    <td><asp:Label ID="LabelOS" runat="server" Text="OSD Collection" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxOS" runat="server" /></td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelPrimaryUserDesc" runat="server" Text="Primary user" /></td>
                                    <td><telerik:RadSearchBox ID="RadSearchBoxPrimaryUser" runat="server" EmptyMessage="domain\username" /></td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelSitesDesc" runat="server" Text="Site" /></td>
                                    <td><telerik:RadComboBox ID="RadComboxBoxSites" runat="server" /></td>
                                </tr>
                            </table>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewMDT" runat="server">
                            <table>
                                <tr>
                                    <td><asp:Label ID="LabelOUDesc" runat="server" Text="Organizational Unit" /></td>
                                    <td>
                                        <telerik:RadComboBox ID="RadComboBoxOU" runat="server" />
                                        <telerik:RadButton ID="RadButtonBrowseOU" runat="server" Text="Browse" OnClick="RadButtonBrowseOU_Click" />
                                    </td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelMDTRolesDesc" runat="server" Text="MDT Roles" /></td>
                                    <td>
                                        <telerik:RadSearchBox ID="RadSearchBoxAvailable" runat="server" EmptyMessage="Search roles" OnSearch="RadSearchBoxAvailable_Search" />
                                        <telerik:RadListBox ID="RadListBoxRoles" runat="server" AllowTransfer="true" TransferToID="RadListBoxSelectedRoles" OnItemDataBound="RadListBoxRoles_ItemDataBound" />
                                    </td>
                                </tr>
                                <tr>
                                    <td><asp:Label ID="LabelSelectedRoles" runat="server" Text="Selected roles" /></td>
                                    <td><telerik:RadListBox ID="RadListBoxSelectedRoles" runat="server" OnPreRender="RadListBoxSelectedRoles_PreRender" /></td>
                                </tr>
                                <tr>
                                    <td></td>
                                    <td><asp:CheckBox ID="CheckBoxUSMT" runat="server" Text="Keep user data (USMT)" /></td>
                                </tr>
                            </table>
                        </telerik:RadPageView>
                    </telerik:RadMultiPage>
                </td>
                <td>
                    <telerik:RadPanelBar ID="RadPanelBarComputer" runat="server">
                        <Items>
                            <telerik:RadPanelItem Text="Quick Overview" Expanded="true" />
                        </Items>
                    </telerik:RadPanelBar>
                                    <table>
                                        <tr><td><asp:Label ID="LabelQONameDesc" runat="server" Text="Name" /></td><td><asp:Label ID="LabelQOName" runat="server" /></td></tr>
                                        <tr><td><asp:Label ID="LabelQOOSDesc" runat="server" Text="OSD Collection" /></td><td><asp:Label ID="LabelQOOS" runat="server" /></td></tr>
                                        <tr id="trSite" runat="server"><td><asp:Label ID="LabelQOSiteDesc" runat="server" Text="Site" /></td><td><asp:Label ID="LabelQOSite" runat="server" /></td></tr>
                                        <tr id="trPrimaryUser" runat="server"><td><asp:Label ID="LabelQOUDADesc" runat="server" Text="Primary user" /></td><td><asp:Label ID="LabelQOUDA" runat="server" /></td></tr>
                                        <tr id="trQOOU" runat="server"><td><asp:Label ID="LabelQOOUDesc" runat="server" Text="OU" /></td><td><asp:Label ID="LabelQOOU" runat="server" /></td></tr>
                                        <tr id="trMDTRoles" runat="server"><td colspan="2"><asp:Label ID="LabelQORoles" runat="server" Text="MDT Roles" /></td></tr>
                                    </table>
                </td>
            </tr>
        </table>
    </telerik:RadAjaxPanel>
    <asp:CheckBox ID="CheckBoxKeepOpen" runat="server" Text="Keep this window open to add another computer" />
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
