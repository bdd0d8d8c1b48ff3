<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AssignMetaDataComputer.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.AssignMetaDataComputer" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/MetaDataView.ascx" TagPrefix="uc" TagName="MetaDataView" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <telerik:RadSplitter ID="metaSplitter" runat="server">
        <telerik:RadPane ID="metaPaneMenu" runat="server">
            <telerik:RadTreeView ID="RadTreeViewMenu" runat="server" OnNodeClick="RadTreeViewMenu_NodeClick" />
        </telerik:RadPane>
        <telerik:RadSplitBar ID="metaSplitBarLeft" runat="server" />
        <telerik:RadPane ID="metaPaneContent" runat="server">
            <uc:MetaDataView ID="MetaDataView1" runat="server" />
        </telerik:RadPane>
    </telerik:RadSplitter>
    <telerik:RadToolBar ID="RadToolBarResourcesFooter" runat="server" OnButtonClick="RadToolBarResourcesFooter_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Save values" CommandArgument="saveall" />
            <telerik:RadToolBarButton Text="Add computer" CommandArgument="addcomputer" />
        </Items>
    </telerik:RadToolBar>
</asp:Content>
