<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DepartmentGroups.aspx.cs" Inherits="GarneRel.UI.Pages.Groups.DepartmentGroups" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentScript" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        // Opens the portal group dialog for the selected group: "add" makes a group under it, "edit" changes its filter.
        function groupDialog(action) {
            var tree = $find('<%= RadTreeView1.ClientID %>');
            var node = tree ? tree.get_selectedNode() : null;
            if (node) radopen('/Pages/Groups/Default.aspx?action=' + action + '&name=' + encodeURIComponent(node.get_attributes().getAttribute('Name') || node.get_text()), 'radWindowFilter');
            return false;
        }
        // The tree is read again once the dialog closes.
        function OnClientClose(sender, args) {
            window.location.href = window.location.pathname;
        }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadSplitter ID="RadSplitterTreeContent" runat="server">
        <telerik:RadPane ID="treePane" runat="server" Width="300px">
            <telerik:RadTreeView ID="RadTreeView1" runat="server" AllowNodeEditing="true"
                OnNodeDataBound="RadTreeView1_NodeDataBound" OnNodeClick="RadTreeView1_NodeClick" OnNodeEdit="RadTreeView1_NodeEdit"
                OnContextMenuItemClick="RadTreeView1_ContextMenuItemClick">
                <ContextMenus>
                    <telerik:RadTreeViewContextMenu ID="MainContextMenu" runat="server">
                        <Items>
                            <telerik:RadMenuItem Text="New Portal Group" Value="AddGroup" onclick="return groupDialog('add')" />
                            <telerik:RadMenuItem Text="Edit Filter" Value="EditGroup" onclick="return groupDialog('edit')" />
                            <telerik:RadMenuItem Text="New Folder" Value="NewFolder" />
                            <telerik:RadMenuItem Text="Delete" Value="Delete" />
                        </Items>
                    </telerik:RadTreeViewContextMenu>
                    <telerik:RadTreeViewContextMenu ID="EmptyFolderContextMenu" runat="server" />
                </ContextMenus>
            </telerik:RadTreeView>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplitbarTree" runat="server" />
        <telerik:RadPane ID="detailPane" runat="server">
            <p><asp:Label ID="LabelNameDesc" runat="server" Text="Select a portal group to see its members. Its menu adds, edits, renames and deletes groups." /></p>
            <asp:Label ID="LabelName" runat="server" />
            <asp:Label ID="LabelTypeDesc" runat="server" />
            <asp:Label ID="LabelType" runat="server" />
            <p>
                <asp:Label ID="LabelMembersDesc" runat="server" Text="Members" />
                <asp:ImageButton ID="ImageButtonRefresh" runat="server" ImageUrl="~/Gfx/Icons/16x16/refresh.png" AlternateText="Refresh" OnClick="ImageButtonRefresh_Click" />
                <asp:Label ID="LabelMembersDesc2" runat="server" Text="(as of the last group synchronization)" />
            </p>
            <telerik:RadGrid ID="RadGridMembers" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSortCommand="RadGridMembers_SortCommand">
                <MasterTableView>
                    <Columns>
                        <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" SortExpression="Name" />
                        <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" SortExpression="Domain" />
                        <telerik:GridBoundColumn DataField="OperatingSystem" UniqueName="OperatingSystem" HeaderText="Operating System" SortExpression="OperatingSystem" />
                        <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" SortExpression="ResourceID" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
