/*
 * Runs a page that shows departments as a tree and lists the computers in the selected department.
 * On the first request the tree is bound from all departments, while a modal filter window is
 * added to the master's window manager on every request. The tree's context menu adds or deletes
 * departments, and a node's inline edit renames one. A node can keep its department name in a
 * "Name" attribute, because its display text can gain a count suffix; every lookup goes through
 * DepartmentName. Node clicks, refreshes and sorts all rebuild the member grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Groups
{
    /// <summary>
    /// Lets you add, rename and delete departments and view the computers that belong to each department.
    /// </summary>
    public partial class DepartmentGroups : Core.UI.BasePage
    {
        /// <summary>
        /// Matches a bracketed digit run such as "(2)" in "Sales (2)", which is how a parent's
        /// child count shows in its text.
        /// </summary>
        protected const string unreadPattern = @"\(\d+\)";

        protected void Page_Load(object sender, EventArgs e)
        {
            LoadRadWindowControl();

            if (!IsPostBack)
            {
                LoadTree();
                var mainPaneContent = (RadPane)Page.Master.FindControl("MainPaneContent");
                if (mainPaneContent != null) mainPaneContent.Scrolling = SplitterPaneScrolling.None;
            }
        }

        private void LoadTree()
        {
            // The flat department list becomes a hierarchy: each row's Parent value is matched
            // against another row's ID, and each field enum's text names the column to read.
            RadTreeView1.DataSource = Core.DAL.Department.GetAll();
            RadTreeView1.DataValueField = Core.DAL.DepartmentItem.Field.ID.ToString();
            RadTreeView1.DataTextField = Core.DAL.DepartmentItem.Field.Name.ToString();
            RadTreeView1.DataFieldID = Core.DAL.DepartmentItem.Field.ID.ToString();
            RadTreeView1.DataFieldParentID = Core.DAL.DepartmentItem.Field.Parent.ToString();
            RadTreeView1.DataBind();
            // Only the data source is set here, with no DataBind, so the grid starts with nothing
            // to show.
            RadGridMembers.DataSource = new string[] { };
        }

        private void ClearMemberList()
        {
            RadGridMembers.DataSource = new string[] { };
        }

        protected void ImageButtonRefresh_Click(object sender, ImageClickEventArgs e)
        {
            LoadMembers();
        }

        private void LoadMembers()
        {
            // With no selection, or a name that finds no department, the grid is left as it was.
            if (RadTreeView1.SelectedNode != null)
            {
                var department = Core.DAL.Department.GetItem(DepartmentName(RadTreeView1.SelectedNode));
                if (department != null)
                {
                    var computers = Core.DAL.Computer.GetFromDepartmentId(department.Id);
                    // PortalComputerList is called once for each computer, and Contains compares
                    // entries with the element type's equality.
                    var filteredSysManComputers = computers.Where(x => !Core.GlobalSettings.PortalComputerList().Contains(x)).ToList();
                    RadGridMembers.DataSource = filteredSysManComputers;
                    RadGridMembers.DataBind();
                }
            }
        }

        protected void RadTreeView1_NodeDataBound(object sender, RadTreeNodeEventArgs e)
        {
            e.Node.ImageUrl = "~/Gfx/Icons/16x16/Boost.png";
            // Root nodes cannot be renamed inline, so the top-level department keeps its name.
            if (e.Node.ParentNode == null) e.Node.AllowEdit = false;
        }

        protected void RadTreeView1_ContextMenuItemClick(object sender, RadTreeViewContextMenuEventArgs e)
        {
            var clickedNode = e.Node;
            switch (e.MenuItem.Value)
            {
                case "NewFolder":
                    // The suffix is the parent's child count plus one, so a parent with 2 children
                    // gets "New Group 3". Names can repeat after deletions, and a name in use is refused.
                    RadTreeNode newNode = new RadTreeNode(string.Format("New Group {0}", clickedNode.Nodes.Count + 1));
                    // The department is saved before the node is added, under the parent's ID
                    // found by the parent's name.
                    Core.DAL.Department.AddNew(newNode.Text, 0, Core.DAL.Department.GetItemID(DepartmentName(clickedNode)), string.Empty);
                    newNode.Selected = true;
                    newNode.ImageUrl = clickedNode.ImageUrl;
                    clickedNode.Nodes.Add(newNode);
                    clickedNode.Expanded = true;
                    
                    // Keep the department name before the count suffix changes the display text.
                    if (clickedNode.Attributes["Name"] == null) clickedNode.Attributes["Name"] = clickedNode.Text;
                    // update 'unread-count' if the pattern is present
                    if (Regex.IsMatch(clickedNode.Text, unreadPattern))
                    {
                        // A parent shown as "Sales (2)" that gains a third child becomes "Sales
                        // (3)".
                        clickedNode.Text = Regex.Replace(clickedNode.Text, unreadPattern, "(" + clickedNode.Nodes.Count.ToString() + ")");
                    }
                    else clickedNode.Text += string.Format(" ({0})", clickedNode.Nodes.Count);

                    clickedNode.Font.Bold = true;
                    // The full path uses each node's current text, so it reads like "Root/Sales
                    // (3)/New Group 3", which the client script uses to find the node.
                    newNode.Value = newNode.GetFullPath("/");
                    startNodeInEditMode(newNode.Value);
                    break;
                case "Delete":
                    // The department is looked up by the node's stored name, or its display text
                    // when none is stored. When it misses, nothing is deleted and the node stays.
                    var deptMember = Core.DAL.Department.GetItem(DepartmentName(clickedNode));
                    if (deptMember != null)
                    {
                        deptMember.Delete();
                        clickedNode.Remove();
                    }
                    break;
            }
        }

        private string DepartmentName(RadTreeNode node)
        {
            // The stored name is preferred because the display text may carry a count suffix that
            // is not part of the department name.
            return node.Attributes["Name"] ?? node.Text;
        }

        /// <summary>
        /// The script runs on the next client load and then removes its own handler, so the edit
        /// starts only once. The value is encoded for its single-quoted literal.
        /// </summary>
        private void startNodeInEditMode(string nodeValue)
        {
            string script = "Sys.Application.add_load(editNode); function editNode(){ ";
            script += "var tree = $find(\"" + RadTreeView1.ClientID + "\");";
            script += "var node = tree.findNodeByValue('" + HttpUtility.JavaScriptStringEncode(nodeValue) + "');";
            script += "if (node) node.startEdit();";
            script += "Sys.Application.remove_load(editNode);};";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "nodeEdit", script, true);
        }

        protected void RadTreeView1_NodeEdit(object sender, RadTreeNodeEditEventArgs e)
        {
            // Any exception from the lookup or the save shows a notification and leaves the node's
            // text as it was.
            try
            {
                var dept = Core.DAL.Department.GetItem(DepartmentName(e.Node));
                dept.Name = e.Text;
                dept.Save();
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to rename Portal Group. " + ex.Message, Core.GUI.RadAlertIconType.Error, Page, null, null);
                return;
            }
            // The display text is replaced outright, so a count suffix disappears after a rename.
            e.Node.Text = e.Text;
            // Only nodes that already store a name get it updated; the others use their text.
            if (e.Node.Attributes["Name"] != null) e.Node.Attributes["Name"] = e.Text;
        }

        private void LoadRadWindowControl()
        {
            // The window is not declared in markup, so Page_Load adds it on every request. Nothing
            // is added when the master has no manager with this ID.
            RadWindowManager RadWindowManager1 = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager1 != null)
            {
                const string title = "Edit Portal Group filter";
                RadWindow radWindow = new RadWindow();
                radWindow.ID = "radWindowFilter";
                radWindow.Width = new Unit("1024px");
                radWindow.Height = new Unit("615px");
                radWindow.Title = title;
                radWindow.Modal = true;
                radWindow.Behaviors = WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move;
                radWindow.EnableShadow = true;
                radWindow.EnableTheming = true;
                radWindow.ShowContentDuringLoad = false;
                radWindow.VisibleStatusbar = false;
                // Names a client-side function that runs when the window closes.
                radWindow.OnClientClose = "OnClientClose";

                RadWindowManager1.Windows.Add(radWindow);
            }
        }

        protected void RadGridMembers_SortCommand(object sender, GridSortCommandEventArgs e)
        {
            // A sort reloads the members from the database before the grid rebinds.
            LoadMembers();
        }

        protected void RadTreeView1_NodeClick(object sender, RadTreeNodeEventArgs e)
        {
            // The data source is cleared first, but the grid is rebound only when LoadMembers
            // finds the department.
            ClearMemberList();
            LoadMembers();
        }
    }
}
