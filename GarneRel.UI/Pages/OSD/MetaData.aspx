<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MetaData.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.MetaData" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/MetaDataView.ascx" TagPrefix="uc" TagName="MetaDataView" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server" />
    <telerik:RadToolBar ID="RadToolBarHeader" runat="server" OnButtonClick="RadToolBarResourcesHeader_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="RadCheckBoxShowAllButton">
                <ItemTemplate><asp:CheckBox ID="RadCheckBoxShowAll" runat="server" Text="Show all variable definitions" AutoPostBack="true" OnCheckedChanged="RadCheckBoxShowAll_CheckedChanged" /></ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="Refresh" CommandArgument="Refresh" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelMetadata" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelMetadata" runat="server" LoadingPanelID="RadAjaxLoadingPanelMetadata">
        <uc:MetaDataView ID="MetaDataView1" runat="server" />
    </telerik:RadAjaxPanel>
    <telerik:RadToolBar ID="RadToolBarResourcesFooter" runat="server">
        <Items>
            <telerik:RadToolBarButton>
                <ItemTemplate>
                    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
                    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
</asp:Content>
