<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Clean.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.Clean" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function closeOnSuccess() { RadClose(); }
        </script>
    </telerik:RadScriptBlock>
    <p><asp:Label ID="LabelComputer" runat="server" Text="Computer" />
        <telerik:RadComboBox ID="RadComboBoxComputers" runat="server" EnableLoadOnDemand="true" ShowMoreResultsBox="true" AutoPostBack="true"
            OnItemsRequested="RadComboBoxComputers_ItemsRequested" OnSelectedIndexChanged="RadComboBoxComputers_SelectedIndexChanged" /></p>
    <p><asp:Label ID="LabelComputerPackages" runat="server" Text="Collection memberships to remove" /></p>
    <telerik:RadGrid ID="RadGridPackages" runat="server" AutoGenerateColumns="false"
        OnNeedDataSource="RadGridPackages_NeedDataSource" OnItemDataBound="RadGridPackages_ItemDataBound" OnItemCommand="RadGridNewPackages_ItemCommand">
        <MasterTableView NoMasterRecordsText="The computer has no software deployments.">
            <Columns>
                <telerik:GridButtonColumn UniqueName="Remove" CommandName="remove" ButtonType="ImageButton" ImageUrl="/gfx/icons/16x16/delete_16.png" Text="Remove" />
                <telerik:GridBoundColumn UniqueName="PackageName" DataField="PackageName" HeaderText="Software" />
                <telerik:GridBoundColumn UniqueName="ProgramName" DataField="ProgramName" HeaderText="Program" />
                <telerik:GridBoundColumn UniqueName="CollectionID" DataField="CollectionID" HeaderText="Collection ID" />
                <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" HeaderText="Collection" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonClean" runat="server" Text="Clean" OnClick="RadButtonClean_Click" />
</asp:Content>
