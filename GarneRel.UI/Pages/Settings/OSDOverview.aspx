<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSDOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSDOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelOSDOverview" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelOSDOverview" runat="server" LoadingPanelID="RadAjaxLoadingPanelOSDOverview">
        <telerik:RadToolBar ID="RadToolBarOSDSettings" runat="server" />
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageOSD">
            <Tabs>
                <telerik:RadTab Text="General" Value="general" />
                <telerik:RadTab Text="Organizational Units" Value="ou" />
                <telerik:RadTab Text="Number Series" Value="series" />
                <telerik:RadTab Text="Naming Templates" Value="templates" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPageOSD" runat="server">
            <telerik:RadPageView ID="RagPageViewGeneral" runat="server" ContentUrl="~/Pages/Settings/OSD.aspx" />
            <telerik:RadPageView ID="RadPageViewOU" runat="server" ContentUrl="~/Pages/Settings/OU.aspx" />
            <telerik:RadPageView ID="RadPageViewSeries" runat="server" ContentUrl="~/Pages/Settings/OSDNumberSerie.aspx" />
            <telerik:RadPageView ID="RadPageViewTemplates" runat="server" ContentUrl="~/Pages/Settings/OSDTemplate.aspx" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
