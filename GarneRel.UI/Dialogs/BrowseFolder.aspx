<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BrowseFolder.aspx.cs" Inherits="GarneRel.UI.Dialogs.BrowseFolder" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
    <p><asp:Label ID="LabelCollDesc" runat="server" Text="Choose a folder or a collection" /></p>
    <telerik:RadTreeView ID="RadTreeViewCollection" runat="server" OnNodeExpand="RadTreeViewCollection_NodeExpand" Height="360px" />
    <p>
        <telerik:RadButton ID="RadButtonSave" runat="server" Text="OK" OnClick="RadButtonSave_Click" />
        <telerik:RadButton ID="RadButtonClose" runat="server" Text="Cancel" OnClick="RadButtonClose_Click" />
    </p>
</asp:Content>
