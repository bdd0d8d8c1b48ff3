<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Platforms.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Platforms" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) { window.location.href = window.location.href; }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadGrid ID="RadDataGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadDataGrid_NeedDataSource" OnItemCommand="RadDataGrid_ItemCommand" OnItemDataBound="RadDataGrid_ItemDataBound">
        <MasterTableView DataKeyNames="Value" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Platform" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Value" HeaderText="Platform" UniqueName="Value" />
                <telerik:GridCheckBoxColumn HeaderText="Default" UniqueName="Default" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" ConfirmText="Delete this platform?" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
