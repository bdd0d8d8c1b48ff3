<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Category.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Category" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) { refresh(); }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="Id" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Category" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="ParentCategoryId" HeaderText="Parent ID" UniqueName="ParentCategoryId" />
                <telerik:GridCheckBoxColumn HeaderText="Import by default" UniqueName="ImportDefault" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" ConfirmText="Delete this category?" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
