/*
 * Reads the computer table that the import page left in Session["ImportComputers"], gives each row
 * a Status text, shows it in a grid, and on confirmation starts creating every computer on
 * background threads. LoadData collects duplicate, MDT, OU and site-code problems per row and
 * disables ButtonImport if any row has one. It then fills the bound grid with role lists,
 * collection names and status icons. ButtonImport_Click passes the same session table to SaveData,
 * which resolves OU paths and the site server, starts one thread per row, clears the session entry
 * and registers closing scripts.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Telerik.Web.UI;

using GarneRel;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.ConfigMgr.Query;
    /// <summary>
    /// Confirmation dialog that lists the pending computers with their validation result before
    /// they are created.
    /// </summary>
    public class ImportValidate : BaseDialog
    {
        protected RadCodeBlock RadCodeBlock2;
        protected RadAjaxManagerProxy RadAjaxManager1;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected RadGrid RadGridValidate;
        protected RadButton ButtonImport;

        #region -=Validate=-

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!this.IsPostBack)
            {
                LoadData();
                // Grid columns are hidden only on the first request, together with the first data
                // load.
                if (!Core.Settings.MDT_Enabled)
                    HideMDTStuff();
            }
        }

        private void LoadData()
        {
            if (HttpContext.Current.Session["ImportComputers"] != null)
            {
                DataTable Computers = new DataTable();
                Computers = (DataTable)HttpContext.Current.Session["ImportComputers"];
                // The column is added only if missing because the session table is the same object
                // on later loads.
                if (!Computers.Columns.Contains("Status"))
                {
                    Computers.Columns.Add("Status", typeof(string));
                }
                Computers.AcceptChanges();
                
                /*  Validate the data        */
                //Check if added computer already exists in MDT
                foreach (DataRow item in Computers.Rows)
                {
                    string ComputerName = item["ComputerName"].ToString();
                    string MACAddress = item["MACAddress"].ToString();
                    string OUName = item["OU"].ToString();
                    string SiteCode = item["SiteCode"].ToString();
                    string CollectionID = item["CollectionID"].ToString();

                    // Duplicate checks come first, so their message starts the status text and
                    // later problems are appended, each on its own line.
                    string status = DuplicateRecordStatus(Computers, item);

                    if (Core.Settings.MDT_Enabled)
                    {
                        // A count above zero means a matching MDT computer exists; the name is
                        // looked up in the "Description" field.
                        if (GarneRel.MDT.Query.ComputerExists("Description", ComputerName) > 0)
                            status += "NetbiosName already exists in MDT!" + System.Environment.NewLine;

                        if (GarneRel.MDT.Query.ComputerExists("MacAddress", MACAddress) > 0)
                            status += "MAC Address already exists in MDT!" + System.Environment.NewLine;

                        // Only checked with MDT enabled, because the OU column is hidden
                        // otherwise.
                        OrganizationalUnit ou = OrganizationalUnits.GetItem(OUName);
                        if (ou == null)
                            status += "OU Name entry does not exist" + System.Environment.NewLine;
                    }
                    
                    // An empty site code is not an error here; a non-empty code is invalid when
                    // GetSiteName returns an empty name.
                    if(SiteCode != "")
                        if(Query.GetSiteName(SiteCode) == "")
                            status += "Site Code is not valid!" + System.Environment.NewLine;
                        
                    // One failing row disables the import button for the whole list.
                    if(status != "")
                        ButtonImport.Enabled = false;
                    if (status == "")
                        status = "OK";

                    item["Status"] = status;
                    item.AcceptChanges();
                }
                Computers.AcceptChanges();

                this.RadGridValidate.DataSource = Computers;
                this.RadGridValidate.DataBind();

                foreach (GridDataItem item in this.RadGridValidate.Items)
                {
                    //Populate roles
                    if (Core.Settings.MDT_Enabled)
                    {
                        RadComboBox MDTRolesList = (RadComboBox)item["MDTRoles"].FindControl("RadComboBoxRoles");
                        // Roles were joined by ';' in GetDataRow and are split back here into one
                        // combo item each.
                        string[] MDTRoles = item["Roles"].Text.Split(";".ToCharArray());
                        foreach (string role in MDTRoles)
                        {
                            MDTRolesList.Items.Add(new RadComboBoxItem(role));
                        }
                    }

                    //Replace CollectionID with name if ID is validated.
                    item["CollectionID"].Text = Query.GetCollectionName(item["CollectionID"].Text);

                    //Validations
                    string status = item["Status"].Text;
                    // The status text becomes an icon, with the full text kept in the title and
                    // tooltip.
                    if (status == "OK")
                    {
                        item["Status"].Text = "<img src='/gfx/icons/16x16/checkmark_16.png' title='" + status + "'/>";
                        item["Status"].ToolTip = status;
                    }
                    else
                    {
                        item["Status"].Text = "<img src='/gfx/icons/delete.gif' title='" + status + "'/>";
                        item["Status"].ToolTip = status;
                    }
                }
            }
        }

        /// <summary>
        /// Counts rows whose name or MAC matches DR, ignoring case. DR matches itself once, so a
        /// count of 2 means a second row shares the value. The loop stops at the first message, so
        /// at most one duplicate message is returned, for whichever value reaches 2 first.
        /// </summary>
        private string DuplicateRecordStatus(DataTable DT, DataRow DR)
        {
            string DuplicateMessage = "";
            int iComputerDupl = 0;
            int iMACDupl = 0;

            foreach (DataRow item in DT.Rows)
            {
                if(item["ComputerName"].ToString().ToLower() == DR["ComputerName"].ToString().ToLower())
                {
                    iComputerDupl += 1;
                    if(iComputerDupl == 2)
                        DuplicateMessage = "Duplicate Computer Name!" + System.Environment.NewLine;
                }

                if(item["MACAddress"].ToString().ToLower() == DR["MACAddress"].ToString().ToLower())
                {
                    iMACDupl += 1;
                    if(iMACDupl == 2)
                        DuplicateMessage = "Duplicate MAC Address!" + System.Environment.NewLine;
                }

                if(DuplicateMessage != "")
                    break;
            }

            return DuplicateMessage;
        }

        #endregion

        /// <summary>
        /// Starts background creation of every row and then closes the dialog; it does not wait for
        /// any thread to finish.
        /// </summary>
        private void SaveData(DataTable Computers)
        {
            // Super admins count as authorized; everyone else needs access to the
            // "BrowseComputers" feature. The flag is passed to the client through setAccess.
            bool isAuthorized = (Core.Security.IsPortalSuperAdmin()) ? true : Core.Security.HasAccessToFeature("BrowseComputers");
            string SiteServer = string.Empty;

            foreach (DataRow item in Computers.Rows)
            {
                string ComputerName = item["ComputerName"].ToString();
                string MACAddress = item["MACAddress"].ToString();
                string CollectionID = item["CollectionID"].ToString();
                string OUName = item["OU"].ToString();
                string PrimaryUser = item["PrimaryUser"].ToString();

                //If OU string not a distinguished name, lookup in table
                if(System.Linq.Enumerable.Contains(OUName, '=') == false)
                {
                    OrganizationalUnit tmpOU = OrganizationalUnits.GetItem(OUName);
                    if (tmpOU != null)
                        OUName = tmpOU.LDAPPath;
                }

                //Assign Site Server from first item if not set.
                if(SiteServer == string.Empty)
                    SiteServer = GarneRel.ConfigMgr.Query.GetSiteServer(item["SiteCode"].ToString());
                
                DataTable MDTRoles = new DataTable();
                // With MDT disabled, an empty table with no columns is passed to Computer.
                if (Core.Settings.MDT_Enabled)
                {
                    MDTRoles.Columns.Add("Role");

                    string UserRoles = item["Roles"].ToString();
                    string[] tmpRoles = UserRoles.Split(";".ToCharArray());
                    foreach (string role in tmpRoles)
                    {
                        // Empty entries from the ';' split, such as those from a roles string of
                        // "", are dropped.
                        if (role != string.Empty)
                        {
                            DataRow dr = MDTRoles.NewRow();
                            dr["Role"] = role;
                            MDTRoles.Rows.Add(dr);
                        }
                    }
                }

                Core.Computer cl = new GarneRel.Core.Computer(
                    SiteServer, ComputerName, MACAddress, CollectionID, OUName, MDTRoles, true, false, PrimaryUser);

                cl.logUser = Page.User.Identity.Name;
                // Each computer is created on its own background thread, so a slow creation does
                // not block the request.
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(cl.CreateComputerThread));
                // The thread name carries pipe-separated fields: a prefix, the user, a unique
                // GUID, "Portal" and "false".
                t.Name = "ImportComputer|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                t.Priority = System.Threading.ThreadPriority.AboveNormal;
                t.IsBackground = true;
                t.Start(null);
            }

            //Clear session variable
            HttpContext.Current.Session["ImportComputers"] = null;

            //close this RAD window and return to parent on close JavaScript code
            string closeScript = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(closeRadWindowOnSuccess);</script>";
            Page.ClientScript.RegisterStartupScript(this.GetType(), "closeRadWindowOnSuccess", closeScript);

            // isAuthorized is passed as the text "True" or "False".
            string setAccessScript = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(setAccess('" + isAuthorized.ToString() + "'));</script>";
            Page.ClientScript.RegisterStartupScript(this.GetType(), "setAccess", setAccessScript);
        }

        /// <summary>
        /// Hides the OU and role grid columns, checking that each column exists before hiding it.
        /// </summary>
        private void HideMDTStuff()
        {
            if (this.RadGridValidate.Columns.FindByUniqueNameSafe("OU") != null)
                this.RadGridValidate.Columns.FindByUniqueNameSafe("OU").Display = false;
            if (this.RadGridValidate.Columns.FindByUniqueNameSafe("MDTRoles") != null)
                this.RadGridValidate.Columns.FindByUniqueNameSafe("MDTRoles").Display = false;
        }

        /// <summary>
        /// Imports the table left in session by the import page, or shows a notice if it has
        /// already been used or never stored.
        /// </summary>
        protected void ButtonImport_Click(object sender, EventArgs e)
        {
            if (HttpContext.Current.Session["ImportComputers"] != null)
            {
                DataTable Computers = new DataTable();
                Computers = (DataTable)HttpContext.Current.Session["ImportComputers"];
                //Save the data
                SaveData(Computers);

            }
            else
            {
                gui.ShowNotification("No computers available for import!",
                        GarneRel.Core.GUI.RadAlertIconType.Information,
                        this.Page, null, null);
            }
        }
    }
}
