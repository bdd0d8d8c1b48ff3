<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Domain.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Domain" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedRoleID.ClientID %>").value = id;
                __doPostBack("$$RadMenuDomain_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { __doPostBack("<%= RadGridDefault.UniqueID %>", "FireCommand:<%= RadGridDefault.MasterTableView.UniqueID %>;RebindGrid;"); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedRoleID" runat="server" />
    <asp:Label ID="LabelID" runat="server" Visible="false" />
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Register New Domain" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Domain" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="NetBiosName" HeaderText="NetBIOS Name" UniqueName="NetBiosName" />
                <telerik:GridBoundColumn DataField="UserName" HeaderText="Administrator Account" UniqueName="UserName" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuDomain" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
