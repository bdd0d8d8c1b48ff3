<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Approver.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.Approver" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:TextBox ID="TextBoxSearchString" runat="server" />
    <asp:Button ID="ButtonSearch" runat="server" Text="Search" OnClick="ButtonSearch_Click" />
    <asp:Button ID="ButtonClearSearchField" runat="server" Text="Clear" OnClick="ButtonClearSearchField_Click" />
    <asp:CheckBox ID="CheckBoxViewAll" runat="server" Text="View all" AutoPostBack="true" OnCheckedChanged="CheckBoxViewAll_CheckedChanged" />
    <asp:DataGrid ID="DataGridOrders" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
        OnItemCommand="DataGridOrders_ItemCommand" OnItemDataBound="DataGridOrders_ItemDataBound" OnPageIndexChanged="DataGridOrders_Page">
        <Columns>
            <asp:BoundColumn DataField="Id" HeaderText="Order" />
            <asp:BoundColumn DataField="Packagename" HeaderText="Software" />
            <asp:BoundColumn DataField="UserName" HeaderText="User" />
            <asp:BoundColumn DataField="ComputerName" HeaderText="Computer" />
            <asp:BoundColumn DataField="CreatedDate" HeaderText="Ordered" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
            <asp:ButtonColumn CommandName="View" Text="View" />
        </Columns>
    </asp:DataGrid>
</asp:Content>
