<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Packages.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Packages" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelPackages" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanelPackages" runat="server">
        <telerik:RadTabStrip ID="RadTabStripGeneral" runat="server" MultiPageID="RadMultiPagePackages">
            <Tabs>
                <telerik:RadTab Text="Package" Value="package" />
                <telerik:RadTab Text="Program" Value="program" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RadMultiPagePackages" runat="server">
            <telerik:RadPageView ID="RagPageViewPackage" runat="server" />
            <telerik:RadPageView ID="RadPageViewProgram" runat="server" />
        </telerik:RadMultiPage>
    </telerik:RadAjaxPanel>
</asp:Content>
