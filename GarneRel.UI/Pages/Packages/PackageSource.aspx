<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageSource.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.PackageSource" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerPackageSource_Proxy" runat="server" />
    <telerik:RadScriptBlock ID="RadScriptBlockjava" runat="server">
        <script type="text/javascript">
            function openPackageDialog(url, title) { radopen(url, title); }
        </script>
    </telerik:RadScriptBlock>
    <telerik:RadToolBar ID="RadToolBarUpper" runat="server" OnButtonClick="RadToolBarUpper_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="RadComboBoxRepositoryButton">
                <ItemTemplate>
                    <telerik:RadComboBox ID="RadComboBoxRepository" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxRepository_SelectedIndexChanged" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="New package" NavigateUrl="javascript:openPackageDialog('/new_package.aspx','New package')" />
            <telerik:RadToolBarButton Text="New release" NavigateUrl="javascript:openPackageDialog('/pages/packages/newrelease.aspx','New release')" />
            <telerik:RadToolBarButton Text="New patch" NavigateUrl="javascript:openPackageDialog('/pages/packages/newpatch.aspx','New patch')" />
            <telerik:RadToolBarButton Text="Repository content" NavigateUrl="/pages/packages/repositorycontent.aspx" />
            <telerik:RadToolBarButton IsSeparator="true" />
            <telerik:RadToolBarButton Text="Import application" Value="RadButtonImportApplication" />
            <telerik:RadToolBarButton Text="Import package" Value="RadButtonImportPackage" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadTreeView ID="RadTreeSources" runat="server" OnNodeExpand="RadTreeSources_NodeExpand" />
</asp:Content>
