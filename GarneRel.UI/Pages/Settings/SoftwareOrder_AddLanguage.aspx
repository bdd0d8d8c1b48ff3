<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SoftwareOrder_AddLanguage.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SoftwareOrder_AddLanguage" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:Label ID="LabelDesc" runat="server" Text="Choose the language to localize the Software Order strings in." />
    <table>
        <tr><td><asp:Label ID="LabelLanguage" runat="server" Text="Language" /></td><td><telerik:RadComboBox ID="RadComboBoxLanguages" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="Add" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
