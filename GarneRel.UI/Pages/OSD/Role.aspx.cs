/*
 * Lists the MDT roles the current user may see in a grid and runs context-menu actions on the
 * selected row. On first load it checks page access, registers an extra RadWindow, writes class
 * permissions into hidden fields for client script and hands the query string to the page helper.
 * On postback it dispatches menu postbacks whose event target starts with $$RadMenuMDT_. GetRoles
 * builds the role list once and keeps it in ViewState under MDTRoles. Refresh, RebindGrid and
 * delete clear that entry, so the next bind queries again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.MDT;
using GarneRel.UI.Webservice;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.OSD
{
	using Query = GarneRel.MDT.Query;
	public class Role : Core.UI.BasePage
	{
		protected RadScriptBlock ScriptBlock;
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
		protected RadAjaxManager RadAjaxManagerRole;
		protected RadToolBar RadToolBarComputers;
		protected RadAjaxLoadingPanel RadAjaxLoadingPanelMdt;
		protected RadGrid RadRolesGridView;
		protected RadContextMenu RadMenuMDT;

		/// <summary>
		/// The row shape for the grid; it is Serializable so that a list of these can be stored in
		/// ViewState.
		/// </summary>
		[Serializable]
		private class MDTRoleItem
		{
			public int ID { get; set; }
			public string Role { get; set; }
			public string Owner { get; set; }
			public int PackageCount { get; set; }
		}
		/// <summary>
		/// Set to the mdtroles system class by the permissions and delete menu actions.
		/// </summary>
		SystemClassItem scItem = null;
		/// <summary>
		/// Filled by GetRoles, which passes each key to SecurityInstancePermission.GetItem when
		/// collecting instance permissions.
		/// </summary>
		private Dictionary<int, string> securityGroups = null;

		protected void Page_Load( object sender, EventArgs e )
		{
			// Enable Webservice support
			if ( ScriptManager.GetCurrent( Page ).Services.Count == 0 )
			{
				// The service is registered only when the script manager has no services yet. Any
				// service already registered therefore also prevents this one from being added.
				string serviceUrl = ResolveUrl( "~/Webservice/InstancePermissions.asmx" );
				ScriptManager.GetCurrent( Page ).Services.Add( new ServiceReference( serviceUrl ) );
			}

			if ( !Page.IsPostBack )
			{
				// Page access is checked only on the initial request, not on postbacks.
				Security.HasAccessToPage( "BrowseMDTRoles" );

				HiddenFieldCurrentUser.Value = Page.User.Identity.Name;

				SetRadWindowAssignMetaDataRole();
				LoadPermissions();

				// Check for Selected Package
				string selectedPackage = string.Empty;

				CheckQueryString();

			}
			else
			{
				// A menu click arrives as a postback whose target names the action after its first
				// underscore. For example, $$RadMenuMDT_delete yields "delete", and only the
				// argument "true" becomes an allowed value of true.
				string EventTarget = Page.Request[ "__EVENTTARGET" ];
				string EventArgument = Page.Request[ "__EVENTARGUMENT" ];

				if ( !string.IsNullOrEmpty( EventTarget ) && EventTarget.StartsWith( "$$RadMenuMDT_" ) )
				{
					RadMenuMDT_Action( EventTarget.Substring( EventTarget.IndexOf( "_" ) + 1 ), ( EventArgument == "true" ? true : false ) );
				}
			}

			// Enable Options if we have a valid license
			EnableOptions();
		}

		/// <summary>
		/// Called on every request, both first load and postback. With an empty license, every
		/// non-separator menu item is disabled and shown with a lock icon, and the tooltips of
		/// edit, delete and permissions are cleared.
		/// </summary>
		private void EnableOptions()
		{
			RadMenuItem miEdit = RadMenuMDT.FindItemByValue( "edit" );
			RadMenuItem miDelete = RadMenuMDT.FindItemByValue( "delete" );
			RadMenuItem miPermissions = RadMenuMDT.FindItemByValue( "permissions" );

			if ( Core.Settings.EmptyLicense )
			{
				IList<RadMenuItem> allitems = RadMenuMDT.GetAllItems();
				foreach ( RadMenuItem item in allitems )
				{
					if ( !item.IsSeparator )
					{
						item.Enabled = false;
						item.SpriteCssClass = "fa fa-lock cui-mr-1";
					}
				}

				miEdit.ToolTip = "";
				miDelete.ToolTip = "";
				miPermissions.ToolTip = "";
			}
		}

		private void CheckQueryString()
		{
			// Hands query string handling to the page helper for the MDT wizard, with
			// OnClientClose as the client callback name.
			pageHelper.QueryCheck_RadWizard( Core.UI.PageHelper.BaseRadWizard.MDT, "OnClientClose", false );
		}

		#region Load Grid

		protected void RadRolesGridView_NeedDataSource( object source, GridNeedDataSourceEventArgs e )
		{
			RadRolesGridView.DataSource = GetRoles();
		}
		#endregion

		#region ItemCommands
		protected void RadRolesGridView_ItemCommand( object sender, GridCommandEventArgs e )
		{
			if ( e.CommandName == "RebindGrid" )
			{
				// Reset cached result with a forced query
				ViewState[ "MDTRoles" ] = null;
				// Because the ViewState entry was cleared, the NeedDataSource call that Rebind
				// triggers makes GetRoles query the database again.
				RadRolesGridView.Rebind();
			}
			else if ( e.CommandName.ToLower() == "filter" )
			{
				// Replace NoFilter with a default filter function
				System.Web.UI.Pair filter = (System.Web.UI.Pair)e.CommandArgument;

				// If the column's filter icon is hidden, a NoFilter request gets a real function
				// instead: Contains for string columns and Equals for every other type. The Pair
				// in the event argument is changed in place.
				if ( filter.First.ToString() == "NoFilter" )
				{
					// FindByUniqueNameSafe yields null for an unknown column name, which the next
					// line checks.
					GridColumn column = ( (RadGrid)sender ).MasterTableView.Columns.FindByUniqueNameSafe( filter.Second.ToString() );
					if ( column != null )
					{
						if ( !column.ShowFilterIcon )
						{
							// Change filter type
							switch ( column.DataTypeName )
							{
								case "System.String":
									filter.First = "Contains";
									break;
								default:
									filter.First = "Equals";
									break;
							}
						}
					}
				}
			}
		}
		#endregion

		#region Buttons
		protected void RadToolBarComputers_ButtonClick( object sender, RadToolBarEventArgs e )
		{
			RadToolBarButton button = (RadToolBarButton)e.Item;
			// Only Refresh has an effect; any other button value falls through to the empty
			// default.
			string commandName = button.Value;

			switch ( commandName )
			{
				case "Refresh":
					// Reset cached result with a forced query
					ViewState[ "MDTRoles" ] = null;
					RadRolesGridView.Rebind();
					break;
				default:
					break;
			}
		}

		protected void RadMenuMDT_Action( string menuValue, bool allowed )
		{
			int itemCallerIndex = Convert.ToInt32( Page.Request.Form[ "radGridClickedRowIndex" ] );
			int itemID;
			GridDataItem itemCaller = null;

			int callerRoleID = 0;

			// The row is located by the role ID in the hidden field. An unparsable value or an ID
			// that is not in the grid leaves itemCaller null, and no action runs.
			if ( int.TryParse( HiddenFieldSelectedRoleID.Value, out callerRoleID ) )
			{
				itemCaller = RadRolesGridView.MasterTableView.FindItemByKeyValue( "ID", callerRoleID );
			}

			if ( itemCaller != null )
			{
				// Edit and rename open dialogs keyed by the row's ID cell, both using
				// OnClientClose as the close callback.
				switch ( menuValue )
				{
					case "edit":
						gui.OpenRadWindow( "/Pages/OSD/Role_Manage.aspx?ID=" + itemCaller[ "ID" ].Text, 1200, 700, "Edit MDT Role", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "OnClientClose", this.Page );
						break;
					case "rename":
						gui.OpenRadWindow( "/Pages/OSD/Role_Edit.aspx?ID=" + itemCaller[ "ID" ].Text, 400, 200, "Rename MDT Role", true, "OnClientClose", this.Page );
						break;
					case "permissions":
						VisibleDuringInit = true;
						// A non-numeric ID cell leaves itemID at 0.
						int.TryParse( itemCaller[ "ID" ].Text, out itemID );
						scItem = SystemClass.GetItem( "mdtroles" );
						// The permissions dialog gets type I, the mdtroles class ID and the role
						// ID as key.
						string url = string.Format( "/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", scItem.Id.ToString(), itemID.ToString() );
						gui.OpenRadWindow( url, 500, 400, "Permissions", true, this.Page );
						break;
					case "delete":
						// Get data
						int.TryParse( itemCaller[ "ID" ].Text, out itemID );

						// Delete is allowed by class delete permission, by owning the role, or by a
						// Delete override on this role for any of the user's security groups.
						scItem = SystemClass.GetItem( "mdtroles" );
						// If none of the four checks holds, the break leaves without deleting and
						// without any notification.
						if ( !( IsSystemAdmin || HasClassPermission( scItem.Id, Security.PermissionType.delete ) || User.Identity.Name == UserToRole.GetOwnerName( itemID )
							|| HasInstancePermission( scItem.Id, itemID.ToString(), Security.PermissionType.delete ) ) )
							break;

						// Delete from DB
						Query.DeleteRole( itemID );

						// Create log entry
						Logging.AddNew( LogType.MDTRole, "The MDT Role '" + itemCaller[ "Role" ].Text + "' (ID " + itemID.ToString() + ") has been deleted." );

						// Reset cached result with a forced query
						ViewState[ "MDTRoles" ] = null;
						RadRolesGridView.Rebind();

						// Give the user some feedback
						gui.ShowNotification( "MDT Role was successfully deleted.", Core.GUI.RadAlertIconType.Information, this.Page );
						break;
				}
			}
		}
		#endregion

		#region Load Settings/Permissions
		/// <summary>
		/// Each flag is true for a system admin regardless of class permissions. The values reach
		/// the client as "True" or "False" through bool.ToString.
		/// </summary>
		private void LoadPermissions()
		{
			SystemClassItem item = SystemClass.GetItem( "mdtroles" );

			bool hasClassViewPermissions = ( IsSystemAdmin || HasClassPermission( item.Id, Security.PermissionType.view ) );
			bool hasClassCreatePermissions = ( IsSystemAdmin || HasClassPermission( item.Id, Security.PermissionType.create ) );
			bool hasClassModifyPermissions = ( IsSystemAdmin || HasClassPermission( item.Id, Security.PermissionType.modify ) );
			bool hasClassDeletePermissions = ( IsSystemAdmin || HasClassPermission( item.Id, Security.PermissionType.delete ) );
			bool hasClassManagePermissions = ( IsSystemAdmin || HasClassPermission( item.Id, Security.PermissionType.manage ) );

			// Set HiddenFields for use in JavaScript
			HiddenFieldClassID.Value = item.Id.ToString();
			HiddenFieldIsSystemAdmin.Value = IsSystemAdmin.ToString();
			HiddenFieldHasClassViewPermissions.Value = hasClassViewPermissions.ToString();
			HiddenFieldHasClassCreatePermissions.Value = hasClassCreatePermissions.ToString();
			HiddenFieldHasClassModifyPermissions.Value = hasClassModifyPermissions.ToString();
			HiddenFieldHasClassDeletePermissions.Value = hasClassDeletePermissions.ToString();
			HiddenFieldHasClassManagePermissions.Value = hasClassManagePermissions.ToString();
		}

		private List<MDTRoleItem> GetRoles()
		{
			// A cached list is returned as is, so visibility, owners and counts are worked out
			// only on the first bind or after the entry has been cleared.
			var tmpRoles = ViewState[ "MDTRoles" ];
			List<MDTRoleItem> mdtRoles = new List<MDTRoleItem>();

			if ( tmpRoles != null )
				mdtRoles = tmpRoles as List<MDTRoleItem>;
			else
			{
				bool isSystemAdmin = IsSystemAdmin;

				SystemClassItem item = SystemClass.GetItem( "mdtroles" );

				bool hasRegularViewPermissions = HasClassPermission( Security.PermissionType.view );

				DataTable dtRoles = Query.GetRoles();
				// The log entry records the total number of roles read, before any filtering by
				// permission.
				Logging.AddNew( LogType.MDTRole, "Got " + dtRoles.Rows.Count.ToString() + " MDT Roles." );

				DataTable dtOwnerRoles = UserToRole.GetOwnerRoles( Page.User.Identity.Name );

				List<MDTRoleItem> allRoles = new List<MDTRoleItem>();
				foreach ( DataRow row in dtRoles.Rows )
				{
					MDTRoleItem mdtRole = new MDTRoleItem();
					// int.Parse throws if a row's ID is not numeric.
					mdtRole.ID = int.Parse( row[ "ID" ].ToString() );
					mdtRole.Role = row[ "Role" ].ToString();

					allRoles.Add( mdtRole );
				}

				// Set the secuirty object to be used from JavaScript for viewing, if empty treat as no document root permission
				InstancePermissions instPermission = new InstancePermissions();
				securityGroups = GlobalSettings.UserSecurityGroups();

				// Prepare the instance permissions we need
				EnumerableRowCollection<DataRow> dtOwnerRows = dtOwnerRoles.AsEnumerable();
				foreach ( MDTRoleItem role in allRoles )
				{
					// Besides admin and class view rights, a role is also listed when it is in
					// GlobalSettings.UserMDTRoles or in the user's owner rows. RoleID is compared
					// as text, so RoleID 7 matches role 7.
					int itemID = role.ID;

					// If IsSystemAdmin or we have View permissions or the user is the owner of this MDT Role always add the role
					if ( isSystemAdmin || hasRegularViewPermissions || GlobalSettings.UserMDTRoles().Contains( itemID ) || dtOwnerRows.Any( ro => ro[ "RoleID" ].ToString() == itemID.ToString() ) )
					{
						// Add to js container
						if ( !isSystemAdmin )
						{
							// For non-admins, each security group that has an instance permission
							// record on this role adds that record's permissions, so one role can
							// get several entries.
							foreach ( KeyValuePair<int, string> securityGroup in securityGroups )
							{
								SecurityInstancePermissionItem permissionItem = SecurityInstancePermission.GetItem( item.Id, itemID.ToString(), securityGroup.Key );
								if ( permissionItem != null )
								{
									instPermission.AddInstancePermissionItem( item.Id, itemID, permissionItem.Permissions );
								}
							}
						}

						// The owner and the package data are queried only for roles that pass the
						// check above, which takes three queries per listed role.
						string tmpOwner = UserToRole.GetOwnerName( itemID );
						role.Owner = tmpOwner;

						DataTable dtRolePackages = Query.GetRolePackages( itemID );
						DataTable dtRoleApplications = Query.GetRoleApplications( itemID );

						// The count adds packages and applications; for example, 3 packages and 2
						// applications show as 5.
						int pkgCount = ( dtRolePackages.Rows.Count + dtRoleApplications.Rows.Count );
						role.PackageCount = pkgCount;

						mdtRoles.Add( role );
					}
				}

				// An empty list is cached too, so it is not queried again until the entry is
				// cleared.
				ViewState[ "MDTRoles" ] = mdtRoles;
			}

			return mdtRoles;
		}
		#endregion

		#region Window Handling
		/// <summary>
		/// Called only on the first load. If the master page has a RadWindowManager_Global, a
		/// hidden modal window of 1090 by 600 pixels is added to it; otherwise nothing happens.
		/// </summary>
		private void SetRadWindowAssignMetaDataRole()
		{
			// assign RadWindow to AssignMetaDataRole
			RadWindowManager rdm = (RadWindowManager)Page.Master.FindControl( "RadWindowManager_Global" );

			// Check if object is valid
			if ( rdm != null )
			{
				RadWindow rw = new RadWindow();
				rw.ID = "RadWindowAssignMetaDataRole";
				rw.Width = new Unit( "1090px" );
				rw.Height = new Unit( "600px" );
				rw.Title = "Package Variables";
				rw.Modal = true;
				rw.Behaviors = WindowBehaviors.Reload | WindowBehaviors.Move | WindowBehaviors.Close;
				rw.EnableShadow = true;
				rw.EnableTheming = true;
				rw.ShowContentDuringLoad = false;
				rw.VisibleOnPageLoad = false;
				rw.VisibleStatusbar = false;

				// Add to container
				rdm.Windows.Add( rw );
			}
		}
		#endregion
	}
}
