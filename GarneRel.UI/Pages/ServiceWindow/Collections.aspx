<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Collections.aspx.cs" Inherits="GarneRel.UI.Pages.ServiceWindow.Collections" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadScriptBlock ID="ScriptBlock" runat="server">
        <script type="text/javascript">
            function RadClose() {
                var w = GetRadWindow();
                var value = document.getElementById('<%= HiddenField1.ClientID %>').value;
                if (w) w.close(value); else window.close();
                return false;
            }
        </script>
    </telerik:RadScriptBlock>
    <asp:HiddenField ID="HiddenField1" runat="server" />
    <telerik:RadTreeView ID="RadTreeView1" runat="server" CheckBoxes="true" />
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
