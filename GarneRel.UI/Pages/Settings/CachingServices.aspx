<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CachingServices.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.CachingService" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuSvc_" + value, "true");
                return false;
            }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadGrid ID="ServicesGrid" runat="server" AutoGenerateColumns="false">
        <MasterTableView DataKeyNames="ID">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="ServiceName" HeaderText="Service" UniqueName="ServiceName" />
                <telerik:GridBoundColumn DataField="ServerName" HeaderText="Server" UniqueName="ServerName" />
                <telerik:GridBoundColumn DataField="Version" HeaderText="Version" UniqueName="Version" />
                <telerik:GridBoundColumn DataField="ProductVersion" HeaderText="Product version" UniqueName="ProductVersion" />
                <telerik:GridBoundColumn DataField="HeartBeat" HeaderText="Last heartbeat" UniqueName="HeartBeat" />
                <telerik:GridTemplateColumn UniqueName="Actions">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("Id") %>", "ViewDetails");'>View details</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuSvc" runat="server">
        <Items>
            <telerik:RadMenuItem Text="View details" Value="ViewDetails" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
