<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="General.ascx.cs" Inherits="GarneRel.UI.Controls.Package_Properties.General" %>
<table>
    <tr><td><asp:Label ID="LabelName" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" ReadOnly="true" Width="300px" /></td></tr>
    <tr><td><asp:Label ID="LabelTypeDesc" runat="server" Text="Type" /></td><td><asp:Label ID="LabelType" runat="server" /></td></tr>
    <tr><td><asp:Label ID="LabelOwner" runat="server" Text="Owner" /></td><td><telerik:RadTextBox ID="RadTextBoxOwner" runat="server" Width="300px" /></td></tr>
    <tr><td><asp:Label ID="LabelDesc" runat="server" Text="Description" /></td><td><telerik:RadTextBox ID="RadTextBoxPackageDescription" runat="server" TextMode="MultiLine" Rows="4" Width="300px" /></td></tr>
</table>
