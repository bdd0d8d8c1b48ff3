<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Software.aspx.cs" Inherits="GarneRel.UI.Pages.Lists.Software" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            function SoftwareChecked() {
                var ids = [], boxes = document.querySelectorAll("[data-packageid]");
                for (var i = 0; i < boxes.length; i++) {
                    var box = boxes[i].tagName == "INPUT" ? boxes[i] : boxes[i].querySelector("input");
                    if (box && box.checked) ids.push(boxes[i].getAttribute("data-packageid"));
                }
                document.getElementById("<%= HiddenFieldSelectedPackageIDs.ClientID %>").value = ids.join(",");
                document.getElementById("<%= HiddenFieldPackageID.ClientID %>").value = ids.length > 0 ? ids[ids.length - 1] : "";
            }
            function RadMenu1_ItemClicked(value) {
                __doPostBack("$$RadMenu1_" + value, "true");
            }
            function ShowSoftwareMenu(e) {
                var menu = document.getElementById("<%= RadMenu1.ClientID %>");
                menu.style.cssText = "display:block;position:fixed;background:#fff;border:1px solid #888;padding:4px;left:" + e.clientX + "px;top:" + e.clientY + "px";
                document.addEventListener("click", function () { menu.style.display = "none"; }, { once: true });
                return false;
            }
            function OnClientClose() {
                window.location.href = "/Pages/Lists/Software.aspx";
            }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldClassIDs" runat="server" />
    <asp:HiddenField ID="HiddenFieldCurrentUser" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedPackageIDs" runat="server" />
    <asp:HiddenField ID="HiddenFieldCommunityEdition" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsDeploymentSoftware" runat="server" />
    <asp:HiddenField ID="HiddenFieldRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldPackageID" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsApplication" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManagerSoftwareView" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerSoftwareView" runat="server" OnLoadSettings="RadPersistenceManagerSoftwareView_OnLoadSettings">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridSoftware" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <telerik:RadSplitter ID="RadSplitterSoftwareList" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneSoftwareListUpper" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelSoftware" runat="server" />
            <telerik:RadToolBar ID="RadToolBarSoftware" runat="server" OnButtonClick="RadToolBarSoftware_ButtonClick">
                <Items>
                    <telerik:RadToolBarButton Value="RadComboBoxViewsButton">
                        <ItemTemplate>
                            View: <telerik:RadComboBox ID="RadComboBoxViews" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxViews_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="RadDropDownTreeContainersButton">
                        <ItemTemplate>
                            <telerik:RadDropDownTree ID="RadDropDownTreeContainers" runat="server" Visible="false" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Value="Refresh" Text="Refresh" />
                    <telerik:RadToolBarButton Value="CSV" Text="Export to CSV" />
                    <telerik:RadToolBarButton Value="PDF" Text="Export to PDF" />
                </Items>
            </telerik:RadToolBar>
            <asp:Panel ID="DeploymentDescriptionPanel" runat="server">
                Deployment: <asp:Label ID="DeploymentSoftwareLabel" runat="server" />
                <asp:Label ID="DeploymentDateLabel" runat="server" />
                <telerik:RadButton ID="RemoveFilterButton" runat="server" Text="Remove filter" OnCommand="RemoveFilterButton_OnCommand" />
            </asp:Panel>
            <telerik:RadFilter ID="RadFilterView" runat="server" FilterContainerID="RadGridSoftware" ShowApplyButton="false" Visible="false" />
            <telerik:RadGrid ID="RadGridSoftware" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="25" AllowSorting="true" AllowFilteringByColumn="true"
                OnNeedDataSource="RadGridSoftware_NeedDataSource" OnItemCommand="RadGridSoftware_ItemCommand" OnItemCreated="RadGridSoftware_ItemCreated"
                oncontextmenu="return ShowSoftwareMenu(event)" OnColumnCreated="RadGridSoftware_ColumnCreated" OnPreRender="RadGridSoftware_PreRender" OnDataBound="RadGridSoftware_OnDataBound">
                <MasterTableView DataKeyNames="Name,PackageID">
                    <Columns>
                        <telerik:GridTemplateColumn UniqueName="SoftwareClientCheckColumn" AllowFiltering="false">
                            <HeaderTemplate><asp:CheckBox ID="CheckAll" runat="server" /></HeaderTemplate>
                            <ItemTemplate><asp:CheckBox ID="CheckBoxSoftware" runat="server" data-packageid='<%# Eval("PackageId") %>' onclick="SoftwareChecked()" /></ItemTemplate>
                        </telerik:GridTemplateColumn>
                        <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                        <telerik:GridBoundColumn UniqueName="PackageTypeIdFormatted" DataField="PackageTypeIdFormatted" HeaderText="Type" />
                        <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageId" HeaderText="Package ID" />
                        <telerik:GridBoundColumn UniqueName="Manufacturer" DataField="Manufacturer" HeaderText="Manufacturer" />
                        <telerik:GridBoundColumn UniqueName="Version" DataField="Version" HeaderText="Version" />
                        <telerik:GridBoundColumn UniqueName="Owner" DataField="Owner" HeaderText="Owner" />
                        <telerik:GridBoundColumn UniqueName="DPCount" DataField="DPCount" HeaderText="Distribution Points" DataType="System.Int32" />
                        <telerik:GridCheckBoxColumn UniqueName="SoftwareOrder" DataField="SoftwareOrder" HeaderText="Software Order" DataType="System.Boolean" />
                        <telerik:GridCheckBoxColumn UniqueName="IsExpired" DataField="IsExpired" HeaderText="Retired" DataType="System.Boolean" />
                        <telerik:GridBoundColumn UniqueName="CI_ID" DataField="CI_ID" HeaderText="CI ID" Display="false" />
                        <telerik:GridTemplateColumn UniqueName="DPColumn" AllowFiltering="false">
                            <ItemTemplate><asp:LinkButton ID="LinkButtonDP" runat="server" Text="Content status" CommandName="dp" CommandArgument='<%# Container.ItemIndex %>' /></ItemTemplate>
                        </telerik:GridTemplateColumn>
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
            <telerik:RadContextMenu ID="RadMenu1" runat="server">
                <Items>
                    <telerik:RadMenuItem Text="Deploy Software" Value="deploysw" NavigateUrl="javascript:RadMenu1_ItemClicked('deploysw')">
                        <Items>
                            <telerik:RadMenuItem Text="Standard Deployment" Value="deployswfull" NavigateUrl="javascript:RadMenu1_ItemClicked('deployswfull')" />
                            <telerik:RadMenuItem Text="Quick Deployment" Value="deployswquick" NavigateUrl="javascript:RadMenu1_ItemClicked('deployswquick')" />
                        </Items>
                    </telerik:RadMenuItem>
                    <telerik:RadMenuItem IsSeparator="true" />
                    <telerik:RadMenuItem Text="Content Status" Value="dp" NavigateUrl="javascript:RadMenu1_ItemClicked('dp')" />
                    <telerik:RadMenuItem Text="Retire" Value="retire" NavigateUrl="javascript:RadMenu1_ItemClicked('retire')" />
                    <telerik:RadMenuItem Text="Delete" Value="delete" NavigateUrl="javascript:RadMenu1_ItemClicked('delete')" />
                    <telerik:RadMenuItem IsSeparator="true" />
                    <telerik:RadMenuItem Text="Properties" Value="properties" NavigateUrl="javascript:RadMenu1_ItemClicked('properties')" />
                    <telerik:RadMenuItem Text="Permissions" Value="permissions" NavigateUrl="javascript:RadMenu1_ItemClicked('permissions')" />
                </Items>
            </telerik:RadContextMenu>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplibarSoftwareList" runat="server" />
        <telerik:RadPane ID="RadPaneSoftwareViewLower" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelLower" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelLower" runat="server">
                <telerik:RadTabStrip ID="RadTabStripProperties" runat="server" MultiPageID="RadMultiPageSoftware" SelectedIndex="0" OnTabClick="RadTabStripProperties_TabClick">
                    <Tabs>
                        <telerik:RadTab Text="Overview" Value="overview" />
                        <telerik:RadTab Text="Distribution Points" Value="dp" />
                        <telerik:RadTab Text="Linked MDT Roles" Value="mdtroles" />
                        <telerik:RadTab Text="Add Remove Program Mapping" Value="addremove" />
                        <telerik:RadTab Text="Targeted Resources" Value="resources" />
                        <telerik:RadTab Text="Targeted Collections" Value="collections" />
                        <telerik:RadTab Text="Deployment Types" Value="dt" />
                        <telerik:RadTab Text="Deployments" Value="deployments" />
                        <telerik:RadTab Text="Dependencies" Value="dependencies" />
                        <telerik:RadTab Text="Supersedence" Value="supersedence" />
                    </Tabs>
                </telerik:RadTabStrip>
                <telerik:RadMultiPage ID="RadMultiPageSoftware" runat="server" SelectedIndex="0">
                    <telerik:RadPageView ID="RadPageView1" runat="server">
                        <table>
                            <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><asp:Label ID="LabelName" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelTypeDesc" runat="server" Text="Type" /></td><td><asp:Label ID="LabelType" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelPriceDesc" runat="server" Text="Price" /></td><td><asp:Label ID="LabelPrice" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelsworderDesc" runat="server" Text="Software Order" /></td><td><asp:Label ID="LabelSWOrder" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelRegisteredDesc" runat="server" Text="Registered" /></td><td><asp:Label ID="LabelRegistered" runat="server" /></td></tr>
                            <tr><td><asp:Label ID="LabelPackageIDDesc" runat="server" Text="Package ID" /></td><td><asp:Label ID="LabelPackageID" runat="server" /></td></tr>
                        </table>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewDP" runat="server">
                        <telerik:RadGrid ID="RadGridDP" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                                    <telerik:GridBoundColumn UniqueName="Type" DataField="Type" HeaderText="Type" />
                                    <telerik:GridBoundColumn UniqueName="SiteCode" DataField="SiteCode" HeaderText="Site Code" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewLinkedRoles" runat="server">
                        <telerik:RadGrid ID="RadGridLinkedRoles" runat="server" AutoGenerateColumns="true" />
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAddRemove" runat="server">
                        <telerik:RadGrid ID="RadGridAddRemove" runat="server" AutoGenerateColumns="true" />
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAssignedResources" runat="server">
                        <telerik:RadGrid ID="RadGridAssigned" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                                    <telerik:GridBoundColumn UniqueName="ResourceType" DataField="ResourceType" HeaderText="Resource Type" />
                                    <telerik:GridBoundColumn UniqueName="OfferName" DataField="OfferName" HeaderText="Program Name" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewAssignedCollections" runat="server">
                        <telerik:RadGrid ID="RadGridAssignedCollections" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn UniqueName="CollectionName" DataField="Key" HeaderText="Collection" />
                                    <telerik:GridBoundColumn UniqueName="OfferName" DataField="Value" HeaderText="Program Name" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewDT" runat="server">
                        <telerik:RadGrid ID="RadGridDT" runat="server" AutoGenerateColumns="false">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                                    <telerik:GridBoundColumn UniqueName="Technology" DataField="Technology" HeaderText="Technology" />
                                    <telerik:GridCheckBoxColumn UniqueName="IsSuperseded" DataField="IsSuperseded" HeaderText="Superseded" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewDeployments" runat="server">
                        <telerik:RadGrid ID="RadGridDeploymentStatus" runat="server" AutoGenerateColumns="false"
                            OnItemCommand="RadGridDeploymentStatus_OnItemCommand" OnItemDataBound="RadGridDeploymentStatus_OnItemDataBound">
                            <MasterTableView>
                                <Columns>
                                    <telerik:GridTemplateColumn UniqueName="StatusColumn" HeaderText="Status">
                                        <ItemTemplate><telerik:RadButton ID="StatusLabel" runat="server" CommandName="details_status" /></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                    <telerik:GridTemplateColumn UniqueName="SoftwareNameClientTemplateColumn" HeaderText="Software">
                                        <ItemTemplate><telerik:RadButton ID="SoftwareNameButton" runat="server" CommandName="details_all" /><telerik:RadLabel ID="SoftwareNameLabel" runat="server" Visible="false" /></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                    <telerik:GridTemplateColumn UniqueName="CollectionNameClientTemplateColumn" HeaderText="Collection">
                                        <ItemTemplate><telerik:RadButton ID="CollectionNameButton" runat="server" CommandName="details_all" /><telerik:RadLabel ID="CollectionNameLabel" runat="server" /></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                    <telerik:GridTemplateColumn UniqueName="NumbersColumn" HeaderText="Success / In Progress / Unknown / Errors / Req. Not Met">
                                        <ItemTemplate><telerik:RadButton ID="NumberSuccess" runat="server" CommandName="details_success" /><asp:Label ID="NumberSuccessPercentage" runat="server" Visible="false" />
                                            <telerik:RadButton ID="NumberInProgress" runat="server" CommandName="details_inprogress" />
                                            <telerik:RadButton ID="NumberUnknown" runat="server" CommandName="details_unknown" />
                                            <telerik:RadButton ID="NumberErrors" runat="server" CommandName="details_error" />
                                            <telerik:RadButton ID="NumberReqsNotMet" runat="server" CommandName="details_reqsnotmet" /></ItemTemplate>
                                    </telerik:GridTemplateColumn>
                                    <telerik:GridBoundColumn UniqueName="SummarizationTime" DataField="SummarizationTime" HeaderText="Summarized" />
                                    <telerik:GridBoundColumn UniqueName="NumberSuccess" DataField="NumberSuccess" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="NumberInProgress" DataField="NumberInProgress" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="NumberUnknown" DataField="NumberUnknown" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="NumberErrors" DataField="NumberErrors" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="NumberOther" DataField="NumberOther" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="SoftwareName" DataField="SoftwareName" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="CollectionID" DataField="CollectionID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="collectionId" DataField="CollectionID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="CI_ID" DataField="CI_ID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="packageID" DataField="PackageID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="assignmentID" DataField="DeploymentID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="DeploymentID" DataField="DeploymentID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="PolicyModelID" DataField="PolicyModelID" Display="false" />
                                    <telerik:GridBoundColumn UniqueName="FeatureTypeString" DataField="FeatureTypeString" Display="false" />
                                </Columns>
                            </MasterTableView>
                        </telerik:RadGrid>
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewDependencies" runat="server">
                        <telerik:RadGrid ID="RadGridDependencies" runat="server" AutoGenerateColumns="true" />
                    </telerik:RadPageView>
                    <telerik:RadPageView ID="RadPageViewSupersedence" runat="server">
                        <telerik:RadGrid ID="RadGridSupersedence" runat="server" AutoGenerateColumns="true" />
                    </telerik:RadPageView>
                </telerik:RadMultiPage>
            </telerik:RadAjaxPanel>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
