namespace GarneRel.UI.Pages.ServiceWindow
{
    public partial class Schedule
    {
        protected global::Telerik.Web.UI.RadTextBox TbName;
        protected global::Telerik.Web.UI.RadComboBox CbWindows;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxScheduleType;
        protected global::Telerik.Web.UI.RadDatePicker DatePickerEffectiveDate;
        protected global::Telerik.Web.UI.RadTimePicker RadTimePickerStart;
        protected global::Telerik.Web.UI.RadTimePicker RadTimePickerEnd;
        protected global::Telerik.Web.UI.RadTextBox TbDuration;
        protected global::System.Web.UI.WebControls.CheckBox CbUTC;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioListReccurrence;
        protected global::System.Web.UI.WebControls.Table tableReccurenceOnce;
        protected global::Telerik.Web.UI.RadNumericTextBox TbDailyRecurEvery;
        protected global::System.Web.UI.WebControls.Table tableReccourenceWeekly;
        protected global::Telerik.Web.UI.RadNumericTextBox TbWeeklyRecurEvery;
        protected global::System.Web.UI.WebControls.RadioButtonList RbWeeklyWeekdays;
        protected global::System.Web.UI.WebControls.Table TableRecurrenceMonthly;
        protected global::Telerik.Web.UI.RadNumericTextBox TbMonthly;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyDay;
        protected global::Telerik.Web.UI.RadNumericTextBox TbMonthlyDay;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyWeekdays;
        protected global::Telerik.Web.UI.RadComboBox CbMonthlyWeekIndex;
        protected global::Telerik.Web.UI.RadComboBox CbMonthlyWeekDays;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyLastDayOfMonth;
        protected global::System.Web.UI.WebControls.Table TableRecurrenceCustom;
        protected global::Telerik.Web.UI.RadButton RadButtonOK;
    }
}
