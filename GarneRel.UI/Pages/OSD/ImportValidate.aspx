<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ImportValidate.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.ImportValidate" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            var importAccess = '';
            function setAccess(access) {
                importAccess = access;
                return function () { };
            }
            function closeRadWindowOnSuccess() {
                RadClose(importAccess);
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadAjaxManagerProxy ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
    <telerik:RadGrid ID="RadGridValidate" runat="server" AutoGenerateColumns="false">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="Status" UniqueName="Status" HeaderText="Status" />
                <telerik:GridBoundColumn DataField="ComputerName" UniqueName="ComputerName" HeaderText="Computer Name" />
                <telerik:GridBoundColumn DataField="MACAddress" UniqueName="MACAddress" HeaderText="MAC Address" />
                <telerik:GridBoundColumn DataField="OU" UniqueName="OU" HeaderText="OU" />
                <telerik:GridBoundColumn DataField="SiteCode" UniqueName="SiteCode" HeaderText="Site Code" />
                <telerik:GridBoundColumn DataField="CollectionID" UniqueName="CollectionID" HeaderText="Collection" />
                <telerik:GridBoundColumn DataField="PrimaryUser" UniqueName="PrimaryUser" HeaderText="Primary User" />
                <telerik:GridBoundColumn DataField="Roles" UniqueName="Roles" Display="false" />
                <telerik:GridTemplateColumn UniqueName="MDTRoles" HeaderText="MDT Roles">
                    <ItemTemplate>
                        <telerik:RadComboBox ID="RadComboBoxRoles" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="ButtonImport" runat="server" Text="Import" OnClick="ButtonImport_Click" />
</asp:Content>
