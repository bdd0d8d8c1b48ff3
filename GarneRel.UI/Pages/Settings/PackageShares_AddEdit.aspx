<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PackageShares_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.PackageShares_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Name</td><td><asp:TextBox ID="TextBoxName" runat="server" Width="300px" /></td></tr>
        <tr><td>UNC path</td><td><asp:TextBox ID="TextBoxPath" runat="server" Width="300px" /></td></tr>
        <tr><td>Default share for new packages</td><td><asp:CheckBox ID="CheckBoxDefaultCreateShare" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="OK" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</asp:Content>
