<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DistributionScope.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DistributionScope" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuDS_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { __doPostBack("<%= RadGridDefault.UniqueID %>", "FireCommand:<%= RadGridDefault.MasterTableView.UniqueID %>;RebindGrid;"); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadToolBar ID="RadToolBarDistScope" runat="server" OnButtonClick="RadToolBarDistScope_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Add Computer Deployment Scope" Value="AddComputerDS" />
            <telerik:RadToolBarButton Text="Add User Deployment Scope" Value="AddUserDS" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="ID">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="ResourceType" UniqueName="ResourceType" Display="false" />
                <telerik:GridBoundColumn DataField="ResourceType" HeaderText="Resources" UniqueName="ResourceTypeFormatted" />
                <telerik:GridBoundColumn DataField="Type" HeaderText="Members from" UniqueName="Type" />
                <telerik:GridBoundColumn DataField="CollectionID" HeaderText="Collection" UniqueName="CollectionID" />
                <telerik:GridBoundColumn DataField="MemberCount" HeaderText="Members" UniqueName="MemberCount" />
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
    <telerik:RadContextMenu ID="RadMenuDS" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
