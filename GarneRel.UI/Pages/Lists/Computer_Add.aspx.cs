/*
 * Drives the dialog that registers a new computer. On the first load it fills the template, site,
 * OU and MDT role lists. The selected naming template then presets the name, site, OS collection,
 * OU and roles. The OK button validates the form and may first send the user to a package variable
 * form, tracked by a session flag keyed by the computer name. Otherwise it starts the computer
 * creation on a background thread. ViewState keeps the user list, the filtered role table and the
 * device collections between postbacks, and RevokeControls must run before any other member
 * touches the private control fields.
 */
using GarneRel.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telerik.Web.UI;
using System.DirectoryServices.AccountManagement;
using System.Web.UI.WebControls;
using System.Threading;
using GarneRel.ConfigMgr;
using System.DirectoryServices;
using System.Diagnostics;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Lists
{
    using Settings = GarneRel.Core.Settings;
    /// <summary>
    /// Code-behind for the add-computer dialog. Private control fields are found at run time by
    /// RevokeControls, while protected fields are matched to markup controls by ID.
    /// </summary>
    public class Computer_Add : GarneRel.Core.UI.BaseDialog
    {
        private string primaryUser;
        /// <summary>
        /// These controls sit inside the multipage's page views, so they are not assigned
        /// automatically and stay null until RevokeControls looks each one up by ID.
        /// </summary>
        private RadComboBox RadComboBoxTemplate;
        private RadTextBox RadTextBoxName;
        private Image ImageLocked;
        private RadToolTip RadToolTipLocked;
        private RadioButtonList RadioButtonListIDType;
        private RadMaskedTextBox RadTextBoxMAC;
        private RadMaskedTextBox RadMaskedTextUUID;
        private RadComboBox RadComboBoxOS;
        private RadListBox RadListBoxRoles;
        private RadListBox RadListBoxSelectedRoles;
        private RadListBox RadListBoxQOMDTRoles;
        private RadComboBox RadComboBoxOU;
        private RadComboBox RadComboxBoxSites;
        private CheckBox CheckBoxUSMT;
        private RadSearchBox RadSearchBoxAvailable;
        private RadSearchBox RadSearchBoxPrimaryUser;
        protected RadScriptBlock ScriptBlock;
        protected RadTabStrip RadTabStrip1;
        protected RadAjaxPanel RadAjaxPanelGeneral;
        protected RadMultiPage RadMultiPageAddComputer;
        protected RadPageView RadPageViewGeneral;
        protected Label LabelTemplateDesc;
        protected Label LabelNameDesc;
        protected Label LabelMACBiosDesc;
        protected Label LabelQONameDesc;
        protected Label LabelQOName;
        protected Label LabelQOOSDesc;
        protected Label LabelQOOS;
        protected System.Web.UI.HtmlControls.HtmlTableRow trSite;
        protected Label LabelQOSiteDesc;
        protected Label LabelQOSite;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPrimaryUser;
        protected Label LabelQOUDADesc;
        protected Label LabelQOUDA;
        protected System.Web.UI.HtmlControls.HtmlTableRow trQOOU;
        protected Label LabelQOOUDesc;
        protected Label LabelQOOU;
        protected System.Web.UI.HtmlControls.HtmlTableRow trMDTRoles;
        protected Label LabelQORoles;
        protected RadPageView RadPageViewOS;
        protected Label LabelOS;
        protected Label LabelPrimaryUserDesc;
        protected Label LabelSitesDesc;
        protected RadPageView RadPageViewMDT;
        protected Label LabelOUDesc;
        protected RadButton RadButtonBrowseOU;
        protected Label LabelMDTRolesDesc;
        protected Label LabelSelectedRoles;
        protected RadPanelBar RadPanelBarComputer;
        protected CheckBox CheckBoxKeepOpen;
        protected RadButton RadButtonOK;
        protected RadButton RadButtonCancel;
        /// <summary>
        /// Overwritten by PopulateMDTRoles, PopulateOUs and PopulateTemplates, so it holds
        /// whichever system class item was looked up last.
        /// </summary>
        private SystemClassItem scItem = null;
        /// <summary>
        /// Maps security group IDs to names. Only the keys are used, as the group argument of the
        /// per-instance permission lookups in PopulateOUs and PopulateTemplates.
        /// </summary>
        private Dictionary<int, string> securityGroups = null;

        /// <summary>
        /// Runs on every request. The form is set up only on the first load, and the user and
        /// search box data are rebound on every pass.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A new page object is built for each request, so this field is null at the start of
            // every load and the controls are looked up again each time.
            if (RadComboBoxTemplate == null)
            {
                RevokeControls();
            }

            // A client postback carrying the argument "adbrowser" only opens the AD browser window
            // and skips the rest of the form setup for that request.
            string postArg = Request["__EVENTARGUMENT"];
            if ((postArg != null) && (postArg == "adbrowser"))
            {
                gui.OpenRadWindow("/pages/settings/ADBrowser.aspx?", 450, 570, "AD Browser", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, true, false, "closeRadwindowAdbrowser", this.Page);
            }
            else
            {
                // On postbacks the list items and selections come back from ViewState, so the data
                // sources are queried again only on the first load.
                if (!IsPostBack)
                {
                    //Disable USMT checkbox if not enabled
                    CheckBoxUSMT.Visible = Settings.MDT_EnableUSMT;

                    //Populate main lists
                    PopulateTemplates();
                    // Templates and sites must be bound before LoadTemplateData, because it reads
                    // the selected template and matches its site server against these items.
                    PopulateSites();
                    // The OU combo box is filled only when MDT is enabled. Later code that reads
                    // its selection depends on that same setting.
                    if(GarneRel.Core.Settings.MDT_Enabled) PopulateOUs();
                    // On the first load the role list box is empty, so this call fills the roles
                    // and stores them in ViewState before LoadSearchBox reads them below.
                    LoadTemplateData();
                }

                // Runs after the first-load setup so that the role table saved by PopulateMDTRoles
                // is already in ViewState when the search box binds to it.
                LoadSearchBox();

                //Populate Primary User
                PopulateUsers();

                // The flag is keyed by the current name text. For a name "PC01" the key is
                // "PC01_PackageVariablesSet". RadButtonOK_Click calls ToString on this entry, so
                // it must exist before the OK button is handled.
                if (Session[RadTextBoxName.Text + "_PackageVariablesSet"] == null) Session[RadTextBoxName.Text + "_PackageVariablesSet"] = "false";
            }
        }

        /// <summary>
        /// Only registers a startup script, so the collection window opens on the client once the
        /// page has loaded after this postback.
        /// </summary>
        protected void RadButtonBrowseCollection_Click(Object sender, EventArgs e)
        {
            // The script waits for the client application load event before calling
            // showRadwindowCollections, so the function runs after the page's client scripts
            // exist.
            string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadwindowCollections);</script>";

            ClientScript.RegisterStartupScript(this.GetType(), "showRadwindowCollections", script);
        }

        /// <summary>
        /// Each cast throws if the control found has a different type. A control missing from its
        /// page view leaves its field null.
        /// </summary>
        private void RevokeControls()
        {
            RadTextBoxName = (RadTextBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadTextBoxName");
            RadComboBoxTemplate = (RadComboBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadComboBoxTemplate");
            ImageLocked = (Image)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("ImageLocked");
            RadToolTipLocked = (RadToolTip)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadToolTipLocked");
            RadioButtonListIDType = (RadioButtonList)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadioButtonListIDType");
            RadTextBoxMAC = (RadMaskedTextBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadTextBoxMAC");
            RadMaskedTextUUID = (RadMaskedTextBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadMaskedTextUUID");
            RadListBoxQOMDTRoles = (RadListBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewGeneral").FindControl("RadListBoxQOMDTRoles");
            RadComboBoxOS = (RadComboBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewOS").FindControl("RadComboBoxOS");
            RadSearchBoxPrimaryUser = (RadSearchBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewOS").FindControl("RadSearchBoxPrimaryUser");
            RadComboxBoxSites = (RadComboBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewOS").FindControl("RadComboxBoxSites");
            RadComboBoxOU = (RadComboBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewMDT").FindControl("RadComboBoxOU");
            RadListBoxRoles = (RadListBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewMDT").FindControl("RadListBoxRoles");
            RadListBoxSelectedRoles = (RadListBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewMDT").FindControl("RadListBoxSelectedRoles");
            RadSearchBoxAvailable = (RadSearchBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewMDT").FindControl("RadSearchBoxAvailable");
            CheckBoxUSMT = (CheckBox)RadMultiPageAddComputer.FindPageViewByID("RadPageViewMDT").FindControl("CheckBoxUSMT");

            // With MDT disabled, the MDT tab and the quick-overview rows for roles and OU are
            // hidden, which matches the MDT checks elsewhere that skip OU and role handling.
            if (!Settings.MDT_Enabled)
            {
                //Disable MDT features
                var tab = RadTabStrip1.Tabs.FirstOrDefault(x => x.Value == "mdt");
                if (tab != null) tab.Visible = false;

                trMDTRoles.Visible = false;
                trQOOU.Visible = false;
            }
        }

        /// <summary>
        /// The item value is the site server name and the text is the site code. Disabled servers
        /// are hidden rather than removed, so they still count in Items.Count below.
        /// </summary>
        private void PopulateSites()
        {
            RadComboxBoxSites.DataSource = ConfigMgr.Query.GetSites();
            RadComboxBoxSites.DataValueField = "ServerName";
            RadComboxBoxSites.DataTextField = "SiteCode";
            RadComboxBoxSites.DataBind();

            // Matching compares the server name in each item value with the entries in
            // Settings.DisabledSiteServers.
            foreach (RadComboBoxItem rci in RadComboxBoxSites.Items)
            {
                if (Settings.DisabledSiteServers.Contains(rci.Value)) rci.Visible = false;
            }

            //If only one site server is registered. Select it.
            if (RadComboxBoxSites.Items.Count == 1)
            {
                RadComboxBoxSites.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The portal user list is fetched once and kept in ViewState, so later postbacks rebind
        /// from the stored list without calling PortalUserList again.
        /// </summary>
        private void PopulateUsers()
        {
            if (this.ViewState["Users"] == null)
            {
                this.ViewState["Users"] = GlobalSettings.PortalUserList();
            }

            // Items show the user's unique name, and their values carry the user ID.
            RadSearchBoxPrimaryUser.DataSource = (IList<UserItem>)this.ViewState["Users"];
            RadSearchBoxPrimaryUser.DataTextField = UserItem.Field.UniqueName.ToString();
            RadSearchBoxPrimaryUser.DataValueField = UserItem.Field.ID.ToString();
            RadSearchBoxPrimaryUser.DataBind();
        }

        /// <summary>
        /// Fills the OS combo box with collection ID to name pairs, taken from collections that
        /// have an OSD task sequence. In the shown code it is called only from LoadTemplateData.
        /// </summary>
        private void PopulateOSDCollections()
        {
            Dictionary<string, string> Collections = new Dictionary<string, string>();

            // The query can return several rows per collection. Grouping by CollectionID and
            // keeping the first row of each group leaves one row per ID, so Dictionary.Add below
            // never meets a duplicate key.
            var query = from row in ConfigMgr.Query.GetCollectionsWithOSDTS().AsEnumerable()
                        group row by row.Field<string>("CollectionID") into g
                        select g.First();

            foreach (DataRow dr in query)
            {
                // With RBAC on, a collection is kept only if its numeric CollID is among the
                // user's RBAC collections. For example, CollID 42 is kept only when
                // RBACCollections contains 42.
                if (Settings.ConfigMgr_UseRBAC)
                {
                    if (GlobalSettings.RBACCollections().Contains(dr.Field<int>("CollID")))
                    {
                        Collections.Add(dr.Field<string>("CollectionID"), dr.Field<string>("CollectionName"));
                    }
                }
                else
                {
                    Collections.Add(dr.Field<string>("CollectionID"), dr.Field<string>("CollectionName"));
                }
            }

            RadComboBoxOS.DataSource = Collections;
            RadComboBoxOS.DataValueField = "Key";
            RadComboBoxOS.DataTextField = "Value";
            RadComboBoxOS.DataBind();

            // An empty list shows the message in place of a blank box. This happens when RBAC
            // filtering or the query leaves no collections.
            if(RadComboBoxOS.Items.Count == 0) RadComboBoxOS.EmptyMessage = "No collections available";
        }

        /// <summary>
        /// Builds the list of MDT roles this user may pick. It uses a per-user cached table when
        /// one exists. Otherwise it filters the full role table by admin status, class permission,
        /// assigned roles and ownership. The result is bound to the available list and saved in
        /// ViewState for searching.
        /// </summary>
        private void PopulateMDTRoles()
        {
            DataTable roles = null;

            // The cache entry is keyed by "MDTRoles" and the user name. A hit skips every
            // permission check below, so the cached table is used as it is.
            object cacheVal = Caching.GetCustom("MDTRoles", this.Page.User.Identity.Name);

            if (cacheVal != null)
            {
                roles = cacheVal as DataTable;
            }
            else
            {
                // Read once before the loop so the admin check is not repeated for every role.
                bool isSuperAdmin = IsSystemAdmin;

                scItem = SystemClass.GetItem("mdtroles");
                bool hasResourcePermission = this.HasClassPermission(scItem.Id, Security.PermissionType.view);

                Logging.AddNew(LogType.System, "Getting MDT Roles.", LogLevel.Debug);

                // A role table already in ViewState is filtered again rather than fetched from MDT
                // again.
                if (this.ViewState["Roles"] != null)
                {
                    roles = (DataTable)this.ViewState["Roles"];
                }
                else
                {
                    roles = MDT.Query.GetRoles();
                }

                Logging.AddNew(LogType.System, "Got " + roles.Rows.Count.ToString() + " MDT Roles.", LogLevel.Debug);

                Logging.AddNew(LogType.System, "Getting MDT Role owners.", LogLevel.Debug);

                //Get all owner roles for user
                DataTable ownerRoles = MDT.UserToRole.GetOwnerRoles(this.User.Identity.Name);

                //Sort based on MDT roles
                DataView dv = new DataView(roles);
                // The sorted copy is taken before the table is cleared below. Role rows are then
                // added back in alphabetical order while the original table keeps its columns.
                dv.Sort = "Role";
                DataTable dtSorted = dv.ToTable();

                // The Owner column is added when missing so the table's schema includes it. Rows
                // rebuilt below leave it empty.
                if (!roles.Columns.Contains("Owner"))
                {
                    roles.Columns.Add("Owner");
                }

                // Clearing removes every row but keeps the columns, and dtSorted still holds the
                // data the loop reads.
                roles.Rows.Clear();
                // Enumerated once per role in the loop below to test whether the user owns that
                // role.
                var roles_ownerRoles_rows = ownerRoles.AsEnumerable();//Linq representation of Rows[]

                Stopwatch sw = new Stopwatch();
                sw.Start();

                foreach (DataRow dr in dtSorted.Rows)
                {
                    // The ID column is parsed through its string form, so a non-numeric ID throws
                    // here.
                    int itemID = int.Parse(dr["ID"].ToString());

                    // A role is kept when any one test passes. For a user without admin or class
                    // permission, role 7 is kept if UserMDTRoles contains 7 or if an owner row has
                    // RoleID "7". The owner match compares strings, not numbers.
                    if (isSuperAdmin || hasResourcePermission || GlobalSettings.UserMDTRoles().Contains(itemID) || roles_ownerRoles_rows.Any(ro => ro["RoleID"].ToString() == itemID.ToString()))
                    {
                        // Only ID and Role are copied into the new row.
                        DataRow roleRow = roles.NewRow();

                        roleRow["ID"] = dr["ID"];
                        roleRow["Role"] = dr["Role"];

                        roles.Rows.Add(roleRow);
                    }
                }

                // Accepting changes marks the rebuilt rows as unchanged before the table is bound
                // and stored.
                roles.AcceptChanges();

                sw.Stop();
                var roleElapsed = sw.ElapsedMilliseconds;
            }

            // Both lists are cleared so that a rebind on template change does not leave old
            // available or selected items behind.
            RadListBoxRoles.Items.Clear();
            RadListBoxSelectedRoles.Items.Clear();

            RadListBoxRoles.DataSource = roles;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();

            // Stored for LoadSearchBox and RadSearchBoxAvailable_Search, which both read "Roles"
            // from ViewState.
            this.ViewState["Roles"] = roles;
        }

        /// <summary>
        /// Binds the role search box on each request when roles exist. It also builds, once, a name
        /// to collection ID map of device collections the user may see and keeps it in ViewState.
        /// </summary>
        private void LoadSearchBox()
        {
            if (this.ViewState["Roles"] != null)
            {
                RadSearchBoxAvailable.DataSource = (DataTable)this.ViewState["Roles"];
                RadSearchBoxAvailable.DataTextField = "Role";
                RadSearchBoxAvailable.DataValueField = "ID";
                RadSearchBoxAvailable.DataBind();
            }

            if (this.ViewState["DeviceCollections"] == null)
            {
                Dictionary<string, string> deviceCollections = new Dictionary<string, string>();
                DataTable collections = ConfigMgr.Query.GetCollections();

                foreach (DataRow dr in collections.Rows)
                {
                    // A collection must pass the RBAC check and have CollectionType "2" to be
                    // kept. Unlike PopulateOSDCollections, this filter applies whether or not
                    // Settings.ConfigMgr_UseRBAC is set.
                    if (GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollID"].ToString())))
                    {
                        if (dr["CollectionType"].ToString() == "2")
                        {
                            // The map is keyed by collection name, so when two collections share a
                            // name only the first one read is kept.
                            if (!deviceCollections.ContainsKey(dr["Name"].ToString())) deviceCollections.Add(dr["Name"].ToString(), dr["CollectionID"].ToString());
                        }
                    }
                }

                this.ViewState["DeviceCollections"] = deviceCollections;
            }
        }

        /// <summary>
        /// Binds all OUs and then applies permissions. A user with view rights on the OU class gets
        /// a "Select an OU" placeholder with value "-1". Any other user sees only the OUs that one
        /// of their security groups may view. The two permission expressions below have the same
        /// value, so the placeholder and the per-item filtering never both happen.
        /// </summary>
        private void PopulateOUs()
        {
            SystemClassItem ouClassItem = null;

            //Handle rights
            ouClassItem = SystemClass.GetItem("settings/ou");
            bool hasResourceReadPermission = (this.HasClassPermission(ouClassItem.Id, Security.PermissionType.view) || this.IsSystemAdmin);

            RadComboBoxOU.DataSource = OrganizationalUnits.GetAll();
            RadComboBoxOU.DataValueField = "Id";
            RadComboBoxOU.DataTextField = "Name";
            RadComboBoxOU.DataBind();
            // This early selection is replaced when the placeholder is inserted at index 0 and
            // selected at the end.
            if (RadComboBoxOU.Items.Count > 0) RadComboBoxOU.Items[0].Selected = true;
            if (hasResourceReadPermission)
            {
                // ValidateInput rejects "-1", so a user who leaves the placeholder selected must
                // still choose a real OU.
                RadComboBoxOU.Items.Insert(0, new RadComboBoxItem("Select an OU", "-1"));
            }

            bool hasResourcePermission = (IsSystemAdmin || this.HasClassPermission(ouClassItem.Id, Security.PermissionType.view));

            if (!hasResourcePermission)
            {
                securityGroups = GlobalSettings.UserSecurityGroups();

                scItem = SystemClass.GetItem("settings/ou");

                List<RadComboBoxItem> itemsToRemove = new List<RadComboBoxItem>();

                foreach (RadComboBoxItem rci in RadComboBoxOU.Items)
                {
                    int instanceId = 0;
                    // Items whose value is not an integer are never marked for removal.
                    if (int.TryParse(rci.Value, out instanceId))
                    {
                        bool remove = true;
                        // An OU stays if any one of the user's groups has an instance permission
                        // whose mask contains every bit of the view flag. Finding the first such
                        // group stops the search.
                        foreach (KeyValuePair<int, string> group in securityGroups)
                        {
                            SecurityInstancePermissionItem sipi = SecurityInstancePermission.GetItem(scItem.Id, instanceId.ToString(), group.Key);

                            if (sipi != null)
                            {
                                if (!IsSystemAdmin) //Super-admin always has permission to everything
                                {
                                    int permissionMask = sipi.Permissions;
                                    {
                                        Security.PermissionType permissionType = Security.PermissionType.view;

                                        if ((permissionMask & (int)permissionType) == (int)permissionType)
                                        {
                                            remove = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Items are collected first and removed after the loop, because removing
                        // from a collection while enumerating it throws.
                        if (remove) itemsToRemove.Add(rci);
                    }
                }

                foreach (RadComboBoxItem rci in itemsToRemove)
                {
                    RadComboBoxOU.Items.Remove(rci);
                }
            }

            // Selects either the placeholder or the first OU the user may view. An empty list is
            // left without a selection.
            if (RadComboBoxOU.Items.Count > 0)
            {
                RadComboBoxOU.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Binds all OSD templates and then hides the ones the user may not view, using the same
        /// per-group instance permission test as PopulateOUs but without a placeholder. The first
        /// remaining template is selected, and LoadTemplateData reads that selection.
        /// </summary>
        private void PopulateTemplates()
        {
            RadComboBoxTemplate.Items.Clear();

            RadComboBoxTemplate.DataSource = OSDTemplate.GetAll();
            RadComboBoxTemplate.DataValueField = "ID";
            RadComboBoxTemplate.DataTextField = "Name";
            RadComboBoxTemplate.DataBind();

            // The class ID used for the class-level check comes from Library.GetSystemClassID,
            // while the instance checks below use the Id of the item from SystemClass.GetItem for
            // the same class name.
            int itemClass = Library.GetSystemClassID("settings/namingtemplates");
            bool hasResourceReadPermission = (IsSystemAdmin || HasClassPermission(itemClass, Security.PermissionType.view));

            //Handle deny functionality within per application security framework
            if (!hasResourceReadPermission)
            {
                securityGroups = GlobalSettings.UserSecurityGroups();

                scItem = SystemClass.GetItem("settings/namingtemplates");

                List<RadComboBoxItem> itemsToRemove = new List<RadComboBoxItem>();

                foreach (RadComboBoxItem rci in RadComboBoxTemplate.Items)
                {
                    int instanceId = 0;
                    if (int.TryParse(rci.Value, out instanceId))
                    {
                        bool remove = true;
                        // A template is kept as soon as one group grants the view bits on it. A
                        // user with no groups loses every template with a numeric ID.
                        foreach (KeyValuePair<int, string> group in securityGroups)
                        {
                            SecurityInstancePermissionItem sipi = SecurityInstancePermission.GetItem(scItem.Id, instanceId.ToString(), group.Key);

                            if (sipi != null)
                            {
                                if (!IsSystemAdmin) //Super-admin always has permission to everything
                                {
                                    int permissionMask = sipi.Permissions;
                                    {
                                        Security.PermissionType permissionType = Security.PermissionType.view;

                                        if ((permissionMask & (int)permissionType) == (int)permissionType)
                                        {
                                            remove = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (remove) itemsToRemove.Add(rci);
                    }
                }

                foreach (RadComboBoxItem rci in itemsToRemove)
                {
                    RadComboBoxTemplate.Items.Remove(rci);
                }
            }

            if (RadComboBoxTemplate.Items.Count > 0)
            {
                RadComboBoxTemplate.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Resets the name and selection controls and then applies the selected template's site,
        /// collection, OU, roles and generated name. It runs on the first load, on template change
        /// and after a computer is created with the dialog kept open.
        /// </summary>
        private void LoadTemplateData()
        {
            // An empty available list means roles were never loaded, so they are fetched.
            // Otherwise the selected roles are copied back into the available list.
            if (RadListBoxRoles.Items.Count == 0)
            {
                if(GarneRel.Core.Settings.MDT_Enabled) PopulateMDTRoles();
            }
            else
            {
                //Restore lists from defaults
                ResetLists();
            }

            // The name box is unlocked and cleared first, so a template without a naming pattern
            // leaves it editable and empty.
            RadTextBoxName.Text = "";
            RadTextBoxName.Enabled = true;
            RadTextBoxName.ReadOnly = false;
            RadTextBoxName.ForeColor = System.Drawing.Color.Black;
            ImageLocked.Visible = false;
            RadComboxBoxSites.Enabled = true;
            RadComboBoxOS.Enabled = true;
            if(GarneRel.Core.Settings.MDT_Enabled) RadComboBoxOU.Enabled = true;

            //Check if there is a template to load
            if (RadComboBoxTemplate.Items.Count == 0) return;

            int templateId = 0;
            // A selected value that is not an integer skips all template handling.
            if (int.TryParse(RadComboBoxTemplate.SelectedValue, out templateId))
            {
                OSDTemplateItem templateItem = OSDTemplate.GetItem(templateId);

                if (templateItem == null)
                {
                    gui.SetFocus(RadTextBoxName);
                }
                else
                {
                    // A pattern containing a colon locks the name box, and the name comes from the
                    // generator below. A pattern without one is used as the literal name and shown
                    // in the quick overview.
                    if (templateItem.NamingTemplate.Contains(":"))
                    {
                        RadTextBoxName.ReadOnly = true;
                        RadTextBoxName.Enabled = false;
                        RadTextBoxName.ForeColor = System.Drawing.Color.Gray;
                        ImageLocked.Visible = true;
                    }
                    else
                    {
                        RadTextBoxName.Text = templateItem.NamingTemplate;
                        LabelQOName.Text = templateItem.NamingTemplate;

                        gui.SetFocus(RadTextBoxName);
                    }

                    string siteServerName = templateItem.SiteServerName;
                    string collectionId = templateItem.CollectionID;
                    string ou = templateItem.OUPath;
                    IList<int> roles = templateItem.MDTRoles;

                    // The site list is rebound with the previous selection and client changes
                    // dropped, then the item whose server name equals the template's site server
                    // is selected.
                    RadComboxBoxSites.ClearSelection();
                    RadComboxBoxSites.ClientChanges.Clear();
                    RadComboxBoxSites.DataSource = null;
                    PopulateSites();
                    foreach (RadComboBoxItem rci in RadComboxBoxSites.Items)
                    {
                        if (rci.Value == siteServerName)
                        {
                            rci.Selected = true;
                            break;
                        }
                    }

                    RadComboBoxOS.ClearSelection();
                    RadComboBoxOS.ClientChanges.Clear();
                    RadComboBoxOS.DataSource = null;
                    // Rebinding here applies the current RBAC filter. The template's collection is
                    // selected only if it is still in the list, and its text is copied to the
                    // quick overview.
                    PopulateOSDCollections();

                    bool selectedItem = false;
                    foreach (RadComboBoxItem rci in RadComboBoxOS.Items)
                    {
                        if (rci.Value == collectionId)
                        {
                            LabelQOOS.Text = rci.Text;
                            rci.Selected = true;
                            selectedItem = true;
                            break;
                        }
                    }

                    if (GarneRel.Core.Settings.MDT_Enabled)
                    {
                        RadComboBoxOU.ClearSelection();
                        RadComboBoxOU.ClientChanges.Clear();
                        RadComboBoxOU.DataSource = null;
                        PopulateOUs();
                        foreach (RadComboBoxItem rci in RadComboBoxOU.Items)
                        {
                            // The "-1" placeholder is skipped because only positive IDs are looked
                            // up. LDAP paths are compared ignoring case, so "OU=Lab" matches
                            // "ou=lab".
                            if (int.Parse(rci.Value) > 0)
                            {
                                if (OrganizationalUnits.GetItem(int.Parse(rci.Value)).LDAPPath.ToLower() == ou.ToLower())
                                {
                                    LabelQOOU.Text = rci.Text;
                                    rci.Selected = true;
                                    selectedItem = true;
                                    break;
                                }
                            }
                        }

                        // When no match was found the first item is selected, which is the
                        // placeholder for users who get one. This branch reads Items[0], so an
                        // empty OU list throws here.
                        if (!selectedItem)
                        {
                            LabelQOOU.Text = RadComboBoxOU.Items[0].Text;
                            RadComboBoxOU.Items[0].Selected = true;
                        }

                        RadListBoxQOMDTRoles.Items.Clear();
                        RadListBoxSelectedRoles.Items.Clear();
                        // Template role IDs not present in the available list are skipped. Each
                        // found item is added to the selected list, and a text-only copy goes to
                        // the quick overview list.
                        foreach (int role in roles)
                        {
                            RadListBoxItem rlbi = RadListBoxRoles.FindItemByValue(role.ToString());
                            if (rlbi != null)
                            {
                                RadListBoxSelectedRoles.Items.Add(rlbi);

                                RadListBoxItem newItem = new RadListBoxItem(rlbi.Text);
                                RadListBoxQOMDTRoles.Items.Add(newItem);
                            }
                        }
                    }

                    //Get next computer name
                    Thread.Sleep(300);

                    NameGenerator ng = new NameGenerator();
                    // A null name means the naming series is used up, and an empty string leaves
                    // the name box as set above. Any other value becomes the proposed name.
                    string cName = ng.GetComputerName(templateId, false);
                    if (cName == null)
                    {
                        gui.ShowNotification("Last number in series has been used.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    }
                    else if (cName != "")
                    {
                        RadTextBoxName.Text = cName;
                        LabelQOName.Text = cName;
                    }
                }
            }
        }

        /// <summary>
        /// Adds every selected role back to the available list. The selected list itself is not
        /// cleared here.
        /// </summary>
        private void ResetLists()
        {
            //Reset the selected list items
            for (int i = 0; i < RadListBoxSelectedRoles.Items.Count; i++)
            {
                RadListBoxRoles.Items.Add(RadListBoxSelectedRoles.Items[i]);
            }
        }

        protected void RadComboBoxTemplate_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            LoadTemplateData();
        }

        /// <summary>
        /// Collects the form values, turns the OU into an LDAP path and checks MDT for duplicates.
        /// It applies the template's naming series, then starts the creation on a background thread
        /// and returns true. With addMedatada set, the package metadata saved in session for this
        /// user is passed to the thread.
        /// </summary>
        public bool CreateComputer(bool addMedatada)
        {
            int templateId = 0;
            // A failed parse leaves templateId at 0, which skips the naming series check below.
            int.TryParse(RadComboBoxTemplate.SelectedValue, out templateId);

            string name = RadTextBoxName.Text.Trim();

            // TextWithLiterals includes the mask separators, so "001122AABBCC" becomes
            // "00:11:22:AA:BB:CC". When nothing was typed, the raw empty text is used instead of a
            // value made only of separators.
            var mac = RadTextBoxMAC.TextWithLiterals;
            if(String.IsNullOrEmpty(RadTextBoxMAC.Text))
                mac = RadTextBoxMAC.Text;

            var smBios = RadMaskedTextUUID.TextWithLiterals;
            if (String.IsNullOrEmpty(RadMaskedTextUUID.Text))
                smBios = RadMaskedTextUUID.Text;

            // The site ID sent to the computer is the selected server name, while siteName holds
            // the displayed site code and is only logged.
            string siteId = RadComboxBoxSites.SelectedValue.ToString();
            string siteName = RadComboxBoxSites.Text;
            string collId = RadComboBoxOS.SelectedValue.ToString();
            string ou = RadComboBoxOU.SelectedValue.ToString();

            //Translate OU ID to path
            if (!ou.Contains('='))
            {
                if (ou.Equals("-1"))
                {
                    ou = "";
                }
                else
                {
                    int tmp = 0;
                    if (int.TryParse(ou, out tmp))
                    {
                        OrganizationalUnit oul = OrganizationalUnits.GetItem(int.Parse(ou));

                        if (oul != null) ou = oul.LDAPPath;
                    }
                }
            }

            primaryUser = RadSearchBoxPrimaryUser.Text.Trim();
            bool existUser = GlobalSettings.PortalUserList().Any(x => x.UniqueName == primaryUser);
            bool duplicate = false;

            Logging.AddNew(LogType.System, "Selected site. name: '" + siteName + "' server: '" + siteId + "'", LogLevel.Information);

            // The table carries role names, not role IDs, so the computer receives the text of
            // each selected role.
            DataTable dtRoles = new DataTable();
            dtRoles.Columns.Add("Role");

            if (GarneRel.Core.Settings.MDT_Enabled)
            {
                //Add selectd roles to datatable
                foreach (RadListBoxItem rli in RadListBoxSelectedRoles.Items)
                {
                    DataRow dr = dtRoles.NewRow();
                    dr["Role"] = rli.Text;
                    dtRoles.Rows.Add(dr);
                }

                // A name already in MDT is always a duplicate. In MAC mode the MAC is also checked
                // when it is not the separator-only value, and in SMBIOS mode the BIOS GUID is
                // checked.
                if (RadioButtonListIDType.SelectedValue == "mac")
                {
                    if (MDT.Query.GetComputerIDByName(name) > 0 || (!mac.Equals("::::") && MDT.Query.GetComputerIDByMACAddress(mac) > 0))
                        duplicate = true;
                }
                else
                {
                    if (MDT.Query.GetComputerIDByName(name) > 0 || MDT.Query.GetComputerIDBySMBIOSGUID(smBios) > 0)
                        duplicate = true;
                }
            }

            //Check name against naming series
            if (templateId > 0)
            {
                NameGenerator ng = new NameGenerator();
                // The second argument is true here and false in LoadTemplateData. As there, null
                // means the series is used up, and a non-empty result replaces the typed or locked
                // name.
                string generatedName = ng.GetComputerName(templateId, true);

                if (generatedName == null)
                {
                    gui.ShowNotification("Last number in series has been used.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }
                else if (generatedName != "")
                {
                    name = generatedName;
                }
            }

            //Check duplicate
            if (duplicate)
            {
                gui.ShowNotification("Computer already exist!", Core.GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }

            //Create the new computer
            Core.Computer cci = new Core.Computer(siteId, name, mac, collId, ou, dtRoles, true, CheckBoxUSMT.Checked, primaryUser);
                cci.logUser = this.Page.User.Identity.Name;
                cci.SMBios = smBios;

            // As a background thread it does not keep the process alive. Its name joins the
            // creator, a fresh GUID and fixed markers with "|", so every thread gets a distinct
            // name.
            Thread cct = new Thread(cci.CreateComputerThread);
            cct.Name = "CreateComputer|" + this.Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
            cct.Priority= System.Threading.ThreadPriority.AboveNormal;
            cct.IsBackground = true;

            if (addMedatada)
            {
                // The session entry is keyed by the logged-on user's name plus
                // "_computerPackagesMetadata" and is passed to the thread as its start argument. A
                // missing entry passes null.
                List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata> tmpComputerPackagesMetadata = (List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata>)System.Web.HttpContext.Current.Session[this.Page.User.Identity.Name + "_computerPackagesMetadata"];
                cct.Start(tmpComputerPackagesMetadata);
            }
            else
            {
                cct.Start(null);
            }

            // Records the last name sent for installation under the current principal's name plus
            // "_install", and clears the session entry keyed by the PortalComputerObjects type
            // name.
            System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_install"] = name;
            System.Web.HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalComputerObjects.ToString()] = null;
            return true;
        }

        private bool ValidateUserName()
        {
            if (primaryUser.Contains("\\"))
            {
                string givenDomain = primaryUser.Substring(0, primaryUser.IndexOf("\\"));
                string givenUser = primaryUser.Substring(primaryUser.LastIndexOf("\\") + 1);

                DomainItem domainItem = null;
                if (givenDomain.Contains("."))
                    domainItem = Domain.GetItem(givenDomain);
                else
                    domainItem = Domain.GetItemByNetBiosName(givenDomain);

                PrincipalContext pc = null;
                if (domainItem != null)
                {
                    // Stored credentials are decrypted with DPAPI and used for the directory bind.
                    // With an empty user name the context binds with the process identity.
                    if (domainItem.UserName != String.Empty)
                        pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                    else
                        pc = new PrincipalContext(ContextType.Domain, domainItem.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + givenDomain + "' is not registered in the database. Please register the domain in Settings.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }

                try
                {
                    UserPrincipal user = UserPrincipal.FindByIdentity(pc, givenUser);
                    if (user != null)
                    {
                        // FindByIdentity can match other identity forms, so the result must have
                        // the same SAM account name, ignoring case.
                        if (user.SamAccountName.ToLower() != givenUser.ToLower())
                        {
                            gui.ShowNotification("The user '" + givenUser + "' could not be validated.", Core.GUI.RadAlertIconType.Warning, this.Page);
                            return false;
                        }

                        primaryUser = domainItem.NetBiosName + "\\" + givenUser;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + givenUser + "' could not be found in the specified domain.", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    gui.ShowNotification("The user '" + givenUser + "' could not be found in the specified domain. " + ex.Message, Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }
            }
            else if (primaryUser.Contains("@"))
            {
                string givenUser = primaryUser.Substring(0, primaryUser.IndexOf("@"));
                string givenDomain = primaryUser.Substring(primaryUser.LastIndexOf("@") + 1);

                DomainItem domainItem = null;
                if (givenDomain.Contains("."))
                    domainItem = Domain.GetItem(givenDomain);
                else
                    domainItem = Domain.GetItemByNetBiosName(givenDomain);

                PrincipalContext pc = null;

                if (domainItem != null)
                {
                    if (domainItem.UserName != String.Empty)
                        pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                    else
                        pc = new PrincipalContext(ContextType.Domain, domainItem.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + givenDomain + "' is not registered in the database. Please register the domain in Settings.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }

                try
                {
                    UserPrincipal user = UserPrincipal.FindByIdentity(pc, givenUser);
                    if (user != null)
                    {
                        if (user.SamAccountName.ToLower() != givenUser.ToLower())
                        {
                            gui.ShowNotification("The user '" + givenUser + "' could not be validated.", Core.GUI.RadAlertIconType.Warning, this.Page);
                            return false;
                        }

                        primaryUser = domainItem.NetBiosName + "\\" + givenUser;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + givenUser + "' does not exist within the domain.", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    gui.ShowNotification("The user '" + givenUser + "' could not be found in the specified domain. " + ex.Message, Core.GUI.RadAlertIconType.Error, this.Page);
                    return false;
                }
            }
            else
            {
                gui.ShowNotification("User must be specified as domain\\username or username@domain.", Core.GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns at the first failed check, in this order: site, name, an existing computer with
        /// the same name, the MAC or BIOS GUID, the OU when MDT is enabled, and the primary user
        /// format. showMsgBox only controls whether a notice is shown, never the result.
        /// </summary>
        private bool ValidateInput(bool showMsgBox)
        {
            string name = RadTextBoxName.Text.Trim();
            string mac = RadTextBoxMAC.TextWithLiterals;

            if (RadComboxBoxSites.Text == string.Empty)
            {
                if (showMsgBox) gui.ShowNotification("Please select a Configuration Manager Site", Core.GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }
            else if (RadTextBoxName.Text == string.Empty)
            {
                if (showMsgBox) gui.ShowNotification("The Computer Name is missing", Core.GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }
            else
            {
                //Check if already exist
                ComputerItem ci = Core.DAL.Computer.GetItem(name);
                if (ci != null)
                {
                    //If MDT Enabled
                    if (GarneRel.Core.Settings.MDT_Enabled)
                    {
                        //Exist in both
                        if (ci.CMPresent && ci.Active && ci.MdtID > 0)
                        {
                            if (showMsgBox) gui.ShowNotification("The Computer Name already exist in MDT and Configuration Manager.", Core.GUI.RadAlertIconType.Warning, this.Page);
                            return false;
                        }
                    }

                    //Only exist in CM
                    if (ci.CMPresent && !RadTextBoxMAC.TextWithLiterals.Equals(":::::") && ci.MACAddress != RadTextBoxMAC.TextWithLiterals + ";")
                    {
                        if (showMsgBox) gui.ShowNotification("The Computer Name already exist in Configuration Manager with a different MAC.", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }

                    //Only exist in CM
                    if (ci.CMPresent && !RadMaskedTextUUID.TextWithLiterals.Equals("----") && ci.SMBIOSGUID != RadMaskedTextUUID.TextWithLiterals)
                    {
                        if (showMsgBox) gui.ShowNotification("The Computer Name already exist in Configuration Manager with a different SMBios.", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }

                // Only the identifier that matches the chosen radio option is required and
                // checked.
                if (RadioButtonListIDType.SelectedValue == "mac")
                {
                    if (RadTextBoxMAC.Text == "")
                    {
                        if (showMsgBox) gui.ShowNotification("The MAC Address is missing!", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                    else if (GarneRel.Core.Settings.MDT_Enabled)
                    {
                        if (MDT.Query.GetComputerIDByMACAddress(mac) > 0)
                        {
                            if (showMsgBox) gui.ShowNotification("Another computer with the specified MAC Address already exist in MDT", Core.GUI.RadAlertIconType.Warning, this.Page);
                            return false;
                        }
                    }
                }
                else if (RadioButtonListIDType.SelectedValue == "smbios")
                {
                    if (RadMaskedTextUUID.Text == "")
                    {
                        if (showMsgBox) gui.ShowNotification("The BIOS GUID value is missing!", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }

                    Guid val;

                    // The mask only admits hex digits, so a fully typed value in the 8-4-4-4-12
                    // layout parses, and a partly typed one fails here.
                    if (!Guid.TryParse(RadMaskedTextUUID.TextWithLiterals, out val))
                    {
                        if (showMsgBox) gui.ShowNotification("The BIOS GUID entered is not a valid GUID", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }

                if (GarneRel.Core.Settings.MDT_Enabled)
                {
                    // An empty OU, the "-1" placeholder and the value "-2" are all rejected.
                    if (RadComboBoxOU.Text == "" || RadComboBoxOU.SelectedValue == "-1" || RadComboBoxOU.SelectedValue == "-2")
                    {
                        if (showMsgBox) gui.ShowNotification("Please select an Organizational Unit", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }
                // Only the notation is checked here. Text containing a backslash or an at sign
                // passes without a directory lookup.
                if (RadSearchBoxPrimaryUser.Visible && RadSearchBoxPrimaryUser.Text != String.Empty)
                {
                    if (RadSearchBoxPrimaryUser.Text.Contains("\\") | RadSearchBoxPrimaryUser.Text.Contains("@"))
                    {
                        primaryUser = RadSearchBoxPrimaryUser.Text.Trim();
                    }
                    else
                    {
                        if (showMsgBox) gui.ShowNotification("Primary User must be specified as either 'domain\\username' or 'username@domain' notation.", Core.GUI.RadAlertIconType.Warning, this.Page);
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Validates the form. If any selected role's packages carry variables and variables are
        /// not yet set for this name, it opens the variable form instead of creating. Otherwise it
        /// creates the computer, then closes the dialog or resets it for the next one.
        /// </summary>
        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            // Portal super admins always pass true. Others pass whether they may use the
            // BrowseComputers feature, and the value goes to CloseRadWindow.
            bool addWindowWidth = (!Security.IsPortalSuperAdmin() ? Security.HasAccessToFeature("BrowseComputers") : true);

            if (ValidateInput(true))
            {
                bool config = false;
                //Check if any packages are available with metadata. Show variable window if true
                if (ExistPackagesWithVariables() && this.Session[RadTextBoxName.Text + "_PackageVariablesSet"].ToString() != "true")
                {
                    foreach (RadListBoxItem rli in RadListBoxSelectedRoles.Items)
                    {
                        // Role IDs are appended with a trailing comma, so roles 3 and 7 give
                        // "3,7," added to any value already in the session.
                        this.Session["rolesId"] = this.Session["rolesId"] + rli.Value + ",";
                    }
                    // The page object and the chosen name are left in session for the variable
                    // form, and no computer is created on this click.
                    this.Session["previusPage"] = this.Page;
                    this.Session["SelectedComputerName"] = RadTextBoxName.Text;

                    string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(ShowAssignPackageVariableForm);</script>";

                    this.ClientScript.RegisterStartupScript(this.GetType(), "ShowAssignPackageVariableForm", script);
                }
                else
                {
                    //So that new settings doesn't start a new variable assignment.
                    if (this.Session[RadTextBoxName.Text + "_PackageVariablesSet"].ToString() == "true") config = true;

                    if (CreateComputer(config))
                    {
                        if (!CheckBoxKeepOpen.Checked)
                        {
                            //Close window
                            Core.GUI.CloseRadWindow(this.Page, addWindowWidth);
                        }
                        else
                        {
                            //Reset controls
                            string name = RadTextBoxName.Text;

                            // The name is saved before the controls are cleared so that its
                            // session flag can be reset and it can be shown in the notice.
                            RadTextBoxName.Text = string.Empty;
                            RadTextBoxMAC.Text = string.Empty;
                            RadSearchBoxPrimaryUser.Text = string.Empty;
                            RadMaskedTextUUID.Text = string.Empty;

                            //Reset Template settings
                            LoadTemplateData();
                            this.Session[name + "_PackageVariablesSet"] = "false";

                            //Show message
                            gui.ShowNotification("Installation of the computer '" + name + "' has started in the background.", Core.GUI.RadAlertIconType.OK, this.Page);
                        }
                    }
                }
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            Core.GUI.CloseRadWindow(this.Page, false);
        }

        /// <summary>
        /// Returns true as soon as any package of any selected role has metadata. Each package
        /// row's fifth column is split at ':' and the first part is used as the package ID. A parse
        /// error or a package with no software item ends the search, is logged at debug level and
        /// yields false.
        /// </summary>
        private bool ExistPackagesWithVariables()
        {
            try
            {
                foreach (RadListBoxItem rli in RadListBoxSelectedRoles.Items)
                {
                    int roleID = int.Parse(rli.Value);

                    DataTable dt = MDT.Query.GetRolePackages(roleID);
                    foreach (DataRow dr in dt.Rows)
                    {
                        string packageID = dr.ItemArray[4].ToString().Split(':').GetValue(0).ToString();
                        SoftwareItem swItem = Core.DAL.Software.GetItemByPackageID(packageID);

                        if (GarneRel.Core.DAL.MetaData.GetAll(swItem.Id).Count > 0)
                        { return true; }
                    }
                }
            }
            catch(Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.Computer_Add.ExistPackagesAndMetadata. Error: " + ex.Message, LogLevel.Debug);
            }

            return false;
        }

        /// <summary>
        /// Writes every variable stored in session for each package as a computer variable of
        /// computerId. The first failed save stops the walk and returns false. A missing session
        /// list throws inside the try and also gives false.
        /// </summary>
        private bool SaveAllMetadata(int computerId)
        {
            try
            {
                List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata> tmpComputerPackagesMetadata = (List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata>)System.Web.HttpContext.Current.Session[this.Page.User.Identity.Name + "_computerPackagesMetadata"];
                foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata tmpComputerPackageMetadata in tmpComputerPackagesMetadata)
                {
                    foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.Package tmpComputerPackage in tmpComputerPackageMetadata.packageList)
                    {
                        // Entries are looked up by the computer ID recorded in the metadata, while
                        // saving uses the computerId argument.
                        List<GarneRel.Core.DAL.MetaData.ListEntry> metadataList = GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.GetMedatadaList(tmpComputerPackagesMetadata, tmpComputerPackageMetadata.computerId, tmpComputerPackage.PackageId);
                        foreach (GarneRel.Core.DAL.MetaData.ListEntry tmpMetadataItem in metadataList)
                        {
                            if (!SaveMetadataToComputer(tmpMetadataItem, computerId, tmpComputerPackageMetadata.siteCode, tmpComputerPackageMetadata.siteServer))
                                return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception from adding the variable is logged at debug level and turned into false,
        /// which stops SaveAllMetadata.
        /// </summary>
        private bool SaveMetadataToComputer(GarneRel.Core.DAL.MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable computerVariable = new ComputerVariable();
                computerVariable.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);

                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Controls.SaveMetadataToComputer Error: " + ex.Message, LogLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// Shows only the input that matches the chosen identifier, so any value other than "mac"
        /// shows the GUID box.
        /// </summary>
        protected void RadioButtonListIDType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (RadioButtonListIDType.SelectedValue == "mac")
            {
                RadMaskedTextUUID.Visible = false;
                RadTextBoxMAC.Visible = true;
            }
            else
            {
                RadTextBoxMAC.Visible = false;
                RadMaskedTextUUID.Visible = true;
            }
        }

        protected void RadTextBoxMAC_Load(object sender, EventArgs e)
        {
            // The mask is set on each control load event, so it is applied on every request.
            RadTextBoxMAC.Mask = GenerateHexMask("hh:hh:hh:hh:hh:hh");
        }

        protected void RadMaskedTextUUID_Load(object sender, EventArgs e)
        {
            RadMaskedTextUUID.Mask = GenerateHexMask("hhhhhhhh-hhhh-hhhh-hhhh-hhhhhhhhhhhh");
        }

        /// <summary>
        /// Each "h" becomes a choice of the sixteen upper-case hex characters, and all other
        /// characters stay as literals. "hh:hh" yields two choice groups around one colon.
        /// </summary>
        private string GenerateHexMask(string mask)
        {
            return mask.Replace("h", "<0|1|2|3|4|5|6|7|8|9|A|B|C|D|E|F>");
        }

        protected void RadListBoxSelectedRoles_PreRender(object sender, EventArgs e)
        {
            // Registered on every render of the selected list, so the client-side quick overview
            // is refreshed after each postback, including partial ones.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "doQuickOverView", "updateQuickView();", true);
        }

        /// <summary>
        /// Filters the role table kept in ViewState by a case-insensitive substring of the role
        /// name, so "app" matches "Apps". An empty search shows every role, and the available list
        /// is rebuilt from the result.
        /// </summary>
        protected void RadSearchBoxAvailable_Search(object sender, SearchBoxEventArgs e)
        {
            string searchString = e.Text;

            EnumerableRowCollection<DataRow> data = ((DataTable)this.ViewState["Roles"]).AsEnumerable();

            if (searchString != String.Empty)
                data = data.Where(x => x.Field<String>("Role").ToLower().Contains(searchString.ToLower()));

            DataView dv = data.AsDataView();

            RadListBoxRoles.Items.Clear();
            RadListBoxRoles.DataSource = dv;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();
        }

        /// <summary>
        /// Drops a bound role whose text matches a selected role, so rebinding the available list
        /// does not show roles that are already selected.
        /// </summary>
        protected void RadListBoxRoles_ItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            foreach (RadListBoxItem rlbi in RadListBoxSelectedRoles.Items)
            {
                if (rlbi.Text == e.Item.Text)
                {
                    e.Item.Remove();
                }
            }
        }

        protected void RadButtonBrowseOU_Click(object sender, EventArgs e)
        {
            // Opens the same AD browser as the "adbrowser" postback, but with id=1 in the query
            // string and a taller window.
            gui.OpenRadWindow("/pages/settings/ADBrowser.aspx?id=1", 450, 660, "AD Browser", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, true, false, "closeRadwindowAdbrowser", this.Page);
        }
    }
}
