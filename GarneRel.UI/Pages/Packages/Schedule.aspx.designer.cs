namespace GarneRel.UI.Pages.Packages
{
    public partial class Schedule
    {
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
        protected global::System.Web.UI.WebControls.Table TableStart;
        protected global::System.Web.UI.WebControls.TableRow TableRow1;
        protected global::System.Web.UI.WebControls.TableCell TableCell1;
        protected global::System.Web.UI.WebControls.Label LabelMaintenanceWindows;
        protected global::Telerik.Web.UI.RadComboBox CbWindows;
        protected global::System.Web.UI.WebControls.Table Table4;
        protected global::System.Web.UI.WebControls.TableRow TableRow2;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TableRow RowEffectiveDate;
        protected global::Telerik.Web.UI.RadDatePicker StartDate;
        protected global::Telerik.Web.UI.RadTimePicker StartTime;
        protected global::System.Web.UI.WebControls.TableRow RowUTC;
        protected global::System.Web.UI.WebControls.TableCell TableCell2;
        protected global::System.Web.UI.WebControls.CheckBox CbUTC;
        protected global::System.Web.UI.WebControls.Table Table3;
        protected global::System.Web.UI.WebControls.TableCell recurerenceType;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioListReccurrence;
        protected global::System.Web.UI.WebControls.TableCell space1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.TableCell recurrenceOnce;
        protected global::System.Web.UI.WebControls.Table tableReccurenceOnce;
        protected global::System.Web.UI.WebControls.Table tableReccourenceWeekly;
        protected global::System.Web.UI.WebControls.Table Table7;
        protected global::System.Web.UI.WebControls.Label Label17;
        protected global::Telerik.Web.UI.RadNumericTextBox TbWeeklyRecurEvery;
        protected global::System.Web.UI.WebControls.Label Label9;
        protected global::System.Web.UI.WebControls.Table weekdays;
        protected global::System.Web.UI.WebControls.RadioButtonList RbWeeklyWeekdays;
        protected global::System.Web.UI.WebControls.Table TableRecurrenceMonthly;
        protected global::System.Web.UI.WebControls.Label Label11;
        protected global::Telerik.Web.UI.RadNumericTextBox TbMonthly;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyDay;
        protected global::Telerik.Web.UI.RadNumericTextBox TbMonthlyDay;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyLastDayOfMonth;
        protected global::System.Web.UI.WebControls.RadioButton RbMonthlyWeekdays;
        protected global::Telerik.Web.UI.RadComboBox CbMonthlyWeekIndex;
        protected global::Telerik.Web.UI.RadComboBox CbMonthlyWeekDays;
        protected global::System.Web.UI.WebControls.Table TableRecurrenceCustom;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::Telerik.Web.UI.RadNumericTextBox TbDailyRecurEvery;
        protected global::Telerik.Web.UI.RadComboBox CbCustomType;
        protected global::Telerik.Web.UI.RadButton RadButtonOK;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
