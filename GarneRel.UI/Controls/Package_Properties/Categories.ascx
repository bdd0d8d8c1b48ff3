<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Categories.ascx.cs" Inherits="GarneRel.UI.Controls.Package_Properties.Categories" %>
<p><asp:Label ID="LabelPackageCatDesc" runat="server" Text="Categories of the software" /></p>
<telerik:RadListBox ID="RadListBoxSourceCategories" runat="server" AllowTransfer="true" TransferToID="RadListBoxDestinationCategories" Width="220px" />
<telerik:RadListBox ID="RadListBoxDestinationCategories" runat="server" Width="220px" />
<telerik:RadListBox ID="RadListBoxSourceOS" runat="server" Visible="false" />
<telerik:RadListBox ID="RadListBoxDestinationOS" runat="server" Visible="false" />
