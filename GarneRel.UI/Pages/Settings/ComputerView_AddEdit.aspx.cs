/*
 * Lets a user create or edit a saved computer view made of a name, a filter expression built in
 * the RadFilter, and the grid's column layout. A positive 'id' in the query string switches the
 * page into edit mode, and on first render the stored name, filter and grid state are loaded into
 * the controls. Saving writes the filter expression to a Filter record linked through FK_FilterID.
 * It then persists the grid state through the persistence manager under the view's ColumnDataKey
 * guid and closes the hosting RadWindow. A column picker combo box inside the toolbar decides
 * which grid columns are displayed when that state is saved.
 */
#region

using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Providers;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.PersistenceFramework;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

#endregion

namespace GarneRel.UI.Pages.Settings
{
    public class ComputerView_AddEdit : BasePage
    {
        /// <summary>
        /// Edit mode holds only when the query string parses to a positive id; a missing or
        /// non-numeric value such as '?id=abc' leaves itemId at 0, and the page creates a new view.
        /// </summary>
        private bool isInEditMode = false;
        private int itemId = 0;
        /// <summary>
        /// This combo box sits inside a toolbar item template, so it is not a generated page field;
        /// RevokeControls looks it up again on every request.
        /// </summary>
        private RadComboBox RadComboboxColumns;

        /// <summary>
        /// This is the list bound to the grid. A new page instance is created for each request, so
        /// the list starts null and NeedDataSource fills it.
        /// </summary>
        private IList<ComputerItem> allowedComputers;
        private IList<ComputerItem> allComputers;

