<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TS_Manage.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TS_Manage" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <asp:Label ID="LabelAvailDesc" runat="server" Text="Software that installs without a user logged on" />
    <telerik:RadGrid ID="RadGridSourcePackages" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowSorting="true" AllowPaging="true" PageSize="20"
        OnNeedDataSource="RadGridSourcePackages_NeedDataSource" OnItemCommand="RadGridPackages_ItemCommand" OnItemDataBound="RadGridPackages_i" OnPreRender="RadGridSourcePackages_PreRender">
        <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No software available.">
            <Columns>
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="packageID" />
                <telerik:GridBoundColumn DataField="PackageTypeIDFormatted" HeaderText="Type" UniqueName="PackageType" />
                <telerik:GridTemplateColumn UniqueName="Action" HeaderText="Program" AllowFiltering="false">
                    <ItemTemplate> <telerik:RadButton ID="RadButtonAdd" runat="server" Text="Install" CommandName="add" ToolTip="Add with this program" /> </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>

    <asp:Label ID="LabelRoleDes" runat="server" Text="Steps of the task sequence, in the order of installation" />
    <telerik:RadGrid ID="grdPendingOrders" runat="server" AutoGenerateColumns="false"
        OnNeedDataSource="RadGridRolePackages_OnNeedDataSource" OnItemCommand="RadGridRolePackages_ItemCommand" OnItemDataBound="grdPendingOrders_ItemDataBound" OnRowDrop="grdPendingOrders_RowDrop">
        <ClientSettings AllowRowsDragDrop="true"><Selecting AllowRowSelect="true" /></ClientSettings>
        <MasterTableView NoMasterRecordsText="No software steps.">
            <Columns>
                <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn" />
                <telerik:GridBoundColumn DataField="Sequence" HeaderText="Step" UniqueName="Sequence" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="name" />
                <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="packageID" />
                <telerik:GridBoundColumn DataField="Program" HeaderText="Program" UniqueName="Program" />
                <telerik:GridBoundColumn DataField="TypeName" HeaderText="Type" UniqueName="TypeName" />
                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="ButtonRemove" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="BtnMoveUp" runat="server" Text="Move up" OnClick="BtnMoveUp_Click" />
    <telerik:RadButton ID="BtnDown" runat="server" Text="Move down" OnClick="BtnDown_Click" />
    <telerik:RadButton ID="RadBtnSaveWithMetadata" runat="server" Text="Save with package variables" OnClick="RadBtnSaveWithMetadata_Click" />
    <telerik:RadButton ID="RadBtnSave" runat="server" Text="Save" OnClick="RadBtnSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
