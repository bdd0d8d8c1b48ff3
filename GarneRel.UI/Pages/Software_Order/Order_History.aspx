<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order_History.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.History" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true"
        OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No handled orders.">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="Order" SortExpression="Id" />
                <telerik:GridBoundColumn DataField="Packagename" UniqueName="PackageName" HeaderText="Software" SortExpression="Packagename" />
                <telerik:GridBoundColumn DataField="UserName" UniqueName="UserName" HeaderText="User" SortExpression="UserName" />
                <telerik:GridBoundColumn DataField="ComputerName" UniqueName="ComputerName" HeaderText="Computer" SortExpression="ComputerName" />
                <telerik:GridBoundColumn DataField="CreatedDate" UniqueName="CreatedDate" HeaderText="Ordered" SortExpression="CreatedDate" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                <telerik:GridBoundColumn DataField="StatusDate" UniqueName="StatusDate" HeaderText="Handled" SortExpression="StatusDate" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                <telerik:GridTemplateColumn UniqueName="Packages" HeaderText="Approval steps" />
                <telerik:GridTemplateColumn UniqueName="Validated" Display="false" />
                <telerik:GridBoundColumn DataField="Deleted" UniqueName="Deleted" Display="false" />
                <telerik:GridBoundColumn DataField="Status" UniqueName="Status" HeaderText="Status" SortExpression="Status" />
                <telerik:GridButtonColumn CommandName="View" Text="View" UniqueName="View" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
