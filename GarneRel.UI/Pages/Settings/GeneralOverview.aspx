<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GeneralOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.GeneralOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelGeneralOverview" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelGeneralOverview" runat="server" LoadingPanelID="RadAjaxLoadingPanelGeneralOverview">
        <telerik:RadToolBar ID="RadToolBarGeneralSettings" runat="server" />
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageGeneral">
            <Tabs>
                <telerik:RadTab Text="General" Value="general" />
                <telerik:RadTab Text="Domains" Value="domains" />
                <telerik:RadTab Text="DNS" Value="dns" />
                <telerik:RadTab Text="Commence" Value="commence" />
                <telerik:RadTab Text="Views" Value="views" />
                <telerik:RadTab Text="Cache" Value="cache" />
                <telerik:RadTab Text="External Tools" Value="remotetools" />
                <telerik:RadTab Text="License" Value="license" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPageGeneral" runat="server">
            <telerik:RadPageView ID="RagPageViewGeneral" runat="server" ContentUrl="~/Pages/Settings/General.aspx" />
            <telerik:RadPageView ID="RadPageViewDomains" runat="server" ContentUrl="~/Pages/Settings/Domain.aspx" />
            <telerik:RadPageView ID="RadPageViewDNS" runat="server" ContentUrl="~/Pages/Settings/DNS.aspx" />
            <telerik:RadPageView ID="RadPageViewCommence" runat="server" ContentUrl="~/Pages/Settings/PreStaging.aspx" />
            <telerik:RadPageView ID="RadPageViewViews" runat="server" ContentUrl="~/Pages/Settings/ComputerView.aspx" />
            <telerik:RadPageView ID="RadPageViewCache" runat="server" ContentUrl="~/Pages/Settings/Cache.aspx" />
            <telerik:RadPageView ID="RadPageViewRemote" runat="server" ContentUrl="~/Pages/Settings/RemoteTools.aspx" />
            <telerik:RadPageView ID="RadPageViewLicense" runat="server" ContentUrl="~/Pages/Settings/License.aspx" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
