<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Devices.aspx.cs" Inherits="GarneRel.UI.Pages.Lists.Devices" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) {
                __doPostBack('<%= RadGridDevices.UniqueID %>', '');
            }
            function closeRadwindowAdbrowser(sender, args) {
                __doPostBack('', '');
            }
            document.addEventListener('contextmenu', function (e) {
                var row = e.target.closest ? e.target.closest('#<%= RadGridDevices.ClientID %> tr') : null;
                if (!row || !row.querySelector('td')) return;
                e.preventDefault();
                var menu = document.getElementById('<%= RadMenu1.ClientID %>');
                menu.style.cssText = 'display:block;position:absolute;background:#fff;border:1px solid #888;z-index:1000;left:' + e.pageX + 'px;top:' + e.pageY + 'px';
            });
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenServerValue" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerDeviceView_Proxy" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerDeviceView" runat="server">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridDevices" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <telerik:RadSplitter ID="RadSplitterDeviceList" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneDeviceListUpper" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelDevices" runat="server" />
            <telerik:RadToolBar ID="RadToolBarDevices" runat="server" OnButtonClick="RadToolBarDevices_ButtonClick">
                <Items>
                    <telerik:RadToolBarButton Value="RadComboBoxViewsButton">
                        <ItemTemplate>
                            View: <telerik:RadComboBox ID="RadComboBoxViews" runat="server" AutoPostBack="true" OnItemDataBound="RadComboBoxViews_ItemDataBound" OnSelectedIndexChanged="RadComboBoxViews_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadDropDownTreeContainersButton">
                        <ItemTemplate>
                            Group: <telerik:RadDropDownTree ID="RadDropDownTreeContainers" runat="server" DefaultMessage="All groups" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="AddComputer" Text="Add Computer" />
                    <telerik:RadToolBarButton Value="Register" Text="Pre-register Computer" />
                    <telerik:RadToolBarButton Value="Import" Text="Import Computers" />
                    <telerik:RadToolBarButton Value="RadButtonPdfButton">
                        <ItemTemplate><telerik:RadButton ID="RadButtonPdf" runat="server" Text="Export PDF" OnClick="RadButtonPdf_Click" /></ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadButtonCSVButton">
                        <ItemTemplate><telerik:RadButton ID="RadButtonCSV" runat="server" Text="Export CSV" OnClick="RadButtonCSV_Click" /></ItemTemplate>
                    </telerik:RadToolBarButton>
                </Items>
            </telerik:RadToolBar>
            <telerik:RadFilter ID="RadFilterView" runat="server" FilterContainerID="RadGridDevices" ShowApplyButton="false" Visible="false" />
            <telerik:RadGrid ID="RadGridDevices" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" AllowSorting="true" AllowFilteringByColumn="true"
                OnNeedDataSource="RadGridDevices_NeedDataSource" OnItemDataBound="RadGridDevices_ItemDataBound" OnItemCommand="RadGridDevices_ItemCommand"
                OnColumnCreated="RadGridDevices_ColumnCreated" OnPreRender="RadGridDevices_PreRender">
                <ClientSettings>
                    <Selecting AllowRowSelect="true" />
                </ClientSettings>
                <MasterTableView DataKeyNames="ID">
                    <Columns>
                        <telerik:GridTemplateColumn UniqueName="ClientCheckColumn" AllowFiltering="false">
                            <HeaderTemplate><asp:CheckBox ID="CheckAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckAll_CheckedChanged" /></HeaderTemplate>
                            <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate>
                        </telerik:GridTemplateColumn>
                        <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                        <telerik:GridBoundColumn DataField="State" UniqueName="State" HeaderText="State" />
                        <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                        <telerik:GridBoundColumn DataField="MdtID" UniqueName="MdtID" HeaderText="MDT ID" />
                        <telerik:GridBoundColumn DataField="OperatingSystem" UniqueName="os" HeaderText="Operating System" />
                        <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                        <telerik:GridBoundColumn DataField="MACAddress" UniqueName="macAddress" HeaderText="MAC Address" />
                        <telerik:GridBoundColumn DataField="SMBIOSGUID" UniqueName="smbios" HeaderText="BIOS GUID" />
                        <telerik:GridBoundColumn DataField="CMCreationDate" UniqueName="CMCreationDate" HeaderText="Registered" />
                        <telerik:GridBoundColumn DataField="CMUniqueIdentifier" UniqueName="CMUniqueIdentifier" HeaderText="SMSID" Display="false" />
                        <telerik:GridCheckBoxColumn DataField="Active" UniqueName="Active" HeaderText="Active" Display="false" />
                        <telerik:GridCheckBoxColumn DataField="Obsolete" UniqueName="Obsolete" HeaderText="Obsolete" Display="false" />
                        <telerik:GridBoundColumn DataField="CMDecommissioned" UniqueName="CMDecommissioned" HeaderText="Decommissioned" Display="false" />
                        <telerik:GridBoundColumn DataField="MDTSMBIOSGUID" UniqueName="MDTsmbios" HeaderText="MDT BIOS GUID" Display="false" />
                        <telerik:GridBoundColumn DataField="MDTMacaddress" UniqueName="MDTMacAddress" HeaderText="MDT MAC Address" Display="false" />
                        <telerik:GridCheckBoxColumn DataField="CMPresent" UniqueName="CMPresent" HeaderText="In ConfigMgr" Display="false" />
                        <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="ID" Display="false" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
            <telerik:RadContextMenu ID="RadMenu1" runat="server" OnItemClick="RadMenu1_ItemClick">
                <Items>
                    <telerik:RadMenuItem Text="Deploy Software" Value="deploysw" />
                    <telerik:RadMenuItem Text="Reinstall" Value="reinstall" />
                    <telerik:RadMenuItem Text="Edit" Value="edit" />
                    <telerik:RadMenuItem Text="Clear PXE" Value="clearpxe" />
                    <telerik:RadMenuItem Text="Delete" Value="delete" />
                </Items>
            </telerik:RadContextMenu>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplibarDeviceList" runat="server" />
        <telerik:RadPane ID="RadPaneComputerViewLower" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelLower" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelLower" runat="server" LoadingPanelID="RadAjaLoadingPanelLower">
                <telerik:RadTabStrip ID="RadTabStripProperties" runat="server" MultiPageID="RadMultiPage1" SelectedIndex="0" OnTabClick="RadTabStripProperties_TabClick">
                    <Tabs>
                        <telerik:RadTab Text="Overview" Value="overview" />
                        <telerik:RadTab Text="MDT" Value="mdt" />
                        <telerik:RadTab Text="Configuration Manager" Value="cm" />
                        <telerik:RadTab Text="OSD Readiness" Value="osdready" />
                        <telerik:RadTab Text="MDT Roles" Value="mdtroles" />
                        <telerik:RadTab Text="Available Software" Value="software" />
                        <telerik:RadTab Text="Add Remove Programs" Value="addremove" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPage1" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageView1" runat="server">
                        <asp:Image ID="ImageComputer" runat="server" AlternateText="Computer" />
                        <table>
                            <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><asp:Label ID="LabelName" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelOSDesc" runat="server" Text="Operating System" /></td><td><asp:Label ID="LabelOS" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelMACDesc" runat="server" Text="MAC Address" /></td><td><asp:Label ID="LabelMAC" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelSMBIOSDesc" runat="server" Text="BIOS GUID" /></td><td><asp:Label ID="LabelSMBIOS" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelDomainDesc" runat="server" Text="Domain" /></td><td><asp:Label ID="LabelDomain" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelRegisteredDesc" runat="server" Text="Registered" /></td><td><asp:Label ID="LabelRegistered" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelMdtIDDesc" runat="server" Text="MDT ID" /></td><td><asp:Label ID="LabelMdtID" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelResourceIDDesc" runat="server" Text="Resource ID" /></td><td><asp:Label ID="LabelResourceID" runat="server" /></td></tr>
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
                    <telerik:RadPageView ID="RadPageView5" runat="server">
                        <telerik:RadGrid ID="RadGridAssigned" runat="server" AutoGenerateColumns="true">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn DataField="PackageName" UniqueName="PackageName" HeaderText="Software" />
                                    <telerik:GridBoundColumn DataField="FeatureType" UniqueName="FeatureType" HeaderText="Type" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageView6" runat="server">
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
