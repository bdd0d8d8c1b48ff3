<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TSWizard.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TSWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelTSWizard" runat="server" />
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadWizard ID="RadWizardTSWizard" runat="server" DisplayCancelButton="true"
        OnActiveStepChanged="RadWizardTSWizard_ActiveStepChanged" OnFinishButtonClick="RadWizardTSWizard_FinishButtonClick" OnCancelButtonClick="RadWizardTSWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="Task Sequence">
                <telerik:RadAjaxPanel ID="RadAjaxPanelBootImage" runat="server">
                    <p><asp:Label ID="LabelTSName" runat="server" Text="Name" AssociatedControlID="RadTextBoxTSName" />
                        <telerik:RadTextBox ID="RadTextBoxTSName" runat="server" MaxLength="50" /></p>
                    <p><asp:Label ID="LabelTSDescription" runat="server" Text="Description" AssociatedControlID="RadTextBoxDescription" />
                        <telerik:RadTextBox ID="RadTextBoxDescription" runat="server" TextMode="MultiLine" /></p>
                    <p><asp:Label ID="LabelOSImage" runat="server" Text="Boot image" AssociatedControlID="RadComboBoxBootImage" />
                        <telerik:RadComboBox ID="RadComboBoxBootImage" runat="server" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
    <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
</asp:Content>
