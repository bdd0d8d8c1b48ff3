/*
 * Lists registered reports in a Telerik grid and handles its context menu, grid commands and
 * toolbar. On first load it checks page and feature access and writes the "reports" class
 * permission flags into hidden fields for client script. On postbacks it sends "$$RadMenuReport_"
 * event targets to RadMenuReport_Action. The grid's data comes from GetAllowedReports, which
 * filters reports for non-admins and registers their instance permissions with an
 * InstancePermissions service object. Menu actions find the target row through
 * HiddenFieldSelectedRoleID, and delete and rebind both refill the grid through NeedDataSource.
 */
using System;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;
using GarneRel.Core.DAL;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.ConfigMgr;
using GarneRel.UI.Webservice;
using System.Collections;

namespace GarneRel.UI.Pages.Reports
{
    public class List : Core.UI.BasePage
    {
        protected Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected HiddenField HiddenFieldSelectedRowIndex;
        protected HiddenField HiddenFieldSelectedRoleID;
        protected HiddenField HiddenFieldClassID;
        protected HiddenField HiddenFieldCurrentUser;
        protected HiddenField HiddenFieldIsSystemAdmin;
        protected HiddenField HiddenFieldHasClassViewPermissions;
        protected HiddenField HiddenFieldHasClassCreatePermissions;
        protected HiddenField HiddenFieldHasClassModifyPermissions;
        protected HiddenField HiddenFieldHasClassDeletePermissions;
        protected HiddenField HiddenFieldHasClassManagePermissions;
        protected Telerik.Web.UI.RadToolBar RadToolBarReports;
        protected Telerik.Web.UI.RadGrid RadDataGridReports;
        protected Telerik.Web.UI.RadContextMenu RadMenuReport;

        private SystemClassItem scItem = null;
        private Dictionary<int, string> securityGroups = null;

