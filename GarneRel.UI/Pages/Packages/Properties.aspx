<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Properties.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Properties" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentScriptHead" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        function OnClientClose() { window.location.href = window.location.href; }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadTabStrip ID="RadTabStripProperties" runat="server" MultiPageID="RadMultiPageSupport" SelectedIndex="0" />
    <telerik:RadMultiPage ID="RadMultiPageSupport" runat="server" SelectedIndex="0" OnPageViewCreated="RadMultiPageSupport_PageViewCreated" />
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" />
</asp:Content>
