/*
 * Shows details for one managed computer chosen by the ResourceID query value: its name, logged-on
 * user, resolved IP address, a ping status and a grid of installed software. On first load,
 * LoadData fills the display choices. LoadComputer then stores the computer name in a hidden field
 * that Ping reads next, so those two calls must stay in that order, and LoadSoftware binds the
 * grid for the selected choice. Later postbacks from the dropdown rebind only the grid, while the
 * labels and status keep their view-state values. A ResourceID of "-1" skips every query, and
 * query errors become warning notifications instead of failing the page.
 */
using GarneRel.Core.UI;
using System;
using System.Data;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace GarneRel.UI.Pages.Common
{
    public partial class ViewInfo : BaseDialog
    {
        /// <summary>
        /// Set again from the query string on every request, postbacks included, because page
        /// fields are not kept between requests.
        /// </summary>
        private string resourceID = "";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            resourceID = Request.QueryString["ResourceID"];
            // Only the first load builds the whole page; a dropdown postback goes through
            // DropDownListDisplay_SelectedIndexChanged instead, so computer details are not
            // queried again.
            if (!Page.IsPostBack)
                LoadData();
        }

        private void LoadData()
        {
            DropDownListDisplay.Items.Clear();
            DropDownListDisplay.Items.Add(new ListItem("Add/Remove Programs", "arp"));
            // The wrapper view is offered only when a table name for it is configured; otherwise
            // the list holds just the Add/Remove Programs choice, which is selected by default.
            if (Core.Settings.InstalledSoftwareSQLTable != "")
            {
                DropDownListDisplay.Items.Add(new ListItem("Wrapper Packages", "wrapper"));
            }

            LoadComputer();
            Ping();
            LoadSoftware();
        }

        private void LoadComputer()
        {
            try
            {
                // "-1" means no computer is selected, so nothing is queried and the labels and
                // hidden fields keep their markup values.
                if (resourceID != "-1")
                {
                    var dt_members = ConfigMgr.Query.GetComputerInfo(resourceID, true);
                    // Each row overwrites the same labels, so with several rows the last one wins;
                    // with no rows the computer name stays empty and Ping later reports Offline.
                    foreach (DataRow dr_members in dt_members.Rows)
                    {
                        var computername = dr_members["Name"].ToString();
                        var netbiosname = dr_members["NetBIOSName"].ToString();

                        this.computername.Value = computername;
                        LabelComputerName.Text = computername;

                        this.netbiosname.Value = netbiosname;

                        LabelUserName.Text = dr_members["LogonName"].ToString();
                        LabelIPAddress.Text = GetIPAddress(netbiosname, computername);
                    }

                    // These are filled even when no row came back, so the hidden fields carry both
                    // settings to the browser whenever a computer is selected.
                    this.sccmserver.Value = Core.Settings.ConfigMgr_Server;
                    this.reportingurl.Value = Core.Settings.ConfigMgr_ReportingURL;
                }
            }
            catch (Exception ex)
            {
                // A missing login-profile view gets a specific hint for the administrator; every
                // other error shows its raw message.
                if (ex.Message == "Invalid object name 'v_GS_NETWORK_LOGIN_PROFILE'.")
                {
                    gui.ShowNotification("Either <i>sms_def.mof</i> hasn’t been expanded or no users has ran the login inventory.<br/>Contact the administrator to fix this error.", Core.GUI.RadAlertIconType.Warning, this.Page);
                }
                else
                    gui.ShowNotification(ex.Message, Core.GUI.RadAlertIconType.Warning, this.Page);
            }
        }

        /// <summary>
        /// Looks the computer up in DNS, first by full name and then by NetBIOS name, and returns
        /// the first address of whichever lookup succeeds, or an empty string when both fail. An
        /// empty address list makes the [0] index throw, which counts as a failed lookup.
        /// </summary>
        private string GetIPAddress(string netBiosName, string fqdn)
        {
            string returnValue = "";
            try
            {
                returnValue = Dns.GetHostEntry(fqdn).AddressList[0].ToString();
            }
            catch
            {
                //Final check. Should only happen if computername could not be resolved, but the host record still is in the database and offline
                try
                {
                    returnValue = Dns.GetHostEntry(netBiosName).AddressList[0].ToString();
                }
                catch
                {
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Pings the name that LoadComputer left in the hidden field, and the request waits for the
        /// reply or timeout. Any status other than Success, and any exception, show Offline in red;
        /// an empty name when no computer was found makes Send throw.
        /// </summary>
        private void Ping()
        {
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    var pingReply = ping.Send(computername.Value);

                    if (pingReply.Status == IPStatus.Success)
                    {
                        Status.Text = "Online";
                        Status.ForeColor = Color.Green;
                    }
                    else
                    {
                        Status.Text = "Offline";
                        Status.ForeColor = Color.Red;
                    }
                }
            }
            catch
            {
                Status.Text = "Offline";
                Status.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// The table starts empty, so a selection matching neither branch binds an empty grid.
        /// Add/Remove Programs hides the fourth and fifth grid columns, and wrapper packages shows
        /// them.
        /// </summary>
        private void LoadSoftware()
        {
            try
            {
                if (resourceID != "-1")
                {
                    DataTable dt_software = new DataTable();

                    if (DropDownListDisplay.SelectedValue == "arp")
                    {
                        // int.Parse throws on a missing or non-numeric ResourceID, and the catch
                        // below turns that into a notification.
                        dt_software = ConfigMgr.Query.GetInstalledSoftware(int.Parse(resourceID));

                        DatagridInstalledSoftware.Columns[3].Visible = false;
                        DatagridInstalledSoftware.Columns[4].Visible = false;
                    }
                    if (DropDownListDisplay.SelectedValue == "wrapper")
                    {
                        dt_software = ConfigMgr.Query.GetPackagesInstalledByWrapper(int.Parse(resourceID));

                        DatagridInstalledSoftware.Columns[3].Visible = true;
                        DatagridInstalledSoftware.Columns[4].Visible = true;
                    }

                    // Adding these columns when the query lacks them lets both sources bind
                    // against the same column set; the added columns hold no values.
                    if (!dt_software.Columns.Contains("status"))
                        dt_software.Columns.Add("status");

                    if (!dt_software.Columns.Contains("description"))
                        dt_software.Columns.Add("description");

                    DatagridInstalledSoftware.DataSource = dt_software;
                    DatagridInstalledSoftware.DataBind();

                    // The fourth cell is compared in lower case, so "Failed" or "FAILED" colours
                    // the whole row dark red.
                    foreach (DataGridItem item in DatagridInstalledSoftware.Items)
                    {
                        switch (item.Cells[3].Text.ToLower())
                        {
                            case "failed":
                                item.ForeColor = Color.FromArgb(204, 0, 0);
                                break;
                        }

                        // The grid renders an empty value as "&nbsp;", so rows with no status text
                        // show "Success".
                        if (item.Cells[3].Text == "&nbsp;")
                            item.Cells[3].Text = "Success";
                    }
                }
            }
            catch (Exception x)
            {
                gui.ShowNotification(x.Message, Core.GUI.RadAlertIconType.Warning, this.Page);
            }
        }

        /// <summary>
        /// Only the grid is rebuilt; resourceID was already reread in Page_Load on this postback.
        /// </summary>
        protected void DropDownListDisplay_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadSoftware();
        }
    }
}
