/*
 * Lists number sequences together with a computed count for each, and offers add, edit,
 * permissions and delete actions. NeedDataSource builds TempOSDNumberSeriesModel rows in two
 * passes. The first pass takes the sequences referenced by OSD templates, whose count depends on
 * whether the template's first computer name already exists. The second pass adds each remaining
 * sequence by name. Context-menu actions arrive as postbacks with an event target starting
 * "$$RadMenuNum_". Deletion requires admin status, class delete permission or a per-user flag from
 * GlobalSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;

namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDNumberSerie : GarneRel.Core.UI.BaseDialog
    {
        /// <summary>
        /// Flat row model for the grid. CreatedDate has no setter, so it stays DateTime.MinValue
        /// for every row built here.
        /// </summary>
        private class TempOSDNumberSeriesModel
        {
            private int _Id = 0;
            private string _Name = "";
            private string _Description = "";
            private int _StartNumber = 0;
            private int _EndNumber = 0;
            private DateTime _CreatedDate = DateTime.MinValue;
            private string _Owner = "";
            private int _CurrentNumber = 0;


            public int Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            public string Description
            {
                get { return _Description; }
                set { _Description = value; }
            }
            public int StartNumber
            {
                get { return _StartNumber; }
                set { _StartNumber = value; }
            }
            public int EndNumber
            {
                get { return _EndNumber; }
                set { _EndNumber = value; }
            }
            public DateTime CreatedDate
            {
                get { return _CreatedDate; }
            }
            public string Owner
            {
                get { return _Owner; }
                set { _Owner = value; }
            }
            /// <summary>
            /// Holds the count computed in NeedDataSource, not a value read from storage.
            /// </summary>
            public int CurrentNumber
            {
                get { return _CurrentNumber; }
                set { _CurrentNumber = value; }
            }
        }


        #region Page-Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
            {
                //check for an postback event something like:  __EVENTTARGET=$$RadMenuNum_Action&__EVENTARGUMENT=delete

                string etarget = Request["__EVENTTARGET"];
                string earguments = Request["__EVENTARGUMENT"];

                // The menu value is the text after the first underscore; "$$RadMenuNum_delete"
                // gives "delete". The argument is true only for the literal "true".
                if (!string.IsNullOrEmpty(etarget) && etarget.StartsWith("$$RadMenuNum_"))
                    RadMenuNum_Action(etarget.Substring(etarget.IndexOf("_") + 1), (earguments == "true" ? true : false));
            }
            else
            {
                // Set on the first, non-postback load only. The add button is shown to system
                // admins and to users with create permission on this class.
                RadGridNumberSeries.MasterTableView.CommandItemSettings.ShowAddNewRecordButton = IsSystemAdmin || HasClassPermission(GarneRel.Core.Security.PermissionType.create);


                // Cached NumberSerie entries are cleared on the first load only, not on postbacks.
                Caching.RemoveAll(Caching.OBJECT_TYPE.NumberSerie);

                Session["Category"] = "Settings";
            }
        }
        #endregion

        #region RadContextMenu-Events

        /// <summary>  
        /// Run when the user clicks a menu item in the context menu
        /// </summary>  
        protected void RadMenuNum_Action(string menuValue, bool allowed)
        {
            // Get the row-index of what was clicked
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;

            int id = 0;
            // A non-numeric HiddenFieldSelectedID leaves item null, and every action is then
            // ignored.
            if (int.TryParse(HiddenFieldSelectedID.Value, out id))
            {
                item = RadGridNumberSeries.MasterTableView.FindItemByKeyValue("ID", id);
            }

            // Class ID of this settings page, passed to the permissions dialog together with the
            // row ID as its key.
            int objectId = GarneRel.Core.Library.GetSystemClassID("settings/numberserie");


            if (item != null)
            {
                string name;
                switch (menuValue)
                {
                    case "edit":
                        {
                            gui.OpenRadWindow("/pages/settings/OSDNumberSerie_AddEdit.aspx?ID=" + id.ToString(), 500, 400, "Edit Number Sequencing", true, "OnClientClose", Page);
                            break;
                        }
                        
                    
                    case "permissions":
                        {
                            // VisibleDuringInit is set only in the permissions case, not for edit
                            // or delete.
                            VisibleDuringInit = true;
                            // With class ID 12 and row 5, the URL is
                            // "/Dialogs/Permissions.aspx?type=I&id=12&key=5".
                            string url = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", objectId.ToString(), id.ToString());

                            // Open Permissions
                            gui.OpenRadWindow(url, 500, 400, "Permissions", true, Page);
                            break;
                        }
                    case "delete":
                        {
                            // Deletion is allowed for system admins, for users with class delete
                            // permission, or when the user's GlobalSettings list for this ID holds
                            // 1 at index 3. That list needs at least four elements, or the indexer
                            // throws. In every other case the method returns without a message.
                            if (!(IsSystemAdmin || HasClassPermission(GarneRel.Core.Security.PermissionType.delete)
                                || (GlobalSettings.UserOSDNumberSerie().ContainsKey(id) && GlobalSettings.UserOSDNumberSerie()[id][3] == 1)))
                                return;

                            GarneRel.Core.DAL.OSDNumberSerie numberSerie = GarneRel.Core.DAL.OSDNumberSeries.GetItem(id);
                            // A sequence that no longer exists yields null and ends the action
                            // without a message.
                            if (numberSerie == null)
                                return;

                            // The name is captured before Delete so that it can still be shown in
                            // the notification.
                            name = numberSerie.Name;
                            numberSerie.Delete();

                            gui.ShowNotification("The number sequence '" + name + "' has been deleted!", Core.GUI.RadAlertIconType.Information, Page);

                            RadGridNumberSeries.Rebind();
                            break;
                        }
                }
            }
        }
        #endregion

        #region RadGrid-Events
        /// <summary>
        /// The model list is rebuilt on each bind. Each sequence name appears once, and its first
        /// occurrence decides the row.
        /// </summary>
        protected void RadGridNumberSeries_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            List<TempOSDNumberSeriesModel> numberSeries = new List<TempOSDNumberSeriesModel>();

            GarneRel.Core.NameGenerator nameGenerator = new GarneRel.Core.NameGenerator();

            foreach (OSDTemplateItem t in GarneRel.Core.DAL.OSDTemplate.GetAll())
            {
                GarneRel.Core.DAL.OSDNumberSerie templateSerie = GarneRel.Core.DAL.OSDNumberSeries.GetItem(t.NumberSerieID);
                if (templateSerie != null)
                {
                    // The count starts as End minus Start: with Start 1 and End 100 that is 99. It
                    // becomes 100 when End exceeds Start and the template's first computer name
                    // does not exist yet. When End equals Start, the count stays 0.
                    int currentNumber = templateSerie.EndNumber - templateSerie.StartNumber;
                    if (templateSerie.EndNumber > templateSerie.StartNumber)
                    {

                        // The name check uses the template's ID, so one sequence can give
                        // different counts for different templates. The first template in GetAll
                        // order that uses it sets the row.
                        if (!nameGenerator.IsFirstComputerNameExistByTemplate(t.Id))
                        {
                            ++currentNumber;
                        }
                    }

                    // Rows are deduplicated by Name, not by Id, so two sequences that share a name
                    // collapse into one row.
                    TempOSDNumberSeriesModel existing = numberSeries.Where(n => n.Name.Equals(templateSerie.Name)).FirstOrDefault();
                    if (existing == null)
                    {

                        numberSeries.Add(new TempOSDNumberSeriesModel()
                        {
                            Id = templateSerie.Id,
                            Name = templateSerie.Name,
                            Description = templateSerie.Description,
                            Owner = templateSerie.Owner,
                            StartNumber = templateSerie.StartNumber,
                            EndNumber = templateSerie.EndNumber,
                            CurrentNumber = currentNumber
                        });
                    }
                }
            }
            // The second pass adds sequences not matched by name in the first pass and counts
            // their full inclusive range: Start 1 and End 100 give 100.
            foreach(GarneRel.Core.DAL.OSDNumberSerie item in GarneRel.Core.DAL.OSDNumberSeries.GetAll())
            {
                TempOSDNumberSeriesModel existing = numberSeries.Where(n => n.Name.Equals(item.Name)).FirstOrDefault();
                if(existing == null) {
                    int currentNumber = item.EndNumber - item.StartNumber + 1;
                        numberSeries.Add(new TempOSDNumberSeriesModel()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Description = item.Description,
                            Owner = item.Owner,
                            StartNumber = item.StartNumber,
                            EndNumber = item.EndNumber,
                            CurrentNumber = currentNumber
                        });
                }
            }
            RadGridNumberSeries.DataSource = numberSeries;
            RadGridNumberSeries.EnableLinqExpressions = false;
        }
        /// <summary>
        /// Only "initinsert" is handled. It cancels the grid's built-in insert form and opens the
        /// add dialog. TryParse leaves itemID at 0 for non-data rows or non-numeric text.
        /// </summary>
        protected void RadGridNumberSeries_ItemCommand(object source, GridCommandEventArgs e)
        {
            int itemID = 0;
            GridDataItem item = e.Item as GridDataItem;
            if (item != null)
                int.TryParse(item["Id"].Text, out itemID);

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    {
                        // This is called when Add New action is selected - open the corresponding RadWindow
                        e.Canceled = true;
                        gui.OpenRadWindow("/pages/settings/OSDNumberSerie_AddEdit.aspx", 500, 400, "Add Number Sequencing", true, "OnClientClose", Page);
                        break;
                    }
            }
        }
        #endregion
    }
}
