<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ServiceOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ServiceOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelServiceOverview" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelServiceOverview" runat="server" LoadingPanelID="RadAjaxLoadingPanelServiceOverview">
        <telerik:RadToolBar ID="RadToolBarServiceSettings" runat="server" />
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageService">
            <Tabs>
                <telerik:RadTab Text="Registered Services" Value="services" />
                <telerik:RadTab Text="Tasks" Value="tasks" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPageService" runat="server">
            <telerik:RadPageView ID="RagPageViewServices" runat="server" ContentUrl="~/Pages/Settings/CachingServices.aspx" />
            <telerik:RadPageView ID="RadPageViewTasks" runat="server" ContentUrl="~/Pages/Settings/Tasks.aspx" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
