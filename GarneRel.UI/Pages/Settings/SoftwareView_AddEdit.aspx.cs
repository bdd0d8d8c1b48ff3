/*
 * Lets a user create or edit a saved software view made of a name, a filter expression built in
 * the RadFilter, and the grid's column layout. A positive 'id' query value selects edit mode, and
 * on first render the stored name, filter and grid state are loaded. The grid shows the portal
 * software list, narrowed to the entries the current user may see. That depends on admin status,
 * view permission on the 'packages' class, ownership, or the package appearing in the user's
 * package map. Saving stores the filter in a linked Filter record and the grid state under the
 * view's ColumnDataKey guid, then closes the RadWindow.
 */
#region

using System;
using System.Collections.Generic;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Providers;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.PersistenceFramework;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

#endregion

namespace GarneRel.UI.Pages.Settings
{
    public class SoftwareView_AddEdit : BasePage
    {
        private bool isInEditMode = false;
        /// <summary>
        /// A missing or non-numeric 'id' leaves this at 0, so the page creates a new view instead
        /// of editing one.
        /// </summary>
        private int itemId = 0;
        /// <summary>
        /// This combo box lives inside a toolbar item template and is looked up again on every
        /// request by RevokeControls.
        /// </summary>
        private RadComboBox RadComboboxColumns;

        /// <summary>
        /// Holds the software rows the current user may see. NeedDataSource builds it once per
        /// request from allSoftware.
        /// </summary>
        private IList<SoftwareItem> allowedSoftware;
        /// <summary>
        /// Holds the full portal software list for the current user, read before permission
        /// filtering.
        /// </summary>
        private IList<SoftwareItem> allSoftware;

