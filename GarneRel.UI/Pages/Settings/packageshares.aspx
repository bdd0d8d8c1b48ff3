<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="packageshares.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.PackageShares" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuPS_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { window.location.href = window.location.href; }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="RadDataGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadDataGrid_NeedDataSource" OnItemCommand="RadDataGrid_ItemCommand" OnItemDataBound="RadDataGrid_ItemDataBound">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Software Source" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="ID" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="RepPath" HeaderText="Path" UniqueName="RepPath" />
                <telerik:GridCheckBoxColumn HeaderText="Default for new packages" UniqueName="DefaultCreatePackageShare_CB" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("ID") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("ID") %>", "permissions");'>Permissions</a>
                        <a href="#" onclick='return menuAction("<%# Eval("ID") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuPS" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
