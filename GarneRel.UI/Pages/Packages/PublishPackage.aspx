<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PublishPackage.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.PublishPackage" MasterPageFile="~/Dialog.Master" %>
<%@ Register TagPrefix="uc" TagName="DistributionPointOptions" Src="~/Controls/Wizards/Views/DistributionPointOptions.ascx" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
        <script type="text/javascript">
            // Results of the dialogs this wizard opens: "file$$folder$$sourceFile" from the file explorer,
            // "display$$token$$dpschedule" (JSON-quoted) from the schedule dialog, a new program's name from the add program dialog.
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg || arg === 'false') return;
                if (arg.charAt(0) == '"') arg = JSON.parse(arg);
                var parts = arg.split('$$');
                switch (parts[parts.length - 1]) {
                    case 'sourceFile':
                        if (!parts[0]) return;
                        document.getElementById('<%= HiddenFieldInstallCommandFile.ClientID %>').value = parts[0];
                        __doPostBack('HiddenFieldInstallCommandFile', '');
                        break;
                    case 'dpschedule':
                        SetDPSchedule(parts[0]);
                        break;
                    default:
                        if (parts.length == 1) AddProgram(arg);
                        break;
                }
            }
            // The program list changes on the client; picking the new or the next program posts the change back.
            function AddProgram(name) {
                var combo = $find('<%= RadComboBoxPrograms.ClientID %>');
                var item = new Telerik.Web.UI.RadComboBoxItem();
                item.set_text(name);
                item.set_value(name.toLowerCase());
                combo.trackChanges();
                combo.get_items().add(item);
                combo.commitChanges();
                item.select();
            }
            function RemoveProgram() {
                var combo = $find('<%= RadComboBoxPrograms.ClientID %>');
                var item = combo.get_selectedItem();
                if (!item) return false;
                combo.trackChanges();
                combo.get_items().remove(item);
                combo.commitChanges();
                if (combo.get_items().get_count() > 0) combo.get_items().getItem(0).select();
                return false;
            }
            function UploadSource() { __doPostBack('RadAsyncUploadSource', ''); }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenFieldFileUpload" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsChangeName" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelPackageWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardPubWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardPubWizard_FinishButtonClick" OnCancelButtonClick="RadWizardPubWizard_CancelButtonClick"
        OnActiveStepChanged="RadWizardPubWizard_ActiveStepChanged">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepSource" runat="server" Title="Source">
                <telerik:RadAjaxPanel ID="RadAjaxPanelSource" runat="server">
                    <p><asp:Label ID="LabelSourceFileDesc" runat="server" Text="Upload the source files of the package: one file, or a zip file holding the whole source folder." /></p>
                    <asp:Label ID="LabelPackageSource" runat="server" Text="Software source" />
                    <telerik:RadComboBox ID="RadComboBoxPackageSource" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxPackageSource_SelectedIndexChanged" /><br />
                    <asp:Label ID="Label4" runat="server" Text="Source file" />
                    <telerik:RadAsyncUpload ID="RadAsyncUploadSource" runat="server" onchange="UploadSource();" />
                    <telerik:RadProgressManager ID="RadProgressManagerUpload" runat="server" />
                    <telerik:RadProgressArea ID="RadProgressAreaUpload" runat="server" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="General">
                <asp:Panel ID="MainPanel" runat="server">
                    <table>
                        <tr><td><asp:Label ID="Label2" runat="server" Text="Manufacturer" /></td><td><telerik:RadTextBox ID="RadTextBoxManufacturer" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelPackageName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxPackageName" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelVersion" runat="server" Text="Version" /></td><td><telerik:RadTextBox ID="RadTextBoxVersion" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelLanguage" runat="server" Text="Language" /></td><td><telerik:RadTextBox ID="RadTextBoxLanguage" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelPubProfile" runat="server" Text="Package template" /></td><td>
                            <telerik:RadComboBox ID="RadComboBoxPubProfile" runat="server" />
                            <telerik:RadButton ID="RadButtonLoadTemplate" runat="server" Text="Load template" OnClick="RadButtonLoadTemplate_Click" /></td></tr>
                    </table>
                </asp:Panel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDistribution" runat="server" Title="Distribution Settings">
                <uc:DistributionPointOptions ID="distributionPointOptions" runat="server" />
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepPrograms" runat="server" Title="Programs">
                <asp:Label ID="LabelProgramNameDesc" runat="server" Text="Program" />
                <telerik:RadComboBox ID="RadComboBoxPrograms" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxPrograms_SelectedIndexChanged" />
                <telerik:RadButton ID="RadButtonProgramAdd" runat="server" Text="Add" OnClick="RadButtonProgramAdd_Click" />
                <telerik:RadButton ID="RadButtonProgramRemove" runat="server" Text="Remove" OnClientClick="return RemoveProgram();" />
                <telerik:RadTabStrip ID="RadTabStripPrograms" runat="server" MultiPageID="RadMultiPagePrograms" SelectedIndex="0">
                    <Tabs>
                        <telerik:RadTab Text="General" PageViewID="RadPageViewProgramGeneral" />
                        <telerik:RadTab Text="Requirements" PageViewID="RadPageViewProgramReq" />
                        <telerik:RadTab Text="Environment" PageViewID="RadPageViewProgramEnv" />
                        <telerik:RadTab Text="Advanced" PageViewID="RadPageViewProgramAdvanced" />
                        <telerik:RadTab Text="Windows Installer" PageViewID="RadPageViewProgramMSI" />
                        <telerik:RadTab Text="Operations Manager" PageViewID="RadPageViewOpsMgr" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPagePrograms" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageViewProgramGeneral" runat="server">
                        <table>
                            <tr><td><asp:Label ID="LabelProgramDesc" runat="server" Text="User description" /></td><td><telerik:RadTextBox ID="RadTextBoxUserDescription" runat="server" TextMode="MultiLine" /></td></tr>
                            <tr><td><asp:Label ID="LabelCommandLine" runat="server" Text="Command line" /></td><td>
                                <asp:HiddenField ID="HiddenFieldInstallCommandFile" runat="server" />
                                <telerik:RadTextBox ID="RadTextBoxCommandLine" runat="server" Width="400px" />
                                <telerik:RadButton ID="RadButtonBrowseCommand" runat="server" Text="Browse..." OnClick="RadButtonBrowseCommand_Click" /></td></tr>
                            <tr><td><asp:Label ID="LabelStartIn" runat="server" Text="Start in" /></td><td><telerik:RadTextBox ID="RadTextBoxStartIn" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelRun" runat="server" Text="Run" /></td><td>
                                <telerik:RadComboBox ID="RadComboBoxRun" runat="server">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="Normal" Value="1" />
                                        <telerik:RadComboBoxItem Text="Minimized" Value="2" />
                                        <telerik:RadComboBoxItem Text="Maximized" Value="3" />
                                        <telerik:RadComboBoxItem Text="Hidden" Value="0" />
                                    </Items>
                                </telerik:RadComboBox></td></tr>
                            <tr><td><asp:Label ID="LabelAfterRun" runat="server" Text="After running" /></td><td>
                                <telerik:RadComboBox ID="RadComboBoxAfterRun" runat="server">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="No action required" Value="0" />
                                        <telerik:RadComboBoxItem Text="Configuration Manager restarts computer" Value="1" />
                                        <telerik:RadComboBoxItem Text="Program controls restart" Value="2" />
                                        <telerik:RadComboBoxItem Text="Configuration Manager logs user off" Value="3" />
                                    </Items>
                                </telerik:RadComboBox></td></tr>
                            <tr><td><asp:Label ID="LabelCategory" runat="server" Text="Category" /></td><td><telerik:RadComboBox ID="RadComboBoxCategory" runat="server" AllowCustomText="true" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewProgramReq" runat="server">
                        <p><asp:Label ID="LabelRequirementUpperDesc" runat="server" Text="Requirements of the program" /></p>
                        <table>
                            <tr><td><asp:Label ID="LabelReqDiskSpaceDesc" runat="server" Text="Estimated disk space" /></td><td>
                                <telerik:RadNumericTextBox ID="RadNumericTextBoxDisSpace" runat="server" MinValue="0" Value="0" NumberFormat-DecimalDigits="0" Width="80px" />
                                <telerik:RadComboBox ID="RadComboBoxSpaceType" runat="server" Width="60px">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="KB" Value="KB" />
                                        <telerik:RadComboBoxItem Text="MB" Value="MB" Selected="true" />
                                        <telerik:RadComboBoxItem Text="GB" Value="GB" />
                                    </Items>
                                </telerik:RadComboBox></td></tr>
                            <tr><td><asp:Label ID="LabelReqMaxRuntimeDesc" runat="server" Text="Maximum allowed run time" /></td><td>
                                <telerik:RadNumericTextBox ID="RadNumericTextBoxMaxRuntime" runat="server" MinValue="0" Value="120" NumberFormat-DecimalDigits="0" Width="80px" />
                                <asp:Label ID="LabelReqMaxRuntimeMin" runat="server" Text="minutes" /></td></tr>
                            <tr><td><asp:Label ID="LabelReqPlatform" runat="server" Text="Platforms" /></td><td><telerik:RadListBox ID="RadListBoxPlatforms" runat="server" CheckBoxes="true" Height="150px" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewProgramEnv" runat="server">
                        <asp:Label ID="LabelRunMode" runat="server" Text="Program can run" />
                        <telerik:RadComboBox ID="RadComboBoxRunMode" runat="server">
                            <Items>
                                <telerik:RadComboBoxItem Text="Only when a user is logged on" Value="0" />
                                <telerik:RadComboBoxItem Text="Only when no user is logged on" Value="1" />
                                <telerik:RadComboBoxItem Text="Whether or not a user is logged on" Value="2" Selected="true" />
                            </Items>
                        </telerik:RadComboBox>
                        <p><asp:Label ID="LabelRunModeDesc" runat="server" Text="Run mode" /></p>
                        <asp:RadioButtonList ID="RadioButtonListRunMode" runat="server">
                            <asp:ListItem Text="Run with user's rights" Value="1" />
                            <asp:ListItem Text="Run with administrative rights" Value="2" Selected="True" />
                        </asp:RadioButtonList>
                        <p><asp:Label ID="LabelDriveModeDesc" runat="server" Text="Drive mode" /></p>
                        <asp:RadioButtonList ID="RadioButtonListDriveMode" runat="server">
                            <asp:ListItem Text="Runs with UNC name" Value="1" Selected="True" />
                            <asp:ListItem Text="Requires drive letter" Value="2" />
                            <asp:ListItem Text="Requires specific drive letter" Value="3" />
                        </asp:RadioButtonList>
                        <telerik:RadComboBox ID="RadComboBoxDriveLetter" runat="server" Width="60px" />
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewProgramAdvanced" runat="server">
                        <p><asp:Label ID="LabelProgramAdvDesc" runat="server" Text="Advanced settings" /></p>
                        <asp:CheckBox ID="CheckBoxRunAnotherProgram" runat="server" Text="Run another program first" />
                        <table>
                            <tr><td><asp:Label ID="LabelRunFirstPackage" runat="server" Text="Package" /></td><td><telerik:RadSearchBox ID="RadSearchBoxRunFirstPackage" runat="server" OnSearch="RadSearchBoxRunFirstPackage_Search" /></td></tr>
                            <tr><td><asp:Label ID="LabelRunFirstProgram" runat="server" Text="Program" /></td><td><telerik:RadComboBox ID="RadComboBoxRunFirstProgram" runat="server" /></td></tr>
                        </table>
                        <asp:CheckBox ID="CheckBoxAlwaysRunFirst" runat="server" Text="Always run this program first" />
                        <p><asp:Label ID="LabelProgramWhenAssignedDesc" runat="server" Text="When this program is assigned to a computer" /></p>
                        <telerik:RadComboBox ID="RadComboBoxProgramWhenAssigned" runat="server">
                            <Items>
                                <telerik:RadComboBoxItem Text="Run once for the computer" Value="1" />
                                <telerik:RadComboBoxItem Text="Run once for every user who logs on" Value="2" />
                            </Items>
                        </telerik:RadComboBox><br />
                        <asp:CheckBox ID="CheckBoxSuppresNotifications" runat="server" Text="Suppress program notifications" /><br />
                        <asp:CheckBox ID="CheckBoxProgramTS" runat="server" Text="Allow this program to be installed from the Install Package task sequence step" />
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewProgramMSI" runat="server">
                        <p><asp:Label ID="LabelMSIDesc" runat="server" Text="Windows Installer product of the program" /></p>
                        <table>
                            <tr><td><asp:Label ID="LabelProgramMsiProductsCodeDesc" runat="server" Text="Product code" /></td><td><telerik:RadTextBox ID="RadTextBoxProductCode" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelProgramMSIName" runat="server" Text="Windows Installer file" /></td><td><telerik:RadTextBox ID="RadTextBoxMsiFile" runat="server" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewOpsMgr" runat="server">
                        <p><asp:Label ID="Label1" runat="server" Text="Operations Manager" /></p>
                        <asp:CheckBox ID="CheckBoxDisableOpsMgrAlerts" runat="server" Text="Disable Operations Manager alerts while this program runs" /><br />
                        <asp:CheckBox ID="CheckBoxGenerateAlerts" runat="server" Text="Generate Operations Manager alert if this program fails" />
                    </telerik:RadPageView>
                </telerik:RadMultiPage>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
