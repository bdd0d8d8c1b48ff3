<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageMapping.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.PackageMapping" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock100" runat="server" />
    <table>
        <tr>
            <td>
                <telerik:RadSearchBox ID="RadSearchBoxArp" runat="server" EmptyMessage="Search installed programs" OnSearch="RadSearchBoxArp_Search" />
                <telerik:RadGrid ID="RadGridArp" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" AllowMultiRowSelection="true">
                    <ClientSettings>
                        <Selecting AllowRowSelect="true" />
                        <DataBinding SelectMethod="GetArp" SelectCountMethod="GetArpCount" StartRowIndexParameterName="startIndex" MaximumRowsParameterName="maxItems" />
                    </ClientSettings>
                    <MasterTableView NoMasterRecordsText="No installed programs.">
                        <Columns>
                            <telerik:GridBoundColumn DataField="DisplayName" HeaderText="Installed program" UniqueName="DisplayName" />
                            <telerik:GridBoundColumn DataField="ProdID" HeaderText="Product ID" UniqueName="ProdID" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
            </td>
            <td>
                <telerik:RadSearchBox ID="RadSearchBoxPackages" runat="server" EmptyMessage="Search packages" OnSearch="RadSearchBoxPackages_Search" />
                <telerik:RadGrid ID="RadGridPackages" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnNeedDataSource="RadGridPackages_NeedDataSource" OnItemDataBound="RadGridPackages_ItemDataBound">
                    <MasterTableView NoMasterRecordsText="No packages.">
                        <Columns>
                            <telerik:GridBoundColumn DataField="PackageId" HeaderText="Package ID" UniqueName="PackageID" />
                            <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                            <telerik:GridTemplateColumn HeaderText="Program" UniqueName="Program">
                                <ItemTemplate><telerik:RadComboBox ID="RadComboboxInstalltype" runat="server" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
            </td>
        </tr>
    </table>
    <telerik:RadButton ID="RadButtonLink" runat="server" Text="Link" OnClick="RadButtonLink_Click" />
    <telerik:RadGrid ID="RadGridPackageMappings" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridPackageMappings_NeedDataSource" OnItemCommand="RadGridPackageMappings_ItemCommand" OnItemDataBound="RadGridPackageMappings_ItemDataBound">
        <MasterTableView NoMasterRecordsText="No package mappings.">
            <Columns>
                <telerik:GridBoundColumn DataField="ARPName" HeaderText="Product ID" UniqueName="ARPName" />
                <telerik:GridBoundColumn DataField="ARPDisplayName" HeaderText="Installed program" UniqueName="ARPDisplayName" />
                <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="PackageID" />
                <telerik:GridBoundColumn DataField="Package" HeaderText="Package" UniqueName="Package" />
                <telerik:GridBoundColumn DataField="Program" HeaderText="Program" UniqueName="Program" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
