<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Replicate.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Replicate" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockReplicate" runat="server">
        <script type="text/javascript">
            function ShowReplicateMenu(e) {
                var row = e.target.closest("tr"), cell = row ? row.querySelector("[data-packageid]") : null;
                if (!cell) return true;
                document.getElementById("<%= HiddenFieldPackageID.ClientID %>").value = cell.getAttribute("data-packageid");
                var menu = document.getElementById("<%= RadMenuReplicate.ClientID %>");
                menu.style.cssText = "display:block;position:fixed;background:#fff;border:1px solid #888;padding:4px;left:" + e.clientX + "px;top:" + e.clientY + "px";
                document.addEventListener("click", function () { menu.style.display = "none"; }, { once: true });
                return false;
            }
        </script>
    </telerik:RadCodeBlock>
    <input type="hidden" id="inputSelectedPackages" runat="server" />
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy_RadGrid1" runat="server" />
    <asp:HiddenField ID="HiddenFieldPackageID" runat="server" />
    <telerik:RadGrid ID="RadGrid1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true" AllowFilteringByColumn="true"
        oncontextmenu="return ShowReplicateMenu(event)"
        OnNeedDataSource="RadGrid1_NeedDataSource" OnItemCommand="RadGrid1_ItemCommand" OnItemCreated="RadGrid1_ItemCreated" OnPreRender="RadGrid1_PreRender">
        <MasterTableView DataKeyNames="PackageID">
            <Columns>
                <telerik:GridTemplateColumn UniqueName="ClientCheckColumn" AllowFiltering="false">
                    <HeaderTemplate><asp:CheckBox ID="CheckAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckAll_CheckChanged" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="CheckBoxPackage" runat="server" data-packageid='<%# Eval("PackageId") %>' /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Name" />
                <telerik:GridBoundColumn UniqueName="Manufacturer" DataField="Manufacturer" HeaderText="Manufacturer" />
                <telerik:GridBoundColumn UniqueName="Version" DataField="Version" HeaderText="Version" />
                <telerik:GridBoundColumn UniqueName="Language" DataField="Language" HeaderText="Language" />
                <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageId" HeaderText="Package ID" />
                <telerik:GridBoundColumn UniqueName="DPCount" DataField="DPCount" HeaderText="Distribution Points" DataType="System.Int32" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuReplicate" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Content Status" Value="dp" NavigateUrl="javascript:__doPostBack('$$RadMenuReplicate_dp','true')" />
        </Items>
    </telerik:RadContextMenu>
    <p><asp:Label ID="labelDistributionGroupsDescription" runat="server" Text="Distribution Point Groups" /></p>
    <telerik:RadComboBox ID="RadComboBoxDistGroups" runat="server" CheckBoxes="true" AutoPostBack="true" DataTextField="Name" DataValueField="Name" OnSelectedIndexChanged="RadComboBoxDistGroups_SelectedIndexChanged" />
    <p><asp:Label ID="labelDistributionPointsDescription" runat="server" Text="Distribution Points" /></p>
    <telerik:RadGrid ID="RadGridDistributionPoints" runat="server" AutoGenerateColumns="false">
        <MasterTableView>
            <Columns>
                <telerik:GridTemplateColumn UniqueName="DistributionPointCheck">
                    <ItemTemplate>
                        <asp:CheckBox ID="CheckBoxDP" runat="server" />
                    </ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="ServerName" DataField="ServerName" HeaderText="Server" />
                <telerik:GridBoundColumn UniqueName="SiteCode" DataField="SiteCode" HeaderText="Site Code" />
                <telerik:GridBoundColumn UniqueName="DistributionShare" DataField="DistributionShare" HeaderText="Distribution Share" />
                <telerik:GridBoundColumn UniqueName="RoleName" DataField="RoleName" Display="false" />
                <telerik:GridBoundColumn UniqueName="ResourceType" DataField="ResourceType" Display="false" />
                <telerik:GridBoundColumn UniqueName="NalPath" DataField="NALPath" Display="false" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <p><asp:Label ID="labelReplicateType" runat="server" Text="Action" /></p>
    <telerik:RadComboBox ID="RadComboBoxReplicateType" runat="server" />
    <telerik:RadButton ID="RadButtonReplicate" runat="server" Text="Distribute" OnClick="RadButtonReplicate_Click" />
</asp:Content>
