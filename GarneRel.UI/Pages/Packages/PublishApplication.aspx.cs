/*
 * Code-behind for a wizard dialog that uploads installation content to a software source share and
 * publishes it as a Configuration Manager application. Page_Load fills the pickers on the first
 * request and routes postbacks from the upload and location controls. HandleUploadedFiles copies
 * or unzips files into a package folder and records it in ViewState, and MSI properties fill the
 * name and command fields. Supersedence, dependency and requirement rows live in per-user cache
 * entries that the grids, the add and remove handlers and the finish handler all read and write.
 * On finish the input is validated, a publish object is built and its Publish runs on a background
 * thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.Upload;
using Microsoft.ConfigurationManagement.ApplicationManagement;

namespace GarneRel.UI.Pages.Packages
{
	using Query = GarneRel.ConfigMgr.Query;
	using Settings = GarneRel.Core.Settings;
	public partial class PublishApplication : BaseDialog
	{

		/// <summary>
		/// Template id from the pubprofID query-string value; TryParse leaves it 0 when the value
		/// is missing or is not a number.
		/// </summary>
		int pubprofID = 0;
		string detectID = string.Empty;

        /// <summary>
        /// Compared with string.Empty in Page_Load and RadGridSupersedence_ItemDataBound to decide
        /// whether a package is taken out of the application list and which deployment type options
        /// the supersedence grid offers.
        /// </summary>
        string currentPackageID = string.Empty;

        /// <summary>
        /// Names of checked distribution points and groups. GetSelectedDP refills them from the
        /// tree before publishing, and LoadTemplateData replaces them with a template's lists.
        /// </summary>
        List<string> selectedDPs = new List<string>();
        List<string> selectedDPGroups = new List<string>();

        /// <summary>
        /// One dependency row: the application and deployment type (CI_ID, DTName) the new
        /// application depends on. Priority is renumbered 1..n by ReorderDependencies and swapped
        /// by the row-moving handlers.
        /// </summary>
        private class ApplicationDependency
        {
            public int Priority { get; set; }
            public string CI_ID { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application Application { get; set; }
            public string ApplicationName { get; set; }
            public string DTName { get; set; }
            public bool AutoInstall { get; set; }
        }        
        /// <summary>
        /// Per-request copies of lists kept in the per-user cache. Handlers reload them from
        /// Caching before changing them and write them back afterwards, so these fields carry no
        /// state between requests by themselves.
        /// </summary>
        IList<ApplicationDependency> appDepList = new List<ApplicationDependency>();

        /// <summary>
        /// One existing deployment type of an application chosen for supersedence. CI_ID is the
        /// grid key used for removal, and ExistingDTName is matched against deployment type titles
        /// when publishing.
        /// </summary>
        private class ApplicationDeploymentType
        {
            public string CI_ID {get;set;}
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application Application{get;set;}
            public string ApplicationName {get;set;}
            public string ExistingDTName { get; set; }
            public string Technology {get;set;}
            public string NewDTName{get;set;}
        }

        IList<ApplicationDeploymentType> appSupersedenceList = new List<ApplicationDeploymentType>();

        /// <summary>
        /// One requirement row. UniqueID is a fresh GUID per row, so two identical conditions can
        /// still be removed separately. Value is a string for most conditions but a list of OS
        /// unique ids for the operating system condition.
        /// </summary>
        private class ApplicationRequirement
        {
            public string UniqueID { get; set; }
            public string CI_ID {get;set;}
            public string Category {get;set;}
            public string RequirementType { get; set; }
            public string Operator {get;set;}
            public object Value { get; set; }
            public string DisplayValue { get;set; }
        }
        
        IList<ApplicationRequirement> appReqList = new List<ApplicationRequirement>();

        IList<GarneRel.Core.DAL.SoftwareItem> applications;

		/// <summary>
		/// Runs on every request. It reads the query values, then does either the first-load
		/// population or the postback routing, then restores the cached lists. Last, it drops the
		/// single-application wizard steps when several packages are selected.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// __EVENTTARGET names the control that raised a postback; it tells the upload and
			// location postbacks apart from all others.
			string eventTarget = this.Request["__EVENTTARGET"];

			int.TryParse(Request.QueryString["pubprofID"], out pubprofID);
			if (Request.QueryString["detectID"] != null)
				detectID = Request.QueryString["detectID"];

			if (!IsPostBack)
			{
				LoadData();
			}
			else
			{
				if (!String.IsNullOrEmpty(eventTarget))
				{
					switch (eventTarget)
					{
						// After an upload, LoadData runs again so the pickers and the template
						// list are rebuilt around the new content.
						case "RadAsyncUploadSource":
							HandleUploadedFiles();
                            LoadData();
                            break;
						case "RadTextBoxLocation":
							HandleLocation();
							break;
					}
				}
			}

			// These lists are cached under the user name, so they survive postbacks and are shared
			// by every request made under that same name. A missing entry gives null.
			appDepList = (IList<ApplicationDependency>)Caching.GetCustom("AppDependencies", Page.User.Identity.Name);
            applications = (IList<GarneRel.Core.DAL.SoftwareItem>)Caching.GetCustom("ApplicationList", Page.User.Identity.Name);
            appSupersedenceList = (IList<ApplicationDeploymentType>)Caching.GetCustom("Supersedence", Page.User.Identity.Name);
            appReqList = (IList<ApplicationRequirement>)Caching.GetCustom("Requirements", Page.User.Identity.Name);

            // The application list is fetched once and then cached. When currentPackageID is set,
            // the item returned by Software.GetItemByPackageID is removed from it first.
            if (applications == null)
            {
                applications = Software.GetAll(Software.SoftwareType.Applications);
                if (currentPackageID != string.Empty)
                {
                    GarneRel.Core.DAL.SoftwareItem currentApp = Software.GetItemByPackageID(currentPackageID);
                    applications.Remove(currentApp);
                }
                Caching.AddCustom("ApplicationList", Page.User.Identity.Name, applications);
            }

            // HasMultiplePackages reads the SEL_PACKAGES session list; with more than one package,
            // the per-application steps are removed.
            if (HasMultiplePackages())
                RemoveSingleAppSteps();
            
		}

        /// <summary>
        /// Builds the pickers for a first load or after an upload. The fixed lists are added only
        /// while RadComboBoxHive is empty, so a second call does not duplicate them. The
        /// distribution point tree, software sources and templates are rebuilt on every call.
        /// </summary>
        private void LoadData()
        {
            RadComboBoxPubProfile.DataSource = ApplicationTemplate.GetAll();
            RadComboBoxPubProfile.DataValueField = ApplicationTemplateItem.Field.ID.ToString();
            RadComboBoxPubProfile.DataTextField = ApplicationTemplateItem.Field.TemplateName.ToString();
            RadComboBoxPubProfile.DataBind();
            // Value "0" marks the placeholder; RadButtonLoadTemplate_Click ignores any id that is
            // not above zero.
            RadComboBoxPubProfile.Items.Insert(0, new RadComboBoxItem("Select a template", "0"));
            
            if (RadComboBoxHive.Items.Count == 0)
            {
            RadComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CLASSES_ROOT", "HKCR"));
            RadComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CURRENT_CONFIG", "HKCC"));
            RadComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CURRENT_USER", "HKCU"));
            RadComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_LOCAL_MACHINE", "HKLM"));
            RadComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_USERS", "HKU"));
            RadComboBoxItem selectedHive = RadComboBoxHive.Items.FindItemByValue("HKLM");
            if (selectedHive != null)
                selectedHive.Selected = true;

            RadComboBoxType.Items.Add(new RadComboBoxItem("String", "string"));
            RadComboBoxType.Items.Add(new RadComboBoxItem("Integer", "int"));
            RadComboBoxType.Items.Add(new RadComboBoxItem("Version", "version"));

            RadComboBoxScript.DataSource = DetectionScript.GetAll();
            RadComboBoxScript.DataTextField = DetectionScriptItem.Field.Name.ToString();
            RadComboBoxScript.DataValueField = DetectionScriptItem.Field.ID.ToString();
            RadComboBoxScript.DataBind();

            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("VBScript", "vbs"));
            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("Powershell Script", "ps"));
            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("JScript", "js"));
            RadComboBoxItem selectedScriptType = RadComboBoxScriptType.FindItemByValue("vbs");
            if (selectedScriptType != null)
                selectedScriptType.Selected = true;

            // Defaults chosen here are Medium priority, run from source, install for user, and run
            // whether or not a user is logged on. The finish handler parses these item values:
            // InstallBehaviour and LogonRequirement are int.Parse of "1" to "3", and "download"
            // turns on DownloadAndRun.
            RadComboBoxPrio.Items.Add(new RadComboBoxItem("Low", "0"));
            RadComboBoxPrio.Items.Add(new RadComboBoxItem("Medium", "1"));
            RadComboBoxPrio.Items.Add(new RadComboBoxItem("High", "2"));
            RadComboBoxItem selectedPrio = RadComboBoxPrio.Items.FindItemByValue("1");
            selectedPrio.Selected = true;
            
            RadComboBoxContentDownload.Items.Add(new RadComboBoxItem("Download locally", "download"));
            RadComboBoxContentDownload.Items.Add(new RadComboBoxItem("Run from source", "source"));
            selectedPrio = RadComboBoxContentDownload.Items.FindItemByValue("source");
            selectedPrio.Selected = true;

            RadComboBoxInstallBehaviour.Items.Add(new RadComboBoxItem("Install for user", "1"));
            RadComboBoxInstallBehaviour.Items.Add(new RadComboBoxItem("Install for system", "2"));
            RadComboBoxInstallBehaviour.Items.Add(new RadComboBoxItem("Install for system on device, otherwise user", "3")); 
            selectedPrio = RadComboBoxInstallBehaviour.Items.FindItemByValue("1");
            selectedPrio.Selected = true;
            
            RadComboBoxLogonBehaviour.Items.Add(new RadComboBoxItem("Only when a user is logged on", "1"));
            RadComboBoxLogonBehaviour.Items.Add(new RadComboBoxItem("Whether or not a user is logged on", "2"));
            RadComboBoxLogonBehaviour.Items.Add(new RadComboBoxItem("Only when no user is logged on", "3")); 
            selectedPrio = RadComboBoxLogonBehaviour.Items.FindItemByValue("2");
            selectedPrio.Selected = true;
            }

            // Empty lists mean no node starts checked, so the tree shows "No Distribution Points
            // selected".
            CreateDPTreeView(RadDropDownTreeDP.EmbeddedTree, new List<String>(), new List<String>());

            if (Session["ApplicationList"] == null)
				Session["ApplicationList"] = Software.GetAll(Software.SoftwareType.Applications);

            // The item-count guard keeps categories from being added twice.
            if (RadComboBoxReqCategories.Items.Count == 0)
                PopulateRequirementCategories();

       
            // Software sources are filtered by permission. System admins and users with view
            // rights on the softwaresources class get every repository. Other users get a
            // repository when one of their security groups has an instance permission on it with
            // the view bit set.
            List<RepositoryItem> items = Repository.GetAll(null);
            List<RepositoryItem> allowedItems = new List<RepositoryItem>();
            bool showAll = base.IsSystemAdmin;
            GarneRel.Core.DAL.SystemClassItem SC = SystemClass.GetItem("softwaresources");
            System.Collections.Generic.Dictionary<int, string> adGroups = GarneRel.Core.GlobalSettings.UserSecurityGroups();
            bool _hasClassPermissions = base.HasClassPermission(SC.Id, Security.PermissionType.view);

            foreach (RepositoryItem _item in items)
            {
                if (showAll || _hasClassPermissions)
                    allowedItems.Add(_item);
                else
                {
                    foreach (var group in adGroups)
                    {
                        SecurityInstancePermissionItem _spItem = SecurityInstancePermission.GetItem(SC.Id, _item.ID.ToString(), group.Key);
                        if (_spItem != null)
                        {
                            int _iPermission = _spItem.Permissions;

                            // The view flag is tested with a bitwise AND, so other permission bits
                            // on the same entry do not affect the result.
                            if (((_iPermission & (int)Security.PermissionType.view) != 0) || _hasClassPermissions)
                            {
                                allowedItems.Add(_item);
                            }
                        }
                        else
                        {
                            if (_hasClassPermissions)
                            {
                                allowedItems.Add(_item);
                            }
                        }
                    }
                }
            }

            // Each item's text is the repository name and its value is RepPath. The value is the
            // share that uploads are written to and whose write access is tested.
            RadComboBoxPackageSource.DataSource = allowedItems;
            RadComboBoxPackageSource.DataTextField = "Name";
            RadComboBoxPackageSource.DataValueField = "RepPath";
            RadComboBoxPackageSource.DataBind();

            // The default repository is preselected by matching its name, and each item's tooltip
            // shows its path.
            RepositoryItem item = Repository.GetDefaultCreate();
            if (item != null)
            {
                foreach (RadComboBoxItem cbItem in RadComboBoxPackageSource.Items)
                {
                    cbItem.ToolTip = cbItem.Value;
                    if (cbItem.Text == item.Name)
                        cbItem.Selected = true;
                }
            }
           

            // Uploads are enabled only when a test file can be created in the selected share. With
            // no sources at all, the upload control is disabled and the user is told to define
            // one.
            if (RadComboBoxPackageSource.Items.Count > 0 && !String.IsNullOrEmpty(RadComboBoxPackageSource.SelectedValue))
                RadAsyncUploadSource.Enabled = CheckTargetWriteAccess(RadComboBoxPackageSource.SelectedValue, true);
            else
            {
                RadAsyncUploadSource.Enabled = false;
                gui.ShowNotification("There are no Software Sources available. Please define a Software Source share in Software Settings.", GUI.RadAlertIconType.Warning, Page);
            }
            
            // LoadTemplates rebinds RadComboBoxPubProfile with only the templates this user may
            // view.
            LoadTemplates();
            
        }

        /// <summary>
        /// Filters application templates by view permission, the same way software sources are
        /// filtered. It then keeps the result in ViewState, so later postbacks reuse it without
        /// repeating the per-group permission lookups.
        /// </summary>
        private void LoadTemplates()
        {
            System.Collections.Generic.Dictionary<int, string> adGroups = GarneRel.Core.GlobalSettings.UserSecurityGroups();
            System.Collections.Generic.List<GarneRel.Core.DAL.ApplicationTemplateItem> allowedTemplates = null;

            if (ViewState["allowedApplicationTemplates"] == null)
            {
                GarneRel.Core.DAL.SystemClassItem SC = SystemClass.GetItem("applicationtemplate");
                bool showAll = (base.IsSystemAdmin || base.HasClassPermission(SC.Id, Security.PermissionType.view));

                IList<GarneRel.Core.DAL.ApplicationTemplateItem> items = ApplicationTemplate.GetAll();

                allowedTemplates = new List<GarneRel.Core.DAL.ApplicationTemplateItem>();

                foreach (GarneRel.Core.DAL.ApplicationTemplateItem _item in items)
                {
                    if (!showAll)
                    {
                        foreach (var group in adGroups)
                        {
                            SecurityInstancePermissionItem _spItem = SecurityInstancePermission.GetItem(SC.Id, _item.Id.ToString(), group.Key);
                            if (_spItem != null)
                            {
                                int _iPermission = _spItem.Permissions;

                                if ((_iPermission & (int)Security.PermissionType.view) != 0)
                                {
                                    Logging.Trace(LogLevel.Debug, "Application Template", "Security Group '" + group.Value + "' has access to Computer View '" + _item.TemplateName + "', adding to list.");
                                    allowedTemplates.Add(_item);
                                }
                                else
                                    Logging.Trace(LogLevel.Debug, "Application Template", "Security Group '" + group.Value + "' does not have access to Computer View '" + _item.TemplateName + "'.");
                            }
                        }
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "Application Template", Page.User.Identity.Name + " has class permissions access to Computer View '" + _item.TemplateName + "'. (IsSuperAdmin : " + base.IsSystemAdmin.ToString() + ")");
                        allowedTemplates.Add(_item);
                    }
                }

                Logging.Trace(LogLevel.Debug, "Application Template", Page.User.Identity.Name + " has access to " + allowedTemplates.Count + " Computer Views.");

                // Kept in ViewState, so the filtered list lasts only across postbacks of this
                // page.
                ViewState["allowedApplicationTemplates"] = allowedTemplates;
            }
            else
                allowedTemplates = ViewState["allowedApplicationTemplates"] as System.Collections.Generic.List<GarneRel.Core.DAL.ApplicationTemplateItem>;

            RadComboBoxPubProfile.DataSource = allowedTemplates;
            RadComboBoxPubProfile.DataValueField = GarneRel.Core.DAL.PackageTemplateItem.Field.ID.ToString();
            RadComboBoxPubProfile.DataTextField = GarneRel.Core.DAL.PackageTemplateItem.Field.TemplateName.ToString();
            RadComboBoxPubProfile.DataBind();

            // The placeholder is inserted only when at least one template is allowed.
            if (RadComboBoxPubProfile.Items.Count > 0)
                RadComboBoxPubProfile.Items.Insert(0, new RadComboBoxItem("Select a template", "0"));
            
        }


		/// <summary>
		/// Splits checked tree nodes by value. Group nodes have values starting with "grp", as set
		/// in CreateDPTreeView, and every other node is a single distribution point. The node text,
		/// the displayed name, is what gets stored.
		/// </summary>
		private void GetSelectedDP()
		{
			selectedDPs.Clear();
			selectedDPGroups.Clear();
			foreach (RadTreeNode node in RadDropDownTreeDP.EmbeddedTree.CheckedNodes)
			{
				if (node.Value.StartsWith("grp"))
					selectedDPGroups.Add(node.Text);
				else
					selectedDPs.Add(node.Text);
			}

		}

		/// <summary>
		/// Reads install details from the package settings file in the package folder held in
		/// ViewState. It looks first in the folder root, then in each non-blank alternative
		/// subfolder until one contains the file. If no file is found, the fields stay unchanged.
		/// </summary>
		private void LoadPackageXml()
		{
			if (ViewState["PackageSourceFolder"] != null)
			{
				string packagePath = ViewState["PackageSourceFolder"].ToString();
				string wrapperpath = packagePath;

				string xmlPath = packagePath + "\\" + Settings.PackageSettingsFilename;
				if (!File.Exists(xmlPath))
				{
					foreach (string altFolder in Settings.AlternativePackageSourceFolders)
					{
						if (altFolder.Trim() != string.Empty)
						{
							xmlPath = packagePath + "\\" + altFolder + "\\" + Settings.PackageSettingsFilename;
							if (File.Exists(xmlPath))
							{
								wrapperpath = packagePath + "\\" + altFolder;
								break;
							}
						}
					}
				}

				if (File.Exists(xmlPath))
				{
					string installFile = SMSWrapper.ReadWrapperXMLElement(xmlPath, "Install", "File");
					string applicationName = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationName");
					string applicationVersion = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationVersion");

					Title = "Create Application";
					string installCommand = string.Empty;
					string uninstallCommand = string.Empty;

					// For an MSI, both commands are built around msiexec, and a name with a space
					// after its first character is quoted. Example: installFile "My App.msi" and
					// ApplicationName "App" give msiexec.exe /i "My App.msi" /q /l*v
					// "%SystemRoot%\Logs\App_install.log".
					if (installFile.ToLower().EndsWith(".msi"))
					{
						LabelMSIFile.Text = installFile;

						string installFileEx = installFile.IndexOf(" ") > 0 ? @"""" + installFile + @"""" : installFile;
						installCommand = @"msiexec.exe /i " + installFileEx + " /q /l*v \"%SystemRoot%\\Logs\\" + applicationName + @"_install.log""";
						uninstallCommand = @"msiexec.exe /x " + installFileEx + " /q /l*v \"%SystemRoot%\\Logs\\" + applicationName + @"_uninstall.log""";
					}
					else
					{
						// Other installers use the Install and Uninstall File elements as the
						// commands, quoted by the same rule.
						installCommand = SMSWrapper.ReadWrapperXMLElement(xmlPath, "Install", "File");
						installCommand = installCommand.IndexOf(" ") > 0 ? @"""" + installCommand + @"""" : installCommand;
						uninstallCommand = SMSWrapper.ReadWrapperXMLElement(xmlPath, "Uninstall", "File");
						uninstallCommand = uninstallCommand.IndexOf(" ") > 0 ? @"""" + uninstallCommand + @"""" : uninstallCommand;
					}
					RadTextBoxVersion.Text = applicationVersion;
					RadTextBoxInstallCommand.Text = installCommand;
					RadTextBoxUninstallCommand.Text = uninstallCommand;
				}
			}
			else
			{
				// Without a package folder, the label shows the executable held in the hidden
				// field.
				LabelMSIFile.Text = HiddenFieldExecutable.Value;
			}
		}

		/// <summary>
		/// True only when the SEL_PACKAGES session entry holds more than one item; a missing entry
		/// or a single package gives false.
		/// </summary>
		private bool HasMultiplePackages()
		{
			bool hasValue = false;
			if (Session["SEL_PACKAGES"] != null)
			{
				ArrayList pkgsAL = (ArrayList)Session["SEL_PACKAGES"];
				if (pkgsAL != null)
					hasValue = (pkgsAL.Count > 1);
			}
			return hasValue;
		}

		/// <summary>
		/// Removes the Detection Method, Supersedence, Dependencies and Requirements steps, matched
		/// by title. Matching steps are collected first and removed afterwards, so the step
		/// collection is not changed while it is being enumerated.
		/// </summary>
		private void RemoveSingleAppSteps()
		{
			List<RadWizardStep> stepsToBeRemoved = new List<RadWizardStep>();

			foreach (RadWizardStep step in RadWizardPubWizard.WizardSteps)
			{
				switch (step.Title)
				{
					case "Detection Method":
						stepsToBeRemoved.Add(step);
						break;                    
                    case "Supersedence":
                        stepsToBeRemoved.Add(step);
                        break;
                    case "Dependencies":
                        stepsToBeRemoved.Add(step);
                        break;
                    case "Requirements":
                        stepsToBeRemoved.Add(step);
                        break;
				}
			}
			foreach (RadWizardStep removeStep in stepsToBeRemoved)
			{
				RadWizardPubWizard.WizardSteps.Remove(removeStep);
			}
		}

		protected void RadButtonBrowseDevLimit_Click(object sender, EventArgs e)
		{
			// Opens the folder browser limited to device collections.
			gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=true&usercollections=false", 470, 530, "Browse Device Limiting Collection", true, Page);
		}

		/// <summary>
		/// Uses the same two-pass removal as RemoveSingleAppSteps, limited to the Detection Method
		/// and Supersedence steps.
		/// </summary>
		private void RemoveNonWindowsSteps()
		{
			List<RadWizardStep> stepsToBeRemoved = new List<RadWizardStep>();
			foreach (RadWizardStep step in RadWizardPubWizard.WizardSteps)
			{
				switch (step.Title)
				{
					case "Detection Method":
						stepsToBeRemoved.Add(step);
						break;
					case "Supersedence":
						stepsToBeRemoved.Add(step);
						break;
				}
			}

			if (stepsToBeRemoved.Count > 0)
			{
				foreach (RadWizardStep removeStep in stepsToBeRemoved)
				{
					RadWizardPubWizard.WizardSteps.Remove(removeStep);
				}
			}
		}
        
        /// <summary>
        /// Fills the category combo with each distinct non-blank category from the global
        /// conditions, and the condition combo with the Device category's conditions. It then sets
        /// up the operators for the selected condition or, when none is selected, for the first
        /// one.
        /// </summary>
        private void PopulateRequirementCategories()
        {
            List<GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem> conditions = GarneRel.Core.GlobalSettings.GlobalConditions();
            foreach (GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem _class in conditions)
            {
                RadComboBoxItem item = RadComboBoxReqCategories.Items.FindItemByText(_class.Category);
                if (item == null && _class.Category.Trim() != string.Empty)
                    RadComboBoxReqCategories.Items.Add(new RadComboBoxItem(_class.Category));

                // The Device conditions are listed whatever the outer item is; the FindItemByText
                // check keeps each name from being added twice.
                var conds = conditions.Where(x => x.Category == "Device");

                foreach (GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem condition in conds)
                {
                    RadComboBoxItem cond = RadComboBoxReqConditions.Items.FindItemByText(condition.Name);
                    if (cond == null)
                        RadComboBoxReqConditions.Items.Add(new RadComboBoxItem(condition.Name, condition.CI_ID));
                }
            }

            if (RadComboBoxReqConditions.SelectedItem != null)
                SetConditionOperator(RadComboBoxReqConditions.SelectedItem.Text, RadComboBoxReqConditions.SelectedItem.Value);
            else
                SetConditionOperator(RadComboBoxReqConditions.Items[0].Text, RadComboBoxReqConditions.Items[0].Value);
        }

		/// <summary>
		/// Rebuilds the distribution point tree and checks the groups and points named in DPGroups
		/// and DPs, treating null lists as empty. With groups, each group becomes a parent node
		/// with value "grp0", "grp1" and so on, and points in no group become top-level nodes.
		/// Without groups, the tree is bound flat to ServerName.
		/// </summary>
		private void CreateDPTreeView(Telerik.Web.UI.RadTreeView dpTreeView, List<String> DPGroups, List<String> DPs)
		{
			if (DPGroups == null)
				DPGroups = new List<String>();
			if (DPs == null)
				DPs = new List<String>();

			dpTreeView.CheckBoxes = true;

			RadDropDownTreeDP.EmbeddedTree.Nodes.Clear();
            
			DataTable dps = Query.GetDistributionPointsEx();
			DataTable grps = Query.GetGroups(false);
			int dpsSelected = 0;
			int dpgsSelected = 0;
			if (grps.Rows.Count > 0)
			{
				int grpNo = 0;
				List<String> dpsInGroup = new List<String>();
				foreach (DataRow grpRow in grps.Rows)
				{
					RadTreeNode grpNode = new RadTreeNode(grpRow["Name"].ToString(), "grp" + grpNo);
					// Group members come back with their NALPath and are matched against the full
					// distribution point table to get their id and server name. A member with no
					// match is left out.
					DataTable dpsTbl = Query.GetDistributionPoints(grpRow["Name"].ToString());
					if (dpsTbl.Rows.Count > 0)
					{
						foreach (DataRow dpRow in dpsTbl.Rows)
						{
							string dpPath = dpRow["NALPath"].ToString();
							foreach (DataRow _dpRow in dps.Rows)
							{
								if (_dpRow["NALPath"].ToString() == dpPath)
								{
									string dpId = _dpRow["DPID"].ToString();
									string dpFQDN = _dpRow["ServerName"].ToString();
									RadTreeNode dpNode1 = new RadTreeNode(dpFQDN, dpId);

									grpNode.Nodes.Add(dpNode1);
									// dpsInGroup collects members across all groups, so a point
									// that belongs to any group is not added again at the top
									// level.
									dpsInGroup.Add(dpFQDN);
									break;
								}
								else
									continue;
							}
						}
					}
					dpTreeView.Nodes.Add(grpNode);
					RadDropDownTreeDP.EmbeddedTree.Nodes.Add(grpNode);
					grpNo += 1;
				}
				foreach (DataRow dpRow in dps.Rows)
				{
					string dpServer = dpRow["ServerName"].ToString();
					if (!dpsInGroup.Contains(dpServer))
					{
						RadTreeNode dpNode = new RadTreeNode(dpServer, dpServer);
						RadDropDownTreeDP.EmbeddedTree.Nodes.Add(dpNode);
					}
				}
			}
			else
			{
				DataView dtview = Query.GetInformation();
				dpTreeView.DataSource = dtview;
				dpTreeView.DataTextField = "ServerName";
				dpTreeView.DataValueField = "ServerName";
				dpTreeView.DataBind();

				RadDropDownTreeDP.DataSource = dtview;
				RadDropDownTreeDP.DataTextField = "ServerName";
				RadDropDownTreeDP.DataValueField = "ServerName";
				RadDropDownTreeDP.DataBind();
			}
			// Checking pass: group nodes match DPGroups by text, and other nodes match DPs by
			// server name.
			IList<RadTreeNode> treeNodes = RadDropDownTreeDP.EmbeddedTree.GetAllNodes();
			foreach (RadTreeNode node in treeNodes)
			{
				if (node.Value.StartsWith("grp"))
				{
                    if (DPGroups.Contains(node.Text))
					{
						node.Checked = true;
						dpgsSelected += 1;
					}
				}
				else
				{
                    foreach (DataRow _dpRow in dps.Rows)
                    {
						string dpServer = _dpRow["ServerName"].ToString();
                        if (node.Text == dpServer)
                        {
                            if (DPs.Contains(dpServer))
                            {
                                node.Checked = true;
                                dpsSelected += 1;
                                break;
                            }
                            else
                                continue;
                        }
                    }
				}
			}
			// The summary prefers groups. With 2 groups and 3 points checked it reads "2
			// Distribution Point Groups selected"; points are counted only when no group is
			// checked.
			if (dpgsSelected > 0)
			{
				if (dpgsSelected == 1)
					RadDropDownTreeDP.DefaultMessage = "1 Distribution Point Group selected";
				else
					RadDropDownTreeDP.DefaultMessage = dpgsSelected + " Distribution Point Groups selected";
			}
			else if (dpsSelected > 0)
			{
				if (dpsSelected == 1)
					RadDropDownTreeDP.DefaultMessage = "1 Distribution Point selected";
				else
					RadDropDownTreeDP.DefaultMessage = dpsSelected + " Distribution Points selected";
			}
			else
				RadDropDownTreeDP.DefaultMessage = "No Distribution Points selected";
		}

	    protected void RadButtonGetCode_Click(object sender, EventArgs e)
	    {
        }

	    protected void FileUploadSingleFile_ValidatingFile(object sender, ValidateFileEventArgs e)
	    {
	    }

        protected void RadButtonImport_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// e.Value is the script id bound from the DetectionScriptItem ID, and int.Parse throws if
        /// it is not a number. The script type is selected only when the stored type matches one of
        /// vbs, ps or js.
        /// </summary>
        protected void RadComboBoxScript_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            DetectionScriptItem selScript = DetectionScript.GetItem(int.Parse(e.Value));
            if (selScript != null)
            {
                RadComboBoxItem scriptType = RadComboBoxScriptType.FindItemByValue(selScript.Type);
                if (scriptType != null)
                    scriptType.Selected = true;
                RadEditorScript.Content = selScript.Content;
            }
        }

		/// <summary>
		/// Checks distribution points, the install command, name uniqueness and the source folder,
		/// in that order, and stops with a warning at the first failure. Only when all checks pass
		/// is the publish object built and started.
		/// </summary>
		protected void RadWizardPubWizard_FinishButtonClick(object sender, WizardEventArgs e)
		{
            bool hasAccess = (Security.IsPortalSuperAdmin() ? true : Security.HasAccessToFeature("BrowseSoftware"));

            IList<GarneRel.ConfigMgr.ApplicationManagement.SupersedencePair> spPairs = null;
            IList<GarneRel.ConfigMgr.ApplicationManagement.DependencyPair> depPairs = null;
            IList<GarneRel.ConfigMgr.ApplicationManagement.RequirementPair> reqPairs = null;

			GetSelectedDP();

			ApplicationManagement.PackagePublishingItem pubData = new ApplicationManagement.PackagePublishingItem(); 

			if (selectedDPs.Count == 0 && selectedDPGroups.Count == 0)
			{
				gui.ShowNotification("No Distribution Points selected! You need to select at least one Distribution Point in order to create the application.", GUI.RadAlertIconType.Warning, Page);
				
			}
            else if (string.IsNullOrEmpty(RadTextBoxInstallCommand.Text))
            {
                gui.ShowNotification("No install command has been defined.", GUI.RadAlertIconType.Warning, Page);
            }
            else
            {
                // The name is the application name plus optional parts enabled in Settings.
                // Example: with all three parts enabled and filled as "M", "App", "1.0", "EN", the
                // result is "M App 1.0 EN". A blank or disabled part adds nothing, not even its
                // space.
                string txtAppName = (Settings.ApplicationNamingIncludeManufacturer && !string.IsNullOrEmpty(RadTextBoxManufacturer.Text.Trim()) ? RadTextBoxManufacturer.Text + " " : string.Empty) + RadTextBoxApplicationName.Text + (Settings.ApplicationNamingIncludeVersion && !string.IsNullOrEmpty(RadTextBoxVersion.Text.Trim()) ? " " + RadTextBoxVersion.Text : string.Empty) + (Settings.ApplicationNamingIncludeLanguage && !string.IsNullOrEmpty(RadTextBoxLanguage.Text.Trim()) ? " " + RadTextBoxLanguage.Text : string.Empty);

                // An existing application with that name blocks publishing only when it is
                // enabled.
                Microsoft.ConfigurationManagement.ApplicationManagement.Application currApp = ApplicationManagement.GetApplicationByName(txtAppName);
                if (currApp != null && currApp.Enabled)
                {
                    gui.ShowNotification("An application named '" + txtAppName + "' already exists in Configuration Manager.", GUI.RadAlertIconType.Warning, Page);
                }
                else
                {
                    string deploymentType = RadComboBoxDeploymentType.SelectedValue;

                    pubData.DistributionPoints = selectedDPs;
                    pubData.DistributionPointGroups = selectedDPGroups;

                    string packageBaseFolder = ViewState["PackageSourceFolder"].ToString();
                    // HiddenFieldSourceFolder is a subpath chosen by the user. IsWithinFolder
                    // rejects a combined path that resolves outside the package folder, such as
                    // one with .. segments, before the folder is checked for existence.
                    string packageRootFolder = System.IO.Path.Combine(packageBaseFolder, this.HiddenFieldSourceFolder.Value);

                    if (!IsWithinFolder(packageBaseFolder, packageRootFolder) || !System.IO.Directory.Exists(packageRootFolder))
                    {
                        gui.ShowNotification("No source files found in '" + packageRootFolder + "'.", GUI.RadAlertIconType.Warning, Page);
                    }
                    else
                    {
                        pubData.PackageRootFolder = packageRootFolder;

                        ApplicationManagement _wrapper = null;

                        Thread publishThread = null;
                        ApplicationManagement.InstallationMethod _method = ApplicationManagement.InstallationMethod.MSI;

                        // The deployment type sets the installation method. For "msi" no object is
                        // created here, and any unlisted value throws NotImplementedException.
                        switch (deploymentType)
                        {
                            case "msi":
                                break;
                            case "script":
                                _method = ApplicationManagement.InstallationMethod.Script;
                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, ApplicationManagement.InstallationMethod.Script);
                                break;
                            case "appv4":
                                _method = ApplicationManagement.InstallationMethod.Appv4;
                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, ApplicationManagement.InstallationMethod.Appv4);
                                break;
                            case "appv5":
                                _method = ApplicationManagement.InstallationMethod.Appv5;
                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, ApplicationManagement.InstallationMethod.Appv5);
                                break;
                            default:
                                throw new NotImplementedException();
                        }

                        // The detection choice then creates the object: "msi" uses the method
                        // chosen above, while "file" and "registry" pass their detection lists.
                        // With any other detection value, the object from the deployment-type
                        // switch remains.
                        switch (RadComboBoxDetection.SelectedItem.Value)
                        {
                            case "msi":
                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, _method);
                                break;
                            case "file":
                                IList<GarneRel.ConfigMgr.AppDetection.FileOrFolder> fileOrFolders = new List<GarneRel.ConfigMgr.AppDetection.FileOrFolder>();
                                GarneRel.ConfigMgr.AppDetection.FileOrFolder detection = new GarneRel.ConfigMgr.AppDetection.FileOrFolder();
                                // Only the first selected radio item is used. Its value "file"
                                // means file detection, and any other value means folder
                                // detection. An empty path stops publishing with a warning.
                                foreach (System.Web.UI.WebControls.ListItem rbItem in RadioButtonListFileSystem.Items)
                                {
                                    if (rbItem.Selected)
                                    {
                                        if (rbItem.Value == "file")
                                        {
                                            detection.DetectionType = GarneRel.ConfigMgr.AppDetection.FileOrFolder.eDetectionType.File;
                                            detection.RequiredFile = RadTextBoxFileOrFolder.Text;
                                            if (RadTextBoxFileOrFolder.Text == string.Empty)
                                            {
                                                gui.ShowNotification("You must specify a file or folder to detect.", GUI.RadAlertIconType.Warning, Page);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            detection.DetectionType = GarneRel.ConfigMgr.AppDetection.FileOrFolder.eDetectionType.Folder;
                                            detection.RequiredFolder = RadTextBoxFileOrFolder.Text;
                                            if (RadTextBoxFileOrFolder.Text == string.Empty)
                                            {
                                                gui.ShowNotification("You must specify a file or folder to detect.", GUI.RadAlertIconType.Warning, Page);
                                                return;
                                            }

                                        }
                                        break;
                                    }
                                }
                                fileOrFolders.Add(detection);
                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, fileOrFolders);
                                break;
                            case "registry":
                                IList<GarneRel.ConfigMgr.AppDetection.Registry> registries = new List<GarneRel.ConfigMgr.AppDetection.Registry>();
                                GarneRel.ConfigMgr.AppDetection.Registry regDetect = new GarneRel.ConfigMgr.AppDetection.Registry();

                                regDetect.Hive = RadComboBoxHive.SelectedItem.Value;
                                regDetect.Key = RadTextBoxKey.Text;
                                regDetect.Value = RadTextBoxRegValue.Text;
                                // Key and Must Equal are both required; the value name is not
                                // checked here.
                                if (RadTextBoxKey.Text == string.Empty)
                                {
                                    gui.ShowNotification(@"Registry ""Key"" field is required and cannot be empty", GUI.RadAlertIconType.Warning, Page);
                                    return;
                                }

                                if (RadTextBoxEquals.Text == string.Empty)
                                {
                                    gui.ShowNotification(@"Registry ""Must Equal"" field is required and cannot be empty", GUI.RadAlertIconType.Warning, Page);
                                    return;
                                }

                                // The combo values string, int and version map to the Registry
                                // value types; the combo itself is filled in LoadData.
                                switch (RadComboBoxType.SelectedItem.Value)
                                {
                                    case "string":
                                        regDetect.ValueType = GarneRel.ConfigMgr.AppDetection.Registry.eValueType.String;
                                        break;
                                    case "int":
                                        regDetect.ValueType = GarneRel.ConfigMgr.AppDetection.Registry.eValueType.Integer;
                                        break;
                                    case "version":
                                        regDetect.ValueType = GarneRel.ConfigMgr.AppDetection.Registry.eValueType.Version;
                                        break;
                                }
                                regDetect.UseDefaultValue = CheckBoxDefaultValue.Checked;
                                regDetect.MustEqualValue = RadTextBoxEquals.Text;

                                registries.Add(regDetect);

                                _wrapper = new GarneRel.ConfigMgr.ApplicationManagement(pubData, registries);
                                break;

                        }
                        // Security scopes, the current Windows identity and the session id are
                        // captured here on the request thread, because Publish runs later on its
                        // own thread.
                        SecurityScope _SCA = new SecurityScope();
                        _wrapper.ConfigMgrSecurityScopeList = _SCA.GetSecurityScopes(Page.User);
                        _wrapper.impersonateUser = WindowsIdentity.GetCurrent();
                        _wrapper.logUserName = Page.User.Identity.Name;
                        _wrapper.callerSessionID = Session.SessionID;

                        _wrapper.Name = txtAppName;
                        _wrapper.ApplicationManufacturer = RadTextBoxManufacturer.Text;
                        _wrapper.ApplicationVersion = RadTextBoxVersion.Text;

                        _wrapper.PackageSourceFolder = packageRootFolder;
                        _wrapper.Executable = RadTextBoxLocation.Text;

                        _wrapper.InstallCommand = RadTextBoxInstallCommand.Text;
                        _wrapper.UninstallCommand = RadTextBoxUninstallCommand.Text;

                        // Download-and-run and run-from-source are kept as opposites of one combo
                        // value.
                        _wrapper.DownloadAndRun = (RadComboBoxContentDownload.SelectedValue == "download" ? true : false);
                        _wrapper.RunFromSource = !_wrapper.DownloadAndRun;

                        // A blank estimated time becomes 0.
                        _wrapper.EstimatedInstallationTime = (int)(RadNumericTextBoxEstimatedTime.Value ?? 0);
                        _wrapper.InstallBehaviour = int.Parse(RadComboBoxInstallBehaviour.SelectedValue);
                        _wrapper.LogonRequirement = int.Parse(RadComboBoxLogonBehaviour.SelectedValue);

                        // Each cached supersedence row becomes a pair whose superseding side is
                        // left null. Its superseded deployment type is the first one on that
                        // application whose title equals ExistingDTName; with no match, it stays
                        // unset.
                        appSupersedenceList = (IList<ApplicationDeploymentType>)GarneRel.Core.Caching.GetCustom("Supersedence", Page.User.Identity.Name);
                        if (appSupersedenceList != null && appSupersedenceList.Count > 0)
                        {
                            spPairs = new List<GarneRel.ConfigMgr.ApplicationManagement.SupersedencePair>();

                            foreach (ApplicationDeploymentType dtItem in appSupersedenceList)
                            {
                                GarneRel.ConfigMgr.ApplicationManagement.SupersedencePair newPair = new GarneRel.ConfigMgr.ApplicationManagement.SupersedencePair();

                                newPair.SupersedingApplication = null;
                                newPair.SupersedingDeploymentType = null;

                                newPair.SupersededApplication = dtItem.Application;

                                foreach (Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType _dt in dtItem.Application.DeploymentTypes)
                                {
                                    if (_dt.Title == dtItem.ExistingDTName)
                                    {
                                        newPair.SupersededDeploymentType = _dt;
                                        break;
                                    }
                                }
                                spPairs.Add(newPair);
                            }
                            _wrapper.supersededApplications = spPairs;
                        }

                        // Dependencies are converted the same way, matching deployment type titles
                        // against DTName. The pairs follow the order of the cached list.
                        appDepList = (IList<ApplicationDependency>)GarneRel.Core.Caching.GetCustom("AppDependencies", Page.User.Identity.Name);
                        if (appDepList != null && appDepList.Count > 0)
                        {
                            depPairs = new List<GarneRel.ConfigMgr.ApplicationManagement.DependencyPair>();

                            foreach (ApplicationDependency dtItem in appDepList)
                            {
                                GarneRel.ConfigMgr.ApplicationManagement.DependencyPair newPair = new GarneRel.ConfigMgr.ApplicationManagement.DependencyPair();

                                newPair.CurrentApplication = null;
                                newPair.CurrentDeploymentType = null;

                                newPair.DependentApplication = dtItem.Application;

                                foreach (Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType _dt in dtItem.Application.DeploymentTypes)
                                {
                                    if (_dt.Title == dtItem.DTName)
                                    {
                                        newPair.DependentDeploymentType = _dt;
                                        break;
                                    }
                                }
                                depPairs.Add(newPair);
                            }
                            _wrapper.dependencyApplications = depPairs;
                        }

                        // Each requirement copies its global condition, found by CI_ID, into a new
                        // item, so setting Value does not change the list returned by
                        // GlobalConditions. The stored operator text goes with it.
                        appReqList = (List<ApplicationRequirement>)Caching.GetCustom("Requirements", Page.User.Identity.Name);
                        if (appReqList != null && appReqList.Count > 0)
                        {
                            reqPairs = new List<GarneRel.ConfigMgr.ApplicationManagement.RequirementPair>();

                            foreach (ApplicationRequirement appReqEntry in appReqList)
                            {
                                GarneRel.ConfigMgr.ApplicationManagement.RequirementPair _pair = new GarneRel.ConfigMgr.ApplicationManagement.RequirementPair();

                                _pair.CurrentApplication = null;
                                _pair.CurrentDeploymentType = null;
                                GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem _item = GarneRel.Core.GlobalSettings.GlobalConditions().Where(x => x.CI_ID == appReqEntry.CI_ID).Select(x => new GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem() { Category = x.Category, Name = x.Name, CI_ID = x.CI_ID }).FirstOrDefault();
                               
                               _item.Value = appReqEntry.Value;
                               _pair.RequirementItem = _item;
                               _pair.OperatorType = appReqEntry.Operator;
                               reqPairs.Add(_pair);
                            }
                            _wrapper.applicationRequirements = reqPairs;
                        }
                        _wrapper.allowAsTaskSequence = CheckboxTS.Checked;

                        // Publish runs on a background thread at above-normal priority, and this
                        // handler does not wait for it. Because it is a background thread, it does
                        // not keep the process alive if the process shuts down.
                        publishThread = new Thread(new ThreadStart(_wrapper.Publish));
                        publishThread.Priority = ThreadPriority.AboveNormal;
                        publishThread.IsBackground = true;
                        publishThread.Start();

                        // The per-user cache entries and view state are cleared right away, so the
                        // next wizard run starts empty.
                        Core.Caching.RemoveCustom("AppDependencies", Page.User.Identity.Name);
                        Core.Caching.RemoveCustom("ApplicationList", Page.User.Identity.Name);
                        Core.Caching.RemoveCustom("Requirements", Page.User.Identity.Name);
                        Core.Caching.RemoveCustom("Supersedence", Page.User.Identity.Name);
                        Core.Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
                        ViewState["allowedSoftwareViews"] = null;
                        ViewState["currentSoftwareViewName"] = null;
                        ViewState["currentSoftwareView"] = null;

                        // hasAccess, from super admin status or the BrowseSoftware feature, is
                        // passed to CloseRadWindow.
                        Core.GUI.CloseRadWindow(Page, hasAccess);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the supersedence row whose CI_ID matches the clicked row, then caches the list
        /// again and rebinds the grid. Any other command does nothing.
        /// </summary>
        protected void RadGridSupersedence_ItemCommand(object sender, GridCommandEventArgs e)
        {
            string cmd = e.CommandName;
            
            switch (cmd)
            {
                case "remove":
                    appSupersedenceList = (IList<ApplicationDeploymentType>)Caching.GetCustom("Supersedence", Page.User.Identity.Name);
                    
                    string uniqueId = ((GridDataItem)e.Item)["CI_ID"].Text;
                    ApplicationDeploymentType supersedenceToBeRemoved = null;
                    foreach (ApplicationDeploymentType appItem in appSupersedenceList)
                    {                        
                        if (appItem.CI_ID == uniqueId)
                        {
                            supersedenceToBeRemoved = appItem;
                            break;
                        }
                    }
                    if (supersedenceToBeRemoved != null)
                    {
                        appSupersedenceList.Remove(supersedenceToBeRemoved);
                        Caching.AddCustom("Supersedence", Page.User.Identity.Name, appSupersedenceList);
                        RadGridSupersedence.Rebind();
                    }
                    break;
            }
        }

        /// <summary>
        /// The grids read straight from the cache; when nothing is cached, an empty string array
        /// serves as the empty data source.
        /// </summary>
        protected void RadGridSupersedence_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            appSupersedenceList = (IList<ApplicationDeploymentType>)Caching.GetCustom("Supersedence", Page.User.Identity.Name);
            if (appSupersedenceList != null)
            {
                RadGridSupersedence.DataSource = appSupersedenceList;
            }
            else
            {
                RadGridSupersedence.DataSource = new String[0];
            }
        }

        protected void RadGridDependencies_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            appDepList = (List<ApplicationDependency>)Caching.GetCustom("AppDependencies", Page.User.Identity.Name);
            if (appDepList != null)
            {
                RadGridDependencies.DataSource = appDepList;
            }
            else
            {
                RadGridDependencies.DataSource = new String[0];
            }
        }

        protected void RadGridReq_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            appReqList = (List<ApplicationRequirement>)Caching.GetCustom("Requirements", Page.User.Identity.Name);
            if (appReqList != null)
            {
                RadGridReq.DataSource = appReqList;
            }
            else
            {
                RadGridReq.DataSource = new String[0];
            }
        }

        /// <summary>
        /// After a removal, the remaining dependencies are renumbered from 1 before being cached,
        /// so priorities stay contiguous.
        /// </summary>
        protected void RadGridDependencies_ItemCommand(object sender, GridCommandEventArgs e)
        {
            string cmd = e.CommandName;

            switch (cmd)
            {
                case "remove":
                    appDepList = (List<ApplicationDependency>)Caching.GetCustom("AppDependencies", Page.User.Identity.Name);
                    
                    string CI_ID = ((GridDataItem)e.Item)["CI_ID"].Text;
                    ApplicationDependency DepToBeRemoved = null;
                    foreach (ApplicationDependency appItem in appDepList)
                    {                      
                        if (appItem.CI_ID == CI_ID)
                        {
                            DepToBeRemoved = appItem;
                            break;
                        }
                    }
                    if (DepToBeRemoved != null)
                    {
                        appDepList.Remove(DepToBeRemoved);
                        ReorderDependencies();
                        Caching.AddCustom("AppDependencies", Page.User.Identity.Name, appDepList);
                        RadGridDependencies.DataSource = null;
                        RadGridDependencies.Rebind();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sorts by Priority and renumbers from 1, leaving appDepList as a new list. Example:
        /// priorities 3, 1, 5 become 1, 2, 3 in that order. OrderBy keeps equal priorities in their
        /// existing order.
        /// </summary>
        private void ReorderDependencies()
        {
            appDepList = appDepList.OrderBy(x => x.Priority).ToList();
            IList<ApplicationDependency> newList = new List<ApplicationDependency>();
            int _i = 1;
            foreach (ApplicationDependency item in appDepList)
            {
                item.Priority = _i++;
                newList.Add(item);
            }
            appDepList = newList;
        }

        /// <summary>
        /// Adds the selected deployment type as a dependency only when both an application and a
        /// deployment type are selected. The new entry is cached after the whole list is
        /// renumbered.
        /// </summary>
        protected void RadButtonAddDependency_Click(object sender, EventArgs e)
        {
            if (RadComboBoxDT.SelectedItem != null && !String.IsNullOrEmpty(RadComboBoxDependencies.SelectedValue))
            {
                // The starting priority is the current row count. Example: with rows at 1 and 2,
                // the new entry starts at 2, sorts after the existing 2 because OrderBy is stable,
                // and ends up as 3.
                int _priority = RadGridDependencies.Items.Count;
                ApplicationDependency newDependency = new ApplicationDependency();
                newDependency.Priority = _priority++;
                newDependency.Application = ApplicationManagement.GetApplication(RadComboBoxDependencies.SelectedValue);
                newDependency.ApplicationName = newDependency.Application.Title;
                newDependency.DTName = RadComboBoxDT.SelectedItem.Text;
                newDependency.CI_ID = RadComboBoxDT.SelectedItem.Value;

                if (appDepList == null)
                    appDepList = new List<ApplicationDependency>();

                appDepList.Add(newDependency);
                ReorderDependencies();
                Caching.AddCustom("AppDependencies", Page.User.Identity.Name, appDepList);

                RadGridDependencies.Rebind();
            }
        }

        /// <summary>
        /// Removes the requirement whose UniqueID matches the clicked row, then caches the list and
        /// rebinds the grid.
        /// </summary>
        protected void RadGridReq_ItemCommand(object sender, GridCommandEventArgs e)
        {
            string cmd = e.CommandName;

            switch (cmd)
            {
                case "remove":
                    appReqList = (List<ApplicationRequirement>)Caching.GetCustom("Requirements", Page.User.Identity.Name);

                    string uniqueId = ((GridDataItem)e.Item)["UniqueID"].Text;
                    ApplicationRequirement reqToBeRemoved = null;
                    foreach (ApplicationRequirement appItem in appReqList)
                    {
                        if (appItem.UniqueID == uniqueId)
                        {
                            reqToBeRemoved = appItem;
                            break;
                        }
                    }
                    if (reqToBeRemoved != null)
                    {
                        appReqList.Remove(reqToBeRemoved);
                        Caching.AddCustom("Requirements", Page.User.Identity.Name, appReqList);
                        RadGridReq.DataSource = null;
                        RadGridReq.Rebind();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a requirement row from the category, condition and operator combos. Memory and
        /// disk sizes are entered in MB and stored in bytes, CPU speed is stored in MHz, and the
        /// operating system condition stores the list of checked OS ids.
        /// </summary>
        protected void RadButtonReqAdd_Click(object sender, EventArgs e)
        {

            ApplicationRequirement newEntry = new ApplicationRequirement();
            newEntry.UniqueID = Guid.NewGuid().ToString();
            newEntry.CI_ID = RadComboBoxReqConditions.SelectedValue;
            newEntry.Category = RadComboBoxReqCategories.Text;
            newEntry.RequirementType = RadComboBoxReqConditions.Text;
            newEntry.Operator = RadComboBoxReqOperators.Text;
            switch (RadComboBoxReqConditions.Text)
            {
                case "Total physical memory":
                    // Example: 512 becomes 512 * 1024 * 1024 = 536870912. long.Parse throws on
                    // text that is not a whole number.
                    newEntry.Value = (long.Parse(RadTextBoxReqSingleValue.Text) * 1024 * 1024).ToString();
                    newEntry.DisplayValue = RadTextBoxReqSingleValue.Text + " MB";
                    break;
                case "CPU speed":
                    newEntry.Value = long.Parse(RadTextBoxReqSingleValue.Text).ToString();
                    newEntry.DisplayValue = RadTextBoxReqSingleValue.Text + " MHz";
                    break;
                case "Disk space":
                    newEntry.Value = (long.Parse(RadTextBoxReqSingleValue.Text) * 1024 * 1024).ToString();
                    newEntry.DisplayValue = RadTextBoxReqSingleValue.Text + " MB";
                    break;
                case "Operating system":
                    newEntry.Value = GetListOfOperatingSystems();
                    newEntry.DisplayValue = RadDropDownTreeReqValues.SelectedText;
                    break;
                default:
                    newEntry.Value = RadTextBoxReqSingleValue.Text;
                    newEntry.DisplayValue = RadTextBoxReqSingleValue.Text;
                    break;
            }

            if (appReqList == null)
                appReqList = new List<ApplicationRequirement>();
            appReqList.Add(newEntry);
            Caching.AddCustom("Requirements", Page.User.Identity.Name, appReqList);

            RadGridReq.Rebind();
        }

        /// <summary>
        /// Turns a template's requirement pairs into rows and replaces any cached requirements;
        /// null leaves everything as it was. Sizes stored in bytes are shown in MB using integer
        /// division, so 536870912 shows as 512 MB and 1000000 as 0 MB.
        /// </summary>
        private void LoadRequirements(List<GarneRel.ConfigMgr.ApplicationManagement.RequirementPair> reqPairs)
        {
            if (reqPairs != null) {
                appReqList = new List<ApplicationRequirement>();

                foreach (GarneRel.ConfigMgr.ApplicationManagement.RequirementPair ReqPairItem in reqPairs)
                {                
                    ApplicationRequirement _ait = new ApplicationRequirement();
                    _ait.UniqueID = Guid.NewGuid().ToString();
                    _ait.CI_ID = ReqPairItem.RequirementItem.CI_ID;
                    _ait.Category = ReqPairItem.RequirementItem.Category;
                    _ait.RequirementType = ReqPairItem.RequirementItem.Name;
                    _ait.Operator = ReqPairItem.OperatorType;
                    switch (ReqPairItem.RequirementItem.Name)
                    {
                        case "Total physical memory":
                        case "Disk space":
                            _ait.Value = ReqPairItem.RequirementItem.Value.ToString();
                            _ait.DisplayValue = (long.Parse(ReqPairItem.RequirementItem.Value.ToString())/ 1024 / 1024) + " MB";
                            break;
                        case "CPU speed":
                            _ait.Value = ReqPairItem.RequirementItem.Value.ToString();
                            _ait.DisplayValue = ReqPairItem.RequirementItem.Value.ToString() + " MHz";
                            break;
                        default:
                            // An operating system value is either a List<string> of OS ids or a
                            // single id. Each id is looked up by CI_UniqueID, and the display
                            // names found are joined with semicolons. Ids with no matching row are
                            // left out of the text, while Value keeps them all.
                            if (_ait.RequirementType == "Operating system") {
                                var dataSource = Query.GetGlobalConditionOSTypeList().AsEnumerable(); 
                                
                                List<string> valuesFound= new List<string>();
                                if (ReqPairItem.RequirementItem.Value.GetType() == typeof(List<string>)) {
                                    foreach (string value in (List<string>) ReqPairItem.RequirementItem.Value) {
                                        DataRow rowFound = dataSource.Where(x => x.Field<string>("CI_UniqueID") == value).FirstOrDefault();
                                        if (rowFound != null)                                        
                                            valuesFound.Add(rowFound.Field<string>("DisplayName"));
                                    }
                                }
                                else {
                                    DataRow rowFound = dataSource.Where(x => x.Field<string>("CI_UniqueID") == ReqPairItem.RequirementItem.Value.ToString()).FirstOrDefault();
                                    if (rowFound != null)
                                        valuesFound.Add(rowFound.Field<string>("DisplayName"));
                                }
                                _ait.Value = ReqPairItem.RequirementItem.Value;
                                _ait.DisplayValue = string.Join(";", valuesFound);
                            }
                            else {
                                _ait.Value = ReqPairItem.RequirementItem.Value.ToString();                                   
                                _ait.DisplayValue = ReqPairItem.RequirementItem.Value.ToString();
                            }
                            break;
                    }
                    appReqList.Add(_ait);
                }
                RadGridReq.DataSource = null;
                Caching.AddCustom("Requirements", Page.User.Identity.Name, appReqList);
                RadGridReq.Rebind();
            }

        }

        /// <summary>
        /// Switching category rebuilds the condition list for that category and resets to the
        /// single-value text box. When the category has conditions, operators are set for the first
        /// one.
        /// </summary>
        protected void RadComboBoxReqCategories_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBoxReqConditions.Items.Clear();

            RadTextBoxReqSingleValue.Visible = true;
            RadDropDownTreeReqValues.Visible = false;
           
            List<GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem> conditions = GarneRel.Core.GlobalSettings.GlobalConditions();
            var conds = conditions.Where(x => x.Category == e.Text);

            foreach (GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem _item in conds)
            {
                RadComboBoxItem cond = RadComboBoxReqConditions.Items.FindItemByText(_item.Name);


                if (cond == null)
                    RadComboBoxReqConditions.Items.Add(new RadComboBoxItem(_item.Name, _item.CI_ID));
            }

            if (RadComboBoxReqConditions.Items.Count > 0)
                SetConditionOperator(RadComboBoxReqConditions.Items[0].Text, RadComboBoxReqConditions.Items[0].Value);

        }

        protected void RadComboBoxReqConditions_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            SetConditionOperator(e.Text, e.Value);
        }
        
        /// <summary>
        /// Sets the value label and operator list for a condition. Operating system switches to the
        /// OS tree and offers only One of and None of. Every other condition gets the text box and
        /// six operators.
        /// </summary>
        private void SetConditionOperator(string text, string value)
        {
            LabelReqValue.Text = "Value for " + text;

            switch (text)
            {
                case "Operating system":
					RadTextBoxReqSingleValue.Visible = false;
					RadDropDownTreeReqValues.Visible = true;
                    BuildOSTree();

                    RadComboBoxReqOperators.Items.Clear();
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("One of"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("None of"));
                    
                    break;
                default:
					RadTextBoxReqSingleValue.Visible = true;
					RadDropDownTreeReqValues.Visible = false;
                    RadComboBoxReqOperators.Items.Clear();
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Equals"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Not equal to"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Greater than"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Less than"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("One of"));
                    RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("None of"));
                    break;
            }
        }

        /// <summary>
        /// Groups OS rows under one parent node per CategoryInstanceName. A parent takes the
        /// CI_UniqueID of the first row of its category, and each row adds a child with its
        /// DisplayName and CI_UniqueID.
        /// </summary>
        private void BuildOSTree()
        {
            var dataSource = Query.GetGlobalConditionOSTypeList().AsEnumerable();
            foreach (DataRow row in dataSource.Distinct())
            {
                string _nodeText = row["CategoryInstanceName"].ToString();
                RadTreeNode _node = RadDropDownTreeReqValues.EmbeddedTree.Nodes.FindNodeByText(_nodeText);
                if (_node == null)
                {
                    _node = new RadTreeNode(_nodeText, row["CI_UniqueID"].ToString());
                    RadDropDownTreeReqValues.EmbeddedTree.Nodes.Add(_node);
                }
                string _text = row["DisplayName"].ToString();
                RadTreeNode node = new RadTreeNode(_text, row["CI_UniqueID"].ToString());
                _node.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Only nodes whose state is Checked contribute their values; a checked category node adds
        /// its own value alongside its children's.
        /// </summary>
        private List<string> GetListOfOperatingSystems()
        {
            List<string> valueList = new List<string>();
            foreach (var node in RadDropDownTreeReqValues.EmbeddedTree.CheckedNodes)
            {
                if (node.CheckState == TreeNodeCheckState.Checked)
                    valueList.Add(node.Value);
            }
            return valueList;
        }

        /// <summary>
        /// Fills the per-row RadComboBoxNewDT. When currentPackageID is empty, the combo gets one
        /// option named after the detection choice: "msi" gives "New MSI based Deployment Type"
        /// with value MSI, and anything else gives a Script one.
        /// </summary>
        protected void RadGridSupersedence_ItemDataBound(object sender, GridItemEventArgs e)
        {
            RadComboBox NewDTComboBox = (RadComboBox)e.Item.FindControl("RadComboBoxNewDT");
            if (NewDTComboBox != null)
            {
                if (currentPackageID != string.Empty)
                {
                    if (appSupersedenceList != null)
                    {
                        NewDTComboBox.DataSource = appSupersedenceList;
                        NewDTComboBox.DataTextField = "ExistingDTName";
                        NewDTComboBox.DataValueField = "CI_ID";
                        NewDTComboBox.DataBind();
                    }
                }
                else
                {
                    string Technology = ((GridEditableItem)e.Item)["Technology"].Text;
                    switch (RadComboBoxDetection.SelectedItem.Value)
                    {
                        case "msi":
                            Technology = "MSI";
                            break;
                        default:
                            Technology = "Script";
                            break;
                    }
                    NewDTComboBox.Items.Add(new RadComboBoxItem("New " + Technology + " based Deployment Type", Technology));
                }
            }
        }

        /// <summary>
        /// Saves uploads into a temp folder for this session, then places them on the selected
        /// software source in a folder named after the first file without its extension. A single
        /// .zip is unzipped there. Otherwise all files are copied, and the first file sets the
        /// location, the deployment type and, for an MSI, the fields read from it.
        /// </summary>
        private void HandleUploadedFiles()
        {
            RadProgressContext progress = RadProgressContext.Current;

            progress.CurrentOperationText = "... Preparing content on server.";

            bool isZipFile;
            string destRoot = RadComboBoxPackageSource.SelectedValue;

            string tempPath =  Settings.UploadFolder;
            if (String.IsNullOrEmpty(tempPath))
                tempPath = Server.MapPath("~/App_Data/RadUploadTemp");

            // The session id in this folder name is what DeleteUploadedFiles and the cancel
            // handler check before deleting.
            string sourcePath = System.IO.Path.Combine(tempPath, "pkg_"  + Session.SessionID);
            this.ViewState["UploadedSourceFolder"] = sourcePath;

            if (!System.IO.Directory.Exists(sourcePath))
                System.IO.Directory.CreateDirectory(sourcePath);
                        

            if (RadAsyncUploadSource.UploadedFiles.Count > 0)
            {
                 foreach (UploadedFile file in RadAsyncUploadSource.UploadedFiles)
                {
                    string _fileName = file.GetName();
                    file.SaveAs(System.IO.Path.Combine(sourcePath, _fileName), true);
                }

                isZipFile = (RadAsyncUploadSource.UploadedFiles.Count == 1 && RadAsyncUploadSource.UploadedFiles[0].GetExtension().ToLower() == ".zip");
                // Example: uploading Setup.msi to share S gives the target folder S\Setup.
                string targetFolder = System.IO.Path.Combine(destRoot, RadAsyncUploadSource.UploadedFiles[0].GetNameWithoutExtension());

                if (isZipFile)
                {
                    UnzipSource(System.IO.Path.Combine(sourcePath, RadAsyncUploadSource.UploadedFiles[0].GetName()), targetFolder);
                }
                else
                {
                    // Errors while creating the target folder are ignored; any real failure shows
                    // up in the copies that follow.
                    try
                    {
                        System.IO.Directory.CreateDirectory(targetFolder);
                    }
                    catch { }
                    
                    foreach (UploadedFile file in RadAsyncUploadSource.UploadedFiles)
                        File.Copy(System.IO.Path.Combine(sourcePath, file.GetName()), System.IO.Path.Combine(targetFolder, file.GetName()), true);

					RadTextBoxLocation.Text = RadAsyncUploadSource.UploadedFiles[0].GetName();

					switch (RadAsyncUploadSource.UploadedFiles[0].GetExtension().ToLower())
					{
						case ".msi":
							RadComboBoxItem msiItem = RadComboBoxDeploymentType.Items.FindItemByValue("msi");
							if (msiItem != null)
								msiItem.Selected = true;
							PopulateFieldsfromMsi(targetFolder, RadAsyncUploadSource.UploadedFiles[0].GetName());
							break;
						case ".appv":
							RadComboBoxItem appvItem = RadComboBoxDeploymentType.Items.FindItemByValue("appv5");
							if (appvItem != null)
								appvItem.Selected = true;
							break;
						default:
							RadComboBoxItem scriptItem = RadComboBoxDeploymentType.Items.FindItemByValue("script");
							if (scriptItem != null)
								scriptItem.Selected = true;
							break;
					}

				}

				// PackageSourceFolder is what the finish handler, HandleLocation and the file
				// browser treat as the package root.
				this.ViewState["PackageSourceFolder"] = targetFolder;

				DeleteUploadedFiles(sourcePath);

                string fileName = RadAsyncUploadSource.UploadedFiles.Count > 0 ? RadAsyncUploadSource.UploadedFiles[0].GetName() : String.Empty;
                // The application name falls back to the first file's name without extension only
                // while the name box is still blank.
                if (String.IsNullOrEmpty(RadTextBoxApplicationName.Text))
                    RadTextBoxApplicationName.Text = Path.GetFileNameWithoutExtension(fileName);
            }
        }

		/// <summary>
		/// Deletes the folder only when its path contains the session id, which limits deletion to
		/// this session's upload folder. Errors are ignored.
		/// </summary>
		private void DeleteUploadedFiles(string folder)
		{
            if (folder.Contains(Session.SessionID))
            {
                RadProgressContext progress = RadProgressContext.Current;
                progress.CurrentOperationText = "... Removing uploaded content from server.";
                try
                {               
                    System.IO.Directory.Delete(folder, true);
                }
                catch { }
            }
		}

        private void UnzipSource(string zipFile, string targetFolder)
        {
            RadProgressContext progress = RadProgressContext.Current;
            progress.CurrentOperationText = "... Unzipping, please wait.";

            Core.Zip.UnZip(zipFile, targetFolder);
        }

		/// <summary>
		/// Handles the location postback. For an .msi executable, fields are filled from it only
		/// when both its subfolder and the file resolve inside the package folder. The extension
		/// test is case sensitive, so ".MSI" is skipped.
		/// </summary>
		private void HandleLocation()
		{
			if (Path.GetExtension(HiddenFieldExecutable.Value) == ".msi")
			{
				string baseFolder = this.ViewState["PackageSourceFolder"].ToString();
				string folder = Path.Combine(baseFolder, this.HiddenFieldSourceFolder.Value);
				if (IsWithinFolder(baseFolder, folder) && IsWithinFolder(baseFolder, folder + "\\" + this.HiddenFieldExecutable.Value))
					PopulateFieldsfromMsi(folder, this.HiddenFieldExecutable.Value);
			}
		}

		/// <summary>
		/// Both paths are made absolute and given exactly one trailing separator before the prefix
		/// test, so a sibling with a longer name does not match. Example: base C:\src and path
		/// C:\src2\a become C:\src\ and C:\src2\a\, which do not match, while C:\src\a does. Case
		/// is ignored, and any GetFullPath error counts as outside.
		/// </summary>
		private static bool IsWithinFolder(string baseFolder, string path)
		{
			try
			{
				char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
				string fullBase = Path.GetFullPath(baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
				return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// Reads MSI properties from a temporary copy. Path.GetTempFileName creates an empty .tmp
        /// file, and the copy goes to the same name ending in .msi. Non-empty properties fill the
        /// manufacturer, name and version boxes. Any exception leaves the fields as far as they
        /// got.
        /// </summary>
        private void PopulateFieldsfromMsi(string folder, string msiFile)
        {
            string tempMsiFile = Path.GetTempFileName().Replace(".tmp", ".msi");
            try {
                File.Copy(folder + "\\" + msiFile, tempMsiFile, true);
                string manufacturer = ApplicationManagement.GetMSIPropertyValue(tempMsiFile, "Manufacturer");
                string productName = ApplicationManagement.GetMSIPropertyValue(tempMsiFile, "ProductName");
                string productVersion = ApplicationManagement.GetMSIPropertyValue(tempMsiFile, "ProductVersion");
                string productCode = ApplicationManagement.GetMSIPropertyValue(tempMsiFile, "ProductCode");

                if (!String.IsNullOrEmpty(manufacturer))
                    RadTextBoxManufacturer.Text = manufacturer;
                if (!String.IsNullOrEmpty(productName))
                    RadTextBoxApplicationName.Text = productName;
                if (!String.IsNullOrEmpty(productVersion))
                    RadTextBoxVersion.Text = productVersion;
                if (!String.IsNullOrEmpty(msiFile))
                    LabelMSIFile.Text = msiFile;

                // Quoting follows the same rule as LoadPackageXml. Log names keep the .msi
                // extension: "App.msi" logs to "%SystemRoot%\Logs\App.msi_install.log". Uninstall
                // targets the ProductCode when one was read, otherwise the file name.
                string msiFileEx = msiFile.IndexOf(" ") > 0 ? @"""" + msiFile + @"""" : msiFile;
                if (!String.IsNullOrEmpty(msiFile))
                    RadTextBoxInstallCommand.Text = "msiexec.exe /i " + msiFileEx + " /qn /l*v \"%SystemRoot%\\Logs\\" + msiFile + "_install.log\"";
                if (!String.IsNullOrEmpty(productCode))
                    RadTextBoxUninstallCommand.Text = "msiexec.exe /x " + productCode + " /qn /l*v \"%SystemRoot%\\Logs\\" + msiFile + "_uninstall.log\"";
                else
                    RadTextBoxUninstallCommand.Text = "msiexec.exe /x " + msiFileEx + " /qn /l*v \"%SystemRoot%\\Logs\\" + msiFile + "_uninstall.log\"";
                File.Delete(tempMsiFile);
            }
            catch
            {
            }
        }

		/// <summary>
		/// Picks a file filter from the deployment type; script leaves the filter empty. It opens
		/// the file explorer rooted at the package folder, or shows a warning when no package
		/// folder is set yet.
		/// </summary>
		protected void RadButtonBrowseInstallFile_Click(object sender, EventArgs e)
		{
            string pattern = string.Empty;
            switch (RadComboBoxDeploymentType.SelectedValue)
            {
                case "msi":
                    pattern = "*.msi"; //file filter
                    break;
                case "appv5":
                    pattern = "*.appv";
                    break;
                case "appv4":
                    pattern = "*.xml";
                    break;
            }
			if (this.ViewState["PackageSourceFolder"] != null)
			{
				string rootFolder = this.ViewState["PackageSourceFolder"].ToString();
				gui.OpenRadWindow("/dialogs/fileexplorer.aspx?callerID=sourceFile&rootFolder=" + rootFolder + "&pattern=" + pattern, 700, 360, "Browse source file", true, Page);
			}
			else
				gui.ShowNotification("Source file location is not defined. Please make sure you have uploaded content.", GUI.RadAlertIconType.Warning, Page);
		}

		/// <summary>
		/// Deletes this session's upload temp folder, under the same session-id guard as
		/// DeleteUploadedFiles, and closes the window with false.
		/// </summary>
		protected void RadWizardPubWizard_CancelButtonClick(object sender, WizardEventArgs e)
		{
            if (this.ViewState["UploadedSourceFolder"] != null && this.ViewState["UploadedSourceFolder"].ToString().Contains(Session.SessionID))
            {
                RadProgressContext progress = RadProgressContext.Current;
                progress.CurrentOperationText = "... Removing uploaded content from server.";
                try
                {
                    Directory.Delete(this.ViewState["UploadedSourceFolder"].ToString(), true);
                }
                catch { }
            }
            Core.GUI.CloseRadWindow(Page, false);
		}

		protected void RadComboBoxPackageSource_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadAsyncUploadSource.Enabled = CheckTargetWriteAccess(e.Value, true);
		}

        /// <summary>
        /// Tests write access by creating a file with a new GUID name in CreateNew mode and then
        /// deleting it. Any exception, on create or delete, gives false and, when asked, a warning.
        /// </summary>
        private bool CheckTargetWriteAccess(string path, bool notifyOnFail)
        {
            bool returnValue = false;
            try
            {

                string fileName = Guid.NewGuid().ToString();
                using (FileStream fs = new FileStream(Path.Combine(path, fileName), FileMode.CreateNew))
                { }
                File.Delete(Path.Combine(path, fileName));
                returnValue = true;
            }
            catch (Exception)
            {
                if (notifyOnFail)
                    gui.ShowNotification("Unable to gain write access to the path '" + path + "'.", GUI.RadAlertIconType.Warning, Page);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Loads the template only for an id above zero; the "0" placeholder and non-numeric values
        /// do nothing.
        /// </summary>
        protected void RadButtonLoadTemplate_Click(object sender, EventArgs e)
        {
            int templateId;

            if (int.TryParse(RadComboBoxPubProfile.SelectedValue, out templateId))
            {

                if (templateId > 0)
                {
                    LoadTemplateData(ApplicationTemplate.GetItem(templateId));
                }
            }

        }

        /// <summary>
        /// Applies a template. It stores the template in the per-user cache, replaces the
        /// distribution point selection and rebuilds the tree with those nodes checked. It then
        /// takes commands, requirements, behaviours and run time from the first deployment type.
        /// Commands are overwritten only with non-empty values, and a behaviour is selected only
        /// when its number matches a combo value.
        /// </summary>
        private void LoadTemplateData(GarneRel.Core.DAL.ApplicationTemplateItem currentTemplate)
        {
            RadTreeView dpTree = (RadTreeView)RadComboBoxDP.Items[0].FindControl("RadTreeviewDP");

            if (currentTemplate != null)
            {
                Caching.UpdateCustom("CurrentApplicationTemplate", Page.User.Identity.Name, currentTemplate);

                selectedDPGroups = currentTemplate.DistributionGroups;
                selectedDPs = currentTemplate.DistributionPoints;

                CreateDPTreeView(dpTree, selectedDPGroups, selectedDPs);

                if (currentTemplate.DeploymentTypes != null && currentTemplate.DeploymentTypes.FirstOrDefault() != null)
                {
                    GarneRel.Core.DAL.ApplicationDeploymentTypeTemplateItem firstDeploymentType = currentTemplate.DeploymentTypes.FirstOrDefault();
                    RadTextBoxInstallCommand.Text = !string.IsNullOrEmpty(firstDeploymentType.DeploymentTypeInstallProgram) ? firstDeploymentType.DeploymentTypeInstallProgram : RadTextBoxInstallCommand.Text;
                    RadTextBoxUninstallCommand.Text = !string.IsNullOrEmpty(firstDeploymentType.DeploymentTypeUninstallProgram) ? firstDeploymentType.DeploymentTypeUninstallProgram : RadTextBoxUninstallCommand.Text;
                    if (firstDeploymentType.DeploymentTypeRequirements != null)
                        LoadRequirements(firstDeploymentType.DeploymentTypeRequirements);
                    RadComboBoxItem _ddvInstallBehaviour = RadComboBoxInstallBehaviour.FindItemByValue(firstDeploymentType.DeploymentTypeInstallationBehavior.ToString());
                    if (_ddvInstallBehaviour != null)
                        _ddvInstallBehaviour.Selected = true;
                    RadComboBoxItem _ddvLogOn = RadComboBoxLogonBehaviour.FindItemByValue(firstDeploymentType.DeploymentTypeLogonRequirement.ToString());
                    if (_ddvLogOn != null)
                        _ddvLogOn.Selected = true;
                    RadNumericTextBoxEstimatedTime.Text = firstDeploymentType.DeploymentTypeEstimatedRunTimeMinutes.ToString();
                }
            }
        }

        /// <summary>
        /// Adds every deployment type of the chosen application to the supersedence list and caches
        /// it. Rows are appended to the list this request holds, so choosing another application
        /// adds its rows next to the earlier ones. A null selection removes the cached list.
        /// </summary>
        protected void RadComboBoxSupersedence_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (((RadComboBox)(sender)).SelectedValue != null)
            {
                this.HiddenFieldSelectedSupersedencePackageID.Value = ((RadComboBox)(sender)).SelectedValue;
                string packageID = ((RadComboBox)(sender)).SelectedValue;             

                if (packageID != string.Empty) {
                    SoftwareItem Package = Software.GetItemByPackageID(packageID);
                    if (Package != null)
                        RadGridSupersedence.Columns.FindByUniqueName("ExistingDT").HeaderText = "Deployment Types for " + Package.ShortName;

                    IDictionary<string, Dictionary<string, object>> existingDeploymentTypes = ApplicationManagement.GetDeploymentTypes(packageID);

                    if (appSupersedenceList == null)
                        appSupersedenceList = new List<ApplicationDeploymentType>();

                    foreach (KeyValuePair<string, Dictionary<string, object>> item in existingDeploymentTypes)
                    {
                        var dictionary = item.Value;
                        ApplicationDeploymentType _item = new ApplicationDeploymentType();

                        _item.Application = ApplicationManagement.GetApplication(packageID);
                        _item.ApplicationName = Package.Name;
                        _item.CI_ID = dictionary["CI_ID"].ToString();
                        _item.ExistingDTName = dictionary["LocalizedDisplayName"].ToString();
                        _item.Technology = dictionary["Technology"].ToString();
                        _item.NewDTName = "Unknown";

                        appSupersedenceList.Add(_item);
                    }                    
                    Caching.AddCustom("Supersedence", Page.User.Identity.Name, appSupersedenceList);

                    RadGridSupersedence.Rebind();
                }
            }
            else
            {
                Caching.RemoveCustom("Supersedence", Page.User.Identity.Name);
                RadGridSupersedence.Rebind();
            }
        }

        /// <summary>
        /// Serves combo items on demand. It filters the user's portal software to applications
        /// whose name contains the typed text, ignoring case, and adds the next page. Example: 25
        /// matches, 10 loaded and 10 per request give items 10 to 19, EndOfItems false and "Items
        /// 1-20 out of 25".
        /// </summary>
        protected void RadComboBoxSupersedence_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            var items = GarneRel.Core.GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(x => x.PackageTypeId == (int)Software.SoftwareType.Applications && x.Name.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();

            if (items.Any())
            {
                int startAt = e.NumberOfItems;
                int endOffset = Math.Min(startAt + ((RadComboBox)sender).ItemsPerRequest, items.Count);
                e.EndOfItems = endOffset == items.Count;

                for (int x = startAt; x < endOffset; x++)
                {
                    string applicationName = items[x].Name;

                    if (applicationName != string.Empty)
                    {
                        RadComboBoxItem item = ((RadComboBox)(sender)).Items.FindItemByText(applicationName);
                        if (item == null)
                            ((RadComboBox)(sender)).Items.Add(new RadComboBoxItem(applicationName, items[x].PackageId));
                    }
                }
                e.Message = GetStatusMessage(endOffset, items.Count);
            }
        }

        /// <summary>
        /// Generates message box text
        /// </summary>
        /// <param name="offset">Current items count</param>
        /// <param name="total">Total items count</param>
        /// <returns>Returns generated message box text</returns>
        private static string GetStatusMessage(int offset, int total)
        {
            return total <= 0
                       ? "No matches"
                       : String.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
        }

        /// <summary>
        /// Fills RadComboBoxDT with the chosen application's deployment types, using
        /// LocalizedDisplayName as text and CI_ID as value; that CI_ID becomes the dependency's
        /// CI_ID.
        /// </summary>
        protected void RadComboBoxDependencies_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            string packageid = ((RadComboBox)(sender)).SelectedValue;
            IDictionary<string, Dictionary<string, object>> dependendingDeploymentTypes = ApplicationManagement.GetDeploymentTypes(packageid);

            RadComboBoxDT.Items.Clear();
            foreach (KeyValuePair<string, Dictionary<string, object>> item in dependendingDeploymentTypes)
            {
                var dictionary = item.Value;                
                RadComboBoxDT.Items.Add(new RadComboBoxItem(dictionary["LocalizedDisplayName"].ToString(), dictionary["CI_ID"].ToString()));
            }
        }

        /// <summary>
        /// Uses the same paging as RadComboBoxSupersedence_ItemsRequested; names already in the
        /// combo are not added again.
        /// </summary>
        protected void RadComboBoxDependencies_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
           var items = GarneRel.Core.GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(x => x.PackageTypeId == (int)Software.SoftwareType.Applications && x.Name.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();

           if (items.Any())
           {
               int startAt = e.NumberOfItems;
               int endOffset = Math.Min(startAt + ((RadComboBox)sender).ItemsPerRequest, items.Count);
               e.EndOfItems = endOffset == items.Count;

               for (int x = startAt; x < endOffset; x++)
               {
                   string applicationName = items[x].Name;

                   if (applicationName != string.Empty)
                   {
                       RadComboBoxItem item = ((RadComboBox)(sender)).Items.FindItemByText(applicationName);
                       if (item == null)
                           ((RadComboBox)(sender)).Items.Add(new RadComboBoxItem(applicationName, items[x].PackageId));
                   }
               }
               e.Message = GetStatusMessage(endOffset, items.Count);
           }
        }

        /// <summary>
        /// Only the first dragged row is moved.
        /// </summary>
        protected void RadGridDependencies_OnRowDrop(object sender, GridDragDropEventArgs e)
        {
            GridDataItem destinationItem = e.DestDataItem;
            GridDataItem draggedItem = e.DraggedItems[0];
            ReorderDependencies(destinationItem, draggedItem);
        }

        /// <summary>
        /// Swaps the Priority values of two rows, found by CI_ID in the cached list, and caches the
        /// result. Example: dragging the row at 3 onto the row at 1 gives it 1 and the other row 3.
        /// First throws if a CI_ID is not in the list.
        /// </summary>
        private void ReorderDependencies(GridEditableItem destinationItem, GridEditableItem draggedItem)
        {

            appDepList = (List<ApplicationDependency>)Caching.GetCustom("AppDependencies", Page.User.Identity.Name);

            int draggedProperties = int.Parse(draggedItem["Priority"].Text);
            appDepList = (List<ApplicationDependency>)Caching.GetCustom("AppDependencies", Page.User.Identity.Name);
            appDepList.First(a => a.CI_ID == draggedItem["CI_ID"].Text).Priority = int.Parse(destinationItem["Priority"].Text);
            appDepList.First(a => a.CI_ID == destinationItem["CI_ID"].Text).Priority = draggedProperties;

            RadGridDependencies.DataSource = null;
            RadGridDependencies.Rebind();

            Caching.AddCustom("AppDependencies", Page.User.Identity.Name, appDepList);
        }

        /// <summary>
        /// Swaps the selected row with the row above; nothing happens with no selection or on the
        /// first row.
        /// </summary>
        protected void BtnMoveUp_OnClick(object sender, EventArgs e)
        {
            if (RadGridDependencies.SelectedItems.Count == 0) return;
            GridDataItem draggedItem = RadGridDependencies.SelectedItems[0] as GridDataItem;
            if (draggedItem == null) return;
            if (draggedItem.ItemIndex <= 0) return;
            GridDataItem destinationItem = RadGridDependencies.Items[draggedItem.ItemIndex - 1];
            ReorderDependencies(destinationItem, draggedItem);
        }

        /// <summary>
        /// Swaps the selected row with the row below; the last row stays where it is.
        /// </summary>
        protected void BtnDown_OnClick(object sender, EventArgs e)
        {
            if (RadGridDependencies.SelectedItems.Count == 0) return;
            GridDataItem draggedItem = RadGridDependencies.SelectedItems[0] as GridDataItem;
            if (draggedItem == null) return;
            if (draggedItem.ItemIndex + 1 >= RadGridDependencies.Items.Count) return;
            GridDataItem destinationItem = RadGridDependencies.Items[draggedItem.ItemIndex + 1];
            ReorderDependencies(destinationItem, draggedItem);
        }
    }
}
