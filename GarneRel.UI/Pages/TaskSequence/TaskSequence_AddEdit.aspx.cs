/*
 * Shows, read-only, the steps of one task sequence, chosen by the ID query-string value from the
 * current user's portal software list. Steps are fetched once on first load, with a single retry,
 * and cached in ViewState "Steps". They are then bound to the tree by UniqueIdentifier and
 * ParentUniqueIdentifier. The node-bound and node-click handlers look each node's step up in that
 * cache to set its icon and fill the detail labels. Both buttons only close the dialog.
 */
#region Namespaces

using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

#endregion

namespace GarneRel.UI.Pages.TaskSequence
{
	public partial class TaskSequence_AddEdit : BaseDialog
	{
		private int itemId = 0;

		protected void Page_Load(object sender, EventArgs e)
		{
			// A missing or non-numeric ID leaves itemId at 0, which LoadData reports as not found.
			int.TryParse(Request.QueryString["ID"], out itemId);

			if (!Page.IsPostBack)
			{
				LoadData();
			}
		}

		private void LoadData()
		{

			if (itemId == 0)
			{
				gui.ShowNotification("The Task Sequence item was not found. Please close this window and retry.", GUI.RadAlertIconType.Warning, Page);
			}
			else
			{
				// Find the item in the software table
				SoftwareItem item = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).AsEnumerable().FirstOrDefault(x => x.Id == itemId);
				if (item != null)
				{
					// Any package type other than 2 is rejected with a warning.
					if (item.PackageTypeId != 2)
					{
						gui.ShowNotification("The software package '" + item.Name + "' is not a Task Sequence.", GUI.RadAlertIconType.Warning, Page);
					}
					else
					{
						string packageId = item.PackageId;

						Title = "View Task Sequence steps - " + item.Name;

						// Populate steps...
						var ts = new Core.TaskSequence();
						var steps = ts.GetTaskSequencePackageSteps(packageId);

						// A null or empty result is fetched once more before the page gives up.
						if (steps == null || steps.Count == 0)
							steps = ts.GetTaskSequencePackageSteps(packageId); // Retry once

						if (steps != null && steps.Count > 0)
						{
							// This must be stored before DataBind, because NodeDataBound reads the
							// cache while binding.
							ViewState["Steps"] = steps;

							RadTreeViewTSSteps.DataSource = steps;
							RadTreeViewTSSteps.DataTextField = "Name";
							RadTreeViewTSSteps.DataValueField = "UniqueIdentifier";
							RadTreeViewTSSteps.DataFieldParentID = "ParentUniqueIdentifier";
							RadTreeViewTSSteps.DataFieldID = "UniqueIdentifier";
							RadTreeViewTSSteps.DataBind();

							// Only trees with fewer than 50 steps are expanded; larger ones start
							// collapsed.
							if (steps.Count < 50) 
								RadTreeViewTSSteps.ExpandAllNodes();

							// The first root node is selected so that the detail panel starts
							// filled.
							if (RadTreeViewTSSteps.Nodes.Count > 0)
							{
								RadTreeViewTSSteps.Nodes[0].Selected = true;

								PopulateStepInfo(RadTreeViewTSSteps.Nodes[0]);
							}
						}
						else
						{
							gui.ShowNotification("The Task Sequence '" + item.Name + "' with PackageID " + packageId + " could not be loaded. Please try again.", GUI.RadAlertIconType.Warning, Page);
						}

					}
				}
			}

		}

		protected void ButtonSave_Click(object sender, EventArgs e)
		{
			GUI.CloseRadWindow(Page);
		}

		protected void ButtonClose_Click(object sender, EventArgs e)
		{
			GUI.CloseRadWindow(Page);
		}

		protected void RadTreeViewTSSteps_NodeClick(object sender, RadTreeNodeEventArgs e)
		{
			PopulateStepInfo(e.Node);
		}

		private void PopulateStepInfo(RadTreeNode node)
		{

			var steps = ViewState["Steps"] as IList<Core.TaskSequence.Step>;

			Guid uniqueIdentifier;
			// Nodes whose value is not a GUID are skipped, and the step is found by matching
			// UniqueIdentifier in the cached list.
			if (Guid.TryParse(node.Value, out uniqueIdentifier))
			{

				var step = steps.FirstOrDefault(x=>x.UniqueIdentifier == Guid.Parse(node.Value));

				if (step != null)
				{

					if (step.ObjectClass == "SMS_TaskSequence_Group")
						LabelStepType.Text = "Group";
					else
						LabelStepType.Text = step.ObjectClass.Substring(17);

					LabelStepName.Text = step.Name;
					LabelStepDesc.Text = step.Description;

				}

			}

		}

		protected void RadTreeViewTSSteps_NodeDataBound(object sender, RadTreeNodeEventArgs e)
		{

			var steps = ViewState["Steps"] as IList<Core.TaskSequence.Step>;

			Guid uniqueIdentifier;
			if (Guid.TryParse(e.Node.Value, out uniqueIdentifier))
			{

				var step = steps.FirstOrDefault(x => x.UniqueIdentifier == Guid.Parse(e.Node.Value));

				if (step != null)
				{

					// Groups get a folder icon, and every other step class gets the same step
					// icon.
					if (step.ObjectClass == "SMS_TaskSequence_Group")
						e.Node.ImageUrl = "/gfx/icons/16x16/folder_16.png";
					else
						e.Node.ImageUrl = "/gfx/icons/16x16/merge_columns_16.png";

				}
			}

		}

		protected void RadTabStripTSEdit_TabClick(object sender, RadTabStripEventArgs e)
		{

		}

	}
}
