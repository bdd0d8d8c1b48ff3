<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OSDNumberSerie_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.OSDNumberSerie_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Name</td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="250px" /></td></tr>
        <tr><td>Start number</td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxStart" runat="server" MinValue="0" NumberFormat-DecimalDigits="0" AutoPostBack="true" OnTextChanged="StartNumber_NumberChanged" /></td></tr>
        <tr><td>End number</td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxEnd" runat="server" MinValue="0" NumberFormat-DecimalDigits="0" /></td></tr>
        <tr><td>Description</td><td><telerik:RadTextBox ID="RadTextBoxDescription" runat="server" TextMode="MultiLine" Width="250px" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
