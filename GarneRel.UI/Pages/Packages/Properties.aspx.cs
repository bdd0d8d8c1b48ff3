/*
 * Runs a tabbed properties dialog that edits an existing package or, when no id is given, creates
 * a new task sequence. Page_Load reads the "id" query string into the static packageId and
 * registers two RadWindows with the master page's window manager. On first load it adds four tabs,
 * and RadMultiPageSupport_PageViewCreated fills each tab's page view with a user control named
 * after the view ID. On save, the saver methods find that view with GetUserControlPage, then find
 * its inner controls by ID, so view IDs, .ascx file names and inner control IDs must stay in step.
 * Because packageId is static, one value is shared by every instance of the page in the process,
 * and each load overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.ConfigMgr;
using GarneRel.Core.DAL.SoftwareOrder;

namespace GarneRel.UI.Pages.Packages
{
    public partial class Properties : GarneRel.Core.UI.BaseDialog
    {
        /// <summary>
        /// Zero means "create a new task sequence"; any other value is the software item id edited
        /// by the save methods.
        /// </summary>
        protected static int packageId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // __EVENTARGUMENT is the standard ASP.NET postback argument; the value "refresh"
                // sends a postback into LoadData.
                string postBackValue = Request["__EVENTARGUMENT"];

                // TryParse writes 0 when "id" is missing or not a number, so such requests fall
                // into new-package mode.
                int.TryParse(Request.QueryString["id"], out packageId);

                // Runs on every request, postbacks included, so the dynamically created windows
                // are added again each time.
                LoadRadWindowControl();

                // LoadData checks IsPostBack again itself, so on a "refresh" postback it is
                // entered but adds no tabs.
                if (!IsPostBack || postBackValue == "refresh")
                {
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                // Any exception during load is shown to the user as an error notification and not
                // rethrown.
                this.gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        private void LoadData()
        {
            if (!Page.IsPostBack)
            {
                // Returning the result of the client-side RadClose lets that script cancel the
                // button's postback by returning false.
                RadButtonClose.Attributes["onclick"] = String.Format("return RadClose();");

                // The first argument becomes the page view ID, which is also the .ascx file name
                // and the key GetUserControlPage searches for. The second argument is only the
                // visible tab text.
                AddTab("General", "General");
                AddTab("Categories", "Categories");
                AddTab("MetaData", "Package Variables");
                AddTab("SoftwareOrder", "Software Order");

                // Only new packages get this header; existing ones keep the dialog's default
                // title.
                if(packageId == 0)
                    base.HeaderTitle = "New Task Sequence";
            }
        }

        /// <summary>
        /// Adds one tab and one page view per call, so tabs and views stay paired in the same
        /// order.
        /// </summary>
        private void AddTab(string pageName, string tabTitle)
        {
            RadTab tab = new RadTab();

            tab.Text = tabTitle;

            RadTabStripProperties.Tabs.Add(tab);

            RadPageView page = new RadPageView();

            page.ID = pageName;

            RadMultiPageSupport.PageViews.Add(page);
        }

        /// <summary>
        /// Fires for each page view the multipage creates, so the user control is attached again on
        /// postbacks and its inner controls exist when the save handlers look them up.
        /// </summary>
        protected void RadMultiPageSupport_PageViewCreated(object sender, RadMultiPageEventArgs e)
        {
            try
            {
                string userControlName = e.PageView.ID + ".ascx";

                // Written before LoadControl, so anything reading PackagePropertyID while the
                // control loads sees this request's id.
                Session["PackagePropertyID"] = packageId.ToString();

                // For example, the view "MetaData" loads
                // ~/Controls/Package_Properties/MetaData.ascx.
                UserControl ctrl = (UserControl)Page.LoadControl("~/Controls/Package_Properties/" + userControlName);

                // The savers do not search for this ID; they take Controls[0], which relies on the
                // user control being the view's first child.
                ctrl.ID = e.PageView.ID + "_userControl";

                // If loading fails, the exception is swallowed and the view stays without the
                // control.
                e.PageView.Controls.Add(ctrl);
            }
            catch (Exception)
            {
            }
        }

        private void LoadRadWindowControl()
        {
            // If the master page has no control with this ID, no windows are registered.
            RadWindowManager windowMgr = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global_Dialog");

            if (windowMgr != null)
            {
                RadWindow window1 = new RadWindow();
                window1.ID = "radWindowNewMetaData";
                window1.Width = new System.Web.UI.WebControls.Unit("550px");
                window1.Height = new System.Web.UI.WebControls.Unit("520px");
                window1.Title = "Package Variables";
                window1.Modal = true;
                window1.Behaviors = WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Reload;
                window1.EnableShadow = true;
                window1.EnableTheming = true;
                window1.ShowContentDuringLoad = true;
                window1.VisibleStatusbar = false;
                // Only the package-variables window names a client-side close handler; the AD
                // container window has none.
                window1.OnClientClose = "OnClientClose";
                windowMgr.Windows.Add(window1);

                RadWindow window2 = new RadWindow();
                window2.ID = "radWindowChangeADContainer";
                window2.Width = new System.Web.UI.WebControls.Unit("400px");
                window2.Height = new System.Web.UI.WebControls.Unit("250px");
                window2.Title = "Change AD Container";
                window2.Modal = true;
                window2.Behaviors = WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Reload;
                window2.EnableShadow = true;
                window2.EnableTheming = true;
                window2.ShowContentDuringLoad = true;
                window2.VisibleStatusbar = false;
                windowMgr.Windows.Add(window2);
            }
        }

        /// <summary>
        /// For an existing package, the three savers run in turn and the window then closes, even
        /// if one of them showed an error and returned early. Each saver loads its own copy of the
        /// item before saving.
        /// </summary>
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            if (packageId != 0)
            {
                SaveGeneral(packageId);
                SaveCategoryAndOSType(packageId);
                SaveSoftwareOrderProperties(packageId);
                GUI.CloseRadWindow(this.Page);
            }
            else
                CreateTaskSequence();
        }

        /// <summary>
        /// Case-insensitive linear search of the page views by ID; returns null when none matches.
        /// </summary>
        private RadPageView GetUserControlPage(string requestedPage)
        {
            RadPageView userControlPage = null;

            RadPageViewCollection pageViews = RadMultiPageSupport.PageViews;

            foreach (RadPageView pageView in pageViews)
            {
                if (pageView.ID.ToLower() == requestedPage.ToLower())
                {
                    userControlPage = pageView;
                    break;
                }
            }

            return userControlPage;
        }

        /// <summary>
        /// Creates the task sequence, then its software record, then applies the category and
        /// software-order settings. A name clash or an empty ID after saving re-enables the buttons
        /// and stops.
        /// </summary>
        private void CreateTaskSequence()
        {
            SoftwareItem item;

            bool _duplicate = false;

            bool success = true;

            this.RadButtonSave.Enabled = false;
            this.RadButtonClose.Enabled = false;

            // With a secondary total of 2 and a value of 1, the progress display shows the
            // operation as half done.
            RadProgressContext progress = RadProgressContext.Current;

            progress.SecondaryTotal = 2;

            progress.SecondaryValue = 1;

            progress.CurrentOperationText = String.Format("... This may take up to a minute to complete");

            RadPageView general = GetUserControlPage("General");

            if (general == null)
                return;

            // Controls[0] is the user control added in RadMultiPageSupport_PageViewCreated; "as"
            // yields null if it has another type, and the null check below then skips all work.
            GarneRel.UI.Controls.Package_Properties.General generalPage = general.Controls[0] as Controls.Package_Properties.General;

            RadPageView softwareorder = GetUserControlPage("SoftwareOrder");

            if (softwareorder == null)
                return;

            GarneRel.UI.Controls.Package_Properties.SoftwareOrder softwareorderPage = softwareorder.Controls[0] as GarneRel.UI.Controls.Package_Properties.SoftwareOrder;


            if (generalPage != null && softwareorderPage != null)
            {
                RadTextBox radTextBoxDescription = generalPage.FindControl("RadTextBoxPackageDescription") as RadTextBox;
                CheckBox checkboxSystemManager = generalPage.FindControl("UCDEnabled") as CheckBox;
                RadTextBox radTextBoxName = generalPage.FindControl("RadTextBoxName") as RadTextBox;
                RadTextBox radTextBoxOwner = generalPage.FindControl("RadTextBoxOwner") as RadTextBox;
                RadTextBox radTextBoxLicensePrice = softwareorderPage.FindControl("RadTextBoxLicensePrice") as RadTextBox;
                CheckBox checkboxEnableSO = softwareorderPage.FindControl("CheckBoxEnableSO") as CheckBox;

                string packageName = radTextBoxName.Text;

                // The name is checked against existing software items before anything is created.
                SoftwareItem existingItem = Software.GetItem(packageName);

                // Stays 0 when software ordering is unchecked, so for example the text "abc" is
                // accepted and stored as price 0.
                int licensePrice = 0;

                if (checkboxEnableSO.Checked)
                {
                    if (!int.TryParse(radTextBoxLicensePrice.Text, out licensePrice))
                    {
                        this.gui.ShowNotification("The format of the value entered for 'Price per licence' is invalid.", GUI.RadAlertIconType.Error, this.Page);
                        return;
                    }
                }
                
                if (existingItem != null)
                {
                    this.gui.ShowNotification("A package with that name already exists.", GUI.RadAlertIconType.Error, this.Page);
                    success = false;

                    this.RadButtonClose.Enabled = true;
                    this.RadButtonSave.Enabled = true;

                    return;
                }

                // Built from the typed name, a description of "Created by " plus the product name,
                // and a fixed third argument.
                GarneRel.Core.TaskSequence taskSequence = new GarneRel.Core.TaskSequence(packageName, "Created by " + GlobalSettings.ProductName(), "TS Packages");
                taskSequence.logUser = this.Page.User.Identity.Name;

                taskSequence.Save();

                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.System, "Clear list of cached packages", LogLevel.Debug);

                // Cached package entries are dropped right after the save and before the software
                // record is looked up.
                GarneRel.Core.Caching.RemoveAll(Caching.OBJECT_TYPE.Packages);

                byte _swType = (byte)Core.DAL.Software.SoftwareType.TaskSequence;
                
                // This lookup runs before the ID check below, so it also runs when the ID is
                // empty.
                item = Software.GetItemByPackageID(taskSequence.ID);

                // An empty ID after Save is treated as a failed creation.
                if (String.IsNullOrEmpty(taskSequence.ID))
                {
                    this.gui.ShowNotification("An error occurred while creating the task sequence. Please review the Events.", GUI.RadAlertIconType.Error, this.Page);
                    success = false;

                    this.RadButtonClose.Enabled = true;
                    this.RadButtonSave.Enabled = true;

                    return;
                }
                else if (item == null)
                {
                    // Creates the software record with type TaskSequence, the new package ID, the
                    // name, the description and the validated price.
                    item = Software.AddNew(_swType, taskSequence.ID, packageName, radTextBoxDescription.Text, licensePrice);
                }
                else
                {
                    // If a record already exists for this package ID, its description, owner,
                    // categories and order settings are left unchanged. success stays true, so the
                    // window still closes.
                    _duplicate = true;
                    GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.System, "Package already registered in database", LogLevel.Information);
                }

                taskSequence = null;

                if (!_duplicate)
                {
                    item.Description = radTextBoxDescription.Text;
                    item.Price = licensePrice;
                    // An empty owner box falls back to the current user's name.
                    item.Owner = radTextBoxOwner.Text == "" ? this.Page.User.Identity.Name : radTextBoxOwner.Text;
                    item.LogUser = this.Page.User.Identity.Name;

                    item.Save();

                    // The link tables are keyed by the software item's numeric Id, not by the task
                    // sequence's string ID.
                    SaveCategoryAndOSType(item.Id);
                    // This method parses the price again and reloads the item, so it sets Price a
                    // second time, this time from the box text whatever the checkbox state.
                    SaveSoftwareOrderProperties(item.Id);

                    success = true;

                }
            }

            if (success)
            {
                GUI.CloseRadWindow(this.Page);
            }
            else
            {
                this.RadButtonClose.Enabled = true;
                this.RadButtonSave.Enabled = true;
            }
        }


        /// <summary>
        /// Updates only the description and owner of the item with the given id from the General
        /// tab. It returns without a message if the tab or the control is missing.
        /// </summary>
        private void SaveGeneral(int swItemId)
        {
            RadPageView general = GetUserControlPage("General");

            if (general == null)
                return;

            GarneRel.UI.Controls.Package_Properties.General generalPage = general.Controls[0] as Controls.Package_Properties.General;

            if (generalPage != null)
            {
                RadTextBox radTextBoxDescription = generalPage.FindControl("RadTextBoxPackageDescription") as RadTextBox;
                RadTextBox radTextBoxOwner = generalPage.FindControl("RadTextBoxOwner") as RadTextBox;


                SoftwareItem item = Software.GetItem(swItemId);

                if (item == null)
                {
                    this.gui.ShowNotification("The software package with id swItemId could not be loaded.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }

                item.Description = radTextBoxDescription.Text;
                // Same owner fallback as in creation: an empty box stores the current user's name.
                item.Owner = radTextBoxOwner.Text == "" ? this.Page.User.Identity.Name : radTextBoxOwner.Text;

                item.LogUser = this.Page.User.Identity.Name;

                item.Save();
            }
        }

        /// <summary>
        /// Syncs category and OS links from two pairs of source/destination list boxes. Each value
        /// in a source list has its link deleted if it exists, and each value in a destination list
        /// gets a link added if missing. Values in neither list are untouched. Example: source {3},
        /// destination {1,5}, existing links {1,3} gives links {1,5}.
        /// </summary>
        private void SaveCategoryAndOSType(int swItemId)
        {
            RadPageView ui = GetUserControlPage("Categories");

            if (ui == null)
                return;

            GarneRel.UI.Controls.Package_Properties.Categories categoriesPage = ui.Controls[0] as Controls.Package_Properties.Categories;

            if (categoriesPage != null)
            {
                RadListBox radListBoxSourceCategories = categoriesPage.FindControl("RadListBoxSourceCategories") as RadListBox;
                RadListBox radListBoxDestinationCategories = categoriesPage.FindControl("RadListBoxDestinationCategories") as RadListBox;

                RadListBox radListBoxSourceOS = categoriesPage.FindControl("RadListBoxSourceOS") as RadListBox;
                RadListBox radListBoxDestinationOS = categoriesPage.FindControl("RadListBoxDestinationOS") as RadListBox;


                // Values are parsed with int.Parse, so a non-numeric item value throws a
                // FormatException partway through the sync.
                foreach (RadListBoxItem _item in radListBoxSourceCategories.Items)
                {
                    int categoryId = int.Parse(_item.Value);

                    SoftwareToCategoryItem existingItem = SoftwareToCategory.GetItem(swItemId, categoryId);

                    if (existingItem != null)
                        existingItem.Delete();
                }

                foreach (RadListBoxItem _item in radListBoxDestinationCategories.Items)
                {
                    int categoryId = int.Parse(_item.Value);

                    SoftwareToCategoryItem existingItem = SoftwareToCategory.GetItem(swItemId, categoryId);

                    if (existingItem == null)
                        SoftwareToCategory.AddNew(swItemId, categoryId);
                }

                // The OS lists follow the same delete-then-add rule as the categories, keyed by OS
                // id.
                foreach (RadListBoxItem _item in radListBoxSourceOS.Items)
                {
                    int osId = int.Parse(_item.Value);

                    SoftwareToOperatingSystemItem existingItem = SoftwareToOperatingSystem.GetItem(swItemId, osId);

                    if (existingItem != null)
                        existingItem.Delete();
                }

                foreach (RadListBoxItem _item in radListBoxDestinationOS.Items)
                {
                    int osId = int.Parse(_item.Value);

                    SoftwareToOperatingSystemItem existingItem = SoftwareToOperatingSystem.GetItem(swItemId, osId);

                    if (existingItem == null)
                        SoftwareToOperatingSystem.AddNew(swItemId, osId);
                }
            }
        }


        /// <summary>
        /// Writes price, ordering flag, approval method and the ordered approver list for one
        /// software item, then saves the item once.
        /// </summary>
        private void SaveSoftwareOrderProperties(int swItemId)
        {
            RadPageView softwareorder = GetUserControlPage("SoftwareOrder");

            if (softwareorder == null)
                return;

            GarneRel.UI.Controls.Package_Properties.SoftwareOrder softwareorderPage = softwareorder.Controls[0] as GarneRel.UI.Controls.Package_Properties.SoftwareOrder;

            if (softwareorderPage != null)
            {
                CheckBox checkboxSoftwareOrder = softwareorderPage.FindControl("CheckBoxEnableSO") as CheckBox;
                CheckBox checkBoxApprovalMethod = softwareorderPage.FindControl("CheckBoxEnableApprovers") as CheckBox;
                CheckBox enableReorder = softwareorderPage.FindControl("CheckBoxAllowreorder") as CheckBox;
                RadioButtonList radioButtonListApprovalMethod = softwareorderPage.FindControl("RadioButtonListApprovalMethod") as RadioButtonList;
                RadTextBox radTextBoxAccount = softwareorderPage.FindControl("RadTextBoxAccount") as RadTextBox;
                RadTextBox radTextBoxLicensePrice = softwareorderPage.FindControl("RadTextBoxLicensePrice") as RadTextBox;
                RadListBox radListBoxApprovers = softwareorderPage.FindControl("RadListBoxApprovers") as RadListBox;

                int licensePrice;

                // The price is parsed here whether or not ordering is enabled, so a blank or
                // non-numeric box stops this method before anything is saved.
                if (!int.TryParse(radTextBoxLicensePrice.Text, out licensePrice))
                {
                    this.gui.ShowNotification("The format of the value entered for 'Price per licence' is invalid.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }

                SoftwareItem item = Software.GetItem(swItemId);

                if (item == null)
                {
                    this.gui.ShowNotification("The software package with id swItemId could not be loaded.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }

                item.Price = licensePrice; 
                item.SoftwareOrder = checkboxSoftwareOrder.Checked; 
                
                // Approvers are only rewritten when approval is enabled.
                if (checkBoxApprovalMethod.Checked)
                {
                    // Allowing reorder selects ApproverRequiredButReorderWithNoApprove; otherwise ApproverRequired is used.
                    if (enableReorder.Checked) { item.ApprovalMethod = (byte)ApprovalMethod.ApproverRequiredButReorderWithNoApprove; }
                    else { item.ApprovalMethod = (byte)ApprovalMethod.ApproverRequired; }

                    // Maps approver Id to its 1-based position in the list box. Dictionary.Add
                    // throws an ArgumentException if the same approver Id comes up twice.
                    Dictionary<int, int> freshList = new Dictionary<int, int>();

                    // Incremented before use, so the first listed approver gets position 1.
                    int userCount = 0;

                    foreach (RadListBoxItem item_test in radListBoxApprovers.Items)
                    {
                        userCount++;

                        // Text containing "@" is split at its first "@": "abc@xyz" gives the code
                        // "abc" and the suffix "xyz".
                        if (item_test.Text.Contains("@"))
                        {
                            string processCode = item_test.Text.Substring(0, item_test.Text.IndexOf("@"));
                            string suffix = item_test.Text.Substring(item_test.Text.IndexOf("@") + 1);

                            // The code and the suffix are checked in separate queries. The
                            // approver used is then found by the item's Value as full name, and
                            // indexing [0] needs at least one match.
                            if ((Approver.GetItemsByField(ApproverItem.Field.Username, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, processCode).Count > 0) &&
                                (Approver.GetItemsByField(ApproverItem.Field.Domain, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, suffix).Count > 0))
                            {
                                 IList<ApproverItem> existingProcessor = Approver.GetItemsByField(ApproverItem.Field.FullName, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, item_test.Value);
                                    freshList.Add(existingProcessor[0].Id, userCount);
                            }
                            else
                            {
                                // No match on both code and suffix creates a new approver from the
                                // code, the item's Value and the suffix.
                                ApproverItem approver = Approver.AddNew(processCode, item_test.Value, suffix);
                                freshList.Add(approver.Id, userCount);
                            }

                        }
                        else
                        {
                            // Text without "@" is matched by full name using the item's Value; if
                            // there is no match, an approver is created with the Value as its
                            // first two arguments and an empty third.
                            if (Approver.GetItemsByField(ApproverItem.Field.FullName, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, item_test.Value).Count == 0)
                            {
                                ApproverItem approver = Approver.AddNew(item_test.Value, item_test.Value, String.Empty);
                                freshList.Add(approver.Id, userCount);
                            }
                            else
                            {
                                IList<ApproverItem> existingProcessor = Approver.GetItemsByField(ApproverItem.Field.FullName, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, item_test.Value);
                                freshList.Add(existingProcessor[0].Id, userCount);
                            }
                        }
                    }

                    // Every approver resolved above already has its Id. All existing links for
                    // this software are then deleted and rebuilt from freshList, so the list box
                    // order replaces the old order.
                    IList<SoftwareApproverItem> list = SoftwareApprover.GetItemsByField(SoftwareApproverItem.Field.SoftwareId, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, swItemId);

                    foreach (SoftwareApproverItem sw in list)
                    {
                        sw.Delete();
                    }

                    // Each link's position comes from the dictionary value, so the order in which
                    // the dictionary is enumerated does not affect the stored positions.
                    foreach (KeyValuePair<int, int> item_insert in freshList)
                    {
                        SoftwareApprover.AddNew(swItemId, item_insert.Key, item_insert.Value);
                    }

       
                    
                }
                else
                {
                    // With approval disabled, only the method changes; existing SoftwareApprover
                    // rows are left in place.
                    item.ApprovalMethod = (byte)ApprovalMethod.NoApprover; 
                }

                item.LogUser = this.Page.User.Identity.Name;
                
                // One Save persists price, ordering flag, approval method and LogUser together.
                item.Save();

            }
        }
    }
}
