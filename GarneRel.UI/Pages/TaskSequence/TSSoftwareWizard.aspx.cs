/*
 * Runs a wizard dialog in which the user picks software packages, puts them in order and starts
 * building a software task sequence from them. Two ViewState entries hold the state across
 * postbacks. "SoftwareList" is the filtered catalogue, built once on first load.
 * "SelectedSoftware" is the ordered list of picked entries; the add, remove, move-up, move-down
 * and drag-drop handlers change it and then rebind RadGridSelected from it. On Finish, the rows of
 * RadGridSelected become the task sequence's software list, and the package is created on a
 * background thread.
 */
#region Namespaces

using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web.UI;
using Telerik.Web.UI;

#endregion

namespace GarneRel.UI.Pages.TaskSequence
{
	public partial class TSSoftwareWizard : BaseDialog
	{
		#region Globals

		/// <summary>
		/// Read by the finish handler to decide whether to close the dialog; nothing in this class
		/// sets it to false.
		/// </summary>
		private bool canClose = true;

		#endregion

		#region Events

		protected void Page_Load(object sender, EventArgs e)
		{

			// Only the first request loads the catalogue; postbacks rely on ViewState and the
			// grids' own state.
			if (!Page.IsPostBack)
			{
				LoadData();
			}

		}

		/// <summary>
		/// The filtered list is built only while ViewState has none, but the software grid is
		/// rebound on every call.
		/// </summary>
		private void LoadData()
		{

			// Populate the software grid

			if (ViewState["SoftwareList"] == null)
			{
				List<SoftwareItem> allsoftware = new List<SoftwareItem>();

				// The list is fetched for the current user name and narrowed to package types 1
				// and 6000.
				var _software = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(x => x.PackageTypeId == 1 | x.PackageTypeId == 6000).ToList();

				// Keep only software that can run without a user logged on, as only that can be used in Task Sequences
				foreach (SoftwareItem software in _software)
				{
					// A null LogonRequirement is excluded as well; only an explicit false is kept.
					if (software.LogonRequirement.HasValue && software.LogonRequirement.Value == false)
					{
						allsoftware.Add(software);
					}
				}

				// Cached so that AddPackage can look packages up by PackageId on later postbacks,
				// which is why the entries must survive ViewState serialization.
				ViewState["SoftwareList"] = allsoftware;
			}

			RadGridSoftware.DataSource = ViewState["SoftwareList"] as List<SoftwareItem>;
			RadGridSoftware.DataBind();

		}

		protected void RadWizardTSWizard_FinishButtonClick(object sender, WizardEventArgs e)
		{

			// Super admins always get true; everyone else gets whether they have the BrowseTS
			// feature. This flag is passed to CloseRadWindow.
			bool good = !Security.IsPortalSuperAdmin() ? Security.HasAccessToFeature("BrowseTS") : true;

            // This call already closes the window with the same flag before it returns.
            CreateTaskSequencePackage();

			if (canClose)
			{
				GUI.CloseRadWindow(Page, good);
			}
		}

		protected void RadWizardTSWizard_CancelButtonClick(object sender, WizardEventArgs e)
		{
			GUI.CloseRadWindow(Page, false);
		}

		private void CreateTaskSequencePackage()
		{

			bool good = !Security.IsPortalSuperAdmin() ? Security.HasAccessToFeature("BrowseTS") : true;

			// populate software task sequence list
			List<Core.TaskSequence.TSSoftwareItem> newSoftware = new List<Core.TaskSequence.TSSoftwareItem>();
			// The row order of RadGridSelected becomes the order of TaskSequenceSoftware.
			// int.Parse throws if an ID cell is not numeric, and if no catalogue entry matches,
			// Software stays null.
			foreach (GridDataItem item in RadGridSelected.Items)
			{
				Core.TaskSequence.TSSoftwareItem ts = new Core.TaskSequence.TSSoftwareItem();
				ts.Software = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).FirstOrDefault(x => x.Id == int.Parse(item["ID"].Text));
				ts.Action = item["Program"].Text;
				newSoftware.Add(ts);
			}

			Core.TaskSequence taskSequence = new Core.TaskSequence(RadTextBoxTSName.Text, RadTextBoxDescription.Text, "Software Task Sequences");
			taskSequence.TaskSequenceSoftware = newSoftware;
			taskSequence.logUser = Page.User.Identity.Name;

			SecurityScope securityScope = new SecurityScope();
			taskSequence.ConfigMgrSecurityScopeList = securityScope.GetSecurityScopes(Page.User);

