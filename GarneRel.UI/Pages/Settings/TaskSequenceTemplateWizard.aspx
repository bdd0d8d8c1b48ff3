<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TaskSequenceTemplateWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.TaskSequenceTemplateWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:HiddenField ID="HiddenFieldPageTitle" runat="server" />
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
        <script type="text/javascript">
            // The wizard tells an edit from a new template by the title of the window it was opened in.
            (function () {
                var w = GetRadWindow();
                if (w) document.getElementById("<%= HiddenFieldPageTitle.ClientID %>").value = w.get_title();
            })();
        </script>
    </telerik:RadScriptBlock>
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelTSWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardTSWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardTSWizard_FinishButtonClick" OnCancelButtonClick="RadWizardTSWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="General">
                <asp:Panel ID="PanelGeneral" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelProfileNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelProfileDesc" runat="server" Text="Description" /></td><td><telerik:RadTextBox ID="RadTextBoxDesc" runat="server" Width="300px" TextMode="MultiLine" /></td></tr>
                    </table>
                </asp:Panel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepOSImage" runat="server" Title="Operating System">
                <telerik:RadAjaxPanel ID="RadAjaxPanelOSImage" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelOSImage" runat="server" Text="Boot image" /></td><td><telerik:RadComboBox ID="RadComboBoxBootImage" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelImagePackage" runat="server" Text="Image package" /></td><td>
                            <telerik:RadComboBox ID="RadComboBoxImagePackages" runat="server" Width="300px" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxImagePackages_SelectedIndexChanged" /></td></tr>
                        <tr><td><asp:Label ID="LabelImage" runat="server" Text="Image" /></td><td>
                            <telerik:RadToolTipManager ID="RadToolTipManagerImage" runat="server" />
                            <telerik:RadToolTip ID="RadToolTipImage" runat="server" TargetControlID="RadComboBoxImage" Text="The image index inside the selected image package" />
                            <telerik:RadComboBox ID="RadComboBoxImage" runat="server" Width="300px" /></td></tr>
                    </table>
                    <asp:CheckBox ID="CheckBoxFormat" runat="server" Text="Partition and format the target computer before installing the operating system" /><br />
                    <asp:CheckBox ID="CheckBoxUseBitLocker" runat="server" Text="Configure task sequence for use with BitLocker" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepWindows" runat="server" Title="Windows Settings">
                <telerik:RadAjaxPanel ID="RadAjaxPanelWindows" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelOrganizationUserName" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="RadTextBoxOrganizationUserName" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelOrganization" runat="server" Text="Organization name" /></td><td><telerik:RadTextBox ID="RadTextBoxOrganization" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelWindowsKey" runat="server" Text="Product key" /></td><td><telerik:RadTextBox ID="RadTextBoxKey" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelServerLicMode" runat="server" Text="Server licensing" /></td><td>
                            <telerik:RadComboBox ID="RadComboBoxLicMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxLicMode_SelectedIndexChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Do not specify" Value="0" />
                                    <telerik:RadComboBoxItem Text="Per seat" Value="1" />
                                    <telerik:RadComboBoxItem Text="Per server" Value="2" />
                                </Items>
                            </telerik:RadComboBox></td></tr>
                        <tr><td><asp:Label ID="LabelMaxServerConn" runat="server" Text="Maximum server connections" /></td><td>
                            <telerik:RadNumericTextBox ID="RadNumericTextBoxMaxServerConn" runat="server" MinValue="5" Value="5" NumberFormat-DecimalDigits="0" Width="80px" /></td></tr>
                    </table>
                    <asp:RadioButton ID="RadioButtonRandomizeAdminPassword" runat="server" GroupName="LocalAdmin" Checked="true" AutoPostBack="true"
                        Text="Randomly generate the local administrator password and disable the account" OnCheckedChanged="RadioButtonRandomizeAdminPassword_CheckedChanged" /><br />
                    <asp:RadioButton ID="RadioButtonEnableAdminAccount" runat="server" GroupName="LocalAdmin" AutoPostBack="true"
                        Text="Enable the account and specify the local administrator password" OnCheckedChanged="RadioButtonEnableAdminAccount_CheckedChanged" />
                    <telerik:RadTextBox ID="RadTextBoxLocalAdminPassword" runat="server" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepNetwork" runat="server" Title="Network Settings">
                <telerik:RadAjaxPanel ID="RadAjaxPanelNetwork" runat="server">
                    <table>
                        <tr><td colspan="2"><asp:RadioButton ID="RadioButtonWorkgroup" runat="server" GroupName="Join" Checked="true" AutoPostBack="true" Text="Join a workgroup" OnCheckedChanged="RadioButtonWorkgroup_CheckedChanged" /></td></tr>
                        <tr><td><asp:Label ID="LabelJoinWorkgroup" runat="server" Text="Workgroup" /></td><td><telerik:RadTextBox ID="RadTextBoxWorkgroup" runat="server" /></td></tr>
                        <tr><td colspan="2"><asp:RadioButton ID="RadioButtonDomain" runat="server" GroupName="Join" AutoPostBack="true" Text="Join a domain" OnCheckedChanged="RadioButtonDomain_CheckedChanged" /></td></tr>
                        <tr><td><asp:Label ID="LabelDomain" runat="server" Text="Domain" /></td><td><telerik:RadTextBox ID="RadTextBoxDomain" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelDomainOU" runat="server" Text="Domain OU" /></td><td><telerik:RadTextBox ID="RadTextBoxDomainOU" runat="server" Width="300px" /></td></tr>
                        <tr><td colspan="2"><asp:Label ID="LabelDomainAccount" runat="server" Text="Account with permission to join computers to the domain" /></td></tr>
                        <tr><td><asp:Label ID="LabelUser" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="RadTextBoxDomainUserName" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelUserPassword" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="RadTextBoxDomainUserPassword" runat="server" /></td></tr>
                    </table>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepClient" runat="server" Title="Configuration Manager Client">
                <telerik:RadAjaxPanel ID="RadAjaxPanelClient" runat="server">
                    <p><asp:Label ID="LabelDesc" runat="server" Text="The package that installs the Configuration Manager client" /></p>
                    <table>
                        <tr><td><asp:Label ID="LabelClientPackage" runat="server" Text="Client package" /></td><td><telerik:RadComboBox ID="RadComboBoxClientPackage" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelClientPackageInstallProp" runat="server" Text="Installation properties" /></td><td><telerik:RadTextBox ID="RadTextBoxClientPackageInstallProp" runat="server" Width="300px" /></td></tr>
                    </table>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepStateMigration" runat="server" Title="State Migration">
                <telerik:RadAjaxPanel ID="RadAjaxPanelStateMigration" runat="server">
                    <p><asp:Label ID="LabelStateMigrationDesc" runat="server" Text="Capture the user state with the User State Migration Tool" /></p>
                    <asp:CheckBox ID="CheckBoxUseUSMT" runat="server" Text="Capture user settings" /><br />
                    <asp:Label ID="LabelUSMTPackage" runat="server" Text="USMT package" />
                    <telerik:RadComboBox ID="RadComboBoxUSMT" runat="server" Width="300px" />
                    <asp:RadioButtonList ID="RadioButtonListSavePoint" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonListSavePoint_SelectedIndexChanged">
                        <asp:ListItem Text="Save user settings on a state migration point" Value="1" />
                        <asp:ListItem Text="Save user settings locally" Value="2" />
                    </asp:RadioButtonList>
                    <asp:CheckBox ID="CheckBoxCaptureLinks" runat="server" Text="Capture locally by using links" /><br />
                    <asp:CheckBox ID="CheckBoxCaptureNetwork" runat="server" Text="Capture network settings" /><br />
                    <asp:CheckBox ID="CheckBoxCaptureWindowsSettings" runat="server" Text="Capture Microsoft Windows settings" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepUpdates" runat="server" Title="Software Updates">
                <telerik:RadAjaxPanel ID="RadAjaxPanelUpdates" runat="server">
                    <p><asp:Label ID="LabelUpdatesDesc" runat="server" Text="Software updates to install during the task sequence" /></p>
                    <asp:RadioButtonList ID="RadioButtonListUpdates" runat="server">
                        <asp:ListItem Text="Mandatory software updates only" Value="1" />
                        <asp:ListItem Text="All software updates" Value="2" />
                        <asp:ListItem Text="Do not install any software updates" Value="0" />
                    </asp:RadioButtonList>
                    <asp:CheckBox ID="CheckBoxUpdatesUseCache" runat="server" Text="Use the software updates cache" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
