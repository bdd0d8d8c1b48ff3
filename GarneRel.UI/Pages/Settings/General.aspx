<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="General.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.General" MasterPageFile="~/Dialog.Master" %>
<%@ Register Src="~/Controls/SLQLogin.ascx" TagPrefix="uc" TagName="SLQLogin" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="CodeBlock1" runat="server">
        <input type="hidden" id="hidHeightInput" runat="server" />
        <input type="hidden" id="hidWidthInput" runat="server" />
    </telerik:RadCodeBlock>
    <telerik:RadPanelBar ID="RadPanelBarGeneralSetting" runat="server">
        <Items>
            <telerik:RadPanelItem Text="Layout" Value="Layout" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Portal culture</td><td><telerik:RadComboBox ID="RadComboBoxCulture" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Defaults" Value="Defaults" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Allow cached pages</td><td><asp:CheckBox ID="CheckBoxCachedPages" runat="server" /></td></tr>
                        <tr><td>Use WMI connection pool</td><td><asp:CheckBox ID="CheckBoxWMICaching" runat="server" /></td></tr>
                        <tr><td>Allow security caching</td><td><asp:CheckBox ID="CheckBoxSecurityCaching" runat="server" /></td></tr>
                        <tr><td>Look up full names in Active Directory</td><td><asp:CheckBox ID="CheckBoxADLookup" runat="server" /></td></tr>
                        <tr><td>Installed on</td><td><asp:Label ID="LabelInstallDate" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Portal database" Value="Database" Expanded="true">
                <ContentTemplate>
                    <uc:SLQLogin ID="SLQLogin1" runat="server" />
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="IIS" Value="IIS" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Application pool user</td><td><asp:Label ID="LabelAppPoolUser" runat="server" /></td></tr>
                        <tr><td>Debug</td><td><asp:CheckBox ID="CheckBoxDebug" runat="server" /></td></tr>
                        <tr><td>Trace</td><td><asp:CheckBox ID="CheckBoxTrace" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxTrace_CheckedChanged" />
                            <asp:HyperLink ID="HyperLinkTrace" runat="server" NavigateUrl="~/trace.axd" Target="_blank" Text="View trace" /></td></tr>
                        <tr><td>Session timeout (minutes)</td><td><telerik:RadNumericTextBox ID="RadNumericTextBoxSessionTimeout" runat="server" MinValue="1" NumberFormat-DecimalDigits="0" /></td></tr>
                        <tr><td>Machine key</td><td><asp:Label ID="LabelMachineKeyState" runat="server" Text="Not present" />
                            <telerik:RadButton ID="RadButtonGenerateKey" runat="server" Text="Generate key" OnClick="RadButtonGenerateKey_Click" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Versions" Value="Versions" Expanded="true">
                <ContentTemplate>
                    <telerik:RadGrid ID="RadGridAssembly" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridAssembly_NeedDataSource">
                        <MasterTableView>
                            <Columns>
                                <telerik:GridBoundColumn DataField="Key" HeaderText="Component" UniqueName="Key" />
                                <telerik:GridBoundColumn DataField="Value" HeaderText="Version" UniqueName="Value" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                </ContentTemplate>
            </telerik:RadPanelItem>
        </Items>
    </telerik:RadPanelBar>
    <telerik:RadButton ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
</asp:Content>
