<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Program_Add.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Program_Add" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <p><asp:Label ID="LabelAddProgramDesc" runat="server" Text="Name of the new program" /></p>
    <telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="250px" />
    <p>
        <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
        <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
    </p>
</asp:Content>
