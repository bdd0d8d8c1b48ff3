<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Role.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Role" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function RadMenuMDT_Action(roleId, rowIndex, value) {
                document.getElementById('<%= HiddenFieldSelectedRoleID.ClientID %>').value = roleId;
                document.getElementById('<%= HiddenFieldSelectedRowIndex.ClientID %>').value = rowIndex;
                if (value == 'delete' && !confirm('Delete this MDT Role?')) return false;
                __doPostBack('$$RadMenuMDT_' + value, 'true');
                return false;
            }
            function OnClientClose() { location.href = location.pathname; }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedRoleID" runat="server" />
    <asp:HiddenField ID="HiddenFieldClassID" runat="server" />
    <asp:HiddenField ID="HiddenFieldCurrentUser" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManagerRole" runat="server" />
    <telerik:RadToolBar ID="RadToolBarComputers" runat="server" OnButtonClick="RadToolBarComputers_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelMdt" runat="server" />
    <telerik:RadGrid ID="RadRolesGridView" runat="server" AutoGenerateColumns="false" AllowSorting="true" AllowFilteringByColumn="true" OnNeedDataSource="RadRolesGridView_NeedDataSource" OnItemCommand="RadRolesGridView_ItemCommand">
        <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No MDT Roles.">
            <Columns>
                <telerik:GridBoundColumn DataField="ID" HeaderText="ID" UniqueName="ID" DataType="System.Int32" />
                <telerik:GridBoundColumn DataField="Role" HeaderText="Role" UniqueName="Role" />
                <telerik:GridBoundColumn DataField="Owner" HeaderText="Owner" UniqueName="Owner" />
                <telerik:GridBoundColumn DataField="PackageCount" HeaderText="Packages" UniqueName="PackageCount" DataType="System.Int32" />
                <telerik:GridTemplateColumn UniqueName="Actions" AllowFiltering="false">
                    <ItemTemplate>
                        <a href="#" runat="server" visible='<%# RadMenuMDT.FindItemByValue("edit").Enabled %>' onclick='<%# "return RadMenuMDT_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"edit\");" %>'>Manage</a>
                        <a href="#" runat="server" visible='<%# RadMenuMDT.FindItemByValue("rename").Enabled %>' onclick='<%# "return RadMenuMDT_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"rename\");" %>'>Rename</a>
                        <a href="#" runat="server" visible='<%# RadMenuMDT.FindItemByValue("permissions").Enabled %>' onclick='<%# "return RadMenuMDT_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"permissions\");" %>'>Permissions</a>
                        <a href="#" runat="server" visible='<%# RadMenuMDT.FindItemByValue("delete").Enabled %>' onclick='<%# "return RadMenuMDT_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"delete\");" %>'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuMDT" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Manage" Value="edit" ToolTip="Manage the packages of the role" />
            <telerik:RadMenuItem Text="Rename" Value="rename" ToolTip="Rename the role" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" ToolTip="Permissions of the role" />
            <telerik:RadMenuItem Text="Delete" Value="delete" ToolTip="Delete the role" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
