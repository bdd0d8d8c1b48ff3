/*
 * Shows the hosting services in a grid dialog and sends context-menu postbacks to a details
 * window. On first load, every row of HostingService is fetched with a raw SELECT and assigned to
 * the grid. On later postbacks, an event target that starts with "$$RadMenuSvc_" is split into a
 * menu value and passed to RadMenuSvc_Action. That method finds the grid row by the ID held in
 * HiddenFieldSelectedID.
 */
using System;
using System.Collections.Generic;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class CachingService : Core.UI.BaseDialog 
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                IList<Core.DAL.HostingService> hostingServices = new List<Core.DAL.HostingService>();
                
                hostingServices = Core.DAL.HostingService.GetHostingServices("SELECT * FROM HostingService");

                ServicesGrid.DataSource = hostingServices;
                Session["Category"] = "Settings";
            }
            else
            {
                string target = Request["__EVENTTARGET"];
                string argument = Request["__EVENTARGUMENT"];
                
                if (!String.IsNullOrEmpty(target) && target.StartsWith("$$RadMenuSvc_"))
                {
                    // The menu value is the text after the first underscore, so
                    // "$$RadMenuSvc_ViewDetails" gives "ViewDetails". An argument of "true"
                    // becomes true, and any other value, including null, becomes false.
                    RadMenuSvc_Action(target.Substring(target.IndexOf("_") + 1), (argument == "true" ? true : false));
                }
            }
        }

        protected void RadMenuSvc_Action(string menuValue, bool allowed)
        {
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;
            int itemId = 0;

            // If the hidden field is empty or not an integer, item stays null and no menu action
            // runs.
            if (int.TryParse(HiddenFieldSelectedID.Value, out itemId)) 
            {
                item = ServicesGrid.MasterTableView.FindItemByKeyValue("ID", itemId);
            }

            if (item != null)
            {
                switch (menuValue)
                {
                    case ("ViewDetails"): 
                        // The selected ID goes into the query string, so ID 7 opens
                        // ServiceDetailsForm.aspx?ServiceID=7.
                        gui.OpenRadWindow(ResolveUrl("~/Pages/Settings/ServiceDetailsForm.aspx") + "?ServiceID=" + itemId, 460, 400, "Hosted Services", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, this.Page);
                        break;
                }

            }
        }       
    }
}
