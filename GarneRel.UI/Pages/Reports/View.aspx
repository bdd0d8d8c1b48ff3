<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="GarneRel.UI.Pages.Reports.View" MasterPageFile="~/Dialog.Master" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <rsweb:ReportViewer ID="ReportViewerCM" runat="server" Width="100%" Height="700px" />
</asp:Content>
