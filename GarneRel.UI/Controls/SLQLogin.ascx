<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SLQLogin.ascx.cs" Inherits="GarneRel.UI.Controls.SLQLogin" %>
<asp:Label ID="LabelArea" runat="server" />
<table>
    <tr>
        <td><asp:Label ID="LabelucdbServer" runat="server" Text="SQL Server" /></td>
        <td><telerik:RadTextBox ID="TextBoxServer" runat="server" /></td>
    </tr>
    <tr>
        <td><asp:Label ID="LabelucDatabase" runat="server" Text="Database" /></td>
        <td><telerik:RadTextBox ID="TextBoxDatabase" runat="server" /></td>
    </tr>
    <tr>
        <td><asp:Label ID="LabelucAuthMode" runat="server" Text="Authentication" /></td>
        <td>
            <telerik:RadComboBox ID="RadComboAuthMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboAuthMode_SelectionChanged">
                <Items>
                    <telerik:RadComboBoxItem Text="Windows" Value="Windows" />
                    <telerik:RadComboBoxItem Text="SQL" Value="SQL" />
                </Items>
            </telerik:RadComboBox>
        </td>
    </tr>
    <tr>
        <td><asp:Label ID="LabelucDBUser" runat="server" Text="User name" /></td>
        <td><telerik:RadTextBox ID="TextBoxUsername" runat="server" /></td>
    </tr>
    <tr>
        <td><asp:Label ID="LabelucSQLPassword" runat="server" Text="Password" /></td>
        <td>
            <asp:HiddenField ID="HiddenFieldPwd" runat="server" />
            <telerik:RadTextBox ID="TextBoxPassword" runat="server" TextMode="Password" />
        </td>
    </tr>
</table>
<telerik:RadButton ID="buttonTestCon" runat="server" Text="Test connection" OnClick="TestConnection_Click" />
