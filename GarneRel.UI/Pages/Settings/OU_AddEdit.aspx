<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OU_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OU_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            // Opens the AD browser for the chosen domain, by its ID; the path clicked there comes back through the session.
            function showRadwindowAdbrowser(domain) {
                var ids = {<% foreach (GarneRel.Core.DAL.DomainItem d in GarneRel.Core.DAL.Domain.GetAll()) { %>"<%= HttpUtility.JavaScriptStringEncode(d.Name) %>": <%= d.Id %>, <% } %>};
                radopen("/Pages/Settings/ADBrowser.aspx?id=" + ids[domain], "RadwindowAdbrowser");
            }
            function OnAdBrowserClose(sender, args) { __doPostBack("", ""); }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadWindowManager ID="RadWindowManagerOU" runat="server">
        <Windows>
            <telerik:RadWindow ID="RadwindowAdbrowser" runat="server" Title="AD browser" Width="450px" Height="660px" Modal="true" OnClientClose="OnAdBrowserClose" />
        </Windows>
    </telerik:RadWindowManager>
    <asp:Label ID="LabelID" runat="server" Visible="false" />
    <table>
        <tr><td><asp:Label ID="LabelOUName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
        <tr><td><asp:Label ID="LabelDomain" runat="server" Text="Domain" /></td><td><telerik:RadComboBox ID="RadComboBoxDomain" runat="server" />
            <telerik:RadButton ID="RadTextBoxBrowse" runat="server" Text="Browse" OnClick="RadButtonBrowse_Click" /></td></tr>
        <tr><td><asp:Label ID="LabelLDAP" runat="server" Text="LDAP path" /></td><td><telerik:RadTextBox ID="RadTextBoxLDAPPath" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</asp:Content>
