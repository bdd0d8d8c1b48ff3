<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SystemClass_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SystemClass_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>ID</td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td>Name</td><td><asp:TextBox ID="TextBoxName" runat="server" Width="250px" /></td></tr>
        <tr><td>Alias</td><td><asp:TextBox ID="TextBoxAlias" runat="server" Width="250px" /></td></tr>
        <tr><td>Class permissions</td><td><asp:TextBox ID="TextBoxClassPermissions" runat="server" />
            <asp:ImageButton ID="ImageButtonClassPermissionFlag" runat="server" AlternateText="..." CommandName="class" OnCommand="ImageButtonPermissionFlag_Command" /></td></tr>
        <tr><td>Instance permissions</td><td><asp:TextBox ID="TextBoxInstancePermissions" runat="server" />
            <asp:ImageButton ID="ImageButtonInstancePermissionFlag" runat="server" AlternateText="..." CommandName="instance" OnCommand="ImageButtonPermissionFlag_Command" /></td></tr>
        <tr><td>Page permissions</td><td><asp:TextBox ID="TextBoxPagePermissions" runat="server" />
            <asp:ImageButton ID="ImageButtonPagePermissionFlag" runat="server" AlternateText="..." CommandName="page" OnCommand="ImageButtonPermissionFlag_Command" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
