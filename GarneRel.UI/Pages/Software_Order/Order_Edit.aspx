<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order_Edit.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.Order_Edit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Order</td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td>User</td><td><asp:Label ID="LabelUserName" runat="server" /></td></tr>
        <tr><td>Computer</td><td><asp:Label ID="LabelComputerName" runat="server" /></td></tr>
        <tr><td>Software</td><td><asp:Label ID="LabelApprover" runat="server" /></td></tr>
        <tr><td>Ordered</td><td><asp:Label ID="LabelOrderDate" runat="server" /></td></tr>
        <tr><td>Status</td><td><asp:Label ID="LabelStatus" runat="server" /></td></tr>
        <tr><td>Next approver</td><td><asp:Label ID="LabelNextApprover" runat="server" /></td></tr>
    </table>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false"
        OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="Id">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="Line" />
                <telerik:GridBoundColumn DataField="Rank" UniqueName="Rank" HeaderText="Rank" />
                <telerik:GridTemplateColumn UniqueName="Approver" HeaderText="Approver" />
                <telerik:GridBoundColumn DataField="Status" UniqueName="Status" HeaderText="Status" />
                <telerik:GridBoundColumn DataField="StatusDate" UniqueName="StatusDate" HeaderText="Status date" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                <telerik:GridBoundColumn DataField="Reason" UniqueName="Reason" HeaderText="Reason" />
                <telerik:GridButtonColumn CommandName="Approve" Text="Approve" UniqueName="Approve" />
                <telerik:GridButtonColumn CommandName="Decline" Text="Decline" UniqueName="Decline" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
