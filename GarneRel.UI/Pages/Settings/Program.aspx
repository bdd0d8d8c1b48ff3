<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Program.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Program" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><th></th><th>Program name</th><th>Command line</th><th>Program flags</th></tr>
        <tr><td>Install</td><td><asp:TextBox ID="TextBoxInstallProgramName" runat="server" /></td><td><asp:TextBox ID="TextBoxInstallCommandline" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxInstallProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonInstallProgramFlag" runat="server" AlternateText="..." CommandName="install" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
        <tr><td>Reinstall</td><td><asp:TextBox ID="TextboxReinstallProgramName" runat="server" /></td><td><asp:TextBox ID="TextBoxReinstallCommandline" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxReinstallProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonReinstallProgramFlag" runat="server" AlternateText="..." CommandName="reinstall" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
        <tr><td>Uninstall</td><td><asp:TextBox ID="TextBoxUninstallProgramName" runat="server" /></td><td><asp:TextBox ID="TextBoxUninstallCommandline" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxUninstallProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonUninstallProgramFlag" runat="server" AlternateText="..." CommandName="uninstall" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
        <tr><td>Repair</td><td><asp:TextBox ID="TextBoxRepairProgramName" runat="server" /></td><td><asp:TextBox ID="TextBoxRepairCommandLine" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxRepairProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonRepairProgramFlag" runat="server" AlternateText="..." CommandName="repair" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
        <tr><td>Patch</td><td><asp:TextBox ID="TextBoxPatchProgramName" runat="server" /></td><td><asp:TextBox ID="TextBoxPatchCommandLine" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxPatchProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonPatchProgramFlag" runat="server" AlternateText="..." CommandName="patch" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
        <tr><td>Custom</td><td></td><td><asp:TextBox ID="TextBoxCustomCommandLine" runat="server" Width="350px" /></td>
            <td><asp:TextBox ID="TextBoxCustomProgramFlag" runat="server" /> <asp:ImageButton ID="ImageButtonCustomProgramFlag" runat="server" AlternateText="..." CommandName="custom" OnCommand="ImageButtonProgramFlag_Command" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
