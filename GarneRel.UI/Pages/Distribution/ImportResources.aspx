<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ImportResources.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.ImportResources" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
    <telerik:RadWizard ID="RadWizardImport" runat="server" OnNextButtonClick="RadWizardImport_NextButtonClick" OnFinishButtonClick="RadWizardImport_FinishButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepFile" runat="server" Title="File">
                <p><asp:Label ID="LabelReportName" runat="server" Text="Choose a text or CSV file with one computer a line." /></p>
                <telerik:RadUpload ID="RadUpload1" runat="server" MaxFileInputsCount="1" />
                <p><asp:Label ID="LabelSep" runat="server" Text="Field separator" />
                    <telerik:RadComboBox ID="RadComboBoxFieldSep" runat="server">
                        <Items>
                            <telerik:RadComboBoxItem Text="Comma (,)" Value="," />
                            <telerik:RadComboBoxItem Text="Semicolon (;)" Value=";" />
                        </Items>
                    </telerik:RadComboBox></p>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepColumns" runat="server" Title="Columns" Enabled="false">
                <p><asp:Label ID="LabelFileNameDesc" runat="server" Text="File" Enabled="false" />
                    <asp:Label ID="LabelFileName" runat="server" Enabled="false" /></p>
                <p><asp:Label ID="LabelNameColumnDesc" runat="server" Text="Column with the computer name" Enabled="false" />
                    <telerik:RadComboBox ID="RadComboBoxNameColumn" runat="server" Enabled="false" /></p>
                <p><asp:Label ID="LabelExcludeRow" runat="server" Text="Skip the first row" Enabled="false" />
                    <asp:CheckBox ID="CheckBoxOmitFirstRow" runat="server" Enabled="false" /></p>
                <telerik:RadButton ID="RadButtonSubmit" runat="server" Text="Import" OnClick="RadButtonSubmit_Click" />
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
