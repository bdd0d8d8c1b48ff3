<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Details.aspx.cs" Inherits="GarneRel.UI.Pages.Log.Details" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerLogViewDetails_Proxy" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelLogDetails" runat="server" />
    <telerik:RadGrid ID="RadGridLogDetails" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridLogDetails_NeedDataSource" OnItemDataBound="RadGridLogDetails_ItemDataBound">
        <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No events for this thread.">
            <Columns>
                <telerik:GridBoundColumn DataField="ID" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="CreatedDate" HeaderText="Date" UniqueName="CreatedDate" />
                <telerik:GridBoundColumn DataField="Level" HeaderText="Level" UniqueName="Level" />
                <telerik:GridBoundColumn DataField="Message" HeaderText="Message" UniqueName="Message" />
                <telerik:GridBoundColumn DataField="Username" HeaderText="User" UniqueName="Username" />
                <telerik:GridBoundColumn DataField="ThreadFunction" HeaderText="Function" UniqueName="ThreadFunction" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
