<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="GarneRel.UI.Pages.Groups.DepartmentGroups_AddEdit" MasterPageFile="~/Dialog.Master" %>
<%@ Register TagPrefix="garnerel" Namespace="GarneRel.UI.Controls" Assembly="GarneRel.UI" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadScriptBlock1" runat="server">
        <script type="text/javascript">
            // Called after a postback with the group type and the height the filter needs.
            function SetSizeByComboType(type, height) {
                var w = GetRadWindow();
                if (w && type == 'filter') w.setSize(1024, height + 400);
            }
        </script>
    </telerik:RadCodeBlock>
    <input type="hidden" id="nameValue" runat="server" />
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <table>
        <tr>
            <td>Name</td>
            <td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LabelTypeDesc" runat="server" Text="Members from" /></td>
            <td>
                <telerik:RadComboBox ID="RadComboBoxType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxType_SelectedIndexChanged">
                    <Items>
                        <telerik:RadComboBoxItem Text="Filter on portal computers" Value="filter" />
                        <telerik:RadComboBoxItem Text="Configuration Manager collection" Value="collection" />
                    </Items>
                </telerik:RadComboBox>
            </td>
        </tr>
        <tr id="rowCollectionDesc" runat="server">
            <td colspan="2"><asp:Label ID="LabelCollDesc" runat="server" Text="The computers of the selected collection are the members of the group." /></td>
        </tr>
        <tr id="rowCollection" runat="server">
            <td colspan="2">
                <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
                <telerik:RadTreeView ID="RadTreeViewCollection" runat="server" OnNodeDataBound="RadTreeViewCollection_NodeDataBound" />
            </td>
        </tr>
        <tr id="rowCollectionSpace" runat="server"><td colspan="2">&nbsp;</td></tr>
        <tr id="rowFilterDesc" runat="server">
            <td colspan="2"><asp:Label ID="LabelFilterDesc" runat="server" Text="The portal computers that match the filter are the members of the group." /></td>
        </tr>
        <tr id="rowFilter" runat="server">
            <td colspan="2">
                <telerik:RadFilter ID="RadFilter1" runat="server" FilterContainerID="RadGridComputers" ShowApplyButton="false" OnItemCommand="RadFilter1_ItemCommand">
                    <FieldEditors>
                        <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="Domain" DisplayName="Domain" DataType="System.String" />
                        <telerik:RadFilterTextFieldEditor FieldName="SiteCode" DisplayName="Site Code" DataType="System.String" />
                        <garnerel:RadFilterDropDownEditor FieldName="Number" DisplayName="Number" DataType="System.Int64" DefaultFilterFunction="Between" />
                        <telerik:RadFilterBooleanFieldEditor FieldName="InConfigMgr" DisplayName="In Configuration Manager" />
                    </FieldEditors>
                </telerik:RadFilter>
            </td>
        </tr>
        <tr id="rowPreviewButton" runat="server">
            <td id="tdPreviewButton" runat="server" colspan="2"><telerik:RadButton ID="RadButtonPreview" runat="server" Text="Preview" OnClick="RadButtonPreview_Click" /></td>
        </tr>
    </table>
    <telerik:RadGrid ID="RadGridComputers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnNeedDataSource="RadGridComputers_NeedDataSource" OnItemCommand="RadGridComputers_ItemCommand">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                <telerik:GridBoundColumn DataField="SiteCode" UniqueName="SiteCode" HeaderText="Site Code" />
                <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" />
</asp:Content>
