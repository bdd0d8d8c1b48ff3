<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Deploy.aspx.cs" Inherits="GarneRel.UI.Pages.Distribution.Deploy" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadToolBar ID="RadToolBarDeployments" runat="server" OnButtonClick="RadToolBarDeployments_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Deploy software" Value="Add" />
            <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
            <telerik:RadToolBarButton Value="RadToolbarButtonIntervalCombo">
                <ItemTemplate>Deployments of the last
                    <telerik:RadComboBox ID="RadComboBoxInterval" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxInterval_SelectedIndexChanged">
                        <Items>
                            <telerik:RadComboBoxItem Text="1 day" Value="0" />
                            <telerik:RadComboBoxItem Text="2 days" Value="1" />
                            <telerik:RadComboBoxItem Text="3 days" Value="2" />
                            <telerik:RadComboBoxItem Text="7 days" Value="3" />
                            <telerik:RadComboBoxItem Text="14 days" Value="4" />
                            <telerik:RadComboBoxItem Text="30 days" Value="5" />
                            <telerik:RadComboBoxItem Text="90 days" Value="6" />
                            <telerik:RadComboBoxItem Text="180 days" Value="7" />
                            <telerik:RadComboBoxItem Text="All time" Value="8" />
                        </Items>
                    </telerik:RadComboBox>
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDeploymentStatus" runat="server" AutoGenerateColumns="false" AllowFilteringByColumn="true" AllowSorting="true" AllowPaging="true" PageSize="25"
        OnNeedDataSource="RadGridDeploymentStatus_NeedDataSource" OnItemCommand="RadGridDeploymentStatus_OnItemCommand" OnItemDataBound="RadGridDeploymentStatus_OnItemDataBound">
        <MasterTableView NoMasterRecordsText="No deployments in this time span.">
            <Columns>
                <telerik:GridTemplateColumn UniqueName="StatusColumn" HeaderText="Status" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="StatusLabel" runat="server" CommandName="details_status" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="SoftwareNameClientTemplateColumn" HeaderText="Software" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="SoftwareNameButton" runat="server" CommandName="software" /><telerik:RadLabel ID="SoftwareNameLabel" runat="server" Visible="false" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="CollectionNameClientTemplateColumn" HeaderText="Collection" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="CollectionNameButton" runat="server" CommandName="details_all" /><telerik:RadLabel ID="CollectionNameLabel" runat="server" Visible="false" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="FeatureTypeString" DataField="FeatureTypeString" HeaderText="Type" />
                <telerik:GridTemplateColumn UniqueName="SuccessColumn" HeaderText="Success" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="NumberSuccess" runat="server" CommandName="details_success" /><asp:Label ID="NumberSuccessPercentage" runat="server" Visible="false" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="InProgressColumn" HeaderText="In Progress" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="NumberInProgress" runat="server" CommandName="details_inprogress" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="ErrorsColumn" HeaderText="Error" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="NumberErrors" runat="server" CommandName="details_error" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="ReqsNotMetColumn" HeaderText="Req. Not Met" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="NumberReqsNotMet" runat="server" CommandName="details_reqnotmet" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn UniqueName="UnknownColumn" HeaderText="Unknown" AllowFiltering="false">
                    <ItemTemplate><telerik:RadButton ID="NumberUnknown" runat="server" CommandName="details_unknown" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="SummarizationTime" DataField="SummarizationTime" HeaderText="Summarized" AllowFiltering="false" />
                <telerik:GridBoundColumn UniqueName="SoftwareName" DataField="SoftwareName" Display="false" />
                <telerik:GridBoundColumn UniqueName="CollectionName" DataField="CollectionName" Display="false" />
                <telerik:GridBoundColumn UniqueName="CollectionID" DataField="CollectionID" Display="false" />
                <telerik:GridBoundColumn UniqueName="PolicyModelID" DataField="PolicyModelID" Display="false" />
                <telerik:GridBoundColumn UniqueName="DeploymentID" DataField="DeploymentID" Display="false" />
                <telerik:GridBoundColumn UniqueName="CI_ID" DataField="CI_ID" Display="false" />
                <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageID" Display="false" />
                <telerik:GridBoundColumn UniqueName="NumberSuccess" DataField="NumberSuccess" Display="false" />
                <telerik:GridBoundColumn UniqueName="NumberInProgress" DataField="NumberInProgress" Display="false" />
                <telerik:GridBoundColumn UniqueName="NumberUnknown" DataField="NumberUnknown" Display="false" />
                <telerik:GridBoundColumn UniqueName="NumberErrors" DataField="NumberErrors" Display="false" />
                <telerik:GridBoundColumn UniqueName="NumberOther" DataField="NumberOther" Display="false" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
