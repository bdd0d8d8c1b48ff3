<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DistributionPointOptions.ascx.cs" Inherits="GarneRel.UI.Controls.Wizards.Views.DistributionPointOptions" %>
<telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
    <script type="text/javascript">
        // The schedule dialog returns "display$$token$$dpschedule"; the display text is the key of the cached schedule token.
        function SetDPSchedule(display) {
            document.getElementById('<%= HiddenDPScheduleUpdateValue.ClientID %>').value = display;
            document.getElementById('<%= RadLabelDPScheduleUpdate.ClientID %>').innerHTML = display.replace(/</g, '&lt;');
        }
    </script>
</telerik:RadScriptBlock>
<telerik:RadTabStrip ID="RadTabStripApplication" runat="server" MultiPageID="RadMultiPageApplication" SelectedIndex="0">
    <Tabs>
        <telerik:RadTab Text="Data Source" PageViewID="RadPageViewPackageDataSource" Selected="true" />
        <telerik:RadTab Text="Data Access" PageViewID="RadPageViewDataAccess" />
        <telerik:RadTab Text="Distribution Settings" PageViewID="RadPageViewDistributionSettings" />
    </Tabs>
</telerik:RadTabStrip>
<telerik:RadMultiPage ID="RadMultiPageApplication" runat="server" SelectedIndex="0">
    <telerik:RadPageView ID="RadPageViewPackageDataSource" runat="server" Selected="true">
        <asp:Panel ID="ApplicationPanel" runat="server" Visible='<%# CurrentTemplate is GarneRel.Core.DAL.ApplicationTemplateItem %>'>
            <table>
                <tr><td><asp:Label ID="LabelOptionalRef" runat="server" Text="Optional reference" /></td><td><telerik:RadTextBox ID="RadTextBoxOptionalRef" runat="server" /></td></tr>
                <tr><td><asp:Label ID="LabelAdminCatDesc" runat="server" Text="Administrative categories (separated by ;)" /></td><td><telerik:RadTextBox ID="RadTextBoxAdminCategories" runat="server" /></td></tr>
                <tr><td colspan="2"><asp:Label ID="LabelAdminResponDesc" runat="server" Text="Administrative responsibilities" /></td></tr>
                <tr><td><asp:Label ID="LabelOwners" runat="server" Text="Owners (separated by ;)" /></td><td><telerik:RadTextBox ID="RadTextBoxOwners" runat="server" /></td></tr>
                <tr><td><asp:Label ID="LabelSupport" runat="server" Text="Support contacts" /></td><td><telerik:RadTextBox ID="RadTextBoxContacts" runat="server" /></td></tr>
            </table>
        </asp:Panel>
        <asp:Panel ID="PackagePanel" runat="server" Visible='<%# !(CurrentTemplate is GarneRel.Core.DAL.ApplicationTemplateItem) %>'>
            <asp:CheckBox ID="CheckBoxPackageUpdateDPOnSchedule" runat="server" Text="Update distribution points on a schedule" /><br />
            <asp:Label ID="LabelDPScheduleUpdate" runat="server" Text="Schedule: " />
            <telerik:RadLabel ID="RadLabelDPScheduleUpdate" runat="server" />
            <asp:HiddenField ID="HiddenDPScheduleUpdateValue" runat="server" />
            <telerik:RadButton ID="RadButtonDPSchedule" runat="server" Text="Schedule..." OnClick="RadButtonDPSchedule_Click" Visible='<%# IsSwPackageView %>' /><br />
            <asp:CheckBox ID="CheckBoxPackagePersistContent" runat="server" Text="Persist content in the client cache" /><br />
            <asp:CheckBox ID="CheckBoxPackageBinaryReplication" runat="server" Text="Enable binary differential replication" />
        </asp:Panel>
        <p><asp:Label ID="Label3" runat="server" Text="Distribute the content to these distribution points and groups." /></p>
        <table>
            <tr><td><asp:Label ID="LabelDPs" runat="server" Text="Distribution points" /></td><td><telerik:RadComboBox ID="RadComboBoxDP" runat="server" CheckBoxes="true" /></td></tr>
            <tr><td><asp:Label ID="LabelDPGroups" runat="server" Text="Distribution point groups" /></td><td><telerik:RadComboBox ID="RadComboBoxDPGroups" runat="server" CheckBoxes="true" /></td></tr>
        </table>
    </telerik:RadPageView>
    <telerik:RadPageView ID="RadPageViewDataAccess" runat="server">
        <asp:CheckBox ID="CheckBoxPackageCopyToShare" runat="server" Text="Copy the content to a package share on distribution points" /><br />
        <asp:CheckBox ID="CheckBoxPackageCustomShareName" runat="server" Text="Use a custom package share name" />
        <asp:Label ID="LabelShareName" runat="server" Text="Share name" />
        <telerik:RadTextBox ID="RadTextBoxPackageShareName" runat="server" />
        <p><asp:Label ID="LabelPackageUpdateDesc" runat="server" Text="Package update settings" /></p>
        <asp:CheckBox ID="CheckBoxPackageDisconnectUsers" runat="server" Text="Disconnect users from distribution points" /><br />
        <asp:Label ID="LabelPackageDisconnectRetriesDesc" runat="server" Text="Number of retries before disconnecting users" />
        <telerik:RadNumericTextBox ID="RadNumericTextBoxPackageDisconnectRetries" runat="server" MinValue="0" Value="2" NumberFormat-DecimalDigits="0" Width="60px" /><br />
        <asp:Label ID="Label4" runat="server" Text="User notification interval (minutes)" />
        <telerik:RadNumericTextBox ID="RadNumericTextBoxPackageDisconnectInterval" runat="server" MinValue="0" Value="5" NumberFormat-DecimalDigits="0" Width="60px" />
    </telerik:RadPageView>
    <telerik:RadPageView ID="RadPageViewDistributionSettings" runat="server">
        <asp:Label ID="LabelPackagePriority" runat="server" Text="Distribution priority" />
        <telerik:RadComboBox ID="RadComboBoxPackagePriority" runat="server">
            <Items>
                <telerik:RadComboBoxItem Text="High" Value="1" />
                <telerik:RadComboBoxItem Text="Medium" Value="2" Selected="true" />
                <telerik:RadComboBoxItem Text="Low" Value="3" />
            </Items>
        </telerik:RadComboBox><br />
        <asp:CheckBox ID="CheckBoxPackageDistributeToPreferredDP" runat="server" Text="Distribute the content for this package to preferred distribution points" />
        <p>Prestaged distribution point settings</p>
        <asp:RadioButtonList ID="RadioButtonListPackagePrestagedContent" runat="server">
            <asp:ListItem Text="Automatically download content when packages are assigned to distribution points" Value="1" Selected="True" />
            <asp:ListItem Text="Download only content changes to the distribution point" Value="2" />
            <asp:ListItem Text="Manually copy the content in this package to the distribution point" Value="3" />
        </asp:RadioButtonList>
        <asp:Panel ID="PanelDistirbutionSettingsPackage" runat="server" Visible='<%# !(CurrentTemplate is GarneRel.Core.DAL.ApplicationTemplateItem) %>'>
            <p>Operating system deployment settings</p>
            <asp:CheckBox ID="CheckBoxPackageWinPEMulticast" runat="server" Text="Allow this package to be transferred via multicast (WinPE only)" /><br />
            <asp:CheckBox ID="CheckBoxPackageWinPEEncrypt" runat="server" Text="Encrypt multicast packages" /><br />
            <asp:CheckBox ID="CheckBoxPackageWinPETranferMulticastOnly" runat="server" Text="Transfer this package only via multicast" />
        </asp:Panel>
    </telerik:RadPageView>
</telerik:RadMultiPage>
