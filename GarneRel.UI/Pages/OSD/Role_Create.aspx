<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Role_Create.aspx.cs" Inherits="GarneRel.UI.Pages.OSD.Role_Create" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <asp:Label ID="LabelName" runat="server" Text="Role name" AssociatedControlID="RadTextBoxRoleName" />
    <telerik:RadTextBox ID="RadTextBoxRoleName" runat="server" />
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
