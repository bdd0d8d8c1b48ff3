<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DistributionScopeUser_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DistributionScopeUser_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            // The collection browser returns "name$$path$$collectionID$$collection".
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg) return;
                var parts = arg.split('$$');
                if (parts[3] != 'collection' || !parts[2]) return;
                document.getElementById('<%= HiddenFieldCollectionName.ClientID %>').value = parts[0];
                document.getElementById('<%= HiddenFieldCollectionID.ClientID %>').value = parts[2];
                __doPostBack('', '');
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelDP" runat="server" />
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <table>
        <tr>
            <td>Name</td>
            <td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelTypeDesc" runat="server" Text="Users from" /></td>
            <td>
                <telerik:RadComboBox ID="RadComboBoxType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxType_SelectedIndexChanged">
                    <Items>
                        <telerik:RadComboBoxItem Text="Filter on portal users" Value="filter" />
                        <telerik:RadComboBoxItem Text="Configuration Manager collection" Value="collection" />
                    </Items>
                </telerik:RadComboBox>
            </td>
        </tr>
        <tr id="rowCollection" runat="server">
            <td><asp:Label ID="LabelCollDesc" runat="server" Text="Collection" /></td>
            <td>
                <asp:Label ID="LabelCollectionName" runat="server" />
                <asp:HiddenField ID="HiddenFieldCollectionName" runat="server" />
                <asp:HiddenField ID="HiddenFieldCollectionID" runat="server" OnValueChanged="HiddenFieldCollectionID_OnValueChanged" />
                <telerik:RadButton ID="RadButtonBrowseCollections" runat="server" Text="Browse" OnClick="RadButtonBrowseCollections_Click" />
                <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
            </td>
        </tr>
        <tr id="rowCollectionSpace" runat="server">
            <td>Collection ID</td>
            <td><asp:Label ID="LabelCollectionID" runat="server" /></td>
        </tr>
        <tr id="rowFilterDesc" runat="server">
            <td colspan="2"><asp:Label ID="LabelFilterDesc" runat="server" Text="The portal users that match the filter are in the scope." /></td>
        </tr>
        <tr id="rowFilter" runat="server">
            <td colspan="2">
                <telerik:RadFilter ID="RadFilter1" runat="server" FilterContainerID="RadGridUsers" ShowApplyButton="false" OnPreRender="RadFilter1_PreRender">
                    <FieldEditors>
                        <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="FullName" DisplayName="Full Name" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="Domain" DisplayName="Domain" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="Mail" DisplayName="E-mail" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="DistinguishedName" DisplayName="Distinguished Name" DataType="System.String" />
                    </FieldEditors>
                </telerik:RadFilter>
            </td>
        </tr>
    </table>
    <telerik:RadToolBar ID="RadToolBarUsers" runat="server" OnButtonClick="RadToolBarUsers_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Apply filter" Value="filter" />
            <telerik:RadToolBarButton Text="Show collection members" Value="collection" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxPanel ID="RadAjaxPanelDP" runat="server" LoadingPanelID="RadAjaxLoadingPanelDP">
        <telerik:RadGrid ID="RadGridUsers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" OnNeedDataSource="RadGridUsers_NeedDataSource">
            <MasterTableView>
                <Columns>
                    <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                    <telerik:GridBoundColumn DataField="FullName" UniqueName="FullName" HeaderText="Full Name" />
                    <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                    <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </telerik:RadAjaxPanel>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
