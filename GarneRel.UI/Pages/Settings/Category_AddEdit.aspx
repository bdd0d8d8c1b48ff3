<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Category_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Category_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="LabelIDDesc" runat="server" Text="ID" /></td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelParent" runat="server" Text="Parent category" /></td><td><telerik:RadComboBox ID="RadComboBoxParentCategories" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelDefaultOnPub" runat="server" Text="Import by default" /></td><td><asp:CheckBox ID="CheckBoxImportDefault" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
