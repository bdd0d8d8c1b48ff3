<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SecurityGroup_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SecurityGroup_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td><asp:Label ID="LabelName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="250px" /></td></tr>
        <tr><td><asp:Label ID="LabelRole" runat="server" Text="Member (user or group)" /></td>
            <td><telerik:RadComboBox ID="RadComboBoxLogins" runat="server" AllowCustomText="true" EnableLoadOnDemand="true" ItemsPerRequest="10" OnItemsRequested="RadComboBoxRoles_ItemsRequested" />
                <telerik:RadButton ID="RadButtonAddRole" runat="server" Text="Add" OnClick="RadButtonAddRole_Click" /></td></tr>
        <tr><td>Members</td><td><telerik:RadListBox ID="RadListBoxRoles" runat="server" Width="250px" Height="150px" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
