<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.List" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockOrder" runat="server">
        <script type="text/javascript">
            // The order dialog reports back here when it closes: the list is read again.
            function OnClientClose(sender, args) { __doPostBack('', 'refresh'); }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadToolBar ID="RadToolBar1" runat="server" OnButtonClick="RadToolBar1_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="LabelApproverNameButton">
                <ItemTemplate><asp:Label ID="LabelApproverName" runat="server" Text="Approver:" /></ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="RadComboBoxApproversButton">
                <ItemTemplate>
                    <telerik:RadComboBox ID="RadComboBoxApprovers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxApprovers_SelectedIndexChanged" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
            <telerik:RadToolBarButton Text="Export to Excel" Value="Export" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true"
        OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No orders are waiting for this approver.">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="Order" SortExpression="Id" />
                <telerik:GridBoundColumn DataField="Packagename" UniqueName="PackageName" HeaderText="Software" SortExpression="Packagename" />
                <telerik:GridBoundColumn DataField="UserName" UniqueName="UserName" HeaderText="User" SortExpression="UserName" />
                <telerik:GridBoundColumn DataField="ComputerName" UniqueName="ComputerName" HeaderText="Computer" SortExpression="ComputerName" />
                <telerik:GridBoundColumn DataField="CreatedDate" UniqueName="CreatedDate" HeaderText="Ordered" SortExpression="CreatedDate" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                <telerik:GridBoundColumn DataField="Status" UniqueName="Status" HeaderText="Status" />
                <telerik:GridButtonColumn CommandName="View" Text="View" UniqueName="View" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
