/*
 * Shows which of a computer's role packages have package variables, and lets the user set those
 * variables before the computer is created. On the first request, the role ids and computer name
 * are read from session. They are resolved into package records, and a tree is built with one node
 * per package that has metadata. The same package list, together with each package's default
 * variable entries, is stored in session under a per-user key for saving later. Clicking a tree
 * node loads that package into the metadata view. The footer's "addcomputer" button sets a session
 * flag and closes the window, but only once every variable is set.
 */
namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.MDT.Query;
    using System;
	using System.Collections;
	using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Data;
    using System.Text.RegularExpressions;

    using Telerik.Web.UI;

	using GarneRel.MDT;
    using GarneRel.Core;
    using GarneRel.Core.DAL;
    using GarneRel.Core.UI;
	using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

	public class AssignMetaDataComputer : BaseDialog
    {
		protected RadProgressManager RadProgressManager1;
        protected RadAjaxLoadingPanel LoadingPanel1;
		protected RadCodeBlock RadCodeBlock1;
		protected RadSplitter metaSplitter;
        protected RadPane metaPaneMenu;
        protected RadTreeView RadTreeViewMenu;
        protected RadSplitBar metaSplitBarLeft;
        protected RadPane metaPaneContent;
        protected Controls.MetaDataView MetaDataView1;
		protected RadToolBar RadToolBarResourcesFooter;
		/// <summary>
		/// Filled from the comma-separated "rolesId" session value. All of these fields exist for
		/// one request only and are populated only on the first, non-postback load.
		/// </summary>
		private string[] RoleIds = null;
		/// <summary>
		/// Internal software item ids as strings, derived from the entries in PackageNames;
		/// LoadTreeview parses them back to int.
		/// </summary>
		private List<string> PackageIds = null;			
		/// <summary>
		/// Despite its name, holds the distinct package identifiers taken from role rows, which are
		/// then looked up with GetItemByPackageID.
		/// </summary>
		private List<string> PackageNames = null;
		private string SelectedComputername = null;       
		private List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata> computerList;
		private IList<MetaDataItem> packageMeta;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Everything is built only on the first load when the data connection works; postbacks
			// rely on the tree's own state and the session list.
			if (!IsPostBack && CanConnect()) {
				PackageIds = new List<string>();
				PackageNames = new List<string>();
				computerList = new List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata>();
				SetPackagesFromRoles();
				LoadTreeview();
			}
		}

        /// <summary>
        /// Collect the roles from the role feature of this computer
        /// Then locate all the packages used by these roles
        /// The ids of these packages are collected in PackageIds
        /// </summary>
		private void SetPackagesFromRoles()
		{
			try {
				// RemoveEmptyEntries drops blanks, so "3,,7" yields the two ids "3" and "7". A
				// missing session value throws here and is logged by the catch.
				RoleIds = base.Session["rolesId"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				SelectedComputername = Session["SelectedComputerName"].ToString();

				foreach (string roleId in RoleIds) {
					int roleIdInt = int.Parse(roleId);
					foreach (DataRow rolePackage in Query.GetRolePackages(roleIdInt).Rows) {
						// Keeps only the part before the first colon of column 4, so "X:Y" becomes
						// "X". The Contains check keeps each package once even when several roles
						// share it.
						string packageId = rolePackage[4].ToString().Split(':').GetValue(0).ToString();
						if (!PackageNames.Contains(packageId))
							PackageNames.Add(packageId);
					}

				}

				foreach (string name in PackageNames) {
					var item = Software.GetItemByPackageID(name);
					PackageIds.Add(item.Id.ToString());
				}


            } catch (Exception ex) {
				Logging.AddNew(LogType.System, "error in presentation.assignmetadata.SetPackagesFromRoles. error: " + ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Build the tree of the packages that have package variables for this computer
        /// The packages and their metadata are stored in the session variable
        /// </summary>
        private void LoadTreeview()
        {
            try {
                RadTreeNode rootItem = new RadTreeNode();
                rootItem.Text = SelectedComputername;
                rootItem.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";
                RadTreeViewMenu.Nodes.Add(rootItem);
                // Order follows PackageIds, so the tree lists packages in the order their roles
                // first referenced them.
                foreach (string packageId in PackageIds) {
					// Match for package, with variables to assign
					GarneRel.Core.DAL.MetaData.ComputerPackageMetadata computersave = new GarneRel.Core.DAL.MetaData.ComputerPackageMetadata(0, "", "");
					SoftwareItem package = Software.GetItem(int.Parse(packageId));
					// Packages without any metadata get no tree node and no saved entry.
					if (GarneRel.Core.DAL.MetaData.GetAll(int.Parse(packageId)).Count > 0) {
						// Get friendly name
						string packageName = ConfigMgr.Query.GetPackageFullName(package.PackageId);
						RadTreeNode parentItem = new RadTreeNode();
						parentItem.Text = packageName;
						// The node value carries the internal id, which RadTreeViewMenu_NodeClick
						// parses back to load the package's metadata.
						parentItem.Value = packageId.ToString();
						parentItem.ImageUrl = "~/Gfx/Icons/16x16/Published Packages.png";
						rootItem.Nodes.Add(parentItem);
						packageMeta = GarneRel.Core.DAL.MetaData.GetAll(package.Id);
						// Add package and metadata (names and defaults) to list for saving
						computersave.AddPackages(package, 
							GarneRel.Core.DAL.MetaData.ListEntry.GetListEntries(packageMeta, package.Id, package.PackageId));
						computerList.Add(computersave);
                    }
                }
                RadTreeViewMenu.ExpandAllNodes();
				// The session key is prefixed with the user name, so concurrent users keep
				// separate lists; the metadata view's save logic works on this list.
				Context.Session[Page.User.Identity.Name + "_computerPackagesMetadata"] = computerList;
				// Selects the first package and loads it right away. If no package qualified, this
				// index throws and the catch below logs it.
				RadTreeNode node = RadTreeViewMenu.Nodes[0].Nodes[0];
				node.Selected = true;
				RadTreeViewMenu_NodeClick(null, new RadTreeNodeEventArgs(node));
            } catch (Exception ex) {
				Logging.AddNew(LogType.System, "error in presentation.assignmetadata.LoadTreeview. error: " + ex.Message, LogLevel.Error);
            }
        }

		protected void RadTreeViewMenu_NodeClick(object sender, RadTreeNodeEventArgs e)
        {
			// The root computer node has no parent and carries no package id, so clicks on it are
			// ignored.
			if (e.Node.ParentNode != null)
                MetaDataView1.LoadMetadataOSDAddComputer(int.Parse(e.Node.Value));
        }

		private bool CanConnect()
        {
            Connection connection = new Connection();
            return connection.CanConnect();
        }
		protected void RadToolBarResourcesFooter_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            try
            {
                RadToolBarButton btnSender = ((RadToolBarButton) e.Item);
				// The button's CommandArgument selects the action. "saveall" only stores the
				// entered values in the view's local collection; nothing is written to the
				// computer yet.
				if (btnSender.CommandArgument == "saveall") {
					MetaDataView1.SaveAllMetadataToLocalCollection();                    
				} else if (btnSender.CommandArgument == "addcomputer") {
					if ( MetaDataView1.AllMetadataLocalCollectionIsSet()) {
						// The computer dialog reads this flag on its next OK and then creates the computer.
						Session[Session["SelectedComputerName"] + "_PackageVariablesSet"] = "true";
						// Runs the page's client-side CloseWindow function once the response
						// loads, closing the dialog.
						Page.ClientScript.RegisterStartupScript(GetType(), "key", "<script type='text/javascript'>CloseWindow();</script>", false);
					} else
						gui.ShowNotification("set all Set Package variables before creating the computer!", RadAlertIconType.Error, Page);

				} 
               
            }
            catch (Exception ex)
            {
				Logging.AddNew(LogType.System, "error in presentation.assignmetadata.radtoolbarresourcesfooter_buttonclick. error: " + ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Treats two software items as equal when their Id matches. GetHashCode uses the same Id,
        /// so hashed sets and Distinct stay consistent with Equals.
        /// </summary>
        public class SoftwareItemComparer : IEqualityComparer<SoftwareItem>
        {
            public int GetHashCode(SoftwareItem foo)
            {
                return foo.Id.GetHashCode();
            }
            public bool Equals(SoftwareItem foo1, SoftwareItem foo2)
            {
                return (foo1.Id == foo2.Id);
            }
        }
    }
}
