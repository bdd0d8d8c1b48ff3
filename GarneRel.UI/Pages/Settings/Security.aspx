<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Security.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Security" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>System administrator group or user</td><td><asp:TextBox ID="TextBoxSystemAdministratorGroup" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
