<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SoftwareOrder_StringEditor.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SoftwareOrder_StringEditor" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockRootFolders" runat="server">
        <script type="text/javascript">
            // The language dialog returns "display name$$LCID": the language is added to the list and picked, which
            // posts back and copies the English strings to it.
            function OnClientClose(sender, args) {
                var arg = args ? args.get_argument() : null;
                if (!arg) return;
                var parts = arg.split('$$');
                if (!parts[1]) return;
                var combo = $find('<%= RadToolBarSWOrder.FindItemByText("RadComboBoxEditLanguageButton").FindControl("RadComboBoxEditLanguage").ClientID %>');
                var item = new Telerik.Web.UI.RadComboBoxItem();
                item.set_text(parts[0]);
                item.set_value(parts[1]);
                combo.trackChanges();
                combo.get_items().add(item);
                combo.commitChanges();
                item.select();
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadToolBar ID="RadToolBarSWOrder" runat="server" OnButtonClick="RadToolBarSWOrder_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Add language" Value="Add" />
            <telerik:RadToolBarButton Text="RadComboBoxEditLanguageButton" Value="EditLanguage">
                <ItemTemplate>
                    Language:
                    <telerik:RadComboBox ID="RadComboBoxEditLanguage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxEditLanguage_SelectedIndexChanged" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <h3><asp:Label ID="lbl_SWOrderMail" runat="server" Text="Mail strings" /></h3>
    <telerik:RadGrid ID="RadGridSWOrderStrings" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridSWOrderStrings_NeedDataSource" OnUpdateCommand="RadGridSWOrderStrings_UpdateCommand">
        <MasterTableView DataKeyNames="ID" EditMode="InPlace">
            <Columns>
                <telerik:GridBoundColumn DataField="Type" HeaderText="Mail" UniqueName="Type" ReadOnly="true" />
                <telerik:GridBoundColumn DataField="EnglishString" HeaderText="English" UniqueName="EnglishString" ReadOnly="true" />
                <telerik:GridBoundColumn DataField="LocalizedString" HeaderText="Localized" UniqueName="LocalizedString" />
                <telerik:GridEditCommandColumn UniqueName="EditCommandColumn" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <h3><asp:Label ID="lbl_SWOrderPage" runat="server" Text="Page strings" /></h3>
    <telerik:RadGrid ID="RadGridSWOrderPageStrings" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridSWOrderPageStrings_NeedDataSource" OnUpdateCommand="RadGridSWOrderPageStrings_UpdateCommand">
        <MasterTableView DataKeyNames="ID" EditMode="InPlace">
            <Columns>
                <telerik:GridBoundColumn DataField="Page" HeaderText="Page" UniqueName="Page" ReadOnly="true" />
                <telerik:GridBoundColumn DataField="StandardString" HeaderText="English" UniqueName="StandardString" ReadOnly="true" />
                <telerik:GridBoundColumn DataField="LocalizedString" HeaderText="Localized" UniqueName="LocalizedString" />
                <telerik:GridEditCommandColumn UniqueName="EditCommandColumn" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
