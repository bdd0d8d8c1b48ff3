<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSDNumberSerie.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSDNumberSerie" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuNum_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { __doPostBack("<%= RadGridNumberSeries.UniqueID %>", "FireCommand:<%= RadGridNumberSeries.MasterTableView.UniqueID %>;RebindGrid;"); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="RadGridNumberSeries" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridNumberSeries_NeedDataSource" OnItemCommand="RadGridNumberSeries_ItemCommand">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Number Sequencing" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="Id" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" />
                <telerik:GridBoundColumn DataField="StartNumber" HeaderText="Start" UniqueName="StartNumber" />
                <telerik:GridBoundColumn DataField="EndNumber" HeaderText="End" UniqueName="EndNumber" />
                <telerik:GridBoundColumn DataField="CurrentNumber" HeaderText="Numbers left" UniqueName="CurrentNumber" />
                <telerik:GridBoundColumn DataField="Owner" HeaderText="Owner" UniqueName="Owner" />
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
    <telerik:RadContextMenu ID="RadMenuNum" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
