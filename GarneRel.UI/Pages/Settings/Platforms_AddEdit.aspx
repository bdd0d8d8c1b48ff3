<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Platforms_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Platforms_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Platform</td><td><asp:TextBox ID="TextBoxPlatform" runat="server" Width="250px" /></td></tr>
        <tr><td>Default platform</td><td><asp:CheckBox ID="CheckBoxDefaultPlatform" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonAddPlatforms" runat="server" Text="OK" OnClick="ButtonAddPlatforms_Click" />
    <asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</asp:Content>