			// Start the Task Sequence creation process...

			Thread thread = new Thread(taskSequence.CreateSoftwareTaskSequencePackage);
			thread.Priority = ThreadPriority.AboveNormal;
			thread.IsBackground = true;
			thread.Start();

			// Close the window and refresh the parent...
			GUI.CloseRadWindow(Page, good);
		}

		/// <summary>
		/// Moves the selected rows up one place. For example, with [A,B,C,D] and C and D selected,
		/// the destination is 1 and the reversed move list is [D,C]. D goes to index 1, giving
		/// [A,D,B,C], and then C goes to index 1, giving [A,C,D,B].
		/// </summary>
		protected void BtnMoveUp_Click(object sender, EventArgs e)
		{

			if (RadGridSelected.SelectedItems == null || RadGridSelected.SelectedItems.Count == 0) return;

			GridItemCollection selected = RadGridSelected.SelectedItems;
			var orders = ViewState["SelectedSoftware"] as List<SelectedSoftware>;

			int destinationIndex = -1;
            // If the selection is empty, the notification is shown and the index stays -1, so the
            // method returns below.
            try {
                destinationIndex = selected[0].ItemIndex - 1;
            } catch (ArgumentOutOfRangeException) {
                gui.ShowNotification("Select an item to move", GUI.RadAlertIconType.Information, this);
            }
			// When the top row is selected, the index is -1 and nothing moves.
			if (destinationIndex < 0) return;

			IList<SelectedSoftware> ordersToMove = new List<SelectedSoftware>();

			foreach (GridDataItem item in selected)
			{
				SelectedSoftware order = GetOrder(orders, item["PackageID"].Text);
				if (order != null) ordersToMove.Add(order);
			}

			ordersToMove = ordersToMove.Reverse().ToList();

			foreach (var orderToMove in ordersToMove)
			{
				orders.Remove(orderToMove);
				orders.Insert(destinationIndex, orderToMove);
			}

			ViewState["SelectedSoftware"] = orders;
			RadGridSelected.DataSource = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
			RadGridSelected.DataBind();

			List<int> selectedIndexex = new List<int>();

			// Each moved row is re-selected at its earlier index minus one.
			foreach (GridDataItem selectedItem in selected)
			{
				int newlySelectedIndex = selectedItem.ItemIndex - 1;
				selectedIndexex.Add(newlySelectedIndex);
			}

			foreach (int newlySelectedIndex in selectedIndexex)
			{
				RadGridSelected.Items[newlySelectedIndex].Selected = true;
			}
		}

		/// <summary>
		/// Moves the selected rows down one place, using the row after the last selected one as the
		/// target. For example, with [A,B,C,D] and A and B selected, the destination is 2. A goes
		/// there, giving [B,C,A,D], and then B goes there, giving [C,A,B,D]. No reversal is needed
		/// here.
		/// </summary>
		protected void BtnDown_Click(object sender, EventArgs e)
		{

			if (RadGridSelected.SelectedItems == null || RadGridSelected.SelectedItems.Count == 0) return;

			GridItemCollection selected = RadGridSelected.SelectedItems;
			var orders = ViewState["SelectedSoftware"] as List<SelectedSoftware>;

			Logging.Trace(LogLevel.Debug, "Reordering rows upon button down action.");

			int destinationIndex = -1;
			foreach (GridDataItem item in selected)
			{
				destinationIndex = item.ItemIndex + 1;
			}

			// A selection that includes the last row would go past the end, so it is ignored.
			if (destinationIndex > RadGridSelected.Items.Count - 1) return;
			if (destinationIndex == -1) return;

			IList<SelectedSoftware> ordersToMove = new List<SelectedSoftware>();

			foreach (GridDataItem item in selected)
			{
				SelectedSoftware order = GetOrder(orders, item["PackageID"].Text);
				if (order != null) ordersToMove.Add(order);
			}

			foreach (var orderToMove in ordersToMove)
			{
				orders.Remove(orderToMove);
				orders.Insert(destinationIndex, orderToMove);
			}

			ViewState["SelectedSoftware"] = orders;
			RadGridSelected.DataSource = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
			RadGridSelected.DataBind();

			List<int> selectedIndexex = new List<int>();

			foreach (GridDataItem selectedItem in selected)
			{
				// Each moved row is re-selected at its earlier index plus one.
				int newlySelectedIndex = selectedItem.ItemIndex + 1;
				selectedIndexex.Add(newlySelectedIndex);
			}
			foreach (int newlySelectedIndex in selectedIndexex)
			{
				RadGridSelected.Items[newlySelectedIndex].Selected = true;
			}
		}

