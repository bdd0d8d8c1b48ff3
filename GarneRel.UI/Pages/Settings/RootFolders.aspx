<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RootFolders.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.RootFolders" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockRootFolders" runat="server">
        <script type="text/javascript">
            function OnClientClose(sender, args) { refresh(); }
        </script>
    </telerik:RadCodeBlock>
    <p><asp:Label ID="LabelFolder" runat="server" Text="Root folders" /></p>
    <table>
        <tr><td><asp:Label ID="LabelOSImageRoot" runat="server" Text="OS image root folder" /></td>
            <td><telerik:RadTextBox ID="RadTextBoxOSImageRootFolder" runat="server" Width="300px" ReadOnly="true" />
                <telerik:RadButton ID="RadButtonOSImageRootFolder" runat="server" Text="Browse" OnClick="RadButtonOSImageRootFolder_Click" />
                <asp:HiddenField ID="HiddenFieldOSDRoot" runat="server" /></td></tr>
    </table>
    <p><asp:Label ID="LabelRootCols" runat="server" Text="Limiting collections" /></p>
    <table>
        <tr><td><asp:Label ID="LabelDeviceLimitCol" runat="server" Text="Device limiting collection" /></td>
            <td><telerik:RadTextBox ID="RadTextBoxDeviceLimitingCollection" runat="server" Width="300px" ReadOnly="true" />
                <telerik:RadButton ID="RadButtonBrowseDevLimit" runat="server" Text="Browse" OnClick="RadButtonBrowseDevLimit_Click" />
                <asp:HiddenField ID="HiddenFieldDeviceLimitingCollectionID" runat="server" /></td></tr>
        <tr><td><asp:Label ID="LabelUserLimitCol" runat="server" Text="User limiting collection" /></td>
            <td><telerik:RadTextBox ID="RadTextBoxUserLimitingCollection" runat="server" Width="300px" ReadOnly="true" />
                <telerik:RadButton ID="RadButtonUserLimitingCollection" runat="server" Text="Browse" OnClick="RadButtonUserLimitingCollection_Click" />
                <asp:HiddenField ID="HiddenFieldUserLimitingCollectionID" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
