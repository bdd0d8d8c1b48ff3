/*
 * Links software packages marked for software ordering to non-root departments. One Telerik grid
 * lists the packages and another the departments. Expanding a row rebinds a nested grid with the
 * departments linked to that package, or the packages linked to that department, and each link row
 * there can be deleted. Selecting rows in both grids and pressing the link button creates every
 * missing package-department pair, then reports how many were created and how many were skipped.
 * Both lists are cached in static fields, which the first load and the "rebindgrid" command clear;
 * LinkSoftwareGroups writes static counters that the click handler reads right after.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Software_Order
{
    using Settings = GarneRel.Core.Settings;
    public partial class LinkedDepartments : Core.UI.BaseDialog
    {
        /// <summary>
        /// These caches and counters are static, so they are held per application domain and shared
        /// by every request to this page rather than kept per user.
        /// </summary>
        private static IList<GarneRel.Core.DAL.SoftwareItem> _softwareList = null;
        private static IList<DepartmentItem> _groupList = null;
        private static int linkCount = 0;
        private static int skippedLinkCount = 0;
        private static GridDataItem expandedGridData = null;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Clearing the caches on first load makes each newly opened dialog read fresh lists.
            if (!Page.IsPostBack)
            {
                _softwareList = null;
                _groupList = null;
                RadGridSoftwareOrderPackages.Rebind();
                Session["Category"] = "SoftwareOrder";
            }
        }

        protected void RadGridSoftwareOrderPackages_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridSoftwareOrderPackages.DataSource = GetSoftware();
        }

        protected void RadGridLinkedGroups_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // get the ID of the parent item.
            GridDataItem dataItem = ((source as RadGrid).NamingContainer as GridNestedViewItem).ParentItem;
            // The nested grid sits inside the GridNestedViewItem of its parent row, so the
            // parent's "Id" cell gives the software whose departments are listed.
            int id = int.Parse(dataItem["Id"].Text);

            SoftwareItem softwareItem = Software.GetItem(id);

            // If the software no longer exists the data source is left unset.
            if (softwareItem != null)
                (source as RadGrid).DataSource = Department.GetSoftwareDepartments(softwareItem);
        }

        protected void RadGridSoftwareOrderPackages_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                // The bound price text gets the currency on the side the settings choose; with a
                // suffix setting of "kr", a price of 100 shows as "100 kr".
                GridDataItem item = e.Item as GridDataItem;
                // check to make sure if currency symbol needs to be prefixed Eg, $ 100 (itemPrice)
                if (Settings.SoftwareOrderCurrencyIsPrefixed)
                    item["Price"].Text = Settings.SoftwareOrderCurrency + " " + item["Price"].Text;
                else
                    item["Price"].Text = item["Price"].Text + " " + Settings.SoftwareOrderCurrency;
            }
        }

        protected void RadGridLinkedGroups_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;

                // Each row looks up its department by the "GroupID" cell; Type and Parent stay
                // "N/A" when no department is found.
                DepartmentItem department = Department.GetItem(int.Parse(item["GroupID"].Text));

                item["Type"].Text = "N/A";
                item["Parent"].Text = "N/A";

                if (department != null)
                {
                    item["Type"].Text = department.Type.ToString();

                    // A Parent value of 0 or less counts as no parent, so the column keeps "N/A".
                    if (department.Parent > 0)
                    {
                        DepartmentItem parentGroup = Department.GetItem(department.Parent);
                        item["Parent"].Text = parentGroup.Name.ToString();
                    }
                }
            }
        }

        protected void RadGridLinkedGroups_ItemCommand(object source, GridCommandEventArgs e)
        {
            GridDataItem linkedDataItem = e.Item as GridDataItem;

            // The parent row of the nested grid supplies the software ID, and the clicked link row
            // supplies the department ID.
            GridDataItem dataItem = ((source as RadGrid).NamingContainer as GridNestedViewItem).ParentItem;

            switch (e.CommandName.ToLower())
            {
                case "delete":

                    int softwareId = int.Parse(dataItem["ID"].Text);
                    int groupId = int.Parse(linkedDataItem["GroupID"].Text);

                    SoftwareToDepartmentItem linkItem = SoftwareToDepartment.GetItem(softwareId, groupId);

                    // The link may already be gone, so the nested grid is rebound either way to
                    // show the current links.
                    if (linkItem != null)
                        linkItem.Delete();

                    (source as RadGrid).Rebind();

                    break;
            }
        }

        protected void RadGridSoftwareOrderPackages_ItemCommand(object source, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "filter":
                    // Clears the stored filter value and resets the filter function of every
                    // column in the clicked table view.
                    foreach (GridColumn column in e.Item.OwnerTableView.Columns)
                    {
                        column.CurrentFilterValue = string.Empty;
                        column.CurrentFilterFunction = GridKnownFunction.NoFilter;
                    }
                    break;
                case "rebindgrid":
                    // Dropping the cache makes the next NeedDataSource call reload the package
                    // list.
                    _softwareList = null;
                    break;
                case "properties":
                    int packageID = int.Parse(dataItem["ID"].Text);
                    gui.OpenRadWindow("/pages/packages/properties.aspx?ID=" + packageID.ToString(), 640, 650, "Package Properties", true, this.Page);
                    break;

            }

            // expand
            if (e.CommandName == RadGrid.ExpandCollapseCommandName && !e.Item.Expanded)
            {
                // The ExpandCollapse command arrives before the row toggles, so an unexpanded row
                // here is about to open, and its nested grid is rebound to load the linked
                // departments.
                GridDataItem expandedItem = e.Item as GridDataItem;
                expandedGridData = expandedItem;

                RadGrid nestedGridView = (RadGrid)expandedItem.ChildItem.FindControl("RadGridLinkedGroups");

                nestedGridView.Rebind();
            }
            // The inner container is shown when the row opens and hidden when it closes, the
            // inverse of its state before the toggle.
            if (e.CommandName == RadGrid.ExpandCollapseCommandName && e.Item is GridDataItem)
            {
                ((GridDataItem)e.Item).ChildItem.FindControl("InnerGroupContainer").Visible = !e.Item.Expanded;
            }
        }

        protected void RadGridSoftwareOrderPackages_ItemCreated(object sender, GridItemEventArgs e)
        {
            // When rows are recreated on postback, each nested container follows its parent row's
            // expanded state, so collapsed rows render nothing inside.
            if (e.Item is GridNestedViewItem)
            {
                e.Item.FindControl("InnerGroupContainer").Visible = ((GridNestedViewItem)e.Item).ParentItem.Expanded;
            }
        }

        protected void RadGridDepartmentGroups_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDepartmentGroups.DataSource = GetGroups();
        }

        protected void RadGridLinkedSoftware_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // get the ID of the parent item.
            GridDataItem dataItem = ((source as RadGrid).NamingContainer as GridNestedViewItem).ParentItem;
            // As on the software side, the parent department row's "Id" picks the department whose
            // linked packages are listed.
            int id = int.Parse(dataItem["Id"].Text);

            DepartmentItem departmentItem = Core.DAL.Department.GetItem(id);

            if (departmentItem != null)
                (source as RadGrid).DataSource = Software.GetSoftwareFromDepartment(id);
        }

        protected void RadGridLinkedSoftware_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;

                // Price shows "0" when the linked software cannot be found; otherwise the
                // software's own price is formatted with the currency as in the package grid.
                SoftwareItem software = Software.GetItem(int.Parse(item["SoftwareID"].Text));

                item["Price"].Text = "0";

                if (software != null)
                {
                    // check to make sure if currency symbol needs to be prefixed Eg, $ 100 (itemPrice)
                    if (Settings.SoftwareOrderCurrencyIsPrefixed)
                        item["Price"].Text = Settings.SoftwareOrderCurrency + " " + software.Price.ToString();
                    else
                        item["Price"].Text = software.Price.ToString() + " " + Settings.SoftwareOrderCurrency;
                }
            }
        }

        protected void RadGridLinkedSoftware_ItemCommand(object source, GridCommandEventArgs e)
        {
            GridDataItem linkedDataItem = e.Item as GridDataItem;

            GridDataItem dataItem = ((source as RadGrid).NamingContainer as GridNestedViewItem).ParentItem;

            // The software ID is read from the clicked row before the switch, so both delete and
            // properties use it.
            int softwareId = int.Parse(linkedDataItem["SoftwareID"].Text);

            switch (e.CommandName.ToLower())
            {
                case "delete":

                    // The department comes from the nested grid's parent row.
                    int departmentId = int.Parse(dataItem["ID"].Text);

                    SoftwareToDepartmentItem linkItem = SoftwareToDepartment.GetItem(softwareId, departmentId);

                    if (linkItem != null)
                        linkItem.Delete();

                    (source as RadGrid).Rebind();

                    break;
                case "properties":
                    gui.OpenRadWindow("/pages/packages/properties.aspx?ID=" + softwareId.ToString(), 640, 620, "Package Properties", true, this.Page);
                    break;
            }
        }

        protected void RadGridDepartmentGroups_ItemCommand(object source, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "filter":
                    foreach (GridColumn column in e.Item.OwnerTableView.Columns)
                    {
                        column.CurrentFilterValue = string.Empty;
                        column.CurrentFilterFunction = GridKnownFunction.NoFilter;
                    }
                    break;
                case "rebindgrid":
                    // Dropping the cache makes the next NeedDataSource call reload the department
                    // list.
                    _groupList = null;
                    break;
            }

            // expand
            if (e.CommandName == RadGrid.ExpandCollapseCommandName && !e.Item.Expanded)
            {
                GridDataItem expandedItem = e.Item as GridDataItem;
                expandedGridData = expandedItem;

                RadGrid nestedGridView = (RadGrid)expandedItem.ChildItem.FindControl("RadGridLinkedSoftware");

                nestedGridView.Rebind();

            }
            if (e.CommandName == RadGrid.ExpandCollapseCommandName && e.Item is GridDataItem)
            {
                ((GridDataItem)e.Item).ChildItem.FindControl("InnerSoftwareContainer").Visible = !e.Item.Expanded;
            }
        }

        protected void RadGridDepartmentGroups_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridNestedViewItem)
            {
                // As with packages, nested containers are visible only under expanded department
                // rows.
                e.Item.FindControl("InnerSoftwareContainer").Visible = ((GridNestedViewItem)e.Item).ParentItem.Expanded;
            }
        }

        private IList<GarneRel.Core.DAL.SoftwareItem> GetSoftware()
        {
            if (_softwareList == null)
            {
                // The "packages" system class supplies the permission checked for viewing
                // packages.
                SystemClassItem classItem = SystemClass.GetItem("packages");

                bool isAdmin = IsSystemAdmin;
                bool classAccess = HasClassPermission(classItem.Id, Security.PermissionType.view);

                if (isAdmin || classAccess)
                    _softwareList = Software.GetItemsByField(SoftwareItem.Field.SoftwareOrder, Comparison.Equals, true);
            }

            // The permission check runs again on every call, so a caller without admin rights or
            // view permission on that class gets null even when the shared cache holds a list.
            return (IsSystemAdmin || HasClassPermission(SystemClass.GetItem("packages").Id, Security.PermissionType.view)) ? _softwareList : null;
        }

        private IList<DepartmentItem> GetGroups()
        {
            // The list is loaded once and reused until the first load or "rebindgrid" clears it.
            if (_groupList == null)
                _groupList = Department.GetAllNonRoot();

            return _groupList;
        }

        protected void RadButtonLink_Click(object sender, System.EventArgs e)
        {
            // Linking needs at least one selection in each grid; otherwise the else branch names
            // the grid, or both, with nothing selected.
            if (RadGridSoftwareOrderPackages.SelectedItems.Count > 0 && RadGridDepartmentGroups.SelectedItems.Count > 0)
            {
                LinkSoftwareGroups();

                // LinkSoftwareGroups fills the counters just above: 3 created and 1 skipped gives
                // the message with both counts, and 0 created with 2 skipped gives the error
                // notice.
                if (linkCount > 0)
                {
                    if (skippedLinkCount > 0)
                        gui.ShowNotification(linkCount.ToString() + " links between software and groups created. " + skippedLinkCount.ToString() + " links were already present.", RadAlertIconType.OK, this.Page);
                    else
                    {
                        // The department grid is rebound here, in the branch where every pair was
                        // new.
                        RadGridDepartmentGroups.Rebind();
                        gui.ShowNotification(linkCount.ToString() + " links between software and groups created.", RadAlertIconType.OK, this.Page);
                    }
                }
                else if (skippedLinkCount > 0)
                {
                    gui.ShowNotification(skippedLinkCount.ToString() + " links was skipped because they already exists.", RadAlertIconType.Error, this.Page);
                }
            }
            else
            {
                if (RadGridSoftwareOrderPackages.SelectedItems.Count == 0 && RadGridDepartmentGroups.SelectedItems.Count == 0)
                    gui.ShowNotification("You need to check one or more software packages as well as groups", RadAlertIconType.Error, this.Page);
                else if (RadGridSoftwareOrderPackages.SelectedItems.Count == 0)
                    gui.ShowNotification("You need to check one or more software packages to link to the selected group(s)", RadAlertIconType.Error, this.Page);
                else if (RadGridDepartmentGroups.SelectedItems.Count == 0)
                    gui.ShowNotification("You need to check one or more groups to link your selected software packages to.", RadAlertIconType.Error, this.Page);
            }
        }

        private void LinkSoftwareGroups()
        {
            // clear counters
            linkCount = 0;
            skippedLinkCount = 0;

            // Every selected package is paired with every selected department: 2 packages and 3
            // departments give 6 pairs, and each is created only if it does not exist yet.
            foreach (GridDataItem softwareItem in RadGridSoftwareOrderPackages.SelectedItems)
            {
                // The "ID" cell holds the software ID, and int.Parse throws if the cell does not
                // hold a number.
                int softwareId = int.Parse(softwareItem["ID"].Text);

                foreach (GridDataItem groupItem in RadGridDepartmentGroups.SelectedItems)
                {
                    int groupId = int.Parse(groupItem["ID"].Text);

                    // make sure it doesnt exist.
                    if (!SoftwareToDepartment.ExistsItem(softwareId, groupId))
                    {
                        SoftwareToDepartment.AddNew(softwareId, groupId);
                        linkCount++;
                    }
                    else
                        skippedLinkCount++;
                }
            }
        }
    }
}
