<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TaskSequence.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TaskSequence" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function TSRow(el) {
                while (el && el.tagName != "TR") el = el.parentNode;
                return el;
            }
            function TSChecked() {
                var ids = [], rows = document.querySelectorAll("[data-packageid]");
                for (var i = 0; i < rows.length; i++) {
                    var box = TSRow(rows[i]).querySelector("input[type=checkbox]");
                    if (box && box.checked) ids.push(rows[i].getAttribute("data-packageid"));
                }
                document.getElementById("<%= HiddenFieldSelectedPackageIDs.ClientID %>").value = ids.join(",");
            }
            function ShowTSMenu(e) {
                var row = TSRow(e.target), cell = row && row.querySelector("[data-packageid]");
                if (!cell) return true;
                document.getElementById("<%= HiddenFieldSelectedPackageID.ClientID %>").value = cell.getAttribute("data-packageid");
                document.getElementById("<%= HiddenFieldSelectedRowIndex.ClientID %>").value = cell.getAttribute("data-rowindex");
                TSChecked();
                var menu = document.getElementById("<%= RadMenuTS.ClientID %>");
                menu.style.cssText = "display:block;position:fixed;background:#fff;border:1px solid #888;padding:4px;left:" + e.clientX + "px;top:" + e.clientY + "px";
                document.addEventListener("click", function () { menu.style.display = "none"; }, { once: true });
                return false;
            }
            function RadMenuTS_ItemClicked(value) {
                if (value == "delete" && !confirm("Delete the selected task sequence(s)?")) return;
                __doPostBack("$$RadMenuTS_" + value, "true");
            }
            function ClientClose() {
                var links = document.getElementById("<%= RadToolBarTaskSequences.ClientID %>").getElementsByTagName("a");
                for (var i = 0; i < links.length; i++) if (links[i].textContent == "Refresh") { location.href = links[i].href; return; }
                location.href = location.pathname;
            }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenFieldSelectedRowIndex" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedPackageID" runat="server" />
    <asp:HiddenField ID="HiddenFieldClassID" runat="server" />
    <asp:HiddenField ID="HiddenFieldCurrentUser" runat="server" />
    <asp:HiddenField ID="HiddenFieldIsSystemAdmin" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassViewPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassCreatePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassModifyPermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassDeletePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldHasClassManagePermissions" runat="server" />
    <asp:HiddenField ID="HiddenFieldSelectedPackageIDs" runat="server" />
    <telerik:RadToolBar ID="RadToolBarTaskSequences" runat="server" OnButtonClick="RadToolBarTaskSequences_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="New Custom Task Sequence" Value="AddGeneric_TS" />
            <telerik:RadToolBarButton Text="New OSD Task Sequence" Value="AddOSD_TS" />
            <telerik:RadToolBarButton Text="Refresh" Value="Refresh" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelTS" runat="server" />
    <telerik:RadFilter ID="RadFilterView" runat="server" FilterContainerID="RadGridDefault" ShowApplyButton="false" Visible="false" />
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="25" AllowSorting="true" AllowFilteringByColumn="true"
        AllowMultiRowSelection="true" oncontextmenu="return ShowTSMenu(event)"
        OnNeedDataSource="RadGridDefault_NeedDataSource" OnItemCommand="RadGridDefault_ItemCommand" OnItemDataBound="RadGridDefault_ItemDataBound">
        <MasterTableView DataKeyNames="ID,PackageId" NoMasterRecordsText="No task sequences.">
            <Columns>
                <telerik:GridClientSelectColumn UniqueName="ClientCheckColumn" />
                <telerik:GridBoundColumn UniqueName="ID" DataField="Id" HeaderText="ID" DataType="System.Int32" Display="false" />
                <telerik:GridTemplateColumn UniqueName="Name" DataField="Name" HeaderText="Name" SortExpression="Name">
                    <ItemTemplate><span data-packageid='<%# Eval("PackageId") %>' data-rowindex='<%# Container.ItemIndex %>' onclick="TSChecked()"><%# HttpUtility.HtmlEncode(Eval("Name")) %></span></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn UniqueName="PackageID" DataField="PackageId" HeaderText="Package ID" />
                <telerik:GridBoundColumn UniqueName="TaskSequenceCategory" DataField="TaskSequenceCategory" HeaderText="Category" />
                <telerik:GridBoundColumn UniqueName="Description" DataField="Description" HeaderText="Description" />
                <telerik:GridBoundColumn UniqueName="BootImage" DataField="BootImage" HeaderText="Boot Image" />
                <telerik:GridBoundColumn UniqueName="Owner" DataField="Owner" HeaderText="Owner" />
                <telerik:GridBoundColumn UniqueName="Price" DataField="Price" HeaderText="Price" DataType="System.Int32" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadContextMenu ID="RadMenuTS" runat="server">
        <Items>
            <telerik:RadMenuItem Text="Deploy" Value="deploy" NavigateUrl="javascript:RadMenuTS_ItemClicked('deploy')">
                <Items>
                    <telerik:RadMenuItem Text="Standard Deployment" Value="deployswfull" NavigateUrl="javascript:RadMenuTS_ItemClicked('deployswfull')" />
                    <telerik:RadMenuItem Text="Quick Deployment" Value="deployswquick" NavigateUrl="javascript:RadMenuTS_ItemClicked('deployswquick')" />
                </Items>
            </telerik:RadMenuItem>
            <telerik:RadMenuItem IsSeparator="true" />
            <telerik:RadMenuItem Text="Edit" Value="edit" NavigateUrl="javascript:RadMenuTS_ItemClicked('edit')" />
            <telerik:RadMenuItem Text="Delete" Value="delete" NavigateUrl="javascript:RadMenuTS_ItemClicked('delete')" />
            <telerik:RadMenuItem IsSeparator="true" />
            <telerik:RadMenuItem Text="Properties" Value="properties" NavigateUrl="javascript:RadMenuTS_ItemClicked('properties')" />
            <telerik:RadMenuItem Text="Permissions" Value="permissions" NavigateUrl="javascript:RadMenuTS_ItemClicked('permissions')" />
        </Items>
    </telerik:RadContextMenu>
</asp:Content>
