<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewInfo.aspx.cs" Inherits="GarneRel.UI.Pages.Common.ViewInfo" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:HiddenField ID="netbiosname" runat="server" />
    <asp:HiddenField ID="computername" runat="server" />
    <asp:HiddenField ID="sccmserver" runat="server" />
    <asp:HiddenField ID="reportingurl" runat="server" />
    <table>
        <tr><td>Computer name</td><td><asp:Label ID="LabelComputerName" runat="server" /></td></tr>
        <tr><td>IP address</td><td><asp:Label ID="LabelIPAddress" runat="server" /></td></tr>
        <tr><td>User name</td><td><asp:Label ID="LabelUserName" runat="server" /></td></tr>
        <tr><td>Status</td><td><asp:Label ID="Status" runat="server" /></td></tr>
    </table>
    <asp:Button ID="PingComputer" runat="server" Text="Ping" />
    <asp:Button ID="ComputerDetails" runat="server" Text="Computer Details" />
    <input type="button" id="ButtonComputerDetails" runat="server" value="Details Report" />
    <div id="Div1" runat="server">
        Display
        <asp:DropDownList ID="DropDownListDisplay" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListDisplay_SelectedIndexChanged" />
        <asp:DataGrid ID="DatagridInstalledSoftware" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundColumn DataField="DisplayName0" HeaderText="Name" />
                <asp:BoundColumn DataField="Version0" HeaderText="Version" />
                <asp:BoundColumn DataField="TimeStamp" HeaderText="Installed" />
                <asp:BoundColumn DataField="status" HeaderText="Status" />
                <asp:BoundColumn DataField="description" HeaderText="Description" />
            </Columns>
        </asp:DataGrid>
    </div>
</asp:Content>
