/*
 * Dialog that defines or edits a device view: its name, a filter expression built with
 * RadFilterQueryBuilder, and the grid column layout, which is saved through the persistence
 * manager under the view's ColumnDataKey GUID. A positive "id" in the query string selects edit
 * mode, and the first load then restores the stored name, filter and grid state. Saving writes the
 * filter to its own Filter record, stores the layout, and closes the window. The device grid is
 * filled only for system admins or users with view permission on the "computer" system class.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.Web.UI.PersistenceFramework;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Providers;
using GarneRel.Core.UI;
using SharedAPI;

namespace GarneRel.UI.Pages.Settings
{
    ///summary:
    ///    Add or edit a device view
    public partial class DeviceView_AddEdit : BasePage
    {
        #region Event Handlers

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The storage provider is set on every request because LoadState and SaveState, called
            // later, both go through it.
            RadPersistenceManagerDeviceView.StorageProvider = new GridColumnStorageProvider();

            // A missing or non-numeric id leaves itemId at 0, which means add mode.
            int.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0) isInEditMode = true;

            // Runs on every request, postbacks included, because RadComboboxColumns is a plain
            // field and RadButtonSave_Click reads it.
            RevokeControls();

            if (!IsPostBack)
            {
                // The existing filter and grid state are restored before LoadColumns, so the
                // column checkboxes show each column's restored Display value rather than the
                // markup default.
                if (isInEditMode)
                {
                    RadGridDevices.Rebind();
                    LoadExistingFilter();
                }
                LoadColumns();
            }
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>Loads the columns.</summary>
        private void LoadColumns()
        {
            // Adds one checkbox item per grid column, using the header as text and UniqueName as
            // value; RadButtonSave_Click uses that value to find the column again.
            foreach (GridColumn item in RadGridDevices.MasterTableView.Columns)
            {
                RadComboBoxItem columnItem = new RadComboBoxItem(item.HeaderText, item.UniqueName);
                columnItem.Checked = item.Display;
                RadComboboxColumns.Items.Add(columnItem);
            }
        }

        /// <summary>Loads the filter data for the specified View.</summary>
        private void LoadExistingFilter()
        {
            // If the view no longer exists, the form stays empty and nothing else is loaded.
            DeviceViewItem viewItem = DeviceView.GetItem(itemId);

            if (viewItem != null)
            {
                RadTextBoxName.Text = viewItem.Name;

                // Add filter
                FilterItem filter = Filter.GetItem(viewItem.FK_FilterID);

                if (filter != null)
                {
                    try
                    {
                        // Rebuilds the filter editor, loads the stored expression into it, then
                        // applies it so the grid opens already filtered. A failure is shown as a
                        // notification and loading goes on.
                        RadFilterQueryBuilder.RecreateControl();
                        RadFilterQueryBuilder.LoadSettings(filter.Expression);
                        RadFilterQueryBuilder.FireApplyCommand();
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("The was an error loading the filter for the view '" + viewItem.Name + "'. " + ex.Message, GUI.RadAlertIconType.Error, Page);
                    }
                }

                // An empty GUID means no column layout was ever saved for this view, and state is
                // loaded only if the storage holds an entry for the key.
                if (!viewItem.ColumnDataKey.Equals(Guid.Empty))
                {
                    try
                    {
                        if (GridColumnStorageProvider.ExistStateFromStorage(viewItem.ColumnDataKey.ToString()))
                        {
                            RadPersistenceManagerDeviceView.StorageProviderKey = viewItem.ColumnDataKey.ToString();
                            RadPersistenceManagerDeviceView.LoadState();
                        }
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("There was an error loading the grid state for the view '" + viewItem.Name + "'. " + ex.Message, GUI.RadAlertIconType.Error, Page);
                    }
                }
                RadGridDevices.Rebind();
            }
        }

        #endregion Private Methods

        #region Page methods

        /// <summary>
        /// Both lists start as null on each request, so the device query below runs at most once
        /// per request.
        /// </summary>
        IList<DeviceItem> allowedDevices;
        IList<DeviceItem> allDevices;

        /// <summary>Handles the NeedDataSource event of the RadGridDevices control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridNeedDataSourceEventArgs"/> instance containing the event data.</param>
        protected void RadGridDevices_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IList<DeviceItem> deviceList = new List<DeviceItem>();

            if (allowedDevices == null)
            {
                if (allowedDevices == null) allowedDevices = new List<DeviceItem>();

                // GetDevices
                allDevices = GarneRel.Core.DAL.Device.GetAll();

                bool allowView = false;

                // Permission is checked once against the "computer" system class, so either every
                // device is added or none is.
                SystemClassItem classItem = Core.DAL.SystemClass.GetItem("computer");
                allowView = this.IsSystemAdmin || (this.HasClassPermission(classItem.Id, Core.Security.PermissionType.view) || this.HasClassPermission(classItem.Id, Core.Security.PermissionType.view));

                foreach (DeviceItem devItem in allDevices)
                {
                    if (allowView) allowedDevices.Add(devItem);
                }
            }
            try
            {
                RadGridDevices.DataSource = allowedDevices;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate device list. " + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }

        private bool isInEditMode = false;
        private int itemId = 0;
        private RadComboBox RadComboboxColumns;

        /// <summary>
        /// Revokes the controls.
        /// </summary>
        private void RevokeControls()
        {
            // The column combo box lives inside the toolbar item whose text is
            // "RadComboboxColumnsButton", so it is looked up there rather than used as a page
            // field.
            RadComboboxColumns = (RadComboBox)RadToolBarDevice.FindItemByText("RadComboboxColumnsButton").FindControl("RadComboboxColumns");
        }

        /// <summary>Handles the ButtonClick event of the RadToolBarDevice control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.RadToolBarEventArgs"/> instance containing the event data.</param>
        protected void RadToolBarDevice_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                // Applies the current filter to the grid so it can be previewed. An expression
                // over 7168 characters only triggers a warning; nothing is saved here.
                case "filter":
                    RadFilterQueryBuilder.FireApplyCommand();
                    string filterExpression = RadFilterQueryBuilder.SaveSettings();
                    if (filterExpression.Length > 7168) gui.ShowNotification("The specificed filter is too extensive to fit the database table.", GUI.RadAlertIconType.Error, Page);
                    break;
            }
        }

        /// <summary>Handles the Click event of the RadButtonSave control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            // Copies the checkbox states onto the grid columns before SaveState runs below, so the
            // saved layout carries the chosen visibility.
            foreach (RadComboBoxItem item in RadComboboxColumns.Items) RadGridDevices.MasterTableView.GetColumn(item.Value).Display = item.Checked;
            string filterExpression = RadFilterQueryBuilder.SaveSettings();
            // Uses the same 7168-character limit as the filter button. When it is exceeded nothing
            // is saved and the window stays open.
            if (filterExpression.Length > 7168)
            {
                gui.ShowNotification("The specificed filter is too extensive to fit the database table.", GUI.RadAlertIconType.Error, Page);
            }
            else
            {
                if (isInEditMode)
                {
                    DeviceViewItem entity = DeviceView.GetItem(itemId);
                    if (entity != null)
                    {
                        entity.Name = RadTextBoxName.Text;

                        FilterItem filterItem = Filter.GetItem(entity.FK_FilterID);
                        // Updates the view's filter record if there is one; if not, it creates one
                        // named after the view, for example "DeviceView_5" for id 5, and links it
                        // to the view.
                        if (filterItem != null)
                        {
                            filterItem.Expression = filterExpression;
                            filterItem.Save();
                        }
                        else
                        {
                            FilterItem newFilter = Filter.AddNew("DeviceView_" + entity.Id.ToString(), filterExpression);
                            entity.FK_FilterID = newFilter.Id;
                            entity.Save();
                        }

                        // Gives the view a layout key on its first save in edit mode; later saves
                        // reuse that key, so the stored state is overwritten.
                        if (entity.ColumnDataKey.Equals(Guid.Empty))
                        {
                            entity.ColumnDataKey = System.Guid.NewGuid();
                        }
                        entity.Save();
                        RadPersistenceManagerDeviceView.StorageProviderKey = entity.ColumnDataKey.ToString();
                        RadPersistenceManagerDeviceView.SaveState();
                    }
                }
                else
                {
                    // In add mode a new GUID is used as the storage key, the grid state is saved
                    // under it, and the key is then stored on the new view.
                    DeviceViewItem newComputerView = DeviceView.AddNew(RadTextBoxName.Text, filterExpression);
                    Guid statekey = System.Guid.NewGuid();
                    RadPersistenceManagerDeviceView.StorageProviderKey = statekey.ToString();
                    RadPersistenceManagerDeviceView.SaveState();
                    newComputerView.ColumnDataKey = statekey;
                    newComputerView.Save();
                }
                GUI.CloseRadWindow(Page);
            }
        }

        /// <summary>Handles the Click event of the RadButtonClose control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            // Closes without saving anything.
            GUI.CloseRadWindow(Page);
        }

        #endregion Page methods
    }
}
