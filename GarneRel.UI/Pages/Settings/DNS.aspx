<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DNS.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DNS" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedRoleID.ClientID %>").value = id;
                __doPostBack("$$RadMenuDNS_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { __doPostBack("<%= RadGridDefault.UniqueID %>", "FireCommand:<%= RadGridDefault.MasterTableView.UniqueID %>;RebindGrid;"); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedRoleID" runat="server" />
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Register New DNS Server" ShowRefreshButton="true" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="ServerName" HeaderText="DNS Server" UniqueName="ServerName" />
                <telerik:GridBoundColumn DataField="DomainName" HeaderText="Domain" UniqueName="DomainName" />
                <telerik:GridBoundColumn DataField="UserName" HeaderText="Administrator Account" UniqueName="UserName" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "delete");'>Unregister</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuDNS" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Unregister" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
    <p>Delete the DNS records of a computer:</p>
    <asp:CheckBoxList ID="CheckBoxListDNS" runat="server">
        <asp:ListItem Text="When the computer is deleted" Value="onDelete" />
        <asp:ListItem Text="When the computer is installed" Value="onInstall" />
        <asp:ListItem Text="When the computer is reinstalled" Value="onReinstall" />
        <asp:ListItem Text="On demand" Value="onDemand" />
    </asp:CheckBoxList>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
