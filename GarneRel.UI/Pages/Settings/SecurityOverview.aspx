<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SecurityOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SecurityOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelSecurityOverview" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelSecurityOverview" runat="server" LoadingPanelID="RadAjaxLoadingPanelSecurityOverview">
        <telerik:RadToolBar ID="RadToolBarSecuritySettings" runat="server" />
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageSecurity">
            <Tabs>
                <telerik:RadTab Text="Deployment Scopes" Value="scopes" />
                <telerik:RadTab Text="Security Groups" Value="groups" />
                <telerik:RadTab Text="Security Rights" Value="rights" />
                <telerik:RadTab Text="System Administrators" Value="globaladmin" />
                <telerik:RadTab Text="System Pages" Value="systempages" />
                <telerik:RadTab Text="System Classes" Value="systemclasses" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPageSecurity" runat="server">
            <telerik:RadPageView ID="RadPageViewScopes" runat="server" ContentUrl="~/Pages/Settings/DistributionScope.aspx" />
            <telerik:RadPageView ID="RadPageViewGroups" runat="server" ContentUrl="~/Pages/Settings/SecurityGroup.aspx" />
            <telerik:RadPageView ID="RadPageViewArea" runat="server" ContentUrl="~/Pages/Settings/SecurityAreas.aspx" />
            <telerik:RadPageView ID="RadPageViewGlobaladmin" runat="server" ContentUrl="~/Pages/Settings/Security.aspx" />
            <telerik:RadPageView ID="RadPageViewSystemPages" runat="server" ContentUrl="~/Pages/Settings/SystemPage.aspx" />
            <telerik:RadPageView ID="RadPageViewSystemClasses" runat="server" ContentUrl="~/Pages/Settings/SystemClass.aspx" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
