<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MetaData.ascx.cs" Inherits="GarneRel.UI.Controls.Package_Properties.MetaData" %>
<script type="text/javascript">
    function ShowAddMetaDataForm(packageId) {
        radopen("/Pages/Packages/NewMetaData.aspx?id=" + packageId + "&mode=new", "radWindowNewMetaData");
        return false;
    }
    function ShowEditMetaDataForm(packageId, metaId) {
        radopen("/Pages/Packages/NewMetaData.aspx?id=" + packageId + "&mode=edit&metaid=" + metaId, "radWindowNewMetaData");
        return false;
    }
</script>
<table id="tableMain" runat="server">
    <tr><td><asp:Label ID="LabelName" runat="server" Text="Package variables" /></td></tr>
    <tr><td>
        <telerik:RadGrid ID="RadGridMeta" runat="server" AutoGenerateColumns="false"
            OnNeedDataSource="RadGridMeta_NeedDataSoure" OnItemDataBound="RadGridMeta_ItemDataBound" OnItemCommand="RadGridMeta_ItemCommand">
            <MasterTableView>
                <Columns>
                    <telerik:GridBoundColumn UniqueName="id" DataField="Id" Display="false" />
                    <telerik:GridBoundColumn UniqueName="Variable" DataField="Variable" HeaderText="Variable" />
                    <telerik:GridBoundColumn UniqueName="ValueType" DataField="ValueType" HeaderText="Type" />
                    <telerik:GridBoundColumn UniqueName="DefaultValue" DataField="DefaultValue" HeaderText="Default value" />
                    <telerik:GridCheckBoxColumn UniqueName="Required" DataField="Required" HeaderText="Required" />
                    <telerik:GridBoundColumn UniqueName="Description" DataField="Description" HeaderText="Description" />
                    <telerik:GridBoundColumn UniqueName="ValidationExpression" DataField="ValidationExpression" HeaderText="Validation expression" />
                    <telerik:GridButtonColumn UniqueName="EditPackageColumn" ButtonType="ImageButton" Text="Edit" ImageUrl="~/gfx/edit.png" />
                    <telerik:GridButtonColumn UniqueName="DeleteColumn" CommandName="Delete" Text="Delete" ConfirmText="Delete this package variable?" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </td></tr>
    <tr><td><telerik:RadButton ID="RadButtonAddNew" runat="server" Text="Add package variable" /></td></tr>
</table>
