<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Computers.aspx.cs" Inherits="GarneRel.UI.Pages.Lists.Computers" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) {
                __doPostBack('<%= RadGridComputers.UniqueID %>', '');
            }
            function computerCell(row, header) {
                var table = row.closest('table');
                var heads = table.rows[0].cells;
                for (var i = 0; i < heads.length; i++)
                    if (heads[i].textContent.trim() === header) return row.cells[i].textContent.trim();
                return '';
            }
            function computerRow(target) {
                var row = target.closest ? target.closest('#<%= RadGridComputers.ClientID %> tr') : null;
                return row && row.querySelector('td') && computerCell(row, 'ID') !== '' ? row : null;
            }
            function computerRowClick(row) {
                document.getElementById('<%= HiddenFieldSelectedResourceID.ClientID %>').value = computerCell(row, 'Resource ID');
                document.getElementById('<%= HiddenFieldSelectedCMPID.ClientID %>').value = computerCell(row, 'ID');
                document.getElementById('<%= HiddenFieldSelectedRowIndex.ClientID %>').value = row.sectionRowIndex;
            }
            function computerSelection() {
                var ids = [];
                var boxes = document.querySelectorAll('#<%= RadGridComputers.ClientID %> td input[type=checkbox]');
                for (var i = 0; i < boxes.length; i++) {
                    var row = computerRow(boxes[i]);
                    if (row && boxes[i].checked) ids.push(computerCell(row, 'Resource ID'));
                }
                // With no row ticked, the menu acts on the row it was opened on, as the grid selects that row.
                if (ids.length === 0) ids.push(document.getElementById('<%= HiddenFieldSelectedResourceID.ClientID %>').value);
                document.getElementById('<%= HiddenFieldSelectedResourceIDs.ClientID %>').value = ids.join(',');
            }
            function computerMenu(value) {
                computerSelection();
                if (value.indexOf('isTab=') >= 0) {
                    window.open(value.substring(0, value.indexOf('isTab=')));
                    return;
                }
                __doPostBack('$$RadMenu1_' + value, 'true');
            }
            document.addEventListener('click', function (e) {
                var row = computerRow(e.target);
                if (row) computerRowClick(row);
                if (e.target.type === 'checkbox') computerSelection();
                var menu = document.getElementById('<%= RadMenu1.ClientID %>');
                if (menu && !(e.target.closest && e.target.closest('#<%= RadMenu1.ClientID %>'))) menu.style.display = 'none';
            });
            document.addEventListener('contextmenu', function (e) {
                var row = computerRow(e.target);
                if (!row) return;
                e.preventDefault();
                computerRowClick(row);
                var menu = document.getElementById('<%= RadMenu1.ClientID %>');
                menu.style.cssText = 'display:block;position:absolute;background:#fff;border:1px solid #888;z-index:1000;left:' + e.pageX + 'px;top:' + e.pageY + 'px';
            });
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenServerValue" runat="server" />
    <asp:HiddenField ID="HiddenUserNameValue" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldCommunityEdition" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsDeploymentSoftware" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManagerComputerView" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerComputerView" runat="server" OnLoadSettings="RadPersistenceManagerComputerView_OnLoadSettings">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridComputers" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <telerik:RadSplitter ID="RadSplitterComputerList" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneComputerListUpper" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelComputers" runat="server" />
            <telerik:RadToolBar ID="RadToolBarComputers" runat="server" OnButtonClick="RadToolBarComputers_ButtonClick">
                <Items>
                    <telerik:RadToolBarButton Value="RadComboBoxViewsButton">
                        <ItemTemplate>
                            View: <telerik:RadComboBox ID="RadComboBoxViews" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxViews_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadDropDownTreeContainersButton">
                        <ItemTemplate>
                            Group: <telerik:RadDropDownTree ID="RadDropDownTreeContainers" runat="server" DefaultMessage="All groups" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadComboBoxLoginsButton">
                        <ItemTemplate>
                            Primary user: <telerik:RadComboBox ID="RadComboBoxLogins" runat="server" EnableLoadOnDemand="true" AutoPostBack="true" ItemsPerRequest="10" EmptyMessage="Search user" OnItemsRequested="RadComboBoxLogins_ItemsRequested" OnSelectedIndexChanged="RadComboBoxLogins_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="ClearSearch" Text="Clear search" />
                    <telerik:RadToolBarButton Value="Refresh" Text="Refresh" />
                    <telerik:RadToolBarButton Value="CSV" Text="Export CSV" />
                    <telerik:RadToolBarButton Value="PDF" Text="Export PDF" />
                </Items>
            </telerik:RadToolBar>
            <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
            <asp:HiddenField ID="HiddenFieldSelectedResourceID" runat="server" />
            <asp:HiddenField ID="HiddenFieldSelectedCMPID" runat="server" />
            <asp:HiddenField ID="HiddenFieldSelectedResourceIDs" runat="server" />
            <telerik:RadFilter ID="RadFilterView" runat="server" FilterContainerID="RadGridComputers" ShowApplyButton="false" Visible="false" />
            <asp:Panel ID="DeploymentDescriptionPanel" runat="server">
                <asp:Label ID="DeploymentSoftwareLabel" runat="server" />
                <asp:Label ID="DeploymentDateLabel" runat="server" />
                <asp:Label ID="DeploymentAllDevicesLabel" runat="server" />
                <asp:Label ID="DeploymentStatusDescriptionLabel" runat="server" Text="Status:" />
                <asp:Label ID="DeploymentStatusLabel" runat="server" />
                <telerik:RadButton ID="RemoveFilterButton" runat="server" Text="Remove filter" OnCommand="RemoveFilterButton_OnCommand" />
            </asp:Panel>
            <telerik:RadGrid ID="RadGridComputers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" AllowSorting="true" AllowFilteringByColumn="true" AllowMultiRowSelection="true"
                OnNeedDataSource="RadGridComputers_NeedDataSource" OnItemDataBound="RadGridComputers_ItemDataBound" OnItemCommand="RadGridComputers_ItemCommand"
                OnItemCreated="RadGridComputers_ItemCreated" OnPreRender="RadGridComputers_PreRender">
                <MasterTableView DataKeyNames="Name,ResourceID,Id">
                    <Columns>
                        <telerik:GridClientSelectColumn UniqueName="ClientCheckColumn" />
                        <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                        <telerik:GridBoundColumn DataField="State" UniqueName="State" HeaderText="State" />
                        <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                        <telerik:GridBoundColumn DataField="MdtID" UniqueName="MdtID" HeaderText="MDT ID" />
                        <telerik:GridBoundColumn DataField="OperatingSystem" UniqueName="OperatingSystem" HeaderText="Operating System" />
                        <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                        <telerik:GridBoundColumn DataField="PrimaryUser" UniqueName="PrimaryUser" HeaderText="Primary User" />
                        <telerik:GridBoundColumn DataField="MACAddress" UniqueName="macAddress" HeaderText="MAC Address" />
                        <telerik:GridBoundColumn DataField="SMBIOSGUID" UniqueName="smbios" HeaderText="BIOS GUID" />
                        <telerik:GridBoundColumn DataField="SiteCode" UniqueName="SiteCode" HeaderText="Site" />
                        <telerik:GridCheckBoxColumn DataField="Active" UniqueName="Active" HeaderText="Active" Display="false" />
                        <telerik:GridCheckBoxColumn DataField="Obsolete" UniqueName="Obsolete" HeaderText="Obsolete" Display="false" />
                        <telerik:GridBoundColumn DataField="CMDecommissioned" UniqueName="CMDecommissioned" HeaderText="Decommissioned" Display="false" />
                        <telerik:GridBoundColumn DataField="MDTSMBIOSGUID" UniqueName="MDTsmbios" HeaderText="MDT BIOS GUID" Display="false" />
                        <telerik:GridBoundColumn DataField="MDTMacaddress" UniqueName="MDTMacAddress" HeaderText="MDT MAC Address" Display="false" />
                        <telerik:GridCheckBoxColumn DataField="CMPresent" UniqueName="CMPresent" HeaderText="In ConfigMgr" Display="false" />
                        <telerik:GridBoundColumn DataField="Id" UniqueName="Id" HeaderText="ID" Display="false" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
            <telerik:RadContextMenu ID="RadMenu1" runat="server">
                <Items>
                    <telerik:RadMenuItem Text="Deploy Software" Value="deploysw" PostBack="false" NavigateUrl="javascript:computerMenu('deploysw')">
                        <Items>
                            <telerik:RadMenuItem Text="Standard Deployment" Value="deployswfull" PostBack="false" NavigateUrl="javascript:computerMenu('deployswfull')" />
                            <telerik:RadMenuItem Text="Quick Deployment" Value="deployswquick" PostBack="false" NavigateUrl="javascript:computerMenu('deployswquick')" />
                        </Items>
                    </telerik:RadMenuItem>
                    <telerik:RadMenuItem Text="Reinstall" Value="reinstall" PostBack="false" NavigateUrl="javascript:computerMenu('reinstall')" />
                    <telerik:RadMenuItem Text="Edit" Value="edit" PostBack="false" NavigateUrl="javascript:computerMenu('edit')" />
                    <telerik:RadMenuItem Text="User Device Affinity" Value="uda" PostBack="false" NavigateUrl="javascript:computerMenu('uda')" />
                    <telerik:RadMenuItem Text="Package Variables" Value="metadata" PostBack="false" NavigateUrl="javascript:computerMenu('metadata')" />
                    <telerik:RadMenuItem IsSeparator="true" />
                    <telerik:RadMenuItem Text="Clear Collection Membership" Value="clean" PostBack="false" NavigateUrl="javascript:computerMenu('clean')" />
                    <telerik:RadMenuItem Text="Clone" Value="clone" PostBack="false" NavigateUrl="javascript:computerMenu('clone')" />
                    <telerik:RadMenuItem Text="Clear PXE" Value="clearpxe" PostBack="false" NavigateUrl="javascript:computerMenu('clearpxe')" />
                    <telerik:RadMenuItem IsSeparator="true" />
                    <telerik:RadMenuItem Text="Delete" Value="delete" PostBack="false" NavigateUrl="javascript:computerMenu('delete')" />
                    <telerik:RadMenuItem Text="Delete DNS Records" Value="deletedns" PostBack="false" NavigateUrl="javascript:computerMenu('deletedns')" />
                    <telerik:RadMenuItem Text="Remote Tools" Value="remotetools" PostBack="false" />
                </Items>
            </telerik:RadContextMenu>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplibarComputerList" runat="server" />
        <telerik:RadPane ID="RadPaneComputerViewLower" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelLower" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelLower" runat="server" LoadingPanelID="RadAjaLoadingPanelLower">
                <telerik:RadTabStrip ID="RadTabStripProperties" runat="server" MultiPageID="RadMultiPageComputers" SelectedIndex="0" OnTabClick="RadTabStripProperties_TabClick">
                    <Tabs>
                        <telerik:RadTab Text="Overview" Value="overview" />
                        <telerik:RadTab Text="MDT" Value="mdt" />
                        <telerik:RadTab Text="Configuration Manager" Value="cm" />
                        <telerik:RadTab Text="Primary Users" Value="primusers" />
                        <telerik:RadTab Text="OSD Readiness" Value="osdready" />
                        <telerik:RadTab Text="MDT Roles" Value="mdtroles" />
                        <telerik:RadTab Text="Deployments" Value="deployments" />
                        <telerik:RadTab Text="Available Software" Value="software" />
                        <telerik:RadTab Text="Add Remove Programs" Value="addremove" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPageComputers" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageView1" runat="server">
                        <table>
                            <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><asp:Label ID="LabelName" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelOSDesc" runat="server" Text="Operating System" /></td><td><asp:Label ID="LabelOS" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelDomainDesc" runat="server" Text="Domain" /></td><td><asp:Label ID="LabelDomain" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelRegisteredDesc" runat="server" Text="Registered" /></td><td><asp:Label ID="LabelRegistered" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelResourceIDDesc" runat="server" Text="Resource ID" /></td><td><asp:Label ID="LabelResourceID" runat="server" /></td></tr>
                            <tr id="trMDT" runat="server"><td><asp:Label ID="LabelMdtIDDesc" runat="server" Text="MDT ID" /></td><td><asp:Label ID="LabelMdtID" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelClientHealthyDesc" runat="server" Text="Client health" /></td><td><asp:Label ID="LabelClientHealthy" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelLastPolicyUpdateDesc" runat="server" Text="Last policy update" /></td><td><asp:Label ID="LabelLastPolicyUpdate" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelLastDiscoveryUpdateDesc" runat="server" Text="Last discovery" /></td><td><asp:Label ID="LabelLastDiscoveryUpdate" runat="server" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageView2" runat="server">
                        <telerik:RadGrid ID="RadGridMDT" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridMDT_NeedDataSource" OnUpdateCommand="RadGridMDT_UpdateCommand" OnItemDataBound="RadGridMDT_ItemDataBound">
                            <MasterTableView DataKeyNames="Key" EditMode="InPlace">
                                <Columns>
                                    <telerik:GridBoundColumn DataField="Key" UniqueName="Key" HeaderText="Property" ReadOnly="true" />
                                    <telerik:GridBoundColumn DataField="Value" UniqueName="Value" HeaderText="Value" />
                                    <telerik:GridEditCommandColumn UniqueName="editButton" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageView3" runat="server">
                        <telerik:RadGrid ID="RadGridCM" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="Key" UniqueName="Key" HeaderText="Property" />
                                    <telerik:GridBoundColumn DataField="Value" UniqueName="Value" HeaderText="Value" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewPrimaryUsers" runat="server">
                        <telerik:RadGrid ID="RadGridPrimUsers" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="UserName" UniqueName="UserName" HeaderText="User" />
                                    <telerik:GridBoundColumn DataField="UserDisplayName" UniqueName="UserDisplayName" HeaderText="Display Name" />
                                    <telerik:GridBoundColumn DataField="DeviceName" UniqueName="DeviceName" HeaderText="Device" />
                                    <telerik:GridBoundColumn DataField="RelationType" UniqueName="RelationType" HeaderText="Affinity Type" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewOSDReady" runat="server">
                        <telerik:RadGrid ID="RadGridOSDReady" runat="server" AutoGenerateColumns="false" OnItemDataBound="RadGridOSDReady_ItemDataBound">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="Key" UniqueName="Key" HeaderText="Check" />
                                    <telerik:GridBoundColumn DataField="Value" UniqueName="Value" HeaderText="Result" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageView4" runat="server">
                        <telerik:RadGrid ID="RadGridMDTRoles" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridTemplateColumn UniqueName="Role" HeaderText="Role">
                                        <ItemTemplate><%# Container.DataItem %></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageView6" runat="server">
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
                    <telerik:RadPageView ID="RadPageView5" runat="server">
                        <telerik:RadGrid ID="RadGridAssigned" runat="server" AutoGenerateColumns="true" OnItemDataBound="RadGridAssigned_OnItemDataBound">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="PackageName" UniqueName="PackageName" HeaderText="Software" />
                                    <telerik:GridBoundColumn DataField="FeatureType" UniqueName="FeatureType" HeaderText="Type" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAddRemove" runat="server">
                        <telerik:RadGrid ID="RadGridAddRemove" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="DisplayName0" UniqueName="DisplayName0" HeaderText="Name" />
                                    <telerik:GridBoundColumn DataField="Version0" UniqueName="Version0" HeaderText="Version" />
                                    <telerik:GridBoundColumn DataField="TimeStamp" UniqueName="TimeStamp" HeaderText="Installed" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                </telerik:RadMultiPage>
            </telerik:RadAjaxPanel>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
