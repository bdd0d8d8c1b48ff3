<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="List.aspx.cs" Inherits="GarneRel.UI.Pages.Reports.List" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function RadMenuReport_Action(reportId, rowIndex, value) {
                document.getElementById('<%= HiddenFieldSelectedRoleID.ClientID %>').value = reportId;
                document.getElementById('<%= HiddenFieldSelectedRowIndex.ClientID %>').value = rowIndex;
                document.getElementById('radGridClickedRowIndex').value = rowIndex;
                if (value == 'delete' && !confirm('Remove this report from the portal?')) return false;
                __doPostBack('$$RadMenuReport_' + value, 'true');
                return false;
            }
            function OnClientClose() { location.href = location.pathname; }
        </script>
    </telerik:RadCodeBlock>
    <input type="hidden" id="radGridClickedRowIndex" name="radGridClickedRowIndex" value="0" />
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedRoleID" runat="server" />
    <asp:HiddenField ID="HiddenFieldClassID" runat="server" />
    <asp:HiddenField ID="HiddenFieldCurrentUser" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <telerik:RadToolBar ID="RadToolBarReports" runat="server" OnButtonClick="RadToolBarReports_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Link Report" Value="Add" />
            <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadDataGridReports" runat="server" AutoGenerateColumns="false" AllowSorting="true" AllowFilteringByColumn="true" OnNeedDataSource="RadDataGridReports_NeedDataSource" OnItemCommand="RadDataGridReports_ItemCommand">
        <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No reports are linked to the portal.">
            <Columns>
                <telerik:GridBoundColumn DataField="ID" HeaderText="ID" UniqueName="ID" DataType="System.Int32" />
                <telerik:GridButtonColumn DataTextField="Name" HeaderText="Name" UniqueName="Name" CommandName="Open" />
                <telerik:GridBoundColumn DataField="Path" HeaderText="Path" UniqueName="Path" />
                <telerik:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" />
                <telerik:GridTemplateColumn UniqueName="Actions" AllowFiltering="false">
                    <ItemTemplate>
                        <a href="#" onclick='<%# "return RadMenuReport_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"run\");" %>'>Run</a>
                        <a href="#" onclick='<%# "return RadMenuReport_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"permissions\");" %>'>Permissions</a>
                        <a href="#" onclick='<%# "return RadMenuReport_Action(" + Eval("ID") + "," + Container.ItemIndex + ",\"delete\");" %>'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuReport" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Run" Value="run" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
