<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Users.aspx.cs" Inherits="GarneRel.UI.Pages.Lists.Users" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            // The grid's column of a header text, and the text of that column in a row.
            function usersCell(row, header) {
                var heads = document.querySelectorAll('#<%= RadGridUsers.ClientID %> th');
                for (var i = 0; i < heads.length; i++)
                    if (heads[i].textContent.trim() == header) return row.cells[i] ? row.cells[i].textContent.trim() : '';
                return '';
            }
            // A row click selects the user and shows the open tab for it; a right click opens the user menu.
            function usersRow(e, menu) {
                var row = e.target.closest('tr');
                if (!row || row.querySelector('th')) return;
                var id = usersCell(row, 'Resource ID');
                if (!id) return;
                if (e.target.type == 'checkbox') { usersChecked(); return; }
                document.getElementById('<%= HiddenFieldSelectedResourceID.ClientID %>').value = id;
                if (menu) {
                    e.preventDefault();
                    var m = document.getElementById('<%= RadMenu1.ClientID %>');
                    m.style.cssText = 'display:block;position:absolute;background:#fff;border:1px solid #888;left:' + e.pageX + 'px;top:' + e.pageY + 'px';
                    return;
                }
                var tab = document.querySelector('#<%= RadTabStripProperties.ClientID %> span[style*="bold"] a');
                if (tab) tab.click();
            }
            function usersChecked() {
                var ids = [];
                var boxes = document.querySelectorAll('#<%= RadGridUsers.ClientID %> td input[type=checkbox]:checked');
                for (var i = 0; i < boxes.length; i++) ids.push(usersCell(boxes[i].closest('tr'), 'Resource ID'));
                document.getElementById('<%= HiddenFieldSelectedResourceIDs.ClientID %>').value = ids.join(',');
            }
            // Menu items post their value as the page expects ("$$RadMenu1_<value>"); locked items do nothing.
            function usersMenu(link, value) {
                if (!link.hasAttribute('disabled')) __doPostBack('$$RadMenu1_' + value, 'true');
                return false;
            }
            // Dialogs opened from the list report back here when they close.
            function OnClientClose(sender, args) {
                if (args && args.get_argument()) __doPostBack('$$OnClientCloseEvent', args.get_argument());
            }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenServerValue" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldCommunityEdition" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsDeploymentSoftware" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedResourceID" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedResourceIDs" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManagerUsersView" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerUsersView" runat="server" OnLoadSettings="RadPersistenceManagerUsersView_OnLoadSettings">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridUsers" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <telerik:RadSplitter ID="RadSplitterUsersList" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneUsersListUpper" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelUsers" runat="server" />
            <telerik:RadToolBar ID="RadToolBarUsers" runat="server" OnButtonClick="RadToolBarUsers_ButtonClick">
                <Items>
                    <telerik:RadToolBarButton Value="RadComboBoxViewsButton">
                        <ItemTemplate>
                            View: <telerik:RadComboBox ID="RadComboBoxViews" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxViews_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadDropDownTreeContainersButton" Visible="false">
                        <ItemTemplate>
                            <telerik:RadDropDownTree ID="RadDropDownTreeContainers" runat="server" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadComboBoxLoginsButton">
                        <ItemTemplate>
                            Primary users of computer: <telerik:RadComboBox ID="RadComboBoxComputers" runat="server" EnableLoadOnDemand="true" ItemsPerRequest="10" AutoPostBack="true"
                                OnItemsRequested="RadComboBoxComputers_ItemsRequested" OnSelectedIndexChanged="RadComboBoxComputers_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Text="Clear search" Value="ClearSearch" />
                    <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
                    <telerik:RadToolBarButton Text="Export to CSV" Value="CSV" />
                    <telerik:RadToolBarButton Text="Export to PDF" Value="PDF" />
                </Items>
            </telerik:RadToolBar>
            <div style="display:none">
                <telerik:RadFilter ID="RadFilterView" runat="server" FilterContainerID="RadGridUsers" ShowApplyButton="false" />
            </div>
            <asp:Panel ID="DeploymentDescriptionPanel" runat="server">
                <asp:Label ID="DeploymentSoftwareLabel" runat="server" />
                <asp:Label ID="DeploymentDateLabel" runat="server" />
                <asp:Label ID="DeploymentAllUsersLabel" runat="server" />
                <asp:Label ID="DeploymentStatusDescriptionLabel" runat="server" Text="Status:" />
                <asp:Label ID="DeploymentStatusLabel" runat="server" />
                <telerik:RadButton ID="RemoveFilterButton" runat="server" Text="Remove filter" OnCommand="RemoveFilterButton_OnCommand" />
            </asp:Panel>
            <div onclick="usersRow(event, false)" oncontextmenu="usersRow(event, true)">
            <telerik:RadGrid ID="RadGridUsers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true" AllowFilteringByColumn="true"
                OnNeedDataSource="RadGridUsers_NeedDataSource" OnItemDataBound="RadGridUsers_ItemDataBound" OnItemCreated="RadGridUsers_ItemCreated"
                OnItemCommand="RadGridUsers_ItemCommand" OnColumnCreated="RadGridUsers_ColumnCreated" OnPreRender="RadGridUsers_PreRender">
                <MasterTableView DataKeyNames="ResourceID,Name" ClientDataKeyNames="ResourceID">
                    <Columns>
                        <telerik:GridClientSelectColumn UniqueName="ClientCheckColumn" />
                        <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" SortExpression="Name" />
                        <telerik:GridBoundColumn DataField="FullName" UniqueName="FullName" HeaderText="Full Name" SortExpression="FullName" />
                        <telerik:GridBoundColumn DataField="UniqueName" UniqueName="UniqueName" HeaderText="Unique Name" SortExpression="UniqueName" />
                        <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" SortExpression="Domain" />
                        <telerik:GridBoundColumn DataField="Mail" UniqueName="Mail" HeaderText="E-mail" SortExpression="Mail" />
                        <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" SortExpression="ResourceID" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
            </div>
            <telerik:RadContextMenu ID="RadMenu1" runat="server">
                <Items>
                    <telerik:RadMenuItem Text="Deploy Software" Value="deploy" onclick="return usersMenu(this, 'deploy')">
                        <Items>
                            <telerik:RadMenuItem Text="Standard Deployment" Value="deployswfull" onclick="return usersMenu(this, 'deployswfull')" />
                            <telerik:RadMenuItem Text="Quick Deployment" Value="deployswquick" onclick="return usersMenu(this, 'deployswquick')" />
                        </Items>
                    </telerik:RadMenuItem>
                    <telerik:RadMenuItem Text="Edit User Device Affinity" Value="uda" onclick="return usersMenu(this, 'uda')" />
                    <telerik:RadMenuItem Text="Account" Value="lock" PostBack="false">
                        <Items>
                            <telerik:RadMenuItem Text="Unlock Account" Value="unlock" onclick="return usersMenu(this, 'unlock')" />
                            <telerik:RadMenuItem Text="Set Password" Value="password" onclick="return usersMenu(this, 'password')" />
                        </Items>
                    </telerik:RadMenuItem>
                    <telerik:RadMenuItem IsSeparator="true" />
                    <telerik:RadMenuItem Text="Delete" Value="delete" onclick="return usersMenu(this, 'delete')" />
                </Items>
            </telerik:RadContextMenu>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplibarUsersList" runat="server" />
        <telerik:RadPane ID="RadPaneUsersViewLower" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelLower" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelLower" runat="server">
                <telerik:RadTabStrip ID="RadTabStripProperties" runat="server" MultiPageID="RadMultiPageUsers" SelectedIndex="0" OnTabClick="RadTabStripProperties_TabClick">
                    <Tabs>
                        <telerik:RadTab Text="Overview" Value="overview" />
                        <telerik:RadTab Text="Active Directory" Value="ad" />
                        <telerik:RadTab Text="Primary Devices" Value="linked" />
                        <telerik:RadTab Text="Available Software" Value="software" />
                        <telerik:RadTab Text="Deployments" Value="deployments" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPageUsers" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageViewOverview" runat="server">
                        <table>
                            <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><asp:Label ID="LabelName" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelFullNameDesc" runat="server" Text="Full Name" /></td><td><asp:Label ID="LabelFullName" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelEmailDesc" runat="server" Text="E-mail" /></td><td><asp:Label ID="LabelEmail" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelDomainDesc" runat="server" Text="Domain" /></td><td><asp:Label ID="LabelDomain" runat="server" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAD" runat="server">
                        <telerik:RadGrid ID="RadGridUserProperties" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="Key" UniqueName="Key" HeaderText="Property" />
                                    <telerik:GridBoundColumn DataField="Value" UniqueName="Value" HeaderText="Value" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewLinked" runat="server">
                        <telerik:RadGrid ID="RadGridLinked" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="DeviceName" UniqueName="DeviceName" HeaderText="Device" />
                                    <telerik:GridBoundColumn DataField="RelationType" UniqueName="RelationType" HeaderText="Relation" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAssignedSoftware" runat="server">
                        <telerik:RadGrid ID="RadGridAssigned" runat="server" AutoGenerateColumns="false" OnItemDataBound="RadGridAssigned_OnItemDataBound">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="SoftwareName" UniqueName="SoftwareName" HeaderText="Software" />
                                    <telerik:GridBoundColumn DataField="ProgramName" UniqueName="ProgramName" HeaderText="Program" />
                                    <telerik:GridBoundColumn DataField="FeatureType" UniqueName="FeatureType" HeaderText="Type" />
                                    <telerik:GridBoundColumn DataField="CollectionName" UniqueName="CollectionName" HeaderText="Collection" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewDeployments" runat="server">
                        <telerik:RadGrid ID="RadGridDeployments" runat="server" AutoGenerateColumns="false" OnItemDataBound="RadGridDeployments_OnItemDataBound">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="SoftwareName" UniqueName="SoftwareName" HeaderText="Software" />
                                    <telerik:GridBoundColumn DataField="FeatureType" UniqueName="FeatureType" HeaderText="Type" />
                                    <telerik:GridBoundColumn DataField="CollectionName" UniqueName="CollectionName" HeaderText="Collection" />
                                    <telerik:GridBoundColumn DataField="Intent" UniqueName="Intent" HeaderText="Purpose" />
                                    <telerik:GridBoundColumn DataField="StatusType" UniqueName="StatusType" Display="false" />
                                    <telerik:GridTemplateColumn UniqueName="Status" HeaderText="Status">
                                        <ItemTemplate><asp:Label ID="StatusLabel" runat="server" /></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                    <telerik:GridBoundColumn DataField="StatusDescription" UniqueName="StatusDescription" HeaderText="Description" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                </telerik:RadMultiPage>
            </telerik:RadAjaxPanel>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
