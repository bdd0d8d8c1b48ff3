/*
 * Lists package templates in a grid and routes its commands: adding or editing opens the template
 * wizard in a window, passing the row's ID when editing, and deleting removes the template and
 * rebinds the grid.
 */
using System;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
	public partial class PackageTemplates : BaseDialog
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            string __eventArgument = Request["__EVENTARGUMENT"];

            // Rebinds on first load and on any postback whose event argument is "refresh".
            if (!Page.IsPostBack || __eventArgument == "refresh")
			{
				RadGridDefault.Rebind();
				this.Session["Category"] = "Settings";
			}
		}

		#region grid events
		protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
		{
			RadGridDefault.DataSource = PackageTemplate.GetAll();
        }

		protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
		{
			GridDataItem item = e.Item as GridDataItem;
			switch (e.CommandName.ToLower())
			{
				case "initinsert":
                    // Cancelling stops the grid's own insert or edit form, since the wizard window
                    // does that work.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/PackageTemplateWizard.aspx", 800, 600, "Add Package Template", true, "OnClientClose", this.Page);
					break;
				case "edit":
					e.Canceled = true;
                    VisibleDuringInit = true;
                    gui.OpenRadWindow("/pages/settings/PackageTemplateWizard.aspx?ID=" + item["ID"].Text, 800, 600, "Edit Template", true, "OnClientClose", this.Page);
					break;
				case "delete":
                    // The ID column text is parsed, the template loaded and deleted, then the grid
                    // is rebound so the row disappears.
                    int itemID = int.Parse(item["ID"].Text);
                    PackageTemplateItem tpi = PackageTemplate.GetItem(itemID);
                    tpi.Delete();
                    gui.ShowNotification("The Package Template has been deleted!", Core.GUI.RadAlertIconType.Information, Page);
					RadGridDefault.Rebind();
					break;
			}
		}
		#endregion
	}
}
