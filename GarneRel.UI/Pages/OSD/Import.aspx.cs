/*
 * Lets a user upload a semicolon-separated list of computers, checks each line, fills empty fields
 * from the page's selectors, and passes the rows through session state to a validation dialog. On
 * the first request it fills the site, collection, OU and MDT role selectors, and hides the OU and
 * role rows when MDT is off. ButtonImport_Click checks that a file was chosen. UploadFile saves it
 * to a temporary file, and ImportComputerFile reads it line by line through ValidateLineData and
 * GetDataRow. Both of those use SplitLine, so five-field lines work without MDT. The table is
 * stored in Session["ImportComputers"], and a startup script opens the validation window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

using Telerik.Web.UI;

using GarneRel;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.ConfigMgr.Query;
    using Settings = GarneRel.Core.Settings;
    /// <summary>
    /// Dialog page for bulk computer import; the protected fields are the controls declared in the
    /// page markup.
    /// </summary>
    public class Import : BaseDialog
    {
        protected RadCodeBlock RadCodeBlockImport;
        protected RadComboBox DropDownListSites;
        protected RadComboBox DrpDwnLstCollection;
        protected HtmlTableRow trRolesDesc;
        protected HtmlTableRow trRoles;
        protected RadListBox ListBoxRoles;
        protected RadListBox ListBoxSelectedRoles;
        protected HtmlTableRow trOUSep;
        protected HtmlTableRow trOUDesc;
        protected HtmlTableRow trOU;
        protected RadComboBox DrpDwnLstOU;
        protected RadNotification RadNotificationFormatPopup;
        protected RadAsyncUpload RadAsyncUploadImport;
        protected RadButton ButtonImport;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Controls are filled only on the first request, so the selections a user makes
            // survive postbacks and can be read later by GetDataRow.
            if(!this.IsPostBack)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Sites and collections are always loaded, while roles and OUs are loaded only when MDT is
        /// enabled, because the controls for them are hidden otherwise.
        /// </summary>
        private void LoadData()
        {
            PopulateSite();
            PopulateCollection();
            if (Core.Settings.MDT_Enabled)
            {
                PopulateRoles();
                PopulateOU();
            }
            else
                HideMDTStuff();
            SetNotificationText();
            Session["Category"] = "Computer";
        }

        private void HideMDTStuff()
        {
            trRolesDesc.Visible = false;
            trRoles.Visible = false;
            trOUSep.Visible = false;
            trOUDesc.Visible = false;
            trOU.Visible = false;
        }

        /// <summary>
        /// Picks the format help shown in the popup: seven fields when MDT is enabled, five
        /// otherwise, matching the two layouts SplitLine accepts.
        /// </summary>
        private void SetNotificationText()
        {
            string NMText1 = "<h4>Format for the data file is:</h4><br/>Computer Name;MAC Address;Organizational Unit;Site Code;Collection ID;MDTRoles (role1,role2,etc);Primary User<br/><br/><table><tr><td>Computer Name:</td><td>Mandatory field. Name of the computer.</td></tr><tr><td>MAC Address:</td><td>Mandatory field. Hex values in MAC Address must be separated either by '-' or ':'</td></tr><tr><td>Organizational Unit</td><td>Must be a name of a registered OU entry</td></tr><tr><td>Site Code:</td><td>Must be specified in data file or drop down list in order to create computers in ConfigMgr.</td></tr><tr><td>Collection ID:</td><td>If empty and not selected in the list, OSD Collection membership will not be created.</td></tr><tr><td>MDT Roles:</td><td>If specified, the selections in the list will be merged. Roles must be separated with colon.</td></tr><tr><td>Primary User:</td><td>Optional primary user in form of domain\\username.</td></tr></table><br/>Examples:<br/><br/>WSTST0303;AC:34:55:27:6A:E6;ComputerOU;S01;S0100011;SQL Server 2012 base,Visual Studio 2013 Core;mydomain\\myuser<br/>WSTST0303;AC:34:55:27:6A:E6;ComputersOU;;;SQL Server 2012 base,Visual Studio 2013 Core;";
            string NMText2 = "<b>Format for the data file is:</b><br/>Computer Name;MAC Address;Site Code;Collection ID;Primary User Name<br/><br/><table><tr><td>Computer Name:</td><td>Mandatory field. Name of the computer.</td></tr><tr><td>MAC Address:</td><td>Mandatory field. Values must be separated either by '-' or ':'</td></tr><tr><td>Site Code:</td><td>Must be specified in data file or by drop down list.</td></tr><tr><td>Collection ID:</td><td>Optional OSD Collection to add the computer.</td></tr><tr><td>Primary User:</td><td>Optional primary user name in form of domain\\username.</td></tr></table>";
            if (Core.Settings.MDT_Enabled)
                RadNotificationFormatPopup.Text = NMText1;
            else
                RadNotificationFormatPopup.Text = NMText2;
        }

        /// <summary>
        /// Binds sites by SiteCode and disables any site whose server is listed in
        /// DisabledSiteServers. If only one site comes back, the list holds the placeholder plus
        /// that site, so Count is 2 and the site is preselected.
        /// </summary>
        private void PopulateSite()
        {
            DropDownListSites.DataSource = Query.GetSites();
            DropDownListSites.DataValueField = "SiteCode";
            DropDownListSites.DataTextField = "SiteName";
            DropDownListSites.DataBind();

            foreach(RadComboBoxItem item in DropDownListSites.Items)
            {
                string SiteServer = Query.GetSiteServer(item.Value);
                if (Core.Settings.DisabledSiteServers.Contains(SiteServer))
                    item.Enabled = false;
            }

            // The placeholder has an empty value, so when nothing is picked GetDataRow's fallback
            // yields an empty site code.
            DropDownListSites.Items.Insert(0, new RadComboBoxItem("--select--", ""));
            if(DropDownListSites.Items.Count == 2)
                DropDownListSites.SelectedIndex = 1;
        }

        private void PopulateCollection()
        {
            // ConfigMgr 2012 and later lists the collections in the folder named by
            // OSDRootCollection, using SiteID as the value; older versions list the child
            // collections of that root collection by CollectionID.
            if(GlobalSettings.IsConfigMgr2012Plus())
            {
                int FolderId = Query.GetFolderID(Settings.OSDRootCollection, (int)Query.FolderType.SMS_Collection_Device);
                
                this.DrpDwnLstCollection.DataSource = Query.GetFolderCollections(FolderId);
                this.DrpDwnLstCollection.DataTextField = "CollectionName";
                this.DrpDwnLstCollection.DataValueField = "SiteID";
                this.DrpDwnLstCollection.DataBind();
            }
            else
            {
                this.DrpDwnLstCollection.DataSource = Query.GetChildCollections(Settings.OSDRootCollection);
                this.DrpDwnLstCollection.DataValueField = "CollectionID";
                this.DrpDwnLstCollection.DataTextField = "Name";
                this.DrpDwnLstCollection.DataBind();
            }
            // An empty-valued placeholder means that a missing collection in both the file and the
            // list leaves CollectionID empty.
            this.DrpDwnLstCollection.Items.Insert(0, new RadComboBoxItem("--select--", ""));
            //Check if there are no other collections than the "--select--". In that case, select the only collection
            if (this.DrpDwnLstCollection.Items.Count == 2)
                this.DrpDwnLstCollection.SelectedIndex = 1;
        }

        /// <summary>
        /// Fills the role list either from a per-user cached table or by filtering all MDT roles
        /// down to those the current user may use.
        /// </summary>
        private void PopulateRoles()
        {
            DataTable Roles = null;

            //Check if user is authorized and if list is cached.
            object CachedRoles = Core.Caching.GetCustom("MDTRoles", Page.User.Identity.Name);
            if (CachedRoles != null)
            {
                // A cached table is bound as is, without any permission filtering.
                Roles = CachedRoles as DataTable;
            }
            else
            {
                //Make a selection of the list if user has no system administrative access.
                SystemClassItem clsItem = null;
                Dictionary<int, string> dicSecurityGroups = null;
                dicSecurityGroups = GarneRel.Core.GlobalSettings.UserSecurityGroups();
                clsItem = GarneRel.Core.DAL.SystemClass.GetItem("mdtroles");

                // System admins and users with view permission on the "mdtroles" class see every
                // role; other users see only the roles granted to them or the roles they own.
                bool IsAdmin = this.IsSystemAdmin;
                bool HasPermission = HasClassPermission(clsItem.Id, Core.Security.PermissionType.view);

                //Start logging
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.MDTRole, "Getting MDT Roles.", GarneRel.Core.LogLevel.Debug);
                //Get MDT roles
                Roles = GarneRel.MDT.Query.GetRoles();
                //Write log
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.MDTRole, "Got " + Roles.Rows.Count.ToString() + " MDT Roles.", GarneRel.Core.LogLevel.Debug);
                
                //Get owner roles
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.MDTRole, "Getting MDT Role owners.", GarneRel.Core.LogLevel.Debug);
                DataTable dtOwnerRoles = GarneRel.MDT.UserToRole.GetOwnerRoles(Page.User.Identity.Name);

                //Create new computers roles table to store roles
                DataView dataView = new DataView(Roles);
                // Selection is a sorted copy taken before Roles is emptied, so the loop reads the
                // full list while Roles is refilled with only the permitted rows, in Role order.
                dataView.Sort = "Role";
                DataTable Selection = dataView.ToTable();
                Roles.Columns.Add("Owner");
                Roles.Rows.Clear();

                //Insert Role item only if user is owner of the Role
                var ownerRoles = dtOwnerRoles.AsEnumerable();

                Stopwatch t = new Stopwatch(); //Log for time measurement
                t.Start();
                foreach (DataRow dr in Selection.Rows)
                {
                    int itemID = int.Parse(dr["ID"].ToString());
                    // A role is kept if any one of these holds: admin or class permission, the
                    // role ID is in the user's MDT roles, or an owner row has a matching RoleID,
                    // compared as text.
                    if ((IsAdmin || HasPermission) || GlobalSettings.UserMDTRoles().Contains(itemID) || ownerRoles.Any(ro => ro["RoleID"].ToString() == itemID.ToString()))
                    {
                        DataRow newdr = Roles.NewRow();
                        newdr["ID"] = dr["ID"];
                        newdr["Role"] = dr["Role"];

                        Roles.Rows.Add(newdr);
                    }
                }
                Roles.AcceptChanges();
                t.Stop();
                long ms = t.ElapsedMilliseconds;
            }

            //Bind the MDT roles to the listbox
            ListBoxRoles.Items.Clear();
            // Values are role IDs and texts are role names; GetDataRow later merges the texts of
            // ListBoxSelectedRoles, not these IDs.
            ListBoxRoles.DataSource = Roles;
            ListBoxRoles.DataValueField = "ID";
            ListBoxRoles.DataTextField = "Role";
            ListBoxRoles.DataBind();
        }

        /// <summary>
        /// Binds OUs by Id with an empty placeholder; GetDataRow uses the selected value when a
        /// line has no OU.
        /// </summary>
        private void PopulateOU()
        {
            this.DrpDwnLstOU.DataSource = Core.DAL.OrganizationalUnits.GetAll();
            this.DrpDwnLstOU.DataValueField = "Id";
            this.DrpDwnLstOU.DataTextField = "Name";
            this.DrpDwnLstOU.DataBind();
            this.DrpDwnLstOU.Items.Insert(0, new RadComboBoxItem("--select--", ""));
        }


        #region -=File Import=-

        /// <summary>
        /// Saves only the first uploaded file to a temporary path and imports it. Errors from
        /// saving are shown as a warning, while ImportComputerFile reports its own errors.
        /// </summary>
        private void UploadFile()
        {
            // GetTempFileName creates an empty file with a unique name, which SaveAs then
            // overwrites.
            string fileName = Path.GetTempFileName().ToString();
            try
            {
                //Save as temporary file.
                RadAsyncUploadImport.UploadedFiles[0].SaveAs(fileName);
                //Import computers from file
                ImportComputerFile(fileName);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message,
                        Core.GUI.RadAlertIconType.Warning,
                        this.Page, null, null);
            }
        }        

        /// <summary>
        /// Builds a seven-column table from the file, one row per non-blank line, stores it in
        /// session and opens the validation dialog. The first line error is shown as a warning and
        /// nothing is stored.
        /// </summary>
        private void ImportComputerFile(string filePath)
        {
            StreamReader file = new StreamReader(filePath);
            try
            {
                DataTable Computers = new DataTable();
                Computers.Columns.Add("ComputerName");
                Computers.Columns.Add("MACAddress");
                Computers.Columns.Add("OU");
                Computers.Columns.Add("Roles");
                Computers.Columns.Add("SiteCode");
                Computers.Columns.Add("CollectionID");
                Computers.Columns.Add("PrimaryUser");

                string Line = "";
                int i = 0;

                // Peek returns -1 at the end of the stream, so the loop reads every line,
                // including a last line without a newline.
                while (file.Peek() >= 0)
                {
                    Line = file.ReadLine();
                    // Blank lines are skipped, but i still advances, so error line numbers match
                    // the file's own line numbers.
                    if (Line != "")
                    {
                        // Validation runs before GetDataRow because GetDataRow indexes fields 0 to
                        // 6 without checking the count.
                        ValidateLineData(i, Line);
                        Computers.Rows.Add(GetDataRow(Computers, Line));
                    }
                    i++;
                }

                //Maximum rows = 25
                int maxRows = 25;
                // i counts every line read, including blank ones, so 20 computers plus 6 blank
                // lines gives 26 and is rejected. The limit is checked only after all lines have
                // passed validation.
                if (i > maxRows)
                {
                    gui.ShowNotification("The maximum amount of importable computers at the same time are " + maxRows + ". Please limit the number of computers per file to below that amount.", Core.GUI.RadAlertIconType.Warning, this.Page, null, null);
                    return; //Exit sub
                }

                Computers.AcceptChanges();
                // Hands the table to ImportValidate, which reads, extends and imports this same
                // session entry.
                HttpContext.Current.Session["ImportComputers"] = Computers;

                //Show dialog
                VisibleDuringInit = true;
                // The client function runs after the page's client framework has loaded, which
                // opens the validation window.
                string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadwindowImportValidate);</script>";
                Page.ClientScript.RegisterStartupScript(this.GetType(), "showRadwindowImportValidate", script);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message,
                        Core.GUI.RadAlertIconType.Warning,
                        Page, null, null);
            }
            finally
            {
                // Runs in finally so the reader is released on success, on a validation error and
                // on the early return for too many rows.
                file.Close();
                file.Dispose();
            }
        }

        private void ValidateLineData(int lineNum, string lineData)
        {
            // An upper bound of 6 means exactly seven fields; any other count throws before the
            // fields below are indexed.
            string[] item = SplitLine(lineData);
            //Test if we have correct set of data, else undo and confirm.
            if (item.GetUpperBound(0) != 6)
                ThrowException(lineNum, "Invalid number of data columns!");

            string ComputerName = item[0].Trim();                      //Computer name
            string MACAddress = item[1].Trim();                        //MAC Address
            string OUName = item[2].Trim();                            //Organizational Unit
            string SiteCode = item[3].Trim();                          //Site Code
            string CollectionID = item[4].Trim();                      //Collection ID
            string MDTRoles = item[5].Trim();                          //MDT roles
            string PrimaryUser = item[6].Trim();                        //Primary user name

            // Checks run in order and the first failure throws, so only one error per file is
            // reported.
            if (ComputerName == "")
            {
                ThrowException(lineNum, "The computername is missing!");
            }

            if (MACAddress == "")
            {
                ThrowException(lineNum, "The MAC Address is missing!");
            }

            // IsMatch succeeds if six two-digit hex pairs joined by ':' or '-' appear anywhere in
            // the value, for example "AC:34:55:27:6A:E6" or "ac-34-55-27-6a-e6".
            if (!Regex.IsMatch(MACAddress.Trim(), "([0-9a-fA-F]{2}[:-]){5}([0-9a-fA-F]{2})", RegexOptions.IgnoreCase))
            {
                ThrowException(lineNum, "The MAC Address has an invalid format!");
            }
        }

        private string[] SplitLine(string lineData)
        {
            string[] item = lineData.Split(";".ToCharArray());
            if (!Core.Settings.MDT_Enabled && item.Length == 5)
                item = new string[] { item[0], item[1], "", item[2], item[3], "", item[4] };
            return item;
        }

        private void ThrowException(int lineNum, string description)
        {
            string finalMessage = description;
            if (lineNum > 0) finalMessage = "Error in line " + (lineNum + 1).ToString() + ": " + description;
            throw new Exception(finalMessage + "\n\nPlease correct the error and validate your data file again...");
        }

        /// <summary>
        /// Creates a row for dt without adding it; the caller adds it. Empty OU, site and
        /// collection fields take the values selected on the page.
        /// </summary>
        private DataRow GetDataRow(DataTable dt, string lineData)
        {
            //Get the field data from line
            string[] item = SplitLine(lineData);

            string ComputerName = item[0].Trim();                      //Computer name
            string MACAddress = item[1].Trim();                        //MAC Address
            string OUName = item[2].Trim();                            //Organizational Unit
            string SiteCode = item[3].Trim();                          //Site Code
            string CollectionID = item[4].Trim();                      //Collection ID
            string MDTRoles = item[5].Trim();                          //MDT roles
            string PrimaryUser = item[6].Trim();                        //Primary user name

            if (OUName == "") OUName = this.DrpDwnLstOU.SelectedValue;
            if (SiteCode == "") SiteCode = this.DropDownListSites.SelectedValue;
            if (CollectionID == "") CollectionID = this.DrpDwnLstCollection.SelectedValue;

            //Parse additional roles from list and add to primary roles.
            string MDTRolesStr = MDTRoles.Replace(",", ";");
            // Merges selected roles without duplicates, ignoring case. For example, file roles
            // "A,B" and selected roles "b" and "C" give "A;B", then "b" is skipped, then the
            // result is "A;B;C".
            foreach (RadListBoxItem role in this.ListBoxSelectedRoles.Items)
            {
                if (role.Text != string.Empty)
                {
                    // Wrapping both sides in ';' matches whole role names only, so a selected
                    // "SQL" does not match an existing "SQL Server".
                    if (!(";" + MDTRolesStr.ToLower() + ";").Contains(";" + role.Text.ToLower() + ";"))
                    {
                        if (MDTRolesStr != "") MDTRolesStr += ";";
                        MDTRolesStr += role.Text.ToString();
                    }
                }
            }

            //Initiate a new row for later import
            DataRow newrow = dt.NewRow();

            newrow["ComputerName"] = ComputerName;                            //Computer name
            newrow["MACAddress"] = MACAddress;                                //MAC Address
            newrow["OU"] = OUName;                                            //Organizational Unit
            newrow["Roles"] = MDTRolesStr;                                    //MDT roles
            newrow["SiteCode"] = SiteCode;                                    //Site Code
            newrow["CollectionID"] = CollectionID;                            //Collection ID
            newrow["PrimaryUser"] = PrimaryUser;                              //Primary user name

            return newrow;
        }

        #endregion

        /// <summary>
        /// Stops with a notice when no file is uploaded or its name is empty; otherwise starts the
        /// import.
        /// </summary>
        protected void ButtonImport_Click(object sender, EventArgs e)
        {
            if (RadAsyncUploadImport.UploadedFiles.Count == 0 || RadAsyncUploadImport.UploadedFiles[0].FileName == "")
            {
                gui.ShowNotification("No file selected!",
                        Core.GUI.RadAlertIconType.Warning,
                        this.Page, null, null);
            }
            else
                UploadFile();
        }
    }
}
