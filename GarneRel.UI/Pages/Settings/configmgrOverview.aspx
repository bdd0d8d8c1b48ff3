<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="configmgrOverview.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.configmgrOverview" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPageCM">
        <Tabs>
            <telerik:RadTab Text="General" Value="general" />
            <telerik:RadTab Text="Reporting" Value="reporting" />
            <telerik:RadTab Text="Templates" Value="publishingprofiles" />
            <telerik:RadTab Text="Sites" Value="sites" />
            <telerik:RadTab Text="Maintenance Windows" Value="servicewindows" />
            <telerik:RadTab Text="Packages" Value="packages" />
            <telerik:RadTab Text="Programs" Value="programs" />
            <telerik:RadTab Text="Task Sequences" Value="ts" />
        </Tabs>
    </telerik:RadTabStrip>
    <telerik:RadMultiPage ID="RadMultiPageCM" runat="server">
        <telerik:RadPageView ID="RadPageViewGeneral" runat="server" ContentUrl="~/Pages/Settings/ConfigMgr.aspx" />
        <telerik:RadPageView ID="RadPageViewReporting" runat="server" ContentUrl="~/Pages/Settings/Reporting.aspx" />
        <telerik:RadPageView ID="RadPageViewTemplates" runat="server" ContentUrl="~/Pages/Settings/templates.aspx" />
        <telerik:RadPageView ID="RadPageViewSites" runat="server" ContentUrl="~/Pages/Settings/Sites.aspx" />
        <telerik:RadPageView ID="RadPageViewServiceWindows" runat="server" ContentUrl="~/Pages/ServiceWindow/collection.aspx" />
        <telerik:RadPageView ID="RadPageViewPackages" runat="server" ContentUrl="~/Pages/Settings/package.aspx" />
        <telerik:RadPageView ID="RadPageViewPrograms" runat="server" ContentUrl="~/Pages/Settings/Program.aspx" />
        <telerik:RadPageView ID="RadPageViewTS" runat="server" ContentUrl="~/Pages/Settings/TaskSequence.aspx" />
    </telerik:RadMultiPage>
</asp:Content>
