<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Folder.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Folder" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuLang_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { window.location.href = window.location.href; }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="RadDataGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadDataGrid_NeedDataSource" OnItemCommand="RadDataGrid_ItemCommand" OnItemDataBound="RadDataGrid_ItemDataBound">
        <MasterTableView DataKeyNames="LACID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Language" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="LACID" HeaderText="ID" UniqueName="LACID" />
                <telerik:GridBoundColumn DataField="Value" HeaderText="Language" UniqueName="Value" />
                <telerik:GridCheckBoxColumn HeaderText="Default" UniqueName="Default" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("LACID") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("LACID") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuLang" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
