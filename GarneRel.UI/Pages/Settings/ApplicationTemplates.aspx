<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApplicationTemplates.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ApplicationTemplates" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <script type="text/javascript">
        function OnClientClose(sender, args) { refresh(); }
    </script>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="Id" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add Application Template" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="TemplateName" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="TemplateDescription" HeaderText="Description" UniqueName="Description" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" ConfirmText="Delete this template?" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
