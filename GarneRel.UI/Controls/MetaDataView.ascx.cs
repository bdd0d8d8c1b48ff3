/*
 * Shows metadata entries (variable, value type, default and value) in a RadGrid and lets the user
 * edit their values. Edits go either into per-computer package metadata held in session or
 * directly into variables on a computer through a site server. A Load method must run first: it
 * stores the form kind, save type, ids and entry list in view state, sets column visibility and
 * rebinds. NeedDataSource then binds that list and ItemCreated puts a typed editor into each row
 * through SetupControl. The save, delete and save-all paths read each editor back through GetValue
 * and validateValue.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.DAL.MetaData;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls
{
    /// <summary>
    /// Keys that the Load methods store in view state survive postbacks. The fields counter,
    /// showDefinitions and primaryUser start fresh on every request and are set again by Page_Load,
    /// the Load methods or the handlers. The session holds ShowDefinitions and a per-user
    /// collection stored under the current user name followed by "_computerPackagesMetadata".
    /// </summary>
    public class MetaDataView : System.Web.UI.UserControl
    {
        private GarneRel.Core.GUI gui;
        /// <summary>
        /// The page framework wires these protected fields to the server controls with the same IDs
        /// in the markup, so renaming a field means renaming the matching markup ID as well.
        /// </summary>
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelPV;
        protected RadAjaxPanel RadAjaxPanelPV;
        protected RadGrid RadGridDefault;

        /// <summary>
        /// Two items are treated as equal when their Id values match. Neither method checks for
        /// null.
        /// </summary>
        public class SoftwareItemComparer : IEqualityComparer<SoftwareItem>
        {
            /// <summary>
            /// GetHashCode hashes only Id, which keeps it consistent with Equals. Hash sets and
            /// Distinct therefore treat two items with the same Id as one, even when their other
            /// fields differ.
            /// </summary>
            public int GetHashCode(SoftwareItem foo)
            {
                return foo.Id.GetHashCode();
            }

            public bool Equals(SoftwareItem foo1, SoftwareItem foo2)
            {
                return foo1.Id == foo2.Id;
            }
        }

        /// <summary>
        /// Each value is a single bit, so values can be combined. None is 1 rather than 0, which
        /// means it is a flag of its own.
        /// </summary>
        [Flags]
        public enum Columns
        {
            None = 1,
            PackageId= 2,
            PackageName = 4,
            Variable = 8,
            Value = 16,
            DefaultValue = 32,
            PlatformType= 64,
            ValueType = 128,
            Required = 256,
            /// <summary>
            /// HideColumns finds grid columns by the flag's name text, so these lower-case names
            /// must equal the column UniqueNames exactly, for example "delete" and not "Delete".
            /// </summary>
            delete = 512,
            save = 1024
        }

        /// <summary>
        /// The chosen form is stored under the "EnumForm" view state key. SetupControl branches on
        /// it to decide where a row's shown value comes from, and ItemCommand compares its name
        /// text to pick which Load method rebuilds the list.
        /// </summary>
        public enum EnumForm { DistributeSoftware, OSDAddComputer, OSDEditMedata, OSDManageRole, CreateComputer,  PackageProperties, ComputerProperties };
        /// <summary>
        /// viewStateCollection writes edits into entries of packageMetadata() and the session
        /// collection. Computer writes each value to the computer's variables through
        /// ComputerVariable, and only that type enables the PrimaryUser path and SaveSelected.
        /// </summary>
        public enum EnumSaveType { viewStateCollection, Computer };
        /// <summary>
        /// Position of the next data row while rows are created. As a plain field it starts at 0 on
        /// every request, and NeedDataSource resets it again before each bind.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Decides whether rows with an empty value are displayed; SetupControl copies it into
        /// item.Display for those rows.
        /// </summary>
        bool showDefinitions = false;
        /// <summary>
        /// Holds the user name being checked. ValidateUserName reads it and, when the account is
        /// found, replaces it with the NetBIOS domain, a backslash and the user name, which is the
        /// text that then gets saved.
        /// </summary>
        string primaryUser = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The session value survives across postbacks. When it is missing, definitions are
            // hidden by default.
            if (Session["ShowDefinitions"] != null)
                bool.TryParse(Session["ShowDefinitions"].ToString(), out showDefinitions);
            else
            {
                showDefinitions = false;
                Session["ShowDefinitions"] = false;
            }

            // gui is created on every load, so handlers that run after Page_Load can show
            // notifications.
            gui = new GarneRel.Core.GUI(this.Page);
        }

        #region ViewState Globals

        /// <summary>
        /// The view state getters unbox their values. A key that no load method has set throws
        /// here.
        /// </summary>
        private int computerId()
        {
            return (int)this.ViewState["computerId"];        
        }

        private string siteCode()
        {
            return (string)this.ViewState["siteCode"];     
        }
        
        private string siteServer()
        {
            return (string)this.ViewState["siteServer"];     
        }

        private int packageId()
        {
            return (int)this.ViewState["packageId"];
        }

        private string packagePackageId()
        {
            return (string)this.ViewState["packagePackageId"];
        }

        /// <summary>
        /// Every public Load method sets both Savetype and EnumForm, so both are readable once any
        /// of them has run on an earlier request or the current one.
        /// </summary>
        private EnumSaveType Savetype()
        {
            return (EnumSaveType)this.ViewState["Savetype"];
        }

        private EnumForm Form()
        {
            return (EnumForm)this.ViewState["EnumForm"];
        }

        /// <summary>
        /// SaveMetadataToLocalCollection, SaveMetadataToComputer and the save-all methods set Value
        /// on entries of this list in place. That is how edited values reach the entries bound on
        /// the next NeedDataSource.
        /// </summary>
        public List<ListEntry> packageMetadata()
        {
            return (List<ListEntry>)this.ViewState["packageMetadata"];  
        }

        /// <summary>
        /// Matches on the Id text. It returns null when nothing matches and throws when no metadata
        /// is stored.
        /// </summary>
        public ListEntry GetPackageMeta(string Id)
        {
            var metaList = (List<ListEntry>)this.ViewState["packageMetadata"];
            foreach (var item in metaList)
            {
                // A row without a portal Id shows "&nbsp;" in its Id cell, so it finds an entry
                // only if one has that exact Id text; otherwise the caller gets null.
                if (item.Id ==  Id)
                {
                    return item;                    
                }
            }
            return null;
        }

        /// <summary>
        /// Filled by the OSD edit, distribute and manage-role Load methods and by
        /// SetComputerVariables. SaveAllMetadataToComputer sets it to null, so a read before it is
        /// filled again returns null, and calling TryGetValue on that throws.
        /// </summary>
        public Dictionary<string, string> computerVariables()
        {
            return (Dictionary<string, string>)this.ViewState["computerVariables"];
        }

        #endregion

        #region Form Setup: OSD
            /// <summary>
            /// Prepares the grid for a computer that is still being added. The entry list comes
            /// from the per-user session collection, which must already be stored under the
            /// user-name key. No computer variables are fetched, so SetupControl shows only each
            /// entry's own value.
            /// </summary>
            public void LoadMetadataOSDAddComputer(int packageId)
            {
                //Return Metadata
                List<ComputerPackageMetadata> computerPackagesMetadata = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
                // The computer id is 0 here because the computer does not exist yet; the metadata
                // is read only from the session collection.
                List<ListEntry> tmpMetadataItems = ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, 0, packageId);

                //Prepare form and viewstate
                this.ViewState["packageId"] = packageId;
                this.ViewState["packageMetadata"] = tmpMetadataItems;
                this.ViewState["Savetype"] = EnumSaveType.viewStateCollection;
                this.ViewState["EnumForm"] = EnumForm.OSDAddComputer;

                // Definitions are forced on for this form, so rows with no value stay visible and
                // can be filled in.
                Session["ShowDefinitions"] = true;
                showDefinitions = true;
                // 4 | 64 | 512 = 580 hides the package name, platform type and delete columns.
                // Default value, required, value, value type and variable are shown again, even if
                // an earlier call hid them.
                HideColumns(Columns.PackageName | Columns.PlatformType | Columns.delete);

                // Rebind raises NeedDataSource, which binds the list stored above; row creation
                // then builds the editors.
                this.RadGridDefault.Rebind();  
            }

            /// <summary>
            /// Builds the list from the computer's live variables plus every portal definition the
            /// computer does not have yet. The save type is Computer, so edits go straight to the
            /// site server. Column visibility is left as the markup or an earlier call set it.
            /// </summary>
            public void LoadMetadataOSDEditMetadata(int computerId, string siteCode, string siteServer, bool showDefs)
            {
                 //Prepare form and viewstate
                Logging.AddNew(LogType.System, "Metaview. setting viewstate 'computerId' = " + computerId, LogLevel.Debug);
                // The save, delete, PrimaryUser and reload paths later read computerId, siteCode
                // and siteServer back from these keys, so each key must be set before those paths
                // run.
                this.ViewState["computerId"] = computerId;
                Logging.AddNew(LogType.System, "Metaview. setting viewstate 'siteCode' = " + siteCode, LogLevel.Debug);
                this.ViewState["siteCode"] = siteCode;
                Logging.AddNew(LogType.System, "Metaview. setting viewstate 'siteServer' = " + siteServer, LogLevel.Debug);
                this.ViewState["siteServer"] = siteServer;
                this.ViewState["Savetype"] = EnumSaveType.Computer;
                this.ViewState["EnumForm"] = EnumForm.OSDEditMedata;
                Session["ShowDefinitions"] = showDefs;
                showDefinitions = showDefs;

                //Return Variables
                var tmpVar = new ComputerVariable();
                // Stored for SetupControl, which in this form takes every row's shown value from
                // this dictionary and not from the entry.
                Dictionary<string, string> vars = tmpVar.GetVariables(computerId, siteServer);
                this.ViewState["computerVariables"] = vars;

                //Iterate all variables from ConfigMgr Computer
                var tmpMetadataItems = new List<ListEntry>();
                // Example: the computer has variables A, B and PrimaryUser, and only A has a
                // portal definition. A is filled from its definition, B becomes a plain String
                // entry and PrimaryUser is skipped, giving two entries. The second loop then adds
                // every definition whose variable is not A, B or PrimaryUser.
                foreach (var item in vars)
                {
                    // PrimaryUser is kept out of the metadata list. It is still kept in the
                    // computerVariables view state.
                    if (item.Key != "PrimaryUser")
                    {
                        var tmpMetadataItem = new ListEntry();
                        // In this form SetupControl takes the shown value from
                        // computerVariables(), not from this Value.
                        tmpMetadataItem.Value = item.Value;

                        //Check item exists in Portal Database
                        var metaItem = MetaData.GetItem(item.Key);
                        if (metaItem != null)
                        {
                            // GetLinkedSoftware gives the package a definition belongs to, and
                            // that package's Id and PackageId are stamped on the entry.
                            var linkedsw = MetaData.GetLinkedSoftware(metaItem);
                            if (linkedsw != null)
                            {
                                // Linked software supplies the package ids. Without it the entry
                                // uses 0 and "0".
                                ListEntry.SetMedataitem(ref tmpMetadataItem, metaItem, linkedsw.Id, linkedsw.PackageId);
                            }
                            else
                            {
                                ListEntry.SetMedataitem(ref tmpMetadataItem, metaItem, 0, "0");
                            }
                        }
                        //Not a portal variable, explicit set
                        else
                        {
                            tmpMetadataItem.Variable = item.Key;
                            tmpMetadataItem.Value = item.Value;
                            // "String" matches none of the named cases, so SetupControl and
                            // validateValue treat the value as free text that must not be empty to
                            // save.
                            tmpMetadataItem.ValueType = "String";
                            tmpMetadataItem.PlatformType = "Native ConfigMgr";
                        }
                        //Add
                        tmpMetadataItems.Add(tmpMetadataItem);
                    }
                }

                //Add other metadata items missing
                var allMetaData = MetaData.GetAll();
                foreach (var item in allMetaData)
                {
                    string result = string.Empty;
  
                    if (!vars.TryGetValue(item.Variable, out result))
                    {
                        // These entries have no computer value, so SetupControl gets null from
                        // TryGetValue. For non-Boolean types the row then gets a red border and is
                        // shown only while definitions are on. For Boolean, null is not
                        // string.Empty, so the first branch runs and the row is neither bordered
                        // nor hidden.
                        var tmpMetadataItem = new ListEntry();
                        var linkedsw = MetaData.GetLinkedSoftware(item);

                        if (linkedsw != null)
                        {
                            ListEntry.SetMedataitem(ref tmpMetadataItem, item, linkedsw.Id, linkedsw.PackageId);
                        }
                        else
                        {
                            ListEntry.SetMedataitem(ref tmpMetadataItem, item, 0, "0");
                        }

                        tmpMetadataItems.Add(tmpMetadataItem);
                    }
                }
                
                // The combined list replaces any earlier one under the same key before the grid
                // rebinds.
                this.ViewState["packageMetadata"] = tmpMetadataItems;
                
                this.RadGridDefault.Rebind();  
            }
        #endregion

        #region Form Setup: Distribute Software

        /// <summary>
        /// Loads one package's entries for one computer from the session collection and also
        /// fetches that computer's variables. SetupControl uses those variables to fill entries
        /// whose own value is empty.
        /// </summary>
        public void LoadMetadataDistributeSoftware(int packageId, int computerId)
        {

            //Return Metadata
            List<ComputerPackageMetadata> computerPackagesMetadata = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
            List<ListEntry> tmpMetadataItems = ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, computerId, packageId);

            //Prepare form and viewstate
            Session["ShowDefinitions"] = true;
            showDefinitions = true;
            this.ViewState["computerId"] = computerId;
            this.ViewState["Savetype"] = EnumSaveType.viewStateCollection;
            this.ViewState["EnumForm"] = EnumForm.DistributeSoftware;
            this.ViewState["packageId"] = packageId;
            this.ViewState["packageMetadata"] = tmpMetadataItems;

            //Return Variables
            var tmpVar = new ComputerVariable();
            // siteServer() reads view state that this method does not set itself. It has to have
            // been stored earlier, otherwise the unboxing cast fails.
            this.ViewState["computerVariables"] = tmpVar.GetVariables(computerId, siteServer());

            // 4 | 512 = 516 hides only the package name and delete columns. Platform type stays
            // shown here, unlike the add-computer form's 580.
            HideColumns(Columns.PackageName | Columns.delete);
            this.RadGridDefault.Rebind();    
        }
        #endregion

        #region Form Setup: OSD Manage Sequence Roles

        /// <summary>
        /// Same steps as LoadMetadataDistributeSoftware, with the form kind OSDManageRole.
        /// SetupControl treats the two forms alike, and the ItemCommand reload differs only in
        /// which Load method it calls.
        /// </summary>
        public void LoadMetadataManageRoles(int packageId, int computerId)
        {

            //Return Metadata
            List<ComputerPackageMetadata> computerPackagesMetadata = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
            List<ListEntry> tmpMetadataItems = ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, computerId, packageId);

            //Prepare form and viewstate
            Session["ShowDefinitions"] = true;
            showDefinitions = true;
            this.ViewState["computerId"] = computerId;
            this.ViewState["Savetype"] = EnumSaveType.viewStateCollection;
            this.ViewState["EnumForm"] = EnumForm.OSDManageRole;
            this.ViewState["packageId"] = packageId;
            this.ViewState["packageMetadata"] = tmpMetadataItems;

            //Return Variables
            var tmpVar = new ComputerVariable();
            // As in the distribute form, siteServer must already be in view state from an earlier
            // call, or the unboxing cast throws before the grid rebinds.
            this.ViewState["computerVariables"] = tmpVar.GetVariables(computerId, siteServer());

            HideColumns(Columns.PackageName | Columns.delete);
            this.RadGridDefault.Rebind();    
        }

        #endregion

        #region Form Setup: Package

        /// <summary>
        /// Switches definitions on and sets the same columns as the distribute form. It stores no
        /// list and does not rebind, so the grid keeps showing whatever packageMetadata() holds at
        /// the next bind.
        /// </summary>
        private void LoadMetadataDistributeSoftwareViewState()
        {
            Session["ShowDefinitions"] = true;
            showDefinitions = true;
      
            HideColumns(Columns.PackageName | Columns.delete);
        }

        #endregion


        #region Grid
            protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
            {
                // Resets the positional index used by ItemCreated so that each rebind starts
                // matching rows to entries from the first one.
                counter = 0;
                // Binds the list a Load method stored. The save methods edit these same entries,
                // so a rebind shows their changes.
                this.RadGridDefault.DataSource = packageMetadata();  
            }

            /// <summary>
            /// Runs for header, footer and data items alike. Only data items advance counter, so
            /// the index counts data rows alone and lines up with the list order.
            /// </summary>
            protected void RadGridDefault_ItemCreated(object sender, GridItemEventArgs e)
            {
                var item = e.Item as GridDataItem;
                if (e.Item is GridDataItem)
                {
                    ListEntry mdItem = item.DataItem as ListEntry;
                    // When the grid rebuilds rows from view state after a postback, DataItem is
                    // null. The row's entry is then taken from packageMetadata() by position, so
                    // counter has to follow the row order. The non-short-circuit & evaluates both
                    // sides, which means packageMetadata() is read even when DataItem is set.
                    if (mdItem == null & counter < this.packageMetadata().Count) 
                        mdItem = this.packageMetadata()[counter];

                    // An entry with a null Variable keeps the editor from the markup and stays
                    // displayed.
                    if (mdItem != null && mdItem.Variable != null)
                    {
                        // Controls[1] of the "value" cell is replaced by the typed editor. Index 0
                        // is left alone, and the save, delete and save-all paths read the editor
                        // back from Controls[1], so both sides must keep the same index.
                        item["value"].Controls.RemoveAt(1);
                        System.Web.UI.Control c = SetupControl(mdItem, item);
                        item["value"].Controls.AddAt(1, c);                         
                    }
                    else if(mdItem == null)
                    {
                        // Reached only when DataItem was null and counter had passed the end of
                        // the stored list, meaning there are more rebuilt rows than entries.
                        item.Display = false;
                    }
                        
                    counter ++;
                }
            }

            /// <summary>
            /// Handles one row's save or delete, then reloads the current form from view state so
            /// the grid is rebuilt. Any exception in the handler, such as a null entry or a missing
            /// view state key, is caught and only logged.
            /// </summary>
            protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
            {
                try
                {
                    /// Handle the Save button click
                    if (e.CommandName.ToLower() == "save".ToLower() || e.CommandName.ToLower() == "delete".ToLower())
                    {
                        // The editor read below at Controls[1] is the one ItemCreated put in place
                        // when this row was rebuilt on this postback.
                        GridDataItem currentItem = e.Item as GridDataItem;

                        //Identify value
                        var c = currentItem["Value"].Controls[1];

                        //Identify item in view state collection 
                        var metadataId = currentItem["Id"].Text;
                        // Null for rows whose Id cell matches no entry; only the PrimaryUser
                        // branch below works without it.
                        var tmpMetadataItem = GetPackageMeta(metadataId);

                        var errtxt = "";
                        // Both sides are lower-cased, so "Save", "save" and "SAVE" all match.
                        if (e.CommandName.ToLower() == "save".ToLower())
                        {
                            //Computer Metadata Items
                            if (this.Savetype() == EnumSaveType.Computer)
                            {
                                // A literal "&nbsp;" Id marks a row with no portal entry. Only
                                // such a row named PrimaryUser takes the directory-validated path;
                                // any other row goes through SaveMetadataToComputer.
                                if (metadataId.Equals("&nbsp;") && currentItem["Variable"].Text.Equals("PrimaryUser"))
                                {
                                    // This row's editor is taken to be a text box. An as-cast to
                                    // any other type gives null, reading Text then throws, and the
                                    // handler's catch logs it.
                                    RadTextBox textbox = c as RadTextBox;
                                    primaryUser = textbox.Text;

                                    //Validate user name
                                    if (ValidateUserName())
                                    {
                                        //Save to Computer
                                        var tmpVar = new ComputerVariable();
                                        if (string.IsNullOrEmpty(tmpVar.GetValue(computerId(), siteServer().ToString(), "PrimaryUser")))
                                            tmpVar.AddVariable(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);
                                        else
                                            tmpVar.UpdateValue(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);

                                        this.gui.ShowNotification("Value was saved.", GUI.RadAlertIconType.Information, Page, null, null);   
                                    }
                                    else
                                    {
                                        this.gui.ShowNotification("Username was not valid.", GUI.RadAlertIconType.Warning, Page, null, null);   
                                    }

                                } else if (SaveMetadataToComputer(tmpMetadataItem, this.computerId().ToString(), this.siteCode(), this.siteServer(), c, ref errtxt))
                                {
                                   this.gui.ShowNotification("Value was saved.", GUI.RadAlertIconType.Information, Page, null, null);    
                                }
                                else
                                {
                                    // Only validateValue fills errtxt, so after a failed
                                    // validation it holds one line for each invalid variable.
                                    this.gui.ShowNotification(errtxt, GUI.RadAlertIconType.Information, Page, null, null);    
                                }
                            }
                            //Software Metadata Items
                            else
                            {
                                // The value is read before validation.
                                // SaveMetadataToLocalCollection validates it again and shows its
                                // own error, so the "saved" notice appears even when that
                                // validation fails.
                                var enteredValue = GetValue(c, tmpMetadataItem);
                                this.gui.ShowNotification("Value was saved.", GUI.RadAlertIconType.Information, Page, null, null);  
                                SaveMetadataToLocalCollection(tmpMetadataItem, enteredValue, c);  
                            }
                        }
                        else if (e.CommandName.ToLower() == "delete".ToLower())
                        {
                            // Delete goes to the computer's variables whatever the save type,
                            // using the computerId, siteCode and siteServer keys.
                            if (DeleteMetadataFromComputer(tmpMetadataItem, computerId().ToString(), siteCode(), siteServer()))
                            {
                                this.gui.ShowNotification("Variable was deleted from Configuration Manager.", GUI.RadAlertIconType.Information, Page, null, null);     
                            }
                            else
                                this.gui.ShowNotification("Unable to delete the requested ConfigMgr computer variable.", GUI.RadAlertIconType.Error, Page, null, null);    
                        }
                    }
                    //Sets the data source when all is done
                    if (ViewState["EnumForm"] != null)
                    {
                        // Each check compares the stored enum's name text, so at most one Load
                        // method runs, and forms other than these four are not reloaded. This
                        // reload calls siteServer() again, so the siteServer key must still be in
                        // view state.
                        if (ViewState["EnumForm"].ToString() == EnumForm.DistributeSoftware.ToString())
                            LoadMetadataDistributeSoftware(packageId(), computerId());

                        // EditMetadata re-reads the live computer variables, so a save or delete
                        // is reflected in the rebuilt list.
                        if (ViewState["EnumForm"].ToString() == EnumForm.OSDEditMedata.ToString())
                            LoadMetadataOSDEditMetadata(computerId(), siteCode(), siteServer(), showDefinitions);

                        // The add-computer form stored no computer id, so only packageId() is
                        // needed to rebuild it.
                        if (ViewState["EnumForm"].ToString() == EnumForm.OSDAddComputer.ToString())
                            LoadMetadataOSDAddComputer(packageId());

                        if (ViewState["EnumForm"].ToString() == EnumForm.OSDManageRole.ToString())
                            LoadMetadataManageRoles(packageId(), computerId());

                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.Controls.MetaDataView.RadGridDefault_ItemCommand. Error: " + ex.Message); 
                }
            }	

        #endregion

            /// <summary>
            /// Only a button whose command name lower-cases to "saveall" does anything.
            /// SaveAllMetadataToComputer shows its own notification, so its result is not needed
            /// here.
            /// </summary>
            protected void RadToolBarFooter_ButtonClick(object sender, RadToolBarEventArgs e)
            {
                RadToolBarButton b = (RadToolBarButton)e.Item;

                switch (b.CommandName.ToLower())
                {
                    case "saveall":
                        {
                            SaveAllMetadataToComputer();
                        } break;
                } 
            }
        #region Local Functions

            /// <summary>
            /// Reloads the cached variables using the computerId and siteServer keys. If the fetch
            /// or a cast throws, the error is logged and the previous cache stays as it was.
            /// </summary>
            private void SetComputerVariables()
            {
                try
                {
                    //Return Variables
                    var tmpVar = new ComputerVariable();
                    this.ViewState["computerVariables"] = tmpVar.GetVariables((int)this.ViewState["computerId"], siteServer());
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Controls.SetComputerVariables Error: " + ex.Message);
                }
            }

            /// <summary>
            /// Checks one editor against its entry's value type and appends one "Variable: 'name'
            /// is not valid&lt;/br&gt;" line per failure to errorText; callers let this text build
            /// up across rows. The editor must be the type SetupControl builds for that value type:
            /// an as-cast to another type gives null, and reading it then throws.
            /// </summary>
            private bool validateValue(Control c, ListEntry li, ref string errorText)
            {
                switch (li.ValueType)
                {
                    // A Boolean value always passes validation.
                    case "Boolean":                        
                        {
                            var o = c as RadComboBox;
                        } break;
                    // Only emptiness is checked here; SetupControl sets the numeric range on the
                    // editor itself.
                    case "Numeric":                        
                        {
                            var o = c as RadNumericTextBox;
                            if (o.Text == "")                            
                            {
                                errorText += "Variable: '" + li.Variable + "' is not valid</br>";    
                                return false;                            
                            }                            
                        } break;
                    case "Date":                        
                        {
                            var o = c as RadDatePicker;                            
                            try
                            {
                                // SelectedDate.Value throws when no date is picked, and that
                                // counts as invalid.
                                var test = o.SelectedDate.Value;
                            }
                            catch (Exception)
                            {
                                errorText += "Variable: '" + li.Variable + "' is not valid</br>";    
                                return false;                                
                            }
                        } break;
                    case "Regular_Expressions":            
                        {
                            var o = c as RadTextBox;
                            // ValidationExpression comes from the metadata definition. A null or
                            // malformed pattern throws here.
                            var r = new Regex(li.ValidationExpression);
                            // IsMatch accepts a match anywhere in the text, so a pattern like
                            // \d{3} passes "ab123". The pattern needs ^ and $ anchors to require
                            // the whole value to match.
                            if (!r.IsMatch(o.Text))
                            {
                                errorText += "Variable: '" + li.Variable + "' is not valid</br>";    
                                return false;                                                            
                            }
                        } break;
                    default:
                        {
                            var o = c as RadTextBox;
                            // Text and any unknown value type require a non-empty value. The check
                            // does not trim whitespace.
                            if (o.Text == "")                            
                            {
                                errorText += "Variable: '" + li.Variable + "' is not valid</br>";    
                                return false;                            
                            }
                        } break;
                }
                return true;                 
            }

            /// <summary>
            /// Reads the editor's value as text for the entry's value type. Any exception, such as
            /// no date picked or an editor of another type, is caught and null is returned, so
            /// callers validate before relying on the result.
            /// </summary>
            private string GetValue(Control c, ListEntry li)
            {
                try
                {
                    switch (li.ValueType)
                    {
                        case "Boolean":
                            {
                                var o = c as RadComboBox;
                                // Returns the item value "true" or "false", not the shown text
                                // "True" or "False".
                                return o.SelectedValue;
                            }
                        case "Numeric":
                            {
                                var o = c as RadNumericTextBox;
                                return o.Text;
                            }
                        case "Date":
                            {
                                var o = c as RadDatePicker;
                                var dt = o.SelectedDate.Value;
                                // Dates are saved as long date strings in the server's current
                                // culture, for example "Monday, March 2, 2015" under en-US.
                                return dt.ToLongDateString();
                            }
                        case "Regular_Expressions":
                            {
                                var o = c as RadTextBox;
                                return o.Text;
                            }
                        default:
                            {
                                var o = c as RadTextBox;
                                return o.Text;
                            }
                    }
                }
                catch (Exception)
                {

                }
                return null;
            }

            /// <summary>
            /// Validates the editor, then writes value into every packageMetadata() entry whose Id
            /// equals the given entry's Id; nothing is sent to a computer. A null entry throws
            /// inside the try and is only logged.
            /// </summary>
            private void SaveMetadataToLocalCollection(ListEntry tmpMetadataItem, string value, Control c)
            {
                try
                {
                    // validateValue appends to this fresh local string, so a failed check shows
                    // only this row's message.
                    string validationError = "";
                    if (validateValue(c, tmpMetadataItem, ref validationError))
                    {
                        //Got Software Item
                        var tmpSw = Software.GetItemByPackageID(tmpMetadataItem.PackagePackageId);

                        foreach (var item in this.packageMetadata())
                        {
                            if (tmpMetadataItem.Id == item.Id.ToString())
                            {
                                item.Value = value;
                            }
                        }
                    }
                    else
                    {
                        this.gui.ShowNotification(validationError, Core.GUI.RadAlertIconType.Information, Page, null, null);
                    }

   
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.Controls.MetaDataView.SaveMetadataToLocalCollection. Error: " + ex.Message); 
                }    
            }
           
            /// <summary>
            /// Lets the host page turn display of unset rows on or off and rebuild the rows without
            /// loading a new list.
            /// </summary>
            public void ResetGrid(bool showDefs)
            { 
                // This writes view state, but Page_Load reads ShowDefinitions from session, so
                // only the field takes effect on this request.
                this.ViewState["ShowDefinitions"] = showDefs;
                showDefinitions = showDefs;

                // Rebind raises NeedDataSource, which assigns packageMetadata() again, so setting
                // null here only drops the previous binding.
                this.RadGridDefault.DataSource = null;
                this.RadGridDefault.Rebind();                
            }
        
            /// <summary>
            /// Copies each row's valid editor value into packageMetadata(), then into the session
            /// collection's entries for this package. The computer id comes from view state,
            /// falling back to 0 when none is stored, as in the add-computer form. Rows that fail
            /// validation keep their old value without stopping the others, and all messages are
            /// shown together.
            /// </summary>
            public void SaveAllMetadataToLocalCollection()
            {
                try
                {
                    string validationError = "";
                    foreach (GridDataItem item in RadGridDefault.Items)
                    {
                        String metadataId = item["Id"].Text;
                        // A row whose Id text matches no entry gives null here; the next use of it
                        // throws, and the catch ends the whole pass after logging.
                        var tmpMetadataItem = GetPackageMeta(metadataId);
                            
                        //Got Software Item
                        var tmpSw = Software.GetItemByPackageID(tmpMetadataItem.PackagePackageId);
                        var c = item["Value"].Controls[1];

                        //var value
                        string enteredValue = GetValue(c, tmpMetadataItem);

                        //Validate value
                        if (validateValue(c, tmpMetadataItem, ref validationError))
                        {
                            //Check if exists 
                            foreach (var md in packageMetadata())
                            {
                                if (tmpMetadataItem.Id == md.Id.ToString())
                                {
                                    md.Value = enteredValue;
                                }
                            }
                        }

                    } //end items

                    //Set for computer Model
                    foreach (var md in ComputerPackageMetadata.GetMedatadaList((List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"], (int)(this.ViewState["computerId"] ?? 0), packageId()))
                        md.Value = ListEntry.GetFromItem(packageMetadata(), md).Value;

                    // validationError gathers lines from every row, so an empty string means every
                    // row passed.
                    if (validationError == "")
                    {
                        this.gui.ShowNotification("Package Value has been registered.", GUI.RadAlertIconType.Information, Page, null, null);   
                    }
                    else
                    {
                         
                        this.gui.ShowNotification(validationError, GUI.RadAlertIconType.Information, Page, null, null);    


                    }

                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.Controls.MetaDataView.SaveMetadataToLocalCollection. Error: " + ex.Message); 
                }        
            }

            /// <summary>
            /// Runs the same row pass as SaveAllMetadataToLocalCollection, then copies the edited
            /// values into every package of every computer in the session collection. Example: with
            /// two computers each holding packages 5 and 7, GetMedatadaList runs four times, and
            /// each returned entry takes its value from the match GetFromItem finds in
            /// packageMetadata().
            /// </summary>
            public void SaveAllMetadataForAllcomputersToLocalCollection()
            {
                try
                {
                    string validationError = "";
                    foreach (GridDataItem item in RadGridDefault.Items)
                    {
                        String metadataId = item["Id"].Text;
                        var tmpMetadataItem = GetPackageMeta(metadataId);
                            
                        //Got Software Item
                        var tmpSw = Software.GetItemByPackageID(tmpMetadataItem.PackagePackageId);
                        var c = item["Value"].Controls[1];

                        //var value
                        string enteredValue = GetValue(c, tmpMetadataItem);

                        //Validate value
                        if (validateValue(c, tmpMetadataItem, ref validationError))
                        {
                            //Check if exists 
                            foreach (var md in packageMetadata())
                            {
                                if (tmpMetadataItem.Id == md.Id.ToString())
                                {
                                    md.Value = enteredValue;
                                }
                            }
                        }
                    } //end items

                    //Set for computer Model
                    var computerPackagesMetadata = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
                    //loop all computers
                    foreach (var computer in computerPackagesMetadata)
                    {
                        //Return Metadata
                        foreach(var package in computer.packageList)
                        {
                        // For every computer and package, the edited values are copied by matching
                        // entries through GetFromItem.
                        List<ListEntry> tmpMetadataItems = ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, computer.computerId, package.PackageId);
                        foreach (var md in tmpMetadataItems)
                        {
                            //Find value
                            var val = ListEntry.GetFromItem(packageMetadata(), md);
                            //Set Value
                            md.Value = val.Value;
                        }

                        }
                    }

                    // An empty validationError means every row passed; otherwise the lines from
                    // all failed rows appear in one notification.
                    if (validationError == "")
                    {
                        this.gui.ShowNotification("Value was saved.", GUI.RadAlertIconType.Information, Page, null, null);   
                    }
                    else
                    {
                        this.gui.ShowNotification(validationError, GUI.RadAlertIconType.Information, Page, null, null);    

                    }

                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.Controls.MetaDataView.SaveMetadataToLocalCollection. Error: " + ex.Message); 
                }      
            }

            /// <summary>
            /// Checks only the current packageId() for each computer in the session collection.
            /// Returns false at the first entry whose matched value is exactly "", and true when
            /// there is none. A null Value is not equal to "", so it counts as set.
            /// </summary>
            public bool AllMetadataLocalCollectionIsSet()
            {
                try
                {
                    //Set for computer Model
                    var computerPackagesMetadata = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
                    //loop all computers
                    foreach (var computer in computerPackagesMetadata)
                    {
                        //Return Metadata
                        List<ListEntry> tmpMetadataItems = ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, computer.computerId, packageId());
                        foreach (var md in tmpMetadataItems)
                        {
                            //Find value
                            var val = ListEntry.GetFromItem(packageMetadata(), md);

                            // Any empty value for this package on any computer means the
                            // collection is not complete. An exception counts as not set.
                            if(val.Value == "")
                                return false;
                        }
                    }
                    return true;

                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.Controls.MetaDataView.SaveMetadataToLocalCollection. Error: " + ex.Message); 
                    return false;
                }
            }

            /// <summary>
            /// Writes every displayed row to the computer's variables: PrimaryUser goes through
            /// directory validation and every other row through SaveMetadataToComputer. Returns
            /// true only when every displayed row saved. An exception is logged and returns false,
            /// because wasSaved is still false at that point.
            /// </summary>
            public bool SaveAllMetadataToComputer()
            {     
                bool wasSaved = false;
                // hasSaved turns false on any failed row and picks which notification is shown;
                // wasSaved is what the caller receives.
                bool hasSaved = true;
                string errString = "";
                // The cached computer variables are cleared before saving. SetupControl reads them
                // in the DistributeSoftware and ManageRole forms.
                this.ViewState["computerVariables"] = null;
                
                try
                {
                    foreach (GridDataItem item in this.RadGridDefault.Items)
                    {
                        // Hidden rows (unset while definitions are hidden, or rows with no entry)
                        // are skipped and never saved.
                        if (item.Display)
                        {
                            string tmpVariable = item["Variable"].Text;

                            //Identify value
                            var c = item["Value"].Controls[1];

                            //Check If PrimaryUser
                            var metadataId = item["Id"].Text;
                            var tmpMetadataItem = GetPackageMeta(metadataId);

                            // Unlike the single-row save, the PrimaryUser test here does not check
                            // for the "&nbsp;" Id.
                            if (item["Variable"].Text.Equals("PrimaryUser"))
                            {                            
                                RadTextBox textbox = c as RadTextBox;
                                // The editor must be a text box, as in the single-row PrimaryUser
                                // save; any other editor makes textbox null, and the whole save
                                // ends in the catch.
                                primaryUser = textbox.Text;

                                //Validate user name
                                if (ValidateUserName())
                                {
                                    //Save to Computer
                                    var tmpVar = new ComputerVariable();
                                    if (string.IsNullOrEmpty(tmpVar.GetValue(computerId(), siteServer().ToString(), "PrimaryUser")))
                                        tmpVar.AddVariable(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);
                                    else
                                        tmpVar.UpdateValue(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);
                                }
                                else
                                {
                                    // Nothing is added to errString here, because ValidateUserName
                                    // has already shown its own alert.
                                    hasSaved = false;
                                }
                            }
                            else if (SaveMetadataToComputer(tmpMetadataItem, computerId().ToString(), siteCode(), siteServer(), c, ref errString))
                            {
                            }
                            else
                            {
                                // A failed row does not stop the loop. Later rows are still saved,
                                // and errString collects every validation message.
                                hasSaved = false;
                            }
                        }
                    }
                
                    if (hasSaved)
                    {
                        // Unset rows are displayed, and so saved, only while definitions are
                        // shown, which the message reflects.
                        if (showDefinitions)        
                            this.gui.ShowNotification("All values and definitions were registered for the computer.", GUI.RadAlertIconType.Information, Page, null, null);
                        else
                            this.gui.ShowNotification("All values were registered for the computer.", GUI.RadAlertIconType.Information, Page, null, null);
                        wasSaved = true;
                    }
                    else
                    {
                        this.gui.ShowNotification(errString, GUI.RadAlertIconType.Information, Page, null, null);          
                        wasSaved = false;
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Controls.SaveMetadataToComputer Error: " + ex.Message);
                }
                

                return wasSaved;
            }

            /// <summary>
            /// Validates and reads the editor, stores the value on the entry, then writes it
            /// through ComputerVariable. computerId arrives as text and goes through
            /// Convert.ToInt32, so non-numeric text throws. Any exception, including one from a
            /// null entry, is logged and returns false without touching errorText.
            /// </summary>
            private bool SaveMetadataToComputer(ListEntry tmpMetadataItem, string computerId, string siteCode, string siteServer, Control c, ref string errorText)
            {
			    
                try
                {
                    GarneRel.Core.Logging.AddNew(LogType.System, "Saving Metadata for computer having resourceID " + computerId + " on siteserver '" + siteServer + " (sitecode " + siteCode + ")", LogLevel.Debug);

                    if (validateValue(c, tmpMetadataItem, ref errorText))
                    {
                        //value
                        var value = GetValue(c, tmpMetadataItem);

                        GarneRel.Core.Logging.AddNew(LogType.System, "Saving Metadata, variable '" + tmpMetadataItem.Variable + "', value '" + value + "'.", LogLevel.Debug);
                        // The entry came from GetPackageMeta, so this also updates the matching
                        // object in packageMetadata() during this request.
                        tmpMetadataItem.Value = value;

                        //Save to Computer
                        var tmpVar = new ComputerVariable();
                        // AddVariable is always used, never UpdateValue, so an existing variable
                        // relies on AddVariable to replace it.
                        tmpVar.AddVariable(Convert.ToInt32(computerId), siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                        return true;
                    }
                    GarneRel.Core.Logging.AddNew(LogType.System, "Metadata was not validated", LogLevel.Debug);
                    return false;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Controls.SaveMetadataToComputer Error: " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Writes the entry's current Value as it is, with no editor and no validation.
            /// </summary>
            private bool SaveMetadataToComputer(ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
            {
                try
                {
                    //Save to Computer
                    var tmpVar = new ComputerVariable();
                    tmpVar.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                    return true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Controls.SaveMetadataToComputer Error: " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Uses only the entry's Variable, so a null entry throws and returns false.
            /// SetComputerVariables catches its own errors, so a failed cache refresh still reports
            /// the delete as done.
            /// </summary>
            private bool DeleteMetadataFromComputer(ListEntry tmpMetadataItem, string computerId, string siteCode, string siteServer)
            {
                try
                {
                    //Delete from Computer
                    var tmpVar = new ComputerVariable();
                    // The computer variable cache is refreshed after the delete so the grid shows
                    // the change.
                    tmpVar.DeleteVariable(Convert.ToInt32(computerId), siteCode, siteServer, tmpMetadataItem.Variable);

                    //reload variable view state
                    SetComputerVariables();

                    return true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Controls.SaveMetadataToComputer Error: " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Builds fresh entries from every definition linked to packageID and stamps each with
            /// the given package ids. The list is only returned; nothing is stored in view state.
            /// </summary>
            public List<ListEntry> GetMetadataFromPackage(int packageID, string packagePackageID)
            {
                var tmpList = new List<ListEntry>();

                //Iterate all metadata items
                var data = MetaData.GetAll(packageID);
                foreach (var item in data)
                {
                    //Construct new metadataitem
                    var tmpMetadataItem = new ListEntry();
                    ListEntry.SetMedataitem(ref tmpMetadataItem, item, packageID, packagePackageID);
                    tmpList.Add(tmpMetadataItem);
                }
                return tmpList;
            }

            /// <summary>
            /// Builds one row's editor. It first picks the value to show by form, then creates a
            /// combo box, numeric box, date picker or text box by ValueType. When that value is
            /// empty, the editor gets a red border and is prefilled from DefaultValue where the
            /// type allows, and the row is shown only while definitions are on.
            /// </summary>
            private Control SetupControl(ListEntry mdItem, GridDataItem item)
            {
                Control c;

                //Get Value (This looks up Value depending on action)
                string tmpValue = String.Empty;
                // The value to show depends on the form. DistributeSoftware and ManageRole prefer
                // the entry's own value and fall back to the computer's variable. OSDAddComputer
                // uses only the entry. EditMetadata uses only the computer's variable. For other
                // forms tmpValue stays empty.
                if (this.Form() == EnumForm.DistributeSoftware)
                {
                    //Find value in computer collection for variable
                    if (mdItem.Value == "")
                    {
                        // TryGetValue sets tmpValue to null when the key is absent. The == "" test
                        // that follows is then false, so the entry's value is not copied in.
                        computerVariables().TryGetValue(mdItem.Variable, out tmpValue);
                    }

                    //if value is not in Computer Collection
                    if (tmpValue == "")
                    {
                        // Example: Value "" with computer variable "x" gives "x". Value "y" skips
                        // the lookup, leaving tmpValue "", so this line then gives "y".
                        tmpValue = mdItem.Value;
                    }
                }
                else if (this.Form() == EnumForm.OSDAddComputer)
                {
                    // No computer variables are fetched in this form, so only the entry's own
                    // value counts.
                    tmpValue = mdItem.Value;
                }
                else if (this.Form() == EnumForm.OSDEditMedata)
                {
                    //Find value in computer collection for variable
                     computerVariables().TryGetValue(mdItem.Variable, out tmpValue);
                }
                else if (this.Form() == EnumForm.OSDManageRole)
                {
                    //Find value in computer collection for variable
                    if (mdItem.Value == "")
                    {
                        computerVariables().TryGetValue(mdItem.Variable, out tmpValue);
                    }

                    //if value is not in Computer Collection
                    if (tmpValue == "")
                    {
                        tmpValue = mdItem.Value;
                    }
                    
                }                              

                //Construct controll based on valuetype
                switch (mdItem.ValueType)
                {
                    case "Boolean":
                        {
                            var cmb = new RadComboBox();
                            // new Guid() is Guid.Empty, so every ID built this way gets the same
                            // all-zero suffix and does not differ from row to row.
                            cmb.ID = "RadComboValue_" + new Guid().ToString();
                            
                            cmb.Items.Add(new RadComboBoxItem("True", "true"));
                            cmb.Items.Add(new RadComboBoxItem("False", "false"));
                            cmb.MaxLength = mdItem.MaxLenght;
                            // A non-empty value selects a matching item ("true" or "false"). An
                            // empty value falls back to the default, matched by text ("True" or
                            // "False"), and marks the row as unset.
                            if (tmpValue != string.Empty)
                            {
                                var matchingItem = cmb.FindItemByValue(tmpValue);
                                if (matchingItem != null) matchingItem.Selected = true;
                            }
                            else
                            {
                                // DefaultValue must match the item text "True" or "False"; any
                                // other text leaves nothing selected.
                                if (mdItem.DefaultValue != string.Empty)
                                {
                                    var matchingItem = cmb.FindItemByText(mdItem.DefaultValue);
                                    if (matchingItem != null) matchingItem.Selected = true;
                                }
                                // A red border marks a value that is unset. Such a row is visible
                                // only while definitions are shown.
                                cmb.BorderColor = Color.Firebrick;
                                cmb.BorderWidth = 1;
                                item.Display = showDefinitions;
                            }
                            cmb.Width = new Unit(180, UnitType.Pixel);
                            c = cmb;
                        } break;
                    case "Numeric":
                        {
                            var num = new RadNumericTextBox();
                            num.ID = "RadNumericValue_" + new Guid().ToString();
                            // The bounds come from the entry; with 1 and 10 the editor accepts
                            // values from 1 through 10.
                            num.MinValue = mdItem.MinLenght;
                            num.MaxValue = mdItem.MaxLenght;

                            if (!string.IsNullOrEmpty(tmpValue))
                            {
                                // The stored text must parse as a double in the current culture,
                                // otherwise an exception is thrown while the row is being created.
                                num.Value = double.Parse(tmpValue);
                            }
                            else
                            {
                                num.BorderColor = Color.Firebrick;
                                num.BorderWidth = 1;
                                if (mdItem.DefaultValue != string.Empty)
                                {
                                    // DefaultValue must also parse as a double in the current
                                    // culture, or row creation throws.
                                    num.Value = double.Parse(mdItem.DefaultValue);
                                }
                                item.Display = showDefinitions;
                            }
                            num.Width = new Unit(180, UnitType.Pixel);
                            c = num;
                        } break;
                    case "Date":
                        {
                            var dt = new RadDatePicker();
                            // Settings.Culture only sets how the picker displays dates. GetValue
                            // and the Parse below use the thread's current culture for the stored
                            // text.
                            dt.Culture = new System.Globalization.CultureInfo(Settings.Culture);
                            if (!string.IsNullOrEmpty(tmpValue))
                            {
                                // Dates are stored in the long date format used by GetValue and
                                // parsed back in the current culture.
                                dt.SelectedDate = DateTime.Parse(tmpValue);
                            }
                            else
                            {
                                dt.BorderColor = Color.Firebrick;
                                dt.BorderWidth = 1;
                                if (mdItem.DefaultValue != string.Empty)
                                {
                                }
                                item.Display = showDefinitions;
                            }
                            dt.Width = new Unit(180, UnitType.Pixel);
                            c = dt;
                        } break;
                    case "Regular_Expressions":
                        {
                            var txt = new RadTextBox();
                            // The ID prefix differs by value type, but GetValue and validateValue
                            // find the editor by its position in the cell, not by ID.
                            txt.ID = "RadTextExpValue_" + new Guid().ToString();
                            if (!string.IsNullOrEmpty(tmpValue))
                            {
                                txt.Text = tmpValue;
                            }
                            else
                            {
                                txt.BorderColor = Color.Firebrick;
                                txt.BorderWidth = 1;
                                if (mdItem.DefaultValue != string.Empty)
                                    txt.Text = mdItem.DefaultValue;
                                item.Display = showDefinitions;
                            }
                            txt.Width = new Unit(180, UnitType.Pixel);

                            // The regex settings object is created but never attached to any
                            // manager. Its target ID also differs from the textbox ID, which has a
                            // Guid suffix.
                            var settings = new RegExpTextBoxSetting();
                            settings.BehaviorID = "RegExpSettings_" + new Guid().ToString();
                            settings.Validation.IsRequired = true;
                            settings.ValidationExpression = mdItem.ValidationExpression;
                            settings.TargetControls.Add(new TargetInput("RadTextExpValue", true));
                            
                            c = txt;


                        } break;
                    default:
                        {
                            var txt = new RadTextBox();
                            txt.ID = "RadTextStringValue" + new Guid().ToString();
                            if (!string.IsNullOrEmpty(tmpValue))
                            {
                                txt.Text = tmpValue;
                            }
                            else
                            {
                                txt.BorderColor = Color.Firebrick;
                                txt.BorderWidth = 1;
                                if (mdItem.DefaultValue != string.Empty)
                                    txt.Text = mdItem.DefaultValue;
                                item.Display = showDefinitions;
                            }
                            txt.Width = new Unit(180, UnitType.Pixel);
                            c = txt;

                        } break;
                }
                
                return c;
            }
        
            /// <summary>
            /// Clears an editor by value type: text and numeric editors become empty, a date picker
            /// is set to the current moment, and a combo box is only cast. Each direct cast throws
            /// if the editor is of another type.
            /// </summary>
            private void DeleteValue(ListEntry mdItem, Control c)
            {
                switch (mdItem.ValueType)
                {
                    case "Boolean":
                        {
                            var cmb = (RadComboBox)c;
                        } break;
                    case "Numeric":
                        {
                            var num = (RadNumericTextBox)c;
                            num.Text = "";
                        } break;
                    case "Date":
                        {
                            var dt = (RadDatePicker)c;
                            dt.SelectedDate = DateTime.Now;
                        } break;
                    case "Regular_Expressions":
                        {
                            var txt = (RadTextBox)c;
                            txt.Text = "";
                        } break;
                    default:
                        {
                            var txt = (RadTextBox)c;
                            txt.Text = "";
                        } break;
                }
            }

            /// <summary>
            /// A column is hidden when its flag is present in col and shown otherwise. Columns.None
            /// and save are never touched. For example, PackageName | delete (4 | 512 = 516) hides
            /// exactly those two columns.
            /// </summary>
            private void HideColumns(Columns col)
            {
                //Hide Default Value column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.DefaultValue.ToString()).Display = !((col & Columns.DefaultValue) == Columns.DefaultValue);
                //Hide PackageName column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.PackageName.ToString()).Display = !((col & Columns.PackageName) == Columns.PackageName);
                //Hide PlatformType column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.PlatformType.ToString()).Display = !((col & Columns.PlatformType) == Columns.PlatformType); 
                //Hide Required column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.Required.ToString()).Display = !((col & Columns.Required) == Columns.Required); 
                //Hide Value column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.Value.ToString()).Display = !((col & Columns.Value) == Columns.Value); 
                //Hide ValueType column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.ValueType.ToString()).Display = !((col & Columns.ValueType) == Columns.ValueType);
                //Hide Variable column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.Variable.ToString()).Display = !((col & Columns.Variable) == Columns.Variable); 
                //Hide delete column
                this.RadGridDefault.Columns.FindByUniqueName(Columns.delete.ToString()).Display = !((col & Columns.delete) == Columns.delete);

            }

            private bool ValidateUserName()
            {
                //Get Domain
                if (primaryUser.Contains("\\"))
                {
                    var tmpDomain = primaryUser.Substring(0, primaryUser.IndexOf("\\"));
                    // The user part is taken after the last backslash and the domain part before
                    // the first one, so "A\B\c" gives domain "A" and user "c".
                    string user = primaryUser.Substring(primaryUser.LastIndexOf("\\") + 1);

                    DomainItem domainItem = null;
                    if (tmpDomain.Contains("."))
                        domainItem = Domain.GetItem(tmpDomain);
                    else
                        domainItem = Domain.GetItemByNetBiosName(tmpDomain);

                    PrincipalContext ctx = null;
                    if (domainItem != null)
                    {
                        // With a stored user name, the context binds with those credentials, the
                        // stored password passed through DPAPICrypt.Decrypt; otherwise it binds as
                        // the process's own identity.
                        if (domainItem.UserName != string.Empty)
                            ctx = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                        else
                            ctx = new PrincipalContext(ContextType.Domain, domainItem.Name);
                    }
                    else
                    { 
                        this.gui.ShowRadAlert("Domain not registered", "The domain '" + tmpDomain + "' is not registered in the portal database. Please register the domain in Settings.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                        return false;
                    }

                    try
                    {
                        var foundUser = UserPrincipal.FindByIdentity(ctx, user);
                        if (foundUser != null)
                        {
                            // FindByIdentity can match on other identity types, so the match is
                            // accepted only when the sAMAccountName equals the input, ignoring
                            // case.
                            if (foundUser.SamAccountName.ToLower() != user.ToLower())
                            {
                                this.gui.ShowRadAlert("User was not validated", "The user '" + user + "' could not be validated.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                                return false;     
                            }
                            else
                                primaryUser = domainItem.NetBiosName + "\\" + user;
                        }
                        else
                        {
                            this.gui.ShowRadAlert("User does not exist", "The user '" + user + "' does not exist within the domain.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                            return false;     
                        }
                    }
                    catch (Exception ex)
                    {
                        this.gui.ShowRadAlert("User does not exist", "The user '" + user + "' does not exist within the domain. " + ex.Message, GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                        return false;     
                    }
                    //found user  
                }
                else if (primaryUser.Contains("@"))
                {
                    // The domain part is taken after the last "@" and the user part before the
                    // first one.
                    var tmpDomain = primaryUser.Substring(primaryUser.LastIndexOf("@")+1);
                    var user = primaryUser.Substring(0, primaryUser.IndexOf("@"));

                    DomainItem domainItem = null;

                    if (tmpDomain.Contains("."))
                        domainItem = Domain.GetItem(tmpDomain);
                    else
                        domainItem = Domain.GetItemByNetBiosName(tmpDomain);

                    PrincipalContext ctx = null;
                    if (domainItem != null)
                    {
                        if (domainItem.UserName != string.Empty)
                            ctx = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                        else
                            ctx = new PrincipalContext(ContextType.Domain, domainItem.Name);
                    }
                    else
                    {
                        this.gui.ShowRadAlert("Domain not registered", "The domain '" + tmpDomain + "' is not registered in the portal database. Please register the domain in Settings.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                        return false;
                    }

                    try
                    {
                        var foundUser = UserPrincipal.FindByIdentity(ctx, user);
                        if (foundUser != null)
                        {
                            if (foundUser.SamAccountName.ToLower() != user.ToLower())
                            {
                                this.gui.ShowRadAlert("User was not validated", "The user '" + user + "' could not be validated.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                                return false;     
                            }
                            else
                                primaryUser = domainItem.NetBiosName + "\\" + user;
                        }
                        else
                        {
                            this.gui.ShowRadAlert("User does not exist", "The user '" + user + "' does not exist within the domain.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                            return false;     
                        }

                    }
                    catch (Exception ex)
                    {
                        this.gui.ShowRadAlert("User does not exist", "The user '" + user + "' does not exist within the domain. " + ex.Message, GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                        return false;     
                    }

                } else if(string.IsNullOrEmpty(primaryUser)) {

                } else {
                    // Text with neither a backslash nor "@" names no domain, so it is refused
                    // before any lookup.
                    this.gui.ShowRadAlert("Cannot validate", "User must be specified as domain\\username or username@domain.", GarneRel.Core.GUI.RadAlertIconType.Warning);                    
                    return false;                                        
                }
                
                return true;
            }

  
        #endregion

        #region Multiselect

            /// <summary>
            /// Copies the header check box's state onto every data row's CheckBox1.
            /// </summary>
            protected void CheckAll_CheckedChanged(object sender, EventArgs e)
            {
                foreach (GridDataItem dataItem in RadGridDefault.Items)
                {
                    CheckBox currentCheckbox = null;

                    if (dataItem != null)
                    {
                        currentCheckbox =  (CheckBox)dataItem["ClientCheckColumn"].FindControl("CheckBox1");
                    }

                    // currentCheckbox is used without a null check, so a row without CheckBox1
                    // throws here.
                    currentCheckbox.Checked = ((CheckBox)sender).Checked;

                }
            }

            /// <summary>
            /// Returns the CheckAll state from the first header that has one, or false when no
            /// header has it.
            /// </summary>
            public bool isAllChecked()
            {
                //Check if all is checked
                foreach (GridItem item in RadGridDefault.MasterTableView.GetItems(GridItemType.Header))
                {
                    GridHeaderItem dataItem = (GridHeaderItem)item;
                    CheckBox current = ((CheckBox)dataItem["ClientCheckColumn"].FindControl("CheckAll"));
                    if (current != null)
                    {
                        return current.Checked;
                    }
                }
                return false;
            }

            /// <summary>
            /// Saves checked rows one at a time and stops at the first PrimaryUser or validation
            /// failure. Rows saved before the failure stay saved. Nothing is saved unless the save
            /// type is Computer.
            /// </summary>
            public bool SaveSelected()
            {
                bool allSaved = true;

                foreach (GridDataItem dataItem in RadGridDefault.Items)
                {
                    CheckBox currentCheckbox = null;

                    if (dataItem != null)
                    {
                        currentCheckbox = (CheckBox)dataItem["ClientCheckColumn"].FindControl("CheckBox1");

                        if (currentCheckbox != null && currentCheckbox.Checked == true)
                        {
                            // With any other save type, checked rows are skipped without a message
                            // and allSaved stays true.
                            if (this.Savetype() == EnumSaveType.Computer)
                            {
                                string errorText = "";
                                //Identify value
                                var c = dataItem["Value"].Controls[1];

                                //Check If PrimaryUser
                                var metadataId = dataItem["Id"].Text;
                                var tmpMetadataItem = GetPackageMeta(metadataId);

                                // Same "&nbsp;" and PrimaryUser test as the single-row save, so
                                // the directory path runs only for a PrimaryUser row with no
                                // portal entry.
                                if (metadataId.Equals("&nbsp;") && dataItem["Variable"].Text.Equals("PrimaryUser"))
                                {
                                    RadTextBox textbox = c as RadTextBox;
                                    primaryUser = textbox.Text;

                                    //Validate user name
                                    if (ValidateUserName())
                                    {
                                        //Save to Computer
                                        var tmpVar = new ComputerVariable();
                                        if (string.IsNullOrEmpty(tmpVar.GetValue(computerId(), siteServer().ToString(), "PrimaryUser")))
                                            tmpVar.AddVariable(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);
                                        else
                                            tmpVar.UpdateValue(computerId(), siteCode().ToString(), siteServer().ToString(), "PrimaryUser", primaryUser);
                                    }
                                    else
                                    {
                                        this.gui.ShowNotification("Username specified for primary user cannot be validated.", GUI.RadAlertIconType.Warning, Page, null, null);
                                        allSaved = false;
                                        break;
                                    }
                                }
                                else if (SaveMetadataToComputer(tmpMetadataItem, this.computerId().ToString(), this.siteCode(), this.siteServer(), c, ref errorText))
                                {

                                }

                                // Only errorText is checked here. A save that throws leaves
                                // errorText empty, so it does not stop the loop.
                                if (errorText != string.Empty)
                                {
                                    this.gui.ShowNotification("Error saving Package Variable data. Variable '" + dataItem["Variable"].Text + "'. Error is " + errorText, GUI.RadAlertIconType.Error, Page, null, null);
                                    allSaved = false;
                                    break;
                                }
                                
                            }
                        }
                    }
                }

                // True when no checked row stopped the loop, which includes the case where no row
                // was checked at all.
                return allSaved;
            }

            #endregion
    }
}
