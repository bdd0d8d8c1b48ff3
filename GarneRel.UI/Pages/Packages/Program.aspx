<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Program.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Program" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="LabelSelectPackage" runat="server" Text="Package (type to search)" /></td><td>
            <telerik:RadComboBox ID="RadComboBox1" runat="server" EnableLoadOnDemand="true" AutoPostBack="true" Width="300px"
                OnItemsRequested="RadComboBox1_ItemsRequested" OnSelectedIndexChanged="RadComboBox1_SelectedIndexChanged"
                OnItemDataBound="RadComboBox1_ItemDataBound" OnDataBound="RadComboBox1_DataBound" /></td></tr>
        <tr><td><asp:Label ID="LabelSelectedPackage" runat="server" Text="Selected package" /></td><td><asp:Label ID="LabelPackageName" runat="server" /></td></tr>
        <tr><td><asp:Label ID="Label2" runat="server" Text="Program name" /></td><td><asp:TextBox ID="TextBoxProgramName" runat="server" /></td></tr>
    </table>
    <asp:CheckBox ID="CheckBoxKeepOpen" runat="server" Text="Keep this window open" />
    <p>
        <telerik:RadButton ID="RadButtonCreate" runat="server" Text="Create" OnClick="RadButtonCreate_Click" />
        <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
    </p>
</asp:Content>
