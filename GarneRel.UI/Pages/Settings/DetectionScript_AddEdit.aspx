<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DetectionScript_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DetectionScript_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="LabelScript" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
        <tr><td><asp:Label ID="LabelScriptType" runat="server" Text="Script type" /></td><td><telerik:RadComboBox ID="RadComboBoxScriptType" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelOwner" runat="server" Text="Owner" /></td><td><telerik:RadTextBox ID="RadTextBoxOwner" runat="server" Width="300px" /></td></tr>
        <tr><td><asp:Label ID="LabelContents" runat="server" Text="Script" /></td><td><telerik:RadEditor ID="RadEditorScript" runat="server" Width="600px" Height="400px" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
