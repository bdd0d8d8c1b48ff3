<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UDA_Edit.aspx.cs" Inherits="GarneRel.UI.Pages.UDA.UDA_Edit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlockUDA" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelUDAEdit" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelUDAEdit" runat="server" LoadingPanelID="RadAjaLoadingPanelUDAEdit">
        <h3><asp:Label ID="LabelHeaderPrefix" runat="server" /></h3>
        <telerik:RadSearchBox ID="RadSearchBoxResources" runat="server" EmptyMessage="Search" OnSearch="RadSearchBoxResources_Search" />
        <telerik:RadButton ID="RadButtonAdd" runat="server" Text="Add" OnClick="RadButtonAdd_Click" />
        <telerik:RadGrid ID="RadGridUDA" runat="server" AutoGenerateColumns="false" OnItemCommand="RadGridUDA_ItemCommand">
            <MasterTableView DataKeyNames="ResourceID">
                <Columns>
                    <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                    <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                    <telerik:GridBoundColumn DataField="AffinityType" UniqueName="AffinityType" HeaderText="Affinity Type" />
                    <telerik:GridButtonColumn CommandName="Delete" UniqueName="DeleteColumn" Text="Remove" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </telerik:RadAjaxPanel>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
