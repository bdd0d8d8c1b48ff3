<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Cache.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Cache" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            function menuAction(key, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = key;
                __doPostBack("$$RadMenuCache_" + value, "true");
                return false;
            }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource">
        <MasterTableView DataKeyNames="Key">
            <Columns>
                <telerik:GridBoundColumn DataField="Key" HeaderText="Key" UniqueName="Key" />
                <telerik:GridBoundColumn DataField="Value" HeaderText="Value" UniqueName="Value" />
                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="Type" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction(<%# HttpUtility.JavaScriptStringEncode(Convert.ToString(Eval("Key")), true) %>, "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuCache" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
    <telerik:RadButton ID="ButtonClear" runat="server" Text="Clear all caches" OnClick="ButtonClear_Click" />
</asp:Content>
