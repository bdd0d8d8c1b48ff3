<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SystemClass.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SystemClass" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <script type="text/javascript">
        function OnClientClose(sender, args) { refresh(); }
    </script>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add System Class" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="Alias" HeaderText="Alias" UniqueName="Alias" />
                <telerik:GridBoundColumn DataField="ClassPermissions" HeaderText="Class" UniqueName="ClassPermissions" />
                <telerik:GridBoundColumn DataField="InstancePermissions" HeaderText="Instance" UniqueName="InstancePermissions" />
                <telerik:GridBoundColumn DataField="PagePermissions" HeaderText="Page" UniqueName="PagePermissions" />
                <telerik:GridButtonColumn CommandName="Permissions" Text="Permissions" UniqueName="Permissions" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
