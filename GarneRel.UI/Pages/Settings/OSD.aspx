<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSD.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSD" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/SLQLogin.ascx" TagPrefix="uc" TagName="SLQLogin" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockRootFolders" runat="server">
        <script type="text/javascript">
            // The folder browser, the only window this page opens, returns "name$$path$$folderID$$caller".
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg) return;
                var parts = arg.split('$$');
                if (!parts[2]) return;
                document.getElementById('<%= HiddenFielOSRootFolderID.ClientID %>').value = parts[2];
                var box = document.querySelector('input[name$="RadTextBoxOSImageRootFolder"]');
                if (box) box.value = parts[0];
            }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFielOSRootFolderID" runat="server" />
    <telerik:RadPanelBar ID="RadPanelBarOSD" runat="server">
        <Items>
            <telerik:RadPanelItem Text="MDT integration" Value="MDTEnbled" Expanded="true">
                <ContentTemplate>
                    <asp:CheckBox ID="CheckBoxMDT" runat="server" Text="Enable MDT integration" />
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Defaults" Value="Defaults" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Allow installing computers</td><td><asp:CheckBox ID="CheckBoxAllowInstall" runat="server" /></td></tr>
                        <tr><td>OS deployment collection root folder</td><td><telerik:RadTextBox ID="RadTextBoxOSImageRootFolder" runat="server" ReadOnly="true" />
                            <telerik:RadButton ID="RadButtonOSImageRootFolder" runat="server" Text="Browse" OnClick="RadButtonOSImageRootFolder_Click" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="User state migration (USMT)" Value="USMT" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Enable USMT</td><td><asp:CheckBox ID="CheckBoxEnableUSMT" runat="server" /></td></tr>
                        <tr><td>Computer backup location</td><td><telerik:RadTextBox ID="RadTextBoxBackupLocation" runat="server" /></td></tr>
                        <tr><td>Backup share</td><td><telerik:RadTextBox ID="RadTextBoxShare" runat="server" /></td></tr>
                        <tr><td>Backup directory</td><td><telerik:RadTextBox ID="RadTextBoxShareDir" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="MDT database" Value="Database" Expanded="true">
                <ContentTemplate>
                    <uc:SLQLogin ID="SLQLogin1" runat="server" />
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="When a computer is deleted" Value="DeleteMethods" Expanded="true">
                <ContentTemplate>
                    <asp:CheckBox ID="CheckBoxDeleteFromMDT" runat="server" Text="Delete it from MDT" /><br />
                    <asp:CheckBox ID="CheckBoxDeleteFromConfigMgr" runat="server" Text="Delete it from Configuration Manager" /><br />
                    <asp:CheckBox ID="CheckBoxDeleteFromAD" runat="server" Text="Delete it from Active Directory" /><br />
                    <asp:CheckBox ID="CheckBoxDeleteDNSRecord" runat="server" Text="Delete its DNS records" />
                </ContentTemplate>
            </telerik:RadPanelItem>
        </Items>
    </telerik:RadPanelBar>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
