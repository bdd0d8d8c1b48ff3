<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSDTemplate.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSDTemplate" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuOSTemplate_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { __doPostBack("<%= RadTemplatesGrid.UniqueID %>", "FireCommand:<%= RadTemplatesGrid.MasterTableView.UniqueID %>;RebindGrid;"); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="RadTemplatesGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadDataGrid_NeedDataSource" OnItemDataBound="RadDataGrid_ItemDataBound" OnItemCommand="RadDataGrid_ItemCommand">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Template" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="NamingTemplate" HeaderText="Naming template" UniqueName="NamingTemplate" />
                <telerik:GridBoundColumn DataField="NumberSerieID" HeaderText="Number series" UniqueName="NumberSerie" />
                <telerik:GridBoundColumn DataField="SiteServerName" HeaderText="Site server" UniqueName="SiteServerName" />
                <telerik:GridBoundColumn DataField="CollectionID" HeaderText="Collection" UniqueName="CollectionID" />
                <telerik:GridBoundColumn DataField="OUPath" HeaderText="OU" UniqueName="OUPath" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "permissions");'>Permissions</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuOSTemplate" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
