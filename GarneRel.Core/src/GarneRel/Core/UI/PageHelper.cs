/*
 * Reads the "action" query string value of the host page and opens the matching dialog window
 * through the GUI helper, or shows a notification. Before that, it registers a client script with
 * a function that sends the top window back to its URL without the query string. The wizard area
 * passed to QueryCheck_RadWizard decides which dialog gets a client close handler name; the other
 * dialogs get null. Most dialog cases then set the form action to the bare request path, so a
 * later postback carries no "action" value and the same dialog is not opened again.
 */
#region

using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

#endregion

namespace GarneRel.Core.UI
{
    public class PageHelper
    {
        /// <summary>
        /// GUI helper used for every dialog window and notification opened here.
        /// </summary>
        private GUI _gui;

        /// <summary>
        /// The empty Page created here is always replaced in the constructor, the only one this
        /// class has.
        /// </summary>
        private Page _page = new Page();

        /// <summary>
        /// The page must be the current request's page, since its Request, Form, Master, Session
        /// and ClientScript are all used.
        /// </summary>
        public PageHelper(GUI gui, Page page)
        {
            _gui = gui;
            _page = page;
        }

        /// <summary>
        /// Registers a client script that reloads the top window without its query string
        /// </summary>
        public void Close_RadWindow()
        {
            // Builds a function named wizardClose that splits the top window's URL at '?' and
            // navigates to the first part, e.g. "/Pages/Home.aspx?action=add-computer" becomes
            // "/Pages/Home.aspx". The function only runs when a dialog's close handler names it.
            string wizardCloseScript = string.Empty;
            string newLine = "\n";
            wizardCloseScript += "<script type=\"text/javascript\">" + newLine;
            wizardCloseScript += "function wizardClose(sender, args) {" + newLine;
            wizardCloseScript += "var urlArr = window.top.location.href.toString().split('?');" + newLine;
            wizardCloseScript += "window.top.location.href = urlArr[0];" + newLine;
            wizardCloseScript += "}" + newLine;
            wizardCloseScript += "</script>";

            // ClientScript ignores a second startup script with the same type and key, so calling
            // this more than once in one request registers the script once.
            _page.ClientScript.RegisterStartupScript(typeof (string), "wizardClose", wizardCloseScript);
        }

        /// <summary>
        /// QueryCheck_RadWizard compares areas with ==, so only a single exact value picks a
        /// handler. A combined value such as Software | MDT equals none of them and leaves every
        /// close handler null.
        /// </summary>
        [Flags]
        public enum BaseRadWizard
        {
            Computer = 0,
            Deployment = 1,
            Software = 2,
            TaskSequence = 4,
            MDT = 8,
            None = 16,
            Announcement = 32
        } ;

        /// <summary>
        /// Passes None, so only the general "wizardClose" handler is set and every area-specific
        /// handler is null.
        /// </summary>
        public void QueryCheck_RadWizard(bool accessDenied = false)
        {
            // The second argument fills the eventName parameter, but with None no area-specific
            // handler uses it.
            QueryCheck_RadWizard(BaseRadWizard.None, "wizardClose", accessDenied);
        }

