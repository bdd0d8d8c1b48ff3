<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FileExplorer.aspx.cs" Inherits="GarneRel.UI.Dialogs.FileExplorer" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentScript" ContentPlaceHolderID="ContentplaceholderScriptBody" runat="server">
    <script type="text/javascript">
        function OnClientItemSelected(sender, args) {
            document.getElementById('HiddenFieldFileName').value = args.get_item().get_name();
        }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadFileExplorer ID="RadFileExplorerMain" runat="server" OnClientItemSelected="OnClientItemSelected" />
    <asp:HiddenField ID="HiddenFieldFileName" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="HiddenFieldFilePath" runat="server" />
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="OK" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Cancel" OnClick="RadButtonClose_Click" />
</asp:Content>
