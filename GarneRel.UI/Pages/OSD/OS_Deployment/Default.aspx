<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
</asp:Content>
