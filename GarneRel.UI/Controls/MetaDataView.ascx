<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MetaDataView.ascx.cs" Inherits="GarneRel.UI.Controls.MetaDataView" %>
<telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelPV" runat="server" />
<telerik:RadAjaxPanel ID="RadAjaxPanelPV" runat="server" LoadingPanelID="RadAjaxLoadingPanelPV">
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCreated="RadGridDefault_ItemCreated" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView NoMasterRecordsText="No package variables.">
            <Columns>
                <telerik:GridTemplateColumn UniqueName="ClientCheckColumn">
                    <HeaderTemplate><asp:CheckBox ID="CheckAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckAll_CheckedChanged" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="Id" UniqueName="Id" Display="false" />
                <telerik:GridBoundColumn DataField="PackageName" HeaderText="Package" UniqueName="PackageName" />
                <telerik:GridBoundColumn DataField="Variable" HeaderText="Variable" UniqueName="Variable" />
                <telerik:GridTemplateColumn HeaderText="Value" UniqueName="Value">
                    <ItemTemplate> <asp:PlaceHolder ID="PlaceHolderValue" runat="server" /> </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="DefaultValue" HeaderText="Default Value" UniqueName="DefaultValue" />
                <telerik:GridBoundColumn DataField="PlatformType" HeaderText="Platform" UniqueName="PlatformType" />
                <telerik:GridBoundColumn DataField="ValueType" HeaderText="Value Type" UniqueName="ValueType" />
                <telerik:GridBoundColumn DataField="Required" HeaderText="Required" UniqueName="Required" />
                <telerik:GridButtonColumn CommandName="save" Text="Save" UniqueName="save" />
                <telerik:GridButtonColumn CommandName="delete" Text="Delete" UniqueName="delete" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</telerik:RadAjaxPanel>
<telerik:RadToolBar ID="RadToolBarFooter" runat="server" OnButtonClick="RadToolBarFooter_ButtonClick">
    <Items>
        <telerik:RadToolBarButton Text="Save all to computer" CommandName="saveall" />
    </Items>
</telerik:RadToolBar>
