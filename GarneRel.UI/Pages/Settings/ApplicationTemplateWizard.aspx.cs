/*
 * Edits an application template in a dialog: a name, a description and one deployment type whose
 * technology-specific settings and requirement list are kept in the template. Page_Load reads the
 * template id on every request, and on the first request LoadData fetches or creates the template,
 * keeps it in ViewState and fills the controls. The deployment type combo controls which tabs
 * show, through DeploymentTypeChanged, which also prepares the requirement pickers. Requirement
 * rows live in ViewState["Requirements"] and in a per-user cache entry, and the wizard's Finish
 * button runs Save, which validates, copies the controls into the template and saves it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.ConfigMgr;
using static GarneRel.ConfigMgr.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class ApplicationTemplateWizard : BaseDialog
    {
        /// <summary>
        /// Parsed from the "id" query string on every request. It stays 0 when the parameter is
        /// missing or is not an integer, and LoadData treats 0 as a new template.
        /// </summary>
        private int templateID = 0;

        private List<string> selectedDPs = new List<string>();
        private List<string> selectedDPGroups = new List<string>();
        private List<int> selectedPlatforms = new List<int>();
        private List<int> selectedEventSchedules = new List<int>();
        /// <summary>
        /// Working copy of the requirement rows. Instance fields do not survive a postback, so each
        /// handler that uses it first reloads it from ViewState or from the per-user cache.
        /// </summary>
        private List<ApplicationRequirement> appReqList = new List<ApplicationRequirement>();
        private string preRunPackageID = string.Empty;

        public ApplicationTemplateItem CurrentTemplate { get; set; }

        /// <summary>
        /// The id is parsed even on postbacks, so it is always set. Controls are filled only on the
        /// first request; on a postback they are restored from view state, and filling them again
        /// would overwrite the user's edits.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse(Request.QueryString["id"], out templateID);

            if (!IsPostBack)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Loads the template, stores it for later postbacks and copies an existing template's
        /// first deployment type into the controls. The ViewState copy is what Save reads back, so
        /// the template type must be serializable. A template with Id 0 leaves every control at its
        /// markup default.
        /// </summary>
        void LoadData()
        {
            ApplicationTemplateItem template = null;

            // An id of 0 or less skips the lookup and starts from a blank template item.
            template = templateID > 0 ? ApplicationTemplate.GetItem(templateID) : (template = new ApplicationTemplateItem());

            Context.Items.Add("CurrentTemplate", (ApplicationTemplateItem)template);
            ViewState.Add("CurrentTemplate", (ApplicationTemplateItem)template);

            if (template.Id > 0)
            {
                RadComboBoxItem item = null;
                ListItem listItem = null;

                RadTextBoxName.Text = template.TemplateName;
                RadTextBoxDesc.Text = template.TemplateDescription;

                // Only the first deployment type is shown and edited; Save writes back to the same
                // one.
                ApplicationDeploymentTypeTemplateItem deploymentType = template.DeploymentTypes.FirstOrDefault();
                if (deploymentType != null)
                {
                    // The combo lists technologies without the "Microsoft " prefix, so "Microsoft
                    // Application Virtualization 5" is looked up as "Application Virtualization
                    // 5". DeploymentTypeChanged then shows the matching tabs and fills the
                    // requirement pickers, which LoadRequirements below relies on.
                    item = RadComboBoxDTs.Items.FindItemByText(deploymentType.DeploymentTypeTechnology.Replace("Microsoft ", ""));
                    if (item != null) item.Selected = true;
                    DeploymentTypeChanged();

                    // Must follow DeploymentTypeChanged, which writes its own technology text (for
                    // App-V with a trailing space). This line replaces that text with the stored
                    // value, trimmed.
                    RadTextBoxDTTechnology.Text = deploymentType.DeploymentTypeTechnology.Trim();
                    RadTextBoxDTAdminComments.Text = deploymentType.DeploymentTypeAdminComments;
                    // Each stored language value selects the list item with that value. Values
                    // with no matching item are ignored.
                    deploymentType.DeploymentTypeLanguages.ForEach(lang =>
                    {
                        RadListBoxItem listLangs = RadListBoxDTLanguages.FindItemByValue(lang);
                        if (listLangs != null) listLangs.Selected = true;
                    });

                    // Matches on the stored technology, which Save writes trimmed, so these
                    // strings must equal the texts DeploymentTypeChanged sets, without trailing
                    // spaces. A technology not listed here fills only the general fields and loads
                    // no requirements.
                    switch (deploymentType.DeploymentTypeTechnology)
                    {
                        // Windows Installer and Script Installer share the program and user
                        // experience controls, but each has its own content check boxes and its
                        // own slow network combo.
                        case "Windows Installer":
                            CheckBoxDTMSIPersistContent.Checked = deploymentType.DeploymentTypePersistContent;
                            CheckBoxDTMSIAllowBranchCache.Checked = deploymentType.DeploymentTypeAllowBranchCache;
                            CheckBoxDTMSIAllowFallBackSource.Checked = deploymentType.DeploymentTypeAllowFallback;
                            // Combo items are matched by the stored integer as text, for example 2
                            // → "2". When no item has that value, the combo keeps its current
                            // selection.
                            item = RadComboBoxDTMSISlowNetworkOptions.FindItemByValue(deploymentType.DeploymentTypeSlowNetworkOption.ToString());
                            if (item != null) item.Selected = true;
                            RadTextBoxInstallProgram.Text = deploymentType.DeploymentTypeInstallProgram;
                            RadTextBoxInstallStartIn.Text = deploymentType.DeploymentTypeInstallStartIn;
                            RadTextBoxUninstallProgram.Text = deploymentType.DeploymentTypeUninstallProgram;
                            RadTextBoxUninstallStartIn.Text = deploymentType.DeploymentTypeUninstallStartIn;
                            CheckBoxDTRunAs32Bit.Checked = deploymentType.DeploymentTypeAlwaysRun32bit;
                            item = RadComboBoxInstallBehaviour.FindItemByValue(deploymentType.DeploymentTypeInstallationBehavior.ToString());
                            if (item != null) item.Selected = true;
                            item = RadComboBoxLogonRequirement.FindItemByValue(deploymentType.DeploymentTypeLogonRequirement.ToString());
                            if (item != null) item.Selected = true;
                            item = RadComboBoxInstallationProgramVisibility.FindItemByValue(deploymentType.DeploymentTypeProgramVisibility.ToString());
                            if (item != null) item.Selected = true;
                            CheckBoxDTAllowInteract.Checked = deploymentType.DeploymentTypeAllowUserInteract;
                            // The numeric boxes get the minute counts as text, for example 120 →
                            // "120".
                            RadNumericTextBoxDTMaxRuntime.Text = deploymentType.DeploymentTypeMaxRunTimeMinutes.ToString();
                            RadNumericTextBoxDTEstimatedInstallationTime.Text = deploymentType.DeploymentTypeEstimatedRunTimeMinutes.ToString();
                            item = RadComboBoxDTEnforceBehavior.FindItemByValue(deploymentType.DeploymentTypeEnforcementBehavior.ToString());
                            if (item != null) item.Selected = true;

                            // LoadRequirements replaces the working list and writes it to
                            // ViewState and the cache.
                            if (deploymentType.DeploymentTypeRequirements != null) LoadRequirements(deploymentType.DeploymentTypeRequirements);
                            break;
                        case "Script Installer":
                            CheckBoxDTScriptPersistContent.Checked = deploymentType.DeploymentTypePersistContent;
                            CheckBoxDTScriptAllowBranchCache.Checked = deploymentType.DeploymentTypeAllowBranchCache;
                            CheckBoxDTScriptAllowFallBackSource.Checked = deploymentType.DeploymentTypeAllowFallback;
                            item = RadComboBoxDTScriptSlowNetworkOptions.FindItemByValue(deploymentType.DeploymentTypeSlowNetworkOption.ToString());
                            if (item != null) item.Selected = true;
                            RadTextBoxInstallProgram.Text = deploymentType.DeploymentTypeInstallProgram;
                            RadTextBoxInstallStartIn.Text = deploymentType.DeploymentTypeInstallStartIn;
                            RadTextBoxUninstallProgram.Text = deploymentType.DeploymentTypeUninstallProgram;
                            RadTextBoxUninstallStartIn.Text = deploymentType.DeploymentTypeUninstallStartIn;
                            CheckBoxDTRunAs32Bit.Checked = deploymentType.DeploymentTypeAlwaysRun32bit;
                            item = RadComboBoxInstallBehaviour.FindItemByValue(deploymentType.DeploymentTypeInstallationBehavior.ToString());
                            if (item != null) item.Selected = true;
                            item = RadComboBoxLogonRequirement.FindItemByValue(deploymentType.DeploymentTypeLogonRequirement.ToString());
                            if (item != null) item.Selected = true;
                            item = RadComboBoxInstallationProgramVisibility.FindItemByValue(deploymentType.DeploymentTypeProgramVisibility.ToString());
                            if (item != null) item.Selected = true;
                            CheckBoxDTAllowInteract.Checked = deploymentType.DeploymentTypeAllowUserInteract;
                            RadNumericTextBoxDTMaxRuntime.Text = deploymentType.DeploymentTypeMaxRunTimeMinutes.ToString();
                            RadNumericTextBoxDTEstimatedInstallationTime.Text = deploymentType.DeploymentTypeEstimatedRunTimeMinutes.ToString();
                            item = RadComboBoxDTEnforceBehavior.FindItemByValue(deploymentType.DeploymentTypeEnforcementBehavior.ToString());
                            if (item != null) item.Selected = true;

                            if (deploymentType.DeploymentTypeRequirements != null) LoadRequirements(deploymentType.DeploymentTypeRequirements);
                            break;
                        // App-V uses only its own content options; the program and user experience
                        // controls are not filled.
                        case "Microsoft Application Virtualization 5":
                            CheckBoxDTAppv5PersistContent.Checked = deploymentType.DeploymentTypePersistContent;
                            CheckBoxDTAppv5PeerCaching.Checked = deploymentType.DeploymentTypeAllowBranchCache;
                            item = RadComboBoxDTAppv5SlowDeploymentOptions.FindItemByValue(deploymentType.DeploymentTypeSlowNetworkOption.ToString());
                            if (item != null) item.Selected = true;
                            CheckBoxDTAppv5AllowFallBackSource.Checked = deploymentType.DeploymentTypeAllowFallback;

                            if (deploymentType.DeploymentTypeRequirements != null) LoadRequirements(deploymentType.DeploymentTypeRequirements);
                            break;
                        // A web application carries only requirements.
                        case "Web Application":
                            if (deploymentType.DeploymentTypeRequirements != null) LoadRequirements(deploymentType.DeploymentTypeRequirements);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the category combo with each distinct, non-blank category name. It fills the
        /// condition combo with the conditions of the "Device" category, whatever category is
        /// selected. The inner loop runs once per condition entry, but the lookup by name stops
        /// later passes from adding duplicates. It then sets the operators and value input for the
        /// selected condition, or for the first one when none is selected, which then needs at
        /// least one "Device" condition to exist.
        /// </summary>
        void PopulateRequirementCategories()
        {
            var categories = GlobalSettings.GlobalConditions();

            foreach (var c in categories)
            {
                RadComboBoxItem cItem = RadComboBoxReqCategories.Items.FindItemByText(c.Category);
                // A category already in the combo is skipped, so repeated calls add nothing.
                if (cItem == null && c.Category.Trim() != string.Empty) RadComboBoxReqCategories.Items.Add(new RadComboBoxItem(c.Category));

                var deviceConditions = categories.Where(x => x.Category == "Device");

                foreach (var r in deviceConditions)
                {
                    RadComboBoxItem crItem = RadComboBoxReqConditions.Items.FindItemByText(r.Name);
                    if (crItem == null) RadComboBoxReqConditions.Items.Add(new RadComboBoxItem(r.Name, r.CI_ID));
                }
            }

            if (RadComboBoxReqConditions.SelectedItem != null)
                SetConditionOperator(RadComboBoxReqConditions.SelectedItem.Text, RadComboBoxReqConditions.SelectedItem.Value);
            else
                SetConditionOperator(RadComboBoxReqConditions.Items[0].Text, RadComboBoxReqConditions.Items[0].Value);
        }

        /// <summary>
        /// Sets the value label and the operator list for a condition. "Operating system" gets the
        /// OS tree and only the set operators "One of" and "None of"; any other condition gets the
        /// single text box and all six operators. The same six operators are also listed in
        /// RadComboBoxReqCategories_SelectedIndexChanged and PrepareRequirementTab.
        /// </summary>
        void SetConditionOperator(string Text, string Value)
        {
            LabelReqValue.Text = "Value for " + Text;

            switch (Text)
            {
                case "Operating system":
                    RadTextBoxReqSingleValue.Visible = false;
                    RadDropDownTreeReqValues.Visible = true;
                    // Calling this again adds nothing, since BuildOSTree skips nodes it already
                    // finds by text or value.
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
        /// Builds a two-level tree from the OS list: one top node per CategoryInstanceName, holding
        /// one child per distinct CI_UniqueID, shown by its DisplayName. For example, two rows with
        /// the same CategoryInstanceName and different CI_UniqueIDs give one parent with two
        /// children. A top node takes as its value the CI_UniqueID of the first row that created
        /// it.
        /// </summary>
        void BuildOSTree()
        {
            var results = Query.GetGlobalConditionOSTypeList().AsEnumerable();
            // Distinct on DataRow compares references, so it removes no rows that merely have
            // equal contents. Duplicates are kept out by the lookups below.
            foreach (var r in results.Distinct())
            {
                string nodeText = r["CategoryInstanceName"].ToString();

                RadTreeNode node = RadDropDownTreeReqValues.EmbeddedTree.Nodes.FindNodeByText(nodeText);
                if (node == null)
                {
                    node = new RadTreeNode(nodeText, r["CI_UniqueID"].ToString());
                    RadDropDownTreeReqValues.EmbeddedTree.Nodes.Add(node);
                }

                string childText = r["DisplayName"].ToString();

                // The child lookup is by value within this parent only, so the same CI_UniqueID
                // under two parents gives two children.
                RadTreeNode childNode = node.Nodes.FindNodeByValue(r["CI_UniqueID"].ToString());
                if (childNode == null)
                {
                    var subnode = new RadTreeNode(childText, r["CI_UniqueID"].ToString());
                    node.Nodes.Add(subnode);
                }
            }
        }

        /// <summary>
        /// Appends one requirement built from the current picker state. The list is reloaded from
        /// ViewState because the field is empty on a postback. It is then written back to ViewState
        /// and the cache before the grid rebinds.
        /// </summary>
        protected void RadButtonReqAdd_Click(object sender, EventArgs e)
        {
            appReqList = (List<ApplicationRequirement>)ViewState["Requirements"];

            var requirement = new ApplicationRequirement();
            // A fresh GUID is the row key that the grid's remove command looks for.
            requirement.UniqueID = Guid.NewGuid().ToString();
            requirement.CI_ID = RadComboBoxReqConditions.SelectedValue;
            requirement.Category = RadComboBoxReqCategories.Text;
            requirement.RequirementType = RadComboBoxReqConditions.Text;
            requirement.Operator = RadComboBoxReqOperators.Text;

            switch (RadComboBoxReqConditions.Text)
            {
                case "Total physical memory":
                    // The entry is in MB and the stored value is in bytes, for example 512 →
                    // 536,870,912. It is multiplied as a long, so 4096 and more are stored whole.
                    // Text that is not an integer throws FormatException.
                    requirement.Value = (long.Parse(RadTextBoxReqSingleValue.Text) * 1024 * 1024).ToString();
                    requirement.DisplayValue = RadTextBoxReqSingleValue.Text + " MB";
                    break;
                case "CPU speed":
                    // The speed is kept in MHz as entered, so 2000 is stored and shown as 2000 MHz.
                    requirement.Value = long.Parse(RadTextBoxReqSingleValue.Text).ToString();
                    // The display keeps the text as typed while the value is reparsed, so "02000"
                    // is stored as "2000" and shown as "02000 MHz".
                    requirement.DisplayValue = RadTextBoxReqSingleValue.Text + " MHz";
                    break;
                case "Disk space":
                    // Uses the same scaling as memory: 10240 MB is stored as 10,737,418,240 bytes
                    // and shown as "10240 MB".
                    requirement.Value = (long.Parse(RadTextBoxReqSingleValue.Text) * 1024 * 1024).ToString();
                    requirement.DisplayValue = RadTextBoxReqSingleValue.Text + " MB";
                    break;
                default:
                    // Any condition not named above lands here. "Operating system" is the one case
                    // that reads the tree instead of the text box.
                    if (requirement.RequirementType == "Operating system")
                    {
                        // The value becomes a List<string> of checked CI_UniqueIDs rather than a
                        // string, and LoadRequirements later tells the two apart by type.
                        requirement.Value = GetListOfOperatingSystems();
                        requirement.DisplayValue = RadDropDownTreeReqValues.SelectedText;
                    }
                    else
                    {
                        // Other conditions are stored as typed, with no parsing and no unit.
                        requirement.Value = RadTextBoxReqSingleValue.Text;
                        requirement.DisplayValue = RadTextBoxReqSingleValue.Text;
                    }
                    break;
            }

            // Null means no requirement has been added or loaded in this dialog yet.
            if (appReqList == null) appReqList = new List<ApplicationRequirement>();

            appReqList.Add(requirement);

            ViewState["Requirements"] = appReqList;
            // Kept in both places: the grid and Save read ViewState, while the remove command
            // reads this cache. The cache key is the user name, so every template dialog the same
            // user has open shares one entry (the application publish wizard keeps its own).
            GarneRel.Core.Caching.AddCustom("ApplicationTemplateRequirements", Page.User.Identity.Name, appReqList);

            // Rebind raises NeedDataSource, which reads the ViewState list written above.
            RadGridReq.Rebind();
        }

        /// <summary>
        /// Turns saved requirement pairs into grid rows, rebuilding the display text from each
        /// stored value, and makes the result the whole working list in ViewState and the cache.
        /// Each load gives every row a new GUID, so row keys are unique only within the current
        /// list. A null Value on any pair throws when ToString or GetType is called on it.
        /// </summary>
        private void LoadRequirements(List<RequirementPair> reqPairs)
        {
            if (reqPairs != null)
            {
                appReqList = new List<ApplicationRequirement>();

                foreach (var ReqPairItem in reqPairs)
                {
                    var requirement = new ApplicationRequirement();
                    requirement.UniqueID = Guid.NewGuid().ToString();
                    requirement.CI_ID = ReqPairItem.RequirementItem.CI_ID;
                    requirement.Category = ReqPairItem.RequirementItem.Category;
                    requirement.RequirementType = ReqPairItem.RequirementItem.Name;
                    requirement.Operator = ReqPairItem.OperatorType;

                    switch (ReqPairItem.RequirementItem.Name)
                    {
                        // Memory and disk share one path because both are stored in bytes.
                        case "Total physical memory":
                        case "Disk space":
                            requirement.Value = ReqPairItem.RequirementItem.Value.ToString();
                            // Reverses the byte scaling with integer division, which truncates.
                            // For example, 536,870,912 / 1024 / 1024 = 512. The stored value must
                            // parse as a long.
                            requirement.DisplayValue = (long.Parse(ReqPairItem.RequirementItem.Value.ToString()) / 1024 / 1024).ToString() + " MB";
                            break;
                        // CPU speed is stored in MHz, so the value and the display differ only by
                        // the unit.
                        case "CPU speed":
                            requirement.Value = ReqPairItem.RequirementItem.Value.ToString();
                            requirement.DisplayValue = ReqPairItem.RequirementItem.Value.ToString() + " MHz";
                            break;
                        default:
                            if (requirement.RequirementType == "Operating system")
                            {
                                // The OS list is queried once per OS requirement to map stored
                                // CI_UniqueIDs back to display names.
                                var results = Query.GetGlobalConditionOSTypeList().AsEnumerable();
                                var displayValues = new List<string>();

                                // Values added in this dialog are List<string>; any other type is
                                // treated as a single id. The type check is exact, so a different
                                // list type falls to the single-id branch and is looked up by its
                                // ToString text.
                                if (ReqPairItem.RequirementItem.Value.GetType() == typeof(List<string>))
                                {
                                    foreach (var value in (List<string>)ReqPairItem.RequirementItem.Value)
                                    {
                                        var item = results.FirstOrDefault(x => x.Field<string>("CI_UniqueID") == value);
                                        // Ids not found in the OS list are left out of the display
                                        // text but kept in Value, so they are still saved.
                                        if (item != null) displayValues.Add(item.Field<string>("DisplayName"));
                                    }
                                }
                                else
                                {
                                    var item = results.FirstOrDefault(x => x.Field<string>("CI_UniqueID") == ReqPairItem.RequirementItem.Value.ToString());
                                    if (item != null) displayValues.Add(item.Field<string>("DisplayName"));
                                }

                                requirement.Value = ReqPairItem.RequirementItem.Value;
                                // Names are joined with semicolons, so matched systems named A and
                                // B show as "A;B".
                                requirement.DisplayValue = string.Join(";", displayValues);
                            }
                            else
                            {
                                requirement.Value = ReqPairItem.RequirementItem.Value.ToString();
                                requirement.DisplayValue = ReqPairItem.RequirementItem.Value.ToString();
                            }
                            break;
                    }

                    appReqList.Add(requirement);
                }

                // Clearing the source makes the grid fetch its rows again through NeedDataSource
                // on rebind. ViewState is set first so that this fetch sees the new list.
                RadGridReq.DataSource = null;

                ViewState["Requirements"] = appReqList;
                GarneRel.Core.Caching.AddCustom("ApplicationTemplateRequirements", Page.User.Identity.Name, appReqList);

                RadGridReq.Rebind();
            }
        }

        /// <summary>
        /// Collects the CI_UniqueID values of checked OS tree nodes, as set by BuildOSTree. The
        /// extra state check drops any node in CheckedNodes whose state is not fully Checked. With
        /// nothing checked, the result is an empty list.
        /// </summary>
        List<string> GetListOfOperatingSystems()
        {
            var list = new List<string>();

            foreach (RadTreeNode node in RadDropDownTreeReqValues.EmbeddedTree.CheckedNodes)
            {
                if (node.CheckState == TreeNodeCheckState.Checked)
                {
                    list.Add(node.Value);
                }

            }

            return list;
        }

        /// <summary>
        /// Rebuilds conditions for the chosen category. Conditions use the CI_ID as their value, as
        /// in PopulateRequirementCategories.
        /// </summary>
        protected void RadComboBoxReqCategories_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Resets the value input and the operators before the new conditions are known;
            // SetConditionOperator below may switch them to the OS tree. If the new category has
            // no conditions, the condition combo stays empty and the six operators remain.
            RadComboBoxReqConditions.Items.Clear();
            RadTextBoxReqSingleValue.Visible = true;
            RadDropDownTreeReqValues.Visible = false;
            RadComboBoxReqOperators.Items.Clear();
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Equals"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Not equal to"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Greater than"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Less than"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("One of"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("None of"));

            // Conditions are filtered by exact match on the category name from the event, for
            // example "Device".
            var reqlist = GlobalSettings.GlobalConditions();
            var reqItems = reqlist.Where(x => x.Category == e.Text);

            foreach (var r in reqItems)
            {
                RadComboBoxItem reqItem = RadComboBoxReqConditions.Items.FindItemByText(r.Name);

                if (reqItem == null) RadComboBoxReqConditions.Items.Add(new RadComboBoxItem(r.Name, r.CI_ID));
            }

            if (RadComboBoxReqConditions.Items.Count > 0)
                SetConditionOperator(RadComboBoxReqConditions.Items[0].Text, RadComboBoxReqConditions.Items[0].Value);
        }

        /// <summary>
        /// Rebuilding the operators drops the operator the user chose for the previous condition.
        /// </summary>
        protected void RadComboBoxReqConditions_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            SetConditionOperator(e.Text, e.Value);
        }

        /// <summary>
        /// ViewState is the only source. An empty array gives an empty grid when no requirement
        /// exists yet.
        /// </summary>
        protected void RadGridReq_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            appReqList = (List<ApplicationRequirement>)ViewState["Requirements"];
            if (appReqList != null)
                RadGridReq.DataSource = appReqList;
            else
                RadGridReq.DataSource = new string[] { };
        }

        /// <summary>
        /// Handles the "remove" command. The row's UniqueID cell is matched against the list read
        /// from the per-user cache; the first match is removed, and the list is written to
        /// ViewState and the cache. With no match, nothing changes and the grid is not rebound.
        /// Other command names are ignored.
        /// </summary>
        protected void RadGridReq_ItemCommand(object sender, GridCommandEventArgs e)
        {
            string commandName = e.CommandName;
            switch (commandName)
            {
                case "remove":
                    appReqList = (List<ApplicationRequirement>)Caching.GetCustom("ApplicationTemplateRequirements", Page.User.Identity.Name);

                    // The grid must expose a UniqueID column. Its cell text is the GUID set when
                    // the row was created.
                    var uniqueID = ((GridDataItem)e.Item)["UniqueID"].Text;
                    ApplicationRequirement itemToRemove = null;

                    foreach (var item in appReqList)
                    {
                        if (item.UniqueID == uniqueID)
                        {
                            itemToRemove = item;
                            break;
                        }
                    }

                    if (itemToRemove != null)
                    {
                        appReqList.Remove(itemToRemove);
                        ViewState["Requirements"] = appReqList;
                        Caching.AddCustom("ApplicationTemplateRequirements", Page.User.Identity.Name, appReqList);

                        RadGridReq.DataSource = null;
                        RadGridReq.Rebind();
                    }
                    break;
            }
        }

        /// <summary>
        /// Validates, then copies every control into the template and saves it. The checks run in
        /// this order: blank name, missing technology, name already used. Each failure shows a
        /// notification and returns with the dialog still open. The dialog closes only after
        /// template.Save.
        /// </summary>
        void Save()
        {
            if (RadTextBoxName.Text.Trim() == string.Empty)
            {
                gui.ShowNotification("A name for the Application Template is required.", GUI.RadAlertIconType.Error, this.Page);
                return;
            }
            else
            {
                var template = (ApplicationTemplateItem)ViewState["CurrentTemplate"];
                // Only new templates are checked for a taken name, so an existing template can be
                // renamed without this check. The name is trimmed for the lookup but stored
                // untrimmed below.
                bool nameTaken = template.Id == 0 && ApplicationTemplate.GetItem(RadTextBoxName.Text.Trim()) != null;

                // AddNew creates the stored template at once, so it is guarded by the same
                // conditions the later checks test. A new record is made only when both of those
                // checks will pass.
                if (template.Id == 0 && RadTextBoxDTTechnology.Text.Trim() != string.Empty && !nameTaken)
                {
                    template = ApplicationTemplate.AddNew(RadTextBoxName.Text);
                }
                else
                {
                    // For a new template that fails a later check, this rename is discarded by the
                    // return.
                    template.TemplateName = RadTextBoxName.Text;
                }

                if (RadTextBoxDTTechnology.Text.Trim() == string.Empty)
                {
                    gui.ShowNotification("Deployment Type is required.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }
                else
                {
                    if (nameTaken)
                    {
                        gui.ShowNotification("An Application Template with that name already exists.", GUI.RadAlertIconType.Error, this.Page);
                        return;
                    }
                    else
                    {
                        distributionPointOptions.UpdateModel(template);

                        template.TemplateName = RadTextBoxName.Text;
                        template.TemplateDescription = RadTextBoxDesc.Text;

                        // Reuses the first deployment type, which is the one LoadData showed. A
                        // template without one gets a new item created with the trimmed technology
                        // and the template id.
                        var deploymentType = template.DeploymentTypes?.FirstOrDefault();
                        if (deploymentType == null)
                        {
                            deploymentType = ApplicationDeploymentTypeTemplate.AddNew(RadTextBoxDTTechnology.Text.Trim(), template.Id);
                        }

                        // The Contains check keeps a reused type from being added twice.
                        if (!template.DeploymentTypes.Contains(deploymentType))
                            template.DeploymentTypes.Add(deploymentType);

                        deploymentType.ApplicationTemplateId = template.Id;
                        // Name and technology both come from the trimmed technology text. The
                        // App-V text "Microsoft Application Virtualization 5 " therefore becomes
                        // "Microsoft Application Virtualization 5", which matches the case below
                        // and the switch in LoadData.
                        deploymentType.DeploymentTypeName = RadTextBoxDTTechnology.Text.Trim();
                        deploymentType.DeploymentTypeTechnology = RadTextBoxDTTechnology.Text.Trim();
                        deploymentType.DeploymentTypeAdminComments = RadTextBoxDTAdminComments.Text;
                        // Stores the values of all selected language items; if none are selected,
                        // the result is an empty list.
                        deploymentType.DeploymentTypeLanguages = RadListBoxDTLanguages.SelectedItems.Select(t => t.Value).ToList();

                        // A technology text not listed here saves only the general fields, with no
                        // requirements.
                        switch (deploymentType.DeploymentTypeTechnology)
                        {
                            case "Windows Installer":
                                deploymentType.DeploymentTypePersistContent = CheckBoxDTMSIPersistContent.Checked;
                                deploymentType.DeploymentTypeAllowBranchCache = CheckBoxDTMSIAllowBranchCache.Checked;
                                deploymentType.DeploymentTypeAllowFallback = CheckBoxDTMSIAllowFallBackSource.Checked;
                                // int.Parse needs an integer SelectedValue; an empty or
                                // non-numeric selection throws FormatException.
                                deploymentType.DeploymentTypeSlowNetworkOption = int.Parse(RadComboBoxDTMSISlowNetworkOptions.SelectedValue);
                                deploymentType.DeploymentTypeInstallProgram = RadTextBoxInstallProgram.Text;
                                deploymentType.DeploymentTypeInstallStartIn = RadTextBoxInstallStartIn.Text;
                                deploymentType.DeploymentTypeUninstallProgram = RadTextBoxUninstallProgram.Text;
                                deploymentType.DeploymentTypeUninstallStartIn = RadTextBoxUninstallStartIn.Text;
                                deploymentType.DeploymentTypeAlwaysRun32bit = CheckBoxDTRunAs32Bit.Checked;
                                deploymentType.DeploymentTypeInstallationBehavior = int.Parse(RadComboBoxInstallBehaviour.SelectedValue);
                                deploymentType.DeploymentTypeLogonRequirement = int.Parse(RadComboBoxLogonRequirement.SelectedValue);
                                deploymentType.DeploymentTypeProgramVisibility = int.Parse(RadComboBoxInstallationProgramVisibility.SelectedValue);
                                deploymentType.DeploymentTypeAllowUserInteract = CheckBoxDTAllowInteract.Checked;
                                // A blank box means 0; otherwise the text is parsed, for example
                                // "90" → 90.
                                deploymentType.DeploymentTypeMaxRunTimeMinutes = !string.IsNullOrEmpty(RadNumericTextBoxDTMaxRuntime.Text) ? int.Parse(RadNumericTextBoxDTMaxRuntime.Text) : 0;
                                deploymentType.DeploymentTypeEstimatedRunTimeMinutes = string.IsNullOrEmpty(RadNumericTextBoxDTEstimatedInstallationTime.Text) ? 0 : int.Parse(RadNumericTextBoxDTEstimatedInstallationTime.Text);
                                deploymentType.DeploymentTypeEnforcementBehavior = int.Parse(RadComboBoxDTEnforceBehavior.SelectedValue);
                                // Requirements come from ViewState, so the rows present when
                                // Finish is pressed are the ones saved.
                                deploymentType.DeploymentTypeRequirements = BuildApplicationRequirements();
                                break;
                            case "Script Installer":
                                deploymentType.DeploymentTypePersistContent = CheckBoxDTScriptPersistContent.Checked;
                                deploymentType.DeploymentTypeAllowBranchCache = CheckBoxDTScriptAllowBranchCache.Checked;
                                deploymentType.DeploymentTypeAllowFallback = CheckBoxDTScriptAllowFallBackSource.Checked;
                                deploymentType.DeploymentTypeSlowNetworkOption = int.Parse(RadComboBoxDTScriptSlowNetworkOptions.SelectedValue);
                                deploymentType.DeploymentTypeInstallProgram = RadTextBoxInstallProgram.Text;
                                deploymentType.DeploymentTypeInstallStartIn = RadTextBoxInstallStartIn.Text;
                                deploymentType.DeploymentTypeUninstallProgram = RadTextBoxUninstallProgram.Text;
                                deploymentType.DeploymentTypeUninstallStartIn = RadTextBoxUninstallStartIn.Text;
                                deploymentType.DeploymentTypeAlwaysRun32bit = CheckBoxDTRunAs32Bit.Checked;
                                deploymentType.DeploymentTypeInstallationBehavior = int.Parse(RadComboBoxInstallBehaviour.SelectedValue);
                                deploymentType.DeploymentTypeLogonRequirement = int.Parse(RadComboBoxLogonRequirement.SelectedValue);
                                deploymentType.DeploymentTypeProgramVisibility = int.Parse(RadComboBoxInstallationProgramVisibility.SelectedValue);
                                deploymentType.DeploymentTypeAllowUserInteract = CheckBoxDTAllowInteract.Checked;
                                deploymentType.DeploymentTypeMaxRunTimeMinutes = !string.IsNullOrEmpty(RadNumericTextBoxDTMaxRuntime.Text) ? int.Parse(RadNumericTextBoxDTMaxRuntime.Text) : 0;
                                deploymentType.DeploymentTypeEstimatedRunTimeMinutes = string.IsNullOrEmpty(RadNumericTextBoxDTEstimatedInstallationTime.Text) ? 0 : int.Parse(RadNumericTextBoxDTEstimatedInstallationTime.Text);
                                deploymentType.DeploymentTypeEnforcementBehavior = int.Parse(RadComboBoxDTEnforceBehavior.SelectedValue);
                                deploymentType.DeploymentTypeRequirements = BuildApplicationRequirements();
                                break;
                            case "Microsoft Application Virtualization 5":
                                deploymentType.DeploymentTypePersistContent = CheckBoxDTAppv5PersistContent.Checked;
                                deploymentType.DeploymentTypeAllowBranchCache = CheckBoxDTAppv5PeerCaching.Checked;
                                deploymentType.DeploymentTypeSlowNetworkOption = int.Parse(RadComboBoxDTAppv5SlowDeploymentOptions.SelectedValue);
                                deploymentType.DeploymentTypeAllowFallback = CheckBoxDTAppv5AllowFallBackSource.Checked;

                                deploymentType.DeploymentTypeRequirements = BuildApplicationRequirements();
                                break;
                            case "Web Application":
                                // Web applications keep only requirements.
                                deploymentType.DeploymentTypeRequirements = BuildApplicationRequirements();
                                break;
                        }

                        template.Save();

                        GUI.CloseRadWindow(this.Page);
                    }
                }
            }
        }

        private void ReadApplicationRequirements(ApplicationDeploymentTypeTemplateItem deploymentType)
        {
            if (appReqList == null) appReqList = new List<ApplicationRequirement>();

            deploymentType.DeploymentTypeRequirements?.ForEach(r =>
            {
                ApplicationRequirement request = new ApplicationRequirement();

                request.CI_ID = r.RequirementItem.CI_ID;
                request.Category = r.RequirementItem.Category;
                request.Operator = r.OperatorType;
                request.Value = r.RequirementItem.Value;
                request.RequirementType = r.RequirementItem.Name;

                appReqList.Add(request);
            });

            GarneRel.Core.Caching.AddCustom("ApplicationTemplateRequirements", Page.User.Identity.Name, appReqList);

            RadGridReq.DataSource = null;
            RadGridReq.Rebind();
        }

        /// <summary>
        /// Maps each grid row to a RequirementPair whose condition item carries the category,
        /// CI_ID, name and stored value unchanged. The value is a byte string for memory and disk,
        /// a MHz string for CPU speed and a List&lt;string&gt; for OS. UniqueID and DisplayValue
        /// are dropped, since LoadRequirements rebuilds both. With no rows in ViewState it returns
        /// an empty list, never null.
        /// </summary>
        private List<RequirementPair> BuildApplicationRequirements()
        {
            List<RequirementPair> configMgrRequirements = new List<RequirementPair>();

            if (ViewState["Requirements"] != null)
            {
                appReqList = ViewState["Requirements"] as List<ApplicationRequirement>;

                appReqList.ForEach(requirement =>
                {
                    var req = new RequirementPair();
                    var reqItem = new GlobalCondtionItem();
                    req.OperatorType = requirement.Operator;
                    reqItem.Category = requirement.Category;
                    reqItem.CI_ID = requirement.CI_ID;
                    reqItem.Value = requirement.Value;
                    reqItem.Name = requirement.RequirementType;
                    req.RequirementItem = reqItem;

                    configMgrRequirements.Add(req);
                });
            }

            return configMgrRequirements;
        }

        /// <summary>
        /// Finish only saves; Save closes the dialog when it succeeds.
        /// </summary>
        protected void RadWizardPubWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Closes without saving; rows already added stay in the per-user cache.
        /// </summary>
        protected void RadWizardPubWizard_CancelButtonClick(object sender, WizardEventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        /// <summary>
        /// Records in session that the device limiting button opened the browser, then opens the
        /// folder browser with device collections on and software and user collections off in its
        /// query string.
        /// </summary>
        protected void RadButtonBrowseDevLimit_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderCaller"] = "DevLimit";
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=true&usercollections=false", 470, 480, "Browse Device Limiting Collection", true, this.Page);
        }

        protected void RadButtonDPSchedule_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the visible tabs whenever the user picks a different technology.
        /// </summary>
        protected void RadComboBoxDTs_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            DeploymentTypeChanged();
        }

        /// <summary>
        /// Hides every tab except "general" and every page view except RadPageViewDTGeneral. It
        /// then shows the ones for the chosen combo value and writes the technology text that Save
        /// relies on. "msi" and "script" show programs, user experience and requirements; "appv5"
        /// shows its content page view and requirements; "webapp" shows requirements only. Any
        /// other value leaves only the general page.
        /// </summary>
        void DeploymentTypeChanged()
        {
            foreach (RadTab tab in RadTabStripDeploymentType.Tabs)
            {
                if (tab.Value != "general") tab.Visible = false;
            }

            foreach (RadPageView pageView in RadMultiPageDeploymentType.PageViews)
            {
                if (pageView.ID != "RadPageViewDTGeneral") pageView.Visible = false;
            }

            switch (RadComboBoxDTs.SelectedValue)
            {
                case "msi":
                    PrepareRequirementTab();
                    RadTextBoxDTTechnology.Text = "Windows Installer";
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewDTPrograms").Visible = true;
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewDTUserExperience").Visible = true;
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewRequirements").Visible = true;
                    // Each tab value used here must exist in the tab strip, because the result of
                    // FirstOrDefault is used without a null check.
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "programs").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "ux").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "requirements").Visible = true;

                    break;
                case "script":
                    RadTextBoxDTTechnology.Text = "Script Installer";
                    PrepareRequirementTab();
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewDTPrograms").Visible = true;
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewDTUserExperience").Visible = true;
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewRequirements").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "programs").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "ux").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "requirements").Visible = true;
                    break;
                case "appv5":
                    PrepareRequirementTab();
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewDTContentAppv5").Visible = true;
                    // The trailing space is removed by the Trim in Save and in LoadData, so it
                    // does not reach the stored technology.
                    RadTextBoxDTTechnology.Text = "Microsoft Application Virtualization 5 ";
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewRequirements").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "requirements").Visible = true;
                    break;
                case "webapp":
                    PrepareRequirementTab();
                    RadTextBoxDTTechnology.Text = "Web Application";
                    RadMultiPageDeploymentType.FindPageViewByID("RadPageViewRequirements").Visible = true;
                    RadTabStripDeploymentType.Tabs.AsEnumerable().FirstOrDefault(x => x.Value == "requirements").Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Rebinds the grid and fills the category and condition combos only when the category
        /// combo is empty. It then sets the operators and value input for the selected condition.
        /// This needs a selected condition item, because SelectedItem is read without a null check.
        /// </summary>
        void PrepareRequirementTab()
        {
            RadGridReq.Rebind();

            if (RadComboBoxReqCategories.Items.Count == 0) PopulateRequirementCategories();

            RadComboBoxReqOperators.Items.Clear();
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Equals"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Not equal to"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Greater than"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("Less than"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("One of"));
            RadComboBoxReqOperators.Items.Add(new RadComboBoxItem("None of"));

            // SetConditionOperator clears and refills the operator list itself, and may replace
            // the six operators above with the two OS ones.
            SetConditionOperator(RadComboBoxReqConditions.SelectedItem.Text, RadComboBoxReqConditions.SelectedItem.Value);
        }

        protected void CheckBoxAddDeployments_CheckedChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Marked Serializable because lists of these rows are kept in ViewState. Value is an
        /// object: a string for most conditions and a List&lt;string&gt; of CI_UniqueIDs for
        /// "Operating system". UniqueID is only a grid key and DisplayValue is only grid text;
        /// neither is saved.
        /// </summary>
        [Serializable]
        class ApplicationRequirement
        {
            public string UniqueID { get; set; }
            public string CI_ID { get; set; }
            public string Category { get; set; }
            public string RequirementType { get; set; }
            public string Operator { get; set; }
            public object Value { get; set; }
            public string DisplayValue { get; set; }
        }

        /// <summary>
        /// Selects the language item whose value equals lang; an unknown value leaves the list
        /// unchanged.
        /// </summary>
        private void ApplyLanguages(string lang)
        {
            RadListBoxItem listLangs = RadListBoxDTLanguages.FindItemByValue(lang);
            if (listLangs != null) listLangs.Selected = true;
        }
    }
}
