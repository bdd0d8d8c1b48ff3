<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConfigMgr.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ConfigMgr" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/SLQLogin.ascx" TagPrefix="uc" TagName="SLQLogin" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <p><asp:Label ID="LabelConfigDesc" runat="server" Text="The Configuration Manager site server the portal connects to." /></p>
    <table>
        <tr><td>Site server</td><td><asp:TextBox ID="TextBoxSCCMServer" runat="server" Width="250px" />
            <telerik:RadButton ID="RadButtonInfo" runat="server" Text="Site information" OnClick="RadButtonInfo_Click" /></td></tr>
        <tr><td><asp:Label ID="LabelMembershipRules" runat="server" Text="Queries" /></td><td>
            <telerik:RadComboBox ID="RadComboBoxQueryType" runat="server">
                <Items>
                    <telerik:RadComboBoxItem Text="WQL queries through the SMS Provider" Value="WQL" />
                    <telerik:RadComboBoxItem Text="Direct queries on the site database" Value="Direct" />
                </Items>
            </telerik:RadComboBox></td></tr>
        <tr><td>Use role-based administration</td><td><asp:CheckBox ID="CheckBoxUserRBAC" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelCustomRBACAccount" runat="server" Text="Custom RBAC account" /></td><td><telerik:RadTextBox ID="RadTextBoxCustomRBACAccount" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelADQuery" runat="server" Text="Query AD groups every" /></td><td>
            <telerik:RadMaskedTextBox ID="RadMaskedTextBoxInterval" runat="server" Mask="###" Width="60px" />
            <telerik:RadComboBox ID="RadComboBoxInterval" runat="server">
                <Items>
                    <telerik:RadComboBoxItem Text="Minutes" Value="minutes" />
                    <telerik:RadComboBoxItem Text="Hours" Value="hours" />
                    <telerik:RadComboBoxItem Text="Days" Value="days" />
                </Items>
            </telerik:RadComboBox></td></tr>
    </table>
    <uc:SLQLogin ID="SLQLogin1" runat="server" />
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
