<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TaskSequence.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.TaskSequence" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Default manufacturer</td><td><asp:TextBox ID="TextBoxDefaultManufacturer" runat="server" Width="250px" /></td></tr>
        <tr><td>Name prefix</td><td><asp:TextBox ID="TextBoxPreFix" runat="server" Width="250px" /></td></tr>
        <tr><td>Program flags</td><td><asp:TextBox ID="TextBoxProgramFlags" runat="server" /></td></tr>
        <tr><td>Advertisement flags</td><td><asp:TextBox ID="TextBoxAdvertisementFlags" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
