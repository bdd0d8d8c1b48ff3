<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TSOSDWizard.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TSOSDWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:HiddenField ID="HiddenFieldSelectedSoftwareType" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelTSWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardTSWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardTSWizard_FinishButtonClick" OnCancelButtonClick="RadWizardTSWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="Task Sequence">
                <telerik:RadAjaxPanel ID="RadAjaxPanelBootImage" runat="server">
                    <p><asp:Label ID="LabelTSName" runat="server" Text="Name" AssociatedControlID="RadTextBoxTSName" />
                        <telerik:RadTextBox ID="RadTextBoxTSName" runat="server" MaxLength="50" /></p>
                    <p><asp:Label ID="LabelTSDescription" runat="server" Text="Description" AssociatedControlID="RadTextBoxDescription" />
                        <telerik:RadTextBox ID="RadTextBoxDescription" runat="server" TextMode="MultiLine" /></p>
                    <p><asp:Label ID="LabelPubProfile" runat="server" Text="Template" AssociatedControlID="RadComboBoxTSTemplate" />
                        <telerik:RadComboBox ID="RadComboBoxTSTemplate" runat="server" />
                        <telerik:RadButton ID="RadButtonLoadTemplate" runat="server" Text="Load template" OnClick="RadButtonLoadTemplate_Click" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepImage" runat="server" Title="Image">
                <telerik:RadAjaxPanel ID="RadAjaxPanelOSImage" runat="server">
                    <p><asp:Label ID="LabelOSImage" runat="server" Text="Boot image" AssociatedControlID="RadComboBoxBootImage" />
                        <telerik:RadComboBox ID="RadComboBoxBootImage" runat="server" /></p>
                    <p><asp:Label ID="LabelImagePackage" runat="server" Text="Image package" AssociatedControlID="RadComboBoxImagePackages" />
                        <telerik:RadComboBox ID="RadComboBoxImagePackages" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxImagePackages_SelectedIndexChanged" /></p>
                    <p><asp:Label ID="LabelImage" runat="server" Text="Image" AssociatedControlID="RadComboBoxImage" />
                        <telerik:RadComboBox ID="RadComboBoxImage" runat="server" />
                        <telerik:RadToolTipManager ID="RadToolTipManagerImage" runat="server" />
                        <telerik:RadToolTip ID="RadToolTipImage" runat="server" TargetControlID="RadComboBoxImage" Text="The image of the package (its index) that is applied." /></p>
                    <p><asp:CheckBox ID="CheckBoxFormat" runat="server" Text="Partition and format the target computer" Checked="true" /></p>
                    <p><asp:CheckBox ID="CheckBoxUseBitLocker" runat="server" Text="Enable BitLocker" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepWindows" runat="server" Title="Windows">
                <telerik:RadAjaxPanel ID="RadAjaxPanelWindows" runat="server">
                    <p><asp:Label ID="LabelOrganizationUserName" runat="server" Text="User name" AssociatedControlID="RadTextBoxOrganizationUserName" />
                        <telerik:RadTextBox ID="RadTextBoxOrganizationUserName" runat="server" /></p>
                    <p><asp:Label ID="LabelOrganization" runat="server" Text="Organization name" AssociatedControlID="RadTextBoxOrganization" />
                        <telerik:RadTextBox ID="RadTextBoxOrganization" runat="server" /></p>
                    <p><asp:Label ID="LabelWindowsKey" runat="server" Text="Product key" AssociatedControlID="RadTextBoxKey" />
                        <telerik:RadTextBox ID="RadTextBoxKey" runat="server" /></p>
                    <p><asp:Label ID="LabelServerLicMode" runat="server" Text="Server licensing" AssociatedControlID="RadComboBoxLicMode" />
                        <telerik:RadComboBox ID="RadComboBoxLicMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxLicMode_SelectedIndexChanged">
                            <Items>
                                <telerik:RadComboBoxItem Text="Do not specify" Value="0" />
                                <telerik:RadComboBoxItem Text="Per seat" Value="1" />
                                <telerik:RadComboBoxItem Text="Per server" Value="2" />
                            </Items>
                        </telerik:RadComboBox></p>
                    <p><asp:Label ID="LabelMaxServerConn" runat="server" Text="Maximum connections" AssociatedControlID="RadNumericTextBoxMaxServerConn" Enabled="false" />
                        <telerik:RadNumericTextBox ID="RadNumericTextBoxMaxServerConn" runat="server" Value="5" MinValue="5" Enabled="false" /></p>
                    <p><asp:RadioButton ID="RadioButtonRandomizeAdminPassword" runat="server" GroupName="AdminAccount" Text="Randomly generate the local administrator password and disable the account" Checked="true"
                            AutoPostBack="true" OnCheckedChanged="RadioButtonRandomizeAdminPassword_CheckedChanged" /></p>
                    <p><asp:RadioButton ID="RadioButtonEnableAdminAccount" runat="server" GroupName="AdminAccount" Text="Enable the account and specify the local administrator password"
                            AutoPostBack="true" OnCheckedChanged="RadioButtonEnableAdminAccount_CheckedChanged" />
                        <telerik:RadTextBox ID="RadTextBoxLocalAdminPassword" runat="server" TextMode="Password" Enabled="false" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepNetwork" runat="server" Title="Network">
                <telerik:RadAjaxPanel ID="RadAjaxPanelNetwork" runat="server">
                    <p><asp:RadioButton ID="RadioButtonWorkgroup" runat="server" GroupName="Network" Text="Join a workgroup" Checked="true"
                            AutoPostBack="true" OnCheckedChanged="RadioButtonWorkgroup_CheckedChanged" /></p>
                    <p><asp:Label ID="LabelJoinWorkgroup" runat="server" Text="Workgroup" AssociatedControlID="RadTextBoxWorkgroup" />
                        <telerik:RadTextBox ID="RadTextBoxWorkgroup" runat="server" Text="WORKGROUP" /></p>
                    <p><asp:RadioButton ID="RadioButtonDomain" runat="server" GroupName="Network" Text="Join a domain"
                            AutoPostBack="true" OnCheckedChanged="RadioButtonDomain_CheckedChanged" /></p>
                    <p><asp:Label ID="LabelDomain" runat="server" Text="Domain" AssociatedControlID="RadTextBoxDomain" Enabled="false" />
                        <telerik:RadTextBox ID="RadTextBoxDomain" runat="server" Enabled="false" /></p>
                    <p><asp:Label ID="LabelDomainOU" runat="server" Text="Domain OU" AssociatedControlID="RadTextBoxDomainOU" Enabled="false" />
                        <telerik:RadTextBox ID="RadTextBoxDomainOU" runat="server" Enabled="false" /></p>
                    <p><asp:Label ID="LabelDomainAccount" runat="server" Text="Account that joins the computer to the domain" Enabled="false" /></p>
                    <p><asp:Label ID="LabelUser" runat="server" Text="User name" AssociatedControlID="RadTextBoxDomainUserName" Enabled="false" />
                        <telerik:RadTextBox ID="RadTextBoxDomainUserName" runat="server" Enabled="false" /></p>
                    <p><asp:Label ID="LabelUserPassword" runat="server" Text="Password" AssociatedControlID="RadTextBoxDomainUserPassword" Enabled="false" />
                        <telerik:RadTextBox ID="RadTextBoxDomainUserPassword" runat="server" TextMode="Password" Enabled="false" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepClient" runat="server" Title="ConfigMgr Client">
                <telerik:RadAjaxPanel ID="RadAjaxPanelClient" runat="server">
                    <p><asp:Label ID="LabelDesc" runat="server" Text="The Configuration Manager client package installed in the new operating system." /></p>
                    <p><asp:Label ID="LabelClientPackage" runat="server" Text="Client package" AssociatedControlID="RadComboBoxClientPackage" />
                        <telerik:RadComboBox ID="RadComboBoxClientPackage" runat="server" /></p>
                    <p><asp:Label ID="LabelClientPackageInstallProp" runat="server" Text="Installation properties" AssociatedControlID="RadTextBoxClientPackageInstallProp" />
                        <telerik:RadTextBox ID="RadTextBoxClientPackageInstallProp" runat="server" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepStateMigration" runat="server" Title="State Migration">
                <telerik:RadAjaxPanel ID="RadAjaxPanelStateMigration" runat="server">
                    <p><asp:Label ID="LabelStateMigrationDesc" runat="server" Text="Capture the user state before the new operating system is installed and restore it afterwards." /></p>
                    <p><asp:CheckBox ID="CheckBoxUseUSMT" runat="server" Text="Capture user settings" /></p>
                    <p><asp:Label ID="LabelUSMTPackage" runat="server" Text="USMT package" AssociatedControlID="RadComboBoxUSMT" />
                        <telerik:RadComboBox ID="RadComboBoxUSMT" runat="server" /></p>
                    <asp:RadioButtonList ID="RadioButtonListSavePoint" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonListSavePoint_SelectedIndexChanged">
                        <asp:ListItem Text="Save user settings on a state migration point" Value="1" />
                        <asp:ListItem Text="Save user settings locally" Value="2" />
                    </asp:RadioButtonList>
                    <p><asp:CheckBox ID="CheckBoxCaptureLinks" runat="server" Text="Capture locally by using links" Enabled="false" /></p>
                    <p><asp:CheckBox ID="CheckBoxCaptureNetwork" runat="server" Text="Capture network settings" /></p>
                    <p><asp:CheckBox ID="CheckBoxCaptureWindowsSettings" runat="server" Text="Capture Microsoft Windows settings" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepUpdates" runat="server" Title="Updates">
                <telerik:RadAjaxPanel ID="RadAjaxPanelUpdates" runat="server">
                    <p><asp:Label ID="LabelUpdatesDesc" runat="server" Text="Software updates installed after the operating system." /></p>
                    <asp:RadioButtonList ID="RadioButtonListUpdates" runat="server">
                        <asp:ListItem Text="Do not install any software updates" Value="0" />
                        <asp:ListItem Text="Install only mandatory software updates" Value="1" />
                        <asp:ListItem Text="Install all software updates" Value="2" />
                    </asp:RadioButtonList>
                    <p><asp:CheckBox ID="CheckBoxUpdatesUseCache" runat="server" Text="Evaluate software updates from cached scan results" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepSoftware" runat="server" Title="Software">
                <telerik:RadAjaxPanel ID="RadAjaxPanelSoftware" runat="server">
                    <asp:HiddenField ID="HiddenFieldSoftwareCurrentFilterType" runat="server" />
                    <asp:Label ID="labelSoftwareCount" runat="server" />
                    <telerik:RadGrid ID="RadGridSoftware" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowPaging="true" PageSize="15"
                        OnNeedDataSource="RadGridSoftware_NeedDataSource" OnItemDataBound="RadGridSoftware_ItemDataBound" OnItemCommand="RadGridSoftware_ItemCommand" OnColumnCreating="RadGridSoftware_ColumnCreating">
                        <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No software can be installed by a task sequence.">
                            <Columns>
                                <telerik:GridBoundColumn DataField="PackageTypeId" UniqueName="Type" Display="false" AllowFiltering="false" />
                                <telerik:GridBoundColumn DataField="PackageTypeIdFormatted" HeaderText="Type" UniqueName="PackageType" AllowFiltering="false" />
                                <telerik:GridBoundColumn DataField="PackageId" HeaderText="Package ID" UniqueName="PackageID" AllowFiltering="false" />
                                <telerik:GridTemplateColumn UniqueName="Action" HeaderText="Program" AllowFiltering="false">
                                    <ItemTemplate> <telerik:RadButton ID="RadButtonAdd" runat="server" CommandName="add" ToolTip="Add with this program" /> </ItemTemplate>
                                </telerik:GridTemplateColumn>
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <asp:Label ID="labelSelectedSoftwareCount" runat="server" Text="Software installed after the operating system, in this order" />
                    <telerik:RadGrid ID="RadGridSelected" runat="server" AutoGenerateColumns="false"
                        OnNeedDataSource="RadGridSelected_NeedDataSource" OnItemCommand="RadGridSelected_ItemCommand" OnRowDrop="RadGridSelected_RowDrop">
                        <ClientSettings AllowRowsDragDrop="true"><Selecting AllowRowSelect="true" /></ClientSettings>
                        <MasterTableView NoMasterRecordsText="No software selected.">
                            <Columns>
                                <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn" />
                                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                                <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="PackageID" />
                                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="PackageType" />
                                <telerik:GridBoundColumn DataField="Action" HeaderText="Program" UniqueName="Program" />
                                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="ButtonRemove" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <telerik:RadButton ID="RadButtonUpSoftware" runat="server" Text="Move up" OnClick="RadButtonUpSoftware_Click" />
                    <telerik:RadButton ID="RadButtonDownSoftware" runat="server" Text="Move down" OnClick="RadButtonDownSoftware_Click" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