        /// <summary>
        /// Does nothing beyond registering the script when the request has no "action" query value.
        /// </summary>
        public void QueryCheck_RadWizard(BaseRadWizard clientCloseAreas, string eventName = "OnClientClose",
            bool accessDenied = false)
        {
            // Run the initial js function to setup javascript
            Close_RadWindow();

            // Example: Deployment with "OnClientClose" sets deployCloseEvent to "OnClientClose"
            // and leaves the others null, so only the deployment wizard gets a close handler.
            string welcomeCloseEvent = (clientCloseAreas == BaseRadWizard.Computer) ? eventName : null;
            string deployCloseEvent = (clientCloseAreas == BaseRadWizard.Deployment) ? eventName : null;
            string softwareCloseEvent = (clientCloseAreas == BaseRadWizard.Software) ? eventName : null;
            string tsCloseEvent = (clientCloseAreas == BaseRadWizard.TaskSequence) ? eventName : null;
            string mdtCloseEvent = (clientCloseAreas == BaseRadWizard.MDT) ? eventName : null;
            string announcementCloseEvent = (clientCloseAreas == BaseRadWizard.Announcement) ? eventName : null;
            // Uses the literal "wizardClose" whatever eventName holds.
            string generalCloseEvent = (clientCloseAreas == BaseRadWizard.None) ? "wizardClose" : null;

            // Check for query strings to catch new windows
            if (_page.Request.QueryString["action"] != null)
            {
                // Get the query string action
                string action = _page.Request.QueryString["action"].ToString();

                // Open the requested dialog
                switch (action)
                {
                    case "expired":
                        // The cast and Show need a master page with a RadNotification of this ID.
                        RadNotification note = (RadNotification)_page.Master.FindControl("RadNotificationExpired");
                        note.Show();
                        break;
                    case "add-computer":
                        _gui.OpenRadWindow("/Pages/Lists/Computer_Add.aspx", 800, 650, "Add Computer", true,
                            WindowBehaviors.Move, false,
                            welcomeCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "register-computer":
                        _gui.OpenRadWindow("/Pages/OSD/RegisterComputer.aspx", 500, 300, "Pre-register Computer", true,
                            WindowBehaviors.Move, false,
                            welcomeCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "import-computer":
                        // Only the window size depends on MDT_Enabled. The ?? chain gives
                        // "wizardClose" for None, eventName for Computer, and "wizardClose" for
                        // every other area, so this dialog always gets a handler.
                        if (Settings.MDT_Enabled)
                            _gui.OpenRadWindow("/Pages/OSD/Import.aspx", 900, 700, "Import Computers", true,
                                generalCloseEvent ?? welcomeCloseEvent ?? "wizardClose", _page.Page);
                        else
                            _gui.OpenRadWindow("/Pages/OSD/Import.aspx", 600, 400, "Import Computers", true,
                                generalCloseEvent ?? welcomeCloseEvent ?? "wizardClose", _page.Page);

                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "create-deployment":
                    case "create-standard-deployment":
                    case "create-quick-deployment":
                        // A portal super admin has both rights. Other users need the page area
                        // named for each wizard.
                        bool hasQuickRights = //quickrights
                            Security.IsPortalSuperAdmin() ||
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");
                        bool hasFullRights = //fullrights
                            Security.IsPortalSuperAdmin() ||
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull");

                        string wizardType = string.Empty;
                        string wizardTitle = "Software Deployment";

                        // Example: "create-quick-deployment" with quick rights gives
                        // "?wizardtype=quick". "create-deployment" with only quick rights matches
                        // no branch, so the wizard opens with no query and the default title.
                        if (hasQuickRights && hasFullRights && action == "create-deployment") //both
                        {
                            wizardType = "?wizardtype=both";
                            wizardTitle = "Software Deployment";
                        }
                        else if (hasQuickRights && action == "create-quick-deployment") //quick
                        {
                            wizardType = "?wizardtype=quick";
                            wizardTitle = "Quick Software Deployment";
                        }
                        else if (hasFullRights && action == "create-standard-deployment") //standard
                        {
                            wizardType = "?wizardtype=standard";
                            wizardTitle = "Standard Software Deployment";
                        }

                        _gui.OpenRadWindow("/pages/distribution/deploywizard.aspx" + wizardType, 1200, 650, wizardTitle,
                            true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, false,
                            deployCloseEvent, _page.Page);
                        // This case clears the session "fromView" value and leaves the form action
                        // as it is.
                        _page.Session["fromView"] = "";
                        break;
                    case "create-software-application":
                        _gui.OpenRadWindow("/pages/packages/publishapplication.aspx", 950, 540,
                            "Create New Software Application",
                            true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, false,
                            softwareCloseEvent,
                            _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "create-software-package":
                        _gui.OpenRadWindow("/pages/packages/publishpackage.aspx", 950, 630, "Create New Software Package",
                            true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, false,
                            softwareCloseEvent,
                            _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "create-software-task-sequence":
                        _gui.OpenRadWindow("/Pages/TaskSequence/TSSoftwareWizard.aspx", 1200, 650,
                            "New Software Task Sequence", true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, false,
                            tsCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "create-osd-task-sequence":
                        _gui.OpenRadWindow("/Pages/TaskSequence/TSOSDWizard.aspx", 1200, 650, "New OSD Task Sequence",
                            true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, false,
                            tsCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "add-mdt-role":
                        _gui.OpenRadWindow("/Pages/OSD/Role_Create.aspx", 450, 300, "Create New Role", true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, true,
                            mdtCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    case "add-announcement":
                        _gui.OpenRadWindow("/Pages/Announcements/AnnouncementWizard.aspx", 1100, 800,
                            "Add Announcement",
                            true,
                            WindowBehaviors.Move | WindowBehaviors.Resize, true,
                            announcementCloseEvent, _page.Page);
                        _page.Form.Action = _page.Request.Url.AbsolutePath;
                        break;
                    // Shows an error notification on the page and opens no window.
                    case "denied":
                        accessDenied = true;
                        _gui.ShowNotification(
                            "You do not have permission to access the portal with the provided credentials.",
                            GUI.RadAlertIconType.Error, _page.Page, null, null);
                        break;
                    default:
                        // Any other action value opens nothing. The close script has already been
                        // registered.
                        return;
                }
            }
        }
    }


}
