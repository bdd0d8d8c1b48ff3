<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="supersedence_addedit.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Supersedence_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockSuperSedence" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelSupersedence" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelSupersedence" runat="server">
        <p><asp:Label ID="LabelDesc" runat="server" Text="Application this application supersedes" /></p>
        <telerik:RadAutoCompleteBox ID="RadAutoCompleteBoxSupersede" runat="server" OnEntryAdded="RadAutoCompleteBoxSupersede_EntryAdded" Width="350px" />
        <p><asp:Label ID="LabelReplDesc" runat="server" Text="Deployment types to replace" /></p>
        <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false"
            OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
            <MasterTableView AutoGenerateColumns="false">
                <Columns>
                    <telerik:GridBoundColumn DataField="CI_ID" UniqueName="CI_ID" HeaderText="CI ID" />
                    <telerik:GridBoundColumn DataField="ExistingDTName" UniqueName="ExistingDTName" HeaderText="Deployment Type" />
                    <telerik:GridBoundColumn DataField="Technology" UniqueName="Technology" HeaderText="Technology" />
                    <telerik:GridTemplateColumn UniqueName="NewDT" HeaderText="Replacement Deployment Type">
                        <ItemTemplate><telerik:RadComboBox ID="RadComboBoxNewDT" runat="server" /></ItemTemplate>
                    </telerik:GridTemplateColumn>
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </telerik:RadAjaxPanel>
    <p>
        <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
        <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
    </p>
</asp:Content>
