/*
 * Drives a dialog wizard that creates or edits a package template. On the first request LoadData
 * reads the template named by the id query value, or makes a blank one, fills every tab's controls
 * from it and keeps the item in ViewState; the pre-run package search box is bound on every
 * request. When the user picks a package, the search handler stores its id in ViewState and lists
 * that package's programs. Finishing gathers the checked platforms, copies the controls back onto
 * the ViewState item in Save, saves it and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
	public partial class PackageTemplateWizard : BaseDialog
	{
		/// <summary>
		/// Parsed from the id query value on each request; 0, which TryParse also yields for a
		/// missing or non-numeric value, means a new template.
		/// </summary>
		private int templateID = 0;
		/// <summary>
		/// Rebuilt from the list box by GetSelectedPlatforms on each Finish, since fields start
		/// fresh with every request; Save hands this same list object to the template.
		/// </summary>
		private List<int> selectedPlatforms = new List<int>();

		/// <summary>
		/// Kept in ViewState so the package picked in the search box on one postback is still known
		/// when Finish posts back later; reads as empty when unset.
		/// </summary>
		private string preRunPackageID
		{
			get { return ViewState["PreRunPackageID"] as string ?? string.Empty; }
			set { ViewState["PreRunPackageID"] = value; }
		}
		
		protected void Page_Load(object sender, EventArgs e)
		{
			// The grid page passes ID in upper case; query-string keys match regardless of case.
			int.TryParse(Request.QueryString["id"], out templateID);

			// Controls are filled only once, so later postbacks keep what the user has typed.
			if(!IsPostBack)
			{	
				LoadData();
			}

			// Bound on every request, postbacks included, so the search box always has the package
			// list as its source.
			RadSearchBoxRunFirstPackage.DataSource = Core.DAL.Software.GetAll(Core.DAL.Software.SoftwareType.Packages);
			RadSearchBoxRunFirstPackage.DataTextField = "Name";
			RadSearchBoxRunFirstPackage.DataValueField = "PackageID";
			RadSearchBoxRunFirstPackage.DataBind();
		}

		private void LoadData()
		{
			PackageTemplateItem currentTemplate = null;
			
			if(templateID > 0)
			{
				//load existing template
				currentTemplate = PackageTemplate.GetItem(templateID);
			}
			else
			{
				//new package template
				currentTemplate = new PackageTemplateItem();
			}

			// Context.Items lasts only for this request, while the ViewState copy is what Save
			// reads back on the Finish postback.
			Context.Items.Add("CurrentTemplate", currentTemplate);
			ViewState.Add("CurrentTemplate", currentTemplate);
			
			/**********************
			 * general settings
			 **********************/ 
			if(currentTemplate.Id > 0)
			{
				LoadPlatforms(currentTemplate.ProgramPlatforms);
				
				RadTextBoxName.Text = currentTemplate.TemplateName;
				RadTextBoxDesc.Text = currentTemplate.TemplateDescription;
				RadTextBoxUserDescription.Text = currentTemplate.ProgramDescription;

				/************
				 * program
				 * ********/
				RadTextBoxCommandLine.Text = currentTemplate.ProgramCommandLine;
				RadTextBoxStartIn.Text = currentTemplate.ProgramStartIn;

				RadComboBoxItem rcItem = null;

				// Combo and radio selections are matched by the stored integer's text, e.g. a run
				// type of 2 selects the item with value "2"; an unmatched value leaves the
				// control's default selection.
				rcItem = RadComboBoxRun.Items.FindItemByValue(currentTemplate.ProgramRunType.ToString());
				if (rcItem!=null)
					rcItem.Selected = true;

				rcItem = RadComboBoxAfterRun.Items.FindItemByValue(currentTemplate.ProgramAfterRunAction.ToString());
				if (rcItem != null)
					rcItem.Selected = true;

				RadComboBoxCategory.Text = currentTemplate.ProgramCategory;
				
				/**************
				 * requirements
				 * ***********/
				RadNumericTextBoxDisSpace.Value = (double)currentTemplate.ProgramEstimatedDiskSpace;
				RadNumericTextBoxMaxRuntime.Value = currentTemplate.ProgramEstimatedRunTimeMinutes;
				
				/**************
				 *	environment
				 * ***********/
				rcItem = RadComboBoxRunMode.Items.FindItemByValue(currentTemplate.ProgramLogonRequirement.ToString());
				if (rcItem != null)
					rcItem.Selected = true;

				ListItem lItem = null;
				lItem = RadioButtonListRunMode.Items.FindByValue(currentTemplate.ProgramRunMode.ToString());
				if (lItem!= null)
					RadioButtonListRunMode.SelectedValue = lItem.Value;

				lItem = RadioButtonListDriveMode.Items.FindByValue(currentTemplate.ProgramDriveMode.ToString());
				if (lItem != null)
					RadioButtonListDriveMode.SelectedValue = lItem.Value;

				RadComboBoxDriveLetter.Text = currentTemplate.ProgramDriveLetter;
				
				/**************
				 * advanced
				 * ***********/
				CheckBoxRunAnotherProgram.Checked = currentTemplate.ProgramPreRun;
				// if a program exists prerun was enabled
				CheckBoxRunAnotherProgram.Checked =  currentTemplate.ProgramPreRunPackageID != string.Empty ? true : false;
				// Shows the name of the stored pre-run package; FirstOrDefault gives null when the
				// id is not in the global package list, and the text is then left empty.
				RadSearchBoxRunFirstPackage.Text = currentTemplate.ProgramPreRunPackageID != string.Empty ? GlobalSettings.GlobalPackages().AsEnumerable().
				    Where(x => x.Field<string>("PackageID") == currentTemplate.ProgramPreRunPackageID).Select(x => x.Field<string>("Name")).FirstOrDefault() ?? string.Empty : string.Empty;
				// Seeds the ViewState id so an unchanged pre-run package is saved again even if
				// the search box is never used.
				preRunPackageID = currentTemplate.ProgramPreRunPackageID;
				
				// Lists the programs of the stored pre-run package so its saved program name can
				// be reselected below; Name serves as both text and value.
				RadComboBoxRunFirstProgram.DataSource = GlobalSettings.GlobalPrograms().AsEnumerable().Where(x => x.Field<string>("PkgID") == currentTemplate.ProgramPreRunPackageID).Select(x => new { Name = x.Field<string>("Name") });
				RadComboBoxRunFirstProgram.DataTextField = "Name";
				RadComboBoxRunFirstProgram.DataValueField = "Name";
				RadComboBoxRunFirstProgram.DataBind();

				rcItem = RadComboBoxRunFirstProgram.Items.FindItemByValue(currentTemplate.ProgramPreRunProgramName.ToString());
				if (rcItem != null)
					rcItem.Selected = true;

				CheckBoxAlwaysRunFirst.Checked = currentTemplate.ProgramAlwaysRunPreRun;

				rcItem = RadComboBoxProgramWhenAssigned.Items.FindItemByValue(currentTemplate.ProgramRunBehavior.ToString());
				if (rcItem != null)
					rcItem.Selected = true;

				CheckBoxSuppresNotifications.Checked = currentTemplate.ProgramSuppressNotifications;
				CheckBoxProgramTS.Checked = currentTemplate.ProgramAllowAsTS;
				CheckBoxDisableOpsMgrAlerts.Checked = currentTemplate.ProgramDisableOpsMgrAlerts;
				CheckBoxGenerateAlerts.Checked = currentTemplate.ProgramOpsMgrAlertOnFailure;
			}
			else
			{
				// A new template has no platforms, so only Any Platform ends up checked.
				LoadPlatforms(new List<int>{});
			}
			
		}

		/// <summary>
		/// Fills the platform list with distinct platforms plus an Any Platform entry, then checks
		/// the items whose ids are in currentPlatforms.
		/// </summary>
		private void LoadPlatforms(List<int> currentPlatforms)
		{
			// Rows sharing OSPlatform and DisplayText are reduced to the one with the lowest Id;
			// e.g. two rows for the same platform with Ids 5 and 9 keep only the row with Id 5.
			DataTable platforms = GarneRel.ConfigMgr.Query.GetPackagePlatforms();
			//remove dups in datatable
			DataTable noDupes = platforms.AsEnumerable().GroupBy(r => new { Platform = r["OSPlatform"], Disp = r["DisplayText"] }).Select(g => g.OrderBy(r => r["Id"]).First()).CopyToDataTable();

			RadListBoxPlatforms.DataSource = noDupes;
			RadListBoxPlatforms.DataTextField = "Displaytext";
			RadListBoxPlatforms.DataValueField = "StringId";
			RadListBoxPlatforms.DataBind();
	
			//add the default value for any platform
			var defPlatform = new RadListBoxItem("Any Platform", "0");

			//if no platform was selected check the default
			if (currentPlatforms.Count == 0)
                defPlatform.Checked = true;
			
			// Inserted after DataBind, which rebuilds the item list, at index 0 so it heads the
			// list; its value 0 goes into the saved platforms like any other checked id.
			RadListBoxPlatforms.Items.Insert(0, defPlatform);

			foreach (int platform in  currentPlatforms)
			{
			   // Stored ids are matched as text against StringId, e.g. 12 finds the item with
			   // value "12"; ids with no matching item are ignored.
			   RadListBoxItem item = RadListBoxPlatforms.FindItemByValue(platform.ToString());

			   if (item != null) 
                   item.Checked = true;
			}
		}

		/// <summary>
		/// Writes the controls back onto the template kept in ViewState and saves it; nothing is
		/// saved when the name is blank or only spaces. GetSelectedPlatforms must run first so
		/// selectedPlatforms is current.
		/// </summary>
		private void Save()
		{
            if (RadTextBoxName.Text.Trim() == string.Empty)
            {
                gui.ShowNotification("A name for the Package Template is required.", GarneRel.Core.GUI.RadAlertIconType.Warning, this.Page);
            }
            else
            {
                PackageTemplateItem currentTemplate = (PackageTemplateItem)ViewState["CurrentTemplate"];

                if (currentTemplate.Id == 0)
                {
                    // For a new template AddNew creates it from the name and returns the item that
                    // the rest of the method fills and saves.
                    currentTemplate = PackageTemplate.AddNew(RadTextBoxName.Text);
                }
                else
                {
                    currentTemplate.TemplateName = RadTextBoxName.Text;
                }


                // The distribution point options control writes its own settings onto the same
                // item before the program fields are set.
                distributionPointOptions.UpdateModel(currentTemplate);

                currentTemplate.TemplateDescription = RadTextBoxDesc.Text;
                currentTemplate.ProgramDescription = RadTextBoxUserDescription.Text;

                /********************************
                 * programs
                 * *****************************/
                currentTemplate.ProgramCommandLine = RadTextBoxCommandLine.Text;
                currentTemplate.ProgramStartIn = RadTextBoxStartIn.Text;
                currentTemplate.ProgramRunType = int.Parse(RadComboBoxRun.SelectedValue);
                currentTemplate.ProgramAfterRunAction = int.Parse(RadComboBoxAfterRun.SelectedValue);
                currentTemplate.ProgramCategory = RadComboBoxCategory.Text;
                // An empty box saves 0; a value is cut to a whole number, e.g. 12.7 becomes 12.
                currentTemplate.ProgramEstimatedDiskSpace = RadNumericTextBoxDisSpace.Value.HasValue ? (long)RadNumericTextBoxDisSpace.Value.Value : 0;
                currentTemplate.ProgramEstimatedRunTimeMinutes = RadNumericTextBoxMaxRuntime.Value.HasValue ? (int)RadNumericTextBoxMaxRuntime.Value.Value : 0;
                currentTemplate.ProgramPlatforms = selectedPlatforms;

                /********************************
                 * environment
                 * *****************************/
                currentTemplate.ProgramLogonRequirement = int.Parse(RadComboBoxRunMode.SelectedValue);
                currentTemplate.ProgramRunMode = int.Parse(RadioButtonListRunMode.SelectedValue);
                currentTemplate.ProgramDriveMode = int.Parse(RadioButtonListDriveMode.SelectedValue);
                // The drive letter is kept only when drive mode 3 is selected; any other mode
                // saves it as empty.
                currentTemplate.ProgramDriveLetter = int.Parse(RadioButtonListDriveMode.SelectedValue) == 3 ? RadComboBoxDriveLetter.Text : string.Empty;

                /********************************
                * advanced
                * *****************************/
                currentTemplate.ProgramPreRun = CheckBoxRunAnotherProgram.Checked;
                // With the pre-run box unchecked the package id and program name are saved empty;
                // the program name also stays empty when the program list has no items.
                currentTemplate.ProgramPreRunPackageID = CheckBoxRunAnotherProgram.Checked ? preRunPackageID : string.Empty;
                currentTemplate.ProgramPreRunProgramName = CheckBoxRunAnotherProgram.Checked ? RadComboBoxRunFirstProgram.Items.Count > 0 ? RadComboBoxRunFirstProgram.SelectedValue : string.Empty : string.Empty;
                currentTemplate.ProgramAlwaysRunPreRun = CheckBoxAlwaysRunFirst.Checked;
                currentTemplate.ProgramRunBehavior = int.Parse(RadComboBoxProgramWhenAssigned.SelectedValue);
                currentTemplate.ProgramSuppressNotifications = CheckBoxSuppresNotifications.Checked;
                currentTemplate.ProgramAllowAsTS = CheckBoxProgramTS.Checked;

                //opsmgr settings
                currentTemplate.ProgramDisableOpsMgrAlerts = CheckBoxDisableOpsMgrAlerts.Checked;
                currentTemplate.ProgramOpsMgrAlertOnFailure = CheckBoxGenerateAlerts.Checked;

                currentTemplate.Save();
            }
		}

		/// <summary>
		/// Replaces selectedPlatforms with the values of the checked items parsed as integers,
		/// including 0 when Any Platform is checked.
		/// </summary>
		private void GetSelectedPlatforms()
		{
			//we have to load these into a class level variable for this to work. The selectedIndextChanged event
			//doesn't seem to be happeneing much past the first click.
			selectedPlatforms.Clear();

			foreach (RadListBoxItem li in RadListBoxPlatforms.CheckedItems)
			{
				selectedPlatforms.Add(int.Parse(li.Value));
			}
		}

		#region wizard button events
		/// <summary>
		/// Order matters: the platforms are collected before Save reads them, and the window closes
		/// after saving.
		/// </summary>
		protected void RadWizardPubWizard_FinishButtonClick(object sender, WizardEventArgs e)
		{
			GetSelectedPlatforms();
			Save();

			GUI.CloseRadWindow(this.Page); 
		}

		protected void RadWizardPubWizard_CancelButtonClick(object sender, WizardEventArgs e)
		{
			GUI.CloseRadWindow(this.Page);
		}
		#endregion

		#region search box events
		/// <summary>
		/// e.Value is taken as the package id; it is stored for Save and the program list is
		/// rebuilt with that package's programs.
		/// </summary>
		protected void RadSearchBoxRunFirstPackage_Search(object sender, SearchBoxEventArgs e)
		{
			preRunPackageID = e.Value;

			//get all programs associated with the passed package id
			var q = GlobalSettings.GlobalPrograms().AsEnumerable().Where(x => x.Field<string>("PkgID") == e.Value);

			//create a dict to bind to a combobox
			Dictionary<string, string> dict = new Dictionary<string, string>();

			foreach (DataRow drv in q)
			{
				// Each program name is both the key shown and the value saved.
				dict.Add(drv["Name"].ToString(), drv["Name"].ToString());
			}

			RadComboBoxRunFirstProgram.DataSource = dict;
			RadComboBoxRunFirstProgram.DataValueField = "Value";
			RadComboBoxRunFirstProgram.DataTextField = "Key";
			RadComboBoxRunFirstProgram.DataBind();

		}

		#endregion

		#region button click events
		protected void RadButtonDPSchedule_Click(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
