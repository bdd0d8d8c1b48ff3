<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddApprover.aspx.cs" Inherits="GarneRel.UI.Pages.Software_Order.AddApprover" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <table>
        <tr><td>Approver (DOMAIN\user)</td><td><telerik:RadSearchBox ID="RadSearchBoxPrimaryUser" runat="server" Width="250px" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonValidate" runat="server" Text="Validate" OnClick="RadButtonValidate_Click" />
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
