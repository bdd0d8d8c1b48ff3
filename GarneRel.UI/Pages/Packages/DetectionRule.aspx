<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DetectionRule.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.DetectionRule" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server" />
    <telerik:RadPanelBar ID="RadPanelBarDetectionMethods" runat="server" Width="100%">
        <Items>
            <telerik:RadPanelItem Text="Windows Installer" Value="MSI" Expanded="true">
                <ContentTemplate>
                    <p>The product code of the Windows Installer file detects the application.</p>
                    <telerik:RadAsyncUpload ID="FileUploadSingleFile" runat="server" OnValidatingFile="FileUploadSingleFile_ValidatingFile" />
                    <telerik:RadButton ID="Uploadbtn" runat="server" Text="Upload" OnClick="Uploadbtn_Click" />
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Registry" Value="Registry" Expanded="true">
                <ContentTemplate>
                    <table>
                        <tr><td>Hive</td><td><telerik:RadComboBox ID="RadComboBoxHive" runat="server" />
                            <telerik:RadButton ID="RadButtonImport" runat="server" Text="Import" OnClick="RadButtonImport_Click" /></td></tr>
                        <tr><td>Key</td><td><telerik:RadTextBox ID="RadTextBoxKey" runat="server" Width="300px" /></td></tr>
                        <tr><td>Value</td><td><telerik:RadTextBox ID="RadTextBoxValue" runat="server" /></td></tr>
                        <tr><td>Data type</td><td><telerik:RadComboBox ID="RadComboBoxType" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </telerik:RadPanelItem>
            <telerik:RadPanelItem Text="Script" Value="Script" Expanded="true">
                <ContentTemplate>
                    <telerik:RadComboBox ID="RadComboBoxScript" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxScript_SelectedIndexChanged" />
                    <telerik:RadEditor ID="RadEditorScript" runat="server" />
                </ContentTemplate>
            </telerik:RadPanelItem>
        </Items>
    </telerik:RadPanelBar>
</asp:Content>
