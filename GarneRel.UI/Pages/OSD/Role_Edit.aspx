<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Role_Edit.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Role_Edit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server" />
    <asp:Label ID="LabelName" runat="server" Text="Role name" AssociatedControlID="TextBoxName" />
    <asp:TextBox ID="TextBoxName" runat="server" />
    <telerik:RadButton ID="RadButton1" runat="server" Text="Save" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="btnCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</asp:Content>
