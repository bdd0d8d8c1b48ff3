<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RemoteTools_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.RemoteTools_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <p><asp:Label ID="LabelDescription" runat="server" Text="An external tool is a web address that the computer list opens." /></p>
    <table>
        <tr><td><asp:Label ID="LabelName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextName" runat="server" Width="350px" /></td></tr>
        <tr><td><asp:Label ID="LabelCommandLine" runat="server" Text="URL" /></td><td><telerik:RadTextBox ID="RadTextBoxUrl" runat="server" Width="350px" />
            <telerik:RadMenu ID="RadMenuVars" runat="server" /></td></tr>
        <tr><td></td><td><asp:CheckBox ID="WebsiteCheck" runat="server" Text="Open in a browser tab" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