        protected RadCodeBlock RadCodeBlock2;
        protected RadAjaxManagerProxy RadAjaxManagerProxyComputerViewAddEdit;
        protected RadPersistenceManager RadPersistenceManagerComputerView;
        protected System.Web.UI.WebControls.Label LabelNameDesc;
        protected RadTextBox RadTextBoxName;
        protected RadFilter RadFilterQueryBuilder;
        protected RadToolBar RadToolBarComputers;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelComputers;
        protected RadGrid RadGridComputers;
        protected RadButton RadButtonSave;
        protected RadButton RadButtonClose;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The storage provider has to be set before LoadState or SaveState run later in the
            // same request, so it is assigned on every load, postbacks included.
            RadPersistenceManagerComputerView.StorageProvider = new GridColumnStorageProvider();
            int.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0) isInEditMode = true;
            // This runs outside the first-load branch because the column list on first render and
            // the save handler on postback both need the combo box reference.
            RevokeControls();
            if (!IsPostBack)
            {
                if (isInEditMode)
                {
                    RadGridComputers.Rebind();
                    // The saved filter and grid state load before LoadColumns, so the checkbox
                    // states are read from the columns after any stored layout has been applied.
                    LoadExistingFilter();
                }
                LoadColumns();
            }
        }

        private void RevokeControls()
        {
            // The toolbar item text and the inner control id must both match the markup for this
            // lookup to find the combo box.
            RadComboboxColumns =
                (RadComboBox)
                    RadToolBarComputers.FindItemByText("RadComboboxColumnsButton").FindControl("RadComboboxColumns");
        }

        private void LoadExistingFilter()
        {
            // If no view exists for the id, the form stays empty and no message is shown.
            ComputerViewItem item = Core.DAL.ComputerView.GetItem(itemId);
            if (item != null)
            {
                RadTextBoxName.Text = item.Name;
                FilterItem filterItem = Filter.GetItem(item.FK_FilterID);
                if (filterItem != null)
                {
                    try
                    {
                        // The filter's controls are rebuilt before the stored expression string is
                        // loaded into them, and the loaded expression is then applied.
                        RadFilterQueryBuilder.RecreateControl();
                        RadFilterQueryBuilder.LoadSettings(filterItem.Expression);
                        RadFilterQueryBuilder.FireApplyCommand();
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("The was an error loading the filter for the view '" + item.Name + "'. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                }
                // An empty guid means no grid state was ever keyed for this view, so the
                // persistence manager is skipped. A non-empty key is loaded only when the storage
                // provider reports that state exists for it.
                if (!item.ColumnDataKey.Equals(Guid.Empty))
                {
                    try
                    {
                        if (GridColumnStorageProvider.ExistStateFromStorage(item.ColumnDataKey.ToString()))
                        {
                            RadPersistenceManagerComputerView.StorageProviderKey = item.ColumnDataKey.ToString();
                            RadPersistenceManagerComputerView.LoadState();
                        }
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("There was an error loading the grid state for the view '" + item.Name + "'. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                }
                RadGridComputers.Rebind();
            }
        }

        #region RadGrid events

        protected void RadGridComputers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IList<ComputerItem> list = new List<ComputerItem>();
            // The list is fetched once per request. It is also placed in the custom cache under
            // "ComputerViewComputers", keyed by the current user's name.
            if (allowedComputers == null)
            {
                allowedComputers = GarneRel.Core.GlobalSettings.PortalComputerList();                
                // The computer view web service lists these names for the same user.
                Caching.AddCustom("ComputerViewComputers", Page.User.Identity.Name, allowedComputers);
            }
            try
            {
                RadGridComputers.DataSource = allowedComputers;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate computers. " + ex.Message, RadAlertIconType.Error, Page);
            }

        }

        #endregion

        private void LoadColumns()
        {
            foreach (GridColumn c in RadGridComputers.MasterTableView.Columns)
            {
                // Each grid column becomes a combo item whose label is the header text and whose
                // value is the UniqueName; the save handler uses that value to find the column
                // again.
                RadComboBoxItem item = new RadComboBoxItem(c.HeaderText, c.UniqueName);
                item.Checked = c.Display;
                RadComboboxColumns.Items.Add(item);
            }
        }

        protected void RadToolBarComputers_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            string value = ((RadToolBarButton) e.Item).Value;
            switch (value)
            {
                case "filter":
                    RadFilterQueryBuilder.FireApplyCommand();
                    string dbExpression = RadFilterQueryBuilder.SaveSettings();
                    // Only the length is checked here: an expression of 7168 characters passes and
                    // one of 7169 shows the error. Nothing is stored by this button.
                    if (dbExpression.Length > 7168)
                        gui.ShowNotification("The specificed filter is too extensive to fit the database table.", RadAlertIconType.Error, Page);
                    break;
            }
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            // The checkbox states are copied onto the grid columns' Display before SaveState runs
            // further down, so the persisted layout records which columns are shown.
            foreach (RadComboBoxItem item in RadComboboxColumns.Items) RadGridComputers.MasterTableView.GetColumn(item.Value).Display = item.Checked;
            var dbExpression = RadFilterQueryBuilder.SaveSettings();
            // An expression that is too long aborts the whole save and leaves the window open.
            if (dbExpression.Length > 7168)
            {
                gui.ShowNotification("The specificed filter is too extensive to fit the database table.", RadAlertIconType.Error, Page);
                return;
            }
            if (isInEditMode)
            {
                ComputerViewItem view = Core.DAL.ComputerView.GetItem(itemId);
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
                        // The new filter is named after the view id, for example
                        // 'ComputerView_12', and is linked back to the view through FK_FilterID.
                        FilterItem f = Filter.AddNew("ComputerView_" + view.Id.ToString(), dbExpression);
                        view.FK_FilterID = f.Id;
                        view.Save();
                    }
                    // A view with an empty layout key gets a fresh guid here, so the state saved
                    // below has a storage key.
                    if (view.ColumnDataKey.Equals(Guid.Empty))
                    {
                        view.ColumnDataKey = Guid.NewGuid();
                    }
                    view.Save();
                    // The storage key is the view's guid, which is the key LoadExistingFilter
                    // reads back on the next edit.
                    RadPersistenceManagerComputerView.StorageProviderKey = view.ColumnDataKey.ToString();
                    RadPersistenceManagerComputerView.SaveState();
                }

            }
            else
            {
                // A blank or whitespace-only name returns without saving and without closing the
                // window.
                if (string.IsNullOrWhiteSpace(RadTextBoxName.Text.Trim()))
                    return;

                // AddNew receives the expression directly, so this path makes no separate Filter
                // call.
                ComputerViewItem view = Core.DAL.ComputerView.AddNew(RadTextBoxName.Text, dbExpression);
                // The key is generated first and the state is saved under it. The guid is then
                // stored on the view so later edits find the same state.
                Guid key = Guid.NewGuid();
                RadPersistenceManagerComputerView.StorageProviderKey = key.ToString();
                RadPersistenceManagerComputerView.SaveState();
                view.ColumnDataKey = key;
                view.Save();
            }
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        protected void RadFilterQueryBuilder_PreRender(object sender, EventArgs e)
        {
            // The filter's field menu is capped at 400 pixels with scrolling, so a long list of
            // fields stays reachable.
            RadContextMenu ctxMenu = RadFilterQueryBuilder.FindControl("rfContextMenu") as RadContextMenu;          
            ctxMenu.DefaultGroupSettings.Height = Unit.Pixel(400);
            ctxMenu.EnableAutoScroll = true;
        }
    }
}
