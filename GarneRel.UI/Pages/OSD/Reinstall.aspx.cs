/*
 * Runs a reinstall dialog for the computers that another page cached for the current user under
 * "SelectedComputers". The first request reads that list and fills the controls: ConfigMgr
 * collections that have OSD task sequences and, when MDT is on, MDT roles and OUs filtered by the
 * user's permissions. The primary-user list is bound on every request. On Reinstall, if a selected
 * role holds a package with metadata, the packages and computers are written to session and a
 * client window is opened; the hidden RadBtnSaveWithMetadata then saves those variables before
 * reinstalling. Otherwise ReInstallComputers runs at once and starts one background thread per
 * computer. The role table is shared between requests through ViewState["Roles"].
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using System.Collections;
using System.Threading;
using System.Drawing;

namespace GarneRel.UI.Pages.OSD
{
    using Settings = GarneRel.Core.Settings;
    public partial class Reinstall : GarneRel.Core.UI.BaseDialog
    {
        string primaryUser = ""; 
        /// <summary>
        /// Set in LoadData, which runs only on the first request. PopulateOU reads its Id, so
        /// PopulateOU must run after LoadData has set it.
        /// </summary>
        private GarneRel.Core.DAL.SystemClassItem ouSecItem = null;
        /// <summary>
        /// True when the user may manage the "settings/ou" class or is a system admin. PopulateOU
        /// uses it to decide whether to add the browse entry.
        /// </summary>
        private bool ouManagePerm = false;
        /// <summary>
        /// Set only inside the request that fills it: in LoadData for a single selection and in
        /// ReInstallComputers. It is not carried over to later postbacks.
        /// </summary>
        GarneRel.Core.DAL.ComputerItem computer;
        /// <summary>
        /// MDT id of the lone selected computer. It stays 0 when there are several computers or
        /// none, and every MDT lookup that uses it first checks that it is greater than 0.
        /// </summary>
        int singleComputerMDTId;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden with an inline style instead of Visible=false, so the button is still
            // rendered to the page and its click can post back.
            this.RadBtnSaveWithMetadata.Attributes.Add("style", "display:none");
            // Assumes the dialog master page holds this script manager; if FindControl returns
            // null, the next line throws. The registered buttons make full postbacks, so startup
            // scripts, session writes and window closing behave as in a normal request.
            RadScriptManager radScriptManager = Page.Master.FindControl("RadScriptManager_Global_Dialog") as RadScriptManager;
            radScriptManager.RegisterPostBackControl(this.RadBtnSaveWithMetadata);
            radScriptManager.RegisterPostBackControl(this.ButtonReinstall);
            radScriptManager.RegisterPostBackControl(this.ButtonClose);
            // Lists are built only on the first request; on postbacks the controls come back from
            // view state.
            if (!IsPostBack)
            {
                LoadData();

                // Runs after LoadData, so its Enabled=true on the primary user box wins over the
                // disabled state that ToggleSettings and the single-computer branch set.
                if (!Settings.MDT_Enabled)
                    HideMDTStuff();
            }

            // Always populate users
            PopulateUsers();
        }
        private void LoadData()
        {
            // Decides whether roles and OU are prefilled from the one computer's MDT record.
            bool singleComputer = false;

            ouSecItem = GarneRel.Core.DAL.SystemClass.GetItem("settings/ou");
            ouManagePerm = HasClassPermission(ouSecItem.Id, GarneRel.Core.Security.PermissionType.manage) || IsSystemAdmin;

            if (Settings.MDT_Enabled)
            {
                // The install checkbox starts from the global setting, and the USMT option is
                // shown only when USMT is enabled.
                CheckBoxAllowInstall.Checked = Settings.MDT_AllowInstall;
                CheckBoxUSMT.Visible = Settings.MDT_EnableUSMT;
            }

            // Greys out the dependent controls to match the update checkbox before the
            // single-computer branch changes the primary user box again.
            ToggleSettings();

            // The list is cached per user name, so two users selecting computers at once don't see
            // each other's selection.
            List<GarneRel.Core.DAL.ComputerItem> compList = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<GarneRel.Core.DAL.ComputerItem>;
            if (compList != null)
            {
                // With exactly one computer, its current primary user is shown read-only. With an
                // empty list neither branch runs and the box keeps its markup settings.
                if (compList.Count == 1)
                {
                    singleComputer = true;
                    LabelPrimaryUser.Visible = true;
                    RadSearchBoxPrimaryUser.Visible = true;
                    RadSearchBoxPrimaryUser.Enabled = false;

                    // Runs once, since the list has one item.
                    foreach (GarneRel.Core.DAL.ComputerItem comp in compList)
                    {
                        singleComputerMDTId = comp.MdtID;
                        computer = comp;

                        RadSearchBoxPrimaryUser.Text = computer.PrimaryUser;
                    }
                }
                else if (compList.Count > 1)
                    RadSearchBoxPrimaryUser.Visible = false;

            }
            else
            {
                // Returns before any list is filled, so the dialog stays empty until it is
                // reopened.
                gui.ShowNotification("Unable to load selected computer(s). Please close and retry.", GarneRel.Core.GUI.RadAlertIconType.Warning, Page);
                return;
            }

            PopulateCollection();

            if (GarneRel.Core.Settings.MDT_Enabled)
            {
                // Roles and OUs come from MDT, so they are filled only when MDT is enabled.
                PopulateRolesRad(singleComputer);
                PopulateOU(singleComputer);
            }

            // Must follow PopulateRolesRad, which stores ViewState["Roles"]. Without MDT that
            // entry is never set and the search box stays unbound.
            LoadSearchBox();
        }
        /// <summary>
        /// Hides every MDT-only row and cell and widens the two remaining inputs. It also
        /// re-enables the primary user box so it can be edited without the update checkbox.
        /// </summary>
        private void HideMDTStuff()
        {
            trApplyChanges.Visible = false;
            trOSInstall.Visible = false;
            trOU.Visible = false;
            trUSMT.Visible = false;
            tdMDTRoles.Visible = false;
            tdButtons.ColSpan = 1;
            RadSearchBoxPrimaryUser.Width = new Unit(300);
            RadSearchBoxPrimaryUser.Enabled = true;
            DrpDwnLstCollection.Width = new Unit(300);
        }
        private void PopulateCollection()
        {
             // Keyed by CollectionID. A duplicate CollectionID in the query result would make Add
             // throw.
             Dictionary<string, string> collList= new Dictionary<string, string>();

            var collections = GarneRel.ConfigMgr.Query.GetCollectionsWithOSDTS().AsEnumerable();
            foreach (var item in collections)
            {
                // With RBAC on, a collection is kept only when its numeric CollID is in the user's
                // RBAC collection list. Otherwise every returned collection is listed.
                if (Settings.ConfigMgr_UseRBAC)
                {
                    if (GarneRel.Core.GlobalSettings.RBACCollections().Contains(item.Field<int>("CollID")))
                    {
                        collList.Add(item.Field<string>("CollectionID"), item.Field<string>("CollectionName"));
                    }
                }
                else
                {
                    collList.Add(item.Field<string>("CollectionID"), item.Field<string>("CollectionName"));
                }
            }

            // Binds the dictionary so each item's value is the CollectionID and its text is the
            // collection name.
            DrpDwnLstCollection.DataSource = collList;
            DrpDwnLstCollection.DataValueField = "Key";
            DrpDwnLstCollection.DataTextField = "Value";
            DrpDwnLstCollection.DataBind();

            // With no items, the combo shows this message and SelectedValue stays empty, so
            // ValidateSelections rejects the dialog.
            if (DrpDwnLstCollection.Items.Count == 0)
                DrpDwnLstCollection.EmptyMessage = "No collections available";
        }
        private void PopulateRolesRad(bool singleComputer)
        {
            // Both lists are cleared first, so a second call doesn't append duplicates.
            RadListBoxRoles.Items.Clear();
            RadListBoxSelectedRoles.Items.Clear();

            if (singleComputer)
            {
                if (singleComputerMDTId > 0)
                {
                    // Binds the roles already assigned to the one computer; the existing comment
                    // below explains the ID correction.
                    RadListBoxSelectedRoles.DataSource = GarneRel.MDT.Query.GetRolesByComputer(singleComputerMDTId);
                    RadListBoxSelectedRoles.DataValueField = "ID";
                    RadListBoxSelectedRoles.DataTextField = "Role";
                    RadListBoxSelectedRoles.DataBind();
                    // Its ID column is the computer's MDT id: each value becomes the role's id, as in the roles list.
                    foreach (RadListBoxItem role in RadListBoxSelectedRoles.Items)
                        role.Value = GarneRel.MDT.Query.GetRoleID(role.Text).ToString();
                }
            }
            else
            {
                // Several computers: the selected list starts empty and explains that chosen roles
                // are appended, not replaced.
                RadListBoxSelectedRoles.EmptyMessage = "Multiple computers selected. Roles added here will be appended to the existing list of roles for each computer.";
            }

            System.Data.DataTable dt = null;
            // A role table cached for this user is used as it is, without the permission filter
            // below.
            object _rolesObj = Caching.GetCustom("MDTRoles", Page.User.Identity.Name);

            if (_rolesObj != null)
            {
                dt = _rolesObj as DataTable;
            }
            else
            {
                // A role is later shown to every user who is a system admin or has view permission
                // on the "mdtroles" class.
                bool securityAdmin = this.IsSystemAdmin;
                GarneRel.Core.DAL.SystemClassItem sysClass = GarneRel.Core.DAL.SystemClass.GetItem("mdtroles");
                bool hasPerm = this.HasClassPermission(sysClass.Id, GarneRel.Core.Security.PermissionType.view);

                Logging.AddNew(GarneRel.Core.LogType.System, "Getting MDT Roles.", GarneRel.Core.LogLevel.Information);
                // Reuses the table kept in view state when present; otherwise all roles are
                // queried from MDT.
                if (ViewState["Roles"] != null)
                    dt = (DataTable)ViewState["Roles"];
                else
                    dt = GarneRel.MDT.Query.GetRoles();

                Logging.AddNew(GarneRel.Core.LogType.System, "Got " + dt.Rows.Count.ToString() + " MDT Roles.", GarneRel.Core.LogLevel.Information);

                Logging.AddNew(GarneRel.Core.LogType.System, "Getting MDT Role owners.", GarneRel.Core.LogLevel.Information);
                // Roles the current user owns. Their RoleID column is compared as text with each
                // role ID below.
                DataTable dtRoles = GarneRel.MDT.UserToRole.GetOwnerRoles(User.Identity.Name);

                // Resort because the combo does not seem so...
                DataView dv = new DataView(dt);
                // ToTable copies the sorted rows before dt is emptied. Clearing first would leave
                // the copy empty.
                dv.Sort = "Role";
                DataTable dtSortedRoles = dv.ToTable();

                // dt keeps its columns but loses its rows, and is refilled below from the sorted
                // copy, so kept roles end up in Role order.
                dt.Columns.Add("Owner");
                dt.Rows.Clear();

                EnumerableRowCollection<DataRow> cols = dtRoles.AsEnumerable();
                System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();
                foreach (DataRow dr in dtSortedRoles.Rows)
                {
                    // The ID is parsed as an int, so a non-numeric ID throws.
                    int itemID = int.Parse(dr["ID"].ToString());

                    // A role is kept when any one check passes. Example: a user with no admin or
                    // class permission, roles 3, 5 and 9, UserMDTRoles {5} and an owner row with
                    // RoleID 9 keeps roles 5 and 9 and drops 3.
                    if (securityAdmin || hasPerm || GarneRel.Core.GlobalSettings.UserMDTRoles().Contains(itemID)
                        || cols.Any(ro => ro["RoleID"].ToString() == itemID.ToString()))
                    {
                        DataRow newDr = dt.NewRow();

                        newDr["ID"] = dr["ID"];
                        newDr["Role"] = dr["Role"];

                        dt.Rows.Add(newDr);
                    }
                }

                // Marks the rebuilt rows as unchanged.
                dt.AcceptChanges();
                stopWatch.Stop();
                long dd = stopWatch.ElapsedMilliseconds;
            }
            // Binds the available list to the filtered table: values are role IDs, texts are role
            // names.
            RadListBoxRoles.Items.Clear();
            RadListBoxRoles.DataSource = dt;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();

            if (singleComputer)
            {
                // Matches are gathered first and removed afterwards, because removing from Items
                // while enumerating it would break the enumeration.
                List<RadListBoxItem> removeList = new List<RadListBoxItem>();
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    foreach (RadListBoxItem availableItem in RadListBoxRoles.Items)
                    {
                        // Roles are matched by name, not by ID, so an assigned role is hidden from
                        // the available list whenever the names are equal.
                        if (availableItem.Text.Equals(item.Text))
                        {
                            removeList.Add(availableItem);
                            continue;
                        }
                    }
                }
                foreach (RadListBoxItem remove in removeList)
                    RadListBoxRoles.Items.Remove(remove);
            }

            // Stores the table for LoadSearchBox, the search handler and later postbacks.
            ViewState["Roles"] = dt;
        }
        private void LoadSearchBox()
        {
            // Without a stored role table, for example when MDT is disabled, the search box is
            // left without data.
            if (ViewState["Roles"] != null)
            {
                RadSearchBoxAvailable.DataSource = (DataTable)ViewState["Roles"];
                RadSearchBoxAvailable.DataTextField = "Role";
                RadSearchBoxAvailable.DataValueField = "ID";
                RadSearchBoxAvailable.DataBind();
            }
        }
        private void PopulateUsers()
        {
            // The user list is fetched once per dialog and kept in view state. Later postbacks
            // rebind from that copy instead of querying again.
            if (ViewState["Users"] == null)
            {
                ViewState["Users"] = GarneRel.Core.GlobalSettings.PortalUserList();
            }
            
            // Each entry shows the full name and carries the UniqueName as its value;
            // ReInstallComputers checks the box text against UniqueName.
            RadSearchBoxPrimaryUser.DataSource = (IList<GarneRel.Core.DAL.UserItem>)ViewState["Users"];
            RadSearchBoxPrimaryUser.DataTextField = GarneRel.Core.DAL.UserItem.Field.FullName.ToString();
            RadSearchBoxPrimaryUser.DataValueField = GarneRel.Core.DAL.UserItem.Field.UniqueName.ToString();
            RadSearchBoxPrimaryUser.DataBind();
        }
        private void PopulateOU(bool singleComputer)
        {
            // Populate the OU dropdown list
            DrpDwnLstOU.DataSource = GarneRel.Core.DAL.OrganizationalUnits.GetAll();
            DrpDwnLstOU.DataValueField = "Id";
            DrpDwnLstOU.DataTextField = "Name";
            DrpDwnLstOU.DataBind();

            // A placeholder with an empty value goes at index 0. ValidateSelections rejects it
            // when computer settings are to be updated.
            DrpDwnLstOU.Items.Insert(0, new RadComboBoxItem("--select--", ""));

            // Has the user got permission for this OU?
            bool hasOUPerm = this.IsSystemAdmin || HasClassPermission(ouSecItem.Id, GarneRel.Core.Security.PermissionType.view);

            if (!hasOUPerm)
            {
                // Maps each of the user's security group ids to a name; only the ids are used.
                Dictionary<int, string> userSecurityGroups = GarneRel.Core.GlobalSettings.UserSecurityGroups();

                GarneRel.Core.DAL.SystemClassItem sysClassOU = GarneRel.Core.DAL.SystemClass.GetItem("settings/ou");
                List<RadComboBoxItem> ouRemoveList = new List<RadComboBoxItem>();

                foreach (RadComboBoxItem ou in DrpDwnLstOU.Items)
                {
                    int ouID = 0;

                    // Only items with a numeric id are checked, so the empty-valued placeholder is
                    // never removed.
                    if (int.TryParse(ou.Value, out ouID))
                    {
                        bool removeOU = true;

                        foreach (KeyValuePair<int, string> keyvaluepair in userSecurityGroups)
                        {
                            GarneRel.Core.DAL.SecurityInstancePermissionItem tmpSecInstanceItem = GarneRel.Core.DAL.SecurityInstancePermission.GetItem(sysClassOU.Id, ouID.ToString(), keyvaluepair.Key);

                            if (tmpSecInstanceItem != null && !this.IsSystemAdmin)
                            {
                                int Permissions = tmpSecInstanceItem.Permissions;

                                // Only the view bit of the instance permission mask decides; other
                                // bits are ignored. The first group with that bit keeps the OU.
                                if ((Permissions & (int)GarneRel.Core.Security.PermissionType.view) == (int)GarneRel.Core.Security.PermissionType.view)
                                {
                                    removeOU = false;
                                    // User has permission, break out
                                    break;
                                }
                            }
                        }
                        // if no instance rule was matching, remove OU
                        if (removeOU)
                            ouRemoveList.Add(ou);
                    }
                }
                // Removal happens after the loop so the Items collection isn't changed while it is
                // enumerated.
                foreach (RadComboBoxItem remove in ouRemoveList)
                    DrpDwnLstOU.Items.Remove(remove);
            }

            // Selects the first item, which is always the placeholder because it is never removed.
            if (DrpDwnLstOU.Items.Count > 0)
            {
                DrpDwnLstOU.Items[0].Selected = true;
            }
            
            if (singleComputer)
            {
                if (singleComputerMDTId > 0)
                {
                    // For one computer, the selection is set from the MachineObjectOU value in the
                    // first row of its MDT settings.
                    DataRowCollection settings = GarneRel.MDT.Query.GetSettingsByComputerID(singleComputerMDTId).Rows;
                    if (settings != null && settings.Count > 0)
                    {
                        string ouPath = settings[0]["MachineObjectOU"].ToString();

                        DrpDwnLstOU.SelectedValue = ouPath;
                    }
                }
            }

            // Add browse option
            if (ouManagePerm)
            {
                // Added last so it sits below every OU. DrpDwnLstOU_SelectedIndexChanged
                // recognises this entry by the value "2".
                DrpDwnLstOU.Items.Add(new RadComboBoxItem("<Browse for more...>", "2"));
            }
        }
        private bool ValidateSelections()
        {
            // A collection is always required. The OU is required only when computer settings are
            // updated, because only then is it applied.
            if (DrpDwnLstCollection.SelectedValue == "")
            {
                gui.ShowNotification("Please select Collection!", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                DrpDwnLstCollection.Focus();
                return false;
            }

            if (CheckBoxUpdateComputers.Checked)
            {
                if (DrpDwnLstOU.SelectedValue == "")
                {
                    gui.ShowNotification("Please select OU!", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    DrpDwnLstOU.Focus();
                    return false;
                }
            }
            return true;
        }
        protected void ButtonReinstall_Click(object sender, EventArgs e)
        {
            bool multiEmpty = false;

            if (ValidateSelections())
            {
                // Check if multiple computers selected
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    // An item with this text marks a multi-computer selection; it skips the
                    // package variable step.
                    if (item.Text.Equals("(Multiple computers selected)"))
                    {
                        multiEmpty = true;
                        break;
                    }
                }

                // ExistPackageVariables parses each selected role value as an int, so every role
                // value must be numeric here.
                if (!multiEmpty && ExistPackageVariables())
                {
                    // Ask package Variables
                    SetSessionPackages();
                    // Writes the package and computer lists the package variable window reads from
                    // session.
                    SetSessionComputers();

                    // The script runs on the client after this postback renders and opens the
                    // package variable window instead of reinstalling now.
                    string metadataScript = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadWindowAssignMetaDataRole);</script>";
                    ClientScript.RegisterStartupScript(this.GetType(), "showRadWindowAssignMetaDataRole", metadataScript);
                }
                else
                {
                    // No package variables are needed, so the reinstall starts at once and the
                    // dialog closes.
                    ReInstallComputers();
                    GarneRel.Core.GUI.CloseRadWindow(Page);
                }
            }

        }

        protected void ButtonClose_Click(object sender, EventArgs e)
        {
            GarneRel.Core.GUI.CloseRadWindow(Page);
        }
        private void ReInstallComputers()
        {
            primaryUser = RadSearchBoxPrimaryUser.Text;

            // An empty box, such as the one hidden when several computers are chosen, sets no
            // primary user. Typed text must equal a portal user's UniqueName exactly; if it does
            // not, nothing is reinstalled and no message is shown.
            if (string.IsNullOrEmpty(primaryUser) || GarneRel.Core.GlobalSettings.PortalUserList().Any(x => x.UniqueName == primaryUser))
            {
                // Every computer is reinstalled through the single configured site server and the
                // selected collection.
                string siteServer = Settings.ConfigMgr_Server;
                string colID = DrpDwnLstCollection.SelectedValue;
                bool updateComputerSettingsInConfigMgr = CheckBoxUpdateComputers.Checked;

                // Stays empty when the placeholder or an unknown OU id is selected, and that empty
                // path is what is passed on.
                string ouPath = string.Empty;

                int ouID = 0;
                if (int.TryParse(DrpDwnLstOU.SelectedItem.Value, out ouID))
                {
                    GarneRel.Core.DAL.OrganizationalUnit selOU = GarneRel.Core.DAL.OrganizationalUnits.GetItem(ouID);
                    if (selOU != null)
                        ouPath = selOU.LDAPPath;
                }

                // Read and then removed from the cache, so this selection is used up by this
                // reinstall.
                List<GarneRel.Core.DAL.ComputerItem> compList = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<GarneRel.Core.DAL.ComputerItem>;

                Caching.RemoveCustom("SelectedComputers", Page.User.Identity.Name);

                //Insert selected role(s) into a datatable
                DataTable dtRoles = new DataTable();
                // Both columns are added without a type and therefore hold strings; RoleGuid gets
                // the role ID as text.
                dtRoles.Columns.Add("Role");
                dtRoles.Columns.Add("RoleGuid");
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    // The multi-computer marker item is not a role and is left out.
                    if (!item.Text.Equals("(Multiple computers selected)"))
                    {
                        // long.Parse throws on a non-numeric value, so every selected role must
                        // carry a numeric ID.
                        dtRoles.Rows.Add(item.Text, long.Parse(item.Value));
                    }
                }

                foreach (GarneRel.Core.DAL.ComputerItem compItem in compList)
                {
                    //Save role(s) to computer
                    GarneRel.Core.Computer tmpComp = new GarneRel.Core.Computer(siteServer, compItem, colID, ouPath, dtRoles, CheckBoxAllowInstall.Checked, CheckBoxUSMT.Checked, primaryUser);

                    // Set the ResourceID
                    if (!string.IsNullOrEmpty(compItem.ResourceID))
                    {
                        // ResourceID is stored as text; a non-numeric value makes uint.Parse throw
                        // before the thread starts.
                        tmpComp.ResourceID = uint.Parse(compItem.ResourceID);
                    }

                    // Set SMBios GUID
                    if (!string.IsNullOrEmpty(compItem.SMBIOSGUID))
                    {
                        tmpComp.SMBios = compItem.SMBIOSGUID;
                    }

                    tmpComp.logUser = Page.User.Identity.Name;
                    tmpComp.UpdateMDTSettings = updateComputerSettingsInConfigMgr;

                    // Every computer runs on its own background thread. The request doesn't wait
                    // for them, so the dialog closes while reinstalls may still be running.
                    Thread calculatorThread = new Thread(tmpComp.ReinstallComputerThread);
                    calculatorThread.Priority = ThreadPriority.AboveNormal;
                    // The thread name is a pipe-separated string built from the user name and a
                    // new GUID for each thread.
                    calculatorThread.Name = "ReinstallComputer|" + Page.User.Identity.Name + "|" + Guid.NewGuid() + "|Portal|false";
                    calculatorThread.IsBackground = true;
                    calculatorThread.Start();
                }

                // For one computer, the box text is saved as that computer's primary user on its
                // stored record.
                if (compList.Count == 1)
                {

                    computer = compList[0];
                    if (computer != null)
                    {
                        computer.PrimaryUser = RadSearchBoxPrimaryUser.Text;
                        computer.Save();
                    }
                }

                // Stores how many computers were sent, keyed by the thread principal's name plus
                // "_reinstall".
                HttpContext.Current.Session[System.Threading.Thread.CurrentPrincipal.Identity.Name + "_reinstall"] = compList.Count;
            }

        }
        private void SavePrimaryUserToComputer(int computerId, string siteCode, string siteServer)
        {
            // Writes primaryUser as the computer variable "PrimaryUser". Any exception is
            // swallowed, so a failed write leaves the variable unchanged and is not reported.
            try 
            {
                Core.ComputerVariable cvar = new Core.ComputerVariable();
                cvar.UpdateValue(computerId, siteCode, siteServer, "PrimaryUser", primaryUser);
            }
            catch (Exception)
            {

            }
        }

        protected void CheckBoxUpdateComputers_CheckedChanged(object sender, EventArgs e)
        {
            ToggleSettings();
        }
        /// <summary>
        /// Roles, OU, USMT and primary user apply only when computer settings are updated, so they
        /// are enabled only while CheckBoxUpdateComputers is checked. Their labels are greyed
        /// otherwise and take LabelOSDesc's colour when enabled.
        /// </summary>
        private void ToggleSettings()
        {
            RadListBoxRoles.Enabled = CheckBoxUpdateComputers.Checked;
            LabelPrimaryUser.ForeColor = (CheckBoxUpdateComputers.Checked) ? LabelOSDesc.ForeColor : System.Drawing.Color.Gray;
            LabelOUDesc.ForeColor =(CheckBoxUpdateComputers.Checked) ? LabelOSDesc.ForeColor : System.Drawing.Color.Gray;
            LabelSeletedRoles.ForeColor = (CheckBoxUpdateComputers.Checked) ? LabelOSDesc.ForeColor : System.Drawing.Color.Gray;
            RadListBoxSelectedRoles.Enabled = CheckBoxUpdateComputers.Checked;
            DrpDwnLstOU.Enabled = CheckBoxUpdateComputers.Checked;
            CheckBoxUSMT.Enabled =CheckBoxUpdateComputers.Checked;
            RadSearchBoxPrimaryUser.Enabled = CheckBoxUpdateComputers.Checked;

        }
        private bool ValidateUserName()
        {

            if (primaryUser.Contains("\\"))
            {
                // Domain is the text before the first backslash and user the text after the last
                // one. Example: "DOM\ann" gives domain "DOM" and user "ann".
                string domain = primaryUser.Substring(0, primaryUser.IndexOf("\\"));
                string user = primaryUser.Substring(primaryUser.LastIndexOf("\\") + 1);

                GarneRel.Core.DAL.DomainItem domainItem = null;

                // A name with a dot is looked up as a full domain name, otherwise as a NetBIOS
                // name.
                if (domain.Contains("."))
                    domainItem = GarneRel.Core.DAL.Domain.GetItem(domain);
                else
                    domainItem = GarneRel.Core.DAL.Domain.GetItemByNetBiosName(domain);


                PrincipalContext context = null;
                if (domainItem != null)
                {
                    // Binds with the stored account, whose password is decrypted here, when one is
                    // set. Otherwise it binds as the process identity.
                    if (domainItem.UserName != string.Empty)
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, GarneRel.Core.DPAPICrypt.Decrypt(domainItem.UserPwd));
                    else
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + domain + "' is not registered in the database. Please register the domain in Settings.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    return false;
                }

                try
                {
                    // FindByIdentity with no identity type can match an account on any of several
                    // identity forms, so the sAMAccountName check below is needed.
                    UserPrincipal _user = UserPrincipal.FindByIdentity(context, user);

                    if (_user != null)
                    {
                        // For some reason the above function finds the user practically without regard to case, so we need to check this little oddity ourself
                        if (_user.SamAccountName.ToLower() != user.ToLower())
                        {
                            gui.ShowNotification("The user '" + user + "' could not be validated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                            return false;
                        }

                        primaryUser = domainItem.NetBiosName + "\\" + user;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + user + "' does not exist within the domain.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Errors such as a failed bind are reported as a missing user, with the
                    // exception text added.
                    gui.ShowNotification("The user '" + user + "' does not exist within the domain. " + e.Message, GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    return false;
                }
            }
            else if (primaryUser.Contains("@"))
            {
                string user = primaryUser.Substring(0, primaryUser.IndexOf("@"));
                string domain = primaryUser.Substring(primaryUser.LastIndexOf("@") + 1);

                GarneRel.Core.DAL.DomainItem domainItem = null;

                if (domain.Contains("."))
                    domainItem = GarneRel.Core.DAL.Domain.GetItem(domain);
                else
                    domainItem = GarneRel.Core.DAL.Domain.GetItemByNetBiosName(domain);

                PrincipalContext context = null;
                if (domainItem != null)
                {
                    if (domainItem.UserName != string.Empty)
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, GarneRel.Core.DPAPICrypt.Decrypt(domainItem.UserPwd));
                    else
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name);
                }
                else
                {
                    gui.ShowNotification("The domain '" + domain + "' is not registered in the database. Please register the domain in Settings.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    return false;
                }

                try
                {
                    UserPrincipal _user = UserPrincipal.FindByIdentity(context, user);

                    if (_user != null)
                    {
                        // For some reason the above function finds the user practically without regard to case, so we need to check this little oddity ourself
                        if (_user.SamAccountName.ToLower() != user.ToLower())
                        {
                            gui.ShowNotification("The user '" + user + "' could not be validated.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                            return false;
                        }

                        primaryUser = domainItem.NetBiosName + "\\" + user;
                    }
                    else
                    {
                        gui.ShowNotification("The user '" + user + "' does not exist within the domain.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    gui.ShowNotification("The user '" + user + "' does not exist within the domain. " + e.Message, GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    return false;
                }
            }
            else
            {
                // Text with neither separator is rejected; only an empty name is accepted here.
                if (!string.IsNullOrEmpty(primaryUser))
                {
                    gui.ShowNotification("User must be specified as domain\\username or username@domain.", GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                    return false;
                }
            }

            return true;
        }

        protected void DrpDwnLstOU_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Choosing the browse entry opens the directory browser window on the client after
            // this postback.
            if (DrpDwnLstOU.SelectedValue == "2")
            {
                string scriptStart = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadwindowAdbrowser);</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "showRadwindowAdbrowser", scriptStart);
            }
        }

        protected void RadSearchBoxAvailable_Search(object sender, SearchBoxEventArgs e)
        {
            string searchString = e.Text;

            // Searches the role table stored in view state, so the results hold only roles this
            // user was allowed to see.
            EnumerableRowCollection<DataRow> roles = ((DataTable)ViewState["Roles"]).AsEnumerable();
            if (searchString != string.Empty)
                roles = roles.Where(x => x.Field<string>("Role").ToLower().Contains(searchString.ToLower()));

            // AsDataView keeps the filter, so only matching rows are bound.
            DataView dv = roles.AsDataView();

            RadListBoxRoles.Items.Clear();
            RadListBoxRoles.DataSource = dv;
            RadListBoxRoles.DataValueField = "ID";
            RadListBoxRoles.DataTextField = "Role";
            RadListBoxRoles.DataBind();
        }

        /// <summary>
        /// Runs for each item bound into RadListBoxRoles and drops it when a selected role has the
        /// same text, so a search never offers a role that is already chosen.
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
        private void SetSessionPackages()
        {
            // Builds a comma-separated list of the portal software IDs of the packages, each
            // package taken as the text before the first ':', under the key the package variable
            // window reads. Entries without ':' and packages the portal does not know (they can
            // have no variables) are skipped, and an ID can appear more than once.
            Session["rolemanager_PACKAGES"] = "";

            foreach (RadListBoxItem role in RadListBoxSelectedRoles.Items)
            {
                // Each role value is parsed as an int, so a non-numeric value throws.
                DataTable dtPackages = GarneRel.MDT.Query.GetRolePackages(int.Parse(role.Value));
                foreach (DataRow dr in dtPackages.Rows)
                {
                    string package = dr["Packages"].ToString();
                    if (package.Contains(":"))
                    {
                        string packageId = GarneRel.Core.DAL.Software.GetItemByPackageID(package.Substring(0, package.IndexOf(":")))?.Id.ToString();
                        if (packageId == null)
                            continue;

                        if (Session["rolemanager_PACKAGES"].ToString() == "")
                            Session["rolemanager_PACKAGES"] = packageId;
                        else
                            Session["rolemanager_PACKAGES"] = Session["rolemanager_PACKAGES"] + "," + packageId;
                    }
                }
            }
        }
        private void SetSessionComputers()
        {
            // Builds a comma-separated list of the selected computers' ResourceIDs, each listed
            // once.
            Session["rolemanager_COMPUTERS"] = "";

            // Uses the same cached selection as ReInstallComputers. If the cache entry is gone,
            // the loop throws.
            List<GarneRel.Core.DAL.ComputerItem> compList = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<GarneRel.Core.DAL.ComputerItem>;
            foreach (GarneRel.Core.DAL.ComputerItem comp in compList)
            {
                // The comma appended before Split gives an empty last element. Example: stored
                // "12,15" splits to "12","15","", so adding 15 again is skipped.
                if (!(Session["rolemanager_COMPUTERS"] + ",").Split(',').Contains(comp.ResourceID))
                {
                    if (Session["rolemanager_COMPUTERS"].ToString() == "")
                        Session["rolemanager_COMPUTERS"] = comp.ResourceID;
                    else
                        Session["rolemanager_COMPUTERS"] = Session["rolemanager_COMPUTERS"] + "," + comp.ResourceID;
                }
            }
        }
        /// <summary>
        /// Returns true at the first package, taken as the text before the first ':', that has
        /// software metadata. This ID is checked directly, not mapped to a portal software id as in
        /// SetSessionPackages.
        /// </summary>
        private bool ExistPackageVariables()
        {
            foreach (RadListBoxItem role in RadListBoxSelectedRoles.Items)
            {
                DataTable dtPackages = GarneRel.MDT.Query.GetRolePackages(int.Parse(role.Value));
                foreach (DataRow dr in dtPackages.Rows)
                {
                    string package = dr["Packages"].ToString();
                    if (package.Contains(":"))
                    {
                        string packageId = package.Substring(0, package.IndexOf(":"));

                        if (GarneRel.Core.DAL.SoftwareToMetadata.HasSoftwareMetadata(packageId))
                            return true;
                    }
                }
            }
            return false;
        }
        protected void RadBtnSaveWithMetadata_Click(object sender, EventArgs e)
        {
            // Only the value "cancelled" stops the save. A missing return value lets the save go
            // ahead.
            if (HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadataReturnValue"] != null)
            {
                if (HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadataReturnValue"].ToString() == "cancelled")
                {
                    gui.ShowNotification("The Package Variable window was closed or cancelled, you need to fill in and accept Package Variables in order to perform a reinstallation.", GarneRel.Core.GUI.RadAlertIconType.Warning, Page);
                    return;
                }
            }

            try
            {
                // The reinstall starts only when every variable was saved. A failure keeps the
                // dialog open with an error.
                if (SaveAllMetadata())
                {
                    Logging.AddNew(GarneRel.Core.LogType.System, "Package variables was updated.");
                    ReInstallComputers();                    
                    GarneRel.Core.GUI.CloseRadWindow(Page);
                }
                else
                {
                    gui.ShowNotification("Package variables saving failed.", GarneRel.Core.GUI.RadAlertIconType.Error, Page);
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Failed to save Package Variables." + ex.Message, GarneRel.Core.GUI.RadAlertIconType.Information, Page);
                Logging.AddNew(GarneRel.Core.LogType.System, "Role_Manage: Error in RadBtnSaveWithMetadata_Click: " + ex.Message);
            }
        }
        private bool SaveAllMetadata()
        {
            try
            {
                // The list is filled by the package variable window. If it is missing, the loop
                // throws, the error is logged and false is returned; a variable that cannot be
                // written also returns false, so the reinstall does not start.
                List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata> metadataList = (List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];

                foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata compMetadata in metadataList)
                {
                    foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.Package package in compMetadata.packageList)
                    {
                        // Takes the entries for this computer and package from the whole list.
                        List<GarneRel.Core.DAL.MetaData.ListEntry> entries = GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.GetMedatadaList(metadataList, compMetadata.computerId, package.PackageId);
                        foreach (GarneRel.Core.DAL.MetaData.ListEntry entry in entries)
                        {
                            Logging.Trace(GarneRel.Core.LogLevel.Debug, "Saving package variables " + entry.Variable + " = " + entry.Value + " to computer having id " + compMetadata.computerId + " on siteserver " + compMetadata.siteServer);
                            // Stops at the first failed write; variables already written stay on
                            // the computer.
                            if (!SaveMetadataToComputer(entry, compMetadata.computerId, compMetadata.siteCode, compMetadata.siteServer))
                                return false;
                        }
                    }
                }

                Logging.Trace(GarneRel.Core.LogLevel.Debug, "All package variables saved.");
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(GarneRel.Core.LogType.System, "Reinstall: Error in SaveAllMetadata: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Adds one variable to the computer through the given site server and site code. Any
        /// exception is logged and turned into false.
        /// </summary>
        private bool SaveMetadataToComputer(GarneRel.Core.DAL.MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                Core.ComputerVariable cvar = new Core.ComputerVariable();
                cvar.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(GarneRel.Core.LogType.System, "Reinstall: Error in SaveMetadataToComputer: " + ex.Message);
                return false;
            }
        }
    }
}
