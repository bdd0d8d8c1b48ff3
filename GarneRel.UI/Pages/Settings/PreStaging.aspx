<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PreStaging.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Commence" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <p><asp:Label ID="LabelCommenceDesc" runat="server" Text="Computers that start from the network without being registered in the portal (pre-staging)." /></p>
    <p><asp:Label ID="LabelAutonamingDesc" runat="server" Text="Automatic naming:" /></p>
    <asp:RadioButtonList ID="RadioButtonListAutonaming" runat="server">
        <asp:ListItem Text="Prefix followed by the MAC address" Value="PrefixMAC" />
        <asp:ListItem Text="No automatic naming" Value="NoAuto" />
    </asp:RadioButtonList>
    <p><asp:Label ID="LabelAutonamingDesc2" runat="server" Text="With a prefix the computer is named after its MAC address, for example PXE001122334455." /></p>
    <asp:Label ID="LabelPrefix" runat="server" Text="Prefix" />
    <telerik:RadTextBox ID="RadTextBoxPrefix" runat="server" />
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
</asp:Content>
