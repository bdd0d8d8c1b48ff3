<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Tasks.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.Tasks" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td><asp:Label ID="ComboLabel" runat="server" Text="Task" /></td>
            <td><telerik:RadComboBox ID="ComboBox_TaskType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ComboBox_TaskType_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="label_TaskInfoPCs" runat="server" /></td>
            <td><telerik:RadNumericTextBox ID="textBox_RadNumericPCs" runat="server" MinValue="1" NumberFormat-DecimalDigits="0" />
                <telerik:RadComboBox ID="ComboBox_TimeValuesPCs" runat="server" /></td></tr>
        <tr id="trMergeSMBIOS" runat="server"><td>Merge MDT computers by SMBIOS GUID</td><td><asp:CheckBox ID="CheckBoxMergeSMBIOS" runat="server" /></td></tr>
        <tr id="trClearMAC" runat="server"><td>Clear the MAC address on an SMBIOS GUID merge</td><td><asp:CheckBox ID="CheckBoxClearMAC" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="button_SaveChanges" runat="server" Text="Save changes" OnClick="buttonSaveChangesClick" />
</asp:Content>
