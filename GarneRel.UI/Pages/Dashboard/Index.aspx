<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Index.aspx.cs" Inherits="GarneRel.UI.Pages.Dashboard.Index" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
</asp:Content>
