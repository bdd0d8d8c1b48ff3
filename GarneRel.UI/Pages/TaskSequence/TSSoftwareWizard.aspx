<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TSSoftwareWizard.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TSSoftwareWizard" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaLoadingPanelTSWizard" runat="server" />
    <telerik:RadWizard ID="RadWizardTSWizard" runat="server" DisplayCancelButton="true"
        OnFinishButtonClick="RadWizardTSWizard_FinishButtonClick" OnCancelButtonClick="RadWizardTSWizard_CancelButtonClick">
        <WizardSteps>
            <telerik:RadWizardStep ID="StepGeneral" runat="server" Title="Task Sequence">
                <telerik:RadAjaxPanel ID="RadAjaxPanelBootImage" runat="server">
                    <p><asp:Label ID="LabelTSName" runat="server" Text="Name" AssociatedControlID="RadTextBoxTSName" />
                        <telerik:RadTextBox ID="RadTextBoxTSName" runat="server" MaxLength="50" /></p>
                    <p><asp:Label ID="LabelTSDescription" runat="server" Text="Description" AssociatedControlID="RadTextBoxDescription" />
                        <telerik:RadTextBox ID="RadTextBoxDescription" runat="server" TextMode="MultiLine" /></p>
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
            <telerik:RadWizardStep ID="StepSoftware" runat="server" Title="Software">
                <telerik:RadAjaxPanel ID="RadAjaxPanelSoftware" runat="server">
                    <asp:Label ID="LabelSoftwareDesc" runat="server" Text="Software that installs without a user logged on" />
                    <telerik:RadGrid ID="RadGridSoftware" runat="server" AutoGenerateColumns="false" AllowSorting="true"
                        OnItemDataBound="RadGridSoftware_ItemDataBound" OnItemCommand="RadGridSoftware_ItemCommand">
                        <MasterTableView DataKeyNames="Id" NoMasterRecordsText="No software can be installed by a task sequence.">
                            <Columns>
                                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                                <telerik:GridBoundColumn DataField="PackageId" HeaderText="Package ID" UniqueName="PackageID" />
                                <telerik:GridBoundColumn DataField="PackageTypeIdFormatted" HeaderText="Type" UniqueName="PackageType" />
                                <telerik:GridTemplateColumn UniqueName="Action" HeaderText="Program">
                                    <ItemTemplate> <telerik:RadButton ID="RadButtonAdd" runat="server" CommandName="add" ToolTip="Add with this program" /> </ItemTemplate>
                                </telerik:GridTemplateColumn>
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <asp:Label ID="LabelSelDesc" runat="server" Text="Software of the task sequence, in the order of installation" />
                    <telerik:RadGrid ID="RadGridSelected" runat="server" AutoGenerateColumns="false"
                        OnNeedDataSource="RadGridSelected_NeedDataSource" OnItemCommand="RadGridSelected_ItemCommand" OnRowDrop="RadGridSelected_RowDrop">
                        <ClientSettings AllowRowsDragDrop="true"><Selecting AllowRowSelect="true" /></ClientSettings>
                        <MasterTableView NoMasterRecordsText="No software selected.">
                            <Columns>
                                <telerik:GridClientSelectColumn UniqueName="ClientSelectColumn" />
                                <telerik:GridBoundColumn DataField="ID" UniqueName="ID" Display="false" />
                                <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                                <telerik:GridBoundColumn DataField="PackageID" HeaderText="Package ID" UniqueName="PackageID" />
                                <telerik:GridBoundColumn DataField="Type" HeaderText="Type" UniqueName="Type" />
                                <telerik:GridBoundColumn DataField="Action" HeaderText="Program" UniqueName="Program" />
                                <telerik:GridButtonColumn CommandName="remove" Text="Remove" UniqueName="ButtonRemove" />
                            </Columns>
                        </MasterTableView>
                    </telerik:RadGrid>
                    <telerik:RadButton ID="BtnMoveUp" runat="server" Text="Move up" OnClick="BtnMoveUp_Click" />
                    <telerik:RadButton ID="BtnDown" runat="server" Text="Move down" OnClick="BtnDown_Click" />
                </telerik:RadAjaxPanel>
            </telerik:RadWizardStep>
        </WizardSteps>
    </telerik:RadWizard>
</asp:Content>
