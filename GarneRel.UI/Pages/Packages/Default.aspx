<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="default.2.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Default" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
</asp:Content>
