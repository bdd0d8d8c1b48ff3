/*
 * Dialog that creates or edits a deployment scope of users, defined either by a ConfigMgr
 * collection ID or by a RadFilter expression over the portal user list. Page_Load reads the "id"
 * query value, where a value above 0 means edit mode, mirrors the hidden collection fields into
 * labels and, on the first request, clears the per-user ViewState entries and calls LoadData.
 * ToggleType switches the visible rows between collection and filter mode.
 * RadGridUsers_NeedDataSource builds the preview list, and RadButtonSave_Click checks name
 * uniqueness for the TargetUsers resource type. It then adds or updates the DistributionScopeItem,
 * flushes the related caches and closes the window. A collection picked in the browse window
 * reaches this page through HiddenFieldCollectionID.
 */
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Data;
using System.Collections.Generic;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class DistributionScopeUser_AddEdit : BaseDialog
    {
        #region === Init ===

        bool isInEditMode = false;
        /// <summary>
        /// 0 means create mode, and it stays 0 when the query value is missing or not a number.
        /// </summary>
        int itemId = 0;
        /// <summary>
        /// These fields start empty on every request. collectionsLoaded, users and progress are
        /// restored from ViewState at the end of Page_Load.
        /// </summary>
        bool collectionsLoaded = false;
        string action = string.Empty;
        IList<UserItem> users = null;
        /// <summary>
        /// Null on each new request, so NeedDataSource always rebuilds the list.
        /// </summary>
        IList<UserItem> allowedUsers;
        IList<UserItem> allUsers;

        RadProgressContext progress;

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderTitle = "Create Deployment Scope";

            Int32.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0) isInEditMode = true;
            // Refreshed on every request, so a collection name written into the hidden field on
            // the client shows after the next postback.
            LabelCollectionName.Text = HiddenFieldCollectionName.Value;
            action = Request.QueryString["action"];

            if (!Page.IsPostBack)
            {
                #region === Showing existing scope in edit mode ===

                if (isInEditMode)
                {
                    DistributionScopeItem item = Core.DAL.DistributionScope.GetItem(itemId);
                    if (item != null)
                    {
                        if (item.Type == "Collection")
                            HiddenFieldCollectionID.Value = item.CollectionID;

                        // The combo values are lower-case ("filter", "collection"), while stored
                        // types are "Filter" and "Collection", as the save sets them.
                        RadComboBoxType.SelectedValue = item.Type.ToLower();
                        RadGridUsers.Rebind();

                        LoadExistingFilter(RadFilter1);
                    }
                }

                #endregion

                // The ViewState keys are prefixed with the signed-in user's name, and the first
                // request clears them.
                ViewState[User.Identity.Name + "_Users"] = null;
                collectionsLoaded = false;
                ViewState[User.Identity.Name + "_collectionsLoaded"] = null;
                ViewState[User.Identity.Name + "_Progress"] = null;

                // Runs after the edit-mode block. For filter scopes it loads the stored filter
                // into RadFilter1 once more.
                LoadData();
            }

            // Restores the values kept in ViewState by earlier requests. The flag is stored as a
            // bool and read back through its text form.
            if (ViewState[User.Identity.Name + "_collectionsLoaded"] != null) collectionsLoaded = Boolean.Parse(ViewState[User.Identity.Name + "_collectionsLoaded"].ToString());
            if (ViewState[User.Identity.Name + "_Users"] != null) users = ViewState[User.Identity.Name + "_Users"] as IList<UserItem>;
            if (ViewState[User.Identity.Name + "_Progress"] != null) progress = ViewState[User.Identity.Name + "_Progress"] as RadProgressContext;
        }
        
        private void ToggleType(string type, DistributionScopeItem deploymentScopeItem)
        {
            // "filter" enables the filter and shows its rows. Any other value shows the collection
            // rows. The combo item is selected only if one has that value.
            if (type == "filter")
            {
                RadFilter1.Enabled = true;
                rowCollection.Visible = false;
                rowCollectionSpace.Visible = false;
                rowFilterDesc.Visible = true;
                rowFilter.Visible = true;
            }
            else
            {
                RadFilter1.Enabled = false;
                rowCollection.Visible = true;
                rowCollectionSpace.Visible = true;
                rowFilterDesc.Visible = false;
                rowFilter.Visible = false;
            }

            RadComboBoxItem selectItem = RadComboBoxType.FindItemByValue(type);
            if (selectItem != null) selectItem.Selected = true;
        }

        private void LoadData()
        {

            if (itemId == 0)
            {
                ToggleType("filter", null);

                RadComboBoxType.FindItemByValue("filter").Selected = true;
            }
            else
            {
                DistributionScopeItem item = Core.DAL.DistributionScope.GetItem(itemId);
                if (item != null)
                {
                    HeaderTitle = "Edit Deployment Scope";

                    RadTextBoxName.Text = item.Name;
                    
                    RadGridUsers.Visible = true;
                    RadFilter1.Visible = true;
                    
                    // Case-sensitive match against the stored type, so only "Collection" shows
                    // collection mode.
                    if (item.Type == "Collection" )
                    {
                        LabelCollectionID.Text = item.CollectionID;
                        HiddenFieldCollectionID.Value = item.CollectionID;
                        LabelCollectionName.Text = GarneRel.ConfigMgr.Query.GetCollectionName(item.CollectionID);
                        collectionsLoaded = true;
                        // Saved so that later postbacks of this dialog know the collection was
                        // already loaded.
                        ViewState[User.Identity.Name + "_collectionsLoaded"] = collectionsLoaded;

                        ToggleType("collection", item);
                    }
                    else
                    {
                        ToggleType("filter", item);
                        RadFilter1.LoadSettings(item.Filter);
                    }
                }
            }
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            String errStr = "";
            String name = RadTextBoxName.Text;
            // Default collection ID, stored even for filter scopes. It is replaced only when
            // collection mode has a chosen collection.
            String collectionID = "SMS00004";

            if (RadComboBoxType.SelectedValue == "collection")
            {
                // The label is filled from the hidden field when a collection is picked, so an
                // empty label means none was chosen.
                if (LabelCollectionID.Text != String.Empty)
                {
                    collectionID = HiddenFieldCollectionID.Value;
                }
                else
                {
                    gui.ShowNotification("You need to select a collection holding your users.", RadAlertIconType.Warning, Page);
                    return;
                }
            }
            
            if (name == "")
            {
                errStr += "Name is missing!\n";
            }
            else
            {
                // Names must be unique among TargetUsers scopes. Editing scope 12 under a name
                // owned by 12 passes, while one owned by 15 is an error. 0 means no match.
                Int32 existingId = Core.DAL.DistributionScope.GetItemID(name, (int)PortalResourceType.TargetUsers);

                if (existingId != 0 && existingId != itemId)
                {
                    errStr += "Deployment Scope with same name already exists!\n";
                }
            }

            if (errStr != "")
            {
                gui.ShowNotification(errStr, RadAlertIconType.Error, Page);
                return;
            }

            // In create mode itemId is 0 and a null result leads to AddNew.
            DistributionScopeItem item = Core.DAL.DistributionScope.GetItem(itemId);
            if (item == null)
            {
                if (RadComboBoxType.SelectedValue == "collection")
                    item = Core.DAL.DistributionScope.AddNew(name, collectionID, (int)PortalResourceType.TargetUsers);
                else
                {
                    String filter = RadFilter1.SaveSettings();

                    // Filters of 7168 characters or more are refused and nothing is created.
                    if (filter.Length < 7168)
                        item = Core.DAL.DistributionScope.AddNew(name, collectionID, filter, (int)PortalResourceType.TargetUsers);
                    else
                    {
                        gui.ShowNotification("The specificed filter is too big to fit the database table. Please split your filter into two filters.", RadAlertIconType.Error, Page);
                        return;
                    }
                }

                item.Save();
            }
            else
            {
                #region === Update existing scope ===

                item.Name = name;
                // In filter mode this overwrites the stored collection ID with the default value.
                item.CollectionID = collectionID;

                if (RadComboBoxType.SelectedValue == "filter")
                {
                    String filter = RadFilter1.SaveSettings();
                    item.Filter = filter;
                    item.Type = "Filter";

                }
                else
                {
                    // Switching a filter scope to a collection drops its stored filter text.
                    if (item.Type == "Filter") item.Filter = String.Empty;
                    item.Type = "Collection";
                }

                item.Save();

                #endregion
            }

            // Clears the cached scope collections and the current user's cache so lists reload
            // with the saved scope.
            Caching.RemoveAll(Caching.OBJECT_TYPE.DistributionScopeCollections);
            Caching.FlushUserCache(Page.User.Identity.Name);
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        protected void RadComboBoxType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The scope is fetched for ToggleType, which does not use it.
            DistributionScopeItem item = Core.DAL.DistributionScope.GetItem(itemId);


            #region === Clear filter to prevent conflicts ===

            // Clears every column filter so a filter from one mode does not hide rows after the
            // switch.
            foreach (GridColumn col in RadGridUsers.MasterTableView.OwnerGrid.Columns)
            {
                col.CurrentFilterFunction =  GridKnownFunction.NoFilter;
                col.CurrentFilterValue = String.Empty;
            }

            RadGridUsers.MasterTableView.FilterExpression = String.Empty;

            #endregion

            ToggleType(e.Value, item);

            // Rebind raises NeedDataSource, which builds the list for the newly selected mode.
            RadGridUsers.Rebind();
        }

        protected void RadButtonPreview_Click(object sender, EventArgs e)
        {
            ApplyFilter(null, true);
        }

        private void ApplyFilter(DistributionScopeItem currentScope, bool saveFilter)
        {
            // The mode comes from the given scope's type when there is one, otherwise from the
            // combo box.
            bool isFilter = false;

            // When user has applied existing scope above.
            if (currentScope != null)
            {
                isFilter = currentScope.Type.ToLower() == "filter" ? true : false;
            }
            else
            {
                isFilter = RadComboBoxType.SelectedValue == "filter" ? true : false;
            }

            if (isFilter)
            {
                // Applies the filter expression currently built in RadFilter1.
                RadFilter1.FireApplyCommand();

                if (saveFilter)
                {
                    String filter = RadFilter1.SaveSettings();
                    // Warns only when the filter is longer than 7168 characters. Nothing is stored
                    // here.
                    if (filter.Length > 7168) gui.ShowNotification("The specificed filter is too big to fit the database table. Please split your filter into two filters.", RadAlertIconType.Error, Page);               
                }
            }
            else
            {
                RadGridUsers.Rebind();
            }
        }

        protected void RadButtonBrowseCollections_Click(object sender, EventArgs e)
        {
            // The query flags ask the browse dialog to list user collections only.
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=false&usercollections=true&callerid=collection", 470, 500, "Browse For Collection", true, Page);
        }

        private void LoadExistingFilter(RadFilter filterControl)
        {
            DistributionScopeItem item = Core.DAL.DistributionScope.GetItem(itemId);
            if (item != null)
            {
                if (item.Filter != String.Empty)
                {
                    try
                    {
                        // The filter is recreated before its saved settings are loaded and
                        // applied. A failure is shown as a notification and not rethrown.
                        filterControl.RecreateControl();

                        filterControl.LoadSettings(item.Filter);
                        filterControl.FireApplyCommand();
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("The was an error loading the filter for the Deployment Scope '" + item.Name + "'. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                }
            }
        }

        protected void RadGridUsers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IList<UserItem> distUsers = new List<UserItem>();
            IList<UserItem> dataSource = new List<UserItem>();

            // Always true on a new request, since allowedUsers is not persisted. The list is
            // rebuilt each time.
            if (allowedUsers == null)
            {
                if (allowedUsers == null) allowedUsers = new List<UserItem>();
                allUsers = GlobalSettings.PortalUserList();


                if (RadComboBoxType.SelectedValue == "filter")
                {
                    // Filter mode shows every portal user, and RadFilter narrows the grid from
                    // there.
                    dataSource= allUsers;
                    
                }
                else
                {
                    // Get members of collection
                    String[] collectionIDs = new String[] { HiddenFieldCollectionID.Value };
                    // Member rows of the single selected collection, keyed by ResourceID.
                    DataTable resourcesInCol = Query.GetResourcesFromCollections(collectionIDs);

                    DataView usersOnlyDv = new DataView(resourcesInCol);
                    // Keeps only rows whose ResourceType equals 4. ToTable copies them into a new
                    // table.
                    usersOnlyDv.RowFilter = "ResourceType = 4";
                    DataTable usersOnlyTableDV = usersOnlyDv.ToTable();

                    // Each member row adds at most one user, the first whose ResourceID matches
                    // its text. The scan costs rows times users, so 3 members and 100 users take
                    // up to 300 comparisons.
                    foreach (DataRow item in usersOnlyTableDV.Rows)
                    {
                        if (item["ResourceID"] != null)
                        {
                            foreach (UserItem user in allUsers)
                            {
                                if (!String.IsNullOrEmpty(user.ResourceID))
                                {
                                    if (user.ResourceID == item["ResourceID"].ToString())
                                    {
                                        dataSource.Add(user);
                                        break; // move to the next record, we have the user info we need
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Bind data to grid
            try
            {
                // Setting the source is guarded, and a failure is shown as an error notification.
                RadGridUsers.DataSource = dataSource;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate users. " + ex.Message, RadAlertIconType.Error, Page);
            }
        }

        protected void HiddenFieldCollectionID_OnValueChanged(object sender, EventArgs e)
        {
            // Keeps the label in step with a collection ID set on the client. The save treats a
            // non-empty label as a chosen collection.
            LabelCollectionID.Text = HiddenFieldCollectionID.Value;
        }

        protected void RadFilter1_PreRender(object sender, EventArgs e)
        {
            RadContextMenu rfOperationsMenu = RadFilter1.FindControl("rfContextMenu") as RadContextMenu;
            // Caps the filter's operator menu at 400 pixels and lets it scroll, so long operator
            // lists stay usable.
            rfOperationsMenu.DefaultGroupSettings.Height = System.Web.UI.WebControls.Unit.Pixel(400);
            rfOperationsMenu.EnableAutoScroll = true;
        }

        protected void RadToolBarUsers_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            
            // "filter" applies the filter with the length warning, and "collection" rebuilds the
            // member list.
            switch (e.Item.Value)
            {
                case "filter":
                    ApplyFilter(null, true);
                    break;
                case "collection":
                    RadGridUsers.Rebind();
                    break;
            }
        }
    }
}
