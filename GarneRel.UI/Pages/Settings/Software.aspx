<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Software.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Software" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Package source folder</td>
            <td><asp:DropDownList ID="DropDownListPackageSourceFolder" runat="server">
                <asp:ListItem Text="Windows" Value="Windows" />
                <asp:ListItem Text="Pkg" Value="Pkg" />
            </asp:DropDownList></td></tr>
        <tr><td>Package settings file</td>
            <td><asp:DropDownList ID="DropDownListPackageSettingsFilename" runat="server">
                <asp:ListItem Text="Package.xml" Value="Package.xml" />
                <asp:ListItem Text="wrapper.xml" Value="wrapper.xml" />
                <asp:ListItem Text="packagewrapper.xml" Value="packagewrapper.xml" />
            </asp:DropDownList></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
