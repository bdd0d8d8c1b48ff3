<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApplicationTemplateWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ApplicationTemplateWizard" MasterPageFile="~/Dialog.Master" %>
<%@ Register TagPrefix="uc" TagName="DistributionPointOptions" Src="~/Controls/Wizards/Views/DistributionPointOptions.ascx" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelApplicationWizard" runat="server" />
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
            <telerik:RadWizardStep ID="StepDeploymentType" runat="server" Title="Deployment Type">
                <telerik:RadAjaxPanel ID="RadAjaxPanelDT" runat="server">
                    <asp:Label ID="LabelDTComboNameDesc" runat="server" Text="Technology" />
                    <telerik:RadComboBox ID="RadComboBoxDTs" runat="server" AutoPostBack="true" EmptyMessage="Select a technology" OnSelectedIndexChanged="RadComboBoxDTs_SelectedIndexChanged">
                        <Items>
                            <telerik:RadComboBoxItem Text="Windows Installer" Value="msi" />
                            <telerik:RadComboBoxItem Text="Script Installer" Value="script" />
                            <telerik:RadComboBoxItem Text="Application Virtualization 5" Value="appv5" />
                            <telerik:RadComboBoxItem Text="Web Application" Value="webapp" />
                        </Items>
                    </telerik:RadComboBox>
                    <telerik:RadTabStrip ID="RadTabStripDeploymentType" runat="server" MultiPageID="RadMultiPageDeploymentType" SelectedIndex="0">
                        <Tabs>
                            <telerik:RadTab Text="General" Value="general" PageViewID="RadPageViewDTGeneral" />
                            <telerik:RadTab Text="Content" Value="contentmsi" PageViewID="RadPageViewDTContentMSI" />
                            <telerik:RadTab Text="Content" Value="contentscript" PageViewID="RadPageViewDTContentScript" />
                            <telerik:RadTab Text="Content" Value="contentappv5" PageViewID="RadPageViewDTContentAppv5" />
                            <telerik:RadTab Text="Programs" Value="programs" PageViewID="RadPageViewDTPrograms" />
                            <telerik:RadTab Text="User Experience" Value="ux" PageViewID="RadPageViewDTUserExperience" />
                            <telerik:RadTab Text="Requirements" Value="requirements" PageViewID="RadPageViewRequirements" />
                        </Tabs>
                    </telerik:RadTabStrip>
                    <telerik:RadMultiPage ID="RadMultiPageDeploymentType" runat="server" SelectedIndex="0">
                        <telerik:RadPageView ID="RadPageViewDTGeneral" runat="server">
                            <table>
                                <tr><td><asp:Label ID="LabelTechnology" runat="server" Text="Technology" /></td><td><telerik:RadTextBox ID="RadTextBoxDTTechnology" runat="server" ReadOnly="true" Width="300px" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTAdminCommencts" runat="server" Text="Administrator comments" /></td><td><telerik:RadTextBox ID="RadTextBoxDTAdminComments" runat="server" Width="300px" TextMode="MultiLine" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTLanguages" runat="server" Text="Languages" /></td><td>
                                    <telerik:RadListBox ID="RadListBoxDTLanguages" runat="server" SelectionMode="Multiple" Height="120px">
                                        <Items>
                                            <telerik:RadListBoxItem Text="English (United States)" Value="en-US" />
                                            <telerik:RadListBoxItem Text="German (Germany)" Value="de-DE" />
                                            <telerik:RadListBoxItem Text="French (France)" Value="fr-FR" />
                                            <telerik:RadListBoxItem Text="Dutch (Netherlands)" Value="nl-NL" />
                                        </Items>
                                    </telerik:RadListBox></td></tr>
                            </table>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDTContentMSI" runat="server">
                            <asp:CheckBox ID="CheckBoxDTMSIPersistContent" runat="server" Text="Persist content in the client cache" /><br />
                            <asp:CheckBox ID="CheckBoxDTMSIAllowBranchCache" runat="server" Text="Allow clients to share content with other clients on the same subnet" /><br />
                            <asp:CheckBox ID="CheckBoxDTMSIAllowFallBackSource" runat="server" Text="Allow clients to use a fallback source location for content" />
                            <p><asp:Label ID="LabelDTMSIUnrealiableDesc" runat="server" Text="Deployment options when a client is on a slow or unreliable network" /></p>
                            <asp:Label ID="LabelDTMSIUnrealiableOptionDesc" runat="server" Text="Deployment option" />
                            <telerik:RadComboBox ID="RadComboBoxDTMSISlowNetworkOptions" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Do not download content" Value="0" />
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                </Items>
                            </telerik:RadComboBox>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDTContentScript" runat="server">
                            <asp:CheckBox ID="CheckBoxDTScriptPersistContent" runat="server" Text="Persist content in the client cache" /><br />
                            <asp:CheckBox ID="CheckBoxDTScriptAllowBranchCache" runat="server" Text="Allow clients to share content with other clients on the same subnet" /><br />
                            <asp:CheckBox ID="CheckBoxDTScriptAllowFallBackSource" runat="server" Text="Allow clients to use a fallback source location for content" />
                            <p><asp:Label ID="LabelDTScriptUnrealiableDesc" runat="server" Text="Deployment options when a client is on a slow or unreliable network" /></p>
                            <asp:Label ID="LabelDTScriptUnrealiableOptionDesc" runat="server" Text="Deployment option" />
                            <telerik:RadComboBox ID="RadComboBoxDTScriptSlowNetworkOptions" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Do not download content" Value="0" />
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                </Items>
                            </telerik:RadComboBox>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDTContentAppv5" runat="server">
                            <asp:CheckBox ID="CheckBoxDTAppv5PersistContent" runat="server" Text="Persist content in the client cache" /><br />
                            <asp:CheckBox ID="CheckBoxDTAppv5PeerCaching" runat="server" Text="Enable peer-to-peer content distribution" />
                            <p><asp:Label ID="LabelDTAppv5FastNetwork" runat="server" Text="When a client is on a fast network" /></p>
                            <asp:Label ID="LabelDTAppv5FastNetworkDeplOption" runat="server" Text="Deployment option" />
                            <telerik:RadComboBox ID="RadComboBoxDTAppv5FastDeploymentOptions" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Stream content from distribution point" Value="0" />
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                </Items>
                            </telerik:RadComboBox>
                            <p><asp:Label ID="LabelDTAppv5SlowNetwork" runat="server" Text="When a client is on a slow or unreliable network" /></p>
                            <asp:Label ID="LabelDTAppv5SlowNetworkDeplOption" runat="server" Text="Deployment option" />
                            <telerik:RadComboBox ID="RadComboBoxDTAppv5SlowDeploymentOptions" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Do not download content" Value="0" />
                                    <telerik:RadComboBoxItem Text="Download content from distribution point and run locally" Value="1" />
                                    <telerik:RadComboBoxItem Text="Stream content from distribution point" Value="2" />
                                </Items>
                            </telerik:RadComboBox><br />
                            <asp:CheckBox ID="CheckBoxDTAppv5AllowFallBackSource" runat="server" Text="Allow clients to use a fallback source location for content" />
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDTPrograms" runat="server">
                            <table>
                                <tr><td><asp:Label ID="LabelDTInstallProgram" runat="server" Text="Installation program" /></td><td><telerik:RadTextBox ID="RadTextBoxInstallProgram" runat="server" Width="400px" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTInstallProgramStartIn" runat="server" Text="Installation start in" /></td><td><telerik:RadTextBox ID="RadTextBoxInstallStartIn" runat="server" Width="400px" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTUninstallProgram" runat="server" Text="Uninstall program" /></td><td><telerik:RadTextBox ID="RadTextBoxUninstallProgram" runat="server" Width="400px" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTUninstallProgramStartIn" runat="server" Text="Uninstall start in" /></td><td><telerik:RadTextBox ID="RadTextBoxUninstallStartIn" runat="server" Width="400px" /></td></tr>
                            </table>
                            <asp:CheckBox ID="CheckBoxDTRunAs32Bit" runat="server" Text="Run installation and uninstall program as 32-bit process on 64-bit clients" />
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDTUserExperience" runat="server">
                            <table>
                                <tr><td><asp:Label ID="LabelDTInstallBehavior" runat="server" Text="Installation behavior" /></td><td>
                                    <telerik:RadComboBox ID="RadComboBoxInstallBehaviour" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Install for user" Value="1" />
                                            <telerik:RadComboBoxItem Text="Install for system" Value="2" Selected="true" />
                                            <telerik:RadComboBoxItem Text="Install for system if resource is device; otherwise install for user" Value="3" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr><td><asp:Label ID="LabelDTLogonbehaviour" runat="server" Text="Logon requirement" /></td><td>
                                    <telerik:RadComboBox ID="RadComboBoxLogonRequirement" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Only when a user is logged on" Value="1" />
                                            <telerik:RadComboBoxItem Text="Whether or not a user is logged on" Value="2" Selected="true" />
                                            <telerik:RadComboBoxItem Text="Only when no user is logged on" Value="3" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr><td><asp:Label ID="LabelDTProgramSize" runat="server" Text="Installation program visibility" /></td><td>
                                    <telerik:RadComboBox ID="RadComboBoxInstallationProgramVisibility" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Normal" Value="0" Selected="true" />
                                            <telerik:RadComboBoxItem Text="Minimized" Value="1" />
                                            <telerik:RadComboBoxItem Text="Maximized" Value="2" />
                                            <telerik:RadComboBoxItem Text="Hidden" Value="3" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                            </table>
                            <asp:CheckBox ID="CheckBoxDTAllowInteract" runat="server" Text="Allow users to view and interact with the program installation" />
                            <table>
                                <tr><td><asp:Label ID="LabelReqMaxRuntimeDesc" runat="server" Text="Maximum allowed run time" /></td><td>
                                    <telerik:RadNumericTextBox ID="RadNumericTextBoxDTMaxRuntime" runat="server" MinValue="0" Value="120" NumberFormat-DecimalDigits="0" Width="80px" />
                                    <asp:Label ID="LabelReqDTMaxRuntimeMin" runat="server" Text="minutes" /></td></tr>
                                <tr><td><asp:Label ID="LabelDTEstimatedInstallTime" runat="server" Text="Estimated installation time" /></td><td>
                                    <telerik:RadNumericTextBox ID="RadNumericTextBoxDTEstimatedInstallationTime" runat="server" MinValue="0" Value="0" NumberFormat-DecimalDigits="0" Width="80px" />
                                    <asp:Label ID="LabelReqDTEstimatedRuntimeMin" runat="server" Text="minutes" /></td></tr>
                            </table>
                            <p><asp:Label ID="LabelDTEnforceBehaviorDesc" runat="server" Text="What should happen after the installation succeeds" /></p>
                            <asp:Label ID="LabelDTEnforceBehavior" runat="server" Text="Enforce behavior" />
                            <telerik:RadComboBox ID="RadComboBoxDTEnforceBehavior" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Determine behavior based on return codes" Value="0" Selected="true" />
                                    <telerik:RadComboBoxItem Text="No specific action" Value="1" />
                                    <telerik:RadComboBoxItem Text="The software install program might force a device restart" Value="2" />
                                    <telerik:RadComboBoxItem Text="Configuration Manager client will force a mandatory device restart" Value="3" />
                                </Items>
                            </telerik:RadComboBox>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewRequirements" runat="server">
                            <p><asp:Label ID="LabelReqDesc" runat="server" Text="Requirements of the deployment type" /></p>
                            <table>
                                <tr><td><asp:Label ID="LabelReqCatDesc" runat="server" Text="Category" /></td><td>
                                    <telerik:RadComboBox ID="RadComboBoxReqCategories" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxReqCategories_SelectedIndexChanged" /></td></tr>
                                <tr><td><asp:Label ID="LabelReqConditionDesc" runat="server" Text="Condition" /></td><td>
                                    <telerik:RadComboBox ID="RadComboBoxReqConditions" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxReqConditions_SelectedIndexChanged" /></td></tr>
                                <tr><td><asp:Label ID="LabelReqOperator" runat="server" Text="Operator" /></td><td><telerik:RadComboBox ID="RadComboBoxReqOperators" runat="server" /></td></tr>
                                <tr><td><asp:Label ID="LabelReqValue" runat="server" Text="Value" /></td><td>
                                    <telerik:RadTextBox ID="RadTextBoxReqSingleValue" runat="server" />
                                    <telerik:RadDropDownTree ID="RadDropDownTreeReqValues" runat="server" CheckBoxes="true" Visible="false" /></td></tr>
                            </table>
                            <telerik:RadButton ID="RadButtonReqAdd" runat="server" Text="Add" OnClick="RadButtonReqAdd_Click" />
                            <telerik:RadGrid ID="RadGridReq" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridReq_NeedDataSource" OnItemCommand="RadGridReq_ItemCommand">
                                <MasterTableView DataKeyNames="UniqueID">
                                    <Columns>
                                        <telerik:GridBoundColumn DataField="UniqueID" UniqueName="UniqueID" Display="false" />
                                        <telerik:GridBoundColumn DataField="Category" HeaderText="Category" UniqueName="Category" />
                                        <telerik:GridBoundColumn DataField="RequirementType" HeaderText="Condition" UniqueName="RequirementType" />
                                        <telerik:GridBoundColumn DataField="Operator" HeaderText="Operator" UniqueName="Operator" />
                                        <telerik:GridBoundColumn DataField="DisplayValue" HeaderText="Value" UniqueName="DisplayValue" />
                                        <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="Remove" />
                                    </Columns>
                                </MasterTableView>
                            </telerik:RadGrid>
                        </telerik:RadPageView>
                    </telerik:RadMultiPage>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
