<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Folder_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Folder_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Language</td><td><asp:TextBox ID="TextBoxLanguage" runat="server" Width="250px" /></td></tr>
        <tr><td>Default language</td><td><asp:CheckBox ID="CheckBoxDefaultLanguage" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonAddLanguageAndCountry" runat="server" Text="OK" OnClick="ButtonAddLanguageAndCountry_Click" />
    <asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</asp:Content>
