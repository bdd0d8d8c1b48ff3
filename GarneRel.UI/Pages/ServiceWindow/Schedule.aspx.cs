/*
 * Lets a user pick one of a collection's MaintainceWindows schedules from CbWindows and edit it,
 * or fill the same form to create a new one. On first load the windows for the collectionId
 * request value are fetched, cached in Session["windows"] and listed after a placeholder at index
 * 0. Choosing an entry reads that cache and copies the window into the form, showing the table for
 * its recurrence kind. The OK button checks the shared fields and builds the window class for the
 * selected recurrence (0 once, 1 weekly, 2 monthly, 3 daily). It calls create when the placeholder
 * is selected and UpdateSchedule otherwise, then resets the form and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core.UI;
using static GarneRel.ConfigMgr.Collections;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.ServiceWindow
{
    public partial class Schedule : BaseDialog
    {
        /// <summary>
        /// Set by LoadWindows, and on selection postbacks from Session["windows"]; like any page
        /// field it lasts only for one request.
        /// </summary>
        IList<MaintainceWindows> list = null;
        /// <summary>
        /// Filled from the request on every Page_Load and passed to GetMaintainceWindows and to
        /// every window constructor; it is null if the request carries no collectionId.
        /// </summary>
        private string selectedCollectionId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // These attributes are added outside the IsPostBack check, so they are set again on
            // every request, postbacks included.
            RadioListReccurrence.Attributes.Add("onchange", "ReccurrenceChanged();");
            RbMonthlyDay.Attributes.Add("onchange", "RbMonthlyDayChanged();");
            RbMonthlyLastDayOfMonth.Attributes.Add("onchange", "RbMonthlyLastDayOfMonthChanged();");
            RbMonthlyWeekdays.Attributes.Add("onchange", "RbMonthlyWeekdaysChanged();");

            // The Request indexer looks in the query string, form, cookies and server variables.
            // This must run on every request because the field starts empty on each new page
            // instance, and the save methods need it on postbacks.
            selectedCollectionId = Request["collectionId"];
            // On postbacks the window list and the monthly combo boxes are not rebuilt here;
            // RadButtonOK_click rebuilds them itself after a save.
            if (!IsPostBack)
            {
                LoadWindows();
                SetRecurrence();
            }
        }

        /// <summary>
        /// Puts the form in its one-off layout and appends the week-index and weekday choices to
        /// the monthly combo boxes. Each item's text and value are the enum name.
        /// GetSelectedWeekIndex, GetSelectedWeekOrder and LoadMaintainceWindows rely on that when
        /// they match or set SelectedValue by name.
        /// </summary>
        private void SetRecurrence()
        {
            // Visibility is set through inline style attributes; only the one-off table is shown
            // at first.
            tableReccurenceOnce.Attributes.Add("style", "display:inline");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");

            #region Fill combobox for monthly week order
            foreach (MaintainceWindowsMonthlyByWeedorder.WeekIndex weekInd in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.WeekIndex)))
            {
                RadComboBoxItem item = new RadComboBoxItem(weekInd.ToString(), weekInd.ToString());
                CbMonthlyWeekIndex.Items.Add(item);
            }
            foreach (MaintainceWindowsMonthlyByWeedorder.EnumWeekDays weekInd in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.EnumWeekDays)))
            {
                RadComboBoxItem item = new RadComboBoxItem(weekInd.ToString(), weekInd.ToString());
                CbMonthlyWeekDays.Items.Add(item);
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds CbWindows from the server list for selectedCollectionId. The list is also kept
        /// in Session["windows"] because the page field does not survive to a later postback, and
        /// CbWindows_SelectedIndexChanged reads it back from there. The placeholder always sits at
        /// index 0 with value "0". Each real entry uses the window's ServiceWindowID as its value
        /// and its Description as its text.
        /// </summary>
        private void LoadWindows()
        {
            // Items are cleared first, so a reload after saving does not list the windows a second
            // time.
            CbWindows.Items.Clear();
            list = GarneRel.ConfigMgr.Collections.MaintainceWindows.GetMaintainceWindows(selectedCollectionId);
            Session["windows"] = list;
            RadComboBoxItem placeholderItem = new RadComboBoxItem();
            placeholderItem.Value = "0";
            placeholderItem.Text = "Create a new maintainance window";
            CbWindows.Items.Add(placeholderItem);
            foreach (GarneRel.ConfigMgr.Collections.MaintainceWindows wind in list)
            {
                RadComboBoxItem item = new RadComboBoxItem();
                item.Value = wind.ServiceWindowID;
                item.Text = wind.Description;
                CbWindows.Items.Add(item);
            }
        }

        /// <summary>
        /// Index 0 is the placeholder, so the form is blanked for a new window. Any other entry is
        /// looked up in the cached session list by ServiceWindowID, compared case-insensitively
        /// through ToLower, and copied into the form. If no cached window matches, the form stays
        /// as it was apart from the button text. If several match, each is loaded in turn and the
        /// last one wins.
        /// </summary>
        protected void CbWindows_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (CbWindows.SelectedIndex == 0)
            {
                ClearAllFields();
                // The text is only a label; the save methods choose between create and update from
                // CbWindows.SelectedIndex, not from this text.
                RadButtonOK.Text = "Create";
            }
            else
            {
                RadButtonOK.Text = "Update";
                // The cache from LoadWindows is used instead of a new server query, so the form
                // shows the window as it was when the list was last loaded.
                list = (List<MaintainceWindows>)Session["windows"];
                foreach (GarneRel.ConfigMgr.Collections.MaintainceWindows win in list)
                {
                    if (win.ServiceWindowID.ToLower() == CbWindows.SelectedItem.Value.ToLower())
                    {
                        LoadMaintainceWindows(win);
                    }
                }
            }
        }

        /// <summary>
        /// ValuesSet checks only the shared fields; the recurrence-specific inputs are parsed
        /// inside each Create method, whose own catch reports failures. After the switch the form,
        /// the window list and the recurrence layout are reset whether or not the save succeeded.
        /// An exception escaping any of these steps is swallowed with no message.
        /// </summary>
        protected void RadButtonOK_click(object sender, EventArgs e)
        {
            try
            {
                if (ValuesSet())
                {
                    // These indexes match the ones LoadMaintainceWindows sets; any other index
                    // saves nothing but still resets the form.
                    switch (RadioListReccurrence.SelectedIndex)
                    {
                        case 0:
                            CreateScheduleNone();
                            break;
                        case 1: //weekly
                            CreateWeekly();
                            break;
                        case 2:
                            CreateMonthly();
                            break;//montlhy
                        case 3:
                            CreateScheduleDaily();
                            break; //daily
                    }
                    ClearAllFields();
                    // The list is fetched again from the server, so a window just created or
                    // renamed appears in CbWindows.
                    LoadWindows();
                    SetRecurrence();
                }
                else
                {
                    // Reached when any of the four checks in ValuesSet fails; nothing is saved.
                    gui.ShowNotification("Enter all details", GarneRel.Core.GUI.RadAlertIconType.Error, Page, null, null);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Maps the weekly radio index to a weekday, Monday at 0 through Sunday at 6. Any other
        /// index, including -1 when nothing is selected, gives Sunday. The switch in
        /// LoadMaintainceWindows is the reverse mapping, so both must change together if the radio
        /// order changes.
        /// </summary>
        private MaintainceWindowsWeekly.weekDays GetWeeklySelectedWeekDay()
        {
            if (RbWeeklyWeekdays.SelectedIndex == 0)//monday
                return MaintainceWindowsWeekly.weekDays.Monday;
            else if (RbWeeklyWeekdays.SelectedIndex == 1)//tuesday
                return MaintainceWindowsWeekly.weekDays.Tuesday;
            else if (RbWeeklyWeekdays.SelectedIndex == 2)//wednesday
                return MaintainceWindowsWeekly.weekDays.Wednesday;
            else if (RbWeeklyWeekdays.SelectedIndex == 3)//thursday
                return MaintainceWindowsWeekly.weekDays.Thursday;
            else if (RbWeeklyWeekdays.SelectedIndex == 4)//friday
                return MaintainceWindowsWeekly.weekDays.Friday;
            else if (RbWeeklyWeekdays.SelectedIndex == 5)//saturday
                return MaintainceWindowsWeekly.weekDays.Saturday;
            else if (RbWeeklyWeekdays.SelectedIndex == 6)//Sunday
                return MaintainceWindowsWeekly.weekDays.Sunday;
            else//default
                return MaintainceWindowsWeekly.weekDays.Sunday;
        }

        /// <summary>
        /// Returns the WeekIndex whose name equals the selected value of CbMonthlyWeekIndex,
        /// ignoring case. A selected item filled in by SetRecurrence always matches; when nothing
        /// matches, the result is First.
        /// </summary>
        private MaintainceWindowsMonthlyByWeedorder.WeekIndex GetSelectedWeekIndex()
        {
            foreach (MaintainceWindowsMonthlyByWeedorder.WeekIndex weekind in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.WeekIndex)))
            {
                if (weekind.ToString().ToLower() == CbMonthlyWeekIndex.SelectedValue.ToLower())
                    return weekind;
            }
            return MaintainceWindowsMonthlyByWeedorder.WeekIndex.First;
        }

        /// <summary>
        /// Returns the EnumWeekDays value named by the selected value of CbMonthlyWeekDays,
        /// compared case-insensitively; when nothing matches, the result is Monday.
        /// </summary>
        private MaintainceWindowsMonthlyByWeedorder.EnumWeekDays GetSelectedWeekOrder()
        {
            foreach (MaintainceWindowsMonthlyByWeedorder.EnumWeekDays week in Enum.GetValues(typeof(MaintainceWindowsMonthlyByWeedorder.EnumWeekDays)))
            {
                if (week.ToString().ToLower() == CbMonthlyWeekDays.SelectedValue.ToLower())
                    return week;
            }
            return MaintainceWindowsMonthlyByWeedorder.EnumWeekDays.Monday;
        }

        /// <summary>
        /// Copies a saved window into the form. All four recurrence tables are hidden first, and
        /// the table for the window's concrete type is shown again below. The is-checks pick the
        /// type: once sets recurrence 0 and weekly sets 1. The three monthly kinds all use 2 and
        /// the monthly table and are told apart by which monthly radio button is checked. Daily
        /// sets 3 with the custom table.
        /// </summary>
        private void LoadMaintainceWindows(GarneRel.ConfigMgr.Collections.MaintainceWindows win)
        {
            tableReccurenceOnce.Attributes.Add("style", "display:none");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");

            TbName.Text = win.Name;
            CbUTC.Checked = win.isGMT;
            // One start time feeds both the date picker and the start time picker; the save
            // methods later take the date from the first and the hour and minute from the second.
            DatePickerEffectiveDate.SelectedDate = (win.StartTime);
            RadTimePickerStart.DbSelectedDate = win.StartTime;
            // The end picker is set to start plus duration, and GetTimeSpan reads its hour and
            // minute back. A saved window that is saved again keeps a duration under a day.
            RadTimePickerEnd.DbSelectedDate = win.StartTime.AddTicks(win.Duration.Ticks);
            // The label shows only the Hours and Minutes parts, so a 1:30 duration reads "1
            // Hour(s) 30 minute(s)" and any whole days are left out.
            string dur = win.Duration.Hours.ToString() + " Hour(s) " + win.Duration.Minutes.ToString() + " minute(s)";
            TbDuration.Text = dur;
            // Window types other than 1, 4 and 5 keep "all". FindItemByValue returns null when the
            // combo box has no item with that value, hence the null check below.
            var scheduleType = RadComboBoxScheduleType.FindItemByValue("all");
            switch (win.EnumServiceWindowType)
            {
                case 1: scheduleType = RadComboBoxScheduleType.FindItemByValue("all"); break;
                case 4: scheduleType = RadComboBoxScheduleType.FindItemByValue("softwareupdates"); break;
                case 5: scheduleType = RadComboBoxScheduleType.FindItemByValue("ts"); break;
            }
            if (scheduleType != null)
                scheduleType.Selected = true;
            // The one-off kind has no extra fields; only its table and the recurrence index are
            // set.
            if (win is MaintainceWindowsNone)
            {
                tableReccurenceOnce.Attributes.Add("style", "display:inline");
                MaintainceWindowsNone none = (MaintainceWindowsNone)win;
                RadioListReccurrence.SelectedIndex = 0;
            }
            else if (win is MaintainceWindowsWeekly)
            {
                tableReccourenceWeekly.Attributes.Add("style", "display:inline");
                MaintainceWindowsWeekly weekly = (MaintainceWindowsWeekly)win;
                TbWeeklyRecurEvery.Text = weekly.RecurEvery.ToString();
                // Reverse of GetWeeklySelectedWeekDay; a weekday outside these cases leaves the
                // radio selection unchanged.
                switch (weekly.Weekday)
                {
                    case MaintainceWindowsWeekly.weekDays.Monday:
                        RbWeeklyWeekdays.SelectedIndex = 0; break;//monday
                    case MaintainceWindowsWeekly.weekDays.Tuesday:
                        RbWeeklyWeekdays.SelectedIndex = 1; break;//tuesday
                    case MaintainceWindowsWeekly.weekDays.Wednesday:
                        RbWeeklyWeekdays.SelectedIndex = 2; break;//wednesday
                    case MaintainceWindowsWeekly.weekDays.Thursday:
                        RbWeeklyWeekdays.SelectedIndex = 3; break;//thursday
                    case MaintainceWindowsWeekly.weekDays.Friday:
                        RbWeeklyWeekdays.SelectedIndex = 4; break;//friday
                    case MaintainceWindowsWeekly.weekDays.Saturday:
                        RbWeeklyWeekdays.SelectedIndex = 5; break;//saturday
                    case MaintainceWindowsWeekly.weekDays.Sunday:
                        RbWeeklyWeekdays.SelectedIndex = 6; break;//sunday
                }
                RadioListReccurrence.SelectedIndex = 1;
            }
            else if (win is MaintainceWindowsMonthlyByDate)
            {
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");

                MaintainceWindowsMonthlyByDate mon = (MaintainceWindowsMonthlyByDate)win;
                TbMonthly.Text = mon.ForNumberOfMonths.ToString();
                TbMonthlyDay.Text = mon.MonthDay.ToString();
                // Only this kind's radio button is set to checked here. CreateMonthly tests
                // RbMonthlyDay, RbMonthlyLastDayOfMonth and RbMonthlyWeekdays in that order and
                // uses the first one that is checked.
                RbMonthlyDay.Checked = true;
            }
            else if (win is MaintainceWindowsMonthlyByWeedorder)
            {
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");

                MaintainceWindowsMonthlyByWeedorder mon = (MaintainceWindowsMonthlyByWeedorder)win;
                TbMonthly.Text = mon.ForNumberOfMonths.ToString();
                RbMonthlyWeekdays.Checked = true;
                // Selected by enum name, matching the item values SetRecurrence built;
                // GetSelectedWeekOrder and GetSelectedWeekIndex read them back the same way.
                CbMonthlyWeekDays.SelectedValue = mon.EnumEnumWeekDays.ToString();
                CbMonthlyWeekIndex.SelectedValue = mon.EnumWeekIndex.ToString();
            }
            else if (win is MaintainceWindowsMonthlyLastDayOfTheMonth)
            {
                RadioListReccurrence.SelectedIndex = 2;
                TableRecurrenceMonthly.Attributes.Add("style", "display:inline");

                MaintainceWindowsMonthlyLastDayOfTheMonth mon = (MaintainceWindowsMonthlyLastDayOfTheMonth)win;
                TbMonthly.Text = mon.ForNumberOfMonths.ToString();
                RbMonthlyLastDayOfMonth.Checked = true;
            }
            else if (win is MaintainceWindowsDaily)
            {
                RadioListReccurrence.SelectedIndex = 3;
                TableRecurrenceCustom.Attributes.Add("style", "display:inline");

                MaintainceWindowsDaily custom = (MaintainceWindowsDaily)win;
                // DaySpan fills the daily recur-every box, which CreateScheduleDaily parses back
                // on save.
                TbDailyRecurEvery.Text = custom.DaySpan.ToString();
            }
        }

        /// <summary>
        /// Resets the form to a blank one-off window. Only the shared fields are blanked; the
        /// weekly, monthly and daily text boxes and radio choices keep their values while hidden.
        /// </summary>
        private void ClearAllFields()
        {
            RadioListReccurrence.SelectedIndex = 0;

            tableReccurenceOnce.Attributes.Add("style", "display:inline");
            tableReccourenceWeekly.Attributes.Add("style", "display:none");
            TableRecurrenceMonthly.Attributes.Add("style", "display:none");
            TableRecurrenceCustom.Attributes.Add("style", "display:none");

            TbName.Text = "";
            CbUTC.Checked = false;
            // Null pickers make ValuesSet fail, so a save straight after clearing asks for all
            // details.
            DatePickerEffectiveDate.SelectedDate = null;
            RadTimePickerStart.DbSelectedDate = null;
            RadTimePickerEnd.DbSelectedDate = null;
            TbDuration.Text = "";
            var scheduleType = RadComboBoxScheduleType.FindItemByValue("all");
            if (scheduleType != null)
                scheduleType.Selected = true;
        }

        /// <summary>
        /// The dialog is closed on the client: the registered script hands RadClose to
        /// Sys.Application.add_load, so it runs once the client application has loaded after this
        /// postback.
        /// </summary>
        protected void RadButtonCancel_click(object sender, EventArgs e)
        {
            string closescript = @"<script language='javascript' type='text/javascript'>Sys.Application.add_load(RadClose);</script>";
            Page.ClientScript.RegisterStartupScript(GetType(), "RadClose", closescript);
        }

        /// <summary>
        /// Builds a one-off window from the shared fields and either creates it or updates the
        /// selected one. The description is always empty. Any exception, from reading the pickers
        /// or from the server call, ends in the catch with the update error message, also when a
        /// new window was being created.
        /// </summary>
        private void CreateScheduleNone()
        {
            try
            {
                var name = TbName.Text;
                var descr = "";
                // Only the hour and minute of the time picker are used; its date part and seconds
                // are dropped when start is rebuilt below.
                DateTime date = RadTimePickerStart.SelectedDate.Value;
                TimeSpan duration = GetTimeSpan();
                DateTime start = DatePickerEffectiveDate.SelectedDate.Value;
                // Example: effective day D with start time 22:40:15 gives D at 22:40:00.
                start = new DateTime(start.Year, start.Month, start.Day, date.Hour, date.Minute, 0);
                bool GMT = CbUTC.Checked;
                MaintainceWindows.ServiceWindowType type = MaintainceWindows.ServiceWindowType.GENERAL;
                // An unknown combo value keeps GENERAL, the default set above. The same mapping is
                // repeated in each Create method and mirrors the numeric cases in
                // LoadMaintainceWindows.
                switch (RadComboBoxScheduleType.SelectedValue)
                {
                    case "all":
                        type = MaintainceWindows.ServiceWindowType.GENERAL;
                        break;
                    case "softwareupdates":
                        type = MaintainceWindows.ServiceWindowType.SoftwareUpdates;
                        break;
                    case "ts":
                        type = MaintainceWindows.ServiceWindowType.OSD;
                        break;
                }
                MaintainceWindowsNone window = new MaintainceWindowsNone(name, descr, duration, start, GMT, type, selectedCollectionId);
                // Index 0 is the placeholder from LoadWindows and so means a new window; otherwise
                // the selected item's value is the ServiceWindowID passed to UpdateSchedule.
                if (CbWindows.SelectedIndex == 0)
                {
                    if (window.create())
                        gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }
                else
                {
                    if (window.UpdateSchedule(CbWindows.SelectedValue))
                        gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
            }

        }

        /// <summary>
        /// Uses the same shared fields and create-or-update choice as CreateScheduleNone. It adds
        /// the weekday from GetWeeklySelectedWeekDay and an interval from TbWeeklyRecurEvery.
        /// </summary>
        private void CreateWeekly()
        {
            try
            {
                var name = TbName.Text;
                var descr = "";
                DateTime date = RadTimePickerStart.SelectedDate.Value;
                TimeSpan duration = GetTimeSpan();
                DateTime start = DatePickerEffectiveDate.SelectedDate.Value;
                start = new DateTime(start.Year, start.Month, start.Day, date.Hour, date.Minute, 0);
                bool GMT = CbUTC.Checked;
                MaintainceWindows.ServiceWindowType type = MaintainceWindows.ServiceWindowType.GENERAL;
                switch (RadComboBoxScheduleType.SelectedValue)
                {
                    case "all":
                        type = MaintainceWindows.ServiceWindowType.GENERAL;
                        break;
                    case "softwareupdates":
                        type = MaintainceWindows.ServiceWindowType.SoftwareUpdates;
                        break;
                    case "ts":
                        type = MaintainceWindows.ServiceWindowType.OSD;
                        break;
                }
                var weekDay = GetWeeklySelectedWeekDay();
                // ValuesSet does not check this box. Empty or non-numeric text makes int.Parse
                // throw, and the catch shows the error notification without saving. No range check
                // is made, so 0 or a negative number is passed on as typed.
                var recurEvery = int.Parse(TbWeeklyRecurEvery.Text);

                MaintainceWindowsWeekly window = new MaintainceWindowsWeekly(name, descr, duration, start, GMT, type, selectedCollectionId, recurEvery, weekDay);
                if (CbWindows.SelectedIndex == 0)
                {
                    if (window.create())
                        gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }
                else
                {
                    if (window.UpdateSchedule(CbWindows.SelectedValue))
                        gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }

            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
            }
        }

        /// <summary>
        /// Chooses one of three monthly kinds by the first checked radio button: day of month, last
        /// day of month, or week index with weekday. All three read TbMonthly as the month count.
        /// If none of the radio buttons is checked, nothing is saved and no notification appears.
        /// </summary>
        private void CreateMonthly()
        {
            try
            {
                var name = TbName.Text;
                var descr = "";
                DateTime date = RadTimePickerStart.SelectedDate.Value;
                TimeSpan duration = GetTimeSpan();
                DateTime start = DatePickerEffectiveDate.SelectedDate.Value;
                start = new DateTime(start.Year, start.Month, start.Day, date.Hour, date.Minute, 0);
                bool GMT = CbUTC.Checked;
                MaintainceWindows.ServiceWindowType type = MaintainceWindows.ServiceWindowType.GENERAL;
                switch (RadComboBoxScheduleType.SelectedValue)
                {
                    case "all":
                        type = MaintainceWindows.ServiceWindowType.GENERAL;
                        break;
                    case "softwareupdates":
                        type = MaintainceWindows.ServiceWindowType.SoftwareUpdates;
                        break;
                    case "ts":
                        type = MaintainceWindows.ServiceWindowType.OSD;
                        break;
                }

                if (RbMonthlyDay.Checked)
                {
                    var forNumberofMonths = int.Parse(TbMonthly.Text);
                    // A day number is passed on without a range check; only unparsable text fails,
                    // through the catch.
                    var monthDay = int.Parse(TbMonthlyDay.Text);

                    MaintainceWindowsMonthlyByDate window = new MaintainceWindowsMonthlyByDate(name, descr, duration, start, GMT, type, selectedCollectionId, forNumberofMonths, monthDay);
                    if (CbWindows.SelectedIndex == 0)
                    {
                        if (window.create())
                            gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                    else
                    {
                        if (window.UpdateSchedule(CbWindows.SelectedValue))
                            gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                }
                else if (RbMonthlyLastDayOfMonth.Checked)
                {
                    var forNumberofMonths = int.Parse(TbMonthly.Text);
                    MaintainceWindowsMonthlyLastDayOfTheMonth window = new MaintainceWindowsMonthlyLastDayOfTheMonth(name, descr, duration, start, GMT, type, selectedCollectionId, forNumberofMonths);
                    if (CbWindows.SelectedIndex == 0)
                    {
                        if (window.create())
                            gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                    else
                    {
                        if (window.UpdateSchedule(CbWindows.SelectedValue))
                            gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                }
                else if (RbMonthlyWeekdays.Checked)
                {
                    // Both fall back to their defaults, First and Monday, when the combo selection
                    // matches no enum name.
                    var weekIndex = GetSelectedWeekIndex();
                    var weekOrder = GetSelectedWeekOrder();
                    var forNumberofMonths = int.Parse(TbMonthly.Text);

                    // The argument order differs from the by-date constructor: week index and
                    // weekday come before the month count here.
                    MaintainceWindowsMonthlyByWeedorder window = new MaintainceWindowsMonthlyByWeedorder(name, descr, duration, start, GMT, type, selectedCollectionId, weekIndex, weekOrder, forNumberofMonths);
                    if (CbWindows.SelectedIndex == 0)
                    {
                        if (window.create())
                            gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                    else
                    {
                        if (window.UpdateSchedule(CbWindows.SelectedValue))
                            gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
            }
        }

        /// <summary>
        /// The text of TbDailyRecurEvery becomes DaySpan. As in the other Create methods, a parse
        /// failure ends in the catch and nothing is saved.
        /// </summary>
        private void CreateScheduleDaily()
        {
            try
            {
                var name = TbName.Text;
                var descr = "";
                DateTime date = RadTimePickerStart.SelectedDate.Value;
                TimeSpan duration = GetTimeSpan();
                DateTime start = DatePickerEffectiveDate.SelectedDate.Value;
                start = new DateTime(start.Year, start.Month, start.Day, date.Hour, date.Minute, 0);
                bool GMT = CbUTC.Checked;
                MaintainceWindows.ServiceWindowType type = MaintainceWindows.ServiceWindowType.GENERAL;
                switch (RadComboBoxScheduleType.SelectedValue)
                {
                    case "all":
                        type = MaintainceWindows.ServiceWindowType.GENERAL;
                        break;
                    case "softwareupdates":
                        type = MaintainceWindows.ServiceWindowType.SoftwareUpdates;
                        break;
                    case "ts":
                        type = MaintainceWindows.ServiceWindowType.OSD;
                        break;
                }

                var daySpan = int.Parse(TbDailyRecurEvery.Text);

                MaintainceWindowsDaily window = new MaintainceWindowsDaily(name, descr, duration, start, GMT, type, selectedCollectionId, daySpan);
                if (CbWindows.SelectedIndex == 0)
                {
                    if (window.create())
                        gui.ShowNotification("Schedule was created.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error creating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }
                else
                {
                    if (window.UpdateSchedule(CbWindows.SelectedValue))
                        gui.ShowNotification("Schedule was updated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page, null, null);
                    else
                        gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
                }


            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error updating schedule!", GarneRel.Core.GUI.RadAlertIconType.Warning, Page, null, null);
            }
        }

        /// <summary>
        /// Checks only the name and the three pickers. Every check runs, and any failure makes the
        /// result false. A name made of spaces passes, and the recurrence-specific boxes are not
        /// checked here.
        /// </summary>
        private bool ValuesSet()
        {
            bool complete = true;
            if (TbName.Text == "")
            {
                complete = false;
            }
            if (!RadTimePickerStart.SelectedDate.HasValue)
            {
                complete = false;
            }
            if (!RadTimePickerEnd.SelectedDate.HasValue)
            {
                complete = false;
            }
            if (!DatePickerEffectiveDate.SelectedDate.HasValue)
            {
                complete = false;
            }
            return complete;
        }

        /// <summary>
        /// Duration is counted in hours and minutes from the start and end pickers. An end time
        /// below the start time is taken as the next day: 22:40 to 02:10 gives -20:30, then
        /// 24:00 - 20:30 = 3:30.
        /// </summary>
        private TimeSpan GetTimeSpan()
        {

            // Reading Value needs both pickers to hold a time; the Create methods call this only
            // after ValuesSet has checked that.
            DateTime start = RadTimePickerStart.SelectedDate.Value;
            DateTime end = RadTimePickerEnd.SelectedDate.Value;

            // The difference falls within one day either way, so one wrap of 24 hours is enough
            // to bring it below 24 hours and not below zero.
            TimeSpan duration = new TimeSpan(end.Hour, end.Minute, 0) - new TimeSpan(start.Hour, start.Minute, 0);
            if (duration < TimeSpan.Zero)
            {
                duration = duration.Add(new TimeSpan(24, 0, 0));
            }

            // Equal start and end times give a zero duration; the value never reaches 24 hours.

            return duration;
        }
    }
}
