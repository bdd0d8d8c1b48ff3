<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Permissions.aspx.cs" Inherits="GarneRel.UI.Dialogs.Permissions" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:HiddenField ID="HiddenFieldSecurityGroupID" runat="server" />
    <asp:Label ID="LabelObjectName" runat="server" />
    <telerik:RadGrid ID="RadGridSecGroups" runat="server" AutoGenerateColumns="false">
        <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No security groups.">
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="GroupID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Security Group" UniqueName="Name" />
                <telerik:GridTemplateColumn UniqueName="perm_1" HeaderText="view" Display="false">
                    <ItemTemplate>
                        <asp:CheckBox ID="Permission_1" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="perm_2" HeaderText="create" Display="false">
                    <ItemTemplate>
                        <asp:CheckBox ID="Permission_2" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="perm_4" HeaderText="modify" Display="false">
                    <ItemTemplate>
                        <asp:CheckBox ID="Permission_4" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="perm_8" HeaderText="delete" Display="false">
                    <ItemTemplate>
                        <asp:CheckBox ID="Permission_8" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="perm_16" HeaderText="manage" Display="false">
                    <ItemTemplate>
                        <asp:CheckBox ID="Permission_16" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButton1" runat="server" Text="Cancel" OnClick="RadButton1_Click" />
</asp:Content>
