<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AssignMetaDataRole.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.AssignMetaDataRole" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/MetaDataView.ascx" TagPrefix="uc" TagName="MetaDataView" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <table id="otherTable" runat="server">
        <tr>
            <td>
                <telerik:RadSplitter ID="metaSplitter" runat="server">
                    <telerik:RadPane ID="metaPaneMenu" runat="server">
                        <telerik:RadTreeView ID="RadTreeViewMenu" runat="server" OnNodeClick="RadTreeViewMenu_NodeClick" />
                    </telerik:RadPane>
                    <telerik:RadSplitBar ID="metaSplitBarLeft" runat="server" />
                    <telerik:RadPane ID="metaPaneContent" runat="server">
                        <uc:MetaDataView ID="MetaDataView1" runat="server" />
                    </telerik:RadPane>
                </telerik:RadSplitter>
            </td>
        </tr>
    </table>
    <telerik:RadToolBar ID="RadToolBarResourcesFooter" runat="server" OnButtonClick="RadToolBarResourcesFooter_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Value="CheckBox1">
                <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" Text="Use the values for all computers" /></ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="Save values" CommandArgument="saveall" />
            <telerik:RadToolBarButton Text="Save packages" CommandArgument="savepackages" />
            <telerik:RadToolBarButton>
                <ItemTemplate><telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="CloseWindow" /></ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
</asp:Content>
