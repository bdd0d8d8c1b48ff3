/*
 * Dialog page that creates or edits a saved user view, made of a name, a RadFilter expression and
 * the users grid column state. The id query value selects edit mode. On first load an existing
 * view's filter and persisted column state are restored before the column picker is filled, so the
 * picker's checkboxes reflect the restored columns. Saving copies the picker's choices onto the
 * grid, stores the filter through Filter, and stores the grid state through
 * RadPersistenceManagerUserView under the view's ColumnDataKey.
 */
using System;

using System.Linq;
using System.Web.UI;
using System.Collections.Generic;
using GarneRel.Core;
using Telerik.Web.UI;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class UserView_AddEdit : Core.UI.BasePage
    {
        /// <summary>
        /// Found inside a toolbar item by RevokeControls on every request. LoadColumns and
        /// RadButtonSave_Click both depend on it being set.
        /// </summary>
        private RadComboBox RadComboboxColumns;
        private bool isInEditMode = false;
        /// <summary>
        /// Parsed from the id query value. A missing or non-numeric id leaves 0, which means add
        /// mode.
        /// </summary>
        private int itemId = 0;
        /// <summary>
        /// Filled once per page instance by RadGridUsers_NeedDataSource, so later binds in the same
        /// request reuse it.
        /// </summary>
        private IList<GarneRel.Core.DAL.UserItem> allowedUsers;
        private IList<GarneRel.Core.DAL.UserItem> allUsers;

        /// <summary>
        /// The storage provider is set before anything else, so LoadState and SaveState in this
        /// request both use GridColumnStorageProvider.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Setup storage provider
            RadPersistenceManagerUserView.StorageProvider = new GarneRel.Core.Providers.GridColumnStorageProvider();

            //Check if we are in edit mode or add mode.
            int.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0) isInEditMode = true;
            //Reset controls that need to be revoked every time like toolbar controls
            RevokeControls();

            if (!Page.IsPostBack)
            {
                //Page first load
                if (isInEditMode)
                {
                    RadGridUsers.Rebind();
                    // The grid is bound before the saved filter and column state are applied, and
                    // LoadExistingFilter then binds it again.
                    LoadExistingFilter();
                }

                //Load grid columns list
                LoadColumns();

            }
        }

        /// <summary>
        /// The toolbar item's text and the combo box ID must match the markup for this lookup to
        /// return a control.
        /// </summary>
        private void RevokeControls()
        {
            //Find Toolbar controls
            RadComboboxColumns = (RadComboBox)RadToolBarUser.FindItemByText("RadComboboxColumnsButton").FindControl("RadComboboxColumns");
        }

        private void LoadExistingFilter()
        {
            //Load existing filter from db and populate the filter control
            var userView = Core.DAL.UserView.GetItem(itemId);
            if (userView != null)
            {
                RadTextBoxName.Text = userView.Name;
                var filter = Core.DAL.Filter.GetItem(userView.FK_FilterID);
                if (filter != null)
                {
                    // A filter expression that fails to load only raises a warning, and the grid
                    // state below is still restored.
                    try
                    {
                        //Recreate controls in case controltemplate is set to empty
                        RadFilterQueryBuilder.RecreateControl();
                        //Load settings
                        RadFilterQueryBuilder.LoadSettings(filter.Expression);
                        //Apply the seetings to the control
                        RadFilterQueryBuilder.FireApplyCommand();
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("The was an error loading the filter for the view '" + userView.Name + "'. " + ex.Message, GUI.RadAlertIconType.Warning, Page);   
                    }

                }

                //Load grid columns
                if (!userView.ColumnDataKey.Equals(Guid.Empty))
                {
                    // An empty ColumnDataKey means the view never saved grid state. Otherwise the
                    // state is only loaded if the provider still holds that key, so an unknown key
                    // leaves the default columns.
                    try
                    {
                        //Make sure columns exist - else skip
                        if (GarneRel.Core.Providers.GridColumnStorageProvider.ExistStateFromStorage(userView.ColumnDataKey.ToString()))
                        {
                            // The key must be set before LoadState, because it selects which
                            // stored state is read.
                            RadPersistenceManagerUserView.StorageProviderKey = userView.ColumnDataKey.ToString();
                            RadPersistenceManagerUserView.LoadState();
                        }
                    }
                    catch (Exception exPersistance)
                    {
                        gui.ShowNotification("There was an error loading the grid state for the view '" + userView.Name + "'. " + exPersistance.Message, GUI.RadAlertIconType.Warning, Page);
                    }
                    
                }

                //Rebind grid
                RadGridUsers.Rebind();
            }
        }

        protected void RadGridUsers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {

            IList<GarneRel.Core.DAL.UserItem> dt = new List<GarneRel.Core.DAL.UserItem>();
 
            if (allowedUsers == null)
            {
                if (allowedUsers == null) allowedUsers = new List<GarneRel.Core.DAL.UserItem>();
                allUsers = GlobalSettings.PortalUserList();
                var classItem = GarneRel.Core.DAL.SystemClass.GetItem("users");

                 // The access decision is made once for the whole list, so either every portal
                 // user is added or none is. For example, a user who is neither a system admin nor
                 // holds view permission on the users class gets an empty grid.
                 var hasAccess = IsSystemAdmin || (HasClassPermission(classItem.Id, Core.Security.PermissionType.view) ||
                                    HasClassPermission(classItem.Id, Core.Security.PermissionType.view));

                 //Filter away users that the user do not have access to.
                foreach (var item in allUsers)
                {
                    if (hasAccess)
                    {
                        {
                            allowedUsers.Add(item);
                        }
                    }
                }
            }

            //Populate grid
            try
            {
                // The grid receives the allowed users list even when it is empty.
                RadGridUsers.DataSource = allowedUsers;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate userlist. " + ex.Message, GUI.RadAlertIconType.Warning, Page);
            }

        }


        /// <summary>
        /// Each picker item takes the column's HeaderText as text, its UniqueName as value, and its
        /// current Display as the checked state. RadButtonSave_Click later uses that value to look
        /// up the column.
        /// </summary>
        private void LoadColumns()
        {
            foreach (GridColumn column in RadGridUsers.MasterTableView.Columns)
            {
                RadComboBoxItem item = new RadComboBoxItem(column.HeaderText, column.UniqueName);
                item.Checked = column.Display;
                RadComboboxColumns.Items.Add(item);
            }
        }
        protected void RadToolBarUser_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            string method = e.Item.Value;
            switch (method)
            {
                case "filter":
                    //Popuplate filter as page is loaded - and populate query from content as well
                    RadFilterQueryBuilder.FireApplyCommand();

                    //Check length of filter
                    string filter = RadFilterQueryBuilder.SaveSettings();
                    // The toolbar filter command applies the filter and warns when the saved
                    // settings exceed 7168 characters, but it stores nothing.
                    const int MaxLength = 7168;
                    if (filter.Length > MaxLength)
	                {
                        gui.ShowNotification("The specificed filter is too extensive to fit the database table.", GUI.RadAlertIconType.Warning, Page);
	                }
                    break;
            }
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            // The picker's checks are copied onto the columns first, so the grid state saved below
            // includes column visibility.
            foreach (RadComboBoxItem item in RadComboboxColumns.Items) RadGridUsers.MasterTableView.GetColumn(item.Value).Display = item.Checked;
            //Save the filter
            string filter =  RadFilterQueryBuilder.SaveSettings();
 
            //Check length of filter
            const int MaxLength = 7168;
            // An over-long filter saves nothing, and GUI.CloseRadWindow is not called.
            if (filter.Length > MaxLength)
            {
                gui.ShowNotification("The specificed filter is too extensive to fit the database table.", GUI.RadAlertIconType.Warning, Page);
            }
            else
            {
                //Save user view
                if (isInEditMode)
                {
                    //Load user view id
                    var userView = Core.DAL.UserView.GetItem(itemId);
                    if (userView != null)
                    {
                        userView.Name = RadTextBoxName.Text;
                        //Load Filter
                        var filterItem = Core.DAL.Filter.GetItem(userView.FK_FilterID);
                        if (filterItem != null)
                        {
                            filterItem.Expression = filter;
                            filterItem.Save();
                        }
                        else
                        {
                            // A view with no filter record gets a new one named after its id, for
                            // example "UserView_12" for view 12, and is linked to it.
                            var f = Core.DAL.Filter.AddNew("UserView_" + userView.Id.ToString(), filter);
                            userView.FK_FilterID = f.Id;
                            userView.Save();
                        }

                        if (userView.ColumnDataKey.Equals(Guid.Empty))
                        {
                            // A key is only generated once, and later saves reuse it, overwriting
                            // the same stored grid state.
                            userView.ColumnDataKey = Guid.NewGuid();
                        }
                        userView.Save();
                        // The key is set before SaveState so the state is stored under the view's
                        // ColumnDataKey.
                        RadPersistenceManagerUserView.StorageProviderKey = userView.ColumnDataKey.ToString();
                        RadPersistenceManagerUserView.SaveState();
                    }
                }
                else
                {
                    // A blank name returns without saving and without closing the window.
                    if (string.IsNullOrWhiteSpace(RadTextBoxName.Text.Trim())) return;

                    var userView = Core.DAL.UserView.AddNew(RadTextBoxName.Text, filter);
                    Guid dataKey = Guid.NewGuid();
                    RadPersistenceManagerUserView.StorageProviderKey =dataKey.ToString();
                    // The grid state is saved under the new key before that key is written to the
                    // view.
                    RadPersistenceManagerUserView.SaveState(); 
                    userView.ColumnDataKey = dataKey;
                    userView.Save();
                }


                // Reached in edit mode even when the view id was not found, in which case nothing
                // was saved.
                GUI.CloseRadWindow(Page);
            }
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            // Closes without saving any changes.
            GUI.CloseRadWindow(Page);
        }
    }
}
