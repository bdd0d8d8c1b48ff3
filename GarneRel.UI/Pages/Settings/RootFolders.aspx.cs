/*
 * Settings dialog that shows, picks and stores the root folders and limiting collections kept
 * through FolderCollection. On the first request it fills three text boxes from stored names. The
 * browse handlers open a browse-folder window; some record in Session which setting asked, and
 * others name it in the query string. On each postback, the item the browse window left in Session
 * under "BrowseFolderResult" is routed to the matching setting and kept in ViewState. Save then
 * reads those ViewState keys and, for each one present, creates or updates the stored item of the
 * same setting.
 */
using GarneRel.Core.UI;
using static GarneRel.Core.GUI;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using System.Security.Principal;
using GarneRel.UI.Scripting;

namespace GarneRel.UI.Pages.Settings
{
    /// <summary>
    /// Dialog page whose picked folders live in ViewState between postbacks, so an unsaved choice
    /// is lost when the page is opened fresh.
    /// </summary>
    public class RootFolders : BaseDialog
    {
        /// <summary>
        /// Protected fields whose names match control IDs in the markup are assigned by ASP.NET
        /// when the page is built, so renaming one needs the markup ID changed too.
        /// </summary>
        protected RadCodeBlock RadCodeBlockRootFolders;
        protected System.Web.UI.WebControls.Label LabelFolder;
        protected System.Web.UI.WebControls.Label LabelOSImageRoot;
        protected RadTextBox RadTextBoxOSImageRootFolder;
        protected RadButton RadButtonOSImageRootFolder;
        protected HiddenField HiddenFieldOSDRoot;
        protected System.Web.UI.WebControls.Label LabelRootCols;
        protected System.Web.UI.WebControls.Label LabelDeviceLimitCol;
        protected RadTextBox RadTextBoxDeviceLimitingCollection;
        protected RadButton RadButtonBrowseDevLimit;
        protected HiddenField HiddenFieldDeviceLimitingCollectionID;
        protected System.Web.UI.WebControls.Label LabelUserLimitCol;
        protected RadTextBox RadTextBoxUserLimitingCollection;
        protected RadButton RadButtonUserLimitingCollection;
        protected HiddenField HiddenFieldUserLimitingCollectionID;
        protected RadButton ButtonSave; 
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Stored values are read only on the first request; on postbacks the text boxes keep
            // their posted values and only a new browse result changes them.
            if (Page.IsPostBack == false)
            {
                LoadData();
                Session["Category"] = "Settings";
            }
            else
            {
                //load results from the browse folder dialog 
                if (Session["BrowseFolderResult"] != null)
                {
                    // The "as" cast yields null when Session holds some other type, and the check
                    // below then skips routing.
                    BrowseFolderCollectionItem b = Session["BrowseFolderResult"] as BrowseFolderCollectionItem;
                    if (b != null)
                    {
                        // The caller string picks which setting receives the result; a value
                        // matching no case changes nothing. Session is not cleared here, so the
                        // same result is routed again on each later postback until it is replaced.
                        switch (Session["BrowseFolderCaller"].ToString())
                        {
                            case "DevLimit":
                                RadTextBoxDeviceLimitingCollection.Text = b.Name;
                                // The whole item is stored, not just the name, because Save needs
                                // FolderID and FolderType; any object kept in ViewState must be
                                // serializable.
                                this.ViewState["DeviceLimitCollection"] = b; 
                                break;
                            case "UserLimit":
                                RadTextBoxUserLimitingCollection.Text = b.Name;
                                this.ViewState["UserLimitCollection"] = b;
                                break;
                            case "OSImageFolder":
                                RadTextBoxOSImageRootFolder.Text = b.Name;
                                this.ViewState["OSImageRootFolder"] = b;
                                break;
                            // Package, application and maintenance-window roots have no text box
                            // among this page's fields, so only ViewState records the choice.
                            case "PackageFolder":
                                this.ViewState["PackageRootFolder"] = b;
                                break;
                            case "ApplicationFolder":
                                this.ViewState["ApplicationRootFolder"] = b;
                                break;
                            case "MWFolder":
                                this.ViewState["MWRootFolder"] = b;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each text box is filled with the name stored under its setting key. A failure is shown
        /// as a warning instead of failing the page, so boxes set before the failing call keep
        /// their values: if the device collection read throws, the OS image box is already filled
        /// and the user box stays as in the markup.
        /// </summary>
        private void LoadData()
        {
            //load existing settings from db
            try
            {
                RadTextBoxOSImageRootFolder.Text = FolderCollection.GetName("OSImageRootFolder");
                RadTextBoxDeviceLimitingCollection.Text = FolderCollection.GetName("DeviceLimitingCollection");
                RadTextBoxUserLimitingCollection.Text = FolderCollection.GetName("UserLimitingCollection");

            }
            catch (Exception ex)
            {
                string message = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(message, RadAlertIconType.Warning, this.Page);
            }
        }
        /// <summary>
        /// Six blocks follow one pattern, and only settings picked since the page was loaded are
        /// written. Blocks run in order with no rollback: if the OS image block throws, the package
        /// and application roots already written stay written, the maintenance-window and limiting
        /// collection blocks are skipped, and the warning replaces the success message.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.ViewState["PackageRootFolder"] != null)
                {
                    BrowseFolderCollectionItem b = this.ViewState["PackageRootFolder"] as BrowseFolderCollectionItem;

                    // GetItem returning null means no record exists under this setting name, so a
                    // new Folder item is added; otherwise the existing item gets the picked name,
                    // ID and type and is saved.
                    FolderCollectionItem f = FolderCollection.GetItem("PackageRootFolder");
                    if (f == null)
                    {
                        f = FolderCollection.AddNew("PackageRootFolder", FolderCollectionItem.ObjectType.Folder, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                if (this.ViewState["ApplicationRootFolder"] != null)
                {
                    FolderCollectionItem f = FolderCollection.GetItem("ApplicationRootFolder");

                    BrowseFolderCollectionItem b = this.ViewState["ApplicationRootFolder"] as BrowseFolderCollectionItem;

                    if (f == null)
                    {
                        f = FolderCollection.AddNew("ApplicationRootFolder", FolderCollectionItem.ObjectType.Folder, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                if (this.ViewState["OSImageRootFolder"] != null)
                {
                    FolderCollectionItem f = FolderCollection.GetItem("OSImageRootFolder");

                    BrowseFolderCollectionItem b = this.ViewState["OSImageRootFolder"] as BrowseFolderCollectionItem;

                    if (f == null)
                    {
                        f = FolderCollection.AddNew("OSImageRootFolder", FolderCollectionItem.ObjectType.Folder, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                // Stored under "MWRootFolder", the same key this page uses in ViewState and in
                // Session routing.
                if (this.ViewState["MWRootFolder"] != null)
                {
                    FolderCollectionItem f = FolderCollection.GetItem("MWRootFolder");

                    BrowseFolderCollectionItem b = this.ViewState["MWRootFolder"] as BrowseFolderCollectionItem;

                    if (f == null)
                    {
                        f = FolderCollection.AddNew("MWRootFolder", FolderCollectionItem.ObjectType.Folder, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                if (this.ViewState["DeviceLimitCollection"] != null)
                {
                    // The ViewState key "DeviceLimitCollection" differs from the stored setting
                    // name "DeviceLimitingCollection", as LoadData reads it, so renaming one does
                    // not rename the other.
                    FolderCollectionItem f = FolderCollection.GetItem("DeviceLimitingCollection");

                    BrowseFolderCollectionItem b = this.ViewState["DeviceLimitCollection"] as BrowseFolderCollectionItem;

                    if (f == null)
                    {
                        // Limiting collections are stored with ObjectType.Collection, while the
                        // root folders above use ObjectType.Folder.
                        f = FolderCollection.AddNew("DeviceLimitingCollection", FolderCollectionItem.ObjectType.Collection, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                if (this.ViewState["UserLimitCollection"] != null)
                {
                    // Same split as the device block: ViewState key "UserLimitCollection", stored
                    // name "UserLimitingCollection".
                    FolderCollectionItem f = FolderCollection.GetItem("UserLimitingCollection");

                    BrowseFolderCollectionItem b = this.ViewState["UserLimitCollection"] as BrowseFolderCollectionItem;

                    if (f == null)
                    {
                        f = FolderCollection.AddNew("UserLimitingCollection", FolderCollectionItem.ObjectType.Collection, b.Name, b.FolderID, b.FolderType);
                    }
                    else
                    {
                        f.Name = b.Name;
                        f.FolderID = b.FolderID;
                        f.FolderType = b.FolderType;
                        f.Save();
                    }
                }

                // Reached only when every block that ran finished without throwing.
                gui.ShowNotification("Settings saved!", RadAlertIconType.OK, this.Page);
            }
            catch (Exception ex)
            {
                string message = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(message, RadAlertIconType.Warning, this.Page);
            }
        }
        /// <summary>
        /// Opens the browser restricted to device collections and names the caller through the
        /// query string, not through Session; the window is 470 by 480.
        /// </summary>
        protected void RadButtonBrowseDevLimit_Click(object sender, EventArgs e)
        {
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=true&usercollections=false&callerid=devlimit", 470, 480, "Browse Device Limiting Collection", true, this.Page);
        }
        /// <summary>
        /// The caller is put in Session before the window opens, so the next postback routes the
        /// result to "PackageRootFolder". "OnClientClose" is also passed, which the two collection
        /// browsers do not pass.
        /// </summary>
        protected void RadButtonBrowsePackageRootFolder_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderCaller"] = "PackageFolder";
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=false", 470, 630, "Browse Package Root", true, "OnClientClose", this.Page);
        }
        /// <summary>
        /// Same as the package root handler, but routes the result to "ApplicationRootFolder".
        /// </summary>
        protected void RadButtonApplicationRootFolder_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderCaller"] = "ApplicationFolder";
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=false", 470, 630, "Browse Application Root", true, "OnClientClose", this.Page);
        }
        /// <summary>
        /// Mirror of the device collection browser, with only user collections enabled.
        /// </summary>
        protected void RadButtonUserLimitingCollection_Click(object sender, EventArgs e)
        {
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=false&usercollections=true&callerid=userlimit", 470, 480, "Browse User Limiting Collection", true, this.Page);
        }
        /// <summary>
        /// Unlike the package and application roots, this choice is also shown in
        /// RadTextBoxOSImageRootFolder when routed back.
        /// </summary>
        protected void RadButtonOSImageRootFolder_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderCaller"] = "OSImageFolder";
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=false&callid=osdrootfolder", 470, 630, "Browse OS Deployment Collection root folder", true, "OnClientClose", this.Page);
        }
        /// <summary>
        /// Routes the result to "MWRootFolder", which Save stores as a Folder item.
        /// </summary>
        protected void RadButtonMWRootFolder_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderCaller"] = "MWFolder";
            gui.OpenRadWindow(@"/dialogs/browsefolder.aspx?collections=false", 470, 630, "Browse Maintenance Window Root", true, "OnClientClose", this.Page);
        }
    }
}
