<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SoftwareOrder.ascx.cs" Inherits="GarneRel.UI.Controls.Package_Properties.SoftwareOrder" %>
<table>
    <tr><td><asp:Label ID="LabelStateDesc" runat="server" Text="State" /></td><td><asp:Label ID="LabelState" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="CheckBoxEnableSO" runat="server" Text="Enable Software Order" AutoPostBack="true" OnCheckedChanged="CheckBoxSO_CheckedChanged" /></td></tr>
    <tr><td><asp:Label ID="LabelPriceDesc" runat="server" Text="Price per licence" /></td>
        <td><asp:Label ID="LabelCurrencyPrefix" runat="server" /> <telerik:RadTextBox ID="RadTextBoxLicensePrice" runat="server" Text="0" Width="80px" /> <asp:Label ID="LabelCurrencySuffix" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="CheckBoxEnableApprovers" runat="server" Text="Orders need approval" AutoPostBack="true" OnCheckedChanged="CheckBoxEnableApprovers_CheckedChanged" /></td></tr>
    <tr><td>Approver (user@domain or DOMAIN\user)</td>
        <td><telerik:RadSearchBox ID="RadSearchBoxPrimaryUser" runat="server" Width="250px" /> <telerik:RadButton ID="ButtonAddUser" runat="server" Text="Add user" OnClick="ButtonAddUser_Click" /></td></tr>
    <tr><td>Approver group</td>
        <td><telerik:RadComboBox ID="RadComboBoxADObject" runat="server" Width="250px" /> <telerik:RadButton ID="ButtonAddGroup" runat="server" Text="Add group" OnClick="ButtonAddGroup_Click" /></td></tr>
    <tr><td>Approvers</td><td><telerik:RadListBox ID="RadListBoxApprovers" runat="server" Width="250px" OnItemDataBound="RadListBoxApprovers_ItemDataBound" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="CheckBoxAllowreorder" runat="server" Text="Allow reorder without approval" OnCheckedChanged="CheckBoxAllowreorder_CheckedChanged" /></td></tr>
</table>
