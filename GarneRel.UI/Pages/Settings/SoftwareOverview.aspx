<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SoftwareOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SoftwareOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelSoftwareOverview" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelSoftwareOverview" runat="server" LoadingPanelID="RadAjaxLoadingPanelSoftwareOverview">
        <telerik:RadToolBar ID="RadToolBarSoftwareSettings" runat="server" />
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageSoftware" OnTabClick="RadTabStripGeneral_TabClick">
            <Tabs>
                <telerik:RadTab Text="Software Sources" Value="source" />
                <telerik:RadTab Text="Package Source" Value="replicate" />
                <telerik:RadTab Text="Platforms" Value="cpu" />
                <telerik:RadTab Text="Languages" Value="languages" />
                <telerik:RadTab Text="Software Order" Value="sworder" />
                <telerik:RadTab Text="Software Order Linking" Value="sworderlinking" />
                <telerik:RadTab Text="Software Order Localization" Value="localization" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPageSoftware" runat="server" OnPageViewCreated="RadMultiPageSoftware_PageViewCreated">
            <telerik:RadPageView ID="RagPageViewSource" runat="server" ContentUrl="~/Pages/Settings/packageshares.aspx" />
            <telerik:RadPageView ID="RadPageViewReplicate" runat="server" ContentUrl="~/Pages/Settings/Software.aspx" />
            <telerik:RadPageView ID="RadPageViewPlatforms" runat="server" ContentUrl="~/Pages/Settings/Platforms.aspx" />
            <telerik:RadPageView ID="RadPageViewLanguages" runat="server" ContentUrl="~/Pages/Settings/Folder.aspx" />
            <telerik:RadPageView ID="RadPageViewSWOrder" runat="server" ContentUrl="~/Pages/Settings/SoftwareOrder.aspx" />
            <telerik:RadPageView ID="RadPageViewSWOrderLinking" runat="server" ContentUrl="~/Pages/Software_Order/LinkedDepartments.aspx" />
            <telerik:RadPageView ID="RadPageViewSWOrderLocalization" runat="server" ContentUrl="~/Pages/Settings/SoftwareOrder_StringEditor.aspx" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
