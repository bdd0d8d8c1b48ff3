<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TaskSequence_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.TaskSequence.TaskSequence_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockTS" runat="server">
        <script type="text/javascript">
            function FilterSteps() {
                var text = document.getElementById("<%= RadTextBoxTSStepSearch.ClientID %>").value.toLowerCase();
                var nodes = document.getElementById("<%= RadTreeViewTSSteps.ClientID %>").getElementsByTagName("li");
                for (var i = 0; i < nodes.length; i++)
                    nodes[i].style.display = text == "" || nodes[i].textContent.toLowerCase().indexOf(text) >= 0 ? "" : "none";
            }
            function ClearSearch() {
                document.getElementById("<%= RadTextBoxTSStepSearch.ClientID %>").value = "";
                FilterSteps();
                return false;
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadSplitter ID="RadSplitterTSEdit" runat="server">
        <telerik:RadPane ID="RadPaneTSTree" runat="server" Width="400px">
            <telerik:RadTextBox ID="RadTextBoxTSStepSearch" runat="server" EmptyMessage="Search steps" onkeyup="FilterSteps()" />
            <telerik:RadButton ID="RadButtonClearSearch" runat="server" Text="Clear" OnClientClick="return ClearSearch();" />
            <telerik:RadTreeView ID="RadTreeViewTSSteps" runat="server" OnNodeClick="RadTreeViewTSSteps_NodeClick" OnNodeDataBound="RadTreeViewTSSteps_NodeDataBound" />
        </telerik:RadPane>
        <telerik:RadSplitBar ID="RadSplitBarTSEdit" runat="server" />
        <telerik:RadPane ID="RadPaneTSConent" runat="server">
            <p><asp:Label ID="LabelStepTypeDesc" runat="server" Text="Type" />
                <asp:Label ID="LabelStepType" runat="server" /></p>
            <p><asp:Label ID="LabelStepNameDesc" runat="server" Text="Name" />
                <asp:Label ID="LabelStepName" runat="server" /></p>
            <p><asp:Label ID="LabelStepDescription" runat="server" Text="Description" />
                <asp:Label ID="LabelStepDesc" runat="server" /></p>
        </telerik:RadPane>
    </telerik:RadSplitter>
    <telerik:RadButton ID="RadBtnSave" runat="server" Text="OK" OnClick="ButtonSave_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Close" OnClick="ButtonClose_Click" />
</asp:Content>
