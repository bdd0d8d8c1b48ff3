<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SiteModel.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SiteModel" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Site group</td><td><asp:TextBox ID="TextBoxSiteGroup" runat="server" /></td></tr>
        <tr><td>Site</td><td><asp:DropDownList ID="DropDownListSite" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListSite_SelectedIndexChanged" /></td></tr>
        <tr><td>Members</td><td><asp:TextBox ID="TextBoxMembers" runat="server" /></td></tr>
        <tr><td>Collection</td><td><asp:TextBox ID="TextBoxCollection" runat="server" /></td></tr>
    </table>
    <asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
