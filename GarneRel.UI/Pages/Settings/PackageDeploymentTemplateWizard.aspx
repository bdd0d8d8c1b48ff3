<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageDeploymentTemplateWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.PackageDeploymentTemplateWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelAppDeploymentWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardAppDeploymentWizard" runat="server" OnFinishButtonClick="RadWizardAppDeploymentWizard_FinishButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="General">
                <asp:Panel ID="PanelGeneral" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelProfileNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="LabelProfileDesc" runat="server" Text="Description" /></td><td><telerik:RadTextBox ID="RadTextBoxDesc" runat="server" Width="300px" TextMode="MultiLine" /></td></tr>
                    </table>
                </asp:Panel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDeployment" runat="server" Title="Deployment">
                <asp:Panel ID="PanelDeployment" runat="server">
                    <telerik:RadTabStrip ID="RadTabStripDeployments" runat="server" MultiPageID="RadMultiPageDeployment" SelectedIndex="0">
                        <Tabs>
                            <telerik:RadTab Text="Settings" Value="settings" PageViewID="RadPageViewDeploymentSettings" />
                            <telerik:RadTab Text="Scheduling" Value="scheduling" PageViewID="RadPageViewDeploymentScheduling" />
                            <telerik:RadTab Text="User Experience" Value="ux" PageViewID="RadPageViewUserExperience" />
                            <telerik:RadTab Text="Distribution Points" Value="dp" PageViewID="RadPageViewDeploymentDP" />
                        </Tabs>
                    </telerik:RadTabStrip>
                    <telerik:RadMultiPage ID="RadMultiPageDeployment" runat="server" SelectedIndex="0">
                        <telerik:RadPageView ID="RadPageViewDeploymentSettings" runat="server">
                            <asp:Label ID="LabelDeploymentSettingsDesc" runat="server" Text="Deployment settings" />
                            <table>
                                <tr><td><asp:Label ID="LabelDeploymentAction" runat="server" Text="Action" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxAction" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Install" Value="1" />
                                            <telerik:RadComboBoxItem Text="Uninstall" Value="2" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr><td><asp:Label ID="LabelDeploymentPurpose" runat="server" Text="Purpose" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxPurpose" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Required" Value="0" />
                                            <telerik:RadComboBoxItem Text="Available" Value="2" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxPredeploy" runat="server" Text="Pre-deploy software to the user's primary device" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxWOL" runat="server" Text="Send wake-up packets" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxAllowMeteredDownload" runat="server" Text="Allow clients on a metered Internet connection to download content" /></td></tr>
                            </table>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDeploymentScheduling" runat="server">
                            <telerik:RadAjaxPanel ID="RadAjaxPanelScheduling" runat="server">
                                <asp:Label ID="LabelDeploymentSchedule" runat="server" Text="Scheduling" />
                                <table>
                                    <tr><td><asp:Label ID="LabelAssignmentSchedule" runat="server" Text="Assignment schedule" /></td>
                                        <td><telerik:RadComboBox ID="RadComboBoxAssignmentSchedule" runat="server">
                                            <Items>
                                                <telerik:RadComboBoxItem Text="As soon as possible" Value="1" />
                                                <telerik:RadComboBoxItem Text="After log on" Value="2" />
                                                <telerik:RadComboBoxItem Text="After log off" Value="3" />
                                                <telerik:RadComboBoxItem Text="On system startup" Value="4" />
                                            </Items>
                                        </telerik:RadComboBox>
                                        <telerik:RadButton ID="RadButtonAddAssignmentSchedule" runat="server" Text="Add" OnClick="RadButtonAddAssignmentSchedule_Click" /></td></tr>
                                    <tr><td></td><td><telerik:RadListBox ID="RadListBoxAssigmentSchedules" runat="server" Width="300px" /></td></tr>
                                    <tr><td><asp:Label ID="LabelRerun" runat="server" Text="Rerun behavior" /></td>
                                        <td><telerik:RadComboBox ID="RadComboBoxRerun" runat="server">
                                            <Items>
                                                <telerik:RadComboBoxItem Text="Never rerun deployed program" Value="1" />
                                                <telerik:RadComboBoxItem Text="Always rerun program" Value="2" />
                                                <telerik:RadComboBoxItem Text="Rerun if succeeded on previous attempt" Value="3" />
                                                <telerik:RadComboBoxItem Text="Rerun if failed previous attempt" Value="4" />
                                            </Items>
                                        </telerik:RadComboBox></td></tr>
                                </table>
                            </telerik:RadAjaxPanel>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewUserExperience" runat="server">
                            <asp:Label ID="LabelDeploymentNotificationDesc" runat="server" Text="User notifications" /><br />
                            <asp:CheckBox ID="CheckBoxAllowIndependentUserRun" runat="server" Text="Allow users to run the program independently of assignments" /><br />
                            <asp:Label ID="LabelAllowOutsideServiceWindows" runat="server" Text="When the deadline is reached, allow outside the maintenance window:" /><br />
                            <asp:CheckBox ID="CheckBoxAllowSoftwareInstall" runat="server" Text="Software installation" />
                            <asp:CheckBox ID="CheckBoxAllowRestart" runat="server" Text="System restart" />
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDeploymentDP" runat="server">
                            <asp:Label ID="LabeldeploymentOnLAN" runat="server" Text="When a client is connected within a fast (LAN) network boundary:" />
                            <telerik:RadComboBox ID="RadComboBoxDPOptionFast" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                    <telerik:RadComboBoxItem Text="Run program from distribution point" Value="2" />
                                </Items>
                            </telerik:RadComboBox><br />
                            <asp:Label ID="Label2" runat="server" Text="When a client is connected within a slow or unreliable network boundary:" />
                            <telerik:RadComboBox ID="RadComboBoxDPOptionSlow" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Do not run program" Value="2" />
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                </Items>
                            </telerik:RadComboBox><br />
                            <asp:CheckBox ID="CheckBoxAllowBracnhCache" runat="server" Text="Allow clients to share content with other clients on the same subnet" /><br />
                            <asp:CheckBox ID="CheckBoxAllowFallback" runat="server" Text="Allow clients to use a fallback source location for content" />
                        </telerik:RadPageView>
                    </telerik:RadMultiPage>
                </asp:Panel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
