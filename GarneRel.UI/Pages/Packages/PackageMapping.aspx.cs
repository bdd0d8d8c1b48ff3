/*
 * Lets a user link Add/Remove Programs entries read through ConfigMgr.Query to a package and
 * program, and view or delete the links stored through MDT.Query. The ARP list is loaded once into
 * session state so that the static page methods GetArpCount and GetArp can page through it, and
 * GetArp stores its last page in session for RadButtonLink_Click to resolve selected rows. The
 * packages grid lists visible packages, each with a combo box of that package's programs. Linking
 * writes one mapping per selected ARP entry and per package with a chosen program, then rebinds
 * the mappings grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Services;
using System.Web.UI.WebControls;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;

// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace

namespace GarneRel.UI.Pages.Packages
{
	public partial class PackageMapping : BasePage
	{
		/// <summary>
		/// One ARP row with the sequential ID assigned by LoadData, used for paging and returned by
		/// the page methods.
		/// </summary>
		public class AddRemoveItem
		{
			private int _ID;
			private string _DisplayName;
			private string _ProdID;

			public int ID
			{
				get
				{
					return _ID;
				}
				set
				{
					_ID = value;
				}
			}

			public string DisplayName
			{
				get
				{
					return _DisplayName;
				}
				set
				{
					_DisplayName = value;
				}
			}

			public string ProdID
			{
				get
				{
					return _ProdID;
				}
				set
				{
					_ProdID = value;
				}
			}
		}

		private IList<SoftwareItem> filteredSoftwareItemList = null;
		/// <summary>
		/// Read each time a page instance is created; the package grid's program combo boxes are
		/// filled from it.
		/// </summary>
		private DataTable dtConfigMgrPrograms = GlobalSettings.GlobalPrograms();
        /// <summary>
        /// Session-backed static properties let the static web methods and the page instance share
        /// per-user state between requests.
        /// </summary>
        private static IList<AddRemoveItem> allArp { get { return (IList<AddRemoveItem>)System.Web.HttpContext.Current.Session["PackageMapping_allArp"]; } set { System.Web.HttpContext.Current.Session["PackageMapping_allArp"] = value; } }
        private static string searchString { get { return (string)System.Web.HttpContext.Current.Session["PackageMapping_searchString"] ?? string.Empty; } set { System.Web.HttpContext.Current.Session["PackageMapping_searchString"] = value; } }
		private static IEnumerable<AddRemoveItem> currentResult { get { return (IEnumerable<AddRemoveItem>)System.Web.HttpContext.Current.Session["PackageMapping_currentResult"]; } set { System.Web.HttpContext.Current.Session["PackageMapping_currentResult"] = value; } }
		/// <summary>
		/// Set on every request by LoadControlPermissions and read when the mapping rows are bound,
		/// to enable their delete buttons.
		/// </summary>
		private bool managePerm = false;

		protected void Page_Load(object sender, EventArgs e)
		{

			// On first load the cached ARP list and search text are cleared, so a fresh visit
			// re-reads the ARP data.
			if (!IsPostBack)
			{
				allArp = null;
                searchString = "";
				LoadData();
			}

			LoadControlPermissions();
		}

		private void LoadControlPermissions()
		{
			// The non-short-circuit | evaluates both checks; either one grants manage rights.
			managePerm = IsSystemAdmin | HasClassPermission(PermissionType.manage);
            RadButtonLink.Enabled = managePerm;
		}

		private static void LoadData()
		{
			// Runs the query only when the session holds no list, so repeated page-method calls
			// reuse the cached rows.
			if (allArp == null)
			{
                allArp = new List<AddRemoveItem>();

                //CMPK-252 Using the new SCCM mapping function to exclude entries where displayname/prodid is missing
				DataTable arp = ConfigMgr.Query.GetARP();
                // IDs increase only for kept rows, so they run 0..n-1 without gaps; for rows A, B
                // (empty ProdID), C, A gets 0 and C gets 1. GetArp relies on this to treat an ID
                // as an offset.
                int transID = 0;

                foreach (DataRow row in arp.Rows)
                {
					var newItem = new AddRemoveItem
					{
						ID = transID, 
						DisplayName = row["DisplayName0"].ToString(),
						ProdID = row["ProdID0"].ToString()
					};

					if (newItem.DisplayName != string.Empty && newItem.ProdID != string.Empty)
					{
						allArp.Add(newItem);
						transID++;
					}
                }
			}
		}

		[WebMethod(EnableSession = true)]
		public static int GetArpCount()
		{
			// Repopulates the list if the session has none yet.
			LoadData();
			return allArp.Count;
		}

		//Usage of Linq and deferred execution helps to simplify the code
		[WebMethod(EnableSession = true)]
        public static IEnumerable<AddRemoveItem> GetArp(int startIndex, int maxItems)
        {
            LoadData();

            if (searchString != string.Empty)
            {
                // Because | binds tighter than &&, a row must have an ID at or above startIndex
                // and contain the text, case-insensitively, in either its DisplayName or its
                // ProdID. startIndex is an offset into the unfiltered list, so startIndex 30 with
                // maxItems 15 yields up to 15 matches with ID 30 or more.
                var filteredArp = allArp.Where(arpEntry => ((arpEntry.ID >= startIndex)
                && (arpEntry.DisplayName.ToLower().Contains(searchString.ToLower()))
                | (arpEntry.ProdID.ToLower().Contains(searchString.ToLower())))).Take(maxItems);

                if (startIndex > 0)
                {
                    // The stored query is deferred and is re-enumerated against the session list
                    // whenever currentResult is read.
                    currentResult = filteredArp;
                }
                else
                {
                    currentResult = filteredArp;
                }

                return filteredArp;
            }
            else
            {
                var arpRange = allArp.Where(arpEntry => (arpEntry.ID >= startIndex)).Take(maxItems);

                if (startIndex > 0)
                {
                    currentResult = arpRange;
                }
                else
                {
                    currentResult = arpRange;
                }

                return arpRange;
            }
        }

        protected void RadGridPackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The list is built at most once per page instance, so repeated binds within a request
            // reuse it.
            if (filteredSoftwareItemList == null) LoadPackages();

            RadGridPackages.DataSource = filteredSoftwareItemList;
        }

		private void LoadPackages()
		{
			if (filteredSoftwareItemList == null)
			{
				var templatesId = SystemClass.GetItemID("packages");

				filteredSoftwareItemList = new List<SoftwareItem>();
				// Only packages whose PackageTypeID equals 1 are considered.
				IList<SoftwareItem> itemList = Software.GetItemsByField(SoftwareItem.Field.PackageTypeID, Comparison.Equals,
					1);
				foreach (SoftwareItem item in itemList)
				{
					// A package is shown when the user is an admin, can view the packages class,
					// or has it among their own packages, and its name or ID contains the search
					// box text; an empty search text matches every package.
					if ((IsSystemAdmin || HasClassPermission(templatesId, PermissionType.view) ||
						GlobalSettings.UserPackages().ContainsValue(item.PackageId))
						&& (item.Name.ToLower().Contains(RadSearchBoxPackages.Text.ToLower())
						| item.PackageId.ToLower().Contains(RadSearchBoxPackages.Text.ToLower())))
					{
						filteredSoftwareItemList.Add(item);
					}
				}
			}
		}

		protected void RadGridPackages_ItemDataBound(object sender, GridItemEventArgs e)
		{
			try
			{
				if (e.Item is GridDataItem)
				{
					var item = e.Item as GridDataItem;
					var packageId = item["PackageID"].Text;

					var cbInstallType = (RadComboBox)item.FindControl("RadComboboxInstalltype");
                    if (cbInstallType != null)
                    {
                        foreach (DataRow pkgRow in dtConfigMgrPrograms.Rows)
                        {
                            string tempLabel = "";
                            string tempPkgId = pkgRow["PkgID"].ToString();

                            if (tempPkgId == packageId)
                            {
                                tempLabel = tempPkgId;
                                // Adds every program of this package as a choice, except names in
                                // which "_Rerun" occurs after the first character.
                                if (pkgRow["Name"].ToString().IndexOf("_Rerun", StringComparison.OrdinalIgnoreCase) < 1) cbInstallType.Items.Add(new RadComboBoxItem(pkgRow["Name"].ToString(), pkgRow["Name"].ToString()));
                            }

                            if (tempLabel != "" && tempLabel != packageId)
                            {
                                break;
                            }

                        }
                        // The empty-valued placeholder goes first; RadButtonLink_Click skips
                        // packages whose selection is still this entry.
                        cbInstallType.Items.Insert(0, new RadComboBoxItem("...", ""));
                    }
				}
			}
			catch (Exception ex)
			{
				// Binding errors are shown to the user instead of propagating.
				gui.ShowNotification("Error binding data to the list. " + ex.Message, RadAlertIconType.Error, Page);
			}
		}

        protected void RadGridPackageMappings_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // Get the DataTable with linked software
			DataTable dtLinkList = MDT.Query.GetPackageMapping();

            dtLinkList.Columns.Add(new DataColumn("PackageID"));
            dtLinkList.Columns.Add(new DataColumn("ARPDisplayName"));
            dtLinkList.Columns.Add(new DataColumn("Package"));
            dtLinkList.Columns.Add(new DataColumn("Program"));

            foreach (DataRow row in dtLinkList.Rows)
            {

				// A stored value is "packageID:program"; for example "ABC00012:Install" gives
				// "ABC00012" and "Install". A value without a colon makes the [1] index throw.
				string packageID = row["Packages"].ToString().Split(":".ToCharArray())[0];
				string program = row["Packages"].ToString().Split(":".ToCharArray())[1];
				string arpDisplayName = row["ARPName"].ToString();


                row["PackageID"] = packageID;
                row["Package"] = ConfigMgr.Query.GetPackageFullName(packageID);
                row["Program"] = program;
                // The stored ARPName value is resolved to a display name through GetArpName.
                row["ARPDisplayName"] = ConfigMgr.Query.GetArpName(arpDisplayName);
            }

			RadGridPackageMappings.DataSource = dtLinkList;
		}


		protected void RadButtonLink_Click(object sender, EventArgs e)
        {
			// Loop through the packages with a selected program
			foreach (GridDataItem grItemPkg in RadGridPackages.Items)
			{
				RadComboBox cbInstallType = (RadComboBox)grItemPkg.FindControl("RadComboboxInstalltype");
				if (cbInstallType.SelectedValue != "")
				{
                    // Loop through the selected ARP entries
					foreach (string nArp in RadGridArp.SelectedIndexes)
					{
						// Selected indexes are row positions in the ARP grid and are mapped to
						// positions in the last page GetArp stored, so they must refer to the page
						// that was loaded.
						AddRemoveItem arp = currentResult.ToList()[Int32.Parse(nArp)];
						MDT.Query.AddPackageMapping(arp.ProdID, grItemPkg["PackageID"].Text + ":" + cbInstallType.SelectedValue);
						Logging.AddNew(LogType.User, "Add/Remove software entry '" + arp.DisplayName + "' (" + arp.ProdID + ") linked to '" + grItemPkg["PackageID"].Text + ":" + cbInstallType.SelectedValue, LogLevel.Information);

					}

					// Resetting to the placeholder keeps the same program from being linked again
					// on the next click.
					cbInstallType.SelectedIndex = 0;
				}
			}
            // Selections are cleared so the next link starts empty, then the mappings grid reloads
            // to show the new links.
            RadGridArp.SelectedIndexes.Clear();

			RadGridPackageMappings.Rebind();

		}
		protected void RadGridPackageMappings_ItemCommand(object sender, GridCommandEventArgs e)
		{
			var commandName = e.CommandName;
			switch (commandName)
			{
				case "Delete":
					if (e.Item is GridDataItem)
					{
						var item = e.Item as GridDataItem;
						// Empty grid cells render as "&nbsp;", so it is stripped before checking
						// for missing values.
						string strARP = item["ARPName"].Text.Replace("&nbsp;", "");
						string strPackageID = item["PackageID"].Text.Replace("&nbsp;", "");
						string strProgram = item["Program"].Text.Replace("&nbsp;", "");
						string strPackage = item["Package"].Text.Replace("&nbsp;", "");

						// The ARP name, package ID and program form the key of a mapping; the
						// package name is used only in the log message.
						if ((strARP != string.Empty) & (strPackageID != string.Empty) & (strProgram != string.Empty))
						{
							MDT.Query.DeletePackageMapping(strARP, strPackageID + ":" + strProgram);
							Logging.AddNew(LogType.User, "Removing linked arp entry '" + strARP + "' from package/program '" + strPackage + ":" + strProgram + "'" , LogLevel.Information);
						}
						else
						{
							gui.ShowNotification("Unable to delete linked item. Data for the link is either missing or invalid.", RadAlertIconType.Error, Page);
						}
					}

					break;
				default: 
					break;

			}
		}

		protected void RadGridPackageMappings_ItemDataBound(object sender, GridItemEventArgs e)
		{
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // The delete column's first control is its link button; it is enabled only with
                // manage permission.
                LinkButton delButton = (LinkButton)item["Delete"].Controls[0];
                if (delButton != null)
                {
                    delButton.Enabled = managePerm;
                }
            }
		}

		protected void RadSearchBoxArp_Search(object sender, SearchBoxEventArgs e)
		{
			searchString = RadSearchBoxArp.Text;
            // Called only for its side effect: currentResult becomes the first 15 matches,
            // matching what the ARP grid shows after a search.
            GetArp(0, 15);
		}

		protected void RadSearchBoxPackages_Search(object sender, SearchBoxEventArgs e)
		{
			// Returns to the first page so that the filtered results, which may be fewer, are not
			// shown on a page that no longer exists; the rebind rebuilds the list using the new
			// search text.
			RadGridPackages.MasterTableView.CurrentPageIndex = 0;
			RadGridPackages.Rebind();
		}

        
	}
}
