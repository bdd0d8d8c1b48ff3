<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="package.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Package" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
        <script type="text/javascript">
            // The folder browser returns "name$$path$$folderID$$callerid"; the caller names the fields it fills.
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg || arg === 'false') return;
                var parts = arg.split('$$');
                var fields = {
                    'package': ['<%= HiddenFieldPackageFolderId.ClientID %>', 'RadTextBoxConfigMgrPackageFolder'],
                    'application': ['<%= HiddenFieldApplicationFolderId.ClientID %>', 'RadTextBoxConfigMgrApplicationFolder'],
                    'tasksequence': ['<%= HiddenFieldTSFolderId.ClientID %>', 'RadTextBoxConfigMgrTSFolder'],
                    'devicecollection': ['<%= HiddenFieldCollectionDeviceFolderId.ClientID %>', 'RadTextBoxConfigMgrCollectionDeviceFolder'],
                    'usercollection': ['<%= HiddenFieldCollectionUserFolderId.ClientID %>', 'RadTextBoxConfigMgrCollectionUserFolder']
                }[parts[3]];
                if (!fields) return;
                document.getElementById(fields[0]).value = parts[2];
                var boxes = document.querySelectorAll('input[id$="_' + fields[1] + '"]');
                for (var i = 0; i < boxes.length; i++) boxes[i].value = parts[1];
            }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenFieldPackageFolderId" runat="server" />
    <asp:HiddenField ID="HiddenFieldApplicationFolderId" runat="server" />
    <asp:HiddenField ID="HiddenFieldTSFolderId" runat="server" />
    <asp:HiddenField ID="HiddenFieldCollectionDeviceFolderId" runat="server" />
    <asp:HiddenField ID="HiddenFieldCollectionUserFolderId" runat="server" />
    <telerik:RadPanelBar ID="RadPanelBarSoftwareLibrary" runat="server">
        <Items>
            <telerik:RadPanelItem Text="Packages" Value="Packages" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Root folder</td><td><asp:RadioButtonList ID="RadiobuttonListPackageRoot" runat="server">
                            <asp:ListItem Text="Application Management/Packages" Value="0" />
                            <asp:ListItem Text="Custom folder" Value="1" />
                        </asp:RadioButtonList>
                            <telerik:RadTextBox ID="RadTextBoxConfigMgrPackageFolder" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseFolder" runat="server" Text="Browse" OnClick="RadButtonBrowseFolder_Click" /></td></tr>
                        <tr><td>Create manufacturer folder</td><td><asp:CheckBox ID="CheckBoxCreateManufacturerFolder" runat="server" /></td></tr>
                        <tr><td>Name includes</td><td>
                            <asp:CheckBox ID="CheckBoxNamingIncludeManufacturer" runat="server" Text="Manufacturer" AutoPostBack="true" OnCheckedChanged="CheckBoxPackageNaming_CheckedChanged" />
                            <asp:CheckBox ID="CheckBoxNamingIncludeVersion" runat="server" Text="Version" AutoPostBack="true" OnCheckedChanged="CheckBoxPackageNaming_CheckedChanged" />
                            <asp:CheckBox ID="CheckBoxNamingIncludeLanguage" runat="server" Text="Language" AutoPostBack="true" OnCheckedChanged="CheckBoxPackageNaming_CheckedChanged" /></td></tr>
                        <tr><td>Example</td><td><asp:Label ID="LabelNamingExample" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Applications" Value="Applications" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Root folder</td><td><asp:RadioButtonList ID="RadiobuttonListApplicationRoot" runat="server">
                            <asp:ListItem Text="Application Management/Applications" Value="0" />
                            <asp:ListItem Text="Custom folder" Value="1" />
                        </asp:RadioButtonList>
                            <telerik:RadTextBox ID="RadTextBoxConfigMgrApplicationFolder" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseApplicationFolder" runat="server" Text="Browse" OnClick="RadButtonBrowseApplicationFolder_Click" /></td></tr>
                        <tr><td>Create manufacturer folder</td><td><asp:CheckBox ID="CheckBoxCreateApplicationManufacturerFolder" runat="server" /></td></tr>
                        <tr><td>Name includes</td><td>
                            <asp:CheckBox ID="CheckBoxNamingIncludeApplicationManufacturer" runat="server" Text="Manufacturer" AutoPostBack="true" OnCheckedChanged="CheckBoxApplicationNaming_CheckedChanged" />
                            <asp:CheckBox ID="CheckBoxNamingIncludeApplicationVersion" runat="server" Text="Version" AutoPostBack="true" OnCheckedChanged="CheckBoxApplicationNaming_CheckedChanged" />
                            <asp:CheckBox ID="CheckBoxNamingIncludeApplicationLanguage" runat="server" Text="Language" AutoPostBack="true" OnCheckedChanged="CheckBoxApplicationNaming_CheckedChanged" /></td></tr>
                        <tr><td>Example</td><td><asp:Label ID="LabelNamingApplicationExample" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Task Sequences" Value="TaskSequences" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Root folder</td><td><asp:RadioButtonList ID="RadiobuttonListTSRoot" runat="server">
                            <asp:ListItem Text="Operating Systems/Task Sequences" Value="0" />
                            <asp:ListItem Text="Custom folder" Value="1" />
                        </asp:RadioButtonList>
                            <telerik:RadTextBox ID="RadTextBoxConfigMgrTSFolder" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseTSFolder" runat="server" Text="Browse" OnClick="RadButtonBrowseTSFolder_Click" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="On-Demand Collections" Value="Collections" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Root folders</td><td><asp:RadioButtonList ID="RadiobuttonListCollectionRoot" runat="server">
                            <asp:ListItem Text="Device Collections / User Collections" Value="0" />
                            <asp:ListItem Text="Custom folders" Value="1" />
                        </asp:RadioButtonList></td></tr>
                        <tr><td>Device collections</td><td><telerik:RadTextBox ID="RadTextBoxConfigMgrCollectionDeviceFolder" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseCollectionDeviceFolder" runat="server" Text="Browse" OnClick="RadButtonBrowseCollectionDeviceFolder_Click" /></td></tr>
                        <tr><td>User collections</td><td><telerik:RadTextBox ID="RadTextBoxConfigMgrCollectionUserFolder" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseCollectionUserFolder" runat="server" Text="Browse" OnClick="RadButtonBrowseCollectionUserFolder_Click" /></td></tr>
                        <tr><td>Create in manufacturer folder</td><td><asp:CheckBox ID="CheckBoxCreateManufacturerCollectionFolder" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
        </Items>
    </telerik:RadPanelBar>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
