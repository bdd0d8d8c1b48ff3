<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewMetaData.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.NewMetaData" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
        <script type="text/javascript">
            function showRadWindowAssignMetaDataRole() {
                var w = radopen("/Pages/Packages/AssignMetaDataRole.aspx", "radWindowAssignMetaDataRole");
                w.add_close(function () { document.getElementById("<%= RadbuttonCreateWithMetadata.ClientID %>").click(); });
            }
        </script>
    </telerik:RadCodeBlock>
    <table>
        <tr><td><asp:Label ID="PackageLabel" runat="server" Text="Package" /></td><td><telerik:RadTextBox ID="RadTextBoxPackage" runat="server" ReadOnly="true" /></td></tr>
        <tr><td><asp:Label ID="variableLabel" runat="server" Text="Variable" /></td><td><telerik:RadTextBox ID="RadTextBoxVariable" runat="server" /></td></tr>
        <tr><td><asp:Label ID="variableTypeLabel" runat="server" Text="Type" /></td><td>
            <telerik:RadComboBox ID="RadComboBoxVariableType" runat="server">
                <Items>
                    <telerik:RadComboBoxItem Text="String" />
                    <telerik:RadComboBoxItem Text="Numeric" />
                    <telerik:RadComboBoxItem Text="Boolean" />
                    <telerik:RadComboBoxItem Text="Date" />
                    <telerik:RadComboBoxItem Text="Regular_Expressions" />
                </Items>
            </telerik:RadComboBox></td></tr>
        <tr><td><asp:Label ID="defaultValueLabel" runat="server" Text="Default value" /></td><td><telerik:RadTextBox ID="RadTextBoxDefaultValue" runat="server" /></td></tr>
        <tr><td><asp:Label ID="ExpressionLabel" runat="server" Text="Validation expression" /></td><td><telerik:RadTextBox ID="RadTextBoxExpr" runat="server" /></td></tr>
        <tr><td><asp:Label ID="requiredLabel" runat="server" Text="Required" /></td><td><asp:CheckBox ID="CheckBoxRequired" runat="server" /></td></tr>
        <tr><td><asp:Label ID="minlengthTypeLabel" runat="server" Text="Minimum length" /></td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxMinLenth" runat="server" /></td></tr>
        <tr><td><asp:Label ID="maxlengthTypeLabel" runat="server" Text="Maximum length" /></td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxMaxLenght" runat="server" /></td></tr>
        <tr><td><asp:Label ID="DescriptionLabel" runat="server" Text="Description" /></td><td><telerik:RadEditor ID="RadEditDescription" runat="server" /></td></tr>
    </table>
    <telerik:RadButton ID="RadButtonCreate" runat="server" Text="Create" OnClick="RadButtonCreate_Click" />
    <telerik:RadButton ID="RadbuttonCreateWithMetadata" runat="server" Text="Save variables" OnClick="RadbuttonCreateWithMetadata_Click" />
</asp:Content>
