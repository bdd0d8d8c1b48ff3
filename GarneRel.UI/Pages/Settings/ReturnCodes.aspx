<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReturnCodes.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ReturnCodes" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) { refresh(); }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="Id" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Return Code" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Value" HeaderText="Return code" UniqueName="Value" />
                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="Type" />
                <telerik:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" ConfirmText="Delete this return code?" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