		/// <summary>
		/// Sets each catalogue row's action button. For Application rows the button reads Install.
		/// For other rows, every program of the package is joined with "|" into the button Value.
		/// The default text is an exact "Install" if present, otherwise the first program starting
		/// with "install" or "run" (case-insensitive), otherwise the first program. For example,
		/// the programs "Run silent" and "Uninstall" give the text "Run silent" and the value "Run
		/// silent|Uninstall".
		/// </summary>
		protected void RadGridSoftware_ItemDataBound(object sender, GridItemEventArgs e)
		{

			// Automatically select 'Install' if the package supports this
			if (e.Item is GridDataItem)
			{
				GridDataItem item = e.Item as GridDataItem;
                // Controls[1] must be the RadButton in the Action template; any other control
                // there leaves btn null and the row unchanged.
                RadButton btn = (item["Action"].Controls[1] as RadButton);
                if (btn != null)
                {
                    string value = "Install";
					if (item["PackageType"].Text != "Application")
					{
						value = string.Empty;
						var program = GlobalSettings.GlobalPrograms().AsEnumerable().Where(rows => rows.Field<string>("PkgID") == item["PackageID"].Text);
						List<string> ddlData = new List<string>();

						foreach (var row in program)
						{
							string programName = row.Field<string>("Name");
							ddlData.Add(programName);

							if (value == string.Empty)
							{
								value = programName;
							}
							else
							{
								value = value + "|" + programName;
							}
						}

						string selectValue = ddlData.FirstOrDefault(x => x.StartsWith("install", StringComparison.OrdinalIgnoreCase));
						if (selectValue == null) selectValue = ddlData.FirstOrDefault(x => x.StartsWith("run", StringComparison.OrdinalIgnoreCase));
						if (selectValue == null)
						{
							if (ddlData.Count > 0) btn.Text = ddlData[0];
						}
						else
						{
							if (ddlData.Contains("Install")) btn.Text = "Install"; else btn.Text = selectValue;
						}
					}
					else
					{
                        btn.Text = "Install";
					}
	
                    btn.Value = value;

                    // A non-Application package with no programs ends up with empty text, and its
                    // row is hidden.
                    if (string.IsNullOrEmpty(btn.Text))
						e.Item.Display = false;
				}

			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// A linear search that returns the first entry with a matching PackageID, or null if there
		/// is none.
		/// </summary>
		private static SelectedSoftware GetOrder(IEnumerable<SelectedSoftware> ordersToSearchIn, string packageID)
		{
			foreach (SelectedSoftware order in ordersToSearchIn)
			{
				if (order.PackageID == packageID)
				{
					return order;
				}
			}
			return null;
		}

		protected void RadGridSelected_RowDrop(object sender, GridDragDropEventArgs e)
		{

			//Only allow dragging to and from RadGridSelected.
			if (string.IsNullOrEmpty(e.HtmlElement))
			{
				// Drops onto a non-row HTML element, drags from the other grid and drops outside
				// this grid are all ignored.
				if (e.DraggedItems[0].OwnerGridID == ((RadGrid)sender).ClientID)
				{
					if ((e.DestDataItem != null) && (e.DestDataItem.OwnerGridID == ((RadGrid)sender).ClientID))
					{

						Logging.Trace(LogLevel.Debug, "Reordering rows upon DragnDrop action.");

						var orders = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
						SelectedSoftware destinationOrder = GetOrder(orders, e.DestDataItem["PackageID"].Text);
						int destinationIndex = orders.IndexOf(destinationOrder);

						// Dropping above a row that lies below the dragged row needs one less,
						// because removing the dragged row shifts the target up. For example,
						// dragging A above C in [A,B,C,D] turns index 2 into 1, giving [B,A,C,D].
						if (e.DropPosition == GridItemDropPosition.Above)
						{
							if (e.DestDataItem.ItemIndex > e.DraggedItems[0].ItemIndex)
							{
								destinationIndex--;
							}
						}

						// Dropping below a row that lies above the dragged row needs one more. For
						// example, dragging D below B in [A,B,C,D] turns index 1 into 2, giving
						// [A,B,D,C].
						if (e.DropPosition == GridItemDropPosition.Below)
						{
							if (e.DestDataItem.ItemIndex < e.DraggedItems[0].ItemIndex)
							{
								destinationIndex++;
							}
						}

						List<SelectedSoftware> ordersToMove = new List<SelectedSoftware>();

						// The rows that move are taken from the grid's selection, not from
						// DraggedItems.
						foreach (GridDataItem item in e.DestinationGrid.SelectedItems)
						{
							SelectedSoftware order = GetOrder(orders, item["PackageID"].Text);
							if (order != null) ordersToMove.Add(order);
						}

						// The list is reversed so that several rows inserted at the same index
						// keep their original relative order.
						ordersToMove.Reverse();

						foreach (var orderToMove in ordersToMove)
						{
							orders.Remove(orderToMove);
							orders.Insert(destinationIndex, orderToMove);
						}

						ViewState["SelectedSoftware"] = orders;
						RadGridSelected.DataSource = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
						RadGridSelected.DataBind();
					}
				}
			}
		}

		/// <summary>
		/// Appends to the end of the selected list; adding the same package twice adds a second
		/// entry.
		/// </summary>
		private void AddPackage(string packageId, string program)
		{

			try
			{

				var software = ViewState["SoftwareList"] as List<SoftwareItem>;
				var selectedSoft = software.Where(x => x.PackageId == packageId).FirstOrDefault();

				if (selectedSoft != null)
				{
					var orders = new List<SelectedSoftware>();
					if (ViewState["SelectedSoftware"] != null)
						orders = ViewState["SelectedSoftware"] as List<SelectedSoftware>;

					var _softwareItem = new SelectedSoftware();
					_softwareItem.Software = selectedSoft;
					_softwareItem.PackageID = selectedSoft.PackageId;
					_softwareItem.ID = selectedSoft.Id;
					_softwareItem.Name = selectedSoft.Name;
					_softwareItem.Action = program;
					_softwareItem.Type = selectedSoft.PackageTypeIdFormatted;

					orders.Add(_softwareItem);

					ViewState["SelectedSoftware"] = orders;
				}
			}
			catch (Exception ex)
			{
				// Failures, such as a missing catalogue in ViewState, are only logged, and the
				// user sees no message.
				Logging.AddNew(LogType.System, "TS_Manage: Error in AddPackage: " + ex.Message, LogLevel.Error);
			}
		}

		protected void RadGridSelected_ItemCommand(object sender, GridCommandEventArgs e)
		{
			switch (e.CommandName.ToLower())
			{
				case "remove":

					GridDataItem gridItem = e.Item as GridDataItem;

					// get currently selected items...
					if (ViewState["SelectedSoftware"] != null)
					{
						var orders = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
						foreach (SelectedSoftware selectedSoft in orders)
						{
							if (gridItem["PackageID"].Text == selectedSoft.PackageID)
							{
								// The break is needed because changing the list inside foreach
								// would throw on the next iteration. Only the first entry with a
								// matching PackageID is removed.
								orders.Remove(selectedSoft);
								break;
							}
						}
					}

					// Rebind raises NeedDataSource, which reads the changed ViewState list.
					RadGridSelected.Rebind();

					break;
			}
		}

		protected void RadGridSelected_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			if (ViewState["SelectedSoftware"] != null)
				RadGridSelected.DataSource = ViewState["SelectedSoftware"] as List<SelectedSoftware>;
			else
				RadGridSelected.DataSource = new string[] {};
		}

		protected void RadGridSoftware_ItemCommand(object sender, GridCommandEventArgs e)
		{
			switch (e.CommandName.ToLower())
			{
				case "add":

					GridDataItem gridItem = e.Item as GridDataItem;

					// The button's current text is taken as the program, which is the default
					// chosen in ItemDataBound unless it was changed.
					AddPackage(gridItem["packageID"].Text, ((RadButton)gridItem["Action"].Controls[1]).Text);

					// refresh selected grid
					RadGridSelected.Rebind();

					break;
			}
		}

		#endregion

		#region Nested type: SelectedSoftware

		/// <summary>
		/// A software item selected for the Task Sequence, kept in the order of installation
		/// </summary>
		[Serializable]
		private class SelectedSoftware
		{
			public int ID { get; set; }
			/// <summary>
			/// This is the key that GetOrder and the remove command match on.
			/// </summary>
			public string PackageID { get; set; }
			public string Name { get; set; }
			public SoftwareItem Software { get; set; }
			public string Action { get; set; }
			public string Type { get; set; }
		}

		#endregion
	}
}
