<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DP_View.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.DP_View" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <asp:Label ID="LabelPackageDesc" runat="server" Text="Software:" />
    <asp:Label ID="LabelPackage" runat="server" />
    <telerik:RadGrid ID="RadGridDP" runat="server" AutoGenerateColumns="false">
        <MasterTableView>
            <Columns>
                <telerik:GridTemplateColumn UniqueName="DistributionPointCheck" HeaderText="Targeted">
                    <ItemTemplate>
                        <asp:CheckBox ID="CheckBoxDP" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                <telerik:GridBoundColumn UniqueName="Type" DataField="Type" HeaderText="Type" />
                <telerik:GridBoundColumn UniqueName="SiteCode" DataField="SiteCode" HeaderText="Site Code" />
                <telerik:GridBoundColumn UniqueName="CurrentState" HeaderText="State" />
                <telerik:GridBoundColumn UniqueName="DistributionShare" HeaderText="Distribution Share" />
                <telerik:GridBoundColumn UniqueName="NALPath" DataField="NALPath" Display="false" />
                <telerik:GridBoundColumn UniqueName="NalPath" DataField="NALPath" Display="false" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonLink" runat="server" Text="OK" OnClick="RadButtonLink_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
