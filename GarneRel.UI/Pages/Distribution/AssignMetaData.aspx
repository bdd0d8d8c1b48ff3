<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AssignMetaData.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.AssignMetaData" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/MetaDataView.ascx" TagPrefix="uc" TagName="MetaDataView" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr>
            <td style="vertical-align:top"><telerik:RadTreeView ID="RadTreeViewMenu" runat="server" OnNodeClick="RadTreeViewMenu_NodeClick" /></td>
            <td style="vertical-align:top"><uc:MetaDataView ID="MetaDataView1" runat="server" /></td>
        </tr>
    </table>
    <asp:CheckBox ID="CheckBox1" runat="server" Text="Use these values for all computers" />
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
