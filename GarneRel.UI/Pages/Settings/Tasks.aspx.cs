/*
 * Code-behind for a settings page that edits the caching service sync schedule for each task type,
 * along with two MDT-related flags. The first request fills both combo boxes with enum names,
 * loads the schedule for the first task type and shows it through SetValues. Changing the task
 * type loads and shows that type's schedule. Saving writes the selected type, interval type and
 * interval, and writes the flags too when MDT is enabled. The schedule field lasts for one request
 * only, so each handler that uses it fills it first.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using CodeEngine.Framework.QueryBuilder;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using GarneRel.Core.LogManager;
using GarneRel.Core.ConfigMgr;
using GarneRel.WebAPI.HttpClientExtensions;






namespace GarneRel.UI.Pages.Settings
{
    public partial class Tasks : BaseDialog
    {
        private CachingServiceSyncSchedule schedule;
        
        public void buttonSaveChangesClick(object sender, EventArgs e)
        {
            // The combo boxes are bound to plain name arrays, so SelectedValue is the enum name
            // that the parsing helpers expect. The numeric box holds a double, and the cast
            // truncates it, so 2.9 is saved as 2.
            CachingServiceSyncSchedule.SetSchedule(CachingServiceSyncSchedule.GetEnumSyncType(ComboBox_TaskType.SelectedValue.ToString()),
                                                   CachingServiceSyncSchedule.GetEnumIntervalType(ComboBox_TimeValuesPCs.SelectedValue.ToString()),
                                                   (int)textBox_RadNumericPCs.Value.Value, true);

            // The flags are saved only under the same condition that makes their checkboxes
            // visible in Page_Load.
            if (GarneRel.Core.Settings.MDT_Enabled)
            {
                GarneRel.Core.Settings.AutoFillMDTBIOSGUID = CheckBoxMergeSMBIOS.Checked;
                GarneRel.Core.Settings.ClearMDTMACOnBIOSMerge = CheckBoxClearMAC.Checked;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack == false)
            {
                // The items are the enum names, which lets GetEnumSyncType and FindItemByText map
                // the item text back to enum values.
                ComboBox_TaskType.DataSource = System.Enum.GetNames(typeof(CachingServiceSyncSchedule.EnumSyncType));
                ComboBox_TaskType.DataBind();

                ComboBox_TimeValuesPCs.DataSource = System.Enum.GetNames(typeof(CachingServiceSyncSchedule.EnumIntervalType));
                ComboBox_TimeValuesPCs.DataBind();

                // schedule is not persisted across postbacks; it is reloaded here and on every
                // task type change.
                schedule = CachingServiceSyncSchedule.GetSchedule(CachingServiceSyncSchedule.GetEnumSyncType(ComboBox_TaskType.Items[0].Text));
                // With no stored schedule, the controls keep their defaults.
                if (schedule != null)
                    SetValues();
                if (GarneRel.Core.Settings.MDT_Enabled)
                {
                    trMergeSMBIOS.Visible = true;
                    trClearMAC.Visible = true;
                    CheckBoxMergeSMBIOS.Visible = true;
                    CheckBoxClearMAC.Visible = true;

                    CheckBoxMergeSMBIOS.Checked = GarneRel.Core.Settings.AutoFillMDTBIOSGUID;
                    CheckBoxClearMAC.Checked = GarneRel.Core.Settings.ClearMDTMACOnBIOSMerge;
                }
                else
                {
                    trMergeSMBIOS.Visible = true;
                    trClearMAC.Visible = true;
                    CheckBoxMergeSMBIOS.Visible = false;
                    CheckBoxClearMAC.Visible = false;
                }

               
            }
            
        }

        protected void ComboBox_TaskType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // e.Text is the text of the newly selected item, which is an enum name.
            schedule = CachingServiceSyncSchedule.GetSchedule(CachingServiceSyncSchedule.GetEnumSyncType(e.Text));
            if (schedule != null)
            {
                SetValues();
            }
            else
                 gui.ShowNotification("The selected item does not contain any data.", RadAlertIconType.Error, base.Page);
        }

        private void SetValues()
        {
            // The label repeats the task type currently shown in the combo box.
            label_TaskInfoPCs.Text = string.Format("Get {0} every: ", ComboBox_TaskType.Text);
            textBox_RadNumericPCs.Value = schedule.Interval;
            RadComboBoxItem intervalItem = ComboBox_TimeValuesPCs.FindItemByText(schedule.IntervalType.ToString());
            // This works because the interval combo box was filled with the names of the same
            // enum.
            intervalItem.Selected = true;

            RadComboBoxItem taskTypeItem = ComboBox_TaskType.FindItemByText(schedule.SyncType.ToString());
            // Selects the task type item that matches the loaded schedule's SyncType.
            taskTypeItem.Selected = true;
        }
      
      

        
       
    }
}
