<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OperatingSystem_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OperatingSystem_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>ID</td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td>Name</td><td><telerik:RadTextBox ID="TextBoxName" runat="server" Width="250px" /></td></tr>
        <tr><td>Import by default</td><td><asp:CheckBox ID="CheckBoxImportDefault" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
