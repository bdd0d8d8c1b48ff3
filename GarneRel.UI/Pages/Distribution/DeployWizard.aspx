<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DeployWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.DeployWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentHead" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        // The deployment list lives in the session, kept by the DistSelection web service.
        function DistCall(method, args, done) {
            var x = new XMLHttpRequest();
            x.open("POST", "/Webservice/DistSelection.asmx/" + method, true);
            x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            x.onreadystatechange = function () { if (x.readyState == 4 && done) done(x.responseText ? JSON.parse(x.responseText).d : null); };
            x.send(JSON.stringify(args || {}));
        }
        // Follows a grid's Refresh link, so the grid and the selected software rebind.
        function RefreshGrid(id) {
            var links = document.querySelectorAll("#" + id + " a");
            for (var i = 0; i < links.length; i++) if (links[i].innerHTML == "Refresh") { window.location = links[i].href; return; }
        }
        function AddSoftware(id, name, type, action) { DistCall("AddSoftware", { id: id, name: name, type: type, action: action }, function () { RefreshGrid("<%= RadGridPackages.ClientID %>"); }); return false; }
        function DeleteSoftwareItem(id, type) { DistCall("DeleteSoftwareItem", { id: id, type: type }, function () { RefreshGrid("<%= RadGridPackages.ClientID %>"); }); return false; }
        function AddResource(id, name, type) { DistCall("AddResource", { id: id, name: name, type: type }, ShowResources); return false; }
        function DeleteResource(id, type) { DistCall("DeleteResource", { id: id, type: type }, ShowResources); return false; }
        function ShowResources() {
            DistCall("GetResourceList", {}, function (list) {
                var html = "";
                for (var i = 0; i < list.length; i++)
                    html += "<li>" + list[i].Name.replace(/</g, "&lt;") + " (" + list[i].Type + ") <a href=\"#\" onclick=\"return DeleteResource(" + list[i].Id + ", '" + list[i].Type + "');\">Remove</a></li>";
                document.getElementById("selectedResourceList").innerHTML = html;
                document.getElementById("<%= labelSelectedResourceCount.ClientID %>").innerHTML = list.length + (list.length == 1 ? " resource" : " resources");
            });
        }
        // Import and package variable dialogs: the resource list may have changed. The schedule dialog returns
        // "display$$token$$assignmentschedule" (JSON-quoted): the display text goes into the schedule list.
        function OnClientClose(sender, args) {
            var arg = args ? args.get_argument() : null;
            if (arg && arg.charAt(0) == '"') arg = JSON.parse(arg);
            var parts = arg ? arg.split('$$') : [];
            if (parts[parts.length - 1] == 'assignmentschedule') AddAssignmentSchedule(parts[0], parts[1]);
            else ShowResources();
        }
        function AddAssignmentSchedule(display, token) {
            var list = $find("<%= RadListBoxAssigmentSchedules.ClientID %>");
            var item = new Telerik.Web.UI.RadListBoxItem();
            item.set_text(display);
            item.set_value(token);
            list.trackChanges();
            list.get_items().add(item);
            list.commitChanges();
        }
        function TriggerRecurrenceButton() { document.getElementById("<%= RecurrenceButton.ClientID %>").click(); }
        if (window.addEventListener) window.addEventListener("load", function () { if (document.getElementById("selectedResourceList")) ShowResources(); });
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedSoftwareType" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedResourceType" runat="server" />
    <asp:HiddenField ID="HiddenFieldCollectionMemberCount" runat="server" />
    <asp:HiddenField ID="HiddenFieldWizardType" runat="server" />
    <telerik:RadButton ID="RecurrenceButton" runat="server" Text="Recurrence" OnClick="RecurrenceButton_Click" style="display:none" />
    <telerik:RadWizard ID="RadWizardDeploy" runat="server" DisplayCancelButton="true"
        OnNextButtonClick="RadWizardDeploy_OnNextButtonClick" OnFinishButtonClick="RadWizardDeploy_FinishButtonClick"
        OnCancelButtonClick="RadWizardDeploy_OnCancelButtonClick" OnActiveStepChanged="RadWizardDeploy_ActiveStepChanged">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepMethod" runat="server" Title="Deployment Method">
                <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelWizardType" runat="server" />
                <telerik:RadAjaxPanel ID="RadAjaxPanelWizardType" runat="server">
                    <p><asp:RadioButton ID="RadioButtonQuickDeployment" runat="server" GroupName="WizardType" Text="Quick deployment" AutoPostBack="true" OnCheckedChanged="RadioButtonQuickDeployment_OnCheckedChanged" />
                        <asp:Label ID="LabelQuickDeploymentDesc" runat="server" Text="Deploy software to computers or users with a deployment template." /></p>
                    <p><asp:RadioButton ID="RadioButtonStandardDeployment" runat="server" GroupName="WizardType" Text="Standard deployment" AutoPostBack="true" OnCheckedChanged="RadioButtonStandardDeployment_OnCheckedChanged" />
                        <asp:Label ID="LabelStandardDeploymentDesc" runat="server" Text="Deploy software to computers, users or an existing collection with all deployment settings." /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepSoftware" runat="server" Title="Software">
                <asp:HiddenField ID="HiddenFieldSoftwareCurrentFilterType" runat="server" />
                <p>Categories
                    <telerik:RadComboBox ID="RadComboBoxCategories" runat="server" CheckBoxes="true" EnableCheckAllItemsCheckBox="true" AutoPostBack="true"
                        DataSourceID="ObjectDataSourceCategories" DataTextField="Name" DataValueField="Id"
                        OnItemChecked="RadComboBoxCategories_ItemChecked" OnCheckAllCheck="RadComboBoxCategories_CheckAllCheck" OnSelectedIndexChanged="RadComboBoxCategories_SelectedIndexChanged" />
                    <asp:ObjectDataSource ID="ObjectDataSourceCategories" runat="server" TypeName="GarneRel.Core.DAL.Category" SelectMethod="GetAll" />
                    Type
                    <telerik:RadComboBox ID="RadComboBoxPackageType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxPackageType_SelectedIndexChanged">
                        <Items>
                            <telerik:RadComboBoxItem Text="All" Value="all" />
                            <telerik:RadComboBoxItem Text="Package" Value="1" />
                            <telerik:RadComboBoxItem Text="Task Sequence" Value="2" />
                            <telerik:RadComboBoxItem Text="Application" Value="6000" />
                        </Items>
                    </telerik:RadComboBox>
                </p>
                <telerik:RadGrid ID="RadGridPackages" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowPaging="true" PageSize="20"
                    OnNeedDataSource="RadGridPackages_NeedDataSource" OnItemDataBound="RadGridPackages_ItemDataBound"
                    OnItemCommand="RadGridPackages_ItemCommand" OnColumnCreating="RadGridPackages_ColumnCreating">
                    <MasterTableView CommandItemDisplay="Top" DataKeyNames="Id">
                        <CommandItemSettings ShowAddNewRecordButton="false" ShowRefreshButton="true" />
                        <Columns>
                            <telerik:GridTemplateColumn UniqueName="Action" HeaderText="Add" AllowFiltering="false">
                                <HeaderTemplate>
                                    <asp:ImageButton ID="imgBtnCheckAllSoftware" runat="server" ImageUrl="/gfx/icons/16x16/addall_16.png" AlternateText="Add all" OnClick="imgBtnCheckAllSoftware_Click" />
                                </HeaderTemplate>
                                <ItemTemplate>
                                    <telerik:RadButton ID="RadButtonAction" runat="server" data-name='<%# Eval("Name") %>'
                                        OnClientClick='<%# "return AddSoftware(" + Eval("Id") + ", this.getAttribute(\"data-name\"), \"" + Eval("PackageTypeId") + "\", this.value);" %>' />
                                </ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridBoundColumn UniqueName="ID" DataField="Id" Display="false" AllowFiltering="false" />
                            <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageId" HeaderText="Package ID" AllowFiltering="false" />
                            <telerik:GridBoundColumn UniqueName="Type" DataField="PackageTypeId" Display="false" AllowFiltering="false" />
                            <telerik:GridBoundColumn UniqueName="PackageTypeIdFormatted" DataField="PackageTypeIdFormatted" HeaderText="Type" AllowFiltering="false" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
                <asp:Label ID="labelSoftwareCount" runat="server" />
                <h4>Selected software</h4>
                <telerik:RadGrid ID="RadGridSelectedPackages" runat="server" AutoGenerateColumns="false">
                    <MasterTableView>
                        <Columns>
                            <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                            <telerik:GridBoundColumn UniqueName="Action" DataField="Action" HeaderText="Action" />
                            <telerik:GridTemplateColumn UniqueName="Remove">
                                <ItemTemplate>
                                    <a href="#" onclick='<%# "return DeleteSoftwareItem(" + Eval("Id") + ", \"" + Eval("Type") + "\");" %>'>Remove</a>
                                </ItemTemplate>
                            </telerik:GridTemplateColumn>
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
                <asp:Label ID="labelSelectedSoftwareCount" runat="server" />
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepTarget" runat="server" Title="Target">
                <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelTarget" runat="server" />
                <telerik:RadAjaxPanel ID="RadAjaxPanelTarget" runat="server">
                    <asp:RadioButtonList ID="RadioButtonListDeploymentMethod" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonListDeploymentMethod_SelectedIndexChanged">
                        <asp:ListItem Text="Deploy to the selected computers or users (collections are created on demand)" Value="resources" Selected="True" />
                        <asp:ListItem Text="Deploy to an existing collection" Value="static" />
                    </asp:RadioButtonList>
                    <table>
                        <tr>
                            <td>
                                <telerik:RadComboBox ID="RadComboBoxCollectionType" runat="server" AutoPostBack="true" Enabled="false"
                                    OnSelectedIndexChanged="RadComboBoxCollectionType_SelectedIndexChanged" OnPreRender="RadComboBoxCollectionType_OnPreRender">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="Device collections" Value="device" />
                                        <telerik:RadComboBoxItem Text="User collections" Value="user" />
                                    </Items>
                                </telerik:RadComboBox>
                                <telerik:RadTreeView ID="RadTreeViewCollections" runat="server" Enabled="false"
                                    OnNodeExpand="RadTreeViewCollections_NodeExpand" OnNodeClick="RadTreeViewCollections_NodeClick" />
                            </td>
                            <td id="tdRadGridCollections" runat="server" visible="false">
                                <telerik:RadGrid ID="RadGridCollections" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" Enabled="false"
                                    OnNeedDataSource="RadGridCollections_NeedDataSource" OnItemCommand="RadGridCollections_ItemCommand">
                                    <ClientSettings><Selecting AllowRowSelect="true" /></ClientSettings>
                                    <MasterTableView DataKeyNames="SiteID">
                                        <Columns>
                                            <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" HeaderText="Collection" />
                                            <telerik:GridBoundColumn UniqueName="SiteID" DataField="SiteID" HeaderText="Collection ID" />
                                            <telerik:GridBoundColumn UniqueName="MemberCount" DataField="MemberCount" HeaderText="Members" AllowFiltering="false" />
                                        </Columns>
                                    </MasterTableView>
                                </telerik:RadGrid>
                            </td>
                        </tr>
                    </table>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepResources" runat="server" Title="Resources">
                <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelResources" runat="server" />
                <telerik:RadAjaxPanel ID="RadAjaxPanelResources" runat="server">
                    <telerik:RadToolBar ID="RadToolBarResources" runat="server" OnButtonClick="RadToolBarResources_ButtonClick">
                        <Items>
                            <telerik:RadToolBarButton Text="RadDropDownTreeGroupButton">
                                <ItemTemplate>Portal group <telerik:RadDropDownTree ID="RadDropDownTreeGroup" runat="server" DefaultMessage="None" OnEntriesAdded="RadDropDownTreeGroup_EntriesAdded" /></ItemTemplate>
                            </telerik:RadToolBarButton>
                            <telerik:RadToolBarButton Text="RadDropDownTreeQueriesButton">
                                <ItemTemplate>Query <telerik:RadDropDownTree ID="RadDropDownTreeQueries" runat="server" DefaultMessage="None" OnEntryAdded="RadDropDownTreeQueries_EntryAdded" /></ItemTemplate>
                            </telerik:RadToolBarButton>
                            <telerik:RadToolBarButton Text="RadComboBoxDeploymentScopesButton">
                                <ItemTemplate>Deployment scope <telerik:RadComboBox ID="RadComboBoxDeploymentScopes" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxDeploymentScopes_SelectedIndexChanged" /></ItemTemplate>
                            </telerik:RadToolBarButton>
                            <telerik:RadToolBarButton Text="Import computers" Value="ImportComputers" />
                        </Items>
                    </telerik:RadToolBar>
                    <telerik:RadButton ID="RadButtonImport" runat="server" Text="Import from file" OnClick="RadButtonImport_Click" />
                    <telerik:RadGrid ID="RadGridResource" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowPaging="true" PageSize="20"
                        OnNeedDataSource="RadGridResource_NeedDataSource" OnItemCreated="RadGridResource_ItemCreated" OnItemCommand="RadGridResources_ItemCommand"
                        OnColumnCreating="RadGridResource_ColumnCreating" OnPreRender="RadGridResource_PreRender">
                        <MasterTableView DataKeyNames="Id">
                            <Columns>
                                <telerik:GridTemplateColumn UniqueName="Add" HeaderText="" AllowFiltering="false">
                                    <ItemTemplate>
                                        <a href="#" data-name='<%# Eval("Name") %>' onclick='<%# "return AddResource(" + Eval("Id") + ", this.getAttribute(\"data-name\"), \"" + Eval("Type") + "\");" %>'>Add</a>
                                    </ItemTemplate>
                                </telerik:GridTemplateColumn>
                                <telerik:GridBoundColumn UniqueName="ResourceType" DataField="Type" HeaderText="Type" AllowFiltering="false" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <asp:Label ID="labelResourceCount" runat="server" />
                    <h4>Selected resources</h4>
                    <telerik:RadGrid ID="RadGridSelectedResources" runat="server" AutoGenerateColumns="false" Visible="false" />
                    <ul id="selectedResourceList"></ul>
                    <asp:Label ID="labelSelectedResourceCount" runat="server" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepDeployment" runat="server" Title="Deployment">
                <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelDeployment" runat="server" />
                <telerik:RadAjaxPanel ID="RadAjaxPanelDeployment" runat="server">
                    <p><asp:Label ID="LabelDeployments" runat="server" Text="Deployment template" />
                        <telerik:RadComboBox ID="RadComboBoxDeploymentTemplates" runat="server" EmptyMessage="Select a deployment template" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxDeploymentTemplates_SelectedIndexChanged" />
                        <asp:CheckBox ID="RadCheckBoxRefreshPolicy" runat="server" Text="Refresh machine policy" /></p>
                    <telerik:RadTabStrip ID="RadTabStripDeployments" runat="server" MultiPageID="RadMultiPageDeployment" SelectedIndex="0">
                        <Tabs>
                            <telerik:RadTab Text="Settings" Value="settings" PageViewID="RadPageViewDeploymentSettings" />
                            <telerik:RadTab Text="Scheduling" Value="scheduling" PageViewID="RadPageViewDeploymentScheduling" />
                            <telerik:RadTab Text="User Experience" Value="ux" PageViewID="RadPageViewUserExperience" />
                            <telerik:RadTab Text="Distribution Points" Value="dp" PageViewID="RadPageViewDeploymentDP" />
                            <telerik:RadTab Text="Alerts" Value="alerts" PageViewID="RadPageViewAlerts" />
                        </Tabs>
                    </telerik:RadTabStrip>
                    <telerik:RadMultiPage ID="RadMultiPageDeployment" runat="server" SelectedIndex="0">
                        <telerik:RadPageView ID="RadPageViewDeploymentSettings" runat="server">
                            <table>
                                <tr><td><asp:Label ID="LabelDeploymentAction" runat="server" Text="Action" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxAction" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxAction_SelectedIndexChanged">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Install" Value="1" />
                                            <telerik:RadComboBoxItem Text="Uninstall" Value="2" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr><td><asp:Label ID="LabelDeploymentPurpose" runat="server" Text="Purpose" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxPurpose" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxPurpose_SelectedIndexChanged">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Required" Value="0" Selected="true" />
                                            <telerik:RadComboBoxItem Text="Available" Value="2" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                                <tr id="trAdminApproval" runat="server"><td></td><td><asp:CheckBox ID="CheckBoxAdminApproval" runat="server" Text="Require administrator approval if users request this application" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxPredeploy" runat="server" Text="Pre-deploy software to the user's primary device" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxWOL" runat="server" Text="Send wake-up packets" /></td></tr>
                                <tr><td></td><td><asp:CheckBox ID="CheckBoxAllowMeteredDownload" runat="server" Text="Allow clients on a metered Internet connection to download content" /></td></tr>
                                <tr id="trTSAvailability" runat="server"><td><asp:Label ID="LabelAvailability" runat="server" Text="Make available to" /></td>
                                    <td><telerik:RadComboBox ID="RadComboBoxAvailable" runat="server">
                                        <Items>
                                            <telerik:RadComboBoxItem Text="Only Configuration Manager clients" Value="0" />
                                            <telerik:RadComboBoxItem Text="Configuration Manager clients, media and PXE" Value="1" />
                                        </Items>
                                    </telerik:RadComboBox></td></tr>
                            </table>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDeploymentScheduling" runat="server">
                            <asp:Panel ID="PanelDeploymentSchedulingPackages" runat="server">
                                <table>
                                    <tr><td>Available</td><td><telerik:RadDateTimePicker ID="RadDateTimePickerDeploymentAvailable" runat="server" />
                                        <asp:CheckBox ID="CheckBoxDeploymentAvailableUTC" runat="server" Text="UTC" /></td></tr>
                                    <tr id="trDeploymentExpiration" runat="server"><td>Expires</td><td><telerik:RadDateTimePicker ID="RadDateTimePickerDeploymentExpire" runat="server" />
                                        <asp:CheckBox ID="CheckBoxDeploymentExpireUTC" runat="server" Text="UTC" /></td></tr>
                                    <tr><td>Assignment schedule</td><td>
                                        <telerik:RadToolBar ID="RadToolBarAssignmentSchedule" runat="server" OnButtonClick="RadToolBarAssignmentSchedule_ButtonClick">
                                            <Items>
                                                <telerik:RadToolBarButton Text="As soon as possible" />
                                                <telerik:RadToolBarButton Text="After log on" />
                                                <telerik:RadToolBarButton Text="After log off" />
                                                <telerik:RadToolBarButton Text="On system startup" />
                                                <telerik:RadToolBarDropDown ID="RadToolBarDropDownPicker" Text="One-time schedule">
                                                    <Buttons>
                                                        <telerik:RadToolBarButton>
                                                            <ItemTemplate><telerik:RadDateTimePicker ID="RadDateTimePickerSearchFrom" runat="server" />
                                                                <asp:Button ID="AddBtn" runat="server" Text="Add" OnClick="AddBtn_OnClick" /></ItemTemplate>
                                                        </telerik:RadToolBarButton>
                                                    </Buttons>
                                                </telerik:RadToolBarDropDown>
                                                <telerik:RadToolBarButton Text="Recurrence" />
                                            </Items>
                                        </telerik:RadToolBar>
                                        <telerik:RadListBox ID="RadListBoxAssigmentSchedules" runat="server" /></td></tr>
                                    <tr><td><asp:Label ID="LabelRerunbehavior" runat="server" Text="Rerun behavior" /></td>
                                        <td><telerik:RadComboBox ID="RadComboBoxRerun" runat="server">
                                            <Items>
                                                <telerik:RadComboBoxItem Text="Never rerun deployed program" Value="1" />
                                                <telerik:RadComboBoxItem Text="Always rerun program" Value="2" />
                                                <telerik:RadComboBoxItem Text="Rerun if succeeded on previous attempt" Value="3" />
                                                <telerik:RadComboBoxItem Text="Rerun if failed previous attempt" Value="4" />
                                            </Items>
                                        </telerik:RadComboBox></td></tr>
                                </table>
                            </asp:Panel>
                            <asp:Panel ID="PanelDeploymentSchedulingApplications" runat="server" Visible="false">
                                <table>
                                    <tr><td><asp:Label ID="LabelDeploymentSchedule" runat="server" Text="Available" /></td>
                                        <td><telerik:RadDateTimePicker ID="RadDateTimePickerApplicationAvailable" runat="server" />
                                        <asp:CheckBox ID="CheckBoxApplicationAvailableUTC" runat="server" Text="UTC" /></td></tr>
                                    <tr id="trAppDepExpire1" runat="server"><td colspan="2"><asp:Label ID="LabelDeploymentScheduleType" runat="server" Text="Installation deadline" /></td></tr>
                                    <tr id="trAppDepExpire2" runat="server"><td colspan="2">
                                        <asp:RadioButtonList ID="RadioButtonListScheduleType" runat="server">
                                            <asp:ListItem Text="As soon as possible after the available time" Value="1" Selected="True" />
                                            <asp:ListItem Text="Schedule at" Value="2" />
                                        </asp:RadioButtonList></td></tr>
                                    <tr id="trAppDepExpire3" runat="server"><td>Deadline</td><td><telerik:RadDateTimePicker ID="RadDateTimePickerApplicationDeadline" runat="server" />
                                        <asp:CheckBox ID="CheckBoxApplicationDeadlineUTC" runat="server" Text="UTC" /></td></tr>
                                </table>
                            </asp:Panel>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewUserExperience" runat="server">
                            <asp:Panel ID="PanelUserExperiencePackages" runat="server">
                                <asp:Label ID="LabelDeploymentNotificationDesc" runat="server" Text="User notifications" /><br />
                                <asp:CheckBox ID="CheckBoxAllowIndependentUserRun" runat="server" Text="Allow users to run the program independently of assignments" /><br />
                                <table><tr id="trTSProgress" runat="server"><td><asp:CheckBox ID="CheckBoxShowTSProgress" runat="server" Text="Show task sequence progress" /></td></tr></table>
                                <asp:Label ID="LabelAllowOutsideServiceWindows_Package" runat="server" Text="When the deadline is reached, allow outside the maintenance window:" /><br />
                                <asp:CheckBox ID="CheckBoxAllowSoftwareInstall_Package" runat="server" Text="Software installation" />
                                <asp:CheckBox ID="CheckBoxAllowRestart_Package" runat="server" Text="System restart" />
                            </asp:Panel>
                            <asp:Panel ID="PanelUserExperienceApplications" runat="server" Visible="false">
                                <asp:Label ID="LAbelUserNotificationDesc" runat="server" Text="User notifications" />
                                <telerik:RadComboBox ID="RadComboBoxUserNotifications" runat="server">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="Display in Software Center and show all notifications" Value="1" />
                                        <telerik:RadComboBoxItem Text="Display in Software Center, and only show notifications for computer restarts" Value="0" />
                                        <telerik:RadComboBoxItem Text="Hide in Software Center and all notifications" Value="2" />
                                    </Items>
                                </telerik:RadComboBox><br />
                                <asp:Label ID="LabelAllowOutsideServiceWindows_Application" runat="server" Text="When the deadline is reached, allow outside the maintenance window:" /><br />
                                <asp:CheckBox ID="CheckBoxAllowSoftwareInstall_Application" runat="server" Text="Software installation" />
                                <asp:CheckBox ID="CheckBoxAllowRestart_Application" runat="server" Text="System restart" />
                            </asp:Panel>
                        </telerik:RadPageView>
                        <telerik:RadPageView ID="RadPageViewDeploymentDP" runat="server">
                            <asp:Panel ID="PanelDeploymentPackages" runat="server">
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
                            </asp:Panel>
                            <asp:Panel ID="PanelDeploymentTaskSequences" runat="server" Visible="false">
                                <asp:Label ID="LabeldeploymentOptions" runat="server" Text="Deployment options" />
                                <telerik:RadComboBox ID="RadComboBoxTSDeploymentOptions" runat="server">
                                    <Items>
                                        <telerik:RadComboBoxItem Text="Download content locally when needed by the running task sequence" Value="1" />
                                        <telerik:RadComboBoxItem Text="Download all content locally before starting task sequence" Value="2" />
                                    </Items>
                                </telerik:RadComboBox><br />
                                <asp:CheckBox ID="CheckBoxUseRemoteDP" runat="server" Text="When no local distribution point is available, use a remote distribution point" /><br />
                                <asp:CheckBox ID="CheckBoxAllowBoundary" runat="server" Text="Allow clients to use distribution points from the default site boundary group" /><br />
                                <asp:CheckBox ID="CheckBoxAllowBranchCache" runat="server" Text="Allow clients to share content with other clients on the same subnet" />
                            </asp:Panel>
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
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
