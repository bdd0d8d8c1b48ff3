<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SoftwareOrder.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SoftwareOrder" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function openTestMail() { radopen("<%= ResolveUrl("~/Pages/Settings/SendTestMail.aspx") %>", "SendTestMail"); return false; }
        </script>
    </telerik:RadCodeBlock>
    <table>
        <tr><td>Currency</td><td><asp:TextBox ID="TextBoxCurrency" runat="server" /> <asp:CheckBox ID="CheckBoxCurrencyPrefixed" runat="server" Text="Show before the price" /></td></tr>
        <tr><td>Administrator e-mail</td><td><asp:TextBox ID="TextBoxAdministratorEmail" runat="server" Width="250px" /></td></tr>
        <tr><td>System e-mail (sender)</td><td><asp:TextBox ID="TextBoxSystemEmail" runat="server" Width="250px" /></td></tr>
        <tr><td>Send mails</td><td><asp:CheckBox ID="CheckBoxUseMail" runat="server" /></td></tr>
        <tr><td>Request mail subject</td><td><asp:TextBox ID="TextBoxRequestMailSubject" runat="server" Width="250px" /></td></tr>
        <tr><td>Status mail subject</td><td><asp:TextBox ID="TextBoxStatusMailSubject" runat="server" Width="250px" /></td></tr>
    </table>
    <asp:Label ID="LabelInformation" runat="server" Text="Mails are sent through the SMTP server of the general settings." />
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <a href="#" onclick="return openTestMail();">Send a test mail</a>
</asp:Content>
