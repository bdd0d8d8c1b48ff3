<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Reporting.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Reporting" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/SLQLogin.ascx" TagPrefix="uc" TagName="SLQLogin" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <p><asp:Label ID="LabelReportDesc" runat="server" Text="The Reporting Services server the portal shows its reports from." /></p>
    <table>
        <tr><td><asp:Label ID="LabelReportingServer" runat="server" Text="Report server URL" /></td><td><telerik:RadTextBox ID="RadTextBoxReportingURL" runat="server" Width="350px" /></td></tr>
        <tr><td><asp:Label ID="LabelCredentials" runat="server" Text="Credentials" /></td><td>
            <asp:RadioButtonList ID="RadioButtonListCredentials" runat="server">
                <asp:ListItem Text="The application pool account (IIS)" Value="IIS" />
                <asp:ListItem Text="A custom account" Value="Custom" />
            </asp:RadioButtonList></td></tr>
        <tr><td><asp:Label ID="LabelReportingAccount" runat="server" Text="Account" /></td><td><telerik:RadTextBox ID="RadTextBoxReportingUserName" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelReportingPassword" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="RadTextBoxReportingPwd" runat="server" TextMode="Password" />
            <asp:HiddenField ID="HiddenField1" runat="server" /></td></tr>
    </table>
    <p><asp:Label ID="LabelSQLProp" runat="server" Text="The report server database:" /></p>
    <uc:SLQLogin ID="SLQLogin1" runat="server" />
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
