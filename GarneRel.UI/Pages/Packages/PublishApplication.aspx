<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PublishApplication.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.PublishApplication" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
        <script type="text/javascript">
            // The file explorer returns "file$$folder$$sourceFile": the installation file and its folder below the uploaded source.
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg || arg === 'false') return;
                var parts = arg.split('$$');
                if (parts[parts.length - 1] != 'sourceFile' || !parts[0]) return;
                document.getElementById('<%= HiddenFieldExecutable.ClientID %>').value = parts[0];
                document.getElementById('<%= HiddenFieldSourceFolder.ClientID %>').value = parts[1];
                document.getElementById('<%= RadTextBoxLocation.ClientID %>').value = parts[0];
                __doPostBack('RadTextBoxLocation', '');
            }
            function UploadSource() { __doPostBack('RadAsyncUploadSource', ''); }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenFieldSourceFolder" runat="server" />
    <asp:HiddenField ID="HiddenFieldExecutable" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelAppWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardPubWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardPubWizard_FinishButtonClick" OnCancelButtonClick="RadWizardPubWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepSource" runat="server" Title="Source">
                <asp:Panel ID="PanelSource" runat="server">
                    <p><asp:Label ID="Label2" runat="server" Text="Upload the source files of the application: one installation file, or a zip file holding the whole source folder." /></p>
                    <asp:Label ID="LabelPackageSource" runat="server" Text="Software source" />
                    <telerik:RadComboBox ID="RadComboBoxPackageSource" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxPackageSource_SelectedIndexChanged" /><br />
                    <asp:Label ID="Label4" runat="server" Text="Source file" />
                    <telerik:RadAsyncUpload ID="RadAsyncUploadSource" runat="server" onchange="UploadSource();" />
                    <telerik:RadProgressManager ID="RadProgressManagerUpload" runat="server" />
                    <telerik:RadProgressArea ID="RadProgressAreaUpload" runat="server" />
                </asp:Panel>
                <telerik:RadAjaxPanel ID="RadAjaxPanelSourceFile" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelDT" runat="server" Text="Deployment type" /></td><td>
                            <telerik:RadComboBox ID="RadComboBoxDeploymentType" runat="server">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Windows Installer (msi)" Value="msi" />
                                    <telerik:RadComboBoxItem Text="Script installer" Value="script" />
                                    <telerik:RadComboBoxItem Text="App-V 4" Value="appv4" />
                                    <telerik:RadComboBoxItem Text="App-V 5" Value="appv5" />
                                </Items>
                            </telerik:RadComboBox></td></tr>
                        <tr><td><asp:Label ID="LabelLocation" runat="server" Text="Installation file" /></td><td>
                            <telerik:RadTextBox ID="RadTextBoxLocation" runat="server" Width="300px" />
                            <telerik:RadButton ID="RadButtonBrowseInstallFile" runat="server" Text="Browse..." OnClick="RadButtonBrowseInstallFile_Click" /></td></tr>
                    </table>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="General">
                <asp:Panel ID="MainPanel" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelPubProfile" runat="server" Text="Application template" /></td><td>
                            <telerik:RadComboBox ID="RadComboBoxPubProfile" runat="server" />
                            <telerik:RadButton ID="RadButtonLoadTemplate" runat="server" Text="Load template" OnClick="RadButtonLoadTemplate_Click" /></td></tr>
                        <tr><td><asp:Label ID="LabelManufacturer" runat="server" Text="Manufacturer" /></td><td><telerik:RadTextBox ID="RadTextBoxManufacturer" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelApplicationName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxApplicationName" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelVersion" runat="server" Text="Version" /></td><td><telerik:RadTextBox ID="RadTextBoxVersion" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelLanguage" runat="server" Text="Language" /></td><td><telerik:RadTextBox ID="RadTextBoxLanguage" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelDPs" runat="server" Text="Distribution points and groups" /></td><td>
                            <telerik:RadDropDownTree ID="RadDropDownTreeDP" runat="server" CheckBoxes="true" />
                            <telerik:RadComboBox ID="RadComboBoxDP" runat="server" Visible="false">
                                <ItemTemplate><telerik:RadTreeView ID="RadTreeviewDP" runat="server" /></ItemTemplate>
                                <Items><telerik:RadComboBoxItem /></Items>
                            </telerik:RadComboBox></td></tr>
                    </table>
                    <p><asp:Label ID="LabelCommandLines" runat="server" Text="Command lines" /></p>
                    <table>
                        <tr><td><asp:Label ID="LabelInstallCommand" runat="server" Text="Install" /></td><td><telerik:RadTextBox ID="RadTextBoxInstallCommand" runat="server" Width="400px" /></td></tr>
                        <tr><td><asp:Label ID="LabelUninstallCommand" runat="server" Text="Uninstall" /></td><td><telerik:RadTextBox ID="RadTextBoxUninstallCommand" runat="server" Width="400px" /></td></tr>
                    </table>
                </asp:Panel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDetection" runat="server" Title="Detection Method">
                <asp:Label ID="LabelDetection" runat="server" Text="Detection method" />
                <telerik:RadComboBox ID="RadComboBoxDetection" runat="server">
                    <Items>
                        <telerik:RadComboBoxItem Text="Windows Installer product code" Value="msi" />
                        <telerik:RadComboBoxItem Text="File or folder" Value="file" />
                        <telerik:RadComboBoxItem Text="Registry" Value="registry" />
                    </Items>
                </telerik:RadComboBox>
                <fieldset><legend>Windows Installer</legend>
                    <asp:Label ID="LabelMSIFileDesc" runat="server" Text="Windows Installer file:" />
                    <asp:Label ID="LabelMSIFile" runat="server" />
                </fieldset>
                <fieldset><legend>File or folder</legend>
                    <asp:Label ID="LabelFFType" runat="server" Text="Type" />
                    <asp:RadioButtonList ID="RadioButtonListFileSystem" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Text="File" Value="file" Selected="True" />
                        <asp:ListItem Text="Folder" Value="folder" />
                    </asp:RadioButtonList>
                    <asp:Label ID="LabelFile" runat="server" Text="Path" />
                    <telerik:RadTextBox ID="RadTextBoxFileOrFolder" runat="server" Width="300px" />
                </fieldset>
                <fieldset><legend>Registry</legend>
                    <table>
                        <tr><td><asp:Label ID="LabelHive" runat="server" Text="Hive" /></td><td><telerik:RadComboBox ID="RadComboBoxHive" runat="server" />
                            <telerik:RadButton ID="RadButtonImport" runat="server" Text="Import" OnClick="RadButtonImport_Click" /></td></tr>
                        <tr><td><asp:Label ID="LabelKey" runat="server" Text="Key" /></td><td><telerik:RadTextBox ID="RadTextBoxKey" runat="server" Width="300px" /></td></tr>
                        <tr><td><asp:Label ID="Label1" runat="server" Text="Value" /></td><td><telerik:RadTextBox ID="RadTextBoxRegValue" runat="server" />
                            <asp:CheckBox ID="CheckBoxDefaultValue" runat="server" Text="Use the default value" /></td></tr>
                        <tr><td><asp:Label ID="LabelType" runat="server" Text="Data type" /></td><td><telerik:RadComboBox ID="RadComboBoxType" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelEquals" runat="server" Text="Must equal" /></td><td><telerik:RadTextBox ID="RadTextBoxEquals" runat="server" /></td></tr>
                    </table>
                </fieldset>
                <fieldset><legend>Script</legend>
                    <asp:Label ID="LabelScript" runat="server" Text="Script" />
                    <telerik:RadComboBox ID="RadComboBoxScript" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxScript_SelectedIndexChanged" />
                    <asp:Label ID="LabelScriptType" runat="server" Text="Script type" />
                    <telerik:RadComboBox ID="RadComboBoxScriptType" runat="server" />
                    <telerik:RadEditor ID="RadEditorScript" runat="server" />
                </fieldset>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepSupersedence" runat="server" Title="Supersedence">
                <telerik:RadAjaxPanel ID="RadAjaxPanelSupersedence" runat="server">
                    <p><asp:Label ID="LabelDesc" runat="server" Text="Application this application supersedes" /></p>
                    <asp:HiddenField ID="HiddenFieldSelectedSupersedencePackageID" runat="server" />
                    <telerik:RadComboBox ID="RadComboBoxSupersedence" runat="server" EnableLoadOnDemand="true" ItemsPerRequest="10" AutoPostBack="true"
                        OnItemsRequested="RadComboBoxSupersedence_ItemsRequested" OnSelectedIndexChanged="RadComboBoxSupersedence_SelectedIndexChanged" />
                    <p><asp:Label ID="LabelReplDesc" runat="server" Text="Deployment types to replace" /></p>
                    <telerik:RadGrid ID="RadGridSupersedence" runat="server" AutoGenerateColumns="false"
                        OnNeedDataSource="RadGridSupersedence_NeedDataSource" OnItemCommand="RadGridSupersedence_ItemCommand" OnItemDataBound="RadGridSupersedence_ItemDataBound">
                        <MasterTableView AutoGenerateColumns="false">
                            <Columns>
                                <telerik:GridBoundColumn DataField="CI_ID" UniqueName="CI_ID" HeaderText="CI ID" />
                                <telerik:GridBoundColumn DataField="ApplicationName" UniqueName="ApplicationName" HeaderText="Application" />
                                <telerik:GridBoundColumn DataField="ExistingDTName" UniqueName="ExistingDT" HeaderText="Deployment Types" />
                                <telerik:GridBoundColumn DataField="Technology" UniqueName="Technology" HeaderText="Technology" />
                                <telerik:GridTemplateColumn UniqueName="NewDT" HeaderText="Replacement Deployment Type">
                                    <ItemTemplate><telerik:RadComboBox ID="RadComboBoxNewDT" runat="server" /></ItemTemplate>
                                </telerik:GridTemplateColumn>
                                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="Remove" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDependencies" runat="server" Title="Dependencies">
                <telerik:RadAjaxPanel ID="RadAjaxPanelDependencies" runat="server">
                    <asp:Label ID="LabelSearchDesc" runat="server" Text="Application" />
                    <telerik:RadComboBox ID="RadComboBoxDependencies" runat="server" EnableLoadOnDemand="true" ItemsPerRequest="10" AutoPostBack="true"
                        OnItemsRequested="RadComboBoxDependencies_ItemsRequested" OnSelectedIndexChanged="RadComboBoxDependencies_SelectedIndexChanged" />
                    <asp:Label ID="LabelAddDTDesc" runat="server" Text="Deployment type" />
                    <telerik:RadComboBox ID="RadComboBoxDT" runat="server" />
                    <telerik:RadButton ID="RadButtonAdd" runat="server" Text="Add" OnClick="RadButtonAddDependency_Click" />
                    <telerik:RadGrid ID="RadGridDependencies" runat="server" AutoGenerateColumns="false"
                        OnNeedDataSource="RadGridDependencies_NeedDataSource" OnItemCommand="RadGridDependencies_ItemCommand" OnRowDrop="RadGridDependencies_OnRowDrop">
                        <ClientSettings AllowRowsDragDrop="true"><Selecting AllowRowSelect="true" /></ClientSettings>
                        <MasterTableView AutoGenerateColumns="false">
                            <Columns>
                                <telerik:GridBoundColumn DataField="Priority" UniqueName="Priority" HeaderText="Priority" />
                                <telerik:GridBoundColumn DataField="CI_ID" UniqueName="CI_ID" HeaderText="CI ID" />
                                <telerik:GridBoundColumn DataField="ApplicationName" UniqueName="ApplicationName" HeaderText="Application" />
                                <telerik:GridBoundColumn DataField="DTName" UniqueName="DTName" HeaderText="Deployment Type" />
                                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="Remove" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <telerik:RadButton ID="BtnMoveUp" runat="server" Text="Up" OnClick="BtnMoveUp_OnClick" />
                    <telerik:RadButton ID="BtnDown" runat="server" Text="Down" OnClick="BtnDown_OnClick" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepRequirements" runat="server" Title="Requirements">
                <telerik:RadAjaxPanel ID="RadAjaxPanelRequirements" runat="server">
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
                        <MasterTableView AutoGenerateColumns="false">
                            <Columns>
                                <telerik:GridBoundColumn DataField="UniqueID" UniqueName="UniqueID" Display="false" />
                                <telerik:GridBoundColumn DataField="Category" UniqueName="Category" HeaderText="Category" />
                                <telerik:GridBoundColumn DataField="RequirementType" UniqueName="RequirementType" HeaderText="Condition" />
                                <telerik:GridBoundColumn DataField="Operator" UniqueName="Operator" HeaderText="Operator" />
                                <telerik:GridBoundColumn DataField="DisplayValue" UniqueName="DisplayValue" HeaderText="Value" />
                                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="Remove" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDistribution" runat="server" Title="Distribution Settings">
                <asp:Panel ID="PanelDistribution" runat="server">
                    <table>
                        <tr><td><asp:Label ID="LabelPrio" runat="server" Text="Distribution priority" /></td><td><telerik:RadComboBox ID="RadComboBoxPrio" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelContent" runat="server" Text="Content" /></td><td><telerik:RadComboBox ID="RadComboBoxContentDownload" runat="server" /></td></tr>
                        <tr><td colspan="2"><asp:Label ID="LabelUI" runat="server" Text="User experience" /></td></tr>
                        <tr><td><asp:Label ID="LabelInstallBehaviour" runat="server" Text="Installation behavior" /></td><td><telerik:RadComboBox ID="RadComboBoxInstallBehaviour" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelLogonbehaviour" runat="server" Text="Logon requirement" /></td><td><telerik:RadComboBox ID="RadComboBoxLogonBehaviour" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="LabelEstimated" runat="server" Text="Estimated installation time (minutes)" /></td><td>
                            <telerik:RadNumericTextBox ID="RadNumericTextBoxEstimatedTime" runat="server" MinValue="0" Value="0" NumberFormat-DecimalDigits="0" Width="60px" /></td></tr>
                    </table>
                    <asp:CheckBox ID="CheckboxTS" runat="server" Text="Allow this application to be installed from the Install Application task sequence action" />
                </asp:Panel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
