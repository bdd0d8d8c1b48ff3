<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Error.aspx.cs" Inherits="GarneRel.UI.Error" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <asp:Literal ID="LiteralDescription" runat="server" />
</asp:Content>
