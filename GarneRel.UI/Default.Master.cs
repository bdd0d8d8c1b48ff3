/*
 * Builds the shared page frame for signed-in users. On the first request of a session it resolves
 * the display name and initials, blocks users with no Browse area, and runs the license check; it
 * remembers the outcome in Session["MasterLoad"]. On every request it refreshes the trial
 * days-left label, shows or hides menu items by the user's page-area policies, and walks the site
 * map. LicenseCheck fills and shows RadNotificationLicense and sets the static goToLicensePage
 * flag. RadButtonLicenseAction_Click reads that flag when the notification's button is clicked,
 * and either redirects to the setup license step or records that the message was seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using LicenseValidation = GarneRel.Core.License.Validation;
using LicenseCreation = GarneRel.Core.License.Creation;
using MasterPageBase = System.Web.UI.MasterPage;
using Query = GarneRel.Core.Query;


namespace GarneRel.UI
{
    public partial class Page : MasterPageBase
    {
        /// <summary>
        /// A new instance is built for every request, so this starts false and is restored from
        /// Session["MasterLoad"] in Page_Load.
        /// </summary>
        bool isLoaded;

        /// <summary>
        /// Runs for every content page that uses this master, so tracing is off for all of them.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            //Force trace to false
            Trace.IsEnabled = false;
        }

        /// <summary>
        /// Set from the thread principal when the instance is built; SetUserName replaces it with
        /// Page.User before using it.
        /// </summary>
        private string userName = Thread.CurrentPrincipal.Identity.Name;
        /// <summary>
        /// Caches the full, first and last names in Session under keys built from the login name,
        /// so the directory lookup runs at most once per session when it succeeds. It shows the
        /// initials circle only when a full name different from the login name and a first name
        /// were found; in every other case it hides the circle.
        /// </summary>
        private void SetUserName()
        {
            // First Username
            userName = Page.User.Identity.Name;
            string name = userName;

            string firstname = string.Empty;
            string lastname = string.Empty;

            // When directory lookup is turned off, name stays the login name and no initials are
            // shown.
            if (Core.Settings.AllowADFullNameLookup)
            {
                //Then if settings, full name
                if (Session[userName + "_fullname"] == null)
                {
                    // An exception leaves nothing cached, so the lookup is tried again on the next
                    // call, and the login name is shown meanwhile.
                    try
                    {
                        ADUserItem u = ADUser.GetItem(userName);
                        // A user the directory does not return is cached with the login name as
                        // full name; later calls then find name equal to userName and hide the
                        // circle.
                        if (u != null)
                        {
                            name = u.Name;
                            firstname = u.FirstName;
                            lastname = u.LastName;
                            Session[userName + "_fullname"] = name;
                            Session[userName + "_firstname"] = firstname;
                            Session[userName + "_lastname"] = lastname;
                        }
                        else
                            Session[userName + "_fullname"] = name;
                    }
                    catch (Exception x)
                    {
                        // The error only goes to the console; nothing is shown on the page.
                        Console.WriteLine("Error getting display name: " + x.Message);
                    }

                }
                else
                {
                    name = Session[userName + "_fullname"]?.ToString();
                    firstname = Session[userName + "_firstname"]?.ToString();
                    lastname = Session[userName + "_lastName"]?.ToString();
                }


                // A full name equal to the login name means no directory data, so there is nothing
                // to take initials from.
                if (name != userName)
                {
                    if (!string.IsNullOrEmpty(firstname))
                    {
                        // Only the first letter of each part is used: a first name starting with A
                        // and a last name starting with B give "AB", and a missing last name gives
                        // just "A".
                        var firstCharacter = firstname.Substring(0, 1);

                        if (!string.IsNullOrEmpty(lastname))
                        {
                            var lastCharacter = lastname.Substring(0, 1);

                            accountInitials.InnerText = firstCharacter + lastCharacter;
                        }
                        else
                            accountInitials.InnerText = firstCharacter;
                    }
                    else
                        accountDetailsCircle.Visible = false;
                }
                else
                    accountDetailsCircle.Visible = false;
            }
            else
                accountDetailsCircle.Visible = false;

            // Page_Load checks this text on later requests to decide whether SetUserName has to
            // run again.
            accountName.InnerText = name;

        }
        /// <summary>
        /// Order matters: the session-timeout notice is set up first and the once-per-session
        /// checks run next. The trial label, menu and breadcrumb follow, and they run on every
        /// request that is not stopped by the no-access return.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Session.Timeout is in minutes and ShowInterval in milliseconds, so the notice
            // appears two minutes before expiry; with a 20-minute timeout, (20-2)*60*1000 =
            // 1,080,000 ms.
            this.RadNotificationSessionTimeOut.ShowInterval = (this.Session.Timeout-2) * 60 * 1000;
            // The notification carries the resolved address of default.aspx with action=expired.
            this.RadNotificationSessionTimeOut.Value = this.Page.ResolveClientUrl("/default.aspx?action=expired");

            // The flag is stored as the string "True" or "False"; an unparsable value leaves
            // isLoaded false, so the checks run again.
            if (this.Session["MasterLoad"] != null)
                bool.TryParse(this.Session["MasterLoad"].ToString(), out isLoaded);
            if (!isLoaded)
            {
                SetUserName();
                // Super admins skip the Browse-area check and go straight to the license check.
                if (!Security.IsPortalSuperAdmin())
                {
                    // Only Browse-type areas count here; a null result from GetPageAreas is
                    // treated as no areas.
                    var pageAreas = GlobalSettings.GetPageAreas() != null ? GlobalSettings.GetPageAreas().Where(x => x.AreaType == "Browse").ToList() : new List<PageAreaItem>();

                    // A user with no Browse area gets the privileges notice and nothing else: the
                    // license check, trial label, menu and breadcrumb are all skipped. MasterLoad
                    // is not stored, so this check repeats on every request.
                    if (pageAreas.Count == 0) // no access
                    {
                        if (!IsPostBack)
                        {
                            // RadButtonLicenseAction_Click sets this key, so the notice stops
                            // appearing once the user has clicked its button.
                            if (Session["LicenseMessageDisplayed"] == null)
                            {
                                RadNotificationLicense.Title = "This site requires more privileges";
                                this.LabelLicense.Text =
                                    "You need additional privileges in order to use this product.";
                                this.RadNotificationLicense.Show();
                            }
                        }

                        return;
                    }

                }
                // LCID 1033 is en-US, which fixes the digits and calendar; the format gives 14
                // digits with the year first and a 24-hour clock.
                IFormatProvider culture = new System.Globalization.CultureInfo(1033);
                // LicenseCheck puts this hidden field's value into its request URL, so it must be
                // filled before LicenseCheck runs.
                HiddenFieldActivationDate.Value = Query.GetInstallDate().ToString("yyyyMMddHHmmss", culture);
                // LicenseCheck returns false whenever a notification still needs attention, so the
                // check, and its notification, runs again on the next request until it returns
                // true.
                isLoaded = LicenseCheck();
                this.Session["MasterLoad"] = isLoaded.ToString();

            }
            else
            {
                // On later requests the name is filled in again only when the account label came
                // back empty.
                if (accountName.InnerText == string.Empty)
                    SetUserName();

            }

            // Runs on every request for trial keys, not only the first, so the days-left count
            // stays current; for a key expiring five days after today the label reads "Trial
            // Version - 5 days left.".
            if (!Settings.EmptyLicense && LicenseValidation.IsTrial(Core.Settings.LicenseKey))
            {
                IFormatProvider culture = new System.Globalization.CultureInfo(1033);
                HiddenFieldActivationDate.Value = Query.GetInstallDate().ToString("yyyyMMddHHmmss", culture);
                var expirationDate = LicenseValidation.ExpirationDate(Settings.LicenseKey);
                TimeSpan expireIn = expirationDate - DateTime.Today;
                upgradeLabel.InnerText = "Trial Version - " + expireIn.Days + " days left.";

                // The community section is hidden once the day count reaches zero or goes
                // negative.
                communityDiv.Visible = (expireIn.Days > 0);
            }

            //Menu Items
            SetupMenu();

            // Walks from the current site-map node up to the root and puts each parent's title in
            // front, so a chain Root, Section, Page becomes "Root \ Section \ Page".
            StringBuilder breadCrumb = new StringBuilder();
            SiteMapNode node = System.Web.SiteMap.CurrentNode;
            if (node != null)
            {
                breadCrumb.Append(node.Title);
                while (true)
                {
                    SiteMapNode parent = node.ParentNode;
                    if (parent != null)
                    {
                        breadCrumb.Insert(0, parent.Title + " \\ ");
                        node = parent;
                    }
                    else
                        break;
                }
            }
            
        }

        protected void OnCallbackUpdate(object sender, RadNotificationEventArgs e)
        {

        }

        private static string lastText = string.Empty;
        /// <summary>
        /// Static, so one value is shared by every request in the application domain;
        /// RadButtonLicenseAction_Click reads it to choose between redirecting and recording that
        /// the message was seen.
        /// </summary>
        private static bool goToLicensePage = false;
        /// <summary>
        /// Returns true only for a key that is well-formed, validates and is more than 10 days from
        /// expiry, or for a key within 10 days of expiry whose warning was already shown once this
        /// session. Every false path shows RadNotificationLicense, and most also set
        /// goToLicensePage.
        /// </summary>
        private bool LicenseCheck()
        {
            bool result = false;
            // Reset on every run so a flag left by an earlier check cannot send the user to the
            // license page.
            goToLicensePage = false;

            //first time run
            if (Settings.EmptyLicense)
            {
                //No license found, issue the 30 day free FIRST TIME START UP.
                if (Query.IsFreshInstall())
                {
                    // On a fresh install a 30-day trial key starting today is created and saved.
                    // The code then continues to the format and validation checks below with that
                    // key.
                    string license = LicenseCreation.Create(Core.License.ProductID.configmgr_portal, DateTime.Today,
                        DateTime.Today.AddDays(30),
                        Core.License.LicenseType.Trial, 1000);

                    Core.Settings.LicenseKey = license;
                    communityDiv.Visible = true;
                    DateTime expirationDate = LicenseValidation.ExpirationDate(license);
                    TimeSpan expireIn = expirationDate - DateTime.Today;
                    upgradeLabel.InnerText = "Trial Version - " + expireIn.Days + " days left.";
                }
                else
                {
                    // Without a key and outside a fresh install, the user is sent to enter one;
                    // nothing below runs.
                    RadNotificationLicense.Title = "License key is missing";
                    LabelLicense.Text =
                        "This product requires a license key to function. Click OK to enter a new license key.";
                    goToLicensePage = true;
                    RadNotificationLicense.Show();
                    return false;
                }
            }

            //Verify it is in valid FORMAT
            if (!Settings.EmptyLicense && LicenseValidation.ValidateFormat(Core.Settings.LicenseKey))
            {
                // The expiry date is read before validation so that the expired case can still
                // show dates and day counts.
                DateTime expirationDate = LicenseValidation.ExpirationDate(Core.Settings.LicenseKey);

                // The AD query value is the install date that Page_Load wrote into
                // HiddenFieldActivationDate.
                string requestUrl = string.Format("http://licensing.example/af2?LinkID=LINK_ID_PLACEHOLDER&AD={0}", HiddenFieldActivationDate.Value);


                TimeSpan expireIn = expirationDate - DateTime.Today;
                bool valid = false;
                string validationError = string.Empty;
                try
                {
                    // Validation problems come back as exceptions; the message is kept so that it
                    // can be shown and compared below.
                    valid = LicenseValidation.Validate(Core.Settings.LicenseKey, true);
                }
                catch (Exception ex)
                {
                    validationError = ex.Message;
                }

                // An expired key is let through on purpose, so the expiry branch below shows its
                // own expiration message instead of a generic error.
                if (!valid && validationError != "License has expired")
                {
                    bool notYetActive = false;
                    try
                    {
                        // A second validation with false as its second argument; if that one
                        // passes, the key is reported as not yet active, and any exception simply
                        // leaves it reported as not valid.
                        notYetActive = LicenseValidation.Validate(Core.Settings.LicenseKey, false);
                    }
                    catch
                    {
                    }

                    RadNotificationLicense.Title = "License validation error";

                    if (notYetActive)
                        LabelLicense.Text =
                            "The current license key is not yet active. Click OK to enter a new license key.";
                    else
                        LabelLicense.Text =
                            "The current license key is not valid. Error is '" + validationError + "'. Click OK to enter a new license key.";

                    goToLicensePage = true;
                    RadNotificationLicense.Show();
                    return false;
                }

                // Past expiry, the result stays false and the button leads to the license page.
                // Trial keys also get a link built from requestUrl.
                if (DateTime.Now > expirationDate)
                {
                    RadNotificationLicense.Title = "License Expiration Warning";


                    if (LicenseValidation.IsTrial(Core.Settings.LicenseKey))
                    {
                        LabelLicense.Text =
                              "Your license key is now expired.<br/><br/>" +
                              String.Format("We're sorry to see you go. To re-enable your True Control Center contact us <a href='{0}' target='_blank'>here</a>",
                               requestUrl);
                    }
                    else
                        LabelLicense.Text =
                         "Your license key has expired, please click OK to enter a new license key.";

                    goToLicensePage = true;
                    RadNotificationLicense.Show();
                }
                else if (DateTime.Now.AddDays(10) > expirationDate)
                {
                    // Within 10 days of expiry, a key that expires four days after today shows "4
                    // days"; one day shows "1 day", and zero days also shows "day" because only
                    // counts above 1 use the plural.
                    RadNotificationLicense.Title = "License Expiration Warning";

                    if (LicenseValidation.IsTrial(Core.Settings.LicenseKey))
                    {
                        LabelLicense.Text =
                          "Your license key will expire in " + expireIn.Days + " " + (expireIn.Days > 1 ? "days" : "day") + ".<br/><br/>" +
                          String.Format("Please request a permanent license key <a href='{0}' target='_blank'>here</a>",
                           requestUrl);
                    }
                    else
                    LabelLicense.Text =
                    "Your license key will expire in " + expireIn.Days + " " + (expireIn.Days > 1 ? "days" : "day") + ".";


                    // On the first warning of a session the result stays false, so the next
                    // request checks again. On the second warning it returns true and Page_Load
                    // stores MasterLoad as true. The warning is shown both times.
                    if (Session["showedLicenseNotification"] == null)
                    {
                        Session["showedLicenseNotification"] = true;
                    }
                    else
                    {
                        result = true;
                    }
                    RadNotificationLicense.Show();
                }
                else
                {
                    result = true;
                }

                // Refreshes the trial label and community section in the same way as Page_Load.
                if (LicenseValidation.IsTrial(Core.Settings.LicenseKey))
                {
                    expirationDate = LicenseValidation.ExpirationDate(Core.Settings.LicenseKey);
                    expireIn = expirationDate - DateTime.Today;
                    upgradeLabel.InnerText = "Trial Version - " + expireIn.Days + " days left.";

                    communityDiv.Visible = (expireIn.Days > 0);
                }
            }
            else
            {
                // Reached for a key that fails the format check; the result stays false.
                RadNotificationLicense.Title = "License validation error";

                LabelLicense.Text =
                    "The entered license is not valid. Click OK to enter a new license key.";

                goToLicensePage = true;
                RadNotificationLicense.Show();
            }
            return result;
        }

        /// <summary>
        /// Gives content pages access to the master's global notification control.
        /// </summary>
        public RadNotification Notification()
        {
            return RadNotification_global;
        }
        protected void RadAjaxManager_Global_AjaxRequest(object sender,
            AjaxRequestEventArgs e)
        {

        }

        /// <summary>
        /// Super admins see every menu. For everyone else the Browse, Settings and New menus each
        /// follow the policies from GlobalSettings.GetPageAreas, and when that returns null no item
        /// is changed. At the end the New menu is hidden whenever there is no license.
        /// </summary>
        private void SetupMenu()
        {
            if (Security.IsPortalSuperAdmin())
                SetupFullAccess();
            else
            {
                // All page areas are loaded so that a policy's ParentArea id can be resolved to
                // its area name.
                var areas = PageArea.GetAll();

                var portalPolicies = GlobalSettings.GetPageAreas();

                if (portalPolicies != null)
                {
                    var showBrowseList = portalPolicies.Any(x => x.AreaType == "Browse");
                    if (showBrowseList)
                    {
                        //Now for each list item in the Browse nav_list, validate if present in the user pageAreas
                        foreach (Control li in nav_list.Controls)
                        {
                            // A Browse item stays visible only when some policy's Area equals the
                            // item's control ID.
                            li.Visible = portalPolicies.Any(x => x.Area == li.ID);
                        }

                    }

                    var showSettingsList = portalPolicies.Any(x => x.AreaType == "Settings");
                    settings_container.Visible = showSettingsList;
                    settings_list.Visible = showSettingsList;
                    if (showSettingsList)
                    {
                        //Now for each list item in the Settings list, validate if present in the user pageAreas
                        foreach (Control li in settings_list.Controls)
                        {
                            // Controls without an ID, such as markup literals, are left alone. For
                            // the rest, a prefix match means any policy whose Area starts with the
                            // item's ID keeps that item visible.
                            if (li.ID != null)
                            {
                                var areaValues = portalPolicies.Where(x => x.Area.StartsWith(li.ID)).ToList();
                                li.Visible = areaValues.Count > 0; 
                            }
                        }
                    }

                    //New Items
                    var policiesPolicies = portalPolicies.Where(x => x.AreaType.StartsWith("New"));
                    // Any policy whose AreaType starts with "New" turns the New menu on.
                    var showNewList = portalPolicies.Any(x => x.AreaType.StartsWith("New"));

                    new_menu_list.Visible = showNewList;

                    //Now for each list item in the New array, validate if present in the user pageAreas
                    var parentContainerObject = new_menu_list;
                    if (showNewList)
                    {
                        // Groups the New policies by parent area. SingleOrDefault throws when more
                        // than one area has the same id, so each ParentArea must match exactly one
                        // area.
                        foreach (var areaLookup in policiesPolicies.ToLookup(a => a.ParentArea))
                        {
                            //area is it's parent control
                            var area = areas.SingleOrDefault(a => a.Id == areaLookup.Key);
                            if (area.Area == "NewRoot") // we have to skip the global root.
                                continue;
                            string strClassName = string.Empty;
                            string controlRootSearchString = string.Empty;
                            string controlSearchString = @"new_menu_{0}";
                            // Maps each parent area to the ID of its submenu control (new_menu_
                            // plus a suffix) and, for all but NewDeploySW, to a system class that
                            // needs a permission.
                            switch (area.Area)
                            {
                                case "NewDeploySW":
                                    controlRootSearchString = string.Format(controlSearchString, "deployment");
                                    break;
                                case "NewAddComputer":
                                    controlRootSearchString = string.Format(controlSearchString, "computer");
                                    strClassName = "osd";
                                    break;
                                case "NewTS":
                                    controlRootSearchString = string.Format(controlSearchString, "ts");
                                    strClassName = "tasksequence";
                                    break;
                                case "NewSW":
                                    controlRootSearchString = string.Format(controlSearchString, "sw");
                                    strClassName = "packages";
                                    break;
                                case "NewMDTRoles":
                                    controlRootSearchString = string.Format(controlSearchString, "mdt");
                                    strClassName = "mdtroles";
                                    break;
                            }

                            bool hasClassPermission = true;

                            if (!string.IsNullOrWhiteSpace(strClassName))
                            {
                                // Check if they have a class permission first, then show the parent menu.
                                var item = SystemClass.GetItem(strClassName);
                                // Either view or manage permission on the class is enough to show
                                // the parent menu.
                                hasClassPermission = Security.HasClassPermission(item.Id, Security.PermissionType.view)
                                                         ? true
                                                         : Security.HasClassPermission(item.Id,
                                                             Security.PermissionType.manage);
                            }

                            var areaParent = areas.FirstOrDefault(
                                x => x.Id == areaLookup.Key && x.Area != "NewRoot");

                            //areaParent.Area = control name in the UI
                            if (areaParent != null && hasClassPermission)
                            {
                                // The parent container is found by area name inside new_menu_list;
                                // this code only makes items visible and never hides them.
                                Control parentMenuContainer = parentContainerObject.FindControl(areaParent.Area);
                                parentMenuContainer.Visible = true;

                                foreach (var subAreaItem in policiesPolicies.Where(a => a.ParentArea == areaLookup.Key))
                                {
                                    // Each sub-area is looked up inside the parent's submenu
                                    // control; items that cannot be found are skipped.
                                    Control p1 = parentMenuContainer.FindControl(controlRootSearchString);
                                    Control menuItem = p1?.FindControl(subAreaItem.Area);
                                    if (menuItem != null) menuItem.Visible = true;
                                }
                            }

                        }

                        // If both Full and Quick deploy policies exist, both items stay. If only
                        // one exists, both are hidden and the placeholder is shown instead. If
                        // neither exists, the deployment menu and its parent entry are hidden.
                        if (new_menu_deployment.Visible)
                        {
                            if (policiesPolicies.Any(x => x.Area == "NewDeploySWFull") &&
                            policiesPolicies.Any(x => x.Area == "NewDeploySWQuick"))
                            {
                            }
                            else
                            {
                                if (policiesPolicies.Any(x => x.Area == "NewDeploySWFull") &&
                                    !policiesPolicies.Any(x => x.Area == "NewDeploySWQuick"))
                                {
                                    NewDeploySWFull.Visible = false;
                                    NewDeploySWQuick.Visible = false;
                                    placeholderDeploySW.Visible = true;
                                }
                                else if (!policiesPolicies.Any(x => x.Area == "NewDeploySWFull") &&
                                         policiesPolicies.Any(x => x.Area == "NewDeploySWQuick"))
                                {
                                    NewDeploySWFull.Visible = false;
                                    NewDeploySWQuick.Visible = false;
                                    placeholderDeploySW.Visible = true;
                                }
                                else
                                {
                                    new_menu_deployment.Visible = false;
                                    NewDeploySW.Visible = false;
                                }
                            }
                        }


                    }
                    //Optional Stuff
                    BrowseMDTRoles.Visible = Settings.MDT_Enabled && portalPolicies.Any(x=>x.Area == "BrowseMDTRoles");
                    // The MDT items need both the MDT setting and a matching policy, and they
                    // override anything set above.
                    NewMDTRoles.Visible = Settings.MDT_Enabled && portalPolicies.Any(x => x.Area == "NewMDTRoles");

                }
            }
            //overall control
            if (new_menu_list.Visible)
                new_menu_list.Visible = !Settings.EmptyLicense;

        }

        /// <summary>
        /// Makes every Browse, Settings and New item visible. The MDT items still depend on the MDT
        /// setting.
        /// </summary>
        private void SetupFullAccess()
        {
            // Browse Menu
            foreach (Control li in nav_list.Controls)
            {
                li.Visible = true;
            }

            //Settings
            settings_container.Visible = true;
            settings_list.Visible = true;
            foreach (Control li in settings_list.Controls)
            {
                li.Visible = true;
            }

            //New Menu
            new_menu_list.Visible = true;
            new_menu_computer.Visible = true;
            new_menu_sw.Visible = true;
            new_menu_ts.Visible = true;

            foreach (Control li in new_menu_list.Controls)
            {
                li.Visible = true;
            }
            foreach (Control li in new_menu_computer.Controls)
            {
                li.Visible = true;
            }
            foreach (Control li in new_menu_sw.Controls)
            {
                li.Visible = true;
            }
            foreach (Control li in new_menu_ts.Controls)
            {
                li.Visible = true;
            }

            foreach (Control li in new_menu_deployment.Controls)
            {
                // The placeholder is left as it is, because it only stands in when one of the Full
                // or Quick deploy items is hidden.
                if (li.ID != "placeholderDeploySW")
                    li.Visible = true;
            }
            // Options
            BrowseMDTRoles.Visible = Settings.MDT_Enabled;
            NewMDTRoles.Visible = Settings.MDT_Enabled;
        }

        protected void RadNotificationSessionTimeOut_Load(object sender, EventArgs e)
        {
            // The timeout notice is hidden on the application's root default page, which is the
            // page its Value points to.
            RadNotificationSessionTimeOut.Visible = (this.Page.AppRelativeVirtualPath != "~/default.aspx");
        }

        protected void RadMenuSettings_ItemClick(object sender, RadMenuEventArgs e)
        {

        }

        protected void RadButtonSettings_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles the license notification's button. After a license error it redirects to the
        /// license step of setup. Otherwise it records that the message was seen, which stops the
        /// privileges notice in Page_Load from showing again.
        /// </summary>
        protected void RadButtonLicenseAction_Click(object sender, EventArgs e)
        {
            if (goToLicensePage)
            {
                // Response.Redirect ends the response here, so the next request starts from
                // Session["MasterLoad"], which a failed check left unset or false.
                isLoaded = false;
                Response.Redirect("/_setup/default.aspx?step=license");
            }
            else
            {
                Session["LicenseMessageDisplayed"] = true;
            }
        }
    }
}
