<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Role_Manage.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Role_Manage" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentScript" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        if (!window.Sys) window.Sys = { Application: { add_load: function (f) { window.addEventListener('load', f); } } };
        function showRadWindowAssignMetaDataRole() {
            __radWin('RadWindowAssignMetaDataRole', '/Pages/OSD/AssignMetaDataRole.aspx', 'Package Variables', '1090px', '600px', true, 'AssignMetaDataRoleClose');
        }
        function AssignMetaDataRoleClose() { document.getElementById('<%= RadBtnSaveWithMetadata.ClientID %>').click(); }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelSoftware" runat="server">
        <asp:Label ID="LabelAvailDesc" runat="server" Text="Available software" />
        <telerik:RadGrid ID="RadGridSourcePackages" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowSorting="true" AllowPaging="true" PageSize="20"
            OnNeedDataSource="RadGridSourcePackages_NeedDataSource" OnItemCommand="RadGridPackages_ItemCommand" OnItemDataBound="RadGridPackages_i" OnPreRender="RadGridSourcePackages_PreRender">
            <ClientSettings><Selecting AllowRowSelect="true" /></ClientSettings>
            <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No software available.">
                <Columns>
                    <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn1" />
                    <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="name" />
                    <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="packageID" />
                    <telerik:GridBoundColumn DataField="PackageTypeIDFormatted" HeaderText="Type" UniqueName="PackageType" />
                    <telerik:GridBoundColumn UniqueName="Program" Display="false" AllowFiltering="false" />
                    <telerik:GridTemplateColumn UniqueName="Action" AllowFiltering="false">
                        <ItemTemplate> <telerik:RadButton ID="RadButtonAdd" runat="server" CommandName="add" /> </ItemTemplate>
                    </telerik:GridTemplateColumn>
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
        <telerik:RadToolBar ID="RadToolBarSourceFooter" runat="server" OnButtonClick="RadToolBarResourcesFooter_addselected">
            <Items><telerik:RadToolBarButton Text="Add selected" CommandArgument="addSelected" /></Items>
        </telerik:RadToolBar>

        <asp:Label ID="LabelRoleDes" runat="server" Text="Software in the role" />
        <telerik:RadGrid ID="grdPendingOrders" runat="server" AutoGenerateColumns="false"
            OnNeedDataSource="RadGridRolePackages_OnNeedDataSource" OnItemCommand="RadGridRolePackages_ItemCommand" OnItemDataBound="RadGridRolePackages_ItemDataBound"
            OnRowDrop="grdPendingOrders_RowDrop" OnPreRender="grdPendingOrders_Prerender">
            <ClientSettings AllowRowsDragDrop="true"><Selecting AllowRowSelect="true" /></ClientSettings>
            <MasterTableView NoMasterRecordsText="No software in the role.">
                <Columns>
                    <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn1" />
                    <telerik:GridBoundColumn DataField="Sequence" HeaderText="Sequence" UniqueName="Sequence" />
                    <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="name" />
                    <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="packageID" />
                    <telerik:GridBoundColumn DataField="Program" HeaderText="Program" UniqueName="Program" />
                    <telerik:GridBoundColumn DataField="PackageType" HeaderText="Type" UniqueName="PackageType" />
                    <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="ButtonRemove" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
        <telerik:RadToolBar ID="RadToolBarRoleFooter" runat="server" OnButtonClick="RadToolBarResourcesFooter_removeselected">
            <Items><telerik:RadToolBarButton Text="Remove selected" CommandArgument="removeSelected" /></Items>
        </telerik:RadToolBar>
        <telerik:RadButton ID="BtnMoveUp" runat="server" Text="Move up" OnClick="BtnMoveUp_Click" />
        <telerik:RadButton ID="BtnDown" runat="server" Text="Move down" OnClick="BtnDown_Click" />
    </telerik:RadAjaxPanel>
    <telerik:RadButton ID="RadBtnSaveWithMetadata" runat="server" Text="Save with package variables" OnClick="RadBtnSaveWithMetadata_Click" />
    <telerik:RadButton ID="RadBtnSave" runat="server" Text="Save" OnClick="RadBtnSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
