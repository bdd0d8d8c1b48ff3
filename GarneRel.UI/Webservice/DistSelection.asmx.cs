/*
 * Keeps two per-session selection lists, resource items and software items, that script clients
 * build up one call at a time and read back. Every list method fetches its list from session state
 * under the fixed key DistSelection_Resources or DistSelection_Software, substitutes a new empty
 * list when the key holds nothing, changes it and, for writes, stores it back under the same key.
 * Add, delete and clear set the _isBusy flag while they work, and the two list getters and the
 * resource count poll that flag before reading. GetItems and its ComboBoxItemData type stand apart
 * and produce a fixed set of combo box entries.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.Script.Services;
using System.Collections.Generic;
using System.Linq;
using Telerik.Web.UI;

using GarneRel.Core;

namespace GarneRel.UI.Webservice
{
    [Serializable]
    [WebService(Namespace = "http://services.example/boost/distselection/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.Xml.Serialization.XmlInclude(typeof(List<DistributionResourceItem>))]
    public class DistSelection : System.Web.Services.WebService
    {
        /// <summary>
        /// Seed lists placed in session by the constructor; the web methods declare locals of the
        /// same names and work on whatever the session holds instead.
        /// </summary>
        List<DistributionResourceItem> resourceList = null;
        List<DistributionSoftwareItem> softwareList = null;
        /// <summary>
        /// Set to true while a method works on a list and back to false before it returns,
        /// including the early return on a duplicate add; the getters wait on it.
        /// </summary>
        private bool _isBusy = false;
        public DistSelection()
        {
            resourceList = new List<DistributionResourceItem>();
            softwareList = new List<DistributionSoftwareItem>();

            // Session is null when session state is not available for the request, and then
            // nothing is seeded here.
            if (HttpContext.Current.Session != null)
            {
                // Seeding only when the key is empty keeps a selection built in earlier requests
                // instead of replacing it with the new empty list.
                if (HttpContext.Current.Session["DistSelection_Resources"] == null)
                    HttpContext.Current.Session["DistSelection_Resources"] = resourceList;

                if (HttpContext.Current.Session["DistSelection_Software"] == null)
                    HttpContext.Current.Session["DistSelection_Software"] = softwareList;
            }
        }

        [WebMethod(EnableSession = true)]
        public bool isBusy()
        {
            return _isBusy;
        }

        [WebMethod(EnableSession = true)]
        public void AddResource(int id, string name, string type)
        {
            _isBusy = true;
            Logging.Trace(LogLevel.Debug, "Adding Resource Item. id=" + id + ", name=" + name + ", type=" + type);
            List<DistributionResourceItem> resourceList = (List<DistributionResourceItem>)HttpContext.Current.Session["DistSelection_Resources"];
            // With no list in session yet, a new one is built here and the write-back below
            // creates the session entry, so the first add starts the list.
            if (resourceList == null)
                resourceList = new List<DistributionResourceItem>();

            foreach (DistributionResourceItem item in resourceList)
            {
                // A duplicate is an item with the same Id and Name, and Type is not compared, so
                // after AddResource(5, "PC1", "Computer") a later AddResource(5, "PC1",
                // "Collection") leaves the list unchanged.
                if(item.Id == id && item.Name == name)
                {
                    Logging.Trace(LogLevel.Debug, "Resource Item already exists.");
                    _isBusy = false;
                    return;
                }
            }
            DistributionResourceItem resourceItem = new DistributionResourceItem();
            resourceItem.Id = id;
            resourceItem.Name = name;
            resourceItem.Type = type;

            Logging.Trace(LogLevel.Debug, "Adding resource to list.");
            resourceList.Add(resourceItem);

            Logging.Trace(LogLevel.Debug, "Updating resource list to session.");
            HttpContext.Current.Session["DistSelection_Resources"] = resourceList;
            _isBusy = false;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteResource(int id, string type)
        {
            _isBusy = true;
            DistributionResourceItem itemToRemove = null;
            List<DistributionResourceItem> resourceList = (List<DistributionResourceItem>)HttpContext.Current.Session["DistSelection_Resources"];
            if (resourceList == null)
                resourceList = new List<DistributionResourceItem>();

            foreach (DistributionResourceItem item in resourceList)
            {
                // Deletion matches on Id and Type, not Name, and removes only the first match;
                // nothing is written back when no item matches.
                if (item.Id == id && item.Type == type)
                {
                    itemToRemove = item;
                    break;
                }
            }
            if (itemToRemove != null)
            {
                resourceList.Remove(itemToRemove);

                HttpContext.Current.Session["DistSelection_Resources"] = resourceList;
            }

            _isBusy = false;
        }

        [WebMethod(EnableSession = true)]
        public void ClearResourceList()
        {
            _isBusy = true;
            List<DistributionResourceItem> resourceList = (List<DistributionResourceItem>)HttpContext.Current.Session["DistSelection_Resources"];
            if (resourceList == null)
                resourceList = new List<DistributionResourceItem>();

            // Clearing works on the list object held in session, and the write-back also creates
            // an empty entry when none existed.
            resourceList.Clear();

            HttpContext.Current.Session["DistSelection_Resources"] = resourceList;
            _isBusy = false;
        }

        [WebMethod(EnableSession = true)]
        public IList<DistributionResourceItem> GetResourceList()
        {
            Logging.Trace(LogLevel.Debug, "About to return list of DistributionSoftwareItem.");
            // Polls every 50 ms while a write is marked busy, then holds the flag itself while
            // reading; it keeps polling for as long as the flag stays set.
            while (_isBusy)
            {
                Logging.Trace(LogLevel.Debug, "Busy.");
                System.Threading.Thread.Sleep(50);
            };
            _isBusy = true;
            // Returns the session's own list object, or a new empty list when the session has
            // none; that empty list is not stored.
            List<DistributionResourceItem> resourceList = (List<DistributionResourceItem>)HttpContext.Current.Session["DistSelection_Resources"];
            if (resourceList == null)
                resourceList = new List<DistributionResourceItem>();
            if (resourceList != null)
                Logging.Trace(LogLevel.Debug, "Returning list of DistributionResourceItem. Item count " + resourceList.Count);
            _isBusy = false;
            return resourceList;
        }

        [WebMethod(EnableSession = true)]
        public int GetResourceListCount()
        {
            int res = 0;

            while (_isBusy)
            {
                Logging.Trace(LogLevel.Debug, "Busy.");
                System.Threading.Thread.Sleep(50);
            };
            _isBusy = true;
            List<DistributionResourceItem> resourceList = (List<DistributionResourceItem>)HttpContext.Current.Session["DistSelection_Resources"];
            if (resourceList == null)
                resourceList = new List<DistributionResourceItem>();

            // Yields 0 when the session holds no resource list.
            res = resourceList.Count;

            _isBusy = false;
            return res;
        }
        
        [WebMethod(EnableSession=true)]
        public void AddSoftware(int id, string name, string type, string action)
        {
            _isBusy = true;
            Logging.Trace(LogLevel.Debug, "Adding Software Item. id=" + id + ", name=" + name + ", type=" + type + ", action=" + action);
            List<DistributionSoftwareItem> softwareList = (List<DistributionSoftwareItem>)HttpContext.Current.Session["DistSelection_Software"];
            if (softwareList == null)
                softwareList = new List<DistributionSoftwareItem>();

            foreach (DistributionSoftwareItem item in softwareList)
            {
                // Same duplicate rule as resources: Id and Name decide, so the Type and Action of
                // a repeated add are discarded rather than updated.
                if (item.Id == id && item.Name == name)
                {
                    Logging.Trace(LogLevel.Debug, "Software Item already exists.");
                    _isBusy = false;
                    return;
                }
            }

            DistributionSoftwareItem softItem = new DistributionSoftwareItem();
            softItem.Id = id;
            softItem.Name = name;
            softItem.Type = type;
            softItem.Action = action;

            Logging.Trace(LogLevel.Debug, "Adding software to list.");
            softwareList.Add(softItem);

            Logging.Trace(LogLevel.Debug, "Updating software list to session.");
            HttpContext.Current.Session["DistSelection_Software"] = softwareList;
            _isBusy = false;
        }

        [WebMethod(EnableSession = true)]
        public string GetCurrentSoftwareListType()
        {
            // Returns the Type of the first software item, or the empty string when the list is
            // missing or empty; unlike the other list methods it does not touch _isBusy.
            string res = string.Empty;
            List<DistributionSoftwareItem> softwareList = (List<DistributionSoftwareItem>)HttpContext.Current.Session["DistSelection_Software"];
            if (softwareList == null)
                softwareList = new List<DistributionSoftwareItem>();

            // only need one item to get the type
            foreach (DistributionSoftwareItem item in softwareList)
            {
                res = item.Type;
                break;
            }

            return res;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteSoftwareItem(int id, string type)
        {
            _isBusy = true;
            DistributionSoftwareItem itemToRemove = null;
            List<DistributionSoftwareItem> softwareList = (List<DistributionSoftwareItem>)HttpContext.Current.Session["DistSelection_Software"];
            if (softwareList == null)
                softwareList = new List<DistributionSoftwareItem>();

            foreach (DistributionSoftwareItem item in softwareList)
            {
                // Matches on Id and Type and removes only the first hit, leaving the session
                // untouched when nothing matches.
                if (item.Id == id && item.Type == type)
                {
                    itemToRemove = item;
                    break;
                }
            }
            if (itemToRemove != null)
            {
                softwareList.Remove(itemToRemove);

                HttpContext.Current.Session["DistSelection_Software"] = softwareList;
            }
            _isBusy = false;
        }

        [WebMethod(EnableSession = true)]
        public void ClearSoftwareList()
        {
            _isBusy = true;
            List<DistributionSoftwareItem> softwareList = (List<DistributionSoftwareItem>)HttpContext.Current.Session["DistSelection_Software"];
            if (softwareList == null)
                softwareList = new List<DistributionSoftwareItem>();

            softwareList.Clear();
            HttpContext.Current.Session["DistSelection_Software"] = softwareList;
            _isBusy = false;
        }

        [WebMethod(EnableSession=true)]
        public IList<DistributionSoftwareItem> GetSoftwareList()
        {
            Logging.Trace(LogLevel.Debug, "About to return list of DistributionSoftwareItem.");
            // Same wait-then-read pattern as GetResourceList, returning the session list itself or
            // an unstored empty list.
            while (_isBusy)
            {
                Logging.Trace(LogLevel.Debug, "Busy.");
                System.Threading.Thread.Sleep(50);
            };
            _isBusy = true;
            List<DistributionSoftwareItem> softwareList = (List<DistributionSoftwareItem>)HttpContext.Current.Session["DistSelection_Software"];
            if(softwareList == null)
                softwareList = new List<DistributionSoftwareItem>();
            Logging.Trace(LogLevel.Debug, "Returning list of DistributionSoftwareItem. Item count " + softwareList.Count);
            _isBusy = false;
            return softwareList;
        }

        [WebMethod]
        public List<ComboBoxItemData> GetItems(RadComboBoxContext context)
        {
            var data = new RadComboBoxData();

            int itemsCount = 4;
            var items = new List<ComboBoxItemData>();

            // Builds four entries whose texts run from "Item 0" to "Item 3".
            for (int i = 0; i < itemsCount; i++)
            {
                var item = new ComboBoxItemData();
                item.Text = "Item " + i;
                items.Add(item);
            }
            return items.ToList();
        }

        /// <summary>
        /// Serializable holder for one combo box entry's text, used as the element type of the
        /// GetItems result.
        /// </summary>
        [Serializable]
        public class ComboBoxItemData
        {
            private string text;
            public string Text
            {
                get { return text; }
                set { text = value; }
            }
        }
    }
}
