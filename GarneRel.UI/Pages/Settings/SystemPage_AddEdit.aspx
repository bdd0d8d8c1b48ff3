<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SystemPage_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SystemPage_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>ID</td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td>System class</td><td><asp:DropDownList ID="DropDownListSystemClassId" runat="server" /></td></tr>
        <tr><td>Parent page</td><td><telerik:RadComboBox ID="DropDownListParentPageId" runat="server" Width="300px" /></td></tr>
        <tr><td>Alias</td><td><asp:TextBox ID="TextBoxAlias" runat="server" Width="300px" /></td></tr>
        <tr><td>File</td><td><asp:DropDownList ID="DropDownListSysFile" runat="server" /></td></tr>
        <tr><td>Title</td><td><asp:TextBox ID="TextBoxTitle" runat="server" Width="300px" /></td></tr>
        <tr><td>Description</td><td><asp:TextBox ID="TextBoxDescription" runat="server" TextMode="MultiLine" Width="300px" /></td></tr>
        <tr><td>Icon</td><td><asp:DropDownList ID="DropDownListIcon" runat="server" /></td></tr>
        <tr><td>Sort index</td><td><asp:TextBox ID="TextBoxSortIndex" runat="server" /></td></tr>
        <tr><td>Hidden</td><td><asp:CheckBox ID="CheckBoxHidden" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
