/*
 * Lists system pages in a hierarchical RadGrid and edits, for one security group at a time, which
 * pages members of that group may view. The group is chosen in a combo box inside the upper
 * toolbar. Once a group is chosen, each row's view checkbox is enabled and shows the stored
 * permission. The "savesec" button writes the checkboxes back through SavePermissions, reloads the
 * sitemaps and warns when the root page is unchecked. ItemCreated replaces the grid's expand
 * column with a custom button in the Title cell, and Page_PreRenderComplete walks the nested
 * tables to remove spacing and hide buttons and views for pages without children.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

using GarneRel.Core.DAL;
using DAL = GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemPage : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string eventArg = Request["__EVENTARGUMENT"];

            // Unlike the class list, only the exact "refresh" argument causes a reload here; other
            // postbacks keep the grid and the combo as they are.
            if (!Page.IsPostBack || eventArg == "refresh")
            {                
                LoadData();
                LoadSecurityGroups();
                Session["Category"] = "Settings";
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // Every page is returned; the hierarchy comes from the grid's own table setup.
            RadGridDefault.DataSource = DAL.SystemPage.GetAll();
        }

        private void LoadData()
        {
            // Rebind runs NeedDataSource and ItemDataBound for each row first, so the loop below
            // sees the class names and checkboxes for the current group.
            RadGridDefault.Rebind();

            // Allow delete of all user-created SystemPage.
            foreach (GridDataItem item in RadGridDefault.Items)
            {
                // Same rule as the class list: IDs containing "-" keep Delete disabled.
                if (item["ID"].Text.Contains("-"))
                {
                    item["Delete"].Enabled = false;
                }
                // An empty cell renders as "&nbsp;", so rows without a description get no tooltip.
                if (item["Description"].Text != "&nbsp;") 
                {
                    item["Title"].ToolTip = item["Description"].Text;
                    item["Alias"].ToolTip = item["Description"].Text;
                }
            }
        }

        private void LoadSecurityGroups()
        {
            // The combo sits inside the toolbar item whose text is
            // "RadComboBoxSecurityGroupsButton"; the same lookup is repeated in each method that
            // needs the group. The null check covers only the FindControl result.
            RadComboBox cb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton").FindControl("RadComboBoxSecurityGroups");
            if (cb != null)
            {
                cb.DataSource = Core.DAL.SecurityGroup.GetAll(SecurityGroupItem.Field.Name);
                cb.DataTextField = "Name";
                cb.DataValueField = "id";
                // Item text shows the group name and item value holds the group id, which is later
                // converted to an int.
                cb.DataBind();

                RadComboBoxItem row = new RadComboBoxItem();
                // The blank first item leaves no group selected, so SelectedValue is empty and
                // ItemDataBound disables every checkbox.
                cb.Items.Insert(0, row);
            }
        }

        protected void RadComboBoxSecurityGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            RadComboBox cb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton").FindControl("RadComboBoxSecurityGroups");
            if (cb != null)
            {
                // Picking the blank item does nothing. Picking a real group removes the blank
                // item, so no-group cannot be chosen again until the next refresh, and then
                // rebinds to show that group's permissions.
                if (cb.SelectedValue != string.Empty)
                {
                    if (cb.Items[0].Value == string.Empty)
                        cb.Items[0].Remove();

                    LoadData();
                }
            }
        }

        protected void CheckBoxViewAll_CheckedChanged(object sender, EventArgs e)
        {
            // Any change of the checkbox simply rebinds the grid through LoadData.
            LoadData();
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            int systemPageId = 0;
            // Header and command rows have RowIndex -1, so initinsert keeps systemPageId at 0; a
            // non-numeric ID also gives 0.
            if (e.Item.RowIndex > -1)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                int.TryParse(dataItem["ID"].Text, out systemPageId);
            }

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    e.Canceled = true;
                    gui.OpenRadWindow("/Pages/Settings/SystemPage_AddEdit.aspx", 510, 565, "", true, "OnClientClose", Page);
                    break;

                case "permissions":
                    e.Canceled = true;
                    this.VisibleDuringInit = true;
                    // Type=P tells the permissions dialog that the ID is a page ID.
                    gui.OpenRadWindow("/Dialogs/Permissions.aspx?Type=P&ID=" + systemPageId, 600, 530, "", true, Page);
                    break;

                case "edit":
                    e.Canceled = true;
                    this.VisibleDuringInit = true;
                    gui.OpenRadWindow("/Pages/Settings/SystemPage_AddEdit.aspx?ID=" + systemPageId, 510, 565, "", true, "OnClientClose", Page);
                    break;

                case "delete":
                    // After the delete, LoadData rebinds and applies the Delete rule and tooltips
                    // again.
                    DAL.SystemPage.GetItem(systemPageId).Delete();
                    gui.ShowNotification("The System Page has been deleted.", Core.GUI.RadAlertIconType.Information, Page);
                    LoadData();
                    break;
            }
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {            
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (GridDataItem)e.Item;
                // DataItem is filled only during binding, which is why the cast result is checked
                // for null.
                SystemPageItem page = (SystemPageItem)item.DataItem;
                if (page != null)
                {                    
                    SystemClassItem systemClass = DAL.SystemClass.GetItem(page.SystemClassId);
                    if (systemClass != null)
                    {
                        // If the class lookup finds nothing, the cell keeps whatever the column
                        // bound.
                        item["Class"].Text = systemClass.Name;
                    }
                    
                    Image icon = (Image)e.Item.FindControl("ImageIcon");
                    // ImageIcon and LabelTitle are controls from the row template and are filled
                    // by hand from the page record.
                    icon.ImageUrl = page.Icon;

                    Label title = (Label)e.Item.FindControl("LabelTitle");
                    title.Text = page.Title;

                    // Add caution icon if physical file does not exist
                    FileInfo pageFile = new FileInfo(Server.MapPath(page.SysFile.Replace("\\", "/")));
                    if (!pageFile.Exists)
                    {
                        Image warning = (Image)e.Item.FindControl("ImageWarning");
                        warning.ImageUrl = "/gfx/icons/16x16/exclamation.png";
                        warning.ToolTip = "Physical File does not exist!";
                    }


                    RadComboBox cb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton").FindControl("RadComboBoxSecurityGroups");
                    if (cb != null)
                    {
                        if (cb.SelectedValue != string.Empty)
                        {
                            // A group is selected, so the checkbox reflects its stored permission
                            // for this page. When no permission row exists, the checkbox keeps its
                            // template state.
                            SecurityPagePermissionItem permission = SecurityPagePermission.GetItem(page.Id, Convert.ToInt32(cb.SelectedValue));
                            if (permission != null)
                            {
                                CheckBox chk = (CheckBox)e.Item.FindControl("chkViewPermissions");
                                chk.Enabled = true;
                                // Convert.ToBoolean turns a stored 1 into checked and 0 into
                                // unchecked.
                                chk.Checked = Convert.ToBoolean(permission.Permissions);
                            }
                        }
                        else
                        {
                            CheckBox chk = (CheckBox)e.Item.FindControl("chkViewPermissions");
                            // With no group chosen, the checkbox cannot be changed.
                            chk.Enabled = false;
                        }
                    }                                        
                }
            }
        }

        protected void RadGridDefault_ColumnCreated(object sender, GridColumnCreatedEventArgs e)
        {
            // hide default "+" collapse column button
            if (e.Column is GridExpandColumn)
            {
                // The built-in expand column is hidden because the custom button in the Title cell
                // replaces it.
                e.Column.Display = false;
            }
        }

        protected void RadGridDefault_ItemCreated(object sender, GridItemEventArgs e)
        {
            // Create custom expand/collapse buttons for each GridHierarchyItem on every nested level            
            CreateExpandCollapseButton(e.Item, "Title");

            // hide header item for all child pages
            if (e.Item is GridHeaderItem && e.Item.OwnerTableView != RadGridDefault.MasterTableView)
            {
                // Nested tables lose their header row, so child pages read as a continuation of
                // the main list.
                e.Item.Style["display"] = "none";
            }

            // hide nested grid column and leave the nested grid item visible, since this is where the button is
            if (e.Item is GridNestedViewItem)
            {
                ((TableRow)e.Item).Cells[0].Visible = false;
            }
        }

        public void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // At this stage binding and expanding are finished, so the item counts of nested views
            // are final.
            HideExpandColumnRecursive(RadGridDefault.MasterTableView);
        }

        /// <summary>
        /// Call this method in the Page_PreRenderComplete event
        /// Recursively clears the spacing of all nested grids and hides
        /// the custom expand button and the nested view of nested grids without children
        /// </summary>
        public void HideExpandColumnRecursive(GridTableView tableView)
        {
            // clear external spacing for nested tables
            tableView.Style["border"] = "0";
            tableView.CellPadding = 0;
            tableView.Style["padding-left"] = "0px";
            tableView.Style["padding-right"] = "0px";

            // Only nested-view items hold child tables; plain data rows are skipped.
            GridItem[] nestedViewItems = tableView.GetItems(GridItemType.NestedView);
            foreach (GridNestedViewItem nestedViewItem in nestedViewItems)
            {
                foreach (GridTableView nestedView in nestedViewItem.NestedTableViews)
                {
                    // clear external spacing for nested tables
                    nestedView.Style["border"] = "0";
                    nestedView.CellPadding = 0;
                    nestedView.Style["padding-left"] = "0px";
                    nestedView.Style["padding-right"] = "0px";

                    // The button was added to the parent data row by CreateExpandCollapseButton.
                    Button button = (Button)nestedView.ParentItem.FindControl("MyExpandCollapseButton");
                    // A view without rows hides its button with visibility:hidden, which keeps the
                    // button's space so titles stay aligned, and hides the empty nested row.
                    if (nestedView.Items.Count == 0)
                    {
                        if (button != null)
                            button.Style["visibility"] = "hidden";
                        // hide nested gridview that has no children
                        nestedViewItem.Visible = false;
                    }
                    else
                    {
                        // Removing the style brings the button back for a view that gained
                        // children since an earlier request.
                        if (button != null)
                            button.Style.Remove("visibility");
                    }

                    // loop through deeper levels (only if this nested view has child levels)
                    if (nestedView.HasDetailTables)
                    {
                        // Recursion goes one level deeper only where detail tables exist, so it
                        // ends at the last level.
                        HideExpandColumnRecursive(nestedView);
                    }
                }
            }
        }

        public void CreateExpandCollapseButton(GridItem item, string columnUniqueName)
        {
            // Runs for every created item; only data rows get a button.
            if (item is GridDataItem)
            {
                // do not recreate the custom button on refreshes
                if (item.FindControl("MyExpandCollapseButton") == null)
                {
                    Button button = new Button();
                    // assign the ExpandCollapse command for generated button
                    button.Click += new EventHandler(button_Click);
                    // This matches RadGrid's own expand/collapse command name, so a server-side
                    // click expands or collapses the row.
                    button.CommandName = "ExpandCollapse";
                    // set the appropriate css class
                    button.CssClass = item.Expanded ? "rgCollapse" : "rgExpand";
                    button.ID = "MyExpandCollapseButton";

                    // call client-side expanding of the hierarchy
                    if (item.OwnerTableView.HierarchyLoadMode == GridChildLoadMode.Client)
                    {
                        // this client method expands every type of RadGrid hierarchy
                        string javaScript = string.Format("$find(\"{0}\")._toggleExpand(this, event); return false;", item.Parent.Parent.ClientID);
                        // In client load mode the script toggles the owning table view, found two
                        // parents up, and returns false so no postback happens.
                        button.OnClientClick = javaScript;
                    }

                    // calculate the item level and align the custom button towards the expand column
                    int level = item.ItemIndexHierarchical.Split(':').Length - 1;
                    // The number of ':' separators in the hierarchical index is the nesting depth.
                    // An index with two separators gives level 2 and a 30px margin, and a
                    // top-level row gets 0px.
                    button.Style["margin-left"] = (level * 15) + "px";

                    // store expand/collapse button in the expand column on client 
                    TableCell cell = ((GridDataItem)item)[columnUniqueName];
                    // Requires the Title cell to hold at least five controls in this order; a
                    // shorter template makes these reads throw.
                    Control expandImage = cell.Controls[0];
                    Control literal1 = cell.Controls[1];
                    Control textLabel = cell.Controls[2];
                    Control literal2 = cell.Controls[3];
                    Control destLabel = cell.Controls[4];
                    // The cell is rebuilt with the button first, so it renders to the left of the
                    // icon and title.
                    cell.Controls.Clear();
                    cell.Controls.Add(button);
                    cell.Controls.Add(expandImage);
                    cell.Controls.Add(literal1);
                    cell.Controls.Add(textLabel);
                    cell.Controls.Add(literal2);
                    cell.Controls.Add(destLabel);
                }
            }
        }

        /// <summary>
        /// Handles a server-side click; the grid itself performs the expand through the command
        /// name.
        /// </summary>
        void button_Click(object sender, EventArgs e)
        {
            // prevent unnecessary collapse/expand customer requests
            ((Button)sender).CssClass = ((Button)sender).CssClass == "rgExpand" ? "rgCollapse" : "rgExpand";
        }

        protected void RadToolBarUpper_ButtonClick(object sender, Telerik.Web.UI.RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "newpage":
                    this.VisibleDuringInit = true;
                    // Opened without the OnClientClose callback that the grid's initinsert passes.
                    gui.OpenRadWindow("/Pages/Settings/SystemPage_AddEdit.aspx", 510, 465, "", true, Page);
                    break;

                case "savesec":
                    RadComboBox cb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton").FindControl("RadComboBoxSecurityGroups");
                    if (cb != null)
                    {
                        // Empty text means the blank item is still selected, so no group is chosen
                        // and nothing is saved.
                        if (cb.Text != "")
                        {
                            // Custom functionality - Save Individual Page Permissions
                            SavePermissions();
                            
                            // Since permissions have changed - reload sitemaps
                            base.ReloadSitemaps();

                            // Check if root page has permissions, if not, notify admin that permissions will not show for any users.
                            if (IsRootChecked())
                            {
                                gui.ShowNotification("Page permissions for '" + cb.Text + "' has been saved.", Core.GUI.RadAlertIconType.OK, Page);
                            }
                            else
                            {
                                gui.ShowNotification("Page permissions for '" + cb.Text + "' has been saved, but since the root page is not checked, the members of the group will not be able to view any pages.", Core.GUI.RadAlertIconType.Warning, Page);
                            }
                        }
                        else
                        {
                            gui.ShowNotification("No Security Group has been selected!", Core.GUI.RadAlertIconType.Warning, Page);
                        }
                    }
                    break;
            }
        }

        private string GetPath(int pageId, string text)
        {
            string returnPath = text;

            SystemPageItem item = (SystemPageItem)DAL.SystemPage.GetItem(pageId);
            if (item != null)
            {
                if (returnPath != "")
                    returnPath = "\\" + returnPath;
                returnPath = item.Alias + returnPath;
                if (item.ParentPageId != 0)
                    returnPath = GetPath(item.ParentPageId, returnPath);
            }

            return returnPath;
        }

        private bool IsRootChecked()
        {
            bool retValue = false;

            foreach (GridDataItem item in RadGridDefault.Items)
            {
                // The first row whose alias cell reads "root" decides the result. The method
                // returns false when no such row exists or that row has no checkbox.
                if (item["alias"].Text == "root")
                {
                    CheckBox chk = (CheckBox)item.FindControl("chkViewPermissions");
                    if (chk != null)
                    {
                        retValue = chk.Checked;
                        break;
                    }
                }
            }

            return retValue;
        }

        private void SavePermissions()
        {
            // The caller runs this only after confirming a group is selected. An empty
            // SelectedValue would make Convert.ToInt32 throw.
            RadComboBox cb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxSecurityGroupsButton").FindControl("RadComboBoxSecurityGroups");
            if (cb != null)
            {
                // loop through page rows and update security permissions on each page
                foreach (GridDataItem item in RadGridDefault.Items)
                {
                    int pageId = 0;
                    // A non-numeric ID gives 0, and the row is skipped if GetItem finds no page.
                    int.TryParse(item["ID"].Text, out pageId);
                    SystemPageItem page = DAL.SystemPage.GetItem(pageId);

                    if (page != null)
                    {
                        SecurityPagePermissionItem permission = SecurityPagePermission.GetItem(pageId, Convert.ToInt32(cb.SelectedValue));
                        SystemClassItem pageClass = DAL.SystemClass.GetItem(page.SystemClassId);
                        CheckBox chkView = (CheckBox)item.FindControl("chkViewPermissions");
                        
                        // Save View Permissions
                        if (chkView.Checked)
                        {
                            // A checked box ensures a permission row exists with Permissions set
                            // to 1, creating one if none exists.
                            if (permission == null)
                            {
                                permission = SecurityPagePermission.AddNew(pageId, Convert.ToInt32(cb.SelectedValue));
                            }

                            if (permission != null)
                            {
                                permission.Permissions = 1;
                                permission.Save();
                            }
                        }
                        else
                        {
                            // An unchecked box deletes any existing row, so stored rows exist only
                            // for pages the group may view.
                            if (permission != null)
                            {
                                permission.Delete();
                            }
                        }
                    }
                }
            }
        }
    }
}
