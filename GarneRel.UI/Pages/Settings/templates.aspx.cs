/*
 * Lists six kinds of templates in one grid and opens their wizards, permissions and deletion.
 * NeedDataSource loads each kind and wraps every item in a CombinedTemplateItem with a running
 * ListID and a display Type string, then binds the merged list. The toolbar opens a wizard to add
 * a template. The context menu posts back with an event target prefixed "$$RadMenuTemplates_".
 * RadMenuTemplates_Action then finds the row by the ListID in HiddenFieldSelectedID and branches
 * on its Type text to the matching wizard, permission class or Delete call. The Type strings must
 * match exactly between the loading code and the action code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Settings
{
	public partial class Templates : GarneRel.Core.UI.BaseDialog
	{
		/// <summary>
		/// Row model for the merged grid. ListId is unique across all six kinds, but TemplateId is
		/// unique only within one kind. Rows are therefore found by ListID, and actions use
		/// TemplateId together with Type.
		/// </summary>
		private class CombinedTemplateItem
		{
			[Flags]
			public enum Field
			{
				ListID,
				TemplateID,
				Name,
				Type,
				Description,
				FK_FilterID,
				ColumnDataKey,
			}

			int _ListId = 0;
			int _TemplateId = 0;
			string _Name = String.Empty, _Type = String.Empty, _Description = String.Empty;

			public int ListId { get { return _ListId; } set { _ListId = value; } }
			public int TemplateId { get { return _TemplateId; } set { _TemplateId = value; } }
			public string Name { get { return _Name; } set { _Name = value; } }
			public string Type { get { return _Type; } set { _Type = value; } }
			public string Description { get { return _Description; } set { _Description = value; } }

			/// <summary>
			/// Only ListId is set here; the caller fills TemplateId, Name, Type and Description
			/// after construction.
			/// </summary>
			public CombinedTemplateItem(int ListId)
			{
				this._ListId = ListId;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			string eventArgument = Request["__EVENTARGUMENT"];

			// Only "refresh" causes a rebind; any other postback is checked for a context-menu
			// target instead.
			if (!Page.IsPostBack || eventArgument == "refresh")
			{
				RadGridDefault.Rebind();

				Session["Category"] = "Settings";
			}
			else
			{
				string eventTarget = Request["__EVENTTARGET"];

				if (!String.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuTemplates_"))
				{
					// The menu value is the text after the first underscore, so
					// "$$RadMenuTemplates_Edit" gives "Edit". An argument of "true" becomes true,
					// and anything else becomes false.
					RadMenuTemplates_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), (eventArgument == "true" ? true : false));
				}
			}
		}
		protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
		{
			// Each kind is fetched separately. The grid lists them in this order: package,
			// application and task sequence templates, then the three deployment kinds.
			IList<PackageTemplateItem> pkgtemplates = PackageTemplate.GetAll();
			IList<ApplicationTemplateItem> apptemplates = ApplicationTemplate.GetAll();
			IList<TaskSequenceTemplateItem> tstemplates = TaskSequenceTemplate.GetAll();
			IList<PackageDeploymentTemplateItem> pkgdeploytemplates = PackageDeploymentTemplate.GetAll();
			IList<ApplicationDeploymentTemplateItem> appdeploytemplates = ApplicationDeploymentTemplate.GetAll();
			IList<TaskSequenceDeploymentTemplateItem> tsdeploytemplates = TaskSequenceDeploymentTemplate.GetAll();

			List<CombinedTemplateItem> ctList = new List<CombinedTemplateItem>();

			// listId keeps counting across all six loops. With 2 package and 3 application
			// templates, the application rows get ListIDs 2, 3 and 4.
			int listId = 0;
			foreach (PackageTemplateItem pkg in pkgtemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = pkg.TemplateDescription;
				cti.Name = pkg.TemplateName;
				cti.TemplateId = pkg.Id;
				// This Type text is the key that later picks the action, so changing it means
				// changing the matching case in every switch in RadMenuTemplates_Action.
				cti.Type = "Package Template";
				ctList.Add(cti);
				listId = listId + 1;
			}
			foreach (ApplicationTemplateItem app in apptemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = app.TemplateDescription;
				cti.Name = app.TemplateName;
				cti.TemplateId = app.Id;
				cti.Type = "Application Template";
				ctList.Add(cti);
				listId = listId + 1;
			}
			foreach (TaskSequenceTemplateItem ts in tstemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = ts.TemplateDescription;
				cti.Name = ts.TemplateName;
				cti.TemplateId = ts.Id;
				cti.Type = "OSD Task Sequence Template";
				ctList.Add(cti);
				listId = listId + 1;
			}
			foreach (PackageDeploymentTemplateItem pkg in pkgdeploytemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = pkg.TemplateDescription;
				cti.Name = pkg.TemplateName;
				cti.TemplateId = pkg.Id;
				cti.Type = "Package Deployment Template";
				ctList.Add(cti);
				listId = listId + 1;
			}
			foreach (ApplicationDeploymentTemplateItem dp in appdeploytemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = dp.TemplateDescription;
				cti.Name = dp.TemplateName;
				cti.TemplateId = dp.Id;
				cti.Type = "Application Deployment Template";
				ctList.Add(cti);
				listId = listId + 1;
			}
			foreach (TaskSequenceDeploymentTemplateItem td in tsdeploytemplates)
			{
				CombinedTemplateItem cti = new CombinedTemplateItem(listId);
				cti.Description = td.TemplateDescription;
				cti.Name = td.TemplateName;
				cti.TemplateId = td.Id;
				cti.Type = "Task Sequence Deployment Template";
				ctList.Add(cti);
				listId = listId + 1;
			}

			RadGridDefault.DataSource = ctList;
		}
		private void DisableLinkButton(LinkButton linkButton)
        {
            linkButton.Attributes.Remove("onclick");
            linkButton.Attributes.CssStyle[HtmlTextWriterStyle.Color] = "gray";
            linkButton.Attributes.CssStyle[HtmlTextWriterStyle.Cursor] = "default";
            if (linkButton.Enabled)
            {
                linkButton.Enabled = false;
            }
            if (linkButton.OnClientClick != null)
            {
                linkButton.OnClientClick = null;
            }
        }

		/// <summary>
		/// Each toolbar value opens its wizard without an ID, which means create. The three
		/// deployment wizards also pass move, resize and close window behaviors.
		/// </summary>
		protected void RadToolBarTemplates_ButtonClick(object sender, RadToolBarEventArgs e)
		{
			switch (e.Item.Value)
			{
				case "packagetemplate":
					gui.OpenRadWindow("/pages/settings/PackageTemplateWizard.aspx",1000,560,"Add Package Template",true,"OnClientClose", this.Page);
					break;
				case "applicationtemplate":
					gui.OpenRadWindow("/pages/settings/ApplicationTemplateWizard.aspx", 1000, 560, "Add Application Template", true, "OnClientClose", this.Page);
					break;
				case "tstemplate":
					gui.OpenRadWindow("/pages/settings/TaskSequenceTemplateWizard.aspx", 1000, 560, "Add OSD Task Sequence Template", true, "OnClientClose", this.Page);
					break;
				case "packagedeploymenttemplate":
					gui.OpenRadWindow("/pages/Settings/PackageDeploymentTemplateWizard.aspx", 1000, 560, "Add Package Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
					break;
				case "applicationdeploymenttemplate":
					gui.OpenRadWindow("/pages/Settings/ApplicationDeploymentTemplateWizard.aspx", 1000, 560, "Add Application Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
					break;
				case "tsdeploymenttemplate":
					gui.OpenRadWindow("/pages/Settings/TaskSequenceDeploymentTemplateWizard.aspx", 1000, 560, "Add Task Sequence Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
					break;
			}

		}

		protected void RadMenuTemplates_Action(string menuValue, bool allowed)
		{
			int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;
            string selectedRowIndex = HiddenFieldSelectedRowIndex.Value;
            string selectedId = HiddenFieldSelectedID.Value;
            if (selectedId != string.Empty)
            {
                // The hidden field holds the row's ListID, not the template id. A non-numeric
                // value makes int.Parse throw.
                item = RadGridDefault.MasterTableView.FindItemByKeyValue("ListID", int.Parse(selectedId));
            }
			// If no row has the stored ListID, no action runs.
			if (item != null)
			{
				// The row's Type cell text decides which template kind each branch below acts on.
				string qType = item["Type"].Text;
				// Menu values are lower-cased, so "Permissions", "Edit" and "Delete" match.
				switch (menuValue.ToLower())
				{
					case "permissions":
                        VisibleDuringInit = true;
						// If the Type text matches no case, systemClassId stays 0, and that 0 is
						// still sent to the permissions dialog.
						int systemClassId = 0;
                        switch (qType)
                        {
                            case "Package Template":
                                systemClassId = Library.GetSystemClassID("packagetemplate");
                                break;
                            case "Application Template":
                                systemClassId = Library.GetSystemClassID("applicationtemplate");
                                break;
                            case "OSD Task Sequence Template":
                                systemClassId = Library.GetSystemClassID("tasksequencetemplate");
                                break;
                            case "Package Deployment Template":
                                systemClassId = Library.GetSystemClassID("packagedeploymenttemplate");
                                break;
                            case "Application Deployment Template":
                                systemClassId = Library.GetSystemClassID("applicationdeploymenttemplate");
                                break;
                            case "Task Sequence Deployment Template":
                                systemClassId = Library.GetSystemClassID("tasksequencedeploymenttemplate");
                                break;
                        }
                        // The URL carries the literal type "I", the class id and the template id.
                        // For template 7 of class 12 it ends "type=I&id=12&key=7".
                        String permissionsUrl = String.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", systemClassId.ToString(), item["TemplateID"].Text);
                        gui.OpenRadWindow(permissionsUrl, 500, 400, "Permissions", true, this.Page);
					break;
					case "edit":
						// Each edit opens the same wizard as the toolbar does, but with the
						// template id passed as ID.
						switch (qType)
						{
							case "Package Template":
								gui.OpenRadWindow("/pages/settings/PackageTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit Package Template", true, "OnClientClose", this.Page);
								break;
							case "Application Template":
								gui.OpenRadWindow("/pages/settings/ApplicationTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit Application Template", true, "OnClientClose", this.Page);
								break;
							case "OSD Task Sequence Template":
								gui.OpenRadWindow("/pages/settings/TaskSequenceTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit OSD Task Sequence Template", true, "OnClientClose", this.Page);
								break;
							case "Package Deployment Template":
								gui.OpenRadWindow("/pages/Settings/PackageDeploymentTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit Package Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
								break;
							case "Application Deployment Template":
								gui.OpenRadWindow("/pages/Settings/ApplicationDeploymentTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit Application Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
								break;
							case "Task Sequence Deployment Template":
								gui.OpenRadWindow("/pages/Settings/TaskSequenceDeploymentTemplateWizard.aspx?ID=" + item["TemplateID"].Text, 1000, 560, "Edit Task Sequence Deployment Template", true, WindowBehaviors.Move | WindowBehaviors.Resize | WindowBehaviors.Close, false, "OnClientClose", this.Page);
								break;
						}
						break;
					case "delete":
						// The template id is parsed once and then passed to GetItem of the kind
						// named by the Type text.
						int templateId = int.Parse(item["TemplateID"].Text);
						switch (qType)
						{
							case "Package Template":
								PackageTemplate.GetItem(templateId).Delete();
								// The message names the kind, for example "The Package Template
								// has been deleted!".
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
							case "Application Template":
								ApplicationTemplate.GetItem(templateId).Delete();
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
							case "OSD Task Sequence Template":
								TaskSequenceTemplate.GetItem(templateId).Delete();
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
							case "Package Deployment Template":
								PackageDeploymentTemplate.GetItem(templateId).Delete();
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
							case "Application Deployment Template":
								ApplicationDeploymentTemplate.GetItem(templateId).Delete();
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
							case "Task Sequence Deployment Template":
								TaskSequenceDeploymentTemplate.GetItem(templateId).Delete();
								gui.ShowNotification("The " + qType + " has been deleted!", RadAlertIconType.Information, this.Page);
								break;
						}
                        // The grid is rebound after the switch, which reloads all six lists
                        // through NeedDataSource.
                        RadGridDefault.Rebind();
						break;
				}
			}
		}

		/// <summary>
		/// A "NoFilter" command on a column whose filter icon is hidden gets a default function
		/// instead: "Contains" for string columns and "Equals" for any other data type. The Pair
		/// holds the function in First and the column's unique name in Second. The function is
		/// rewritten inside the Pair that the grid passed in.
		/// </summary>
		protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
		{
            GridDataItem item = e.Item as GridDataItem;

			switch (e.CommandName.ToLower())
			{
				case "filter":
					Pair argument = (Pair)e.CommandArgument;
					if (argument.First.ToString() == "NoFilter")
					{
						// FindByUniqueNameSafe returns null for an unknown column name instead of
						// throwing, so the null check covers that case.
						GridColumn column = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(argument.Second.ToString());
						if (column != null)
						{
							if (!column.ShowFilterIcon)
							{
								switch (column.DataTypeName)
								{
									case ("System.String"):
										argument.First = "Contains";
										break;
									default:
										argument.First = "Equals";
										break;
								}
							}
						}
					}
					break;
			}
		}
	}
}
