<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewPatch.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.NewPatch" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="packageShareLabel" runat="server" Text="Package share" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListPackageShares" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListPackageShares_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="vendorLabel" runat="server" Text="Vendor" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListVendors" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListVendors_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="nameLabel" runat="server" Text="Application" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListPackages" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListPackages_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="versionLabel" runat="server" Text="Version" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListPackageVersions" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListPackageVersions_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="platformLabel" runat="server" Text="Platform" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListPlatform" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListPlatform_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="languageLabel" runat="server" Text="Language" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListLanguageAndCountry" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListLanguageAndCountry_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="ReleaseLabel" runat="server" Text="Release" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListRelease" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadDropDownListRelease_SelectedIndexChanged" /></td></tr>
        <tr><td>Current patch</td>
            <td><telerik:RadComboBox ID="RadDropDownListPatch" runat="server" OnSelectedIndexChanged="RadDropDownListPatch_SelectedIndexChanged" /> <asp:Label ID="LabelPatch" runat="server" /></td></tr>
    </table>
    <asp:CheckBox ID="CheckBoxKeepOpen" runat="server" Text="Keep open" />
    <telerik:RadButton ID="RadButtonCreate" runat="server" Text="Create" OnClick="RadButtonCreate_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
