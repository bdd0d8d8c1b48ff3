<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Sites.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Sites" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnItemCommand="RadGridDefault_ItemCommand">
        <MasterTableView DataKeyNames="ServerName" CommandItemDisplay="Top">
            <CommandItemTemplate>
                <asp:LinkButton ID="LinkButtonSaveChanges" runat="server" Text="Save changes" />
            </CommandItemTemplate>
            <Columns>
                <telerik:GridCheckBoxColumn HeaderText="Enabled" UniqueName="enabled" />
                <telerik:GridBoundColumn DataField="SiteCode" HeaderText="Site code" UniqueName="sitecode" />
                <telerik:GridBoundColumn DataField="SiteName" HeaderText="Site name" UniqueName="sitename" />
                <telerik:GridBoundColumn DataField="ServerName" HeaderText="Site server" UniqueName="servername" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
