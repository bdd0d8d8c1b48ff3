<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SetUserPassword.aspx.cs" Inherits="GarneRel.UI.Pages.User.SetUserPassword" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock2" runat="server" />
    <p><asp:Label ID="LabelSetPassword" runat="server" /></p>
    <table>
        <tr>
            <td><asp:Label ID="LabelPasswordDesc" runat="server" Text="New password" AssociatedControlID="RadTextBoxPassword" /></td>
            <td><telerik:RadTextBox ID="RadTextBoxPassword" runat="server" TextMode="Password" /></td>
        </tr>
        <tr>
            <td></td>
            <td><asp:CheckBox ID="CheckBoxForceChange" runat="server" Text="User must change password at next logon" /></td>
        </tr>
    </table>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
