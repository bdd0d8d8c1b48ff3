<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DistributionScope_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DistributionScope_AddEdit" MasterPageFile="~/Dialog.Master" %>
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
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <table>
        <tr>
            <td>Name</td>
            <td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelTypeDesc" runat="server" Text="Computers from" /></td>
            <td>
                <telerik:RadComboBox ID="RadComboBoxType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxType_SelectedIndexChanged">
                    <Items>
                        <telerik:RadComboBoxItem Text="Filter on portal computers" Value="filter" />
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
            <td colspan="2"><asp:Label ID="LabelFilterDesc" runat="server" Text="The portal computers that match the filter are in the scope." /></td>
        </tr>
        <tr id="rowFilter" runat="server">
            <td colspan="2">
                <telerik:RadFilter ID="RadFilter_v2" runat="server" FilterContainerID="RadGridComputers_v2" ShowApplyButton="false" OnItemCommand="RadFilter_v2_ItemCommand">
                    <FieldEditors>
                        <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" DataType="System.String" />
                    </FieldEditors>
                </telerik:RadFilter>
                <telerik:RadFilter ID="RadFilter_v3" runat="server" FilterContainerID="RadGridComputers_v3" ShowApplyButton="false" OnPreRender="RadFilter_v3_PreRender">
                    <FieldEditors>
                        <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="Domain" DisplayName="Domain" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="SiteCode" DisplayName="Site Code" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="OperatingSystem" DisplayName="Operating System" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="UserName" DisplayName="User Name" DataType="System.String" />
                        <telerik:RadFilterBooleanFieldEditor FieldName="InConfigMgr" DisplayName="In Configuration Manager" />
                    </FieldEditors>
                </telerik:RadFilter>
            </td>
        </tr>
        <tr id="rowPreviewButton" runat="server">
            <td id="tdPreviewButton" runat="server" colspan="2"><telerik:RadButton ID="RadButtonPreview" runat="server" Text="Preview" OnClick="RadButtonPreview_Click" /></td>
        </tr>
    </table>
    <telerik:RadGrid ID="RadGridComputers_v2" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnNeedDataSource="RadGridComputers_v2_NeedDataSource" OnItemCommand="RadGridComputers_v2_ItemCommand">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadToolBar ID="RadToolBarComputers_v3" runat="server" OnButtonClick="RadToolBarComputers_v3_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Apply filter" Value="filter" />
            <telerik:RadToolBarButton Text="Show collection members" Value="collection" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelComputers_v3" runat="server" />
    <telerik:RadGrid ID="RadGridComputers_v3" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnNeedDataSource="RadGridComputers_v3_NeedDataSource">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                <telerik:GridBoundColumn DataField="SiteCode" UniqueName="SiteCode" HeaderText="Site Code" />
                <telerik:GridBoundColumn DataField="OperatingSystem" UniqueName="OperatingSystem" HeaderText="Operating System" />
                <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                <telerik:GridBoundColumn DataField="MdtID" UniqueName="MDTID" HeaderText="MDT ID" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
