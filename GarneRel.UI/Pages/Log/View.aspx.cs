/*
 * Shows event log entries in a Telerik grid, filtered by the toolbar's entry count, category,
 * search text and date range. On first load Page_Load fills the toolbar controls, then LoadData
 * builds a query from their values, fetches a DataTable and stores it in Session under the user
 * name plus "Log". The grid's NeedDataSource handler binds from that session copy, so LoadData
 * only sets DataSource to null and rebinds. The entry count and the last category are also kept in
 * Session between requests. On postbacks, a cached clean-up message for the user triggers a
 * notification and a fresh load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;

using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Log
{
	public partial class View : BasePage
	{
        /// <summary>
        /// Read only in LoadData, where its searchString decides whether the empty-result notice is
        /// shown.
        /// </summary>
        GarneRel.Core.Log log = new GarneRel.Core.Log();
        /// <summary>
        /// Holds the last table fetched by LoadData or read back from Session in NeedDataSource.
        /// </summary>
        DataTable dtSessionLogs = null;
        /// <summary>
        /// Set in LoadControls only on first load; on postbacks it starts null and ItemDataBound
        /// looks it up again.
        /// </summary>
        private RadScriptManager RadScriptManagerMaster;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, first load and postback alike, before any controls or data
            // are touched.
            Security.HasAccessToPage("BrowseEventlog");
            // Attached on every request because event subscriptions are not kept across requests.
            RadGridLog.HeaderContextMenu.ItemCreated += new RadMenuEventHandler(HeaderContextMenu_ItemCreated);

            if (!this.IsPostBack)
            {
                this.LoadControls();
                this.LoadData();
                this.CheckQueryString();
            }
            else
            {
                // The message is shown, removed so it appears once, and the session table cleared
                // so LoadData fetches fresh rows rather than reusing the old ones.
                if (Caching.GetCustom("ReturnCleanUpMessage", this.Page.User.Identity.Name) != null)
                {
                    gui.ShowNotification(Caching.GetCustom("ReturnCleanUpMessage", this.Page.User.Identity.Name).ToString(), RadAlertIconType.Warning, this.Page, null, null);
                    Caching.RemoveCustom("ReturnCleanUpMessage", this.Page.User.Identity.Name);
                    Session[this.Page.User.Identity.Name + "Log"] = null;
                    this.LoadData();
                }
            }
        }

        private void HeaderContextMenu_ItemCreated(object sender, RadMenuEventArgs e)
        {
            string text = e.Item.Text;
            // Hides the grouping commands in the grid's header menu and removes the menu item just
            // before each one.
            if (text == "Group By" || text == "Ungroup")
            {
                RadMenu radMenu;
                e.Item.Style.Add("display", "none");
                radMenu = sender as RadMenu;
                radMenu.Items[e.Item.Index - 1].Remove();
            }
        }

        private void CheckQueryString()
        {
            pageHelper.QueryCheck_RadWizard(false);
        }

        #region Loading
        private void LoadControls()
        {
            this.RadScriptManagerMaster = (RadScriptManager)this.Page.Master.FindControl("RadScriptManager_Global");

            // Logs
            RadComboBox radComboBoxLogEntryAmount = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxLogEntryAmountButton").FindControl("RadComboBoxLogEntryAmount");
            // Choices for the number of entries fetched; 500 is preselected below.
            string[] entryAmount = new string[] { "10", "50", "100", "200", "500", "1000", "5000", "10000" };

            for (int i = 0; i <= entryAmount.Length - 1; i++)
            {
                RadComboBoxItem item = new RadComboBoxItem();
                item.Text = entryAmount[i];
                item.Value = entryAmount[i];
                radComboBoxLogEntryAmount.Items.Add(item);
            }            
            RadComboBoxItem radComboBoxItemAmount = radComboBoxLogEntryAmount.FindItemByValue("500");
            if (radComboBoxItemAmount != null)
                radComboBoxItemAmount.Selected = true;

            // Every first load resets the count to 500 and stores it as an int, while the combo
            // handler stores a string; LoadData reads both through ToString and TryParse.
            HttpContext.Current.Session[this.Page.User.Identity.Name + "_eventlog_amount"] = 500;
           
            RadComboBox radComboBoxCategory = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxCategoryButton").FindControl("RadComboBoxCategory");
            // Restores the last chosen category, falling back to "All" when none is stored or the
            // stored value is not in the list.
            if (HttpContext.Current.Session["Category"] != null)
            {
                RadComboBoxItem radComboBoxItemCategory = radComboBoxCategory.FindItemByValue(HttpContext.Current.Session["Category"].ToString());
                if (radComboBoxItemCategory != null)
                    radComboBoxItemCategory.Selected = true;
                else
                    radComboBoxCategory.SelectedValue = "All";
            }
            else
                radComboBoxCategory.SelectedValue = "All";

            // Set properties on sorting layout                  
            RadGridLog.SortingSettings.SortedBackColor = System.Drawing.Color.Empty;
            RadGridLog.SortingSettings.EnableSkinSortStyles = false;           

            // Get ToolBar Buttons
            RadToolBarButton btnCleanUp;
            btnCleanUp = (RadToolBarButton)RadToolBar1.FindItemByValue("Cleanup");
            if (btnCleanUp != null)
            {
                // The clean-up button is enabled only when Security.IsPortalSuperAdmin returns
                // true.
                btnCleanUp.Enabled = Security.IsPortalSuperAdmin();
            }
        }

        private void LoadData()
        {
            try
            {
                // Logs
                RadComboBox radComboBoxLogEntryAmount = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxLogEntryAmountButton").FindControl("RadComboBoxLogEntryAmount");
                RadTextBox radTextBoxLogSearchText = (RadTextBox)RadToolBar1.FindItemByText("RadTextBoxSearchTextButton").FindControl("RadTextBoxSearchText");
                RadComboBox radComboBoxLogCategory = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxCategoryButton").FindControl("RadComboBoxCategory");
                string selectedCategory = "All";
                RadDateTimePicker radDateTimePickerSearchFrom = (RadDateTimePicker)RadToolBar1.FindItemByValue("DateFrom").FindControl("RadDateTimePickerSearchFrom");
                RadDateTimePicker radDateTimePickerSearchTo = (RadDateTimePicker)RadToolBar1.FindItemByValue("DateTo").FindControl("RadDateTimePickerSearchTo");

                selectedCategory = radComboBoxLogCategory.SelectedItem.Value;
                int numberOfEntries = 0;
                // If the stored value does not parse, numberOfEntries stays 0 and is passed to
                // TopRecords as is.
                int.TryParse(HttpContext.Current.Session[this.Page.User.Identity.Name + "_eventlog_amount"].ToString(), out numberOfEntries);
                string searchString = radTextBoxLogSearchText.Text;

                RadGridLog.Columns.FindByUniqueName("UserName").Visible = true;

                SelectQueryBuilder qry = new SelectQueryBuilder();
                qry.TopRecords = numberOfEntries;
                // Newest entries first; ID breaks ties between entries with the same timestamp.
                qry.AddOrderBy(EventLogItem.Field.CreatedDate.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Descending);
                qry.AddOrderBy(EventLogItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Descending);
                switch (selectedCategory)
                {
                    // "Other" keeps every log type except the six listed here.
                    case "Other":
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "Software");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "Distribution");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "OSD");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "Packages");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "MDTRole");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.NotEqualTo, "TaskSequence");
                        break;
                    // Selecting either "Software" or "Packages" produces the same filter on both
                    // log types.
                    case "Software":
                    case "Packages":
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EqualTo, "Software");
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EqualTo, "Packages", 2);
                        break;
                    // No log type condition, so every type is returned.
                    case "All":
                        break;
                    default:
                        // Any other category is matched exactly against LogType.
                        qry.AddWhere(EventLogItem.Field.LogType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EqualTo, selectedCategory);
                        break;
                }
                // The search text is wrapped in % for a substring Like match; an empty box adds no
                // condition.
                if (searchString != "")
                    qry.AddWhere(EventLogItem.Field.Message.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Like, "%" + searchString + "%");
                // The date range applies only when both pickers have a value; one alone is
                // ignored.
                if (radDateTimePickerSearchFrom.SelectedDate != null && radDateTimePickerSearchTo.SelectedDate != null)
                {
                    // An end value in the midnight hour, e.g. 00:00 of a day, is moved to 23:59:00
                    // of that same day so entries from that day fall in range; the new value is
                    // written back to the picker.
                    if (radDateTimePickerSearchTo.SelectedDate.Value.Hour == 0)
                    {
                        DateTime givenDate = new DateTime();
                        givenDate = Convert.ToDateTime(radDateTimePickerSearchTo.SelectedDate);
                        DateTime newDate = new DateTime(givenDate.Year, givenDate.Month, givenDate.Day, 23, 59, 0);
                        radDateTimePickerSearchTo.SelectedDate = newDate;
                    }

                    qry.AddWhere(EventLogItem.Field.CreatedDate.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.GreaterOrEqualTo, radDateTimePickerSearchFrom.SelectedDate.Value);
                    qry.AddWhere(EventLogItem.Field.CreatedDate.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.LowerOrEqualTo, radDateTimePickerSearchTo.SelectedDate.Value);
                }
                
                dtSessionLogs =  Logging.GetAll(qry);

                // Cached per user so paging or sorting can rebind through NeedDataSource without
                // querying again.
                Session[this.Page.User.Identity.Name + "Log"] = dtSessionLogs;

                // Clearing DataSource and calling Rebind makes the grid raise NeedDataSource,
                // which binds the table just stored.
                RadGridLog.DataSource = null;
                RadGridLog.Rebind();

                // Tests the field log's searchString, not the toolbar text read above.
                if (dtSessionLogs.Rows.Count == 0 && log.searchString != String.Empty)
                    gui.ShowNotification("No information found!", RadAlertIconType.Warning, this.Page, null, null);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing toolbar control, is reported as a notification
                // instead of being thrown.
                gui.ShowNotification("Error loading events. Error " + ex.Message, RadAlertIconType.Error, this.Page, null, null);
            }
        }
        
        protected void RadGridLog_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // With no cached table, DataSource is left unset.
            if (HttpContext.Current.Session[this.Page.User.Identity.Name + "Log"] != null)
            {
                dtSessionLogs = (DataTable)HttpContext.Current.Session[this.Page.User.Identity.Name + "Log"];
                RadGridLog.DataSource = dtSessionLogs;
            }
        }
        #endregion

        #region Data handling
        protected void RadGridLog_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                string level = item["Level"].Text;
                string message = item["Message"].Text;
                string logType = item["LogType"].Text;

                // Level is compared in lower case; levels other than these three get no class.
                switch (level.ToLower())
                {
                    case "information":
                        item["Level"].CssClass = "info-log";
                        break;
                    case "debug":
                        item["Level"].CssClass = "debug-log";
                        break;
                    case "error":
                        item["Level"].CssClass = "error-log";
                        break;
                }

                // A plain substring test on the message, so it overrides any level class; "did not
                // succeed" also matches.
                if (message.ToLower().IndexOf("success") > -1 || message.ToLower().IndexOf("succeed") > -1)
                {
                    item["Level"].CssClass = "success-log";
                }

                // For rows tied to a thread, the details image button is registered as a full
                // postback control with the master's script manager.
                if (!item["ThreadFunction"].Text.Equals("Non-Thread"))
                {
                    if(RadScriptManagerMaster == null)
                        this.RadScriptManagerMaster = (RadScriptManager)this.Page.Master.FindControl("RadScriptManager_Global");

                    if (this.RadScriptManagerMaster != null)
                    {
                        // Assumes the button is the second control in the threadLink cell.
                        this.RadScriptManagerMaster.RegisterPostBackControl(item["threadLink"].Controls[1] as System.Web.UI.WebControls.ImageButton);
                    }
                }

                // Done after the message was read above, so the success test sees the text with
                // its original newlines.
                item["Message"].Text = message.Replace(Environment.NewLine, "<br/>");

                if (logType == "Distribution")
                {
                    // Only the displayed text changes; the category filter still uses
                    // "Distribution".
                    item["LogType"].Text = "Deployment";
                }
            }
        }

        protected void RadToolBar1_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "Export":
                    RadComboBox radComboBoxLogCategory = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxCategoryButton").FindControl("RadComboBoxCategory");
                                        
                    // Exports every page, data only, without quotes, with the category's text in
                    // the file name.
                    RadGridLog.ExportSettings.IgnorePaging = true;
                    RadGridLog.ExportSettings.ExportOnlyData = true;
                    RadGridLog.ExportSettings.Csv.EncloseDataWithQuotes = false;                    
                    RadGridLog.ExportSettings.FileName = "True Control Center Log (" + radComboBoxLogCategory.Text + ")";
                    
                    RadGridLog.MasterTableView.ExportToCSV();
                    break;
                case "Cleanup":
                    // Opens the clean-up page in a 460 by 550 window; the client-side
                    // OnClientClose function runs when it closes.
                    gui.OpenRadWindow("/pages/Log/Cleanup.aspx", 460, 550, "Clean Up Events", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
                case "Rebind":
                    // Clears the cached table before reloading; "Find" reloads directly, and
                    // LoadData overwrites the cache in both cases.
                    Session[this.Page.User.Identity.Name + "Log"] = null;
                    LoadData();
                    break;
                case "Find":
                    LoadData();
                    break;
            }
        }

        protected void RadComboBoxLogEntryAmount_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox cmb = (RadComboBox)sender;
            // Copies the combo's text into its selected value and keeps it as the stored entry
            // count.
            cmb.SelectedValue = cmb.Text;
            cmb.Text = cmb.Text;

            HttpContext.Current.Session[this.Page.User.Identity.Name + "_eventlog_amount"] = cmb.Text;
            LoadData();
        }

        protected void RadComboBoxCategory_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Stored unprefixed; LoadControls matches it by value on a later first load.
            HttpContext.Current.Session["Category"] = e.Text;
            LoadData();
        }

        /// <summary>
        /// Any change to the search text reloads with all current filters.
        /// </summary>
        protected void RadTextBoxSearchText_TextChanged(object sender, EventArgs e)
        {
            LoadData();
        }        

        protected void RadButtonCSV_Click(object sender, EventArgs e)
        {           
            RadComboBox radComboBoxLogCategory = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxCategoryButton").FindControl("RadComboBoxCategory");

            RadGridLog.ExportSettings.IgnorePaging = true;
            RadGridLog.ExportSettings.ExportOnlyData = true;
            RadGridLog.ExportSettings.Csv.EncloseDataWithQuotes = false;
            RadGridLog.ExportSettings.FileName = "True Control Center Log (" + radComboBoxLogCategory.Text + ")";
            RadGridLog.ExportSettings.OpenInNewWindow = true;

            // The first column is left out of the CSV, then shown again so later rebinds include
            // it.
            RadGridLog.Columns[0].Visible = false; // Hide this column
            RadGridLog.Rebind();
            RadGridLog.MasterTableView.ExportToCSV();
            RadGridLog.Columns[0].Visible = true; // This needs to be visible again for the local rebind work
        }
                
        protected void ImageButtonDetails_Click(object sender, ImageClickEventArgs e)
        {
            System.Web.UI.WebControls.ImageButton imgButton = (System.Web.UI.WebControls.ImageButton)sender;
            // The button's CommandArgument is passed as threadId to the details page, opened at
            // 1200 by 800.
            string threadId = imgButton.CommandArgument;
            gui.OpenRadWindow("/pages/Log/Details.aspx?threadId=" + threadId, 1200, 800, "Thread details", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, this.Page);
        }

        #endregion
    }
}
