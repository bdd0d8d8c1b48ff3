<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Schedule.aspx.cs" Inherits="GarneRel.UI.Pages.ServiceWindow.Schedule" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <script type="text/javascript">
        function ShowTable(id, show) { var t = document.getElementById(id); if (t) t.style.display = show ? 'inline' : 'none'; }
        function ReccurrenceChanged() {
            var list = document.getElementsByName('<%= RadioListReccurrence.UniqueID %>'), index = 0;
            for (var i = 0; i < list.length; i++) if (list[i].checked) index = i;
            ShowTable('<%= tableReccurenceOnce.ClientID %>', index == 0);
            ShowTable('<%= tableReccourenceWeekly.ClientID %>', index == 1);
            ShowTable('<%= TableRecurrenceMonthly.ClientID %>', index == 2);
            ShowTable('<%= TableRecurrenceCustom.ClientID %>', index == 3);
        }
        function RbMonthlyDayChanged() { }
        function RbMonthlyLastDayOfMonthChanged() { }
        function RbMonthlyWeekdaysChanged() { }
    </script>
    <table>
        <tr><td>Maintenance window</td><td><telerik:RadComboBox ID="CbWindows" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CbWindows_SelectedIndexChanged" /></td></tr>
        <tr><td>Name</td><td><telerik:RadTextBox ID="TbName" runat="server" /></td></tr>
        <tr><td>Applies to</td><td>
            <telerik:RadComboBox ID="RadComboBoxScheduleType" runat="server">
                <Items>
                    <telerik:RadComboBoxItem Text="All deployments" Value="all" Selected="true" />
                    <telerik:RadComboBoxItem Text="Software updates" Value="softwareupdates" />
                    <telerik:RadComboBoxItem Text="Task sequences" Value="ts" />
                </Items>
            </telerik:RadComboBox></td></tr>
        <tr><td>Effective date</td><td><telerik:RadDatePicker ID="DatePickerEffectiveDate" runat="server" /></td></tr>
        <tr><td>Start</td><td><telerik:RadTimePicker ID="RadTimePickerStart" runat="server" /></td></tr>
        <tr><td>End</td><td><telerik:RadTimePicker ID="RadTimePickerEnd" runat="server" /></td></tr>
        <tr><td>Duration</td><td><telerik:RadTextBox ID="TbDuration" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>UTC</td><td><asp:CheckBox ID="CbUTC" runat="server" Text="Coordinated Universal Time (UTC)" /></td></tr>
        <tr><td>Recurrence</td><td>
            <asp:RadioButtonList ID="RadioListReccurrence" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Text="Once" Value="once" Selected="True" />
                <asp:ListItem Text="Weekly" Value="weekly" />
                <asp:ListItem Text="Monthly" Value="monthly" />
                <asp:ListItem Text="Custom" Value="custom" />
            </asp:RadioButtonList></td></tr>
    </table>
    <asp:Table ID="tableReccurenceOnce" runat="server">
        <asp:TableRow><asp:TableCell>The window occurs once, on the effective date.</asp:TableCell></asp:TableRow>
    </asp:Table>
    <asp:Table ID="tableReccourenceWeekly" runat="server">
        <asp:TableRow>
            <asp:TableCell>Recur every</asp:TableCell>
            <asp:TableCell><telerik:RadNumericTextBox ID="TbWeeklyRecurEvery" runat="server" Text="1" /> week(s) on</asp:TableCell>
        </asp:TableRow>
        <asp:TableRow>
            <asp:TableCell ColumnSpan="2">
                <asp:RadioButtonList ID="RbWeeklyWeekdays" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Text="Monday" Value="Monday" />
                    <asp:ListItem Text="Tuesday" Value="Tuesday" />
                    <asp:ListItem Text="Wednesday" Value="Wednesday" />
                    <asp:ListItem Text="Thursday" Value="Thursday" />
                    <asp:ListItem Text="Friday" Value="Friday" />
                    <asp:ListItem Text="Saturday" Value="Saturday" />
                    <asp:ListItem Text="Sunday" Value="Sunday" />
                </asp:RadioButtonList>
            </asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Table ID="TableRecurrenceMonthly" runat="server">
        <asp:TableRow>
            <asp:TableCell>Recur every</asp:TableCell>
            <asp:TableCell><telerik:RadNumericTextBox ID="TbMonthly" runat="server" Text="1" /> month(s)</asp:TableCell>
        </asp:TableRow>
        <asp:TableRow>
            <asp:TableCell><asp:RadioButton ID="RbMonthlyDay" runat="server" GroupName="Monthly" Text="On day" Checked="true" /></asp:TableCell>
            <asp:TableCell><telerik:RadNumericTextBox ID="TbMonthlyDay" runat="server" /></asp:TableCell>
        </asp:TableRow>
        <asp:TableRow>
            <asp:TableCell><asp:RadioButton ID="RbMonthlyWeekdays" runat="server" GroupName="Monthly" Text="On the" /></asp:TableCell>
            <asp:TableCell><telerik:RadComboBox ID="CbMonthlyWeekIndex" runat="server" /> <telerik:RadComboBox ID="CbMonthlyWeekDays" runat="server" /></asp:TableCell>
        </asp:TableRow>
        <asp:TableRow>
            <asp:TableCell ColumnSpan="2"><asp:RadioButton ID="RbMonthlyLastDayOfMonth" runat="server" GroupName="Monthly" Text="On the last day of the month" /></asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Table ID="TableRecurrenceCustom" runat="server">
        <asp:TableRow>
            <asp:TableCell>Recur every</asp:TableCell>
            <asp:TableCell><telerik:RadNumericTextBox ID="TbDailyRecurEvery" runat="server" Text="1" /> day(s)</asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <div>
        <telerik:RadButton ID="RadButtonOK" runat="server" Text="Create" OnClick="RadButtonOK_click" />
        <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_click" />
    </div>
</asp:Content>
