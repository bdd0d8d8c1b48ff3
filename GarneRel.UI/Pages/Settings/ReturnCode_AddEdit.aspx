<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReturnCode_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ReturnCode_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="LabelCode" runat="server" Text="Return code" /></td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxReturnCode" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelScriptType" runat="server" Text="Type" /></td><td><telerik:RadTextBox ID="RadTextBoxType" runat="server" Width="300px" /></td></tr>
        <tr><td><asp:Label ID="LabelDescription" runat="server" Text="Description" /></td><td><telerik:RadTextBox ID="RadTextBoxDescription" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
