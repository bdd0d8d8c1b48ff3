<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApplicationDeploymentTemplateWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ApplicationDeploymentTemplateWizard" MasterPageFile="~/Dialog.Master" %>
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
                <asp:Panel ID="Panel1" runat="server">
                    <telerik:RadTabStrip ID="RadTabStripDeployments" runat="server" MultiPageID="RadMultiPageDeployment" SelectedIndex="0">
                        <Tabs>
                            <telerik:RadTab Text="Settings" Value="settings" PageViewID="RadPageViewDeploymentSettings" />
                            <telerik:RadTab Text="Scheduling" Value="scheduling" PageViewID="RadPageViewDeploymentScheduling" />
                            <telerik:RadTab Text="User Experience" Value="ux" PageViewID="RadPageViewUserExperience" />
                            <telerik:RadTab Text="Alerts" Value="alerts" PageViewID="RadPageViewAlerts" />
                        </Tabs>
                    </telerik:RadTabStrip>
                    <telerik:RadMultiPage ID="RadMultiPageDeployment" runat="server" SelectedIndex="0">
                        <telerik:RadPageView ID="RadPageViewDeploymentSettings" runat="server">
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
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxAdminApproval" runat="server" Text="Require administrator approval if users request this application" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxPredeploy" runat="server" Text="Pre-deploy software to the user's primary device" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxWOL" runat="server" Text="Send wake-up packets" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxAllowMeteredDownload" runat="server" Text="Allow clients on a metered Internet connection to download content" /></td></tr>
                            </table>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDeploymentScheduling" runat="server">
                            <asp:Label ID="LabelDeploymentSchedule" runat="server" Text="Installation deadline" /><br />
                            <asp:Label ID="LabelDeploymentScheduleType" runat="server" Text="Schedule type" />
                            <asp:RadioButtonList ID="RadioButtonListScheduleType" runat="server">
                                <asp:ListItem Text="As soon as possible after the available time" Value="1" Selected="True" />
                                <asp:ListItem Text="Schedule at" Value="2" />
                            </asp:RadioButtonList>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewUserExperience" runat="server">
                            <asp:Label ID="LAbelUserNotificationDesc" runat="server" Text="User notifications" />
                            <telerik:RadComboBox ID="RadComboBoxUserNotifications" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Display in Software Center and show all notifications" Value="1" />
                                    <telerik:RadComboBoxItem Text="Display in Software Center, and only show notifications for computer restarts" Value="0" />
                                    <telerik:RadComboBoxItem Text="Hide in Software Center and all notifications" Value="2" />
                                </Items>
                            </telerik:RadComboBox><br />
                            <asp:Label ID="LabelAllowOutsideServiceWindows" runat="server" Text="When the deadline is reached, allow outside the maintenance window:" /><br />
                            <asp:CheckBox ID="CheckBoxAllowSoftwareInstall" runat="server" Text="Software installation" />
                            <asp:CheckBox ID="CheckBoxAllowRestart" runat="server" Text="System restart" />
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewAlerts" runat="server">
                            <asp:Label ID="LabelAlertsHead" runat="server" Text="Configuration Manager alerts" /><br />
                            <asp:CheckBox ID="CheckBoxDeploymentAlertThresholdIsLower" runat="server" Text="Create a deployment alert when the threshold is lower than the following" /><br />
                            <asp:Label ID="LabelPercentSuccessDesc" runat="server" Text="Percentage of success" />
                            <telerik:RadNumericTextBox ID="RadNumericTextBoxDeploymentAlertPercentSuccess" runat="server" MinValue="0" MaxValue="100" /><br />
                            <asp:Label ID="LabelThresholdAfterTime" runat="server" Text="After" />
                            <telerik:RadDateTimePicker ID="RadDateTimePickerDeploymentAlertAfter" runat="server" /><br />
                            <asp:Label ID="LabelAlertThresholdFailed" runat="server" Text="Create a deployment alert when the threshold is higher than the following" />
                            <asp:CheckBox ID="CheckBoxDeploymentAlertThresholdIsHigher" runat="server" /><br />
                            <asp:Label ID="LabelAlertPercentFailure" runat="server" Text="Percentage of failure" />
                            <telerik:RadNumericTextBox ID="RadNumericTextBoxDeploymentAlertPercentFailed" runat="server" MinValue="0" MaxValue="100" /><br />
                            <asp:CheckBox ID="CheckBoxDeploymentOpsMgrMaintenanceMode" runat="server" Text="Enable System Center Operations Manager maintenance mode" /><br />
                            <asp:CheckBox ID="CheckBoxDeploymentOpgMgrAlertOnFailure" runat="server" Text="Generate System Center Operations Manager alert when a software installation fails" />
                        </telerik:RadPageView>
                    </telerik:RadMultiPage>
                </asp:Panel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
