<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Schedule.aspx.cs" Inherits="GarneRel.UI.Pages.Packages.Schedule" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentHead" ContentPlaceHolderID="ContentplaceholderScriptHead" runat="server">
    <script type="text/javascript">
        function ShowRecurrence(index) {
            var ids = ['<%= tableReccurenceOnce.ClientID %>', '<%= tableReccourenceWeekly.ClientID %>', '<%= TableRecurrenceMonthly.ClientID %>', '<%= TableRecurrenceCustom.ClientID %>'];
            for (var i = 0; i < ids.length; i++) document.getElementById(ids[i]).style.display = (i == index) ? 'inline' : 'none';
        }
        function ReccurrenceChanged() {
            var inputs = document.getElementById('<%= RadioListReccurrence.ClientID %>').getElementsByTagName('input');
            for (var i = 0; i < inputs.length; i++) if (inputs[i].checked) ShowRecurrence(i);
        }
        function RbMonthlyDayChanged() { }
        function RbMonthlyLastDayOfMonthChanged() { }
        function RbMonthlyWeekdaysChanged() { }
    </script>
</asp:Content>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <asp:Table ID="TableStart" runat="server">
        <asp:TableRow ID="TableRow1" runat="server">
            <asp:TableCell ID="TableCell1" runat="server">
                <asp:Label ID="LabelMaintenanceWindows" runat="server" Text="Schedules" Visible="false" />
                <telerik:RadComboBox ID="CbWindows" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="CbWindows_SelectedIndexChanged" />
            </asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Table ID="Table4" runat="server">
        <asp:TableRow ID="TableRow2" runat="server">
            <asp:TableCell><asp:Label ID="Label4" runat="server" Text="Start" /></asp:TableCell>
        </asp:TableRow>
        <asp:TableRow ID="RowEffectiveDate" runat="server">
            <asp:TableCell>
                <telerik:RadDatePicker ID="StartDate" runat="server" />
                <telerik:RadTimePicker ID="StartTime" runat="server" />
            </asp:TableCell>
        </asp:TableRow>
        <asp:TableRow ID="RowUTC" runat="server">
            <asp:TableCell ID="TableCell2" runat="server">
                <asp:CheckBox ID="CbUTC" runat="server" Text="UTC" />
            </asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <asp:Table ID="Table3" runat="server">
        <asp:TableRow>
            <asp:TableCell ID="recurerenceType" runat="server">
                <asp:RadioButtonList ID="RadioListReccurrence" runat="server">
                    <asp:ListItem Text="None" Value="none" Selected="True" />
                    <asp:ListItem Text="Weekly" Value="weekly" />
                    <asp:ListItem Text="Monthly" Value="monthly" />
                    <asp:ListItem Text="Custom interval" Value="custom" />
                </asp:RadioButtonList>
            </asp:TableCell>
            <asp:TableCell ID="space1" runat="server">
                <asp:Image ID="Image1" runat="server" Visible="false" />
            </asp:TableCell>
            <asp:TableCell ID="recurrenceOnce" runat="server">
                <asp:Table ID="tableReccurenceOnce" runat="server">
                    <asp:TableRow><asp:TableCell>The schedule runs once.</asp:TableCell></asp:TableRow>
                </asp:Table>
                <asp:Table ID="tableReccourenceWeekly" runat="server">
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:Table ID="Table7" runat="server">
                                <asp:TableRow>
                                    <asp:TableCell>
                                        <asp:Label ID="Label17" runat="server" Text="Recur every" />
                                        <telerik:RadNumericTextBox ID="TbWeeklyRecurEvery" runat="server" MinValue="1" MaxValue="4" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
                                        <asp:Label ID="Label9" runat="server" Text="weeks on" />
                                    </asp:TableCell>
                                </asp:TableRow>
                            </asp:Table>
                            <asp:Table ID="weekdays" runat="server">
                                <asp:TableRow>
                                    <asp:TableCell>
                                        <asp:RadioButtonList ID="RbWeeklyWeekdays" runat="server" RepeatColumns="4">
                                            <asp:ListItem Text="Monday" Selected="True" />
                                            <asp:ListItem Text="Tuesday" />
                                            <asp:ListItem Text="Wednesday" />
                                            <asp:ListItem Text="Thursday" />
                                            <asp:ListItem Text="Friday" />
                                            <asp:ListItem Text="Saturday" />
                                            <asp:ListItem Text="Sunday" />
                                        </asp:RadioButtonList>
                                    </asp:TableCell>
                                </asp:TableRow>
                            </asp:Table>
                        </asp:TableCell>
                    </asp:TableRow>
                </asp:Table>
                <asp:Table ID="TableRecurrenceMonthly" runat="server">
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:Label ID="Label11" runat="server" Text="Recur every" />
                            <telerik:RadNumericTextBox ID="TbMonthly" runat="server" MinValue="1" MaxValue="12" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
                            <asp:Label ID="Label6" runat="server" Text="months on" />
                        </asp:TableCell>
                    </asp:TableRow>
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:RadioButton ID="RbMonthlyDay" runat="server" GroupName="Monthly" Text="Day" Checked="true" />
                            <telerik:RadNumericTextBox ID="TbMonthlyDay" runat="server" MinValue="1" MaxValue="31" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
                        </asp:TableCell>
                    </asp:TableRow>
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:RadioButton ID="RbMonthlyLastDayOfMonth" runat="server" GroupName="Monthly" Text="The last day of the month" />
                        </asp:TableCell>
                    </asp:TableRow>
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:RadioButton ID="RbMonthlyWeekdays" runat="server" GroupName="Monthly" Text="The" />
                            <telerik:RadComboBox ID="CbMonthlyWeekIndex" runat="server" Width="90px" />
                            <telerik:RadComboBox ID="CbMonthlyWeekDays" runat="server" Width="110px" />
                        </asp:TableCell>
                    </asp:TableRow>
                </asp:Table>
                <asp:Table ID="TableRecurrenceCustom" runat="server">
                    <asp:TableRow>
                        <asp:TableCell>
                            <asp:Label ID="Label7" runat="server" Text="Recur every" />
                            <telerik:RadNumericTextBox ID="TbDailyRecurEvery" runat="server" MinValue="1" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
                            <telerik:RadComboBox ID="CbCustomType" runat="server" Width="90px">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Hours" Value="hours" />
                                    <telerik:RadComboBoxItem Text="Minutes" Value="minutes" />
                                    <telerik:RadComboBoxItem Text="Days" Value="days" Selected="true" />
                                </Items>
                            </telerik:RadComboBox>
                        </asp:TableCell>
                    </asp:TableRow>
                </asp:Table>
            </asp:TableCell>
        </asp:TableRow>
    </asp:Table>
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="OK" OnClick="RadButtonOK_click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_click" />
</asp:Content>
