/*
 * Dialog for editing user-device affinity links of one resource given by query string.
 * Resourcetype 5 means the resource is a computer, and its linked users are listed; any other
 * value means a user, and its linked computers are listed. The working list lives in
 * ViewState["UDAList"]. Add and Delete edit it, and SetPortalUserDevice keeps per-login cached
 * lists of search candidates and already-chosen items in step, so the search box offers only
 * unlisted resources. OK compares the grid list with a fresh server query, adds and removes
 * relations for the difference, clears the cache and closes the window; Cancel only clears the
 * cache and closes.
 */
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.UDA
{
    using Settings = GarneRel.Core.Settings;
    public partial class UDA_Edit : BaseDialog
    {
        #region Variables
        /// <summary>
        /// resourceID identifies the edited resource; name is used in the header and in log
        /// messages only.
        /// </summary>
        private string resourceID = string.Empty, name = string.Empty;
        /// <summary>
        /// 5 selects computer mode and anything else user mode, so a missing resourcetype (left at
        /// 0) gives user mode.
        /// </summary>
        private int resourceType = 0;
        #endregion

        #region Page Events
        /// <summary>
        /// Init runs before Page_Load and the control events on every request, postbacks included,
        /// so these fields are set before anything uses them. int.Parse throws on a non-numeric
        /// resourcetype.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["resourceid"])) resourceID = Request.QueryString["resourceid"].ToString();
            if (!string.IsNullOrEmpty(Request.QueryString["name"])) name = Request.QueryString["name"].ToString();
            if (!string.IsNullOrEmpty(Request.QueryString["resourcetype"])) resourceType = int.Parse(Request.QueryString["resourcetype"]);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The name is HTML-encoded before it goes into the label text.
                LabelHeaderPrefix.Text = "Manage Primary " + (resourceType == 5 ? "Users" : "Devices") + " for '" + Server.HtmlEncode(name) + "'";
                PopulateUDAList(resourceType);
            }
            // Runs on every request so the search box always binds to the current per-login cache.
            // On first load it comes after PopulateUDAList, which has already filled and filtered
            // that cache.
            SetSearchDataSource();

            // Rebinding from ViewState on each postback keeps the grid's DataSource set to the
            // working list; RadButtonOK_Click reads DataSource back as that list.
            if (ViewState["UDAList"] != null)
            {
                RadGridUDA.DataSource = ViewState["UDAList"] as List<UDAData>;
                RadGridUDA.DataBind();
            }
        }

        /// <summary>
        /// Loads the current links from the server, shows them and stores them as the working list.
        /// It then calls SetPortalUserDevice with "remove" so that resources already linked drop
        /// out of the search candidates.
        /// </summary>
        private void PopulateUDAList(int resourceType)
        {
            List<UDAData> uda = new List<UDAData>();
            switch (resourceType)
            {
                default: // User
                    uda = GetUserUDA();
                    break;
                case 5: // Computer
                    uda = GetDeviceUDA();
                    break;
            }

            //Add uda to grid
            RadGridUDA.DataSource = uda;
            RadGridUDA.DataBind();

            // Store current list as viewstate
            ViewState["UDAList"] = uda;
            SetPortalUserDevice(uda, "remove");    // Set UserDevice
        }

        /// <summary>
        /// Used in computer mode. It asks UserDeviceAffinity on the configured server for the users
        /// linked to resourceID, with the affinity type as the dictionary value, and maps each one
        /// to UDAData using the user's UniqueName as Name.
        /// </summary>
        private List<UDAData> GetDeviceUDA()
        {
            UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
            Dictionary<UserItem, string> userNames = uda.GetLinkedUsersWithAffinityTypes(resourceID);
            var udaList = new List<UDAData>();
            foreach (var entry in userNames)
            {
                var newItem = new UDAData();
                newItem.ResourceID = entry.Key.ResourceID;
                newItem.Name = entry.Key.UniqueName;
                newItem.AffinityType = entry.Value;
                udaList.Add(newItem);
            }
            return udaList;
        }

        /// <summary>
        /// Used in user mode. It finds the portal user whose ResourceID matches, then queries
        /// linked computers by that user's UniqueName. If no user matches, it returns an empty
        /// list.
        /// </summary>
        private List<UDAData> GetUserUDA()
        {
            var thisUser = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == resourceID);
            List<UDAData> udaData = new List<UDAData>();

            if (thisUser != null)
            {
                UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
                Dictionary<ComputerItem, string> uniqueIDs = uda.GetLinkedComputersWithAffinityTypes(thisUser.UniqueName);
                foreach (var entry in uniqueIDs)
                {
                    var newItem = new UDAData();
                    newItem.ResourceID = entry.Key.ResourceID;
                    newItem.Name = entry.Key.Name ;
                    newItem.AffinityType = entry.Value;
                    udaData.Add(newItem);
                }
            }
            return udaData;
        }

        /// <summary>
        /// Each mode searches the opposite kind of resource: computer mode searches users by
        /// UniqueName, and user mode searches computers by Name. Both use ResourceID as the value,
        /// which RadSearchBoxResources_Search stores for RadButtonAdd_Click.
        /// </summary>
        private void SetSearchDataSource()
        {
            if (resourceType == 5)     // Computer
            {
                RadSearchBoxResources.DataSource = (List<UserItem>)Caching.GetCustom("UserItems", Page.User.Identity.Name);
                RadSearchBoxResources.DataTextField = "UniqueName";
            }
            else     // User
            {
                RadSearchBoxResources.DataSource = (List<ComputerItem>)Caching.GetCustom("ComputerItems", Page.User.Identity.Name);
                RadSearchBoxResources.DataTextField = "Name";
            }
            RadSearchBoxResources.DataValueField = "ResourceID";
            RadSearchBoxResources.DataBind();
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Delete removes the first working-list entry whose Name, ResourceID and AffinityType all
        /// equal the row's cell texts. The list comes from ViewState by reference, so removing from
        /// it changes the stored list.
        /// </summary>
        protected void RadGridUDA_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Delete":
                    var curItems = ViewState["UDAList"] as List<UDAData>;
                    UDAData toRemove = null;
                    foreach (var entry in curItems)
                    {
                        if (entry.Name == (e.Item as GridDataItem)["Name"].Text && entry.ResourceID == (e.Item as GridDataItem)["ResourceID"].Text && entry.AffinityType == (e.Item as GridDataItem)["AffinityType"].Text)
                        {
                            toRemove = entry;
                            break;
                        }
                    }
                    if (toRemove != null)
                    {
                        curItems.Remove(toRemove);
                    }

                    RadGridUDA.DataSource = curItems;
                    RadGridUDA.DataBind();

                    // "add" makes the removed resource searchable again. If nothing matched,
                    // toRemove is null and SetPortalUserDevice leaves the cache unchanged.
                    SetPortalUserDevice(toRemove, "add");    // Set UserDevice
                    break;
            }
        }

        /// <summary>
        /// Needs both typed text and a value stored by an earlier search event. The new entry takes
        /// the box text as Name, the stored value as ResourceID and the fixed affinity type
        /// "Administrator".
        /// </summary>
        protected void RadButtonAdd_Click(object sender, EventArgs e)
        {
            if (RadSearchBoxResources.Text != string.Empty && ViewState["SearchResultValue"] != null)
            {
                UDAData newEntry = new UDAData()
                {
                    Name = RadSearchBoxResources.Text,
                    ResourceID = ViewState["SearchResultValue"].ToString(),
                    AffinityType = "Administrator"
                };
                var curItems = ViewState["UDAList"] as List<UDAData>;
                // Duplicates are checked by Name only, so a name already in the list is not added
                // twice. As with Delete, the ViewState list is changed in place.
                if (!curItems.Any(x => x.Name == newEntry.Name))
                {
                    curItems.Add(newEntry);
                }
                RadGridUDA.DataSource = curItems;
                RadGridUDA.DataBind();

                // Passing the whole list with "remove" takes every listed resource, including the
                // new one, out of the search candidates.
                SetPortalUserDevice(curItems, "remove");    // Set UserDevice
            }
        }

        /// <summary>
        /// Keeps two cached lists per login name: candidates offered by the search box, and items
        /// already taken into the grid. "add" moves the item with the given UDAData's ResourceID
        /// from the chosen list back to the candidates. "remove" keeps as candidates only items
        /// whose ResourceID is absent from the given list and appends the rest to the chosen list.
        /// Any other action string changes no cache.
        /// </summary>
        public void SetPortalUserDevice(object curObject, string actionString)
        {
            #region User
            if (resourceType == 5)     // Computer
            {
                // The first time the candidate cache is missing, it is seeded with the full portal
                // list.
                if (Caching.GetCustom("UserItems", Page.User.Identity.Name) == null)
                {
                    Caching.AddCustom("UserItems", Page.User.Identity.Name, GlobalSettings.PortalUserList().ToList());
                }
                var userItems = (List<UserItem>)Caching.GetCustom("UserItems", Page.User.Identity.Name);
                // Computer mode keys its chosen list "UserSelectedItems" and user mode keys it
                // "ComputerItemsSelected"; UserDeviceClearCache removes both.
                var userItemsSelected = (List<UserItem>)Caching.GetCustom("UserSelectedItems", Page.User.Identity.Name) ?? new List<UserItem>();
                switch (actionString)
                {
                    case "add":          // Add from removed items
                        UDAData item = (UDAData)curObject;
                        if (item != null)
                        {
                            var resultItem = userItemsSelected.FirstOrDefault(x => x.ResourceID == item.ResourceID);
                            if (resultItem != null)
                            {
                                userItems.Add(resultItem);
                                userItemsSelected.Remove(resultItem);
                                Caching.AddCustom("UserItems", Page.User.Identity.Name, userItems);
                                Caching.AddCustom("UserSelectedItems", Page.User.Identity.Name, userItemsSelected);
                            }
                        }
                        break;
                    case "remove":     // Remove already selected items
                        // curObject must be a List<UDAData> here. For example, candidates [A, B,
                        // C] with B in the list become [A, C], and B is appended to the chosen
                        // list.
                        var list = (List<UDAData>)curObject;
                        var tempList = new List<UserItem>();
                        foreach (var userItem in userItems)
                        {
                            var x = list.FirstOrDefault(t => t.ResourceID == userItem.ResourceID);
                            if (x == null) tempList.Add(userItem);
                            else userItemsSelected.Add(userItem);
                        }
                        Caching.AddCustom("UserItems", Page.User.Identity.Name, tempList);
                        Caching.AddCustom("UserSelectedItems", Page.User.Identity.Name, userItemsSelected);
                        break;
                }
            }
            #endregion
            #region Computers
            else     // User
            {
                if (Caching.GetCustom("ComputerItems", Page.User.Identity.Name) == null)
                {
                    Caching.AddCustom("ComputerItems", Page.User.Identity.Name, GlobalSettings.PortalComputerList().ToList());
                }
                var computerItems = (List<ComputerItem>)Caching.GetCustom("ComputerItems", Page.User.Identity.Name);
                var computerItemsSelected = (List<ComputerItem>)Caching.GetCustom("ComputerItemsSelected", Page.User.Identity.Name) ?? new List<ComputerItem>();
                switch (actionString)
                {
                    case "add":          // Add from removed items
                        // curObject must be a UDAData or null here; an unmatched Delete passes
                        // null and nothing changes.
                        UDAData item = (UDAData)curObject;
                        if (item != null)
                        {
                            var resultItem = computerItemsSelected.FirstOrDefault(x => x.ResourceID == item.ResourceID);
                            if (resultItem != null)
                            {
                                computerItems.Add(resultItem);
                                computerItemsSelected.Remove(resultItem);
                                Caching.AddCustom("ComputerItems", Page.User.Identity.Name, computerItems);
                                Caching.AddCustom("ComputerItemsSelected", Page.User.Identity.Name, computerItemsSelected);
                            }
                        }

                        break;
                    case "remove":     // Remove already selected items
                        var list = (List<UDAData>)curObject;
                        var tempList = new List<ComputerItem>();
                        foreach (var computerItem in computerItems)
                        {
                            var x = list.FirstOrDefault(t => t.ResourceID == computerItem.ResourceID);
                            if (x == null) tempList.Add(computerItem);
                            else computerItemsSelected.Add(computerItem);
                        }

                        Caching.AddCustom("ComputerItems", Page.User.Identity.Name, tempList);
                        Caching.AddCustom("ComputerItemsSelected", Page.User.Identity.Name, computerItemsSelected);
                        break;
                }
            }
            #endregion
            //Clear search box
            RadSearchBoxResources.Text = "";
            RadSearchBoxResources.DataValueField = "ResourceID";
            RadSearchBoxResources.DataBind();
        }

        /// <summary>
        /// Drops all four cached lists for the current login, so the next time the dialog opens the
        /// candidates are seeded again from the portal lists.
        /// </summary>
        private void UserDeviceClearCache()
        {
            Caching.RemoveCustom("UserItems", Page.User.Identity.Name);
            Caching.RemoveCustom("UserSelectedItems", Page.User.Identity.Name);
            Caching.RemoveCustom("ComputerItems", Page.User.Identity.Name);
            Caching.RemoveCustom("ComputerItemsSelected", Page.User.Identity.Name);
        }

        /// <summary>
        /// Keeps the chosen resource's value, its ResourceID through DataValueField, in ViewState
        /// so that RadButtonAdd_Click can use it on a later postback.
        /// </summary>
        protected void RadSearchBoxResources_Search(object sender, SearchBoxEventArgs e)
        {
            ViewState["SearchResultValue"] = e.Value;
            ViewState["SearchResultText"] = e.Text;
        }

        /// <summary>
        /// Builds before from a fresh server query and takes after from the grid's DataSource.
        /// Entries are compared by ResourceID only: those in after but not in before get
        /// AddRelation, and those in before but not in after get RemoveRelation. For example,
        /// before {1, 2} and after {2, 3} adds 3 and removes 1.
        /// </summary>
        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            List<UDAData> before = new List<UDAData>(); List<UDAData> after;
            switch (resourceType)
            {
                default: // User
                    before = GetUserUDA();
                    break;
                case 5: // Computer
                    before = GetDeviceUDA();
                    break;
            }
            after = RadGridUDA.DataSource as List<UDAData>;
            var udaManager = new UserDeviceAffinity();
            foreach (var entry in after)
            {
                if (!before.Any(x => x.ResourceID == entry.ResourceID))
                {
                    // is a new entry
                    var userName = string.Empty;
                    // The relation always takes the computer's resource ID and the user's
                    // UniqueName. In computer mode these are resourceID and the listed user; in
                    // user mode, the listed computer and the page's user. Convert.ToUInt32 throws
                    // on a non-numeric ID.
                    if (resourceType == 5) // Computer
                    {
                        userName = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == entry.ResourceID).UniqueName;
                        Logging.AddNew(LogType.System, "Adding UDA relationship between computer '" + name + "' and user '" + entry.Name, LogLevel.Information);
                        udaManager.AddRelation(Convert.ToUInt32(resourceID), userName);
                    }
                    else // User
                    {
                        userName = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == resourceID).UniqueName;
                        Logging.AddNew(LogType.System, "Adding UDA relationship between computer '" + entry.Name + "' and user '" + name, LogLevel.Information);
                        udaManager.AddRelation(Convert.ToUInt32(entry.ResourceID), userName);
                    }
                }
            }

            foreach (var entry in before)
            {
                if (!after.Any(x => x.ResourceID == entry.ResourceID))
                {
                    // was an old one, not in the new list - remove it
                    var userName = string.Empty;
                    // Removal pairs the arguments the same way as addition.
                    if (resourceType == 5) // Computer
                    {
                        userName = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == entry.ResourceID).UniqueName;
                        Logging.AddNew(LogType.System, "Removing UDA relationship between computer '" + name + "' and user '" + entry.Name, LogLevel.Information);
                        udaManager.RemoveRelation(Convert.ToUInt32(resourceID), userName);
                    }
                    else // User
                    {
                        userName = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == resourceID).UniqueName;
                        Logging.AddNew(LogType.System, "Removing UDA relationship between computer '" + entry.Name + "' and user '" + name, LogLevel.Information);
                        udaManager.RemoveRelation(Convert.ToUInt32(entry.ResourceID), userName);
                    }
                }
            }
            UserDeviceClearCache();
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            UserDeviceClearCache();
            GUI.CloseRadWindow(Page);
        }
        #endregion

        #region Classes
        /// <summary>
        /// Serializable because instances are stored in ViewState, which serializes them between
        /// requests.
        /// </summary>
        [Serializable]
        private class UDAData
        {
            public string ResourceID { get; set; }
            public string Name { get; set; }
            public string AffinityType { get; set; }
        }
        #endregion

    }
}
