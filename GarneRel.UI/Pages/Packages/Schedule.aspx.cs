/*
 * Builds a deployment schedule for the advertisement program named by the ID request value, or a
 * new start time when ID is empty. On first load Page_Load lists the program's existing schedules,
 * keeping the list in session, and fills the monthly week combo boxes. Picking an existing
 * schedule fills the form according to that schedule's concrete type. OK checks the start date and
 * time, then builds the schedule type that matches the selected recurrence option. It stores that
 * schedule's token in a per-user cache keyed by display string, then asks to close the window with
 * display string, token string and caller joined by "$$".
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using static GarneRel.ConfigMgr.Collections;
using GarneRel.Core;
using static GarneRel.ConfigMgr.DeploymentSchedule;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Packages
{
    public partial class Schedule : BaseDialog
    {
        /// <summary>
        /// Filled by LoadWindows and, on a later postback, read back from session, because instance
        /// fields are lost between requests.
        /// </summary>
        private List<GarneRel.ConfigMgr.DeploymentSchedule.Schedule> mList = null;
        /// <summary>
        /// Holds the ID request value. It is passed to every schedule constructor, and when it is
        /// empty no existing schedules are loaded.
        /// </summary>
        private string mSelectedAdvertisementProgram = "";
        /// <summary>
        /// The caller request value, sent back as the last "$$" part of the value handed to
        /// CloseRadWindow. It is empty when the request has no caller.
        /// </summary>
        private string caller = string.Empty;
        protected new void Page_Load(object sender, EventArgs e)
        {
            caller = Request["caller"] != null ? Request["caller"].ToString() : string.Empty;
            // These attributes name browser functions, which the page's script must define, to run
            // when the recurrence or monthly option changes.
            RadioListReccurrence.Attributes.Add("onchange", "ReccurrenceChanged();");
            RbMonthlyDay.Attributes.Add("onchange", "RbMonthlyDayChanged();");
            RbMonthlyLastDayOfMonth.Attributes.Add("onchange", "RbMonthlyLastDayOfMonthChanged();");
            RbMonthlyWeekdays.Attributes.Add("onchange", "RbMonthlyWeekdaysChanged();");

            mSelectedAdvertisementProgram = Request["ID"];
            if (String.IsNullOrEmpty(mSelectedAdvertisementProgram))
            {
                // For a new program the start fields default to the current moment with seconds
                // dropped. For example, at 14:37:52 StartTime becomes 14:37.
                StartDate.SelectedDate = DateTime.Now;
                StartDate.Calendar.FocusedDate = DateTime.Today;
                StartTime.SelectedTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
            }
            if (!IsPostBack)
            {
                if (!String.IsNullOrEmpty(mSelectedAdvertisementProgram))
                {
                    LoadWindows();
                }
                // Called only on first load, together with LoadWindows when an ID is present.
                SetRecurrence();
            }
        }

        private void SetRecurrence()
        {
            // Only the one-time panel starts visible. Each recurrence panel is shown or hidden
            // through its inline display style.
            tableReccurenceOnce.Attributes.Add("style", "display:inline");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");

            // Each item uses the enum member name as both text and value. GetSelectedWeekIndex and
            // GetSelectedWeekOrder later match these names, ignoring case, against the WeekOrder
            // and EnumWeekDay names.
            foreach (MaintainceWindowsMonthlyByWeedorder.WeekIndex week in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.WeekIndex)))
            {
                RadComboBoxItem rcbItem = new RadComboBoxItem(week.ToString(), week.ToString());
                CbMonthlyWeekIndex.Items.Add(rcbItem);
            }
            foreach (MaintainceWindowsMonthlyByWeedorder.EnumWeekDays day in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.EnumWeekDays)))
            {
                RadComboBoxItem rcbItem = new RadComboBoxItem(day.ToString(), day.ToString());
                CbMonthlyWeekDays.Items.Add(rcbItem);
            }
        }

        private void LoadWindows()
        {
            LabelMaintenanceWindows.Visible = true;
            CbWindows.Visible = true;
            CbWindows.Items.Clear();

            mList = GarneRel.ConfigMgr.DeploymentSchedule.Schedule.GetSchedules(mSelectedAdvertisementProgram);
            // Kept in session so that CbWindows_SelectedIndexChanged can find the chosen schedule
            // on a later postback.
            Session["advertisementSchedules"] = mList;
            // This item is always added first, so SelectedIndex 0 always means creating a new
            // schedule rather than loading one.
            RadComboBoxItem newWindow = new RadComboBoxItem();
            newWindow.Value = "0";
            newWindow.Text = "Create a new schedule";
            CbWindows.Items.Add(newWindow);

            foreach (GarneRel.ConfigMgr.DeploymentSchedule.Schedule item in mList)
            {
                RadComboBoxItem rcbItem = new RadComboBoxItem();
                // The token string serves as the item value and is the key used to find the
                // schedule again when it is selected.
                rcbItem.Value = item.tokenString;
                rcbItem.Text = item.DisplayString;
                CbWindows.Items.Add(rcbItem);
            }
        }

        protected void CbWindows_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Index 0 is the new-schedule entry, so the form is reset instead of loaded.
            if (CbWindows.SelectedIndex == 0)
            {
                ClearAllFields();
            }
            else
            {
                mList = (List<GarneRel.ConfigMgr.DeploymentSchedule.Schedule>)Session["advertisementSchedules"];
                foreach (GarneRel.ConfigMgr.DeploymentSchedule.Schedule item in mList)
                {
                    // The match ignores case. If several schedules share a token string, each one
                    // is loaded in turn and the last one decides the fields.
                    if (item.tokenString.ToLower() == CbWindows.SelectedItem.Value.ToLower())
                    {
                        LoadMaintainceWindows(item);
                    }
                }
            }
        }

        private void ClearAllFields()
        {
            // Resets to the one-time option. Clearing both start pickers makes ValuesSet fail
            // until the user enters them again.
            RadioListReccurrence.SelectedIndex = 0;
            tableReccurenceOnce.Attributes.Add("style", "display:inline");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");
            CbUTC.Checked = false;
            StartDate.SelectedDate = null;
            StartTime.SelectedDate = null;
        }

        private void LoadMaintainceWindows(GarneRel.ConfigMgr.DeploymentSchedule.Schedule win)
        {
            // All panels are hidden first, so only the one matching the schedule type is shown
            // below.
            tableReccurenceOnce.Attributes.Add("style", "display:none");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");
            CbUTC.Checked = win.isGMT;
            // Both pickers get the same DateTime. GetStartDatetime later takes year, month and day
            // from StartDate and hour and minute from StartTime.
            StartDate.SelectedDate = win.StartTime;
            StartTime.SelectedDate = win.StartTime;

            // The type tests run in order, and only the first match fills the form. Each branch
            // selects the RadioListReccurrence index that RadButtonOK_click maps back to the
            // matching create method.
            if (win is ScheduleNone)
            {
                tableReccurenceOnce.Attributes.Add("style", "display:inline");
                ScheduleNone scheduleOnce = (ScheduleNone)win;
                RadioListReccurrence.SelectedIndex = 0;
            }
            else if (win is ScheduleWeekly)
            {
                tableReccourenceWeekly.Attributes.Add("style", "display:inline");
                ScheduleWeekly scheduleWeekly = (ScheduleWeekly)win;
                TbWeeklyRecurEvery.Text = scheduleWeekly.ForNumberOfWeeks.ToString();

                // Monday maps to index 0 and sunday to index 6, the same order
                // GetWeeklySelectedWeekDay reverses.
                switch (scheduleWeekly.day)
                {
                    case ScheduleWeekly.weekDays.monday:
                        RbWeeklyWeekdays.SelectedIndex = 0;
                        break;
                    case ScheduleWeekly.weekDays.Tuesday:
                        RbWeeklyWeekdays.SelectedIndex = 1;
                        break;
                    case ScheduleWeekly.weekDays.Wednsday:
                        RbWeeklyWeekdays.SelectedIndex = 2;
                        break;
                    case ScheduleWeekly.weekDays.Thursday:
                        RbWeeklyWeekdays.SelectedIndex = 3;
                        break;
                    case ScheduleWeekly.weekDays.Friday:
                        RbWeeklyWeekdays.SelectedIndex = 4;
                        break;
                    case ScheduleWeekly.weekDays.Saturday:
                        RbWeeklyWeekdays.SelectedIndex = 5;
                        break;
                    case ScheduleWeekly.weekDays.sunday:
                        RbWeeklyWeekdays.SelectedIndex = 6;
                        break;
                }
                RadioListReccurrence.SelectedIndex = 1;
            }
            else if (win is ScheduleMonthlyByDate)
            {
                // All three monthly kinds share index 2 and one panel. They are told apart by
                // which radio button is checked: day of month, week order, or last day.
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");
                ScheduleMonthlyByDate scheduleMonthly = (ScheduleMonthlyByDate)win;
                TbMonthly.Text = scheduleMonthly.ForNumberOfMonths.ToString();
                TbMonthlyDay.Text = scheduleMonthly.MonthDay.ToString();
                RbMonthlyDay.Checked = true;
            }
            else if (win is ScheduleMonthlyByWeedorder)
            {
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");
                ScheduleMonthlyByWeedorder scheduleMonthly = (ScheduleMonthlyByWeedorder)win;
                TbMonthly.Text = scheduleMonthly.ForNumberOfMonths.ToString();
                RbMonthlyWeekdays.Checked = true;
                // The values are set by enum name, which matches the items SetRecurrence created
                // from the enum member names.
                CbMonthlyWeekDays.SelectedValue = scheduleMonthly.EnumEnumWeekDays.ToString();
                CbMonthlyWeekIndex.SelectedValue = scheduleMonthly.EnumWeekOrder.ToString();
            }
            else if (win is ScheduleMonthlyLastDayOfTheMonth)
            {
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");
                ScheduleMonthlyLastDayOfTheMonth scheduleMonthlyLastDay = (ScheduleMonthlyLastDayOfTheMonth)win;
                TbMonthly.Text = scheduleMonthlyLastDay.ForNumberOfMonths.ToString();
                RbMonthlyLastDayOfMonth.Checked = true;
            }
            else if (win is ScheduleCustom)
            {
                RadioListReccurrence.SelectedIndex = 3;
                TableRecurrenceCustom.Attributes.Add("style", "display:inline");
                ScheduleCustom scheduleCustom = (ScheduleCustom)win;
                TbDailyRecurEvery.Text = scheduleCustom.RecurEvery.ToString();
            }
        }

        protected void RadButtonOK_click(object sender, EventArgs e)
        {
            try
            {
                if (ValuesSet())
                {
                    // Index 0 creates a one-time schedule, 1 a weekly one, 2 a monthly one and 3 a
                    // custom one. Any other index creates nothing.
                    switch (RadioListReccurrence.SelectedIndex)
                    {
                        case 0:
                            CreateScheduleNone();
                            break;
                        case 1:
                            CreateWeekly();
                            break;
                        case 2:
                            CreateMonthly();
                            break;
                        case 3:
                            CreateScheduleDaily();
                            break;
                    }
                    // These resets run even when the create method caught an error and showed its
                    // warning.
                    ClearAllFields();
                    LoadWindows();
                    SetRecurrence();
                }
                else
                {
                    gui.ShowNotification("Enter all details", GUI.RadAlertIconType.Error, Page);
                }
            }
            catch (Exception ex)
            {
                // The create methods catch their own errors, so this catch sees failures from
                // ValuesSet and the resets. Those failures are logged and not shown to the user.
                Logging.AddNew(LogType.System, "error in Pages.Packages.RadButtonOK_click. error: " + ex.Message, LogLevel.Information);
            }
        }

        /// <summary>
        /// Only the start date and time are required here. Recurrence text boxes are checked later
        /// by int.Parse inside each create method, whose catch shows "Error updating schedule!".
        /// </summary>
        private bool ValuesSet()
        {
            bool toreturn = true;
            if (!StartTime.SelectedDate.HasValue)
            {
                toreturn = false;
            }
            if (!StartDate.SelectedDate.HasValue)
            {
                toreturn = false;
            }
            return toreturn;
        }

        protected void RadButtonCancel_click(object sender, EventArgs e)
        {
            // Sys.Application.add_load runs RadClose once the ASP.NET AJAX client application has
            // loaded.
            string script = "<script type='text/javascript'>Sys.Application.add_load(RadClose);</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "RadClose", script);    
        }

        private ScheduleWeekly.weekDays GetWeeklySelectedWeekDay()
        {
            // Indexes 0 to 5 map to Monday through Saturday. Every other index, including -1 when
            // nothing is selected, returns sunday.
            if (RbWeeklyWeekdays.SelectedIndex == 0)
            {
                return ScheduleWeekly.weekDays.monday;
            }
            else if (RbWeeklyWeekdays.SelectedIndex == 1)
            {
                return ScheduleWeekly.weekDays.Tuesday;
            }
            else if (RbWeeklyWeekdays.SelectedIndex == 2)
            {
                return ScheduleWeekly.weekDays.Wednsday;
            }
            else if (RbWeeklyWeekdays.SelectedIndex == 3)
            {
                return ScheduleWeekly.weekDays.Thursday;
            }
            else if (RbWeeklyWeekdays.SelectedIndex == 4)
            {
                return ScheduleWeekly.weekDays.Friday;
            }
            else if (RbWeeklyWeekdays.SelectedIndex == 5)
            {
                return ScheduleWeekly.weekDays.Saturday;
            }
            else
            {
                return ScheduleWeekly.weekDays.sunday;
            }
        }
        /// <summary>
        /// Returns the WeekOrder whose name matches CbMonthlyWeekIndex's value, ignoring case, and
        /// falls back to First when no name matches.
        /// </summary>
        private ScheduleMonthlyByWeedorder.WeekOrder GetSelectedWeekIndex()
        {
            foreach (ScheduleMonthlyByWeedorder.WeekOrder item in Enum.GetValues(typeof(ScheduleMonthlyByWeedorder.WeekOrder)))
            {
                if (item.ToString().ToLower() == CbMonthlyWeekIndex.SelectedValue.ToLower())
                {
                    return item;
                }
            }
            return ScheduleMonthlyByWeedorder.WeekOrder.First;
        }
        /// <summary>
        /// Returns the EnumWeekDay whose name matches CbMonthlyWeekDays's value, ignoring case, and
        /// falls back to Monday when no name matches.
        /// </summary>
        private ScheduleMonthlyByWeedorder.EnumWeekDay GetSelectedWeekOrder()
        {
            foreach (ScheduleMonthlyByWeedorder.EnumWeekDay item in Enum.GetValues(typeof(ScheduleMonthlyByWeedorder.EnumWeekDay)))
            {
                if (item.ToString().ToLower() == CbMonthlyWeekDays.SelectedValue.ToLower())
                {
                    return item;
                }
            }
            return ScheduleMonthlyByWeedorder.EnumWeekDay.Monday;
        }

        private DateTime GetStartDatetime()
        {
            // Value throws when a picker is empty, and ValuesSet guards against that before any
            // create method runs.
            DateTime time = StartTime.SelectedDate.Value;
            DateTime date = StartDate.SelectedDate.Value;

            // Seconds are always zero. For example, a StartTime of 09:05:40 gives 09:05:00 on the
            // StartDate day.
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        private void CreateScheduleNone()
        {
            try
            {
                ScheduleNone schOnce = new ScheduleNone(GetStartDatetime(), CbUTC.Checked, mSelectedAdvertisementProgram);
                string str = schOnce.GetScheduleTokenString();
                string displayString = schOnce.DisplayString;

                // The cache entry is per user. The as-cast yields null when the entry is missing
                // or of another type, and a fresh dictionary is then used.
                var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                // The indexer replaces any token already stored under the same display string
                // instead of throwing.
                tokens[displayString] = schOnce.GetScheduleToken();

                Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);
                // For example, display string D, token T and an empty caller give "D$$T$$".
                GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" +caller, true);
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GUI.RadAlertIconType.Warning, Page);
                Logging.AddNew(LogType.System, "error in Pages.Packages.CreateScheduleNone. error: " + ex.Message, LogLevel.Information);
            }
        }
        private void CreateWeekly()
        {
            try
            {
                ScheduleWeekly.weekDays day = GetWeeklySelectedWeekDay();
                // Empty or non-numeric text throws here and is reported by this method's catch.
                int recurEvery = int.Parse(TbWeeklyRecurEvery.Text);

                ScheduleWeekly schWeekly = new ScheduleWeekly(GetStartDatetime(), CbUTC.Checked, mSelectedAdvertisementProgram, recurEvery, day);

                string str = schWeekly.GetScheduleTokenString();
                string displayString = schWeekly.DisplayString;

                var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                tokens[displayString] = schWeekly.GetScheduleToken();

                Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);

                GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" +caller, true);
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GUI.RadAlertIconType.Warning, Page);
                Logging.AddNew(LogType.System, "error in Pages.Packages.CreateWeekly. error: " + ex.Message, LogLevel.Information);
            }
        }
        private void CreateMonthly()
        {
            try
            {
                // One of the three radio buttons picks the monthly kind. When none is checked,
                // nothing is created and the window is not closed.
                if (RbMonthlyDay.Checked)
                {
                    int recurEvery = int.Parse(TbMonthly.Text);
                    int monthDay = int.Parse(TbMonthlyDay.Text);

                    ScheduleMonthlyByDate schMonthlyByDate = new ScheduleMonthlyByDate(GetStartDatetime(), CbUTC.Checked, mSelectedAdvertisementProgram, recurEvery, monthDay);

                    string str = schMonthlyByDate.GetScheduleTokenString();
                    string displayString = schMonthlyByDate.DisplayString;


                    var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                    if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                    tokens[displayString] = schMonthlyByDate.GetScheduleToken();

                    Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);

                    GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" +caller, true);
                }
                else if (RbMonthlyLastDayOfMonth.Checked)
                {
                    int recurEvery = int.Parse(TbMonthly.Text);

                    ScheduleMonthlyLastDayOfTheMonth schMonthlyLastDay = new ScheduleMonthlyLastDayOfTheMonth(GetStartDatetime(), CbUTC.Checked, mSelectedAdvertisementProgram, recurEvery);

                    string str = schMonthlyLastDay.GetScheduleTokenString();
                    string displayString = schMonthlyLastDay.DisplayString;

                    var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                    if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                    tokens[displayString] = schMonthlyLastDay.GetScheduleToken();

                    Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);

                    GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" +caller, true);
                }
                else if (RbMonthlyWeekdays.Checked)
                {
                    ScheduleMonthlyByWeedorder.WeekOrder weekIndex = GetSelectedWeekIndex();
                    ScheduleMonthlyByWeedorder.EnumWeekDay day = GetSelectedWeekOrder();
                    int recurEvery = int.Parse(TbMonthly.Text);
                    // Here the recurrence count comes after week index and weekday, unlike
                    // ScheduleMonthlyByDate, where it comes before the month day.
                    ScheduleMonthlyByWeedorder schMonthlyByWeedday = new ScheduleMonthlyByWeedorder(GetStartDatetime(),
                        CbUTC.Checked, mSelectedAdvertisementProgram, weekIndex, day, recurEvery);

                    string str = schMonthlyByWeedday.GetScheduleTokenString();
                    string displayString = schMonthlyByWeedday.DisplayString;

                    var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                    if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                    tokens[displayString] = schMonthlyByWeedday.GetScheduleToken();

                    Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);

                    GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" + caller, true);
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GUI.RadAlertIconType.Warning, Page);
                Logging.AddNew(LogType.System, "error in Pages.Packages.CreateMonthly. error: " + ex.Message, LogLevel.Information);
            }
        }
        private void CreateScheduleDaily()
        {
            try
            {
                int recurEvery = int.Parse(TbDailyRecurEvery.Text);
                // Days is the default. Index 0 selects Hours, 1 Minuts and 2 Days, and any other
                // index keeps Days.
                ScheduleCustom.EnumCustom recurType = ScheduleCustom.EnumCustom.Days;
                if (CbCustomType.SelectedIndex == 0)
                {
                    recurType = ScheduleCustom.EnumCustom.Hours;
                }
                else if (CbCustomType.SelectedIndex == 1)
                {
                    recurType = ScheduleCustom.EnumCustom.Minuts;
                }
                else if (CbCustomType.SelectedIndex == 2)
                {
                    recurType = ScheduleCustom.EnumCustom.Days;
                }
                ScheduleCustom schdailyCustom = new ScheduleCustom(GetStartDatetime(), CbUTC.Checked, mSelectedAdvertisementProgram, recurEvery, recurType);
                
                string str = schdailyCustom.GetScheduleTokenString();
                string displayString = schdailyCustom.DisplayString;

                var tokens = Core.Caching.GetCustom("ScheduleTokens", Page.User.Identity.Name) as Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>;
                if (tokens == null) tokens = new Dictionary<string, Microsoft.ConfigurationManagement.ManagementProvider.IResultObject>();

                tokens[displayString] = schdailyCustom.GetScheduleToken();

                Core.Caching.AddCustom("ScheduleTokens", Page.User.Identity.Name, tokens);

                GUI.CloseRadWindow(Page, displayString + "$$" + str + "$$" + caller, true);
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GUI.RadAlertIconType.Warning, Page);
                Logging.AddNew(LogType.System, "error in Pages.Packages.CreateScheduleDaily. error: " + ex.Message, LogLevel.Information);
            }
        }
    }
}
