<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="new_package.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.NewPackage" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <table>
        <tr><td><asp:Label ID="packageShareLabel" runat="server" Text="Package share" /></td>
            <td><telerik:RadComboBox ID="DropDownListPackageShares" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPackageShares_SelectedIndexChanged" /></td></tr>
        <tr><td><asp:Label ID="vendorLabel" runat="server" Text="Vendor" /></td>
            <td><telerik:RadComboBox ID="RadComboBoxVendors" runat="server" AllowCustomText="true" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidatorVendor" runat="server" ControlToValidate="RadComboBoxVendors" ErrorMessage="Required" Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegExValidatorVendor" runat="server" ControlToValidate="RadComboBoxVendors" ValidationExpression="[^\\/:*?&quot;&lt;&gt;|]+" ErrorMessage="Invalid characters" Display="Dynamic" /></td></tr>
        <tr><td><asp:Label ID="nameLabel" runat="server" Text="Application name" /></td>
            <td><asp:TextBox ID="TextBoxApplicationName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidatorName" runat="server" ControlToValidate="TextBoxApplicationName" ErrorMessage="Required" Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegExValidatorName" runat="server" ControlToValidate="TextBoxApplicationName" ValidationExpression="[^\\/:*?&quot;&lt;&gt;|]+" ErrorMessage="Invalid characters" Display="Dynamic" /></td></tr>
        <tr><td><asp:Label ID="versionLabel" runat="server" Text="Version" /></td>
            <td><asp:TextBox ID="TextBoxPackageVersion" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidatorVersion" runat="server" ControlToValidate="TextBoxPackageVersion" ErrorMessage="Required" Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegExValidatorVersion" runat="server" ControlToValidate="TextBoxPackageVersion" ValidationExpression="[^\\/:*?&quot;&lt;&gt;|]+" ErrorMessage="Invalid characters" Display="Dynamic" /></td></tr>
        <tr><td><asp:Label ID="languageLabel" runat="server" Text="Language" /></td>
            <td><telerik:RadComboBox ID="RadDropDownListLanguageAndCountry" runat="server" /></td></tr>
        <tr><td><asp:Label ID="Labelprograms" runat="server" Text="Programs" /></td>
            <td><telerik:RadComboBox ID="RadComboBoxPrograms" runat="server" CheckBoxes="true">
                    <Items>
                        <telerik:RadComboBoxItem Text="Install" Checked="true" />
                        <telerik:RadComboBoxItem Text="Uninstall" />
                        <telerik:RadComboBoxItem Text="Repair" />
                    </Items>
                </telerik:RadComboBox>
                <telerik:RadButton ID="RadButtonAddProgram" runat="server" Text="Add program" CausesValidation="false" OnClick="RadButtonAddProgram_Click" /></td></tr>
    </table>
    <asp:CheckBox ID="CheckBoxKeepOpen" runat="server" Text="Keep open" />
    <telerik:RadButton ID="RadButtonCreate" runat="server" Text="Create" OnClick="RadButtonCreate_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="RadButtonCancel_Click" />
</asp:Content>
