<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SystemPage.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SystemPage" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <script type="text/javascript">
        function OnClientClose(sender, args) { refresh(); }
    </script>
    <telerik:RadToolBar ID="RadToolBarUpper" runat="server" OnButtonClick="RadToolBarUpper_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="New page" Value="newpage" />
            <telerik:RadToolBarButton Text="RadComboBoxSecurityGroupsButton" Value="securitygroups">
                <ItemTemplate>
                    Security group:
                    <telerik:RadComboBox ID="RadComboBoxSecurityGroups" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxSecurityGroups_SelectedIndexChanged" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
            <telerik:RadToolBarButton Text="Save page permissions" Value="savesec" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand"
        OnItemDataBound="RadGridDefault_ItemDataBound" OnItemCreated="RadGridDefault_ItemCreated" OnColumnCreated="RadGridDefault_ColumnCreated">
        <MasterTableView DataKeyNames="ID" CommandItemDisplay="Top">
            <CommandItemSettings ShowAddNewRecordButton="true" AddNewRecordText="Add System Page" ShowRefreshButton="false" />
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                <telerik:GridTemplateColumn HeaderText="Title" UniqueName="Title">
                    <ItemTemplate><asp:Image ID="ImageIcon" runat="server" /> <asp:Label ID="LabelTitle" runat="server" /> <asp:Image ID="ImageWarning" runat="server" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="Alias" HeaderText="Alias" UniqueName="Alias" />
                <telerik:GridBoundColumn DataField="SysFile" HeaderText="File" UniqueName="SysFile" />
                <telerik:GridBoundColumn DataField="ParentPageId" HeaderText="Parent" UniqueName="ParentPageId" />
                <telerik:GridTemplateColumn HeaderText="Class" UniqueName="Class" />
                <telerik:GridBoundColumn DataField="Description" UniqueName="Description" Display="false" />
                <telerik:GridTemplateColumn HeaderText="View" UniqueName="View">
                    <ItemTemplate><asp:CheckBox ID="chkViewPermissions" runat="server" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridButtonColumn CommandName="Permissions" Text="Permissions" UniqueName="Permissions" />
                <telerik:GridButtonColumn CommandName="Edit" Text="Edit" UniqueName="Edit" />
                <telerik:GridButtonColumn CommandName="Delete" Text="Delete" UniqueName="Delete" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
