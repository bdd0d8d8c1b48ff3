<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="License.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.License" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server">
        <script type="text/javascript">
            function redirectToDashboard() { (window.top || window).location.href = "/Pages/Dashboard/Index.aspx"; }
        </script>
    </telerik:RadCodeBlock>
    <table>
        <tr><td>License key</td><td><telerik:RadTextBox ID="RadTextBoxLicense" runat="server" Width="300px" />
            <telerik:RadButton ID="ButtonValidate" runat="server" Text="Validate" OnClick="ButtonValidate_Click" /></td></tr>
        <tr><td>Valid from</td><td><asp:Label ID="LabelValidFrom" runat="server" /></td></tr>
        <tr><td>Valid to</td><td><asp:Label ID="LabelValidTo" runat="server" /></td></tr>
        <tr><td>Type</td><td><asp:Label ID="LabelType" runat="server" /></td></tr>
        <tr><td>Client access licenses</td><td><asp:Label ID="LabelCAL" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
