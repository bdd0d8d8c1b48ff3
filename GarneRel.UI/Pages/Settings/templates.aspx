<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="templates.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Templates" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function menuAction(id, value) {
                document.getElementById("<%= HiddenFieldSelectedID.ClientID %>").value = id;
                __doPostBack("$$RadMenuTemplates_" + value, "true");
                return false;
            }
            function OnClientClose(sender, args) { refresh(); }
        </script>
    </telerik:RadCodeBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedID" runat="server" />
    <telerik:RadToolBar ID="RadToolBarTemplates" runat="server" OnButtonClick="RadToolBarTemplates_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="New Package Template" Value="packagetemplate" />
            <telerik:RadToolBarButton Text="New Application Template" Value="applicationtemplate" />
            <telerik:RadToolBarButton Text="New OSD Task Sequence Template" Value="tstemplate" />
            <telerik:RadToolBarButton Text="New Package Deployment Template" Value="packagedeploymenttemplate" />
            <telerik:RadToolBarButton Text="New Application Deployment Template" Value="applicationdeploymenttemplate" />
            <telerik:RadToolBarButton Text="New Task Sequence Deployment Template" Value="tsdeploymenttemplate" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="ListID">
            <Columns>
                <telerik:GridBoundColumn DataField="ListId" HeaderText="List ID" UniqueName="ListID" Display="false" AllowFiltering="false" />
                <telerik:GridBoundColumn DataField="TemplateId" HeaderText="ID" UniqueName="TemplateID" AllowFiltering="false" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="Type" />
                <telerik:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" />
                <telerik:GridTemplateColumn UniqueName="Actions" AllowFiltering="false">
                    <ItemTemplate>
                        <a href="#" onclick='return menuAction("<%# Eval("ListId") %>", "edit");'>Edit</a>
                        <a href="#" onclick='return menuAction("<%# Eval("ListId") %>", "permissions");'>Permissions</a>
                        <a href="#" onclick='return menuAction("<%# Eval("ListId") %>", "delete");'>Delete</a>
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuTemplates" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Edit" Value="edit" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" />
            <telerik:RadMenuItem Text="Delete" Value="delete" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
