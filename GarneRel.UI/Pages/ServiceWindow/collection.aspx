<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="collection.aspx.cs" Inherits="GarneRel.UI.Pages.ServiceWindow.collection" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelServiceWindows" runat="server" />
    <telerik:RadToolBar ID="RadToolBar1" runat="server" OnButtonClick="RadToolBarResourcesHeader_ButtonClick" />
    <telerik:RadTreeView ID="RadTreeView1" runat="server" OnNodeClick="RadTreeViewMenu_NodeClick" OnContextMenuItemClick="RadTreeView1_ContextMenuItemClick">
        <ContextMenus>
            <telerik:RadTreeViewContextMenu ID="MainContextMenu" runat="server">
                <Items>
                    <telerik:RadMenuItem Text="Maintenance Windows" Value="maintainceWindows" />
                </Items>
            </telerik:RadTreeViewContextMenu>
        </ContextMenus>
    </telerik:RadTreeView>
    <h3>Computers not in the collection</h3>
    <telerik:RadAjaxPanel ID="RadAjaxPanelServiceWindows1" runat="server" LoadingPanelID="RadAjaxLoadingPanelServiceWindows">
        <telerik:RadGrid ID="RadDataGridAvailableComputers" runat="server" AutoGenerateColumns="false" AllowMultiRowSelection="true" OnNeedDataSource="RadDataGridAvailableComputers_NeedDataSource" OnItemCreated="RadDataGridAvailableComputers_ItemCreated" OnItemCommand="RadDataGridAvailableComputers_ItemCommand" OnItemDataBound="RadDataGridAvailableComputers_ItemDataBound">
            <MasterTableView DataKeyNames="ResourceID" NoMasterRecordsText="No computers.">
                <Columns>
                    <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn1" />
                    <telerik:GridTemplateColumn UniqueName="Image">
                        <ItemTemplate><asp:Image ID="Image1" runat="server" /></ItemTemplate>
                    </telerik:GridTemplateColumn>
                    <telerik:GridBoundColumn DataField="name" HeaderText="Name" UniqueName="name" />
                    <telerik:GridBoundColumn DataField="ResourceID" HeaderText="Resource ID" UniqueName="ResourceId" />
                    <telerik:GridBoundColumn DataField="ResourceType" HeaderText="Type" UniqueName="ResourceType" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
        <telerik:RadToolBar ID="RadToolBar2" runat="server" OnButtonClick="RadToolBarResourcesFooter_AvailableComputers">
            <Items>
                <telerik:RadToolBarButton Text="Add to collection" Value="AddComputers" CommandArgument="AddComputers" />
            </Items>
        </telerik:RadToolBar>
    </telerik:RadAjaxPanel>
    <h3>Computers in the collection</h3>
    <telerik:RadAjaxPanel ID="RadAjaxPanel2" runat="server" LoadingPanelID="RadAjaxLoadingPanelServiceWindows">
        <telerik:RadGrid ID="RadDataGridLinkedComputers" runat="server" AutoGenerateColumns="false" AllowMultiRowSelection="true" OnNeedDataSource="RadDataGridLinkedComputers_NeedDataSource" OnItemCreated="RadDataGridLinkedComputers_ItemCreated" OnItemCommand="RadDataGridLinkedComputers_ItemCommand" OnItemDataBound="RadDataGridLinkedComputers_ItemDataBound">
            <MasterTableView DataKeyNames="ResourceID" NoMasterRecordsText="No computers.">
                <Columns>
                    <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn1" />
                    <telerik:GridTemplateColumn UniqueName="Image">
                        <ItemTemplate><asp:Image ID="Image1" runat="server" /></ItemTemplate>
                    </telerik:GridTemplateColumn>
                    <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="name" />
                    <telerik:GridBoundColumn DataField="netbiosname" HeaderText="NetBIOS Name" UniqueName="netbiosname" />
                    <telerik:GridBoundColumn DataField="ResourceID" HeaderText="Resource ID" UniqueName="ResourceId" />
                    <telerik:GridBoundColumn DataField="ResourceType" HeaderText="Type" UniqueName="ResourceType" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
        <telerik:RadToolBar ID="RadToolBar6" runat="server" OnButtonClick="RadToolBarResourcesFooter_LinkedComputers">
            <Items>
                <telerik:RadToolBarButton Text="Remove from collection" Value="RemoveComputers" CommandArgument="RemoveComputers" />
            </Items>
        </telerik:RadToolBar>
    </telerik:RadAjaxPanel>
</asp:Content>
