/*
 * Edits the rights of one security group: which page areas in a tree it may open, which per-class
 * permissions it holds in a grid, and a set of named deployment settings. On first load the group
 * combo box and the area tree are filled. Picking a group stores its id in the static
 * currentGroupID, rebinds the grid, and loads the named settings and tree checks for that group.
 * The save button writes all three parts back for that id in turn, then clears the related cache
 * entries. Every read and write keys on currentGroupID, so a group must be chosen before any of it
 * has effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.Helpers;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public class SecurityAreas : BaseDialog
    {
        protected RadSplitter RadSplitterSecView;
        
        protected RadPane RadPaneSecViewListUpper1;

        protected RadToolBar RadToolBarUpper;
        protected RadPane RadPaneSecViewListUpper;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelUpper;
        protected RadAjaxPanel RadAjaxPanelUpper;
        protected RadTreeView RadTreeViewAreas;
        protected System.Web.UI.WebControls.CheckBox CheckBoxAllowBuiltInCollectionTargeting;
        protected System.Web.UI.WebControls.CheckBox CheckBoxAllowADDeployment;
        protected System.Web.UI.WebControls.CheckBox CheckBoxAllowServerDeployment;
        protected System.Web.UI.WebControls.CheckBox CheckBoxLimitPackages;
        protected RadNumericTextBox RadNumericTextBoxPackageAmount;
        protected System.Web.UI.WebControls.Label LabelMaxSoftwareItems;
        protected System.Web.UI.WebControls.CheckBox CheckBoxLimitResources;
        protected RadNumericTextBox RadNumericTextBoxResourceAmount;
        protected System.Web.UI.WebControls.Label LabelDeploymentResourceAmount;
        protected System.Web.UI.WebControls.CheckBox CheckBoxResourceThreshold;
        protected RadNumericTextBox RadNumericTextBoxResourceThreshold;
        protected System.Web.UI.WebControls.Label LabelResourceWarningThreshold;

        protected RadSplitBar RadSplibarSecArea;
        
        protected RadPane RadPaneSecViewLower;

        protected System.Web.UI.WebControls.HiddenField HiddenFieldSecurityGroupID;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelLower;
        protected RadAjaxPanel RadAjaxPanelLower;
        protected RadToolBar RadToolBarGlobalRights;
        protected RadGrid RadGridSecurity;

        /// <summary>
        /// Static, so one value is shared by every page instance and request in the application
        /// domain rather than kept per user. It is 0 until a group is picked, and the save, grid
        /// enabling and area loading all test it against 0.
        /// </summary>
        private static int currentGroupID = 0;

        /// <summary>
        /// Row shape bound to RadGridSecurity: one entry per system class, with permission flags
        /// decoded from its ClassPermissions mask in RadGridSecurity_NeedDataSource.
        /// </summary>
        private class ClassPermissionEntry
        {
            public int SystemClassID { get; set; }
            public string SystemClassName { get; set; }

            public bool ViewPermission { get; set; }
            public bool CreatePermission { get; set; }
            public bool ModifyPermission { get; set; }
            public bool DeletePermission { get; set; }
            public bool ManagePermission { get; set; }
        }

        /// <summary>
        /// Only the first request fills the combo box and tree and runs CheckState; on postbacks
        /// the bound controls are left as they are and the group comes from currentGroupID.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadSecurityGroups();
                LoadPages();
                CheckState();
            }
        }

        private void LoadSecurityGroups()
        {
            // The combo box sits inside a toolbar item, so it is found first by the item's text
            // and then by control id. The same two-step lookup is repeated in CheckState and in
            // the selection handler.
            var item = RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton");
            var cbx = (RadComboBox)item.FindControl("RadComboBoxSecurityGroups");
            if (cbx != null)
            {
                // Groups come back ordered by the Name field. The text and value field strings
                // must match property names of the returned items.
                cbx.DataSource = Core.DAL.SecurityGroup.GetAll(SecurityGroupItem.Field.Name);
                cbx.DataTextField = "Name";
                cbx.DataValueField = "id";

                cbx.DataBind();
            }
        }

        private void LoadPages()
        {
            // The flat list of page areas becomes a hierarchy through DataFieldID and
            // DataFieldParentID: each area is nested under the node whose ID equals its
            // ParentArea. Node values hold the area ID as text, which the check and save methods
            // parse back.
            RadTreeViewAreas.DataSource = PageArea.GetAll();
            RadTreeViewAreas.DataTextField = PageAreaItem.Field.Area.ToString();
            RadTreeViewAreas.DataValueField = PageAreaItem.Field.ID.ToString();
            RadTreeViewAreas.DataFieldID = PageAreaItem.Field.ID.ToString();
            RadTreeViewAreas.DataFieldParentID = PageAreaItem.Field.ParentArea.ToString();
            RadTreeViewAreas.DataBind();
        }

        /// <summary>
        /// With a group already selected, the upper loading panel is enabled. With an empty
        /// selection, the group tooltip is shown so the user is pointed at the combo box first.
        /// </summary>
        private void CheckState()
        {
            var item = RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton");
            var cbx = (RadComboBox)item.FindControl("RadComboBoxSecurityGroups");
            if (cbx != null)
            {
                if (cbx.SelectedValue != string.Empty)
                {
                    RadAjaxLoadingPanelUpper.Enabled = true;
                }
                else
                {
                    var tip = (RadToolTip)item.FindControl("RadToolTipGroup");
                    tip.Show();
                }
            }
        }

        /// <summary>
        /// Clears every check, then checks and selects each node whose value matches an area mapped
        /// to currentGroupID. It walks the flat node list from GetAllNodes, so mapped areas at any
        /// depth are found.
        /// </summary>
        private void SetCheckBoxes()
        {
            RadTreeViewAreas.UncheckAllNodes();
            var allowedAreas = PageAreaToSecurityGroup.GetByField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID,
                Comparison.Equals, currentGroupID);
            var nodes = RadTreeViewAreas.GetAllNodes();
            foreach (var item in allowedAreas)
            {
                // Node values are strings, so the mapped area ID is turned into text for the
                // comparison; an area ID of 12 matches a node whose value is "12".
                var node = nodes.Where(nd => nd.Value == item.FK_PageAreaID.ToString()).FirstOrDefault();
                node.Selected = true;
                node.Checked = true;
            }
        }

        /// <summary>
        /// Checks tree nodes down to the second child level from the mapping rows of
        /// currentGroupID, and does nothing while no group is chosen. When the group has no rows at
        /// all, every visited node is unchecked. When it has rows, matching nodes are checked and
        /// the rest keep their current state.
        /// </summary>
        private void SetAreaCheckboxes()
        {
            if (currentGroupID > 0)
            {
                var allowedAreas = PageAreaToSecurityGroup.GetByField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID,
                    Comparison.Equals, currentGroupID);

                // Loop all rootnodes
                foreach (RadTreeNode rootPageAreaNode in RadTreeViewAreas.Nodes)
                {
                    // Check if rootpagearea can be found in page area to group table
                    if (allowedAreas.Count > 0)
                    {
                        var rootPageArea = allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(rootPageAreaNode.Value))
                            .FirstOrDefault();
                        // Root matches are only checked here, not selected, unlike level 1
                        // matches.
                        if (rootPageArea != null)
                            rootPageAreaNode.Checked = true;
                    }
                    else
                    {
                        rootPageAreaNode.Checked = false;
                    }
                    // Loop all level1 childnodes in rootnode
                    foreach (RadTreeNode level1PageAreaNode in rootPageAreaNode.Nodes)
                    {
                        // Check if level1pagearea can be found in page area to group table
                        if (allowedAreas.Count > 0)
                        {
                            var level1PageArea =
                                allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(level1PageAreaNode.Value))
                                    .FirstOrDefault();
                            if (level1PageArea != null)
                            {
                                // Level 1 matches are marked selected as well as checked, and the
                                // node with the same value is also looked up in the flat node list
                                // and marked the same way.
                                level1PageAreaNode.Selected = true;
                                level1PageAreaNode.Checked = true;
                                var level1PageAreaNodeFound =
                                    RadTreeViewAreas.GetAllNodes().Where(nd => nd.Value == level1PageAreaNode.Value).FirstOrDefault();
                                level1PageAreaNodeFound.Selected = true;
                                level1PageAreaNodeFound.Checked = true;
                            }
                        }
                        else
                        {
                            level1PageAreaNode.Checked = false;
                        }
                        // Loop all level2 childnodes in level1node
                        foreach (RadTreeNode level2PageAreaNode in level1PageAreaNode.Nodes)
                        {
                            // Check if level2pagearea can be found in page area to group table
                            if (allowedAreas.Count > 0)
                            {
                                var level2PageArea =
                                    allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(level2PageAreaNode.Value))
                                        .FirstOrDefault();
                                if (level2PageArea != null)
                                    level2PageAreaNode.Checked = true;
                            }
                            else
                            {
                                level2PageAreaNode.Checked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the grid rows from all system classes ordered by name. It keeps only classes
        /// whose ClassPermissions mask is above 0 and whose name is not in the hidden list. Each
        /// row's flags are read from single bits of that mask.
        /// </summary>
        protected void RadGridSecurity_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            var items = new List<ClassPermissionEntry>();
            var classes = Core.DAL.SystemClass.GetAll(SystemClassItem.Field.Name);
            foreach (var systemClassItem in classes)
            {
                if (systemClassItem.ClassPermissions > 0)
                {
                    var item = new ClassPermissionEntry();

                    item.SystemClassID = systemClassItem.Id;
                    item.SystemClassName = systemClassItem.Name;

                    var value = systemClassItem.ClassPermissions;
                    // Bit 4 (value 16) means manage, bit 2 (4) modify, bit 3 (8) delete and bit 0
                    // (1) view. For a mask of 13, binary 1101, view, modify and delete are set and
                    // manage is not. No bit is tested for CreatePermission, so it stays false.
                    if ((value & (1 << 4)) != 0)
                    {
                        item.ManagePermission = true;
                    }
                    if ((value & (1 << 2)) != 0)
                    {
                        item.ModifyPermission = true;
                    }
                    if ((value & (1 << 3)) != 0)
                    {
                        item.DeletePermission = true;
                    }
                    if ((value & (1 << 0)) != 0)
                    {
                        item.ViewPermission = true;
                    }

                    // Hide unused classes
                    var ignore = item.SystemClassName == "Devices" ||
                                 item.SystemClassName == "Distribution" ||
                                 item.SystemClassName == "Software Order";

                    if (!ignore)
                    {
                        items.Add(item);
                    }
                }
            }

            // Only the data source is set here; the grid binds it itself, both on first render and
            // after Rebind in the selection handler.
            RadGridSecurity.DataSource = items;
        }

        /// <summary>
        /// For each data row, reloads the system class by the ID shown in the SystemClassID cell.
        /// It then sets the check boxes of the permission columns from what currentGroupID holds
        /// for that class.
        /// </summary>
        protected void RadGridSecurity_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                // Get the instance of the right type
                var dataBoundItem = e.Item as GridDataItem;

                // The cell text is parsed as an int, so the SystemClassID column must render the
                // ID as plain text.
                var systemClass = Core.DAL.SystemClass.GetItem(
                    int.Parse(dataBoundItem["SystemClassID"].Text));

                if (systemClass.ClassPermissions > 0)
                {
                    var systemClassMask = systemClass.ClassPermissions;
                    var availableOptions = new Dictionary<int, string>();
                    // If the group has no stored record for this class, availableOptions stays
                    // empty and every check box in the row ends up unchecked.
                    var permissions = SecurityClassPermission.GetItem(systemClass.Id, currentGroupID);
                    if (permissions != null)
                    {
                        availableOptions = permissions.GetPermissions();
                    }

                    // Only permissions returned for this class's mask get a visible check box. A
                    // column named perm_ plus the permission ID must exist in the grid, or that
                    // permission is skipped.
                    var allPermissions = Core.DAL.SecurityPermission.GetAll(systemClassMask);

                    foreach (var permission in allPermissions)
                    {
                        var column = RadGridSecurity.Columns.FindByUniqueName("perm_" + permission.Id.ToString());
                        if (column != null)
                        {

                            // The check box is taken from index 1 of the cell's controls. The
                            // number after the underscore in its ID is looked up in the group's
                            // permission keys, so an ID such as chk_4 is checked when key 4 is
                            // present.
                            var checkBox = (System.Web.UI.WebControls.CheckBox)dataBoundItem[column.UniqueName].Controls[1];
                            if (checkBox != null)
                            {
                                checkBox.Visible = true;

                                var id = Convert.ToInt32(checkBox.ID.Substring(checkBox.ID.IndexOf("_") + 1));
                                checkBox.Checked = availableOptions.ContainsKey(id);

                                // Boxes stay disabled until a group is chosen, because there is no
                                // group to save them for.
                                checkBox.Enabled = currentGroupID > 0;

                            }
                        }
                    }
                }

                // The Empty column's text is blanked on every data row.
                dataBoundItem["Empty"].Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs when a group is picked. The first combo item is removed if its value is empty, so
        /// once a real group has been chosen the empty choice cannot be picked again.
        /// </summary>
        protected void RadComboBoxSecurityGroups_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var item = RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton");
            var cbx = (RadComboBox)item.FindControl("RadComboBoxSecurityGroups");
            if (cbx != null)
            {
                if (cbx.SelectedValue != string.Empty)
                {
                    if (cbx.Items[0].Value == string.Empty)
                        cbx.Items[0].Remove();

                    // currentGroupID must be set before Rebind. The grid's data-bound handler
                    // reads it to load the group's class permissions and to enable the check
                    // boxes, and LoadSpecificPermissions and SetCheckBoxes read it too.
                    currentGroupID = int.Parse(cbx.SelectedValue);
                    RadGridSecurity.Rebind();

                    LoadSpecificPermissions();

                    SetCheckBoxes();
                    RadAjaxLoadingPanelUpper.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Reads each named setting of currentGroupID into its control. A missing record reads as
        /// off, or as the default amount. Each allow or limit box is checked only when its stored
        /// value is above 0.
        /// </summary>
        private void LoadSpecificPermissions()
        {
            #region Deployment Permissions
            // Settings are fetched by name and group ID; these name strings must match the ones
            // written in SaveSpecificPermissions.
            var permission = SecurityGroupPermissions.GetItem("AllowADDeployment", currentGroupID);
            CheckBoxAllowADDeployment.Checked = permission != null && permission.Value > 0;

            permission = SecurityGroupPermissions.GetItem("AllowServerDeployment", currentGroupID);
            CheckBoxAllowServerDeployment.Checked = permission != null && permission.Value > 0;

            permission = SecurityGroupPermissions.GetItem("PackageDeploymentLimitAmount", currentGroupID);
            CheckBoxLimitPackages.Checked = permission != null && permission.Value > 0;
            // The package amount shows any stored value of 0 or more, so a stored 0 shows 0 with
            // the box unchecked. A stored -1, the value saved when the limit is off, also shows 0.
            if (permission != null && permission.Value > -1)
                RadNumericTextBoxPackageAmount.Value = permission.Value;
            else
                RadNumericTextBoxPackageAmount.Value = 0;

            permission = SecurityGroupPermissions.GetItem("ResourceDeploymentLimitAmount", currentGroupID);
            CheckBoxLimitResources.Checked = permission != null && permission.Value > 0;
            // Unlike the package amount, the resource amount is shown only when above 0; a stored
            // 0 or -1 both show 0.
            if (permission != null && permission.Value > 0)
                RadNumericTextBoxResourceAmount.Value = permission.Value;
            else
                RadNumericTextBoxResourceAmount.Value = 0;

            permission = SecurityGroupPermissions.GetItem("ResourceWarningThreshold", currentGroupID);
            // 1000 is the value saved when the threshold box is off. A missing record or a stored
            // 1000 therefore leaves the box unchecked and shows 1000, while any other stored
            // value, such as 80, checks the box and shows 80.
            CheckBoxResourceThreshold.Checked = permission != null && permission.Value != 1000;
            if (permission != null && permission.Value != 1000)
                RadNumericTextBoxResourceThreshold.Value = permission.Value;
            else
                RadNumericTextBoxResourceThreshold.Value = 1000;


            permission = SecurityGroupPermissions.GetItem("AllowBuiltinCollectionTargeting", currentGroupID);
            CheckBoxAllowBuiltInCollectionTargeting.Checked = permission != null && permission.Value > 0;

            #endregion
        }

        /// <summary>
        /// Writes each named setting of currentGroupID. An existing record is updated and saved; a
        /// missing one is created through AddNew with the value. Check boxes are stored as 1 or 0
        /// via Convert.ToInt32. Nothing is written while currentGroupID is 0.
        /// </summary>
        private void SaveSpecificPermissions()
        {
            #region Deployment Permissions

            if (currentGroupID > 0)
            {
                var permission = SecurityGroupPermissions.GetItem("AllowADDeployment", currentGroupID);

                if (permission != null)
                {
                    permission.Name = "AllowADDeployment";
                    permission.Value = Convert.ToInt32(CheckBoxAllowADDeployment.Checked);
                    permission.Save();
                }
                else
                {
                    permission = SecurityGroupPermissions.AddNew("AllowADDeployment", currentGroupID,
                        Convert.ToInt32(CheckBoxAllowADDeployment.Checked));
                }


                permission = SecurityGroupPermissions.GetItem("AllowServerDeployment", currentGroupID);

                if (permission != null)
                {
                    permission.Name = "AllowServerDeployment";
                    permission.Value = Convert.ToInt32(CheckBoxAllowServerDeployment.Checked);
                    permission.Save();
                }
                else
                {
                    permission = SecurityGroupPermissions.AddNew("AllowServerDeployment", currentGroupID,
                        Convert.ToInt32(CheckBoxAllowServerDeployment.Checked));
                }


                permission = SecurityGroupPermissions.GetItem("PackageDeploymentLimitAmount", currentGroupID);

                if (permission != null)
                {
                    permission.Name = "PackageDeploymentLimitAmount";
                    // With the limit on, an empty amount box is saved as 0. With it off, -1 is
                    // saved whatever the box holds, and LoadSpecificPermissions reads that back as
                    // unchecked with 0 shown.
                    if (CheckBoxLimitPackages.Checked)
                        permission.Value = RadNumericTextBoxPackageAmount.Value == null ? 0 : (int)RadNumericTextBoxPackageAmount.Value;
                    else
                        permission.Value = -1;
                    permission.Save();
                }
                else
                {
                    // Same rule as the update branch: the amount, or 0 when empty, replaced by -1
                    // when the limit is off.
                    var value = RadNumericTextBoxPackageAmount.Value == null ? 0 : (int)RadNumericTextBoxPackageAmount.Value;
                    if (!CheckBoxLimitPackages.Checked)
                        value = -1;
                    permission = SecurityGroupPermissions.AddNew("PackageDeploymentLimitAmount", currentGroupID, value);
                }


                permission = SecurityGroupPermissions.GetItem("ResourceDeploymentLimitAmount", currentGroupID);

                if (permission != null)
                {
                    permission.Name = "ResourceDeploymentLimitAmount";
                    if (CheckBoxLimitResources.Checked)
                        permission.Value = RadNumericTextBoxResourceAmount.Value == null ? 0 : (int)RadNumericTextBoxResourceAmount.Value;
                    else
                        permission.Value = -1;
                    permission.Save();
                }
                else
                {

                    var value = RadNumericTextBoxResourceAmount.Value == null ? 0 : (int)RadNumericTextBoxResourceAmount.Value;
                    if (!CheckBoxLimitResources.Checked)
                        value = -1;
                    permission = SecurityGroupPermissions.AddNew("ResourceDeploymentLimitAmount", currentGroupID, value);
                }

                permission = SecurityGroupPermissions.GetItem("ResourceWarningThreshold", currentGroupID);
                if (permission != null)
                {
                    if (CheckBoxResourceThreshold.Checked)
                    {
                        permission.Name = "ResourceWarningThreshold";
                        // With the threshold on, an entered 1000 is saved as 100, because
                        // LoadSpecificPermissions would read a stored 1000 as off; any other
                        // amount is stored as entered. Turning the threshold off stores 1000.
                        permission.Value = RadNumericTextBoxResourceThreshold.Value == 1000 ? 100 : (int)RadNumericTextBoxResourceThreshold.Value;
                        permission.Save();
                    }
                    else
                    {
                        permission.Name = "ResourceWarningThreshold";
                        permission.Value = 1000;
                        permission.Save();
                    }
                }
                else
                {
                    if (CheckBoxResourceThreshold.Checked)
                    {
                        // Creating a missing record follows the same rule: an entered 1000 becomes
                        // 100, and off stores 1000.
                        var value = RadNumericTextBoxResourceThreshold.Value == 1000 ? 100 : (int)RadNumericTextBoxResourceThreshold.Value;
                        permission = SecurityGroupPermissions.AddNew("ResourceWarningThreshold", currentGroupID, value);
                    }
                    else
                    {
                        permission = SecurityGroupPermissions.AddNew("ResourceWarningThreshold", currentGroupID, 1000);
                    }
                }

                permission = SecurityGroupPermissions.GetItem("AllowBuiltinCollectionTargeting", currentGroupID);

                if (permission != null)
                {
                    permission.Name = "AllowBuiltinCollectionTargeting";
                    permission.Value = Convert.ToInt32(CheckBoxAllowBuiltInCollectionTargeting.Checked);
                    permission.Save();
                }
                else
                {
                    permission = SecurityGroupPermissions.AddNew("AllowBuiltinCollectionTargeting", currentGroupID,
                        Convert.ToInt32(CheckBoxAllowBuiltInCollectionTargeting.Checked));
                }
            }
            #endregion
        }

        /// <summary>
        /// The root nodes and tree levels 1 and 2 are synchronised with the mapping table.
        /// </summary>
        private void SavePageAreaSecurity()
        {
            // The group's mapping rows are read once up front, and each node at the root, first
            // and second level is compared with that snapshot. A Checked node with no row gets one
            // added; a node in any other check state, including a partly checked parent, has its
            // row deleted. Nodes deeper than the second level are not visited.
            var allowedAreas = PageAreaToSecurityGroup.GetByField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID,
                    Comparison.Equals, currentGroupID);

            // Loop all rootnodes
            foreach (Telerik.Web.UI.RadTreeNode rootPageAreaNode in RadTreeViewAreas.Nodes)
            {
                // Root nodes, such as every Browse area, are saved as their children are
                var rootNodeInDb = allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(rootPageAreaNode.Value)).FirstOrDefault();
                if (rootPageAreaNode.CheckState == Telerik.Web.UI.TreeNodeCheckState.Checked)
                {
                    if (rootNodeInDb == null) PageAreaToSecurityGroup.AddNew(int.Parse(rootPageAreaNode.Value), currentGroupID);
                }
                else if (rootNodeInDb != null)
                {
                    // The row is fetched again by area and group to obtain a deletable item,
                    // rather than deleting the snapshot entry.
                    var removeItem = PageAreaToSecurityGroup.GetItem(int.Parse(rootPageAreaNode.Value), currentGroupID);
                    if (removeItem != null) removeItem.Delete();
                }
                // Loop all level1 childnodes in rootnode
                foreach (Telerik.Web.UI.RadTreeNode level1PageAreaNode in rootPageAreaNode.Nodes)
                {
                    var level1NodeInDb =
                        allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(level1PageAreaNode.Value))
                            .FirstOrDefault();
                    if (level1PageAreaNode.CheckState == Telerik.Web.UI.TreeNodeCheckState.Checked)
                    {
                        if (level1NodeInDb != null)
                        {
                            // Already in database
                        }
                        else
                        {
                            PageAreaToSecurityGroup.AddNew(int.Parse(level1PageAreaNode.Value), currentGroupID);
                        }
                    }
                    else
                    {
                        if (level1NodeInDb != null)
                        {
                            var removeItem = PageAreaToSecurityGroup.GetItem(int.Parse(level1PageAreaNode.Value),
                                currentGroupID);
                            if (removeItem != null) removeItem.Delete();
                        }
                        else
                        {
                            // Not in database
                        }
                        
                    }
                    // Loop all level2 childnodes in level1node
                    foreach (Telerik.Web.UI.RadTreeNode level2PageAreaNode in level1PageAreaNode.Nodes)
                    {
                        var level2NodeInDb =
                            allowedAreas.Where(x => x.FK_PageAreaID == int.Parse(level2PageAreaNode.Value))
                                .FirstOrDefault();
                        if (level2PageAreaNode.CheckState == Telerik.Web.UI.TreeNodeCheckState.Checked)
                        {
                            if (level2NodeInDb != null)
                            {
                                // Already in database
                            }
                            else
                            {
                                PageAreaToSecurityGroup.AddNew(int.Parse(level2PageAreaNode.Value), currentGroupID);
                            }
                        }
                        else
                        {
                            if (level2NodeInDb != null)
                            {
                                var removeItem = PageAreaToSecurityGroup.GetItem(int.Parse(level2PageAreaNode.Value),
                                    currentGroupID);
                                if (removeItem != null) removeItem.Delete();
                            }
                            else
                            {
                                // Not in database
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds each grid row's permission mask by adding the number at the end of the ID of
        /// every checked box in a displayed perm_ column; boxes with IDs ending in 1 and 4 give a
        /// mask of 5. The class record for currentGroupID is then created when the mask is above 0
        /// and no record exists, deleted when the mask is 0, and otherwise updated.
        /// </summary>
        private void SaveGlobalRights()
        {
            foreach (GridDataItem row in RadGridSecurity.Items)
            {
                var systemClass = Core.DAL.SystemClass.GetItem(
                    int.Parse(row["SystemClassID"].Text));

                var classMask = 0;

                foreach (GridColumn column in RadGridSecurity.Columns)
                {
                    // Columns without perm_ in their name, or hidden ones, add nothing to the
                    // mask.
                    if (column.UniqueName.Contains("perm_") && column.Display)
                    {
                        var checkBox = (System.Web.UI.WebControls.CheckBox)row[column.UniqueName].Controls[1];

                        var checkBoxBit = Convert.ToInt32(checkBox.ID.Substring(checkBox.ID.IndexOf("_", StringComparison.InvariantCulture) + 1));

                        if (checkBox.Checked)
                            classMask += checkBoxBit;
                    }

                    var classPermission = SecurityClassPermission.GetItem(systemClass.Id, currentGroupID);
                    if (classPermission == null)
                    {
                        if (classMask > 0)
                        {
                            classPermission = SecurityClassPermission.AddNew(systemClass.Id, currentGroupID);
                            classPermission.Permissions = classMask;
                            classPermission.Save();
                        }
                    }
                    else
                    {
                        if (classMask == 0)
                        {
                            classPermission.Delete();
                        }
                        else
                        {
                            classPermission.Permissions = classMask;
                            classPermission.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves only when a group is chosen; otherwise an error notification is shown. The named
        /// settings, page areas and class rights are written in that order. Then cache entries for
        /// page areas, security data and the system class permission, specific permission and
        /// collection objects are removed, so later reads load the new values.
        /// </summary>
        protected void RadComboBoxSecurityGroupsButtonSaveButton_Click(object sender, EventArgs e)
        {
            if (currentGroupID > 0)
            {
                SaveSpecificPermissions();
                SavePageAreaSecurity();
                SaveGlobalRights();

                Caching.RemoveAllCustomStartingWith("PageAreas");
                Caching.RemoveAllCustomStartingWith("Security");
                Caching.Remove(Caching.OBJECT_TYPE.ClassPermissions, "System");
                Caching.Remove(Caching.OBJECT_TYPE.SpecificPermissions, "System");
                Caching.Remove(Caching.OBJECT_TYPE.Collections, "System");

                gui.ShowNotification("Settings saved !", RadAlertIconType.OK, Page);
            }
            else
            {
                gui.ShowNotification("Please select a Security Group !", RadAlertIconType.Error, Page);
            }
        }
    }
}
