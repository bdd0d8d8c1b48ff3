<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SoftwareView_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SoftwareView_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxySoftwareViewAddEdit" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerSoftwareView" runat="server">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridSoftware" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <table>
        <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadFilter ID="RadFilterQueryBuilder" runat="server" FilterContainerID="RadGridSoftware" ShowApplyButton="false">
        <FieldEditors>
            <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" />
            <telerik:RadFilterTextFieldEditor FieldName="PackageTypeIdFormatted" DisplayName="Type" />
            <telerik:RadFilterTextFieldEditor FieldName="PackageId" DisplayName="Package ID" />
            <telerik:RadFilterTextFieldEditor FieldName="Manufacturer" DisplayName="Manufacturer" />
            <telerik:RadFilterTextFieldEditor FieldName="Version" DisplayName="Version" />
            <telerik:RadFilterTextFieldEditor FieldName="Owner" DisplayName="Owner" />
        </FieldEditors>
    </telerik:RadFilter>
    <telerik:RadToolBar ID="RadToolBarSoftware" runat="server" OnButtonClick="RadToolBarSoftware_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Apply filter" Value="filter" />
            <telerik:RadToolBarButton Text="RadComboboxColumnsButton" Value="columns">
                <ItemTemplate>
                    Columns: <telerik:RadComboBox ID="RadComboboxColumns" runat="server" CheckBoxes="true" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelSoftware" runat="server" />
    <telerik:RadGrid ID="RadGridSoftware" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnNeedDataSource="RadGridSoftware_NeedDataSource">
        <MasterTableView DataKeyNames="Name">
            <Columns>
                <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                <telerik:GridBoundColumn UniqueName="PackageTypeIdFormatted" DataField="PackageTypeIdFormatted" HeaderText="Type" />
                <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageId" HeaderText="Package ID" />
                <telerik:GridBoundColumn UniqueName="Manufacturer" DataField="Manufacturer" HeaderText="Manufacturer" />
                <telerik:GridBoundColumn UniqueName="Version" DataField="Version" HeaderText="Version" />
                <telerik:GridBoundColumn UniqueName="Owner" DataField="Owner" HeaderText="Owner" />
                <telerik:GridBoundColumn UniqueName="DPCount" DataField="DPCount" HeaderText="Distribution Points" />
                <telerik:GridCheckBoxColumn UniqueName="SoftwareOrder" DataField="SoftwareOrder" HeaderText="Software Order" />
                <telerik:GridCheckBoxColumn UniqueName="IsExpired" DataField="IsExpired" HeaderText="Retired" />
                <telerik:GridBoundColumn UniqueName="CI_ID" DataField="CI_ID" HeaderText="CI ID" Display="false" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
