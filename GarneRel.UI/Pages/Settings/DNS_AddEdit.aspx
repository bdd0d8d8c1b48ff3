<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DNS_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DNS_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td><asp:Label ID="LabelName" runat="server" Text="DNS server" /></td><td><telerik:RadTextBox ID="RadTextBoxServerName" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelDomain" runat="server" Text="Domain name" /></td><td><telerik:RadTextBox ID="RadTextBoxDomain" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelUserGrup" runat="server" Text="Administrator account" /></td><td><telerik:RadTextBox ID="RadTextBoxAdmin" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelPassword" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="RadTextBoxPassword" runat="server" TextMode="Password" Width="250px" />
            <asp:HiddenField ID="HiddenFieldPass" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</asp:Content>
