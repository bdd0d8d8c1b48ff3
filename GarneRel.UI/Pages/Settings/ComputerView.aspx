<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ComputerView.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ComputerView" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, type, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                document.getElementById("<%= HiddenFieldSelectedType.ClientID %>").value = type;
                __doPostBack("$$RadMenuView_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { refresh(); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedType" runat="server" />
    <telerik:RadToolBar ID="RadToolBarViews" runat="server" OnButtonClick="RadToolBarViews_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="New Computer View" Value="computerview" />
            <telerik:RadToolBarButton Text="New Software View" Value="softwareview" />
            <telerik:RadToolBarButton Text="New User View" Value="userview" />
            <telerik:RadToolBarButton Text="New Device View" Value="deviceview" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="Id,Type">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="Type" />
                <telerik:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "<%# Eval("Type") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "<%# Eval("Type") %>", "permissions");'>Permissions</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "<%# Eval("Type") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuView" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
