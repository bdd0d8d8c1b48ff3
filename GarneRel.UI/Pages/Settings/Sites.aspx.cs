/*
 * Lists the sites returned by Query.GetSites in a grid and lets the user enable or disable each
 * site server. On first load the grid is bound once, and each row's enabled checkbox is set from
 * the DisabledSiteServers setting. Saving, through the button or a grid command whose link text is
 * "Save changes", rebuilds that setting from the unchecked rows. Load and save errors are shown as
 * notifications instead of being thrown.
 */
namespace GarneRel.UI.Pages.Settings
{
    using Query = GarneRel.ConfigMgr.Query;
    using GarneRel.ConfigMgr;
    using GarneRel.Core;
    using GarneRel.Core.UI;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public partial class Sites : BaseDialog
    {
        #region Event handling methods
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Binding only on the first request keeps a rebind from resetting the user's
                // checkbox changes before SaveChanges reads the grid items.
                this.LoadData();

                this.Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            try
            {
                this.RadGridDefault.DataSource = Query.GetSites();
                // DataBind is called right away so the items exist for the loop below.
                this.RadGridDefault.DataBind();

                foreach (GridDataItem item in this.RadGridDefault.Items)
                {
                    string serverName = ((GridDataItem)(item))["servername"].Text;

                    CheckBox cbEnabled = (CheckBox)(((GridDataItem)(item))["enabled"].Controls[0]);
                    // A server is checked unless its name is in the disabled list; with the list
                    // holding "SRV1", only the SRV1 row starts unchecked.
                    cbEnabled.Checked = !Settings.DisabledSiteServers.Contains(serverName);
                    // Enabling the box lets the user tick it while the row is not in edit mode.
                    cbEnabled.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                string txt = "Error loading settings:\n" + ex.Message;
                this.gui.ShowNotification(txt, RadAlertIconType.Error, Page);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            this.SaveChanges();
        }

        private void SaveChanges()
        {
            try
            {
                // The list is rebuilt from scratch, so the saved setting holds exactly the
                // unchecked servers now in the grid and nothing else.
                List<string> disabledSiteServers = new List<string>();

                foreach (GridDataItem item in this.RadGridDefault.Items)
                {
                    string serverName = ((GridDataItem)(item))["servername"].Text;
                    CheckBox cbEnabled = (CheckBox)(((GridDataItem)(item))["enabled"].Controls[0]);

                    if (!cbEnabled.Checked) disabledSiteServers.Add(serverName);
                }

                Settings.DisabledSiteServers = disabledSiteServers;

                this.gui.ShowNotification("Settings saved!", RadAlertIconType.OK, Page);
            }
            catch (Exception ex)
            {
                string txt = "Error saving settings:\n" + ex.Message;
                this.gui.ShowNotification(txt, RadAlertIconType.Error, Page);
            }
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            // The command is matched by the link's displayed text, not by its command name.
            string cmdName = ((LinkButton)e.CommandSource).Text;

            if (cmdName == "Save changes") this.SaveChanges();
        }
        #endregion
    }
}
