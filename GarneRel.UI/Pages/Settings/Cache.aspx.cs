/*
 * Lists and clears cached entries from two stores: ASP.NET's HttpRuntime cache, limited to keys
 * that contain a colon, and the entries reported by the Caching class.
 * RadGridDefault_NeedDataSource merges both stores into one DataTable with Key, Value and Type
 * columns. The clear button and the context-menu delete action change the stores and then call
 * Rebind, which raises NeedDataSource again so the grid shows what remains. Context-menu clicks
 * arrive as postbacks whose event target starts with "$$RadMenuCache_", and Page_Load routes them
 * to RadMenuCache_Action.
 */
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Cache : GarneRel.Core.UI.BaseDialog
    {
        #region Page-Events

        /// <summary>
        /// On first load only LoadData runs. On postback the raw __EVENTTARGET and __EVENTARGUMENT
        /// form values are read, so a client script can trigger a menu action without a server
        /// control event.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LoadData();
            }
            else
            {
                //check for an postback event something like:  __EVENTTARGET=$$RadMenuCache_Action&__EVENTARGUMENT=delete

                string etarget = Request["__EVENTTARGET"];
                string earguments = Request["__EVENTARGUMENT"];

                // The action name is whatever follows the first underscore. For
                // "$$RadMenuCache_delete", IndexOf("_") returns 14, so Substring(15) yields
                // "delete". The argument becomes true only for the exact string "true"; any other
                // value, null included, gives false.
                if (!string.IsNullOrEmpty(etarget) && etarget.StartsWith("$$RadMenuCache_"))
                    RadMenuCache_Action(etarget.Substring(etarget.IndexOf("_") + 1), (earguments == "true" ? true : false));
            }
        }

        /// <summary>  
        /// Load the initial data
        /// </summary>  
        private void LoadData()
        {
            // Mark where we came from for the side navigation
            Session["Category"] = "Settings";
        }


        /// <summary>  
        /// Run when the user clicks a menu item in the context menu
        /// </summary>  
        protected void RadMenuCache_Action(string menuValue, bool allowed)
        {
            // Get the row-index of what was clicked
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            // The row is found by its "Key" data key using the value held in
            // HiddenFieldSelectedID, not by the posted row index.
            GridDataItem item = null;

            // Get the item
            item = RadGridDefault.MasterTableView.FindItemByKeyValue("Key", HiddenFieldSelectedID.Value);

            // When no loaded row has that key, the action is ignored without any message.
            if (item != null)
            {
                // Only "delete" is handled; any other menu value has no effect.
                switch (menuValue)
                {
                    case "delete":

                        {
                            // The key is read back from the grid cell text. It is removed through
                            // Caching.Remove, and the grid is then rebound to show the change.
                            string key = item["Key"].Text;

                            Caching.Remove(key);
                            RadGridDefault.Rebind();
                            break;
                        }
                }
            }
        }
        #endregion


        #region Button-Events

        /// <summary>
        /// Clears the Caching store, then walks HttpRuntime.Cache and removes each entry whose key
        /// contains a colon. This is the same filter the grid uses to list runtime entries, so
        /// runtime entries without a colon stay.
        /// </summary>
        protected void ButtonClear_Click(object sender, EventArgs e)
        {
            // Remove all custome cached information
            Caching.Clear();

            // Remove all runtime caches
            System.Collections.IDictionaryEnumerator runtimeCacheEntries = System.Web.HttpRuntime.Cache.GetEnumerator();
            while (runtimeCacheEntries.MoveNext())
            {
                string key = runtimeCacheEntries.Key.ToString();
                if (key.Contains(":"))
                    System.Web.HttpRuntime.Cache.Remove(key);
            }
            // Rebind triggers NeedDataSource, so the grid is rebuilt from the reduced stores.
            RadGridDefault.Rebind();
        }

        #endregion


        #region RadGrid
        /// <summary>
        /// Builds the grid source on each bind request instead of keeping it, so the grid reflects
        /// both caches at that moment.
        /// </summary>
        protected void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            /*
             * Key
             * Value
             * Type
             */
            System.Data.DataTable dataTable = new System.Data.DataTable();

            // RuntimeCache

            dataTable.Columns.Add("Key", typeof(string));
            dataTable.Columns.Add("Value", typeof(string));
            dataTable.Columns.Add("Type", typeof(string));

            System.Collections.IDictionaryEnumerator runtimeCacheEntries = System.Web.HttpRuntime.Cache.GetEnumerator();
            while (runtimeCacheEntries.MoveNext())
            {
                string key = runtimeCacheEntries.Key.ToString();
                // Only keys containing ':' are listed. Runtime entries without one are hidden here
                // and are also left alone by ButtonClear_Click.
                if (key.Contains(":"))
                {
                    DataRow dr = dataTable.NewRow();
                    dr["Key"] = key;
                    // For runtime entries, Value holds the type name of the cached object rather
                    // than its contents; an entry holding a DataSet shows "System.Data.DataSet".
                    dr["Value"] = runtimeCacheEntries.Value.GetType().ToString();
                    dr["Type"] = "RuntimeCache";

                    dataTable.Rows.Add(dr);
                }
            }

            // MemoryCache
            Dictionary<string, string> cacheEntries = Caching.GetAllCacheEntries();
            // Entries from GetAllCacheEntries are already key/value strings and are copied as they
            // are, tagged "MemoryCache". A key present in both stores therefore appears as two
            // rows.
            foreach (KeyValuePair<string, string> entry in cacheEntries)
            {
                DataRow dr = dataTable.NewRow();
                dr["Key"] = entry.Key;
                dr["Value"] = entry.Value;
                dr["Type"] = "MemoryCache";

                dataTable.Rows.Add(dr);
            }

            // AcceptChanges marks the added rows as unchanged before the table is handed to the
            // grid.
            dataTable.AcceptChanges();
            RadGridDefault.DataSource = dataTable;
        }

        #endregion
    }
}
