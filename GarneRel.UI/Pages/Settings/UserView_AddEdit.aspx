<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UserView_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.UserView_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxyUserViewAddEdit" runat="server" />
    <telerik:RadPersistenceManager ID="RadPersistenceManagerUserView" runat="server">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridUsers" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <table>
        <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadFilter ID="RadFilterQueryBuilder" runat="server" FilterContainerID="RadGridUsers" ShowApplyButton="false">
        <FieldEditors>
            <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" />
            <telerik:RadFilterTextFieldEditor FieldName="FullName" DisplayName="Full Name" />
            <telerik:RadFilterTextFieldEditor FieldName="UniqueName" DisplayName="Unique Name" />
            <telerik:RadFilterTextFieldEditor FieldName="Domain" DisplayName="Domain" />
            <telerik:RadFilterTextFieldEditor FieldName="Mail" DisplayName="E-mail" />
        </FieldEditors>
    </telerik:RadFilter>
    <telerik:RadToolBar ID="RadToolBarUser" runat="server" OnButtonClick="RadToolBarUser_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Apply filter" Value="filter" />
            <telerik:RadToolBarButton Text="RadComboboxColumnsButton" Value="columns">
                <ItemTemplate>
                    Columns: <telerik:RadComboBox ID="RadComboboxColumns" runat="server" CheckBoxes="true" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelUsers" runat="server" />
    <telerik:RadGrid ID="RadGridUsers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnNeedDataSource="RadGridUsers_NeedDataSource">
        <MasterTableView DataKeyNames="Name">
            <Columns>
                <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                <telerik:GridBoundColumn DataField="FullName" UniqueName="FullName" HeaderText="Full Name" />
                <telerik:GridBoundColumn DataField="UniqueName" UniqueName="UniqueName" HeaderText="Unique Name" />
                <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                <telerik:GridBoundColumn DataField="Mail" UniqueName="Mail" HeaderText="E-mail" />
                <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
