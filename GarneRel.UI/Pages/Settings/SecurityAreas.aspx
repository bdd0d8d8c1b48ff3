<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SecurityAreas.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SecurityAreas" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:HiddenField ID="HiddenFieldSecurityGroupID" runat="server" />
    <telerik:RadSplitter ID="RadSplitterSecView" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneSecViewListUpper1" runat="server">
            <telerik:RadToolBar ID="RadToolBarUpper" runat="server">
                <Items>
                    <telerik:RadToolBarButton Text="RadComboBoxSecurityGroupsButton">
                        <ItemTemplate>
                            Security group:
                            <telerik:RadComboBox ID="RadComboBoxSecurityGroups" runat="server" AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="RadComboBoxSecurityGroups_SelectedIndexChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="-- select a security group --" Value="" />
                                </Items>
                            </telerik:RadComboBox>
                            <telerik:RadToolTip ID="RadToolTipGroup" runat="server" Text="Select a security group to view and change its rights." />
                            <telerik:RadButton ID="RadComboBoxSecurityGroupsButtonSaveButton" runat="server" Text="Save" OnClick="RadComboBoxSecurityGroupsButtonSaveButton_Click" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                </Items>
            </telerik:RadToolBar>
        </telerik:RadPane>
        <telerik:RadPane ID="RadPaneSecViewListUpper" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelUpper" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelUpper" runat="server" LoadingPanelID="RadAjaxLoadingPanelUpper">
                <table>
                    <tr>
                        <td>
                            <h3>Page areas</h3>
                            <telerik:RadTreeView ID="RadTreeViewAreas" runat="server" CheckBoxes="true" />
                        </td>
                        <td>
                            <h3>Deployment</h3>
                            <table>
                                <tr><td>Allow targeting built-in collections</td><td><asp:CheckBox ID="CheckBoxAllowBuiltInCollectionTargeting" runat="server" /></td></tr>
                                <tr><td>Allow Active Directory deployment</td><td><asp:CheckBox ID="CheckBoxAllowADDeployment" runat="server" /></td></tr>
                                <tr><td>Allow server deployment</td><td><asp:CheckBox ID="CheckBoxAllowServerDeployment" runat="server" /></td></tr>
                                <tr><td>Limit software items per deployment</td><td><asp:CheckBox ID="CheckBoxLimitPackages" runat="server" />
                                    <asp:Label ID="LabelMaxSoftwareItems" runat="server" Text="Maximum" />
                                    <telerik:RadNumericTextBox ID="RadNumericTextBoxPackageAmount" runat="server" MinValue="0" NumberFormat-DecimalDigits="0" /></td></tr>
                                <tr><td>Limit resources per deployment</td><td><asp:CheckBox ID="CheckBoxLimitResources" runat="server" />
                                    <asp:Label ID="LabelDeploymentResourceAmount" runat="server" Text="Maximum" />
                                    <telerik:RadNumericTextBox ID="RadNumericTextBoxResourceAmount" runat="server" MinValue="0" NumberFormat-DecimalDigits="0" /></td></tr>
                                <tr><td>Warn above a number of resources</td><td><asp:CheckBox ID="CheckBoxResourceThreshold" runat="server" />
                                    <asp:Label ID="LabelResourceWarningThreshold" runat="server" Text="Threshold" />
                                    <telerik:RadNumericTextBox ID="RadNumericTextBoxResourceThreshold" runat="server" MinValue="0" NumberFormat-DecimalDigits="0" /></td></tr>
                            </table>
                        </td>
                    </tr>
                </table>
            </telerik:RadAjaxPanel>
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplibarSecArea" runat="server" />
        <telerik:RadPane ID="RadPaneSecViewLower" runat="server">
            <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelLower" runat="server" />
            <telerik:RadAjaxPanel ID="RadAjaxPanelLower" runat="server" LoadingPanelID="RadAjaxLoadingPanelLower">
                <telerik:RadToolBar ID="RadToolBarGlobalRights" runat="server">
                    <Items>
                        <telerik:RadToolBarButton Text="Class rights" PostBack="false" />
                    </Items>
                </telerik:RadToolBar>
                <telerik:RadGrid ID="RadGridSecurity" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridSecurity_NeedDataSource" OnItemDataBound="RadGridSecurity_ItemDataBound">
                    <MasterTableView>
                        <Columns>
                            <telerik:GridBoundColumn DataField="SystemClassID" UniqueName="SystemClassID" Display="false" />
                            <telerik:GridBoundColumn DataField="SystemClassName" HeaderText="Class" UniqueName="SystemClassName" />
                            <telerik:GridTemplateColumn HeaderText="View" UniqueName="perm_1">
                                <ItemTemplate> <asp:CheckBox ID="chk_1" runat="server" Visible="false" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridTemplateColumn HeaderText="Create" UniqueName="perm_2">
                                <ItemTemplate> <asp:CheckBox ID="chk_2" runat="server" Visible="false" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridTemplateColumn HeaderText="Modify" UniqueName="perm_4">
                                <ItemTemplate> <asp:CheckBox ID="chk_4" runat="server" Visible="false" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridTemplateColumn HeaderText="Delete" UniqueName="perm_8">
                                <ItemTemplate> <asp:CheckBox ID="chk_8" runat="server" Visible="false" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridTemplateColumn HeaderText="Manage" UniqueName="perm_16">
                                <ItemTemplate> <asp:CheckBox ID="chk_16" runat="server" Visible="false" /></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridTemplateColumn UniqueName="Empty" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
            </telerik:RadAjaxPanel>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