        protected void Page_Load(object sender, EventArgs e)
        {
            // if the wcf service hasnot been added as a service the add it
            if (ScriptManager.GetCurrent(this).Services.Count == 0)
            {
                // Added only when the script manager has no services yet, so repeated loads do not
                // register the same reference twice.
                string sPath = ResolveUrl("~/Webservice/InstancePermissions.asmx");
                ScriptManager.GetCurrent(Page).Services.Add(new ServiceReference(sPath));
            }

            // Set on every request, postbacks included.
            Session["Category"] = "Reports";

            if (!IsPostBack)
            {
                Security.HasAccessToPage("BrowseReports");
                Telerik.Web.UI.RadToolBarButton btnAdd = (Telerik.Web.UI.RadToolBarButton)RadToolBarReports.FindItemByValue("Add");
                btnAdd.Visible = Security.HasAccessToFeature("NewReports");

                this.scItem = SystemClass.GetItem("reports");

                // Only admins or holders of the class-level create permission see the grid's
                // add-new button.
                bool canCreate = base.HasClassPermission(this.scItem.Id, Security.PermissionType.create) || base.IsSystemAdmin;
                RadDataGridReports.MasterTableView.CommandItemSettings.ShowAddNewRecordButton = canCreate;
                
                // Both steps run only on the first load.
                LoadPermissions();
                CheckQueryString();
            }
            else
            {
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];

                // Example: target "$$RadMenuReport_delete" has its first underscore at index 15,
                // so the action passed on is "delete". The argument becomes true only for the
                // exact string "true".
                if (!string.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuReport_"))
                {
                    RadMenuReport_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), (eventArgument == "true" ? true : false));
                }
            }
        }

        private void CheckQueryString()
        {
            this.pageHelper.QueryCheck_RadWizard();
        }

        /// <summary>
        /// Each flag is true for system admins regardless of class permissions. bool.ToString
        /// writes "True" or "False" into the hidden fields, so client script must compare against
        /// those spellings.
        /// </summary>
        private void LoadPermissions()
        {                        
            SystemClassItem mdtScItem = SystemClass.GetItem("reports");
            bool hasClassViewPermissions = (IsSystemAdmin || HasClassPermission(mdtScItem.Id, Security.PermissionType.view));
            bool hasClassCreatePermissions = (IsSystemAdmin || HasClassPermission(mdtScItem.Id, Security.PermissionType.create));
            bool hasClassModifyPermissions = (IsSystemAdmin || HasClassPermission(mdtScItem.Id, Security.PermissionType.modify));
            bool hasClassDeletePermissions = (IsSystemAdmin || HasClassPermission(mdtScItem.Id, Security.PermissionType.delete));
            bool hasClassManagePermissions = (IsSystemAdmin || HasClassPermission(mdtScItem.Id, Security.PermissionType.manage));            

            HiddenFieldClassID.Value = mdtScItem.Id.ToString();
            HiddenFieldIsSystemAdmin.Value = IsSystemAdmin.ToString();
            HiddenFieldHasClassViewPermissions.Value = hasClassViewPermissions.ToString();
            HiddenFieldHasClassCreatePermissions.Value = hasClassCreatePermissions.ToString();
            HiddenFieldHasClassModifyPermissions.Value = hasClassModifyPermissions.ToString();
            HiddenFieldHasClassDeletePermissions.Value = hasClassDeletePermissions.ToString();
            HiddenFieldHasClassManagePermissions.Value = hasClassManagePermissions.ToString();

        }

        /// <summary>
        /// Telerik raises this whenever the grid needs rows, including after the Rebind calls in
        /// the delete action and the Refresh button.
        /// </summary>
        protected void RadDataGridReports_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
        {
            RadDataGridReports.DataSource = GetAllowedReports();
        }
        
        /// <summary>
        /// Admins get every report unfiltered and register no instance permissions. Other users get
        /// a report only if they hold class view permission or the report's id is in their own
        /// report list. A per-instance permission alone does not make a report appear.
        /// </summary>
        private IList<ReportItem> GetAllowedReports()
        {
            IList<ReportItem> allowedReports = new List<ReportItem>();
            
            this.scItem = SystemClass.GetItem("reports");
            this.securityGroups = GlobalSettings.UserSecurityGroups();

            Webservice.InstancePermissions wsInstancePermissions = new Webservice.InstancePermissions();
            // Admins are left out of this check on purpose, because the branch below handles them
            // separately.
            bool hasClassViewPermissions = HasClassPermission(this.scItem.Id, Security.PermissionType.view);

            if (IsSystemAdmin)
            {
                allowedReports = Report.GetAll();
            }
            else
            {
                foreach (ReportItem item in Report.GetAll())
                {
                    if (hasClassViewPermissions || GlobalSettings.UserReports().Contains(item.Id))
                    {
                        // Example: for a user in groups 3 and 7 and report 12, one lookup runs per
                        // group. Each record found adds one entry, so that report gets at most two
                        // entries.
                        foreach (KeyValuePair<int, string> securityGroupItem in this.securityGroups)
                        {
                            SecurityInstancePermissionItem sipItem = SecurityInstancePermission.GetItem(this.scItem.Id, item.Id.ToString(), securityGroupItem.Key);
                            if (sipItem != null)
                            {
                                wsInstancePermissions.AddInstancePermissionItem(this.scItem.Id, item.Id, sipItem.Permissions);
                            }
                        }

                        allowedReports.Add(item);
                    }
                }                
            }

            return allowedReports;
        }

        /// <summary>
        /// A row is acted on only if HiddenFieldSelectedRoleID parses as an int and matches a grid
        /// row's "ID" key. Otherwise the method does nothing.
        /// </summary>
        protected void RadMenuReport_Action(string menuValue, bool allowed)
        {
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);

            Telerik.Web.UI.GridDataItem gridDataItem = null;
            int roleID = 0;
            if (int.TryParse(HiddenFieldSelectedRoleID.Value, out roleID))
		    {
                gridDataItem = RadDataGridReports.MasterTableView.FindItemByKeyValue("ID", roleID);
            }

            if (!(gridDataItem == null))
	        {
                switch (menuValue)
                {
                    case "run":
                        gui.OpenRadWindow("/pages/reports/view.aspx?id=" + gridDataItem["ID"].Text, 1024, 750, "Run Configuration Manager Report", true, Telerik.Web.UI.WindowBehaviors.Close | Telerik.Web.UI.WindowBehaviors.Move | Telerik.Web.UI.WindowBehaviors.Maximize | Telerik.Web.UI.WindowBehaviors.Reload | Telerik.Web.UI.WindowBehaviors.Resize, false, Page);
                        
                        break;
                    case "delete":
                        // int.Parse throws if the ID cell text is not numeric.
                        ReportItem ri = Report.GetItem(int.Parse(gridDataItem["ID"].Text));
                        int reportsClassId = SystemClass.GetItem("reports").Id;
                        // Deletion needs the report to still exist plus admin rights, class delete
                        // or instance delete on this report. Failing that, nothing happens and no
                        // message is shown.
                        if (ri != null && (IsSystemAdmin || HasClassPermission(reportsClassId, Security.PermissionType.delete) || HasInstancePermission(reportsClassId, ri.Id.ToString(), Security.PermissionType.delete)))
                        {
                            ri.Delete();
                            // Rebinding raises NeedDataSource, so the deleted report drops out of
                            // the grid.
                            RadDataGridReports.Rebind();
                        }
                        break;
                    case "permissions":
                        int selectedRoleID = 0;
                        int.TryParse(gridDataItem["ID"].Text, out selectedRoleID);
                        this.scItem = SystemClass.GetItem("reports");
                        // Example: class id 5 and report 12 give
                        // "/Dialogs/Permissions.aspx?type=I&id=5&key=12". Here "id" carries the
                        // class id and "key" the report id, and key is 0 if the cell did not
                        // parse.
                        string sPath = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", this.scItem.Id.ToString(), selectedRoleID.ToString());
                        gui.OpenRadWindow(sPath, 500, 400, "Permissions", true, Page);
	                    break;
                    default:
                        break;
                }
	        }

        }

        protected void RadDataGridReports_ItemCommand(object sender, Telerik.Web.UI.GridCommandEventArgs e)
        {
            // Cast with "as", so gridDataItem is null when the command comes from a non-data row.
            Telerik.Web.UI.GridDataItem gridDataItem = e.Item as Telerik.Web.UI.GridDataItem;
            switch (e.CommandName.ToLower())
            {                
                case "open":
                    // Canceling stops the grid's own handling of the command, so only the window
                    // below opens.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/reports/view.aspx?id=" + gridDataItem["ID"].Text, 1024, 800, "View Configuration Manager Report", true, Telerik.Web.UI.WindowBehaviors.Move | Telerik.Web.UI.WindowBehaviors.Close | Telerik.Web.UI.WindowBehaviors.Reload | Telerik.Web.UI.WindowBehaviors.Resize, false, Page);
                    break;
                case "filter":
                    // reset the filter back to contains or equals like it was originally 
                    Pair filterPair = (Pair)e.CommandArgument;
                    if (filterPair.First.ToString() == "NoFilter")
                    {                        
                        // Runs only when the user picks NoFilter. The unique name in Second
                        // locates the column, and columns that are not found are left untouched.
                        Telerik.Web.UI.GridColumn gridColumn = ((Telerik.Web.UI.RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(filterPair.Second.ToString());
                        if (gridColumn != null)
                        {
                            // Only columns with a hidden filter icon have the function rewritten.
                            // String columns get "Contains" and all other types get "Equals", set
                            // on the same Pair object the grid goes on to use.
                            if (!gridColumn.ShowFilterIcon)
                            {
                                switch (gridColumn.DataTypeName)
                                {
                                    case "System.String":
                                        filterPair.First = "Contains";
                                        break;
                                    default:
                                        filterPair.First = "Equals";
                                        break;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        
        protected void RadToolBarReports_ButtonClick(object sender, Telerik.Web.UI.RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "Add":
                    // "OnClientClose" names the client function called when the dialog closes.
                    gui.OpenRadWindow("/pages/reports/report_add.aspx", 800, 610, "Link Report", true, Telerik.Web.UI.WindowBehaviors.Close | Telerik.Web.UI.WindowBehaviors.Resize | Telerik.Web.UI.WindowBehaviors.Move, false, "OnClientClose", Page);
                    break;
                case "Refresh":
                    // Refetches the rows through NeedDataSource rather than reusing the current
                    // grid data.
                    RadDataGridReports.Rebind();
                    break;
                default:
                    break;
            }
        }


    }
}
