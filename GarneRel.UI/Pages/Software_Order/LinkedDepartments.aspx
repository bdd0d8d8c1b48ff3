<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LinkedDepartments.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.LinkedDepartments" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr>
            <td valign="top">
                <asp:Label ID="LabelPackages" runat="server" Text="Orderable software" />
                <telerik:RadGrid ID="RadGridSoftwareOrderPackages" runat="server" AutoGenerateColumns="false" AllowMultiRowSelection="true" AllowSorting="true"
                    OnNeedDataSource="RadGridSoftwareOrderPackages_NeedDataSource" OnItemDataBound="RadGridSoftwareOrderPackages_ItemDataBound"
                    OnItemCommand="RadGridSoftwareOrderPackages_ItemCommand" OnItemCreated="RadGridSoftwareOrderPackages_ItemCreated">
                    <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No software is enabled for software order.">
                        <Columns>
                            <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn" />
                            <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="ID" />
                            <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Software" SortExpression="Name" />
                            <telerik:GridBoundColumn DataField="Price" UniqueName="Price" HeaderText="Price" />
                            <telerik:GridButtonColumn CommandName="Properties" Text="Properties" UniqueName="Properties" />
                        </Columns>
                        <NestedViewTemplate>
                            <asp:Panel ID="InnerGroupContainer" runat="server" Visible="false">
                                <telerik:RadGrid ID="RadGridLinkedGroups" runat="server" AutoGenerateColumns="false"
                                    OnNeedDataSource="RadGridLinkedGroups_NeedDataSource" OnItemDataBound="RadGridLinkedGroups_ItemDataBound" OnItemCommand="RadGridLinkedGroups_ItemCommand">
                                    <MasterTableView NoMasterRecordsText="The software is not linked to any department.">
                                        <Columns>
                                            <telerik:GridBoundColumn DataField="Id" UniqueName="GroupID" HeaderText="ID" />
                                            <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Department" />
                                            <telerik:GridBoundColumn DataField="Type" UniqueName="Type" HeaderText="Type" />
                                            <telerik:GridBoundColumn DataField="Parent" UniqueName="Parent" HeaderText="Parent" />
                                            <telerik:GridButtonColumn CommandName="Delete" Text="Remove link" UniqueName="Delete" />
                                        </Columns>
                                    </MasterTableView>
                                </telerik:RadGrid>
                            </asp:Panel>
                        </NestedViewTemplate>
                    </MasterTableView>
                </telerik:RadGrid>
            </td>
            <td valign="top">
                <asp:Label ID="LabelGroups" runat="server" Text="Departments" />
                <telerik:RadGrid ID="RadGridDepartmentGroups" runat="server" AutoGenerateColumns="false" AllowMultiRowSelection="true" AllowSorting="true"
                    OnNeedDataSource="RadGridDepartmentGroups_NeedDataSource" OnItemCommand="RadGridDepartmentGroups_ItemCommand" OnItemCreated="RadGridDepartmentGroups_ItemCreated">
                    <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No departments.">
                        <Columns>
                            <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn" />
                            <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="ID" />
                            <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Department" SortExpression="Name" />
                            <telerik:GridBoundColumn DataField="Type" UniqueName="Type" HeaderText="Type" />
                        </Columns>
                        <NestedViewTemplate>
                            <asp:Panel ID="InnerSoftwareContainer" runat="server" Visible="false">
                                <telerik:RadGrid ID="RadGridLinkedSoftware" runat="server" AutoGenerateColumns="false"
                                    OnNeedDataSource="RadGridLinkedSoftware_NeedDataSource" OnItemDataBound="RadGridLinkedSoftware_ItemDataBound" OnItemCommand="RadGridLinkedSoftware_ItemCommand">
                                    <MasterTableView NoMasterRecordsText="No software is linked to the department.">
                                        <Columns>
                                            <telerik:GridBoundColumn DataField="Id" UniqueName="SoftwareID" HeaderText="ID" />
                                            <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Software" />
                                            <telerik:GridBoundColumn DataField="Price" UniqueName="Price" HeaderText="Price" />
                                            <telerik:GridButtonColumn CommandName="Delete" Text="Remove link" UniqueName="Delete" />
                                            <telerik:GridButtonColumn CommandName="Properties" Text="Properties" UniqueName="Properties" />
                                        </Columns>
                                    </MasterTableView>
                                </telerik:RadGrid>
                            </asp:Panel>
                        </NestedViewTemplate>
                    </MasterTableView>
                </telerik:RadGrid>
            </td>
        </tr>
    </table>
    <telerik:RadButton ID="RadButtonLink" runat="server" Text="Link selected software to selected departments" OnClick="RadButtonLink_Click" />
</asp:Content>
