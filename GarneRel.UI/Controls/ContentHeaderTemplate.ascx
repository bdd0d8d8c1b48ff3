<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ContentHeaderTemplate.ascx.cs" Inherits="GarneRel.UI.Controls.ContentHeaderTemplate" %>
<div id="contentHeader" runat="server">
    <asp:Image ID="ImageHeaderImage" runat="server" AlternateText="" />
    <h1><asp:Label ID="LabelHeaderTitle" runat="server" /></h1>
    <p><asp:Label ID="LabelHeaderDescription" runat="server" /></p>
</div>
