<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SendTestMail.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SendTestMail" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td><asp:Label ID="LabelFrom" runat="server" Text="From" /></td><td><telerik:RadTextBox ID="RadTextBoxFrom" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelTo" runat="server" Text="Recipient" /></td><td><telerik:RadTextBox ID="RadTextBoxRecipient" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelSMTP" runat="server" Text="SMTP server" /></td><td><telerik:RadTextBox ID="RadTextBoxSMTP" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelPort" runat="server" Text="Port" /></td><td><telerik:RadTextBox ID="RadTextBoxPort" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelUser" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="RadTextBoxUserName" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelPassword" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="RadTextBoxPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td><asp:Label ID="LabelSubject" runat="server" Text="Subject" /></td><td><telerik:RadTextBox ID="RadTextBoxSubject" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelBody" runat="server" Text="Body" /></td><td><telerik:RadTextBox ID="RadTextBoxBody" runat="server" TextMode="MultiLine" Rows="5" Width="250px" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonSend" runat="server" Text="Send" OnClick="RadButtonSend_Click" />
</asp:Content>
