/*
 * Edits one computer's deployment settings in a dialog: its OU, MDT roles, OS-install and
 * user-data flags, and primary user. Page_Load finds the computer from the ID query value. On the
 * first request LoadData fills the OU combo and the role lists, and keeps the permitted roles and
 * the portal users in ViewState; the two search boxes are rebound from ViewState on every request.
 * ButtonSave_Click checks whether any selected role has packages with metadata, and a per-computer
 * session flag ending in _PackageVariablesSet then decides whether the click opens the
 * package-variable form, warns, saves and writes the variables, or just saves. SaveAll writes the
 * MDT properties and roles and links the primary user in ConfigMgr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.UI;
using System.Data;
using System.DirectoryServices.AccountManagement;
using static GarneRel.Core.Security;
using Telerik.Web.UI;
using GarneRel.MDT.Functions;

namespace GarneRel.UI.Pages.OSD
{
    public partial class Computer_Edit : BaseDialog
    {
        Core.Log log = new Core.Log();
        /// <summary>
        /// Parsed from the ID query value; it stays 0 when that value is not numeric.
        /// </summary>
        int itemId = 0;
        /// <summary>
        /// Resolved in Page_Load on every request, postbacks included, so click handlers can
        /// dereference it.
        /// </summary>
        private Core.DAL.ComputerItem computer;
        private List<ConfigMgr.Collections.collection> coll;
        private List<ConfigMgr.Collections.collection> currentCollection;
        private string primaryUser = "";


        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // The ID parameter must be present, since ToString is called on it; a non-numeric
            // value leaves itemId at 0, which then matches only a computer whose Id is 0.
            int.TryParse(Request.QueryString["ID"].ToString(), out itemId);

            // If no portal computer has this id, computer is null and reading its Name on the next
            // line throws, so the ID must match a listed computer.
            computer = Core.GlobalSettings.PortalComputerList().FirstOrDefault(x => x.Id == itemId);
            LabelComputerName.Text = computer.Name;

            // The flag is keyed by computer name so each computer keeps its own state. Seeding it
            // with "false" lets ButtonSave_Click call ToString on it without a null check; that
            // handler treats "true" and "cancelled" specially and any other value as not yet set.
            if (Session[LabelComputerName.Text + "_PackageVariablesSet"] == null)
                Session[LabelComputerName.Text + "_PackageVariablesSet"] = "false";

            if (!IsPostBack)
            {
                // The MDT rows and the OU picker are hidden when MDT is disabled or the computer's
                // MDT id is 0; SaveAll only writes MDT properties when MDT is enabled and MdtID >
                // 0, so fields hidden here are not written there.
                if (Core.Settings.MDT_Enabled == false || computer.MdtID == 0)
                {
                    trMDT1.Visible = false;
                    trMDT2.Visible = false;
                    trMDT4.Visible = false;
                    LabelOU.Visible = false;
                    DrpDwnLstOURad.Visible = false;
                }
                // Both cmpPresent and isClient must be present in the query string, since ToString
                // is called on them; an unparsable value leaves its flag false.
                bool cmPresent; bool.TryParse(Request.QueryString["cmpPresent"].ToString(), out cmPresent);
                bool isClient; bool.TryParse(Request.QueryString["isClient"].ToString(), out isClient);
                
                if (!cmPresent && !isClient)
                {
                    label_PrimaryUser.Visible = false;
                    RadSearchBoxPrimaryUser.Visible = false;
                }
                label_PrimaryUser.Visible = true;
                RadSearchBoxPrimaryUser.Visible = true;
                
                LabelComputerName.Text = computer.Name;

                if (Session[LabelComputerName.Text + "_PackageVariablesSet"] == null)
                    Session[LabelComputerName.Text + "_PackageVariablesSet"] = "false";
                
                if (!IsPostBack)
                {
                    //Load the data
                    LoadData();
                }
                else
                {
                    try
                    {
                        coll = (List<ConfigMgr.Collections.collection>)ViewState["collection"];
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(Core.LogType.System, "Error setting linked collection from viewstate. " + ex.Message, Core.LogLevel.Error);
                    }
                }

            }
            // Runs on every request after LoadData, because LoadSearchBox binds from
            // ViewState["Roles"], which PopulateRolesRad fills on the first request; when MDT is
            // disabled that entry stays null and the role search box is left unbound.
            LoadSearchBox();
            PopulateUsers();
        }

        #endregion

        /// <summary>
        /// Set by LoadData before it calls PopulateOU, which reads ouSecItem.Id. A new page object
        /// is created for each request, so these hold values only during the request that ran
        /// LoadData.
        /// </summary>
        private Core.DAL.SystemClassItem ouSecItem = null;
        private bool ouManagePerm = false;

        #region Methods

        /// <summary>
        /// Runs only on the first request. The checkbox defaults come from global settings and are
        /// then overridden by the computer's MDT record when exactly one settings row exists; with
        /// zero or several rows the defaults stay.
        /// </summary>
        private void LoadData()
        {
            //check for security permission for OU
            ouSecItem = Core.DAL.SystemClass.GetItem("settings/ou");
            // Modify permission on the settings/ou class, or being system admin, adds the "Browse
            // for more..." entry in PopulateOU.
            ouManagePerm = HasClassPermission(ouSecItem.Id, PermissionType.modify) || IsSystemAdmin;

            if (computer != null) RadSearchBoxPrimaryUser.Text = computer.PrimaryUser;
            if (Core.Settings.MDT_Enabled)
            {
                CheckBoxAllowInstall.Checked = Core.Settings.MDT_AllowInstall;
                CheckBoxUSMT.Visible = Core.Settings.MDT_EnableUSMT;

                PopulateRolesRad();
                PopulateOU();

                // PopulateOU has already run, so the OU items exist when the stored
                // MachineObjectOU is matched against them below.
                DataTable dtComputer = MDT.Query.GetSettingsByComputerID(computer.MdtID);

                if (dtComputer.Rows.Count == 1)
                {
                    // The comparison ignores case, so "yes" and "Yes" both check the box; any
                    // other value, empty included, clears it.
                    if (dtComputer.Rows[0]["OSInstall"].ToString().ToUpper() == "YES") CheckBoxAllowInstall.Checked = true;
                    else CheckBoxAllowInstall.Checked = false;

                    // USMT is checked for any value other than NONE or empty. For example "AUTO",
                    // which SaveAll writes, checks it, and a null column (ToString gives "")
                    // clears it.
                    if (dtComputer.Rows[0]["UserDataLocation"].ToString().ToUpper() != "NONE" && dtComputer.Rows[0]["UserDataLocation"].ToString().ToUpper() != "") CheckBoxUSMT.Checked = true;
                    else CheckBoxUSMT.Checked = false;

                    // PopulateOU has already selected the placeholder; this loop picks the item
                    // whose value equals the stored OU exactly, case included. If nothing matches,
                    // the placeholder stays selected, and the empty-valued placeholder is skipped
                    // so an empty stored OU never matches it.
                    foreach (RadComboBoxItem item in DrpDwnLstOURad.Items)
                    {
                        if (!string.IsNullOrEmpty(item.Value) && item.Value == dtComputer.Rows[0]["MachineObjectOU"].ToString())
                        {
                            item.Selected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the selected list with the computer's current roles and the available list with
        /// the roles the user may see, minus those already selected. The visible roles come from
        /// Core.Caching under MDTRoles for this user when present; otherwise they are filtered here
        /// from ViewState or MDT. The result is stored in ViewState["Roles"] at the end for the
        /// search boxes and later calls.
        /// </summary>
        private void PopulateRolesRad()
        {
            RadListBoxRoles.Items.Clear();
            RadListBoxSelectedRoles.Items.Clear();

            RadListBoxSelectedRoles.DataSource = MDT.Query.GetRolesByComputer(computer.MdtID);
            RadListBoxSelectedRoles.DataValueField = "ID";
            RadListBoxSelectedRoles.DataTextField = "Role";
            RadListBoxSelectedRoles.DataBind();
            // Its ID column is the computer's MDT id: each value becomes the role's id, as in the roles list.
            foreach (RadListBoxItem role in RadListBoxSelectedRoles.Items)
                role.Value = MDT.Query.GetRoleID(role.Text).ToString();

            DataTable dtCachedData = null;
            object cachedData = Core.Caching.GetCustom("MDTRoles", Page.User.Identity.Name);
            if (cachedData != null)
            {
                //use cached data
                dtCachedData = cachedData as DataTable;
            }
            else
            {
                //List of all roles
                //Do not read all roles from MDT: read security role and individual MDT role and filter against it
                bool isSysAdmin = IsSystemAdmin;
                // View permission on the mdtroles class lets the user see every role, as a system
                // admin does.
                Core.DAL.SystemClassItem secClassItem = Core.DAL.SystemClass.GetItem("mdtroles");
                bool hasViewAllPermission = HasClassPermission(secClassItem.Id, Core.Security.PermissionType.view);

                Logging.AddNew(Core.LogType.Settings, "Getting MDT Roles.", LogLevel.Information);

                // On a repeat call within the same page, the roles stored earlier in ViewState are
                // reused instead of querying MDT again.
                if (ViewState["Roles"] != null)
                    dtCachedData = (DataTable)ViewState["Roles"];
                else
                    dtCachedData = MDT.Query.GetRoles();

                Logging.AddNew(Core.LogType.Settings, "Got " + dtCachedData.Rows.Count.ToString() + " MDT Roles.", LogLevel.Information);

                Logging.AddNew(Core.LogType.Settings, "Getting MDT Role owners.", LogLevel.Information);

                DataTable ownerRoles = MDT.UserToRole.GetOwnerRoles(Page.User.Identity.Name);

                //sort the list of roles
                DataView dvSort = new DataView(dtCachedData);
                // ToTable makes a sorted, independent copy, so clearing dtCachedData below does
                // not lose the source rows the loop reads.
                dvSort.Sort = "Role";
                DataTable dtRole = dvSort.ToTable();

                // The table is emptied and refilled with only the permitted rows, keeping its ID
                // and Role columns; the added Owner column is not filled here.
                dtCachedData.Columns.Add("Owner");
                dtCachedData.Rows.Clear();
                EnumerableRowCollection<DataRow> erc = ownerRoles.AsEnumerable();

                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                foreach (DataRow dr in dtRole.Rows)
                {
                    //system admins, users allowed to see all mdt roles, roles in the user's groups or roles owned by the user
                    int itemID = int.Parse(dr["ID"].ToString());
                    // A role is kept if the user is admin, has view-all on mdtroles, has it in
                    // UserMDTRoles, or owns it. Ownership compares as strings: for role 7 with no
                    // other rights, an owner row whose RoleID is "7" keeps it, and no such row
                    // drops it.
                    if (isSysAdmin || hasViewAllPermission || GlobalSettings.UserMDTRoles().Contains(itemID) || (erc.Any(ro => ro["RoleID"].ToString() == itemID.ToString())))
                    {
                        DataRow drNew = dtCachedData.NewRow();
                        drNew["ID"] = dr["ID"];
                        drNew["Role"] = dr["Role"];
                        dtCachedData.Rows.Add(drNew);
                    }
                }
                // AcceptChanges marks the added rows as unchanged, so the table carries no pending
                // row states into ViewState.
                dtCachedData.AcceptChanges();

                sw.Stop();
                var ms = sw.ElapsedMilliseconds;
            }

            // Binding raises RadListBoxRoles_ItemDataBound, which already drops selected roles;
            // the loop below removes any that are left.
            RadListBoxRoles.Items.Clear();
            RadListBoxRoles.DataSource = dtCachedData;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();

            // Matching is by role text, not value. Items are gathered first and removed
            // afterwards, because removing them inside the foreach would change the collection
            // being enumerated.
            List<RadListBoxItem> itemsToRemove = new List<RadListBoxItem>();
            //iterate over rad listbox items and find the ones found in the choosen list.
            foreach (RadListBoxItem lbRolesItem in RadListBoxSelectedRoles.Items)
            {
                foreach (RadListBoxItem lbAvailableRolesItem in RadListBoxRoles.Items)
                {
                    if (lbAvailableRolesItem.Text.Equals(lbRolesItem.Text))
                    {
                        itemsToRemove.Add(lbAvailableRolesItem);
                    }
                }
            }

            foreach (RadListBoxItem item in itemsToRemove)
            {
                RadListBoxRoles.Items.Remove(item);
            }

            //Cache the resolved roles
            ViewState["Roles"] = dtCachedData;

        }
        /// <summary>
        /// Binds the role search box suggestions to all permitted roles, selected ones included;
        /// with no stored roles the box is left as it is.
        /// </summary>
        private void LoadSearchBox()
        {
            if (ViewState["Roles"] != null)
            {
                RadSearchBoxAvailable.DataSource = (DataTable)ViewState["Roles"];
                RadSearchBoxAvailable.DataTextField = "Role";
                RadSearchBoxAvailable.DataValueField = "ID";
                RadSearchBoxAvailable.DataBind();
            }
        }

        /// <summary>
        /// Portal users are fetched once and kept in ViewState, so postbacks rebind the
        /// primary-user search box from that copy instead of reloading it. The bound field names
        /// come from the UserItem.Field enum names.
        /// </summary>
        private void PopulateUsers()
        {
            if (ViewState["Users"] == null)
            {
                IList<Core.DAL.UserItem> userIList = Core.GlobalSettings.PortalUserList();
                ViewState["Users"] = userIList;
            }
            RadSearchBoxPrimaryUser.DataSource = (IList<Core.DAL.UserItem>)ViewState["Users"];
            RadSearchBoxPrimaryUser.DataTextField = Core.DAL.UserItem.Field.Domain.ToString();
            RadSearchBoxPrimaryUser.DataValueField = Core.DAL.UserItem.Field.Name.ToString();
            RadSearchBoxPrimaryUser.DataBind();
        }

        /// <summary>
        /// Binds all OUs by LDAP path and adds an empty-valued placeholder at the top. For managers
        /// it also adds a Browse entry with value "2", which DrpDwnLstOURad_SelectedIndexChanged
        /// reacts to. Users without class view permission then lose each OU for which none of their
        /// groups has an instance permission with the view bit.
        /// </summary>
        private void PopulateOU()
        {
            Core.Logging.Trace(LogLevel.Debug, "Loading OUs.");

            DrpDwnLstOURad.DataSource = Core.DAL.OrganizationalUnits.GetAll();
            DrpDwnLstOURad.DataValueField = "LDAPPath";
            DrpDwnLstOURad.DataTextField = "Name";
            DrpDwnLstOURad.DataBind();
            DrpDwnLstOURad.Items.Insert(0, new RadComboBoxItem("--select--", ""));
                        
            if (ouManagePerm)
            {
                DrpDwnLstOURad.Items.Add(new RadComboBoxItem("Browse for more...", "2"));
            }

            //check for view access
            bool viewOU = IsSystemAdmin || HasClassPermission(ouSecItem.Id, PermissionType.view);
            Core.Logging.Trace(LogLevel.Debug, Page.User.Identity.Name + " has view class permission? " + viewOU.ToString());
            if (!viewOU)
            {
                Dictionary<int, string> userGroups = GlobalSettings.UserSecurityGroups();
                Core.DAL.SystemClassItem itemClass = Core.DAL.SystemClass.GetItem("settings/ou");

                // Blocked items are collected here and removed after the scan, because changing
                // Items while the foreach enumerates it would break the enumeration.
                List<RadComboBoxItem> removeList = new List<RadComboBoxItem>();

                //we need to check every item from the list, is it has instance permissions denied to the user.
                foreach (RadComboBoxItem item in DrpDwnLstOURad.Items)
                {
                    // Only items whose value parses as an integer are checked, and that number is
                    // used as the instance id; the empty placeholder fails the parse and is always
                    // kept.
                    int itemLinkId = 0;
                    if (int.TryParse(item.Value, out itemLinkId))
                    {
                        Core.Logging.Trace(LogLevel.Debug, "Checking instance permissions for OU " + item.Text);

                        // One group with the view bit is enough: the loop breaks and the item
                        // stays. A group with no instance permission, or without the bit, leaves
                        // removeItem true, so a user with no groups loses every checked item.
                        bool removeItem = true;

                        //we should stay if ANY OF the permissions have VIEW enabled.
                        foreach (KeyValuePair<int, string> group in userGroups)
                        {
                            Core.Logging.Trace(LogLevel.Debug, "Checking security group " + group.Value);

                            //get instance specific permissions
                            Core.DAL.SecurityInstancePermissionItem instancePermissions = Core.DAL.SecurityInstancePermission.GetItem(itemClass.Id, itemLinkId.ToString(), group.Key);

                            if (instancePermissions != null && !IsSystemAdmin)
                            {
                                int instancePerms = instancePermissions.Permissions;

                                Core.Logging.Trace(LogLevel.Debug, "OU entry has instance permission " + instancePerms.ToString());

                                // The item stays only when every bit of the view flag is set in
                                // instancePerms, whatever other permission bits are present.
                                if ((instancePerms & (int)Core.Security.PermissionType.view) == (int)Core.Security.PermissionType.view)
                                {
                                    Core.Logging.Trace(LogLevel.Debug, "OU Entry has view permissions");

                                    removeItem = false;
                                    break;
                                }
                                else
                                    Core.Logging.Trace(LogLevel.Debug, "OU Entry does NOT have view permissions");
                            }
                            else
                            {
                                Core.Logging.Trace(LogLevel.Debug, "No instance permissions found.");
                            }
                        }
                        if (removeItem)
                            removeList.Add(item);
                    }
                }

                //remove the blocked items       
                foreach (RadComboBoxItem item in removeList)
                {
                    Core.Logging.Trace(LogLevel.Debug, "Removing OU Entry " + item.Text);

                    DrpDwnLstOURad.Items.Remove(item);
                }
            }

            //select the first item
            if (DrpDwnLstOURad.Items.Count > 0)
            {
                // Index 0 is the placeholder, which the filter never removes, so SaveAll sees
                // index 0 until the user picks an OU or LoadData selects the stored one.
                DrpDwnLstOURad.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Moves the selected items from one ListBox to the other in two passes. First each
        /// selected source item is added to the target; then each item now selected in the target
        /// is removed from the source and deselected. The second pass enumerates the target, so
        /// removing from the source does not disturb it, and an item already selected in the target
        /// beforehand is deselected too.
        /// </summary>
        private void MoveListBoxItem(ListBox FromListBox, ListBox ToListBox)
        {
            foreach (ListItem item in FromListBox.Items)
            {
                if (item.Selected)
                {
                    ToListBox.Items.Add(item);
                }
            }

            // Clean up
            foreach (ListItem item in ToListBox.Items)
            {
                if (item.Selected)
                {
                    FromListBox.Items.Remove(item);
                    item.Selected = false;
                }
            }
        }
        /// <summary>
        /// There are three outcomes, decided by ExistPackagesWithVariables and the session flag.
        /// Roles with package variables and no "true" flag either open the variable form or, if the
        /// flag is "cancelled", show a warning without saving. A "true" flag saves and then writes
        /// the variables; otherwise the page saves directly. Example: flag "false" and one such
        /// role opens the form, and nothing is saved on that click.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            if (ExistPackagesWithVariables() && Session[LabelComputerName.Text + "_PackageVariablesSet"].ToString() != "true")
            {
                if (Session[LabelComputerName.Text + "_PackageVariablesSet"].ToString() != "cancelled")
                {
                    foreach (RadListBoxItem rad in RadListBoxSelectedRoles.Items)
                    {
                        // Values are appended to whatever the session already holds; starting from
                        // no value, roles 3 and 5 produce "3,5,".
                        Session["rolesId"] += rad.Value + ",";
                    }

                    // The page, the computer name and the role ids go into session for the
                    // package-variable form that the registered startup script opens after load.
                    Session["previusPage"] = Page;
                    Session["SelectedComputerName"] = LabelComputerName.Text;

                    string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(ShowAssignPackageVariableForm);</script>";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "ShowAssignPackageVariableForm", script);
                }
                else
                {
                    gui.ShowNotification("One or more roles contains packages with Package Variables. You must either fill in values for the variables or remove the roles having these packages.", Core.GUI.RadAlertIconType.Warning, Page);
                }
            }
            else if (Session[LabelComputerName.Text + "_PackageVariablesSet"].ToString() == "true")
            {
                // Roles and settings are saved before the variables; an exception from SaveAll
                // propagates before any variable is written.
                SaveAll(true);

                // Save package Variables
                if (computer != null)
                {
                    // Get SiteServer
                    string siteServer = GarneRel.ConfigMgr.Query.GetSiteServer(computer.SiteCode);
                    // The site server is looked up from the computer's site code, and that server
                    // receives each variable.
                    Core.Computer c = new Core.Computer(siteServer);

                    // Get ResourceID for computer
                    uint computerId = c.WMIComputerID(LabelComputerName.Text);

                    // When the active lookup gives 0, the inactive lookup is tried; if both give
                    // 0, no variables are written.
                    if (computerId == 0)
                    {
                        computerId = c.WMIInactiveComputerID(LabelComputerName.Text);
                    }

                    // The metadata list is read from session under the signed-in user's name; when
                    // it is absent, nothing is written.
                    List<Core.DAL.MetaData.ComputerPackageMetadata> metadataList = (List<Core.DAL.MetaData.ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];

                    if (metadataList != null && computerId != 0)
                    {
                        Core.Logging.AddNew(LogType.System, "Package variables have been identified for the computer with ID " + computerId.ToString(), LogLevel.Debug);
                        try
                        {
                            foreach (Core.DAL.MetaData.ComputerPackageMetadata item in metadataList)
                            {
                                foreach (Core.DAL.MetaData.ComputerPackageMetadata.Package packageItem in item.packageList)
                                {
                                    // Each package's entries are picked from the whole list by the
                                    // item's computer id and that package id.
                                    List<Core.DAL.MetaData.ListEntry> md = Core.DAL.MetaData.ComputerPackageMetadata.GetMedatadaList(metadataList, item.computerId, packageItem.PackageId);
                                    foreach (Core.DAL.MetaData.ListEntry tmpMetadataItem in md)
                                    {
                                        Core.Logging.AddNew(LogType.System, "CfgMgr PackageID: " + tmpMetadataItem.PackagePackageId + " is ready to be saved to the computer.", LogLevel.Debug);
                                        // SaveMetadataToComputer logs and swallows its own
                                        // failures, so one failed variable does not stop the rest.
                                        // The uint id is converted through a string, and an id
                                        // above int.MaxValue throws here; the catch below then
                                        // ends the whole loop.
                                        SaveMetadataToComputer(tmpMetadataItem, int.Parse(computerId.ToString()), computer.SiteCode, siteServer);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Core.Logging.AddNew(LogType.System, "Error while saving metadata to computer. Error: " + ex.Message, Core.LogLevel.Error);
                        }
                    }
                }
            }
            else
            {
                // No packages with metadata was found.. save as usual
                SaveAll(true);
            }
        }


        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        #endregion

        #region Save functions

        /// <summary>
        /// Writes the MDT settings only when MDT is enabled and the computer has an MDT id, then
        /// links the primary user in ConfigMgr, and closes the dialog when close is true. counter
        /// marks the step reached, so a failure is rethrown as "Error on pos N": for example a
        /// failure in AddComputerRole reports pos 5, and one in the OU or flag updates reports pos
        /// 1.
        /// </summary>
        private void SaveAll(bool close)
        {
            primaryUser = RadSearchBoxPrimaryUser.Text; //make sure we're using the proper domain\account name
            int counter = 0;
            try
            {
                if (Core.Settings.MDT_Enabled && computer.MdtID > 0)
                {
                    // Index 0 is the placeholder; returning here writes nothing and leaves the
                    // dialog open.
                    if (DrpDwnLstOURad.SelectedIndex == 0)
                    {
                        gui.ShowNotification("Select OU", Core.GUI.RadAlertIconType.Warning, this.Page);
                        gui.SetFocus(DrpDwnLstOURad);
                        return;
                    }

                    counter = 1;

                    //Update settings in MDT
                    IList<Core.DAL.OrganizationalUnit> ouList = Core.DAL.OrganizationalUnits.GetAll();
                    // The OU is matched by LDAP path. The Browse entry's value "2", or any value
                    // not in the list, gives null, which skips the OU and domain but still writes
                    // the other properties.
                    Core.DAL.OrganizationalUnit ou = ouList.FirstOrDefault(x => x.LDAPPath == DrpDwnLstOURad.SelectedItem.Value);

                    if (ou != null)
                    {
                        MDT.Query.UpdateComputerProperty(computer.MdtID, "MachineObjectOU", ou.LDAPPath);

                        //MDT needs the domain info set, if OU only, domain info will not be set..
                        string domainName = GetDomainFromLDAP(DrpDwnLstOURad.SelectedValue);
                        // The domain comes from the dc= parts of the selected path:
                        // "OU=PCs,DC=corp,DC=example,DC=com" gives "corp.example.com". A path with
                        // no dc= part gives an empty string, and JoinDomain is then left
                        // unchanged.
                        if (domainName != string.Empty) MDT.Query.UpdateComputerProperty(computer.MdtID, "JoinDomain", domainName);
                    }
                    // AUTO and NONE are the values LoadData reads back: AUTO checks the USMT box
                    // on the next load and NONE clears it.
                    if (CheckBoxUSMT.Checked) MDT.Query.UpdateComputerProperty(computer.MdtID, "UserDataLocation", "AUTO");
                    else MDT.Query.UpdateComputerProperty(computer.MdtID, "UserDataLocation", "NONE");

                    if (CheckBoxAllowInstall.Checked) MDT.Query.UpdateComputerProperty(computer.MdtID, "OSInstall", "YES");
                    else MDT.Query.UpdateComputerProperty(computer.MdtID, "OSInstall", "NO");

                    counter = 2;

                    // The backup settings are copied from the global settings on every save and
                    // overwrite the computer's values.
                    MDT.Query.UpdateComputerProperty(computer.MdtID, "ComputerBackUpLocation", Core.Settings.MDT_ComputerBackupLocation);
                    MDT.Query.UpdateComputerProperty(computer.MdtID, "BackUpShare", Core.Settings.MDT_BackupShare);
                    MDT.Query.UpdateComputerProperty(computer.MdtID, "BackUpDir", Core.Settings.MDT_BackupDirectory);

                    counter = 3;

                    // Roles are sent as a table of ID and Role strings built from the selected
                    // list, in its order.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("ID");
                    dt.Columns.Add("Role");

                    counter = 4;

                    foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Role"] = item.Text.ToString();
                        dr["ID"] = item.Value.ToString();
                        dt.Rows.Add(dr);
                    }

                    counter = 5;

                    MDT.Query.AddComputerRole(computer.MdtID, dt);
                    Core.Logging.AddNew(LogType.System, "Saved roles for " + LabelComputerName.Text, LogLevel.Debug);
                }

                counter = 6;
                List<string> collectionList = new List<string>();

                counter = 7;

                counter = 8;
                Core.Computer cp = new Core.Computer(Core.Settings.ConfigMgr_Server);

                // The search-box text is used as typed, and an empty box skips the association.
                // The relation is added only when no linked user has exactly that unique name, so
                // saving twice does not duplicate it; ResourceID must parse as an unsigned
                // integer.
                counter = 9;
                //Update User Device Association
                if (primaryUser != string.Empty)
                {
                    ConfigMgr.UserDeviceAffinity uda = new ConfigMgr.UserDeviceAffinity();
                    Logging.AddNew(LogType.System, "Creating User Device Affinity link between computer '" + computer.Name + "' and user '" + primaryUser + "'", LogLevel.Information);

                    var dbUD = uda.GetLinkedUsers(computer.ResourceID);

                    if (!dbUD.Any(x => x.UniqueName == primaryUser))
                    {
                        uda.AddRelation(uint.Parse(computer.ResourceID), primaryUser);
                    }
                }

                if (close)
                    GUI.CloseRadWindow(this.Page);
            }
            catch (Exception ex)
            {
                throw new Exception("Error on pos " + counter.ToString(), ex);
            }
        }

        /// <summary>
        /// Writes one variable and reports success as a boolean. Errors are logged with the
        /// computer id, site code and server and turned into false, so a calling loop continues.
        /// </summary>
        private bool SaveMetadataToComputer(Core.DAL.MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                Core.ComputerVariable cv = new Core.ComputerVariable();
                cv.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                return true;
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(LogType.System, "Error while saving metadata to computer(" + computerId + "," + siteCode + "," + siteServer + "). Error: " + ex.Message, Core.LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns true at the first package, in any selected role, whose software item has
        /// metadata. The package id is the part of column 4 before the first colon, so "X:Y" looks
        /// up "X", and a value without a colon is used whole. Any exception, such as a non-numeric
        /// role value, is logged and yields false, which makes ButtonSave_Click save without the
        /// variable form.
        /// </summary>
        private bool ExistPackagesWithVariables()
        {
            try
            {
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    int roleId = int.Parse(item.Value);

                    foreach (DataRow dr in MDT.Query.GetRolePackages(roleId).Rows)
                    {
                        // Get bundle
                        string bundle = dr[4].ToString().Split(':').GetValue(0).ToString();

                        Core.DAL.SoftwareItem software = Core.DAL.Software.GetItemByPackageID(bundle);

                        if (Core.DAL.MetaData.GetAll(software.Id).Count > 0)
                        {
                            // One package with metadata is present
                            return true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(LogType.System, "Error in Presentation.Computer_Add.ExistPackagesAndMetadata. Error: " + ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Adds the PrimaryUser variable when GetValue returns null or empty and updates it
        /// otherwise, using the current primaryUser field; every exception is swallowed.
        /// </summary>
        private void SavePrimaryUserToComputer(int computerId, string siteCode, string siteServer)
        {
            try
            {
                Core.ComputerVariable cv = new Core.ComputerVariable();
                if (String.IsNullOrEmpty(cv.GetValue(computerId, siteServer, "PrimaryUser")))
                    cv.AddVariable(computerId, siteCode, siteServer, "PrimaryUser", primaryUser);
                else
                    cv.UpdateValue(computerId, siteCode, siteServer, "PrimaryUser", primaryUser);

            }
            catch (Exception)
            {
            }
        }

        #endregion

        private void ExitForm()
        {
            GUI.CloseRadWindow(this.Page);
        }

        private bool ValidateUserName()
        {
            if (primaryUser.Contains("\\"))
            {
                //extract the domain name from DOMAIN\USER
                string domainName = primaryUser.Substring(0, primaryUser.IndexOf("\\"));
                string userName = primaryUser.Substring(primaryUser.LastIndexOf("\\") + 1);

                //we'll try to find by the netbios name since FQDN is always an option in AD.
                Core.DAL.DomainItem domain = null;
                // A dotted name is looked up as the FQDN; otherwise it is looked up as the NetBIOS
                // name.
                if (domainName.Contains("."))
                    domain = Core.DAL.Domain.GetItem(domainName);
                else
                    domain = Core.DAL.Domain.GetItemByNetBiosName(domainName);

                // With stored credentials the context binds as that account, with its password
                // decrypted through DPAPI; without them it uses the credentials of the running
                // process.
                PrincipalContext directory = null;
                if (domain != null)
                {
                    //note that this is important, we're using the internal FQDN name (not netbiosname) in most cases for validation.
                    if (domain.UserName != string.Empty)
                        directory = new PrincipalContext(ContextType.Domain, domain.Name, domain.UserName, Core.DPAPICrypt.Decrypt(domain.UserPwd));
                    else
                        directory = new PrincipalContext(ContextType.Domain, domain.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + domainName + "' is not registered in the database. Please register the domain in Settings.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }

                try
                {
                    UserPrincipal u = UserPrincipal.FindByIdentity(directory, userName);

                    if (u != null)
                    {
                        // FindByIdentity also matches identity types other than the account name,
                        // so the result is accepted only when its sAMAccountName equals userName,
                        // ignoring case.
                        if (u.SamAccountName.ToLower() != userName.ToLower())
                        {
                            gui.ShowNotification("The user '" + userName + "' could not be validated.", Core.GUI.RadAlertIconType.Warning, Page);
                            return false;
                        }
                        //WE'll use the netbios name from now on..
                        primaryUser = domain.NetBiosName + "\\" + userName;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + userName + "' could not be found in the specified domain.", Core.GUI.RadAlertIconType.Warning, Page);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    gui.ShowNotification("The user '" + userName + "' could not be found in the specified domain. " + e.Message, Core.GUI.RadAlertIconType.Warning, Page);
                    return false;
                }
            }
            else if (primaryUser.Contains("@"))
            {
                //extract the username from USER@Domainname.local
                string userName = primaryUser.Substring(0, primaryUser.IndexOf("@"));
                string domainName = primaryUser.Substring(primaryUser.LastIndexOf("@") + 1);

                //we'll try to find by the netbios name since FQDN is always an option in AD.
                Core.DAL.DomainItem domain = null;
                if (domainName.Contains("."))
                    domain = Core.DAL.Domain.GetItem(domainName);
                else
                    domain = Core.DAL.Domain.GetItemByNetBiosName(domainName);

                PrincipalContext directory = null;
                if (domain != null)
                {
                    //note that this is important, we're using the internal FQDN name (not netbiosname) in most cases for validation.
                    if (domain.UserName != string.Empty)
                        directory = new PrincipalContext(ContextType.Domain, domain.Name, domain.UserName, Core.DPAPICrypt.Decrypt(domain.UserPwd));
                    else
                        directory = new PrincipalContext(ContextType.Domain, domain.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + domainName + "' is not registered in the database. Please register the domain in Settings.", Core.GUI.RadAlertIconType.Warning, this.Page);
                    return false;
                }


                try
                {
                    UserPrincipal u = UserPrincipal.FindByIdentity(directory, userName);

                    if (u != null)
                    {
                        if (u.SamAccountName.ToLower() != userName.ToLower())
                        {
                            gui.ShowNotification("The user '" + userName + "' could not be validated.", Core.GUI.RadAlertIconType.Warning, Page);
                            return false;
                        }
                        primaryUser = domain.NetBiosName + "\\" + userName;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + userName + "' does not exist within the domain.", Core.GUI.RadAlertIconType.Warning, Page);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    gui.ShowNotification("The user '" + userName + "' could not be found in the specified domain. " + e.Message, Core.GUI.RadAlertIconType.Warning, Page);
                    return false;
                }
            }
            else if (string.IsNullOrEmpty(primaryUser))
            {
                // Empty input is valid and means no primary user.
                return true;
            }
            else
            {
                gui.ShowNotification("User must be specified as domain\\username or username@domain.", Core.GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            return true;

        }



        #region List_Events

        /// <summary>
        /// Passes the computer's MAC address and resource id to the client as script variables and
        /// opens the collections window when the page loads. The values are inserted into the
        /// script text as they are.
        /// </summary>
        protected void RadBtnBrowseCollection_Click(object sender, EventArgs e)
        {
            string script = "<script language='javascript' type='text/javascript'> var MACAddress='" + computer.MACAddress + "'; var RID='" + computer.ResourceID + "'; Sys.Application.add_load(showRadwindowCollections);</script>";
            Page.ClientScript.RegisterStartupScript(this.GetType(), "showRadwindowCollections", script);
        }

        /// <summary>
        /// Appends every descendant of parentCollectionID depth-first: each child is added, then
        /// its own children, before the next sibling. The parent itself is not added.
        /// </summary>
        private void AddCollection(string parentCollectionID, ref List<ConfigMgr.Collections.collection> coll)
        {
            List<ConfigMgr.Collections.collection> c = ConfigMgr.Collections.collection.GetCollectionFromParent(parentCollectionID).ToList();

            foreach (ConfigMgr.Collections.collection item in c)
            {
                coll.Add(item);
                AddCollection(item.Id, ref coll);
            }
        }
        #endregion


        /// <summary>
        /// The value "2" belongs to the Browse entry added in PopulateOU; choosing it opens the
        /// directory browser window instead of setting an OU.
        /// </summary>
        protected void DrpDwnLstOURad_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (DrpDwnLstOURad.SelectedValue == "2")
            {
                try
                {
                    string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadwindowAdbrowser);</script>";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "showRadwindowAdbrowser", script);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Filters the stored permitted roles by a case-insensitive substring, so "dev" matches
        /// "Developers", and an empty search shows them all. ViewState["Roles"] must already be
        /// set. Rebinding raises RadListBoxRoles_ItemDataBound, which drops roles that are already
        /// selected.
        /// </summary>
        protected void RadSearchBoxAvailable_Search(object sender, SearchBoxEventArgs e)
        {
            string searchString = e.Text;

            EnumerableRowCollection<DataRow> query = ((DataTable)ViewState["Roles"]).AsEnumerable();
            if (searchString != String.Empty)
                query = query.Where(x => x.Field<string>("Role").ToLower().Contains(searchString.ToLower()));

            DataView dvSearch = query.AsDataView();

            RadListBoxRoles.Items.Clear();
            RadListBoxRoles.DataSource = dvSearch;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();

        }


        /// <summary>
        /// Keeps the two lists disjoint during any binding: an available item whose text equals a
        /// selected role's text is removed as it is bound.
        /// </summary>
        protected void RadListBoxRoles_ItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
            {
                if (item.Text == e.Item.Text)
                {
                    e.Item.Remove();
                }
            }
        }

        /// <summary>
        /// Lowercases the path and first turns "dc =" into "dc=". It then joins the values of the
        /// dc= parts with dots, in order, so "OU=A,DC=corp,DC=local" gives "corp.local". A path
        /// with no dc= part returns an empty string.
        /// </summary>
        private string GetDomainFromLDAP(string ldap)
        {
            string ldapPath = string.Empty;
            string domain = string.Empty;

            if (ldap.ToLower().Contains("dc=") | ldap.ToLower().Contains("dc ="))
            {
                ldapPath = ldap.ToLower();
                ldapPath = ldapPath.Replace("dc =", "dc=");

                string[] arrLdapPath = ldapPath.Split(',');

                foreach (string item in arrLdapPath)
                {
                    if (item.Contains("dc="))
                        if (domain.Length > 0)
                            domain = domain + "." + item.Substring(item.IndexOf("dc=") + 3);
                        else
                            domain = item.Substring(item.IndexOf("dc=") + 3);
                }
            }

            return domain;
        }

    }
}
