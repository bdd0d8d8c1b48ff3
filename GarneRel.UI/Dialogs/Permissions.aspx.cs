/*
 * Edits the permissions that every security group holds on one class, one class instance or one
 * system page, chosen by the type, id and key query-string values. Page_Load reads those values,
 * binds the group grid and ticks boxes from the database only on the first request, and then calls
 * LoadData on every request to show and title the permission columns and check access.
 * ButtonSave_Click adds up the ticked permission ids per group, adds, updates or deletes the
 * stored entry, and clears the caches for that type. CheckAccess may transfer to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.MDT;
using Telerik.Web.UI;

namespace GarneRel.UI.Dialogs
{
    using Query = GarneRel.MDT.Query;
    public partial class Permissions : BaseDialog
    {
        /// <summary>
        /// Request state that Page_Load sets and the other methods read; securityType is "c", "i"
        /// or "p" in any case.
        /// </summary>
        string securityType = "";
        int securityTypeId = 0;
        string instanceKey = "";
        int securityGroupId = 0;


        protected void Page_Load(object sender, EventArgs e)
        {
            //  First let's save the settings
            securityType = Request.QueryString["type"];
            // A missing or non-numeric id leaves securityTypeId at 0, and LoadData then returns
            // early.
            int.TryParse(Request.QueryString["id"], out securityTypeId);
            instanceKey = Request.QueryString["key"];

            //  Then let's set the current security group id
            int.TryParse(HiddenFieldSecurityGroupID.Value, out securityGroupId);

            //  Load the data for the FIRST time
            if (!Page.IsPostBack)
                LoadControls();

            // Runs on postbacks as well, so the permission columns are visible and titled before
            // ButtonSave_Click reads col.Display, since click handlers run after Page_Load.
            LoadData();
        }


        /// <summary>
        /// Binds the groups sorted by name and must run before LoadPermissions, which walks the
        /// bound grid rows.
        /// </summary>
        private void LoadControls()
        {
            //  Load all security groups
            var securityGroups = SecurityGroup.GetAll(SecurityGroupItem.Field.Name);
            RadGridSecGroups.DataSource = securityGroups;
            RadGridSecGroups.DataBind();

            //  Load all permissions (from database)
            LoadPermissions();
        }


        /// <summary>
        /// Looks up the target object to build the label text, runs CheckAccess on it, and picks
        /// the class type that decides which permission columns are shown; any exception, including
        /// a failed int.Parse of the key, ends in the error notification.
        /// </summary>
        private void LoadData()
        {
            try
            {
                //  Check that we have a valid security type
                if (securityTypeId == 0 || string.IsNullOrEmpty(securityType)) return;


                //  Special handling for class instances (to set the class type):
                //  - Distribution Scopes and MDT


                string name = "";
                int classType = 0;

                // Unknown type letters fall through with an empty name and class type 0.
                switch (securityType.ToLower())
                {
                    //  ------------------------------------------------------------
                    //  Class
                    case "c":

                        SystemClassItem c = SystemClass.GetItem(securityTypeId);
                        if (c != null)
                        {
                            //  System Class \ Packages
                            CheckAccess(c.Id);

                            name = "System Class\\" + c.Name;
                            classType = c.ClassPermissions;
                        }

                        break;

                    //  ------------------------------------------------------------
                    //  Instance
                    case "i":

                        // For an instance, the id names its class and instanceKey names the
                        // object; the class alias then chooses which table resolves the key to a
                        // display name.
                        SystemClassItem i = SystemClass.GetItem(securityTypeId);
                        if (i != null)
                        {
                            CheckAccess(i.Id);

                            //  Set the name of the instance
                            name = i.Name;

                            //  Set the permissions associated with the class instance
                            classType = i.InstancePermissions;

                            //  Next we need to determine the NAME of the instance
                            switch (i.Alias.ToLower())
                            {
                                case "distribution":

                                    // int.Parse throws on a missing or non-numeric key, and the
                                    // catch below reports it.
                                    DistributionScopeItem ds = DistributionScope.GetItem(int.Parse(instanceKey));
                                    if (ds != null)
                                        name += "\\" + ds.Name;

                                    break;

                                case "mdtroles":

                                    // A role is added to the name only when GetRoleName returns a
                                    // non-empty string.
                                    int roleID = int.Parse(instanceKey);
                                    string roleName = Query.GetRoleName(roleID);
                                    if (roleName != "")
                                        name += "\\" + roleName;

                                    break;

                                case "packages":

                                    SoftwareItem s = Software.GetItem(int.Parse(instanceKey));
                                    if (s != null)
                                        name += "\\" + s.Name;

                                    break;
                                case "remotetools":

                                    RemoteToolItem rt = RemoteTool.GetItem(int.Parse(instanceKey));
                                    if (rt != null)
                                        name += "\\" + rt.DisplayName;

                                    break;

                                case "settings/numberserie":

                                    // Takes the first row of the filtered list; when nothing
                                    // matches, the [0] index throws and the catch below reports
                                    // it.
                                    OSDNumberSerie ns = OSDNumberSeries.GetAll("ID='" + int.Parse(instanceKey) + "'", "") [0];
                                    if (ns != null)
                                        name += "\\" + ns.Name;

                                    break;

                                case "settings/ou":

                                    OrganizationalUnit ou = OrganizationalUnits.GetItem(int.Parse(instanceKey));
                                    if (ou != null)
                                        name += "\\" + ou.Name;

                                    break;

                                case "settings/namingtemplates":

                                    OSDTemplateItem ot = OSDTemplate.GetItem(int.Parse(instanceKey));
                                    if (ot != null)
                                        name += "\\" + ot.Name;

                                    break;

                                case "computerview":

                                    ComputerViewItem cv = ComputerView.GetItem(int.Parse(instanceKey));
                                    if (cv != null)
                                        name += "\\" + cv.Name;

                                    break;

                                case "softwareview":

                                    SoftwareViewItem sv = SoftwareView.GetItem(int.Parse(instanceKey));
                                    if (sv != null)
                                        name += "\\" + sv.Name;

                                    break;

                                case "userview":

                                    UserViewItem uv = UserView.GetItem(int.Parse(instanceKey));
                                    if (uv != null)
                                        name += "\\" + uv.Name;

                                    break;

                                case "deviceview":

                                    DeviceViewItem dv = DeviceView.GetItem(int.Parse(instanceKey));
                                    if (dv != null)
                                        name += "\\" + dv.Name;

                                    break;

                                case "packagetemplate":

                                    PackageTemplateItem pt = PackageTemplate.GetItem(int.Parse(instanceKey));
                                    if (pt != null)
                                        name += "\\" + pt.TemplateName;

                                    break;

                                case "applicationtemplate":

                                    ApplicationTemplateItem at = ApplicationTemplate.GetItem(int.Parse(instanceKey));
                                    if (at != null)
                                        name += "\\" + at.TemplateName;

                                    break;

                                case "tasksequencetemplate":

                                    TaskSequenceTemplateItem tt = TaskSequenceTemplate.GetItem(int.Parse(instanceKey));
                                    if (tt != null)
                                        name += "\\" + tt.TemplateName;

                                    break;

                                case "packagedeploymenttemplate":

                                    PackageDeploymentTemplateItem pdt = PackageDeploymentTemplate.GetItem(int.Parse(instanceKey));
                                    if (pdt != null)
                                        name += "\\" + pdt.TemplateName;

                                    break;

                                case "applicationdeploymenttemplate":

                                    ApplicationDeploymentTemplateItem adt = ApplicationDeploymentTemplate.GetItem(int.Parse(instanceKey));
                                    if (adt != null)
                                        name += "\\" + adt.TemplateName;

                                    break;

                                case "tasksequencedeploymenttemplate":

                                    TaskSequenceDeploymentTemplateItem tdt = TaskSequenceDeploymentTemplate.GetItem(int.Parse(instanceKey));
                                    if (tdt != null)
                                        name += "\\" + tdt.TemplateName;

                                    break;
                            }
                        }
                        break;

                    //  ------------------------------------------------------------
                    //  Pages
                    case "p":

                        SystemPageItem p = SystemPage.GetItem(securityTypeId);
                        if (p != null)
                        {
                            CheckAccess(p.SystemClassId);

                            //  System Page \ My Page
                            name = "System Page\\" + p.Title;
                            // Pages use class type 1 when SecurityPermission.GetAll fetches their
                            // permission definitions.
                            classType = 1;
                        }
                        break;
                }

                //  Set permission card name
                if (name != "")
                    LabelObjectName.Text = "Object Name: " + name;


                //  Setup columns with correct permission definitions
                IList<SecurityPermissionItem> permissions = SecurityPermission.GetAll(classType);
                foreach (SecurityPermissionItem permission in permissions)
                {
                    // Grid columns are matched to definitions by the unique name "perm_" plus the
                    // permission id, for example "perm_4" for id 4; a definition with no such
                    // column is skipped.
                    GridColumn col = RadGridSecGroups.Columns.FindByUniqueName("perm_" + permission.Id);
                    if (col != null)
                    {
                        col.Display = true;
                        col.HeaderText = permission.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error loading permission data. " + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }


        /// <summary>
        /// Ticks each group's boxes from its stored entry; a group with no entry gets an empty
        /// dictionary, so all its boxes are cleared.
        /// </summary>
        private void LoadPermissions()
        {
            try
            {
                foreach (GridDataItem item in RadGridSecGroups.Items)
                {
                    //  Cast the item to an int value
                    int groupId = Convert.ToInt32(item["GroupID"].Text);

                    // Get the corrensponding security group item
                    SecurityGroupItem group = SecurityGroup.GetItem(groupId);
                    // A null securityType would throw on the comparison here and end in the catch
                    // below, not pass as empty.
                    if (group != null && securityType != string.Empty)
                    {
                        Dictionary<int, string> permissions = new Dictionary<int, string>();

                        //  We need to find the permissions based on the above query
                        switch (securityType.ToLower())
                        {
                                //  Class
                            case "c":

                                SecurityClassPermissionItem cp = SecurityClassPermission.GetItem(securityTypeId, groupId);
                                if (cp != null)
                                    permissions = cp.GetPermissions();

                                break;

                                //  Instance
                            case "i":

                                SecurityInstancePermissionItem ip = SecurityInstancePermission.GetItem(securityTypeId, instanceKey, groupId);
                                if (ip != null)
                                    permissions = ip.GetPermissions();

                                break;

                                //  Page
                            case "p":

                                SecurityPagePermissionItem pp = SecurityPagePermission.GetItem(securityTypeId, groupId);
                                if (pp != null)
                                    permissions = pp.GetPermissions();

                                break;
                        }

                        //  Loop through all columns and check current state
                        foreach (GridColumn col in RadGridSecGroups.Columns)
                        {
                            if (col.UniqueName.Contains("perm_"))
                            {
                                // The CheckBox is expected at index 1 of the cell's controls.
                                CheckBox cb = (CheckBox) item[col.UniqueName].Controls[1];
                                // The permission id is the text after the first underscore of the
                                // CheckBox ID, so an ID such as "x_8" gives 8; text that is not a
                                // number throws.
                                int permID = Convert.ToInt32(cb.ID.Substring(cb.ID.IndexOf("_") + 1));

                                // A box is ticked when its id is a key in the stored permissions.
                                cb.Checked = permissions.ContainsKey(permID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error loading permission data. " + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }


        /// <summary>
        /// For each grid row, sums the ids of the ticked boxes in the displayed permission columns
        /// and writes the sum to that group's entry for the current type, then clears the caches
        /// and closes the window.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            //  Cycle through security group entries
            foreach (GridDataItem item in RadGridSecGroups.Items)
            {
                // Running sum of ticked ids; for example, ticked boxes with ids 1 and 4 give 5.
                int permID = 0;
                // Reuses the field for the group of the current row.
                securityGroupId = Convert.ToInt32(item["GroupID"].Text);

                //  We need to iterate through columns to check the checkbox states
                foreach (GridColumn col in RadGridSecGroups.Columns)
                {
                    // Hidden columns are left out of the sum even if their box is ticked.
                    if (col.UniqueName.Contains("perm_") && col.Display == true)
                    {
                        CheckBox cb = (CheckBox) item[col.UniqueName].Controls[1];
                        int id = Convert.ToInt32(cb.ID.Substring(cb.ID.IndexOf("_") + 1));

                        //  Add the current permission level
                        if (cb.Checked)
                            permID += id;
                    }

                    //  We need to check if we need to add or update a entry, depending on existence
                    switch (securityType.ToLower())
                    {
                            //  Class
                        case "c":

                            // The switch sits inside the column loop, so the entry is re-read and
                            // written after each column with the sum so far; after the last column
                            // it holds the full sum for the row.
                            SecurityClassPermissionItem cc = SecurityClassPermission.GetItem(securityTypeId, securityGroupId);
                            if (cc == null)
                            {
                                //  No entry exists, we need to create one
                                if (permID > 0)
                                {
                                    // An entry is created only when the sum is above 0, and an
                                    // existing entry is deleted when the sum is 0.
                                    cc = SecurityClassPermission.AddNew(securityTypeId, securityGroupId);
                                    cc.Permissions = permID;
                                    cc.Save();
                                }
                            }
                            else
                            {
                                //  An entry exists - modify or delete
                                if (permID == 0)
                                    cc.Delete();
                                else
                                {
                                    cc.Permissions = permID;
                                    cc.Save();
                                }
                            }

                            break;

                            //  Instance
                        case "i":

                            // Instance entries are also keyed by instanceKey, so each object of a
                            // class holds its own permissions.
                            SecurityInstancePermissionItem ii = SecurityInstancePermission.GetItem(securityTypeId, instanceKey, securityGroupId);
                            if (ii == null)
                            {
                                //  No entry exists, we need to create one
                                if (permID > 0)
                                {
                                    ii = SecurityInstancePermission.AddNew(securityTypeId, instanceKey, securityGroupId);
                                    ii.Permissions = permID;
                                    ii.Save();
                                }
                            }
                            else
                            {
                                //  An entry exists - modify or delete
                                if (permID == 0)
                                    ii.Delete();
                                else
                                {
                                    ii.Permissions = permID;
                                    ii.Save();
                                }
                            }

                            break;

                            //  Pages
                        case "p":

                            // Page entries follow the same create, update or delete rule as class
                            // entries.
                            SecurityPagePermissionItem pp = SecurityPagePermission.GetItem(securityTypeId, securityGroupId);
                            if (pp == null)
                            {
                                //  No entry exists, we need to create one
                                if (permID > 0)
                                {
                                    pp = SecurityPagePermission.AddNew(securityTypeId, securityGroupId);
                                    pp.Permissions = permID;
                                    pp.Save();
                                }
                            }
                            else
                            {
                                //  An entry exists - modify or delete
                                if (permID == 0)
                                    pp.Delete();
                                else
                                {
                                    pp.Permissions = permID;
                                    pp.Save();
                                }
                            }

                            break;
                    }
                }
            }


            //  Make sure to clear the saved object
            switch (securityType.ToLower())
            {
                    //  Class
                case "c":
                    // Class permission changes clear every cached class permission.
                    Caching.RemoveAll(Caching.OBJECT_TYPE.ClassPermissions);
                    break;

                    //  Instance
                case "i":

                    //  Get class alias
                    string classAlias = Library.GetSystemClassAlias(securityTypeId);
                    // Only these three aliases clear extra caches; other instance classes rely on
                    // the shared clears below.
                    switch (classAlias.ToLower())
                    {
                        case "distribution":
                            Caching.RemoveAll(Caching.OBJECT_TYPE.BootImages);
                            Caching.RemoveAll(Caching.OBJECT_TYPE.DistributionScopeCollections);
                            break;

                        case "mdtroles":
                            Caching.RemoveAll(Caching.OBJECT_TYPE.MDTRoles);
                            break;

                        case "packages":
                            Caching.RemoveAll(Caching.OBJECT_TYPE.Packages);
                            break;
                    }
                    break;

                    //  Page
                case "p":

                    // Page permission changes rebuild the sitemaps.
                    ReloadSitemaps();
                    break;
            }


            //  Clear list of accessible pages
            Caching.RemoveAll(Caching.OBJECT_TYPE.SpecificPermissions);
            // Runs for every type, so the cached page lists and specific permissions are rebuilt
            // on the next use.
            Caching.RemoveAllCustomStartingWith("SystemPages");


            //  Save done, close window
            GUI.CloseRadWindow(Page);
        }


        /// <summary>
        /// Checks access for the object being edited: stops the page with an access-denied transfer
        /// unless the user is a system admin or has view permission on the given class.
        /// </summary>
        private void CheckAccess(int classID)
        {
            // Looks up the class by securityTypeId, not by classID; a missing class throws on the
            // alias check below.
            SystemClassItem sci = SystemClass.GetItem(securityTypeId);
            // Only an exact uppercase "I" for a class with alias "packages" skips the check; a
            // lowercase "i" does not.
            if (securityType == "I" && sci.Alias == "packages")
            {
                Logging.Trace(LogLevel.Information, "Package owners is allowed to access this page");
                return;
            }


            if (!IsSystemAdmin && !HasClassPermission(classID, GarneRel.Core.Security.PermissionType.view))
            {
                // The error page is told whether it is shown inside a dialog.
                Server.Transfer("/Error.aspx?type=" + PageError.AccessDenied + "&dialog=" + isDialog);
            }
        }


        /// <summary>
        /// Closes the window without saving anything.
        /// </summary>
        protected void RadButton1_Click(object sender, EventArgs e)
        {
            //  Cancel, close window
            GUI.CloseRadWindow(Page);
        }
    }
}
