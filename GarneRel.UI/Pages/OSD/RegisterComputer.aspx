<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RegisterComputer.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.RegisterComputer" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <input type="hidden" id="prefixValueID" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td>
            <td><telerik:RadTextBox ID="RadTextBoxName" runat="server" /></td>
        </tr>
        <tr>
            <td>Identify by</td>
            <td>
                <asp:RadioButtonList ID="RadioButtonListIDType" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="RadioButtonListIDType_SelectedIndexChanged">
                    <asp:ListItem Value="mac" Text="MAC Address" Selected="True" />
                    <asp:ListItem Value="smbios" Text="BIOS GUID" />
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td></td>
            <td>
                <telerik:RadMaskedTextBox ID="RadTextBoxMAC" runat="server" OnLoad="RadTextBoxMAC_Load" />
                <telerik:RadMaskedTextBox ID="RadMaskedTextUUID" runat="server" Visible="false" OnLoad="RadMaskedTextUUID_Load" />
            </td>
        </tr>
    </table>
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
