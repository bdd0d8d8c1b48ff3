<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Index.aspx.cs" Inherits="GarneRel.UI.Pages.Page.Index" MasterPageFile="~/MasterPage.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
</asp:Content>
