/*
 * Shows every distribution point and distribution point group in one grid, ticks the ones already
 * linked to the package given by the PackageID query string, and on submit starts background
 * replication threads that add the newly ticked targets and remove the unticked ones. On first
 * load, Page_Load calls LoadData to bind the grid, and LoadData then calls ListLinked to fill in
 * each row's state and checkbox. On postback, LinkDPs reads those same grid cells back, above all
 * the CurrentState text, to work out what changed. Submitting also drops the current user's cached
 * software view and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Packages
{
    public class DP_View : BaseDialog
    {
        /// <summary>
        /// Filled from the query string on every request, including postbacks, because LinkDPs
        /// needs it and page fields do not survive between requests.
        /// </summary>
        private string packageID = "";
        private DataTable dtDPs;

        protected RadScriptBlock RadScriptBlock1;
        protected Label LabelPackageDesc;
        protected Label LabelPackage;
        protected RadGrid RadGridDP;
        protected RadButton RadButtonLink;
        protected RadButton RadButtonCancel;

        #region Page_load
        protected void Page_Load(object sender, EventArgs e)
        {
            // Read before the postback check so that the Link click handler also has the package
            // ID.
            packageID = Request.QueryString["PackageID"];
            if (!Page.IsPostBack)
            {
                if (!String.IsNullOrEmpty(packageID))
                {
                    LoadData();
                }
                else
                {
                    // Without a PackageID the grid is bound to an empty array so it renders with
                    // no rows, and ListLinked and the package label are skipped.
                    RadGridDP.DataSource = new string[] { };
                    RadGridDP.DataBind();
                }
            }
        }

        private void LoadData()
        {
            List<DPItem> itemsDS = new List<DPItem>();
            // Distribution points are added to the list first and groups after them, which fixes
            // their order in the grid.
            dtDPs = GarneRel.ConfigMgr.Query.GetDistributionPointsEx();
            foreach (DataRow row in dtDPs.Rows)
            {
                DPItem di = new DPItem();
                // This exact type text is compared in ListLinked and LinkDPs to tell the two kinds
                // of row apart, so it must match those literals.
                di.Type = "Distribution Point";
                di.Name = row["ServerName"].ToString();
                di.SiteCode = row["Sitecode"].ToString();
                di.NALPath = row["NALPath"].ToString();
                itemsDS.Add(di);
            }
            
            DataTable dtDPGroups = GarneRel.ConfigMgr.Query.GetDistributionPointGroups();
            foreach (DataRow row in dtDPGroups.Rows)
            {
                DPItem di = new DPItem();
                di.Type = "Distribution Point Group";
                di.Name = row["Name"].ToString();
                di.SiteCode = row["SourceSite"].ToString();
                // Groups have no NAL path, so ListLinked and LinkDPs identify them by Name
                // instead.
                di.NALPath = string.Empty;
                itemsDS.Add(di);
            }

            RadGridDP.DataSource = itemsDS;
            RadGridDP.DataBind();
            LabelPackage.Text = GarneRel.Core.DAL.Software.GetItemByPackageID(packageID).Name;
            // Must come after DataBind, because ListLinked walks RadGridDP.Items, which exist only
            // once the grid is bound.
            ListLinked();
        }
        

        private void ListLinked()
        {
            DataTable dtLinkedDPs = GarneRel.ConfigMgr.Query.GetPackageDistributionPoints(packageID);
            DataTable dtLinkedDPGroups = GarneRel.ConfigMgr.Query.GetPackageDistributionPointGroups(packageID);


            foreach (GridDataItem item in RadGridDP.Items)
            {
                bool isLinked = false;
                if (item["Type"].Text == "Distribution Point")
                {
                    // The share is derived from the NAL path only for distribution point rows, and
                    // LinkDPs later reads it back from this cell.
                    item["DistributionShare"].Text = GarneRel.ConfigMgr.Query.NALPathToDistributionShare(item["NALPath"].Text);
                    foreach (DataRow dbpitem in dtLinkedDPs.Rows)
                    {
                        // Rows are matched by exact string equality of the NAL path, and the first
                        // match ends the search.
                        if (dbpitem["ServerNALPath"].ToString() == item["NALPath"].Text.ToString())
                        {
                            isLinked = true;
                            string prevState = GarneRel.ConfigMgr.Query.GetPackageDistributionStatus(item["NALPath"].Text, packageID);
                            // A status of "Package Installation complete" is shown as "Content
                            // distribution complete", while any other status text is shown
                            // unchanged.
                            item["CurrentState"].Text = prevState == "Package Installation complete" ? "Content distribution complete" : prevState;
                            break;
                        }  
                    }           
                }
                else
                {
                    foreach (DataRow dbpitem in dtLinkedDPGroups.Rows)
                    {
                        if (dbpitem["GroupName"].ToString() == item["Name"].Text.ToString())
                        {
                            isLinked = true;
                            // Linked groups show the fixed text "Targeted", with no per-group
                            // status lookup.
                            item["CurrentState"].Text = "Targeted";
                            break;
                        }
                    }
                }
               

                if (isLinked)
                {
                    // Expects the CheckBox to be the control at index 1 inside the template cell,
                    // so that index must follow the markup.
                    CheckBox cbx = item["DistributionPointCheck"].Controls[1] as CheckBox;
                    cbx.Checked = true;
                }
                else
                {
                    // "Not targeted" is the marker LinkDPs uses to tell unlinked rows from linked
                    // ones, so this literal must stay in step with it.
                    item["CurrentState"].Text = "Not targeted";
                }
            }

        }
        #endregion
        #region UI Events
        /// <summary>
        /// One grid row, for either a distribution point or a group; NALPath is left empty for
        /// groups.
        /// </summary>
        private class DPItem
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public string SiteCode { get; set; }
            public string NALPath { get; set; }
        }
        #endregion
        #region Interaction
        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonLink_Click(object sender, EventArgs e)
        {
            // LinkDPs only starts the replication threads and does not wait for them, so the cache
            // is cleared and the window closes while replication is still running.
            LinkDPs();
            ClearCachedSoftwareView();
            GUI.CloseRadWindow(Page);
        }

        private void ClearCachedSoftwareView()
        {
            string cacheId = Page.User.Identity.Name;
            GarneRel.Core.Caching.RemoveCustom("SoftwareView", cacheId);
        
        }

        private void LinkDPs()
        {
           DataTable dtCurrentItem = GarneRel.ConfigMgr.Query.GetPackageByID(packageID);
            // PackageName joins four columns with single spaces, e.g. Manufacturer "Acme", Name
            // "Tool", Version "2.1", Language "EN" gives "Acme Tool 2.1 EN".
            dtCurrentItem.Columns.Add("PackageName");
            foreach (DataRow row in dtCurrentItem.Rows)
            {
                row["PackageName"] = row["Manufacturer"] + " " + row["Name"] + " " + row["Version"] + " " + row["Language"];
            }
            
            // Targeted
            DataTable dtTargeted = new DataTable();
            dtTargeted.Columns.Add("DistributionShare");
            dtTargeted.Columns.Add("NalPath");
            dtTargeted.Columns.Add("SiteCode");
            dtTargeted.Columns.Add("IsGroup", typeof(bool));
            dtTargeted.Columns.Add("GroupName");

            foreach (GridDataItem item in RadGridDP.Items)
            {
                CheckBox cbx = item["DistributionPointCheck"].Controls[1] as CheckBox;
                // Only ticked rows that are currently "Not targeted" are queued, so targets that
                // are already linked are not sent again.
                if (cbx.Checked &&  item["CurrentState"].Text == "Not targeted")
                {
                    DataRow newDProw = dtTargeted.NewRow();
                    newDProw["SiteCode"] = item["SiteCode"].Text;
                    if (item["Type"].Text == "Distribution Point Group")
                    {
                        newDProw["GroupName"] = item["Name"].Text;
                        newDProw["IsGroup"] = true;
                    }
                    else
                    {
                        newDProw["DistributionShare"] = item["DistributionShare"].Text;
                        newDProw["NalPath"] = item["NalPath"].Text;
                        newDProw["IsGroup"] = false;
                    }
                    dtTargeted.Rows.Add(newDProw);
                }
            }

            if (dtTargeted.Rows.Count > 0)
            {
                // The "Add" action is run for every queued row in a single thread.
                var repThread = new GarneRel.Core.Threads.ReplicatePackageThread(dtCurrentItem, dtTargeted, "Add");
                repThread.logUserName = Page.User.Identity.Name;
                System.Threading.Thread replication = new System.Threading.Thread(repThread.Replicate);
                replication.Priority = System.Threading.ThreadPriority.AboveNormal;
                // The thread name joins the action, the user name, a new GUID and two fixed fields
                // with '|', so each run gets a distinct name.
                replication.Name = "ReplicatePackageAddDPs|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                // As a background thread it does not keep the process alive if the application
                // shuts down.
                replication.IsBackground = true;
                replication.Start();
            }

            DataTable dtNonTargeted = new DataTable();
            dtNonTargeted.Columns.Add("DistributionShare");
            dtNonTargeted.Columns.Add("NalPath");
            dtNonTargeted.Columns.Add("SiteCode");
            dtNonTargeted.Columns.Add("IsGroup", typeof(bool));
            dtNonTargeted.Columns.Add("GroupName");

            foreach (GridDataItem item in RadGridDP.Items)
            {
                CheckBox cbx = item["DistributionPointCheck"].Controls[1] as CheckBox;
                // Any unticked row whose state is not "Not targeted" (a status text or "Targeted")
                // counts as linked and is queued for removal.
                if (!cbx.Checked && item["CurrentState"].Text != "Not targeted")
                {
                    DataRow newDProw = dtNonTargeted.NewRow();
                    newDProw["SiteCode"] = item["SiteCode"].Text;
                    if (item["Type"].Text == "Distribution Point Group")
                    {
                        newDProw["GroupName"] = item["Name"].Text;
                        newDProw["IsGroup"] = true;
                    }
                    else
                    {
                        newDProw["DistributionShare"] = item["DistributionShare"].Text;
                        newDProw["NalPath"] = item["NalPath"].Text;
                        newDProw["IsGroup"] = false;
                    }
                    dtNonTargeted.Rows.Add(newDProw);
                }
            }
            if (dtNonTargeted.Rows.Count > 0)
            {
                // A second, independent thread runs "Remove"; it may run alongside the add thread
                // and uses the same package table.
                var repThread = new GarneRel.Core.Threads.ReplicatePackageThread(dtCurrentItem, dtNonTargeted, "Remove");
                repThread.logUserName = Page.User.Identity.Name;
                System.Threading.Thread replication = new System.Threading.Thread(repThread.Replicate);
                replication.Priority = System.Threading.ThreadPriority.AboveNormal;
                replication.Name = "ReplicatePackageRemoveDPs|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                replication.IsBackground = true;
                replication.Start();
            }

        }

        #endregion


    }
}
