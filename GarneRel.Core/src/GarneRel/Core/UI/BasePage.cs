/*
 * Provides the shared page base for this web application and the Telerik grid and filter controls
 * that its pages reuse. Page setup runs in OnInit in a fixed order: it checks configuration and
 * the database, sets the thread culture, refreshes per-user session caches, then checks the
 * sitemap node for access and reads the page's class id, page id and alias. The permission helpers
 * then check the user's rights against that class id. View state goes to the session by default,
 * or into a gzip-compressed hidden field, as the "ViewStateMode" app setting selects. The grid
 * columns build combo-box filters, and the collection column re-initialises the sub-collection
 * column when its selection changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Web.UI;
using System.Globalization;
using System.Threading;
using System.Collections;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using GarneRel.ConfigMgr;

namespace GarneRel.Core.UI
{
    #region BasePage

    /// <summary>
    /// Base for content pages; BaseDialog derives from it and sets isDialog, which OnInit passes to
    /// the error page.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Set in OnInit from the sitemap node's "classid" attribute; stays 0 when the page has no
        /// current node or the attribute is not numeric.
        /// </summary>
        public int systemClassId { get { return _systemClassId; } }
        public int systemPageId { get { return _systemPageId; } }
        public string systemPageAlias { get { return _systemPageAlias; } }

        #region NEW PERMISSION MODEL

        /// <summary>
        /// The bitwise test returns true if the user's rights share any bit with permType. For a
        /// combined value of two flags where the user holds only one, this overload returns true
        /// and the HasFlag overload below returns false. A class with no entry in the dictionary
        /// has no permissions.
        /// </summary>
        public bool HasClassPermission(Security.PermissionType permType)
        {
            Dictionary <int, Security.PermissionType>  dict = GlobalSettings.UserClassPermissions();

            if (dict.ContainsKey(systemClassId))
                return ((dict[systemClassId] & permType) != 0);
            else
                return false;
        }
        
        /// <summary>
        /// **** NEW FUNCTION ****
        /// Takes current permissions of the user the object class, and the request permissiontype
        /// Example: HasClassPermission(systemClassId, PermissionType.Create)
        /// </summary>
        public bool HasClassPermission(int classId, Security.PermissionType permType)
        {
            // Unlike the overload above, HasFlag requires every bit of permType to be present, and
            // the class id is passed in rather than taken from the sitemap.
            Dictionary<int, Security.PermissionType> dict = GlobalSettings.UserClassPermissions();

            if (dict.ContainsKey(classId))
            {
                return ((dict[classId]).HasFlag(permType));
            }
            else
                return false;
        }

        /// <summary>
        /// True when any of the user's security groups has the permission on the instance.
        /// </summary>
        public bool HasInstancePermission(int classId, string instanceId, Security.PermissionType permType)
        {
            // Each security group is looked up separately, one permission read per group, and the
            // first group granting any bit of permType ends the loop; a user with no groups gets
            // false.
            foreach (KeyValuePair<int, string> securityGroup in GlobalSettings.UserSecurityGroups())
            {
                DAL.SecurityInstancePermissionItem permissionItem = DAL.SecurityInstancePermission.GetItem(classId, instanceId, securityGroup.Key);
                // A null item means that group has no entry for this instance, which counts as no
                // permission rather than an error.
                if (permissionItem != null && (permissionItem.Permissions & (int)permType) != 0)
                    return true;
            }
            return false;
        }

        #endregion

        #region SITEMAPS
        /// <summary>
        /// Assigns the setting to itself, so the value does not change; any reload comes from the
        /// setter of Settings.AdminEmail.
        /// </summary>
        public void ReloadSitemaps()
        {
            // now simply remove cache entirely to generate new site maps
            Settings.AdminEmail = Settings.AdminEmail;
        }
        #endregion

        #region ObsoleteProperties

        /// <summary>
        /// The group membership result is cached in the session under "AdminState", so group
        /// lookups run at most once per session. The lockdown check sits outside that cache and
        /// runs on every call.
        /// </summary>
        public bool IsSystemAdmin
        {
            get
            {
                bool isSystemAdmin = false;

                // A cached value is used as is, even if the administrator group setting changes
                // during the session.
                if (Session["AdminState"] != null)
                {
                    isSystemAdmin = (bool)Session["AdminState"];
                }
                else
                {
                    
                    // The setting may list several groups split by commas or semicolons, for
                    // example "GroupA;GroupB", which checks GroupA and then GroupB.
                    char[] delimiterChars = { ',', ';' };

                    // Split always returns at least one element, so the loop runs and "AdminState"
                    // is always written on this path.
                    string[] groups = Settings.SystemAdministratorGroup.Split(delimiterChars);
                    foreach (string group in groups)
                    {
                        // The first group the user belongs to ends the loop with true stored in
                        // the session.
                        if (Security.IsMemberOf(group))
                        {
                            isSystemAdmin = true;
                            Logging.Trace(LogLevel.Debug, "IsSystemAdmin: IsMember = True (based on membership of the group " + group);
                            Session["AdminState"] = true;
                            break;
                        }

                        // Written for each group that fails, so after the loop the session holds
                        // false only if no group matched.
                        Logging.Trace(LogLevel.Debug, "IsSystemAdmin: IsMember = False");
                        Session["AdminState"] = false;
                    }
                }

                // A lockdown turns an administrator into a non-administrator for this call only;
                // the session still holds true, so lifting the lockdown takes effect right away.
                if (isSystemAdmin)
                {
                    // CHECK FOR ADMIN LOCKDOWN
                    if (GlobalSettings.IsAdminLockedDown())
                    {
                        Logging.Trace(LogLevel.Debug, "Admin is currently locked down, returning false.");
                        isSystemAdmin = false;
                    }
                }

                return isSystemAdmin;
            }
        }
    
        /// <summary>
        /// Takes the answer from Security.IsPortalSuperAdmin, with no session cache and no lockdown
        /// check.
        /// </summary>
        public bool new_IsSystemAdmin
        {
            get
            {
                return Security.IsPortalSuperAdmin();
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Write-only; passes the value to the master page's "SiteSplitter" control, and does
        /// nothing if the master has no control of that ID.
        /// </summary>
        public bool VisibleDuringInit
        {
            set
            {
                // A direct cast, so a control with that ID that is not a RadSplitter throws
                // instead of being skipped.
                RadSplitter mySplitter = (RadSplitter)Master.FindControl("SiteSplitter");
                if (mySplitter != null)
                {
                    mySplitter.VisibleDuringInit = value;
                }
            }
        }

        /// <summary>
        /// Sets the browser title and the header label together, and only when both the
        /// "ContentHeaderTemplate" user control and its "LabelHeaderTitle" label are found;
        /// otherwise neither changes.
        /// </summary>
        public string HeaderTitle
        {
            set
            {
                var UC = (UserControl)Master.FindControl("ContentHeaderTemplate");

                if (UC != null)
                {
                    var Title = (Label)UC.FindControl("LabelHeaderTitle");
                    if (Title != null)
                    {
                        this.Page.Title = value;
                        Title.Text = value;
                    }
                }
            }
        }
        #endregion

        #region PUBLIC_VARIABLES
        /// <summary>
        /// Both helpers are created in the constructor, so they are ready before any page event,
        /// including the error notifications in OnInit and OnLoad.
        /// </summary>
        public GUI gui;
        public PageHelper pageHelper;
        /// <summary>
        /// Read when the page object is constructed, before any event runs; InitUserSession
        /// compares it with the name stored in the session.
        /// </summary>
        string userName = System.Web.HttpContext.Current.User.Identity.Name;
        /// <summary>
        /// False for normal pages; the BaseDialog constructor sets it to true, and every error
        /// transfer adds it to the query string as "dialog".
        /// </summary>
        public bool isDialog = false;

        /// <summary>
        /// These three back the read-only properties above and keep their defaults unless OnInit
        /// finds a current sitemap node.
        /// </summary>
        private int _systemClassId = 0;
        private int _systemPageId = 0;
        private string _systemPageAlias = "";
        #endregion

        #region INITIALIZATION
        #region CONSTRUCTOR
        /// <summary>
        /// The field initialisers, including userName, run before this body, and a derived
        /// constructor such as BaseDialog's runs after it.
        /// </summary>
        public BasePage()       // Constructor
        {
            gui = new GUI(this);
            pageHelper = new PageHelper(gui, this);
        }
        #endregion

        /// <summary>
        /// The order matters. The setup redirect runs outside the try, and the database check comes
        /// before anything that reads data. The session caches are refreshed before the sitemap
        /// checks, and base.OnInit runs last, so handlers of the page's Init event see the class
        /// id, page id and alias already set.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // An empty configuration version sends the request to the setup pages; passing true
            // ends the response, so nothing below runs.
            if (string.IsNullOrEmpty(GlobalSettings.ConfigurationVersion)) Response.Redirect("/_setup/", true);
            try
            {
                // Records a failed database test so the sitemap checks below are skipped; the
                // culture and session steps still run.
                bool fatalError = false;

                // THERE IS NO NEED TO CONTINUE IF THE DATABASE CONNECTION FAILED
                if (!Query.TestDatabaseConnection(Settings.Portal_DBConnString))
                {
                    fatalError = true;
                    // The empty catch keeps any exception from the transfer away from the outer
                    // handler below.
                    try
                    {
                        Server.Transfer("/Error.aspx?type=" + PageError.DBConnFailed.ToString() + "&dialog=" + isDialog.ToString());
                    }
                    catch {}        // IGNORE NEXT EXCEPTION
                }

                // Settings.Culture is the default, used when no specific culture matches the
                // user's culture.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(Settings.Culture);
                // my.Culture values are incompatible with the list of SpecificCultures
                // provide this workaroud by finding out if a user-specificed culture ('de', 'es') matches with the fist two letters
                foreach (CultureInfo culture in CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
                {
                    // The match is a case-insensitive prefix. A two-letter value such as "de"
                    // picks the first specific culture whose name starts with "de", and a full
                    // name such as "en-GB" matches that culture itself.
                    if (culture.Name.ToLower().StartsWith(GlobalSettings.UserCulture().ToLower()))
                    {
                        ci = culture;
                        break;
                    }
                }

                // Only CurrentCulture is set, so formatting of dates and numbers follows the user
                // while CurrentUICulture is left unchanged.
                Thread.CurrentThread.CurrentCulture = ci;

                // Runs on every init, postback or not; it only does work when the session's stored
                // user name differs from the current one.
                InitUserSession();       // INITIALIZE LOCAL SessionSTORAGE

                // With a failed database test the ids stay 0 and no access check takes place.
                if (!fatalError)
                {
                    SiteMapNode node = System.Web.SiteMap.CurrentNode;
                    // A null current node with a page whose script path still appears in the full
                    // node list is treated as a page this user may not see and transferred to
                    // access denied. A page missing from the sitemap entirely passes through with
                    // its ids left at 0.
                    if (node == null)
                    {
                        // does FindCurrentNode gives a match?
                        node = FindCurrentNode();

                        // Here a found node means denial, and the not-found case continues.
                        if (node != null)
                        {
                            Logging.Trace(LogLevel.Warning, "Page not found in sitemap! Redirecting user to error page...");
                            Server.Transfer("/Error.aspx?type=" + PageError.AccessDenied.ToString() + "&dialog=" + isDialog.ToString());
                        }

                    }
                    else
                    {
                        // A node the provider returns can still be refused by its own
                        // accessibility test, and that case also goes to the access-denied page.
                        if (!node.IsAccessibleToUser(System.Web.HttpContext.Current))
                        {
                            Logging.Trace(LogLevel.Warning, "Page not found in sitemap! Redirecting user to error page...");
                            Server.Transfer("/Error.aspx?type=" + PageError.AccessDenied.ToString() + "&dialog=" + isDialog.ToString());
                        }

                        // TryParse leaves the id at 0 when the attribute or key is missing or not
                        // numeric. The key may repeat across nodes, while the alias is the unique
                        // identifier.
                        int.TryParse(System.Web.SiteMap.CurrentNode["classid"], out _systemClassId);
                        int.TryParse(System.Web.SiteMap.CurrentNode.Key, out _systemPageId);      // non-unique
                        _systemPageAlias = System.Web.SiteMap.CurrentNode["alias"];       // unique
                    }
                }

                // Adds a client function refresh() that posts the page back with the argument
                // "refresh"; the string BaseDialog.CloseWindow puts in window.returnValue names
                // this function.
                ClientScript.RegisterClientScriptBlock(typeof(string), "refresh", "<script language='javascript'>function refresh() { "
                    + ClientScript.GetPostBackEventReference(this, "refresh")
                    + "; } </script>");

                // Runs only after a successful setup; if an earlier step throws, the catch below
                // handles it and this call is skipped.
                base.OnInit(e);
            }
            catch (System.Exception ex)
            {
                Logging.WriteToEventLog(System.Diagnostics.EventLogEntryType.Error, "Error initializing page!",  ex);
                // In debug mode the failure is rethrown with the same message and inner exception;
                // otherwise the user sees a notification and the page goes on.
                if (GlobalSettings.DebugMode)
                    throw new Exception(ex.Message, ex.InnerException);
                else
                    gui.ShowNotification("Error initializing page. " + ex.Message, GUI.RadAlertIconType.Error, this.Page, null, null);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // An expiry of -1 marks every response as already expired, so browsers do not
                // reuse cached pages.
                Response.Expires = -1;  // no caching for any content on ANY page

                // The compatibility warning appears only on the first load, not on each postback.
                if (!IsPostBack)
                {
                    // Compatibility Check - Some widgets are not compatible with IE7.

                    if (this.Page.MasterPageFile.ToLower().Contains(@"page.master"))
                    {
                        // DO NOT APPLY WITH TAB CONTENT PAGES
                        if (Request.UserAgent.Contains(@"Trident/") && Request.UserAgent.Contains(@"MSIE 7.0"))
                            gui.ShowBottomRightNotification("Warning. This site is running in compatibility view.", this.Page);
                    }
                }
                // As in OnInit, base.OnLoad runs at the end of the try, so page Load handlers run
                // only when the checks above did not throw.
                base.OnLoad(e);
            }
            catch (Exception ex)
            {
                Logging.WriteToEventLog(System.Diagnostics.EventLogEntryType.Error, "Error loading page!", ex);
                if (GlobalSettings.DebugMode)
                    throw new Exception(ex.Message, ex.InnerException);
                else
                    gui.ShowNotification("Error loading page. " + ex.Message + Environment.NewLine + ex.StackTrace, GUI.RadAlertIconType.Error, this.Page, null, null);
            }
        }
        #endregion

        #region PRIVATE/OVERLOADED ROUTINES

        /// <summary>
        /// Searches every node under the provider's root for one whose Url equals the request's
        /// script path, ignoring case; returns null when there is no root or no match.
        /// </summary>
        private SiteMapNode FindCurrentNode()
        {
            SiteMapNode root = System.Web.SiteMap.Provider.RootNode;
            if (root != null)
            {
                foreach (SiteMapNode node in root.GetAllNodes())
                {
                    // FindCurrentUrl is called again for each node, and the query string plays no
                    // part because only the script path is compared.
                    if (FindCurrentUrl().ToLower() == node.Url.ToLower())
                    {
                        return node;
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the SCRIPT_NAME server variable, the path of the running script without the
        /// query string; any failure, including a missing HttpContext, comes out as a
        /// NotSupportedException.
        /// </summary>
        private string FindCurrentUrl()
        {
            try
            {
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    return context.Request.ServerVariables["SCRIPT_NAME"];
                }
                // Thrown so that the catch below wraps the no-context case in the same
                // NotSupportedException as any other failure.
                throw new Exception("HttpContext.Current is Invalid");
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("This provider requires a valid context.", ex);
            }
        }
        #endregion

        #region SESSION MANAGEMENT
        /// <summary>
        /// Detects a new session or a change of user by comparing the name stored in the session
        /// with userName; a null stored name on the first request counts as a change.
        /// </summary>
        void InitUserSession()
        {
            string oldUserName = (string)HttpContext.Current.Session[Caching.OBJECT_TYPE.Username.ToString()];
            // The name is stored before the caches load, so if loading fails the error is logged
            // once and not retried until the user name changes.
            if (oldUserName != userName)
            {
                HttpContext.Current.Session[Caching.OBJECT_TYPE.Username.ToString()] = userName;
                Logging.AddNew(LogType.Login, string.Format("{0} logged on with a new session...", userName));

                // The first two calls fill the user's group and scope caches ahead of use. The two
                // removals clear the "System" package and program entries so they reload for the
                // new user.
                try
                {
                    // PRE-CACHE USER INFORMATION
                    GlobalSettings.UserSecurityGroups();
                    GlobalSettings.UserDistributionScopesCollections();
                    Caching.Remove(Caching.OBJECT_TYPE.Packages, "System");
                    Caching.Remove(Caching.OBJECT_TYPE.Programs, "System");
                }
                catch
                {
                    Logging.AddNew(LogType.Login, string.Format("Error loading personal settings for \"{0}\"", userName), LogLevel.Error);
                }
            }
        }
        #endregion
        #region VIEWSTATE COMPRESSION

        #region Turning ViewState Access on Web Page
        /// <summary>
        /// The app setting key that chooses where view state is kept; _formField is the hidden form
        /// field used in compress mode.
        /// </summary>
        const string _configKey = "ViewStateMode";
        const string _formField = "__VSTATE";

        /// <summary>
        /// Only "session" changes the persister; for "compress" this still returns the base
        /// persister, because the Load and Save overrides below do the work and bypass it.
        /// </summary>
        protected override PageStatePersister PageStatePersister
        {
            get
            {
                switch (PersistenceType)
                {
                    case "session":
                        return new SessionPageStatePersister(this);
                    default:
                        return base.PageStatePersister;
                }
            }
        }

        /// <summary>
        /// Reads the posted value of the hidden field and, on save, registers it to be written into
        /// the form.
        /// </summary>
        private string ViewStateData
        {
            get { return Request.Form[_formField]; }
            set { ClientScript.RegisterHiddenField(_formField, value); }
        }

        /// <summary>
        /// In compress mode the state comes back from the hidden field, and every other mode uses
        /// the standard path with the persister chosen above.
        /// </summary>
        protected override object LoadPageStateFromPersistenceMedium()
        {
            switch (PersistenceType)
            {
                case "compress":                    
                    return ToObject(ViewStateData);
                default:
                    return base.LoadPageStateFromPersistenceMedium();
            }
        }

        /// <summary>
        /// Must stay consistent with the load method: a mode saved one way has to be read back the
        /// same way.
        /// </summary>
        protected override void SavePageStateToPersistenceMedium(object viewStateObject)
        {
            switch (PersistenceType)
            {
                case "compress":
                    ViewStateData = ToBase64String(viewStateObject);
                    break;
                default:
                    base.SavePageStateToPersistenceMedium(viewStateObject);
                    break;
            }
        }

        /// <summary>
        /// Missing setting defaults to "session"; the value is lowercased, so "Compress" and
        /// "compress" act the same, and unknown values fall back to the standard behaviour.
        /// </summary>
        private string PersistenceType
        {
            get { return (System.Configuration.ConfigurationManager.AppSettings[_configKey] ?? "session").ToLower(); }
        }
        #endregion

        #region Converting To and From Serializable Objects
        /// <summary>
        /// Converts Base64 String to a Serializable Object
        /// </summary>
        /// <param name="viewstate">Base64 string</param>
        /// <returns></returns>
        private object ToObject(string viewstate)
        {
            // An empty or absent hidden field, as on a request with no form post, loads as an
            // empty string instead of failing in Base64 decoding.
            if (string.IsNullOrEmpty(viewstate))
                return "";

            // Reverses ToBase64String: Base64 decode, gunzip, re-encode as Base64 and let
            // LosFormatter deserialize that text.
            byte[] bytes = Convert.FromBase64String(viewstate);
            LosFormatter formatter = new LosFormatter(true, string.Empty);
            return formatter.Deserialize(Convert.ToBase64String(Decompress(bytes)));
        }

        /// <summary>
        /// Converts Serializable Object to Base64 String
        /// </summary>
        /// <param name="state">SerializableObject</param>
        /// <returns></returns>
        private string ToBase64String(object state)
        {            
            // LosFormatter writes Base64 text, so its output is decoded to raw bytes before gzip
            // and encoded again after. For example, serialize, then Base64 decode, gzip and Base64
            // encode into the hidden field.
            LosFormatter formatter = new LosFormatter(true, string.Empty);
            System.IO.StringWriter writer = new System.IO.StringWriter();
            formatter.Serialize(writer, state);
            byte[] bytes = Convert.FromBase64String(writer.ToString());
            return Convert.ToBase64String(Compress(bytes));
        }

        #endregion

        /// <summary>
        /// Stores value in the session and returns the key it is stored under.
        /// </summary>
        /// <param name="value">Value to store in session string.</param>
        /// <returns>Returns a new Guid string used as the key.</returns>
        private string ToSession(string value)
        {
            // A new GUID per call makes each key unique, so stored values never overwrite each
            // other.
            string id = Guid.NewGuid().ToString();
            Session.Add(id, value);
            return id;
        }

        /// <summary>
        /// Takes a key and retrieves a value from the Session object.
        /// </summary>
        /// <param name="key">Guid or any other string key.</param>
        /// <returns></returns>
        private string FromSession(string key)
        {
            // Reads and removes in one step, so each key can be read once; a missing key yields an
            // empty string, since Convert.ToString of null returns String.Empty.
            string value = Convert.ToString(Session[key]);
            Session.Remove(key); //Must clean up Session
            return value;
        }
        #endregion

        #region ByteArray Compression/Decompression
        /// <summary>
        /// Accepts a byte array and returns a compressed array
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private byte[] Compress(byte[] b)
        {
            // The true argument leaves the MemoryStream open when the GZipStream is disposed;
            // disposing the GZipStream writes the end of the gzip data, so ToArray must come after
            // the inner using block.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {                
                // very important to pass true as third argument otherwise 
                // you will receive empty array
                using (System.IO.Compression.GZipStream dsc = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true))
                {
                    dsc.Write(b, 0, b.Length);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Accepts a byte array and returns an uncompressed array
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private byte[] Decompress(byte[] b)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ms.Write(b, 0, b.Length);
                ms.Position = 0;
                // Also opened with leaveOpen, so closing it after the read loop leaves the outer
                // MemoryStream for its using block to dispose.
                System.IO.Compression.GZipStream dsc = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress, true);
                
                using (System.IO.MemoryStream inputStream = new System.IO.MemoryStream())
                {
                    // Reads decompressed data in 4096-byte chunks into inputStream until Read
                    // returns 0, so the output size need not be known in advance.
                    byte[] oBuffer = new byte[4096];
                    int totalLength = -1;

                    totalLength = dsc.Read(oBuffer, 0, oBuffer.Length);
                    while (totalLength > 0)
                    {
                        inputStream.Write(oBuffer, 0, totalLength);
                        totalLength = dsc.Read(oBuffer, 0, oBuffer.Length);
                    }
                    dsc.Close();
                    return inputStream.ToArray();
                }
            }
        }
        #endregion
    }
    #endregion

    #region BaseDialog

    /// <summary>
    /// This class is to be used as BasePage class for all pages that will wants to work like dialog.
    /// The main propose of such page is to have client side close method
    /// </summary>
    public class BaseDialog : BasePage
    {
        /// <summary>
        /// The base constructor runs first, then isDialog is set, before any page event, so error
        /// transfers from OnInit already carry dialog=True.
        /// </summary>
        public BaseDialog()        // Constructor
        {
            isDialog = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Builds a client script that sets window.returnValue and closes the window. With
        /// RefreshOwner true the return value is the string "refresh()", naming the function
        /// BasePage.OnInit registers; otherwise it is an empty string. The script goes to
        /// gui.Script.
        /// </summary>
        protected void CloseWindow(bool RefreshOwner)
        {
            // closing the dialog using client script
            // we do not want to sanitize the code here
            // because we also need an refresh event trigger on the parent page after closure

            string script = "";

            script = "<script language=\"javascript\">" + Environment.NewLine;

            if (RefreshOwner)
                script = script + "window.returnValue = \"refresh()\";" + Environment.NewLine;
            else
                script = script + "window.returnValue = \"\";" + Environment.NewLine;

            script = script + "window.close();" + Environment.NewLine;
            script = script + "</script>" + Environment.NewLine;

            gui.Script(script);
        }
    }
    #endregion

    #region Collections

    /// <summary>
    /// Grid filter column that shows the child collections of the root search collection in a combo
    /// box with a blank first entry, and re-initialises the "SubCollectionName" column when the
    /// selection changes.
    /// </summary>
    public class CollectionFiltering : GridTemplateColumn
    {
        /// <summary>
        /// An empty table with no columns means "not loaded yet"; GetAllCollections fills it once
        /// per column instance.
        /// </summary>
        private DataTable _dtCollections = new DataTable();

        public DataTable GetAllCollections()
        {
            // THIS CAN BECOME EXTREMELY SLOW FOR USERS WITH ACCESS TO MANY COLLECTIONS...
            if (_dtCollections.Columns.Count == 0)
            {
                // The result's second column is renamed to "CollectionName", so the column's
                // DataField should name that column for the combo binding and the blank row to
                // work.
                _dtCollections = GarneRel.ConfigMgr.Query.GetChildCollections(Settings.RootSearchCollection);
                _dtCollections.Columns[1].ColumnName = "CollectionName";
            }

            return _dtCollections;
        }

        /// <summary>
        /// The combo uses DataField for both text and value and posts back when the selection
        /// changes, so the handler below can re-initialise the dependent column.
        /// </summary>
        protected override void SetupFilterControls(TableCell cell)
        {
            RadComboBox rcBox = new RadComboBox();
            rcBox.ID = "DropDownListColl";
            rcBox.AutoPostBack = true;
            rcBox.DataTextField = DataField;
            rcBox.DataValueField = DataField;
            rcBox.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(rcBox_SelectedIndexChanged);

            // A copy is used so the blank row does not enter the cached table, which would add
            // another blank row on every setup.
            DataTable newDt = GetAllCollections().Copy();
            DataRow dr = newDt.NewRow();
            dr[DataField] = "";
            // The blank row at index 0 is the "no filter" choice; GetCurrentFilterValueFromControl
            // maps its empty value to NoFilter.
            newDt.Rows.InsertAt(dr, 0);
            rcBox.DataSource = newDt;

            cell.Controls.Add(rcBox);
        }

        /// <summary>
        /// Selects the item whose text equals the current filter value; an empty value leaves the
        /// combo as it is.
        /// </summary>
        protected override void SetCurrentFilterValueToControl(TableCell cell)
        {
            if (CurrentFilterValue != "")
            {
                ((RadComboBox)cell.Controls[0]).Items.FindItemByText(CurrentFilterValue).Selected = true;
            }
        }

        protected override string GetCurrentFilterValueFromControl(TableCell cell)
        {
            // The combo's selected value becomes the filter value, and the filter function is set
            // from it in the same call.
            string strFilterValue = ((RadComboBox)cell.Controls[0]).SelectedItem.Value;

            // Empty selects NoFilter and anything else EqualTo; for example, "Servers" filters the
            // column to rows equal to "Servers".
            CurrentFilterFunction = strFilterValue != ""
                                        ? GridKnownFunction.EqualTo
                                        : GridKnownFunction.NoFilter;

            return strFilterValue;
        }

        /// <summary>
        /// Finds the dependent column by the data field "SubCollectionName" and casts it to
        /// GridTemplateColumn.
        /// </summary>
        private void rcBox_SelectedIndexChanged(System.Object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // SubCollectionFilter

            GridTemplateColumn col = (GridTemplateColumn)Owner.Columns.FindByDataField("SubCollectionName");
            // Re-initialising the sub-collection column makes it build its filter again, so
            // GetSubCollections runs against the newly chosen collection.
            col.Initialize();
        }
    }

    /// <summary>
    /// Filter column whose choices depend on the "CollectionName" column's current filter value.
    /// </summary>
    public class SubCollectionFiltering : GridTemplateColumn
    {
        /// <summary>
        /// Holds the last loaded list; _subCollectionsFor records which collection name it was
        /// loaded for.
        /// </summary>
        private DataTable _dtSubCollections = new DataTable();
        private string _subCollectionsFor;

        /// <summary>
        /// Reloads only when nothing has been loaded yet or the collection filter has changed since
        /// the last load; otherwise it returns the cached table.
        /// </summary>
        public DataTable GetSubCollections()
        {
            string collectionName;

            // determine ID of the collection
            GridColumn collCol = Owner.Columns.FindByDataField("CollectionName");
            // The collection column's current filter value; an empty value, when no collection is
            // chosen, is passed through to the queries as is.
            collectionName = collCol.CurrentFilterValue;

            if (_dtSubCollections.Columns.Count == 0 || collectionName != _subCollectionsFor)
            {
                _subCollectionsFor = collectionName;
                
                // ConfigMgr 2012 and later takes the collection name as a folder, resolves its id
                // and lists that folder's collections; older versions list the child collections
                // by name.
                if (GlobalSettings.IsConfigMgr2012Plus())
                {
                    int objectTypeId = GarneRel.ConfigMgr.Query.GetFolderID(collectionName);
                    _dtSubCollections = GarneRel.ConfigMgr.Query.GetFolderCollections(objectTypeId);
                    // if no collection is specified, this will return list of source list,
                    // even thought this might not be wanted/necessary in the filter results
                }
                else
                    _dtSubCollections = GarneRel.ConfigMgr.Query.GetChildCollections(collectionName);
                // Renamed as in CollectionFiltering, so DataField must be "SubCollectionName" for
                // the binding and for the lookup by the collection column.
                _dtSubCollections.Columns[1].ColumnName = "SubCollectionName";
            }
            return _dtSubCollections;
        }

        /// <summary>
        /// Same pattern as the collection filter: a copied table with a blank first row for "no
        /// filter", bound by DataField.
        /// </summary>
        protected override void SetupFilterControls(TableCell cell)
        {
            RadComboBox rcBox = new RadComboBox();
            rcBox.ID = "DropDownListSubColl";
            rcBox.AutoPostBack = true;
            rcBox.DataTextField = DataField;
            rcBox.DataValueField = DataField;
            rcBox.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(rcBox_SelectedIndexChanged);
            
            // GetSubCollections reads the collection column's current filter, so this column's
            // choices follow that column.
            DataTable newDt = GetSubCollections().Copy();
            DataRow dr = newDt.NewRow();
            dr[DataField] = "";
            newDt.Rows.InsertAt(dr, 0);
            rcBox.DataSource = newDt;

            cell.Controls.Add(rcBox);
        }

        protected override void SetCurrentFilterValueToControl(TableCell cell)
        {
            if (CurrentFilterValue != "")
            {
                ((RadComboBox)cell.Controls[0]).Items.FindItemByText(CurrentFilterValue).Selected = true;
            }
        }

        protected override string GetCurrentFilterValueFromControl(TableCell cell)
        {
            string strFilterValue = ((RadComboBox)cell.Controls[0]).SelectedItem.Value;

            CurrentFilterFunction = strFilterValue != ""
                                        ? GridKnownFunction.EqualTo
                                        : GridKnownFunction.NoFilter;

            return strFilterValue;
        }

        private void rcBox_Init(System.Object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {

        }

        private void rcBox_SelectedIndexChanged(System.Object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
        }
    }
    #endregion


    #region UnitType
    /// <summary>
    /// Filter column with a fixed choice between "Computer" and "User". There is no blank entry, so
    /// the filter always uses EqualTo and selecting an item applies it straight away.
    /// </summary>
    public class UnitTypeFiltering : GridTemplateColumn
    {
        protected override void SetupFilterControls(TableCell cell)
        {
            RadComboBox rcBox = new RadComboBox();
            rcBox.ID = "DropDownListUnitType";
            rcBox.AutoPostBack = true;
            rcBox.DataTextField = DataField;
            rcBox.DataValueField = DataField;
            rcBox.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(rcBox_SelectedIndexChanged);

            // Text and value are the same, so SetCurrentFilterValueToControl, which searches by
            // text, finds the item that set the filter.
            RadComboBoxItem rcItem  = new RadComboBoxItem("Computer");
            rcItem.Value = "Computer";
            rcBox.Items.Add(rcItem);

            rcItem = new RadComboBoxItem("User");
            rcItem.Value = "User";
            rcBox.Items.Add(rcItem);

            cell.Controls.Add(rcBox);
        }

        protected override void SetCurrentFilterValueToControl(TableCell cell)
        {
            if (CurrentFilterValue != "")
            {
                ((RadComboBox)cell.Controls[0]).Items.FindItemByText(CurrentFilterValue).Selected = true;
            }
        }

        protected override string GetCurrentFilterValueFromControl(TableCell cell)
        {
            string strFilterValue = ((RadComboBox)cell.Controls[0]).SelectedItem.Value;

            // Always EqualTo, because every item in this combo has a non-empty value.
            CurrentFilterFunction = GridKnownFunction.EqualTo;

            return strFilterValue;
        }


        /// <summary>
        /// The combo's parent is the filter cell and that cell's parent the grid filtering item;
        /// firing "Filter" on it applies the new value with no filter button click.
        /// </summary>
        private void rcBox_SelectedIndexChanged(System.Object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            ((GridFilteringItem)((RadComboBox)sender).Parent.Parent).FireCommandEvent("Filter", new Pair());
        }
    }
    #endregion

    #region FilterValues

    /// <summary>
    /// RadFilter field editor that shows a combo box for single-value operators and two text boxes
    /// around a between delimiter for two-value ones. Its settings live in ViewState so they
    /// survive postbacks and the copy RadFilter makes of the editor.
    /// </summary>
    public class RadFilterDropDownEditor : RadFilterDataFieldEditor
    {
        private RadComboBox _combo;
        private RadTextBox _text1;
        private RadTextBox _text2;

        /// <summary>
        /// The base copy runs first, and the extra fields are copied only when the source editor is
        /// of this same type.
        /// </summary>
        protected override void CopySettings(RadFilterDataFieldEditor baseEditor)
        {
            base.CopySettings(baseEditor);

            RadFilterDropDownEditor copiedEditor = baseEditor as RadFilterDropDownEditor;

            if (copiedEditor != null)
            {
                // Delimiter text shown between the two text boxes in two-value mode.
                base.BetweenDelimeterText = "AND";

                this.DataSourceID = copiedEditor.DataSourceID;
                this.DataTextField = copiedEditor.DataTextField;
                this.DataValueField = copiedEditor.DataValueField;
                this.values = copiedEditor.values;
            }
        }

        /// <summary>
        /// Returns one value, the combo text, for single-value operators and two, the two text
        /// boxes in order, otherwise. The result must match the mode InitializeEditor used, since
        /// only the controls of that mode exist.
        /// </summary>
        public override ArrayList ExtractValues()
        {
            ArrayList values = new ArrayList();

            if (this.IsSingleValue)
            {
                values.Add(_combo.Text);
            }
            else
            {
                values.Add(_text1.Text);
                values.Add(_text2.Text);
            }

            return values;
        }

        /// <summary>
        /// Builds only the controls of the current mode, which is why ExtractValues and
        /// SetEditorValues check IsSingleValue before touching them.
        /// </summary>
        public override void InitializeEditor(Control container)
        {
            if (this.IsSingleValue)
            {
                _combo = new RadComboBox();
                _combo.ID = "MyCombo";
                _combo.DataTextField = DataTextField;
                _combo.DataValueField = DataValueField;
                _combo.DataSourceID = DataSourceID;
                // Custom text lets the user type a value not in the list; ExtractValues reads
                // Text, not the selected value.
                _combo.AllowCustomText = true;
                _combo.MaxHeight = 400;
                _combo.Width = 200;
                _combo.Items.Clear();

                foreach (string s in values)
                {
                    _combo.Items.Add(new RadComboBoxItem(s));
                }

                container.Controls.Add(_combo);
            }
            else
            {
                _text1 = new RadTextBox();
                _text1.ID = "MyText";
                _text1.Width = 50;
                container.Controls.Add(_text1);

                // The base class adds the delimiter control between the two boxes, so the boxes
                // keep their order: first value, delimiter, second value.
                base.AddBetweenDelimeterControl(container);

                _text2 = new RadTextBox();
                _text2.ID = "MyText2";
                _text2.Width = 50;
                container.Controls.Add(_text2);
            }
        }

        /// <summary>
        /// Populates the control(s) with the filter values.
        /// </summary>
        /// <param name="values">The filter values</param>
        public override void SetEditorValues(ArrayList values)
        {
            // A null first value, as for a new expression, leaves the editor empty. In two-value
            // mode the second value is read as well, so the list must then hold two entries.
            if (values[0] == null)
                return;

            if (this.IsSingleValue)
            {
                _combo.Text = values[0].ToString();
            }
            else
            {
                _text1.Text = values[0].ToString();
                _text2.Text = values[1].ToString();
            }
        }

        /// <summary>
        /// ViewState-backed with an empty-string default, so an unset field binds as an empty name,
        /// not null.
        /// </summary>
        public string DataTextField
        {
            get { return (string)ViewState["DataTextField"] ?? String.Empty; }
            set { ViewState["DataTextField"] = value; }
        }

        /// <summary>
        /// The items the combo offers in single-value mode; unlike the string properties it has no
        /// default and reads null when never set.
        /// </summary>
        public List<string> values
        {
            get { return (List<string>)ViewState["values"]; }
            set { ViewState["values"] = value; }
        }


        public string DataValueField
        {
            get { return (string)ViewState["DataValueField"] ?? String.Empty; }
            set { ViewState["DataValueField"] = value; }
        }

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? String.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }
    }
    #endregion

}
