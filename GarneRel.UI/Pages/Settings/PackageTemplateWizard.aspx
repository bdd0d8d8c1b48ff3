<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageTemplateWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.PackageTemplateWizard" MasterPageFile="~/Dialog.Master" %>
<%@ Register TagPrefix="uc" TagName="DistributionPointOptions" Src="~/Controls/Wizards/Views/DistributionPointOptions.ascx" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelPackageWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardPubWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardPubWizard_FinishButtonClick" OnCancelButtonClick="RadWizardPubWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="General">
                <asp:Panel ID="PanelGeneral" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelProfileNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelProfileDesc" runat="server" Text="Description" /></td><td><telerik:RadTextBox ID="RadTextBoxDesc" runat="server" Width="300px" TextMode="MultiLine" /></td></tr>
                    </table>
                </asp:Panel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDistribution" runat="server" Title="Distribution Settings">
                <uc:DistributionPointOptions ID="distributionPointOptions" runat="server" />
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepPrograms" runat="server" Title="Program">
                <asp:Panel ID="PanelPrograms" runat="server">
                <telerik:RadTabStrip ID="RadTabStripPrograms" runat="server" MultiPageID="RadMultiPagePrograms" SelectedIndex="0">
                    <Tabs>
                        <telerik:RadTab Text="General" PageViewID="RadPageViewProgramGeneral" />
                        <telerik:RadTab Text="Requirements" PageViewID="RadPageViewProgramReq" />
                        <telerik:RadTab Text="Environment" PageViewID="RadPageViewProgramEnv" />
                        <telerik:RadTab Text="Advanced" PageViewID="RadPageViewProgramAdvanced" />
                        <telerik:RadTab Text="Operations Manager" PageViewID="RadPageViewOpsMgr" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPagePrograms" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageViewProgramGeneral" runat="server">
                        <table>
                            <tr><td><asp:Label ID="LabelProgramDesc" runat="server" Text="User description" /></td><td><telerik:RadTextBox ID="RadTextBoxUserDescription" runat="server" TextMode="MultiLine" /></td></tr>
                            <tr><td><asp:Label ID="LabelCommandLine" runat="server" Text="Command line" /></td><td>
                                <telerik:RadTextBox ID="RadTextBoxCommandLine" runat="server" Width="400px" /></td></tr>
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
                        <telerik:RadComboBox ID="RadComboBoxDriveLetter" runat="server" Width="60px">
                            <Items>
                                <telerik:RadComboBoxItem Text="D" Value="D" />
                                <telerik:RadComboBoxItem Text="E" Value="E" />
                                <telerik:RadComboBoxItem Text="F" Value="F" />
                                <telerik:RadComboBoxItem Text="G" Value="G" />
                                <telerik:RadComboBoxItem Text="H" Value="H" />
                                <telerik:RadComboBoxItem Text="I" Value="I" />
                                <telerik:RadComboBoxItem Text="J" Value="J" />
                                <telerik:RadComboBoxItem Text="K" Value="K" />
                                <telerik:RadComboBoxItem Text="L" Value="L" />
                                <telerik:RadComboBoxItem Text="M" Value="M" />
                                <telerik:RadComboBoxItem Text="N" Value="N" />
                                <telerik:RadComboBoxItem Text="O" Value="O" />
                                <telerik:RadComboBoxItem Text="P" Value="P" />
                                <telerik:RadComboBoxItem Text="Q" Value="Q" />
                                <telerik:RadComboBoxItem Text="R" Value="R" />
                                <telerik:RadComboBoxItem Text="S" Value="S" />
                                <telerik:RadComboBoxItem Text="T" Value="T" />
                                <telerik:RadComboBoxItem Text="U" Value="U" />
                                <telerik:RadComboBoxItem Text="V" Value="V" />
                                <telerik:RadComboBoxItem Text="W" Value="W" />
                                <telerik:RadComboBoxItem Text="X" Value="X" />
                                <telerik:RadComboBoxItem Text="Y" Value="Y" />
                                <telerik:RadComboBoxItem Text="Z" Value="Z" />
                            </Items>
                        </telerik:RadComboBox>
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
                    <telerik:RadPageView ID="RadPageViewOpsMgr" runat="server">
                        <p><asp:Label ID="Label1" runat="server" Text="Operations Manager" /></p>
                        <asp:CheckBox ID="CheckBoxDisableOpsMgrAlerts" runat="server" Text="Disable Operations Manager alerts while this program runs" /><br />
                        <asp:CheckBox ID="CheckBoxGenerateAlerts" runat="server" Text="Generate Operations Manager alert if this program fails" />
                    </telerik:RadPageView>
                </telerik:RadMultiPage>
                </asp:Panel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
