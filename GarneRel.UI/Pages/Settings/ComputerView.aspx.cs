/*
 * Builds one grid of the computer, software, user and device views, tagging each row with a Type
 * string, and opens the dialogs that define, edit, delete or set permissions on them.
 * RadGridDefault_NeedDataSource merges the four DAL lists into CombinedViewItem rows. Context-menu
 * postbacks reach Page_Load, which passes them to RadMenuView_Action; that method finds the chosen
 * row from two hidden fields and acts on it. The literal type strings ("Computer View" and the
 * others) link the grid rows to every switch below, so each must be spelled the same everywhere.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.Attributes;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using SharedAPI;

namespace GarneRel.UI.Pages.Settings
{
    ///summary:
    ///    Lists the computer, software, user and device views
    ///    and opens the dialogs to manage them.
    public partial class ComputerView : BaseDialog
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid is rebound on the first request and on any postback whose event argument is
            // "refresh"; other postbacks are checked for a menu command instead.
            if (!Page.IsPostBack || Request["__EVENTARGUMENT"] == "refresh")
            {
                RadGridDefault.Rebind();
                Session["Category"] = "Settings";
            }
            else
            {
                string eventTarget = Request["__EVENTTARGET"];
                string eventValue = Request["__EVENTARGUMENT"];

                // Only event targets that start with "$$RadMenuView_" are menu commands; any other
                // postback target is ignored here.
                if (!String.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuView_"))
                {
                    // The menu value is the text after the first underscore, so
                    // "$$RadMenuView_delete" becomes "delete". The second argument is true only
                    // when the event argument is exactly "true".
                    RadMenuView_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventValue == "true" ? true : false);
                }
            }
        }
        /// <summary>
        /// Flattened row shape shared by all four view kinds so they can sit in one grid. Type
        /// records which source table a row came from, and RadMenuView_Action matches on both Type
        /// and ID to find a row.
        /// </summary>
        private class CombinedViewItem
        {
            [Flags]
            public enum Field { ID, Name, Type, Description, FK_FilterID, ColumnDataKey }

            #region public props
            private int _Id = 0;

            public int Id
            {
                get { return _Id; }
                set { _Id = value; }
            }

            private string _Name = string.Empty;

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }

            private string _Type = string.Empty;

            public string Type
            {
                get { return _Type; }
                set { _Type = value; }
            }

            private string _Description = string.Empty;

            public string Description
            {
                get { return _Description; }
                set { _Description = value; }
            }

            private int _FK_FilterID;

            public int FK_FilterID
            {
                get { return _FK_FilterID; }
                set { _FK_FilterID = value; }
            }

            private Guid _ColumnDataKey = Guid.Empty;

            public Guid ColumnDataKey
            {
                get { return _ColumnDataKey; }
                set { _ColumnDataKey = value; }
            }

            #endregion public props

            /// <summary>
            /// The id can only be given here when the row is built; the other fields keep their
            /// empty defaults until they are set.
            /// </summary>
            public CombinedViewItem(int id)
            {
                _Id = id;
            }
        }

        /// <summary>
        /// Acts on the row named by HiddenFieldSelectedType and HiddenFieldSelectedID rather than
        /// on a grid selection. menuValue is one of "permissions", "edit" or "delete"; any other
        /// value does nothing.
        /// </summary>
        protected void RadMenuView_Action(string menuValue, bool allowed)
        {
            int ClickedRowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);

            GridDataItem selectedItem = null;
            int viewID = 0;
            string viewType = HiddenFieldSelectedType.Value;

            // If the hidden ID does not parse as an integer, selectedItem stays null and the
            // command is dropped.
            if (Int32.TryParse(HiddenFieldSelectedID.Value, out viewID))
            {
                // Scans the currently bound rows by cell text. The parsed ID is turned back into
                // text before comparing, so a hidden value of "007" becomes 7 and matches a cell
                // showing "7".
                foreach (GridDataItem item in RadGridDefault.Items)
                {
                    if (item["Type"].Text == viewType)
                    {
                        if (item["ID"].Text == viewID.ToString())
                        {
                            selectedItem = item;
                            break;
                        }
                    }
                }
            }

            // If no bound row matches both Type and ID, nothing happens for any menu value.
            if (selectedItem != null)
            {
                switch (menuValue)
                {
                    case "permissions":
                        VisibleDuringInit = true;
                        int classId = 0;

                        // The grid's type label picks the system class name. A type not listed
                        // leaves classId at 0.
                        switch (viewType)
                        {
                            case "Computer View":
                                classId = Library.GetSystemClassID("computerview");
                                break;
                            case "Software View":
                                classId = Library.GetSystemClassID("softwareview");
                                break;
                            case "User View":
                                classId = Library.GetSystemClassID("userview");
                                break;
                            case "Device View":
                                classId = Library.GetSystemClassID("deviceview");
                                break;
                        }
                        // For a Software View row with ID 12 this builds
                        // "/Dialogs/Permissions.aspx?type=I&id=<software view class id>&key=12".
                        string link = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", classId, selectedItem["ID"].Text);
                        gui.OpenRadWindow(link, 500, 400, "Permissions", true, this.Page);
                        break;
                    case "edit":
                        // Each edit dialog gets the row ID in the query string, which puts the
                        // add/edit page into edit mode. Every dialog is 1100 by 550 and calls
                        // OnClientClose when it closes.
                        switch (viewType)
                        {
                            case "Computer View":
                                gui.OpenRadWindow("/pages/Settings/ComputerView_AddEdit.aspx?ID=" + selectedItem["ID"].Text, 1100, 550, "Edit Computer View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                break;
                            case "Software View":
                                gui.OpenRadWindow("/pages/Settings/SoftwareView_AddEdit.aspx?ID=" + selectedItem["ID"].Text, 1100, 550, "Edit Software View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                break;
                            case "User View":
                                gui.OpenRadWindow("/pages/Settings/UserView_AddEdit.aspx?ID=" + selectedItem["ID"].Text, 1100, 550, "Edit User View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                break;
                            case "Device View":
                                gui.OpenRadWindow("/pages/Settings/DeviceView_AddEdit.aspx?ID=" + selectedItem["ID"].Text, 1100, 550, "Edit Device View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                break;
                        }
                        break;
                    case "delete":
                        // The ID cell text is parsed again here; it already matched
                        // viewID.ToString() above, so it holds a plain integer.
                        int id = int.Parse(selectedItem["ID"].Text);

                        switch (viewType)
                        {
                            case "Computer View":
                                GarneRel.Core.DAL.ComputerView.GetItem(id).Delete();
                                gui.ShowNotification("The Computer View has been deleted !", GUI.RadAlertIconType.Information, Page);
                                break;
                            case "Software View":
                                GarneRel.Core.DAL.SoftwareView.GetItem(id).Delete();
                                gui.ShowNotification("The Software View has been deleted !", GUI.RadAlertIconType.Information, Page);
                                break;
                            case "User View":
                                GarneRel.Core.DAL.UserView.GetItem(id).Delete();
                                gui.ShowNotification("The User View has been deleted !", GUI.RadAlertIconType.Information, Page);
                                break;
                            case "Device View":
                                GarneRel.Core.DAL.DeviceView.GetItem(id).Delete();
                                gui.ShowNotification("The Device View has been deleted!", GUI.RadAlertIconType.Information, Page);
                                break;
                        }
                        // Rebinding after the delete removes the deleted row from the grid.
                        RadGridDefault.Rebind();
                        break;
                }
            }
        }

        /// <summary>
        /// Reloads all four view tables on every bind and appends them in the order computer,
        /// software, device, user. The Type strings set here must match the case labels in
        /// RadMenuView_Action and RadGridDefault_ItemCommand, or those switches will not find the
        /// row.
        /// </summary>
        protected void RadGridDefault_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
        {
            IList<ComputerViewItem> computerViews = GarneRel.Core.DAL.ComputerView.GetAll();
            IList<SoftwareViewItem> softwareViews = GarneRel.Core.DAL.SoftwareView.GetAll();
            IList<UserViewItem> userViews = GarneRel.Core.DAL.UserView.GetAll();
            IList<DeviceViewItem> deviceViews = GarneRel.Core.DAL.DeviceView.GetAll();

            List<CombinedViewItem> combinedViewList = new List<CombinedViewItem>();

            foreach (ComputerViewItem item in computerViews)
            {
                CombinedViewItem cmbView = new CombinedViewItem(item.Id);
                cmbView.ColumnDataKey = item.ColumnDataKey;
                cmbView.Description = item.Description;
                cmbView.FK_FilterID = item.FK_FilterID;
                cmbView.Name = item.Name;
                cmbView.Type = "Computer View";
                combinedViewList.Add(cmbView);
            }
            foreach (SoftwareViewItem item in softwareViews)
            {
                CombinedViewItem cmbView = new CombinedViewItem(item.Id);
                cmbView.ColumnDataKey = item.ColumnDataKey;
                cmbView.Description = item.Description;
                cmbView.FK_FilterID = item.FK_FilterID;
                cmbView.Name = item.Name;
                cmbView.Type = "Software View";
                combinedViewList.Add(cmbView);
            }
            foreach (DeviceViewItem item in deviceViews)
            {
                CombinedViewItem cmbView = new CombinedViewItem(item.Id);
                cmbView.ColumnDataKey = item.ColumnDataKey;
                cmbView.Description = item.Description;
                cmbView.FK_FilterID = item.FK_FilterID;
                cmbView.Name = item.Name;
                cmbView.Type = "Device View";
                combinedViewList.Add(cmbView);
            }
            foreach (UserViewItem item in userViews)
            {
                CombinedViewItem cmbView = new CombinedViewItem(item.Id);
                cmbView.ColumnDataKey = item.ColumnDataKey;
                cmbView.Description = item.Description;
                cmbView.FK_FilterID = item.FK_FilterID;
                cmbView.Name = item.Name;
                cmbView.Type = "User View";
                combinedViewList.Add(cmbView);
            }
            RadGridDefault.DataSource = combinedViewList;
        }

        /// <summary>
        /// Only data rows are handled. The command name is lower-cased, so "InitInsert" and
        /// "initinsert" both match.
        /// </summary>
        protected void RadGridDefault_ItemCommand(object sender, Telerik.Web.UI.GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;
            if (item != null)
            {
                string type = item["Type"].Text;

                switch (e.CommandName.ToLower())
                {
                    case "initinsert":
                        {
                            // Cancelling stops the grid from opening its own insert form; the
                            // dialog for the clicked row's view type opens instead.
                            e.Canceled = true;

                            switch (type)
                            {
                                case "Computer View":
                                    gui.OpenRadWindow("/pages/Settings/ComputerView_AddEdit.aspx", 1100, 550, "Define Computer View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                    break;
                                case "Software View":
                                    gui.OpenRadWindow("/pages/Settings/SoftwareView_AddEdit.aspx", 1100, 550, "Define Software View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                    break;
                                case "User View":
                                    gui.OpenRadWindow("/pages/Settings/UserView_AddEdit.aspx", 1100, 550, "Define User View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                    break;
                                case "Device View":
                                    gui.OpenRadWindow("/pages/Settings/DeviceView_AddEdit.aspx", 1100, 550, "Define Device View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                                    break;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Toolbar buttons open the add/edit pages with no ID, so those pages start in add mode.
        /// The button value picks which kind of view is defined, and an unknown value does nothing.
        /// </summary>
        protected void RadToolBarViews_ButtonClick(object sender, Telerik.Web.UI.RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "computerview":
                    gui.OpenRadWindow("/pages/Settings/ComputerView_AddEdit.aspx", 1100, 550, "Define Computer View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
                case "softwareview":
                    gui.OpenRadWindow("/pages/Settings/SoftwareView_AddEdit.aspx", 1100, 550, "Define Software View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
                case "userview":
                    gui.OpenRadWindow("/pages/Settings/UserView_AddEdit.aspx", 1100, 550, "Define User View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
                case "deviceview":
                    gui.OpenRadWindow("/pages/Settings/DeviceView_AddEdit.aspx", 1100, 550, "Define Device View", true, WindowBehaviors.Move | WindowBehaviors.Close | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
            }
        }

        #endregion Event Handlers
    }
}
