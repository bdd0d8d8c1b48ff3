<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Clone.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.Clone" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlockClone" runat="server">
        <script type="text/javascript">
            function closeOnSuccess() { RadClose(); }
        </script>
    </telerik:RadScriptBlock>
    <table>
        <tr>
            <td style="vertical-align:top">
                <asp:Label ID="LabelSource" runat="server" Text="Source computer" />
                <telerik:RadComboBox ID="RadComboBoxSource" runat="server" EnableLoadOnDemand="true" ShowMoreResultsBox="true" AutoPostBack="true"
                    OnItemsRequested="RadComboBoxSource_ItemsRequested" OnSelectedIndexChanged="RadComboBoxSource_SelectedIndexChanged" />
                <p><asp:Label ID="LabelSourcePackages" runat="server" Text="Software of the source computer" /></p>
                <telerik:RadGrid ID="RadGridSourcePackages" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridSourcePackages_NeedDataSource">
                    <MasterTableView NoMasterRecordsText="No software deployments.">
                        <Columns>
                            <telerik:GridBoundColumn UniqueName="PackageName" DataField="PackageName" HeaderText="Software" />
                            <telerik:GridBoundColumn UniqueName="ProgramName" DataField="ProgramName" HeaderText="Program" />
                            <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" HeaderText="Collection" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
            </td>
            <td style="vertical-align:top">
                <asp:Label ID="LabelDestination" runat="server" Text="Destination computer" />
                <telerik:RadComboBox ID="RadComboBoxDestination" runat="server" EnableLoadOnDemand="true" ShowMoreResultsBox="true" AutoPostBack="true"
                    OnItemsRequested="RadComboBoxDestination_ItemsRequested" OnSelectedIndexChanged="RadComboBoxDestination_SelectedIndexChanged" />
                <p><asp:Label ID="LabelDestinationPackages" runat="server" Text="Software of the destination computer" /></p>
                <telerik:RadGrid ID="RadGridDestinationPackages" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDestinationPackages_NeedDataSource">
                    <MasterTableView NoMasterRecordsText="No software deployments.">
                        <Columns>
                            <telerik:GridTemplateColumn UniqueName="Keep">
                                <HeaderTemplate><asp:CheckBox ID="CheckBoxCheckAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxCheckAll_CheckChanged" /></HeaderTemplate>
                                <ItemTemplate><asp:CheckBox ID="CheckBoxPackage" runat="server" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridBoundColumn UniqueName="PackageName" DataField="PackageName" HeaderText="Software" />
                            <telerik:GridBoundColumn UniqueName="ProgramName" DataField="ProgramName" HeaderText="Program" />
                            <telerik:GridBoundColumn UniqueName="CollectionID" DataField="CollectionID" HeaderText="Collection ID" />
                            <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" HeaderText="Collection" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
                <asp:Button ID="ButtonAppend" runat="server" Text="Keep the checked software" OnClick="ButtonAppend_Click" />
            </td>
        </tr>
    </table>
    <p><asp:Label ID="LabelMergedPackages" runat="server" Text="Software the destination computer will get" /></p>
    <telerik:RadGrid ID="RadGridNewPackages" runat="server" AutoGenerateColumns="false"
        OnNeedDataSource="RadGridNewPackages_NeedDataSource" OnItemDataBound="RadGridNewPackages_ItemDataBound" OnItemCommand="RadGridNewPackages_ItemCommand">
        <MasterTableView NoMasterRecordsText="No software to clone.">
            <Columns>
                <telerik:GridButtonColumn UniqueName="Remove" CommandName="remove" ButtonType="ImageButton" ImageUrl="/gfx/icons/16x16/delete_16.png" Text="Remove" />
                <telerik:GridBoundColumn UniqueName="PackageName" DataField="PackageName" HeaderText="Software" />
                <telerik:GridBoundColumn UniqueName="ProgramName" DataField="ProgramName" HeaderText="Program" />
                <telerik:GridBoundColumn UniqueName="CollectionID" DataField="CollectionID" HeaderText="Collection ID" />
                <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" HeaderText="Collection" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonClone" runat="server" Text="Clone" OnClick="RadButtonClone_Click" />
</asp:Content>
