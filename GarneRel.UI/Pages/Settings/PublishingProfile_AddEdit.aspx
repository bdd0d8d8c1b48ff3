<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PublishingProfile_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.PublishingProfile_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadPanelBar ID="RadPanelBarTemplate" runat="server">
        <Items>
            <telerik:RadPanelItem Text="General" Value="General" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Name</td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
                        <tr><td>Priority</td><td><telerik:RadComboBox ID="RadComboBoxPriority" runat="server" /></td></tr>
                        <tr><td>Content download</td><td><telerik:RadComboBox ID="RadComboBoxContentDownload" runat="server" /></td></tr>
                        <tr><td>Allow fallback source</td><td><asp:CheckBox ID="CheckBoxAllowFallback" runat="server" /></td></tr>
                        <tr><td>Allow download on metered connections</td><td><asp:CheckBox ID="CheckBoxAllowClientDownload" runat="server" /></td></tr>
                        <tr><td>Pre-deploy to primary device</td><td><asp:CheckBox ID="CheckBoxPreDeploy" runat="server" /></td></tr>
                        <tr><td>Send wake-up packets</td><td><asp:CheckBox ID="CheckBoxWOL" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Windows Installer" Value="MSI" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Logging options</td><td><telerik:RadComboBox ID="RadComboBoxMSILoggingOptions" runat="server" CheckBoxes="true" /></td></tr>
                        <tr><td>Run as 32-bit process</td><td><asp:CheckBox ID="CheckBoxForce32bit" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="User Experience" Value="UX" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Installation behaviour</td><td><telerik:RadComboBox ID="RadComboBoxInstallBehaviour" runat="server" /></td></tr>
                        <tr><td>Logon requirement</td><td><telerik:RadComboBox ID="RadComboBoxLogonBehaviour" runat="server" /></td></tr>
                        <tr><td>Hide program</td><td><asp:CheckBox ID="CheckBoxHideProgram" runat="server" /></td></tr>
                        <tr><td>Allow software uninstall after deadline</td><td><asp:CheckBox ID="CheckBoxAllowSoftwareUninstall" runat="server" /></td></tr>
                        <tr><td>Allow restart after deadline</td><td><asp:CheckBox ID="CheckBoxAllowRestart" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
        </Items>
    </telerik:RadPanelBar>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
