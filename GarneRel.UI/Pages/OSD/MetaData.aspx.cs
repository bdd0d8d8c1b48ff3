/*
 * Shows and saves package variables for an existing Configuration Manager computer. The
 * query-string ID is a central-site resource id; it is resolved to a computer name, a site code, a
 * site server and then the computer's resource id on that server. The metadata view is loaded with
 * that server-side id. The header toolbar's show-all checkbox decides whether definitions are
 * shown, and every reload reads it again. OK saves either all entries or the selected ones, and
 * closes the dialog only when saving succeeds.
 */
namespace GarneRel.UI.Pages.OSD
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Telerik.Web.UI;

    using GarneRel.Core;
    using GarneRel.Core.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
	
	public class MetaData : BaseDialog
    {
		/// <summary>
		/// Resource id on the computer's own site server, which can differ from the central-site
		/// id.
		/// </summary>
		private int resourceID;
		private int centralResourceID;
		protected RadScriptBlock ScriptBlock;
		protected RadAjaxLoadingPanel RadAjaxLoadingPanelMetadata;
		protected RadAjaxPanel RadAjaxPanelMetadata;
		protected RadToolBar RadToolBarHeader;
		protected Controls.MetaDataView MetaDataView1;
		protected RadToolBar RadToolBarResourcesFooter;

		protected void Page_Load(object sender, EventArgs e)
        {
			RadScriptManager hmm = Page.Master.FindControl("RadScriptManager_Global_Dialog") as RadScriptManager;
			// Registers the footer toolbar as a full postback control, so its buttons post the
			// whole page instead of an asynchronous update.
			hmm.RegisterPostBackControl(RadToolBarResourcesFooter);        

			if (!IsPostBack)
				PrepareMetaView(GetShowDefinitionsCheck());
		}

		/// <summary>
		/// Prepare metadata view for assignment.
		/// ID on query string is Central Site computer resource ID (received from ConfigMgr feature operations column)
		/// We dig out and use the sitecode, site server the computer belongs to to get resource ID on site server that we use to collect metadata
		/// </summary>
		private void PrepareMetaView(bool showDefinitions)
		{
			// ID from cm12 central site is received on querystring
			int.TryParse(Request.QueryString["ID"].ToString(), out centralResourceID);
			// TryParse leaves 0 for a non-numeric ID, which falls through to the final
			// notification.
			if (centralResourceID > 0) {

				Logging.AddNew(LogType.Computer, "Prepare metaview call. Central Site resource id = " + centralResourceID, LogLevel.Debug);

				// Get computer name by id we got
				string computername = ConfigMgr.Query.GetComputerNameByID(centralResourceID, true);
				HeaderTitle = "Package Variables for Computer '" + computername + "'";

                Logging.AddNew(LogType.Computer, "Prepare metaview call. Computername by central site resource id " + computername, LogLevel.Debug);

				// Get sitecode of the computer
				string sitecode = ConfigMgr.Query.GetComputerSiteCode(centralResourceID);

                Logging.AddNew(LogType.Computer, "Prepare metaview call. Sitecode for computer = " + sitecode, LogLevel.Debug);


				// Each lookup in the chain depends on the previous one. An empty result stops the
				// chain and shows a warning naming the last value that was found.
				if (sitecode != String.Empty) {

					// Get siteserver of the computer
					string siteserver = ConfigMgr.Query.GetSiteServer(sitecode);

                    Logging.AddNew(LogType.Computer, "Prepare metaview call. Siteserver from sitecode = " + siteserver, LogLevel.Debug);

					if (siteserver != String.Empty) {

						// Get resourceID from the computer on the siteserver (ResourceID might not be the same on primary and central)
						try {
							Computer comp = new Computer(siteserver);
							// WMI lookup on the site server; a failure here is shown to the user
							// instead of being logged.
							resourceID = (int)comp.WMIComputerID(computername);

                            Logging.AddNew(LogType.Computer, "Prepare metaview call. Resource id for computer on siteserver = " + resourceID, LogLevel.Debug);

                            Logging.AddNew(LogType.Computer, "Prepare metaview call. Now calling 'LoadMetadataOSDEditMetadata(" + resourceID + ", " + sitecode + ", " + siteserver + ")", LogLevel.Debug);

							MetaDataView1.LoadMetadataOSDEditMetadata(resourceID, sitecode, siteserver, showDefinitions);
						} catch (Exception ex) {
                            gui.ShowNotification("Unable to get resource ID for the computer '" + computername + "' on site server '" + siteserver + "'. " + ex.Message, RadAlertIconType.Warning, Page);
                        }

					} else
                        gui.ShowNotification("Unable to get site server from the sitecode '" + sitecode + "'.", RadAlertIconType.Warning, Page);
				} else
                    gui.ShowNotification("Unable to get site server from the computer '" + computername + "'.", RadAlertIconType.Warning, Page);

			} else
                gui.ShowNotification("This page must be called with a resourceid of the computer to examine.", RadAlertIconType.Warning, Page);
		}

		protected void RadToolBarResourcesHeader_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            try {
                RadToolBarButton btnSender = ((RadToolBarButton) e.Item);
                if (btnSender.CommandArgument == "Refresh") {
					// The checkbox lives inside a templated toolbar button, found by the button's
					// text and then by control id, the same way GetShowDefinitionsCheck does it.
					RadToolBarButton radchkbox = (RadToolBarButton)RadToolBarHeader.Items.FindItemByText("RadCheckBoxShowAllButton");
					CheckBox chckbox = (CheckBox)radchkbox.FindControl("RadCheckBoxShowAll");
					PrepareMetaView(chckbox.Checked);
				}
            }
            catch (Exception ex) {
                Logging.AddNew(LogType.Computer, "Error in Pages.OSD.MetaData.RadToolBarResourcesHeader_ButtonClick error: " + ex.Message, LogLevel.Error);
            }
        }

		protected void RadCheckBoxShowAll_CheckedChanged(object sender, EventArgs e)
		{			
                PrepareMetaView(GetShowDefinitionsCheck());			   
		}

		private bool GetShowDefinitionsCheck()
		{
			RadToolBarButton radchkbox = (RadToolBarButton)RadToolBarHeader.Items.FindItemByText("RadCheckBoxShowAllButton");
			CheckBox chckbox = (CheckBox)radchkbox.FindControl("RadCheckBoxShowAll");
			return chckbox.Checked;
		}

		protected void RadButtonCancel_Click(object sender, EventArgs e)
		{
            GarneRel.Core.GUI.CloseRadWindow(Page);
		}

		protected void RadButtonOK_Click(object sender, EventArgs e)
		{
			bool result = false;

			// Save all metadata to computer
			if (MetaDataView1.isAllChecked()) {
				// After saving everything, the view is reloaded so it shows the stored values. The
				// window closes only if the save reported success.
				result = MetaDataView1.SaveAllMetadataToComputer();
				// refresh the metaview
				PrepareMetaView(GetShowDefinitionsCheck());
			} else {
				// Saves only the entries the user selected; on failure the dialog stays open.
				result = MetaDataView1.SaveSelected();
			}

			// Close popup
			if (result) GarneRel.Core.GUI.CloseRadWindow(Page);
		}
    }
}
