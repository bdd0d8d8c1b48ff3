<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Report_Add.aspx.cs" Inherits="GarneRel.UI.Pages.Reports.Report_Add" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <asp:Label ID="labelAddReport" runat="server" Text="Select the report to link to the portal." />
    <asp:Panel ID="Panel1" runat="server">
        <telerik:RadTreeView ID="RadTreeViewSSRSReports" runat="server" OnNodeDataBound="RadTreeViewSSRSReports_NodeDataBound" />
    </asp:Panel>
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
