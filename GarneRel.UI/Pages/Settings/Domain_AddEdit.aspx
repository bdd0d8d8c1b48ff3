<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Domain_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Domain_AddEdit" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Domain name (FQDN)</td><td><telerik:RadTextBox ID="RadTextBoxDomainName" runat="server" Width="250px" /></td></tr>
        <tr><td>NetBIOS domain name</td><td><telerik:RadTextBox ID="RadTextBoxNetbiosDomainName" runat="server" Width="250px" /></td></tr>
        <tr><td>Administrator account</td><td><telerik:RadTextBox ID="RadTextBoxAdmin" runat="server" Width="250px" /></td></tr>
        <tr><td>Password</td><td><telerik:RadTextBox ID="RadTextBoxPassword" runat="server" TextMode="Password" Width="250px" />
            <asp:HiddenField ID="HiddenFieldPass" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</asp:Content>