        protected RadCodeBlock RadCodeBlock2;
        protected RadAjaxManagerProxy RadAjaxManagerProxySoftwareViewAddEdit;
        protected RadPersistenceManager RadPersistenceManagerSoftwareView;
        protected System.Web.UI.WebControls.Label LabelNameDesc;
        protected RadTextBox RadTextBoxName;
        protected RadFilter RadFilterQueryBuilder;
        protected RadToolBar RadToolBarSoftware;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelSoftware;
        protected RadGrid RadGridSoftware;
        protected RadButton RadButtonSave;
        protected RadButton RadButtonClose;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // The provider must be assigned before the LoadState and SaveState calls later in the
            // request, on postbacks as well as on first load.
            RadPersistenceManagerSoftwareView.StorageProvider = new GridColumnStorageProvider();
            int.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0) isInEditMode = true;
            // The combo box reference is needed both by LoadColumns on first render and by the
            // save handler on postback.
            RevokeControls();
            if (!IsPostBack)
            {
                if (isInEditMode)
                {
                    RadGridSoftware.Rebind();
                    // The stored state loads before LoadColumns, so the column checkboxes are read
                    // from the columns after any saved layout is applied.
                    LoadExistingFilter();
                }
                LoadColumns();
            }
        }

        private void RevokeControls()
        {
            RadComboboxColumns =
                (RadComboBox)
                    RadToolBarSoftware.FindItemByText("RadComboboxColumnsButton").FindControl("RadComboboxColumns");
        }

        private void LoadExistingFilter()
        {
            SoftwareViewItem item = SoftwareView.GetItem(itemId);
            if (item != null)
            {
                RadTextBoxName.Text = item.Name;
                FilterItem filterItem = Filter.GetItem(item.FK_FilterID);
                if (filterItem != null)
                {
                    try
                    {
                        // The filter's controls are rebuilt, the stored expression string is
                        // loaded into them, and the expression is then applied.
                        RadFilterQueryBuilder.RecreateControl();
                        RadFilterQueryBuilder.LoadSettings(filterItem.Expression);
                        RadFilterQueryBuilder.FireApplyCommand();
                    }
                    catch (Exception ex) 
                    {
                        gui.ShowNotification("The was an error loading the filter for the view '" + item.Name + "'. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                }
                // An empty guid means no layout was ever keyed for this view. A non-empty key is
                // loaded only when the storage provider reports stored state for it.
                if (!item.ColumnDataKey.Equals(Guid.Empty))
                {
                    try
                    {
                        if (GridColumnStorageProvider.ExistStateFromStorage(item.ColumnDataKey.ToString()))
                        {
                            RadPersistenceManagerSoftwareView.StorageProviderKey = item.ColumnDataKey.ToString();
                            RadPersistenceManagerSoftwareView.LoadState();
                        }
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("There was an error loading the grid state for the view '" + item.Name + "'. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                }
                RadGridSoftware.Rebind();
            }
        }

        #region RadGrid events

        protected void RadGridSoftware_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IList<SoftwareItem> list = new List<SoftwareItem>();
            if (allowedSoftware == null)
            {
                if (allowedSoftware == null) allowedSoftware = new List<SoftwareItem>();
                // The full list is fetched for the signed-in user's name, and each entry is then
                // kept or skipped below.
                allSoftware = GarneRel.Core.GlobalSettings.PortalSoftwareList(Page.User.Identity.Name);
                       
                //Check if the current user has permission to view all the software or if he is 
                //the owner of the software
                SystemClassItem ownerClass = Core.DAL.SystemClass.GetItem("packages");
                // viewAll is true for system admins or for users with view permission on the
                // 'packages' system class; when it is true, every entry is kept.
                bool viewAll = IsSystemAdmin || HasClassPermission(ownerClass.Id, PermissionType.view) || HasClassPermission(ownerClass.Id, PermissionType.view);

                foreach (SoftwareItem p in allSoftware)
                {
                    //if the user doesn't have permissions to access all software
                    //check that they are either the owner or have permisisons to the package
                    if (!viewAll && !(p.Owner.ToLower() == Page.User.Identity.Name.ToLower()) && !GarneRel.Core.GlobalSettings.UserPackages().ContainsValue(p.PackageId)) continue;
                    else
                        allowedSoftware.Add(p);                    
                }

            }
            try
            {
                RadGridSoftware.DataSource = allowedSoftware;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate software. " + ex.Message, RadAlertIconType.Error, Page);
            }

        }

        #endregion

        private void LoadColumns()
        {
            foreach (GridColumn c in RadGridSoftware.MasterTableView.Columns)
            {
                // The header text becomes the label and the UniqueName becomes the value, which
                // the save handler uses to look the column up again.
                RadComboBoxItem item = new RadComboBoxItem(c.HeaderText, c.UniqueName);
                item.Checked = c.Display;
                RadComboboxColumns.Items.Add(item);
            }
        }

        protected void RadToolBarSoftware_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            string value = ((RadToolBarButton) e.Item).Value;
            switch (value)
            {
                case "filter":
                    RadFilterQueryBuilder.FireApplyCommand();
                    string dbExpression = RadFilterQueryBuilder.SaveSettings();
                    // Only the length is checked: 7168 characters pass and 7169 show the error.
                    // Nothing is saved by this button.
                    if (dbExpression.Length > 7168)
                        gui.ShowNotification("The specificed filter is too extensive to fit the database table.", RadAlertIconType.Error, Page);
                    break;
            }
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            // The checkbox states are applied to column Display before SaveState, so the stored
            // layout records which columns are visible.
            foreach (RadComboBoxItem item in RadComboboxColumns.Items) RadGridSoftware.MasterTableView.GetColumn(item.Value).Display = item.Checked;
            var dbExpression = RadFilterQueryBuilder.SaveSettings();
            // An expression that is too long stops the save and keeps the window open.
            if (dbExpression.Length > 7168)
            {
                gui.ShowNotification("The specificed filter is too extensive to fit the database table.", RadAlertIconType.Error, Page);
                return;
            }
            if (isInEditMode)
            {
                SoftwareViewItem view = SoftwareView.GetItem(itemId);
                if (view != null)
                {
                    view.Name = RadTextBoxName.Text;
                    //if the view already has a filter, update it.
                    FilterItem filter = Filter.GetItem(view.FK_FilterID);
                    if (filter != null)
                    {
                        filter.Expression = dbExpression;
                        filter.Save();
                    }
                    else //add a new filter
                    {
                        // The new filter is named after the view id, for example 'SoftwareView_7',
                        // and is linked to the view through FK_FilterID.
                        FilterItem f = Filter.AddNew("SoftwareView_" + view.Id.ToString(), dbExpression);
                        view.FK_FilterID = f.Id;
                        view.Save();
                    }
                    // A view without a layout key gets a new guid, so the state below has
                    // somewhere to be stored.
                    if (view.ColumnDataKey.Equals(Guid.Empty))
                    {
                        view.ColumnDataKey = Guid.NewGuid();
                    }
                    view.Save();
                    // The state is stored under the view's guid, the same key LoadExistingFilter
                    // uses to restore it.
                    RadPersistenceManagerSoftwareView.StorageProviderKey = view.ColumnDataKey.ToString();
                    RadPersistenceManagerSoftwareView.SaveState();
                }

            }
            else
            {
                // A blank or whitespace-only name returns silently, without saving or closing the
                // window.
                if (string.IsNullOrWhiteSpace(RadTextBoxName.Text.Trim()))
                    return;

                SoftwareViewItem view = SoftwareView.AddNew(RadTextBoxName.Text, dbExpression);
                // The key is created and the state saved under it first; the key is then written
                // to the view so later edits can load that state.
                Guid key = Guid.NewGuid();
                RadPersistenceManagerSoftwareView.StorageProviderKey = key.ToString();
                RadPersistenceManagerSoftwareView.SaveState();
                view.ColumnDataKey = key;
                view.Save();
            }
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
