<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RepositoryContent.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.RepositoryContent" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadToolBar ID="RadToolBarUpper" runat="server">
        <Items>
            <telerik:RadToolBarButton Text="RadComboBoxRepositoryButton">
                <ItemTemplate>
                    <telerik:RadComboBox ID="RadComboBoxRepository" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxRepository_SelectedIndexChanged" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <asp:UpdatePanel ID="UpdatePanelTree" runat="server">
        <ContentTemplate>
            <telerik:RadTreeView ID="RadTreeSources" runat="server" OnNodeExpand="RadTreeSources_NodeExpand" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
