/*
 * Builds user feedback for an ASP.NET Web Forms page: Telerik notifications, alert and confirm
 * dialogs, popup RadWindows, browser windows and modal dialogs, focus, and closing RadWindows.
 * Most instance methods build a JavaScript block as a string and register it as a startup script
 * on the page given to the constructor. The key comes from ScriptName or, if that is empty, a
 * default for each method, and it is cleared after the registration, so a name set through
 * ScriptName covers only the next script. The notification and RadWindow methods instead find
 * controls by ID on the master of the page passed in and set them up on the server. A page keeps
 * one startup script per type and key, so two calls that use the same key in one request register
 * only the first.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Telerik.Web.UI;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ServiceModel;

namespace GarneRel.Core
{
    public class GUI
    {
        /// <summary>
        /// Write-only key for the next startup-script registration. ShowSystemMessage,
        /// ShowRadAlert, ShowRadConfirm, Script, OpenWindow and both OpenDialog variants read it
        /// and then reset it to empty. CloseWindow, CloseRadWindow and SetFocus use fixed keys and
        /// ignore it.
        /// </summary>
        public string ScriptName
        {
            set
            {
                _ScriptName = value;
            }
        }

        /// <summary>
        /// Character count above which an Error notification gets a fixed 240-pixel, vertically
        /// scrolling content area.
        /// </summary>
        static int messageLength = 200;

        /// <summary>
        /// Possible values for MessageBox types
        /// </summary>
        [Flags]
        public enum MsgBoxButtons
        {
            vbOKOnly = 0,//Display OK button only (this is the default value).
            vbOKCancel = 1,//Display OK and Cancel buttons.
            vbAbortRetryIgnore = 2,//Display Abort, Retry, and Ignore buttons.
            vbYesNoCancel = 3,//Display Yes, No and Cancel buttons.
            vbYesNo = 4,//Display Yes and No buttons.
            vbRetryCancel = 5,//Display Retry and Cancel buttons.
            /// <summary>
            /// Buttons take 0 to 5, icons 16 to 64, default buttons 256 to 768 and modality 4096,
            /// so one value from each group can be added, e.g. vbYesNo + vbQuestion = 36.
            /// </summary>
            vbCritical = 16,//Display Critical Message icon.
            vbQuestion = 32,//Display Warning Query icon.
            vbExclamation = 48,//Display Warning Message icon.
            vbInformation = 64,//Display Information Message icon.
            vbDefaultButton2 = 256,//The second button is the default.
            vbDefaultButton3 = 512,//The third button is the default.
            vbDefaultButton4 = 768,//The fourth button is the default.
            vbSystemModal = 4096,//All applications are suspended until the user responds to the message box. Unless the application is the icon, specifying the vbSystemModal constant has no effect.
        }

        /// <summary>
        /// Selects the default title and sizing in ShowNotification, the popup CSS class in
        /// ShowRadAlert and the frame class in ShowSystemMessage.
        /// </summary>
        public enum RadAlertIconType
        {
            Information,
            Warning,
            Error,
            OK
        }

        /// <summary>
        /// Target of every instance startup-script registration; the constructor replaces this
        /// initial empty Page with whatever the caller passes.
        /// </summary>
        private System.Web.UI.Page _page = new System.Web.UI.Page();

        /// <summary>
        /// Empty means each method falls back to its own default key.
        /// </summary>
        string _ScriptName = "";

        /// <summary>
        /// Creates the helper for the given page.
        /// </summary>
        /// <param name="page"></param>
        public GUI(System.Web.UI.Page page)
        {
            // ShowNotification, ShowBottomRightNotification and OpenRadWindow take their own page
            // argument and do not read this field.
            _page = page;
        }

        /// <summary>
        /// Converts a custom enumeration to a string array.
        /// </summary>
        /// <param name="inType">The custom enumeration to convert.</param>
        /// <returns></returns>
        private static string[] EnumToStringArray(MsgBoxButtons inType)
        {
            // Names come from the MsgBoxButtons type alone, ordered by value, so every call
            // returns the same array.
            return Enum.GetNames(typeof(MsgBoxButtons));
        }

        /// <summary>
        /// Shows a notification popup.
        /// </summary>
        /// <param name="text">The text of the notification.</param>
        /// <param name="type">The notification type.</param>
        /// <param name="cssClass">Option: class name to be used for styling of notification popup</param>
        public void ShowNotification(string text, RadAlertIconType type, Page page, string title = null, string cssClass = null)
        {
            // Direct cast of the master page's "RadSiteNotification" control. A page without a
            // master throws here, and a master without that control leaves notification null,
            // which fails on the Text assignment.
            RadNotification notification = (Telerik.Web.UI.RadNotification)page.Master.FindControl("RadSiteNotification");

            // Collapses each pair of consecutive backslash characters into one, so a path escaped
            // once for script shows with single separators.
            text = text.Replace("\\\\", "\\");
            notification.Text = text;
            // These settings are written on every call to the one shared control, so they stay in
            // effect for any later notification in the same request.
            notification.TitleIcon = "None";
            notification.ShowCloseButton = false;
            notification.EnableRoundedCorners = false;
            // CssClass changes only when a class is given, so otherwise the control keeps whatever
            // class it already had.
            if (cssClass != null)
                notification.CssClass = string.Format("notification-popup {0}", cssClass);

            // Each case uses a fixed default title only when title is null; an empty string is
            // kept as the title.
            switch (type)
            {
                case RadAlertIconType.Information:
                    notification.Title = title ?? "True Control Center Information";
                    break;
                case RadAlertIconType.Warning:
                    notification.Title = title ?? "True Control Center Warning";
                    // Warning text fills the whole popup and scrolls only when it overflows.
                    notification.ContentContainer.Height = Unit.Percentage(100);
                    notification.ContentScrolling = NotificationScrolling.Auto;
                    break;
                case RadAlertIconType.Error:
                    notification.Title = title ?? "True Control Center Error";
                    // Length is measured after the backslash collapse: a 250-character error gets
                    // the 240-pixel scrolling area, while one of exactly 200 keeps the control's
                    // normal size.
                    if (notification.Text.Length > messageLength)
                    {
                        // The int converts implicitly to a pixel Unit.
                        notification.ContentContainer.Height = 240;
                        notification.ContentScrolling = NotificationScrolling.Y;
                    }
                    break;
                case RadAlertIconType.OK:
                    notification.Title = title ?? "True Control Center Confirmation";
                    break;
            }

            // Asks the control to display the configured popup in the browser.
            notification.Show();

        }
        /// <summary>
        /// Shows a notification popup in the botton right corner.
        /// </summary>
        /// <param name="text">The text of the notification.</param>
        public void ShowBottomRightNotification(string text, Page page)
        {
            // Changes only position and text on the shared control, so title, icon, CSS and other
            // settings stay as they were. The bottom-right position also remains for a later
            // ShowNotification in the same request.
            RadNotification notification = (Telerik.Web.UI.RadNotification)page.Master.FindControl("RadSiteNotification");
            text = text.Replace("\\\\", "\\");
            notification.Position = NotificationPosition.BottomRight;
            notification.Text = text;
            
            notification.Show();
        }

        /// <summary>
        /// Displays a small message in the botton of the page without OK button like a notification
        /// </summary>
        /// <param name="text"></param>
        /// <param name="type"></param>
        public void ShowSystemMessage(string text, RadAlertIconType type)
        {
            // Order matters: HTML encoding first makes markup in text show literally, the <br/>
            // tags added next must stay unencoded, and JavaScriptStringEncode last fits the result
            // into the double-quoted literal given to .html(). E.g. "a<b\nc" becomes
            // "a&lt;b<br/>c", then a JS-escaped form that the browser decodes back and renders as
            // two lines.
            text = HttpUtility.HtmlEncode(text);
            text = text.Replace("\n", "<br/>");
            text = text.Replace(Environment.NewLine, "<br/>");
            text = HttpUtility.JavaScriptStringEncode(text);

            string script = "<script type=\"text/javascript\">\n";
            // Toggle state shared by the click handler and hideSysMessage. The first click after
            // the message appears only clears it, which keeps the message open past the timer, and
            // the next click sets it again and hides the message.
            script += "var sysMessageHide = true;\n";
            script += "$(document).ready(function() {\n";
            // Expects page markup with an element #sysMessage containing a .txt child; the text is
            // inserted as HTML.
            script += "  $(\"#sysMessage .txt\").html(\"" + text + "\");\n";
            // Slides the box to bottom 0 over 300 ms; hideSysMessage slides it back to -65px over
            // 1000 ms.
            script += "  $(\"#sysMessage\").show().animate({bottom: '0'}, 300);\n";
            script += "  $(\"#sysMessage\").click(function(){\n";
            script += "  if (sysMessageHide){\n";
            script += "    sysMessageHide = false;\n";
            script += "  } else {\n";
            script += "    sysMessageHide = true;\n";
            script += "    hideSysMessage();\n";
            script += "  }\n";
            script += "  });\n";
            script += "\n";
            // The string form of setTimeout looks up the global hideSysMessage after 4000 ms. The
            // function is declared at the top level of this script block, which makes it global.
            script += "  setTimeout(\"hideSysMessage()\", 4000);\n";
            switch (type)
            {
                case RadAlertIconType.Warning:
                    script += "$(\"#sysMessage .frame\").addClass(\"sysMsgTypeWarning\");\n";
                    break;
                case RadAlertIconType.Error:
                    // This runs inside the ready handler, before the timer fires, so an error
                    // stays visible until clicked: the timer finds the flag false, and the first
                    // click sets it true and hides the message.
                    script += "sysMessageHide = false;";
                    script += "$(\"#sysMessage .frame\").addClass(\"sysMsgTypeError\");\n";
                    break;
                default:
                    script += "$(\"#sysMessage .frame\").addClass(\"sysMsgTypeInfo\");\n";
                    break;
            }
            script += "});\n";
            script += "\n";
            script += "function hideSysMessage(){\n";
            script += "  if (sysMessageHide){\n";
            script += "  $(\"#sysMessage\").animate({bottom: '-65px'}, 1000);\n";
            script += "  }\n";
            script += "}\n";
            script += "\n";
            script += "</script>";

            // Default key when no ScriptName was set; it is cleared again right after registering.
            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "ShowSystemMessage";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";
        }

        public void ShowRadAlert(string message)
        {
            // Single-argument form: title "Warning" and the warning icon.
            ShowRadAlert("Warning", message, RadAlertIconType.Warning);
        }
        public void ShowRadAlert(string title, string message)
        {
            // The icon defaults to Warning.
            ShowRadAlert(title, message, RadAlertIconType.Warning);
        }
        public void ShowRadAlert(string title, string message, RadAlertIconType iconType)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added in front
            // of each quote is not doubled again. Title and message end up inside single-quoted JS
            // literals, e.g. O'Neil becomes O\'Neil.
            title = title.Replace("\\", "\\\\");
            title = title.Replace("'", "\\'");
            message = message.Replace("\\", "\\\\");
            message = message.Replace("'", "\\'");

            // CRLF is replaced before bare LF, so "a\r\nb" yields one "a<br />b" with no stray
            // carriage return.
            message = message.Replace("\r\n", "<br />");
            message = message.Replace("\n", "<br />");

            // Estimated rows: one per 75 characters of the escaped text, with the 6-character tags
            // counted, plus one for each <br /> found below.
            int rowCount = message.Length / 75;
            int foundAt = 0;

            // Counts each <br /> by searching again from one past the last hit. For "a<br />b<br
            // />c" the hits are at 1 and 8, giving two extra rows; the loop stops when IndexOf
            // returns -1.
            if (message.Contains("<br />"))
            {
                do
                {
                    foundAt = message.IndexOf("<br />", foundAt);
                    rowCount += 1;
                    if (foundAt == message.Length)
                    {
                        // End of message text
                        break;
                    }
                    foundAt += 1;
                } while (message.IndexOf("<br />", foundAt) > 0);
            }

            // Height is 210 plus 10 per row; an 80-character message with one break gives 80/75 =
            // 1, plus 1, so 2 rows and 230 pixels.
            int height = 210 + rowCount * 10;
            int width = 500;
            // Width steps by length of the escaped text: up to 30 characters gives 300, 31 to 50
            // gives 400, longer gives 500; a 40-character message gets 400.
            if (message.Length <= 50 && message.Length > 30) width = 400;
            else if (message.Length <= 30) width = 300;

            string radAlertType = "";
            // OK matches no case, so radAlertType stays empty and the popup gets no icon class.
            switch (iconType)
            {
                case RadAlertIconType.Warning:
                    radAlertType = "radAlertExclamation";
                    break;
                case RadAlertIconType.Information:
                    radAlertType = "radAlertInformation";
                    break;
                case RadAlertIconType.Error:
                    radAlertType = "radAlertError";
                    break;
            }

            // Defines f, which opens radalert with the computed size and title and then appends
            // the icon class to the popup element.
            string script = "<script type=\"text/javascript\">\n";
            script += "function f(){\n";
            script += "   var oWnd = radalert('" + message + "', " + width.ToString() + ", " + height.ToString() + ", '" + title + "');\n";
            script += "   var popupElement = oWnd.get_popupElement();\n";
            script += "   popupElement.className = popupElement.className + \" " + radAlertType + "\";\n";
            // Sys.Application load handlers run on the first load and after every asynchronous
            // postback; removing f makes the alert appear only once.
            script += "   Sys.Application.remove_load(f);\n";
            script += "};\n";
            script += "Sys.Application.add_load(f);";
            script += "</script>\n";

            // Default key; the same key used twice in one request shows only the first alert.
            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "ShowRadAlert";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";
        }

        /// <summary>
        /// Shows a Telerik confirm dialog whose answer the browser writes into a hidden field named
        /// hidRadConfirmLabel.
        /// </summary>
        public void ShowRadConfirm(string title, string message)
        {
            // Escapes single quotes and converts each \n to <br /> before the text is given to
            // RadConfirm.
            title = title.Replace("'", "\\'");
            message = message.Replace("'", "\\'");
            message = message.Replace("\n", "<br />");

            // Same row estimate as ShowRadAlert.
            int rowCount = message.Length / 75;
            int foundAt = 0;
            if (message.Contains("<br />"))
            {
                do
                {
                    foundAt = message.IndexOf("<br />", foundAt);
                    rowCount += 1;
                    if (foundAt == message.Length)
                    {
                        // End of message text
                        break;
                    }
                    foundAt += 1;
                } while (message.IndexOf("<br />", foundAt) > 0);
            }

            // Base height is 110 here; a 100-character message with no breaks gives 1 row and 120
            // pixels.
            int height = 110 + rowCount * 10;
            int width = 500;
            if (message.Length <= 50 && message.Length > 30) width = 400;
            else if (message.Length <= 30) width = 300;

            // Direct cast of the master's "RadWindowManager_Global"; a master without it leaves
            // rwmGlobal null and the call at RadConfirm throws.
            RadWindowManager rwmGlobal = (Telerik.Web.UI.RadWindowManager)_page.Master.FindControl("RadWindowManager_Global");
            // Visible = false keeps this server control from rendering itself. The browser input
            // comes from RegisterHiddenField below, which renders a hidden field with that name
            // and the initial value "0".
            HtmlInputHidden hid = new HtmlInputHidden();
            hid.ID = "hidRadConfirmLabel";
            hid.Visible = false;
            _page.Form.Controls.Add(hid);
            ScriptManager.RegisterHiddenField(_page.Form.FindControl("hidRadConfirmLabel"), "hidRadConfirmLabel", "0");

            // The function name must match the callback name passed to RadConfirm; it stores the
            // user's answer in the hidden field, which is submitted with the form on the next
            // postback.
            string script = "<script type=\"text/javascript\">\n";
            script += "function confirmCallBackFn(arg) {";
            script += "document.getElementById('hidRadConfirmLabel').value=arg;}";
            script += "</script>\n";

            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "ShowRadConfirm";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);

            // Requests the client-side confirm dialog with the computed size and title.
            rwmGlobal.RadConfirm(message, "confirmCallBackFn", width, height, null, title);
            hid = (HtmlInputHidden)_page.Form.FindControl("hidRadConfirmLabel");
            string s = hid.Value;
            _ScriptName = "";
        }

        /// <summary>
        /// The error flag makes any call to this method a compile error.
        /// </summary>
        [Obsolete("Use ShowRadAlert instead!",true)]
        private void ShowMessage(string title, string message, string options)
        {
            // Empty options default to "0+64", which matches vbOKOnly plus vbInformation in
            // MsgBoxButtons.
            if (string.IsNullOrEmpty(options)) options = "0+64";
            string script = "<script language=\"vbscript\">MsgBox \"" + VBScriptReplacer(message) + "\"," + options + ", \"" + title + "\"</script>";

            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "VBMsgBox";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";
        }

        /// <summary>
        /// Registers the given script as a startup script of the page.
        /// </summary>
        /// <param name="script"></param>
        public void Script(string script)
        {
            // The script is registered verbatim without added script tags, so the caller must
            // supply its own.
            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "Script";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";
        }

        /// <summary>
        /// Opens the specified url in a new window.
        /// </summary>
        /// <param name="url"></param>
        public void OpenWindow(string url)
        {
            // Empty name and feature arguments open an unnamed window with the browser's default
            // features.
            string script = "<script type=\"text/javascript\">var load = window.open('" + url + "','','');</Script>";

            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "OpenWindow";
            // Registers through ScriptManager rather than ClientScript so the script is also
            // emitted during partial-page postbacks; the tags are already in the string, so none
            // are added.
            ScriptManager.RegisterStartupScript(_page, typeof(string), _ScriptName, script, false);
            _ScriptName = "";
        }

        /// <summary>
        /// Adds a popup RadWindow to the window manager on the page's master.
        /// </summary>
        public void OpenRadWindow(string url, int width, int height, string title, bool modal, WindowBehaviors behaviors, bool showDuringLoad, string javascriptOnClientClose, Page page)
        {
            RadWindowManager rwm = null;
            // The manager is chosen by the lower-cased master file path: a path containing
            // "page.master" is tested first, then "dialog.master". Any other master adds nothing,
            // and a page with no master file throws on ToLower.
            if (page.MasterPageFile.ToLower().Contains("page.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global");
            }
            else if (page.MasterPageFile.ToLower().Contains("dialog.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global_Dialog");
            }

            if (rwm != null)
            {
                RadWindow RadWindowForm = new RadWindow();
                // A GUID suffix gives each call its own window ID, so repeated calls add separate
                // windows.
                RadWindowForm.ID = "radWindowForm_" + Guid.NewGuid().ToString();
                // Width and height act as minimums; AutoSize lets the window grow to fit its
                // content in both directions.
                RadWindowForm.MinWidth = new System.Web.UI.WebControls.Unit(width, UnitType.Pixel);
                RadWindowForm.MinHeight = new System.Web.UI.WebControls.Unit(height, UnitType.Pixel);
                RadWindowForm.AutoSize = true;
                RadWindowForm.AutoSizeBehaviors = WindowAutoSizeBehaviors.Height | WindowAutoSizeBehaviors.Width;
                RadWindowForm.Title = title;
                RadWindowForm.Modal = modal;
                RadWindowForm.NavigateUrl = url;
                RadWindowForm.Behaviors = behaviors;
                RadWindowForm.EnableShadow = true;
                RadWindowForm.EnableTheming = true;
                RadWindowForm.KeepInScreenBounds = true;
                RadWindowForm.ShowContentDuringLoad = showDuringLoad;
                RadWindowForm.VisibleStatusbar = false;
                // Opens the window when the page renders, without any extra client script.
                RadWindowForm.VisibleOnPageLoad = true;
                RadWindowForm.OnClientClose = javascriptOnClientClose;
                // Applies to the shared manager as a whole, not only to the window added here.
                rwm.EnableViewState = false;


                rwm.Windows.Add(RadWindowForm);
            }
        }

        /// <summary>
        /// Builds the window with exactly the same steps as the nine-parameter overload above.
        /// </summary>
        public void OpenRadWindow(string url, int width, int height, string title, bool modal, WindowBehaviors behaviors, bool autoSize, bool showDuringLoad, string javascriptOnClientClose, Page page)
        {
            RadWindowManager rwm = null;
            if (page.MasterPageFile.ToLower().Contains("page.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global");
            }
            else if (page.MasterPageFile.ToLower().Contains("dialog.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global_Dialog");
            }

            if (rwm != null)
            {
                RadWindow RadWindowForm = new RadWindow();
                RadWindowForm.ID = "radWindowForm_" + Guid.NewGuid().ToString();
                RadWindowForm.MinWidth = new System.Web.UI.WebControls.Unit(width, UnitType.Pixel);
                RadWindowForm.MinHeight = new System.Web.UI.WebControls.Unit(height, UnitType.Pixel);
                RadWindowForm.AutoSize = true;
                RadWindowForm.AutoSizeBehaviors = WindowAutoSizeBehaviors.Height | WindowAutoSizeBehaviors.Width;
                RadWindowForm.Title = title;
                RadWindowForm.Modal = modal;
                RadWindowForm.NavigateUrl = url;
                RadWindowForm.Behaviors = behaviors;
                RadWindowForm.EnableShadow = true;
                RadWindowForm.EnableTheming = true;
                RadWindowForm.KeepInScreenBounds = true;
                RadWindowForm.ShowContentDuringLoad = showDuringLoad;
                RadWindowForm.VisibleStatusbar = false;
                RadWindowForm.VisibleOnPageLoad = true;
                RadWindowForm.OnClientClose = javascriptOnClientClose;
                rwm.EnableViewState = false;


                rwm.Windows.Add(RadWindowForm);
            }
        }

        /// <summary>
        /// Unlike the GUID-based overloads, the caller's formName becomes the window ID, so client
        /// script can find the window by a known name.
        /// </summary>
        public void OpenRadWindow(string url, int width, int height, string title, bool modal, WindowBehaviors behaviors, bool showDuringLoad, string javascriptOnClientClose, Page page, string formName)
        {
            RadWindowManager rwm = null;
            if (page.MasterPageFile.ToLower().Contains("page.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global");
            }
            else if (page.MasterPageFile.ToLower().Contains("dialog.master"))
            {
                rwm = (Telerik.Web.UI.RadWindowManager)page.Master.FindControl("RadWindowManager_Global_Dialog");
            }

            if (rwm != null)
            {
                RadWindow RadWindowForm = new RadWindow();
                RadWindowForm.ID = formName;
                RadWindowForm.MinWidth = new System.Web.UI.WebControls.Unit(width, UnitType.Pixel);
                RadWindowForm.MinHeight = new System.Web.UI.WebControls.Unit(height, UnitType.Pixel);
                RadWindowForm.AutoSize = true;
                RadWindowForm.AutoSizeBehaviors = WindowAutoSizeBehaviors.Height | WindowAutoSizeBehaviors.Width;
                RadWindowForm.Title = title;
                RadWindowForm.Modal = modal;
                RadWindowForm.NavigateUrl = url;
                RadWindowForm.Behaviors = behaviors;
                RadWindowForm.EnableShadow = true;
                RadWindowForm.EnableTheming = true;
                RadWindowForm.KeepInScreenBounds = true;
                RadWindowForm.ShowContentDuringLoad = showDuringLoad;
                RadWindowForm.VisibleStatusbar = false;
                RadWindowForm.VisibleOnPageLoad = true;
                RadWindowForm.OnClientClose = javascriptOnClientClose;
                rwm.EnableViewState = false;


                rwm.Windows.Add(RadWindowForm);
            }
        }

        /// <summary>
        /// Delegates with no client close handler.
        /// </summary>
        public void OpenRadWindow(string url, int width, int height, string title, bool modal, WindowBehaviors behaviors, bool showDuringLoad, Page page)
        {
            OpenRadWindow(url, width, height, title, modal, behaviors, showDuringLoad, "", page);
        }

        /// <summary>
        /// Defaults: resize, move and close behaviors, content hidden while loading, no close
        /// handler.
        /// </summary>
        public void OpenRadWindow(string url, int width, int height, string title, bool modal, Page page)
        {
            OpenRadWindow(url, width, height, title, modal, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, "", page);
        }

        public void OpenRadWindow(string url, int width, int height, string title, bool modal, string javascriptOnClientClose, Page page)
        {
            OpenRadWindow(url, width, height, title, modal, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, javascriptOnClientClose, page);
        }

        /// <summary>
        /// Minimum size comes from GlobalSettings.CurrentScreenWidth and CurrentScreenHeight, with
        /// the same defaults as the overloads above.
        /// </summary>
        public void OpenRadWindow(string url, bool fullScreenWindow, string title, bool modal, string javascriptOnClientClose, Page page)
        {
            OpenRadWindow(url, GlobalSettings.CurrentScreenWidth, GlobalSettings.CurrentScreenHeight, title, modal, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, javascriptOnClientClose, page);
        }

        /// <summary>
        /// Opens the page given as URL in a dialog box.
        /// </summary>
        /// <param name="url"></param>
        public void OpenDialog(string url, int width, int height, string arg)
        {
            // Resizable and scrolling by default.
            OpenDialog(url, width, height, arg, true, true);
        }

        /// <summary>
        /// Opens the page given as URL in a dialog box and passes the given parameter also.
        /// The dialog box can be set to non resizable if wanted.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="arg"></param>
        /// <param name="resizable"></param>
        public void OpenDialog(string url, int width, int height, string arg, bool resizable, bool scroll)
        {
            // For 600x400, resizable and no scroll, the feature string is "dialogHeight: 400px;
            // dialogWidth: 600px; edge: Raised; center: yes; help: no; resizable: yes;scroll: no;
            // status: no;".
            string resize = (resizable) ? "resizable: yes;" : "";
            string scrolling = (scroll) ? "" : "scroll: no;";
            string script = "<script type=\"text/javascript\">\n";
            script += "var retVal = window.showModalDialog(\"" + url + "\",\"" + arg + "\",\"dialogHeight: " + height + "px; dialogWidth: " + width + "px; edge: Raised; center: yes; help: no; " + resize + scrolling + " status: no;\")\n";
            // The dialog's return value is run as script in the opener; CloseWindow(true) returns
            // "refresh()", so the opener must define refresh(). An undefined value passes the
            // check, but eval(undefined) runs nothing.
            script += "if (retVal != ''){eval(retVal)}\n";
            script += "</script>\n";

            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "OpenDialog";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";
        }

        /// <summary>
        /// Opens the page given as URL in a dialog box.
        /// </summary>
        /// <param name="url"></param>
        public void OpenDialogWithRetVal(string url, int width, int height, string arg)
        {
            OpenDialogWithRetVal(url, width, height, arg, true, true);
        }

        /// <summary>
        /// Opens the page given as URL in a dialog box and passes the given parameter also.
        /// The dialog box can be set to non resizable if wanted.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="arg"></param>
        /// <param name="resizable"></param>
        public void OpenDialogWithRetVal(string url, int width, int height, string arg, bool resizable, bool scroll)
        {
            string resize = (resizable) ? "resizable: yes;" : "";
            string scrolling = (scroll) ? "" : "scroll: no;";
            string script = "<script type=\"text/javascript\">\n";
            script += "var retVal = window.showModalDialog(\"" + url + "\",\"" + arg + "\",\"dialogHeight: " + height + "px; dialogWidth: " + width + "px; edge: Raised; center: yes; help: no; " + resize + scrolling + " status: no;\")\n";
            // HiddenJsRetVal is a script identifier, not a string literal, so the page must define
            // a global variable of that name holding the target element's id; an undefined return
            // value is not written.
            script += "if (document.getElementById(HiddenJsRetVal))\n";
            script += "  if (retVal!=undefined) document.getElementById(HiddenJsRetVal).value = retVal;";
            script += "</script>\n";

            // Shares the default key "OpenDialog" with OpenDialog, so both in one request register
            // only the first.
            if (string.IsNullOrEmpty(_ScriptName)) _ScriptName = "OpenDialog";
            _page.ClientScript.RegisterStartupScript(typeof(string), _ScriptName, script);
            _ScriptName = "";

        }

        /// <summary>
        /// Closes the window and optionally refreshes the owner page.
        /// </summary>
        /// <remarks>
        /// This method only works in dialog mode (window.returnValue).
        /// </remarks>
        /// <param name="refreshOwner"></param>
        public void CloseWindow(bool refreshOwner)
        {
            // Sets window.returnValue for the opener's showModalDialog call and then closes the
            // dialog.
            string script = "";
            script = "<script type=\"text/javascript\">" + Environment.NewLine;
            // "refresh()" is the string that OpenDialog's eval runs in the owner page; an empty
            // string runs nothing.
            if (refreshOwner)
                script = script + "window.returnValue = \"refresh()\";" + Environment.NewLine;
            else
                script = script + "window.returnValue = \"\";" + Environment.NewLine;
            script = script + "window.close();" + Environment.NewLine;
            script = script + "</script>" + Environment.NewLine;

            // Fixed key that ignores and keeps ScriptName; a second call in the same request is
            // dropped.
            string script_name = "CloseWindow";
            _page.ClientScript.RegisterStartupScript(typeof(string), script_name, script);
        }
        #region RADWINDOW CONTROLS
        /// <summary>
        /// Calls a client function RadClose that the page must provide. Every CloseRadWindow
        /// overload uses the key "CloseWindow" with the page's type, so only the first per request
        /// registers, and script tags are added automatically.
        /// </summary>
        public static void CloseRadWindow(Page page)
        {
            string script_name = "CloseWindow";
            page.ClientScript.RegisterStartupScript(page.GetType(), script_name, "RadClose();", true);
        }
        public static void CloseRadWindow(Page page, string args)
        {
            string script_name = "CloseWindow";
            // args is placed between single quotes exactly as given.
            page.ClientScript.RegisterStartupScript(page.GetType(), script_name, "RadClose('" + args + "');", true);
        }
        public static void CloseRadWindow(Page page, string args, bool serializeArgs)
        {
            string script_name = "CloseWindow";
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Serialize returns a JSON string including its double quotes, so args ab produces
            // RadClose('"ab"') and the client receives the quoted text.
            string st = (js.Serialize(args));
            page.ClientScript.RegisterStartupScript(page.GetType(), script_name, "RadClose('" + st + "');", true);
        }
        /// <summary>
        /// The flag is sent as the string 'true' or 'false', e.g. RadClose('false').
        /// </summary>
        public static void CloseRadWindow(Page page, bool access)
        {
            string script_name = "CloseWindow";
            page.ClientScript.RegisterStartupScript(page.GetType(), script_name, "RadClose('" + access.ToString().ToLowerInvariant() + "');", true);
        }
        /// <summary>
        /// Sends args and the flag text as two single-quoted arguments.
        /// </summary>
        public static void CloseRadWindow(Page page, string args, bool access, string opt)
        {
            string script_name = "CloseWindow";
            page.ClientScript.RegisterStartupScript(page.GetType(), script_name, "RadClose('" + args + "','" + access.ToString().ToLowerInvariant() + "');", true);
        }

        /// <summary>
        /// The result includes the enclosing double quotes with inner quotes and backslashes
        /// escaped; say "hi" becomes "say \"hi\"".
        /// </summary>
        public static string GetSerializedJavaScriptString(string stringToClean)
        {
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            return js.Serialize(stringToClean);
        }
        #endregion
        /// <summary>
        /// Builds a script that defines SetFocus(), which looks the control up through its form's
        /// named-element collection and ignores any error. The function runs only when other client
        /// code calls it.
        /// </summary>
        public void SetFocus(Control control)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\r\n<script type=\"text/javascript\">\r\n");
            sb.Append("<!--\r\n");
            sb.Append("function SetFocus()\r\n");
            sb.Append("{\r\n");
            sb.Append("try {\r\n");
            sb.Append("\tdocument.");
            // Walks up to the enclosing HtmlForm; a control with no form ancestor ends with a null
            // parent and throws.
            Control parent = control.Parent;
            while (!(parent is HtmlForm))
            {
                parent = parent.Parent;
            }
            // Produces document.<formClientID>["<controlClientID>"].focus().
            sb.Append(parent.ClientID);
            sb.Append("[\"");
            sb.Append(control.ClientID);
            sb.Append("\"].focus();\r\n");
            sb.Append("}\r\n");
            sb.Append("catch(ex)\r\n");
            sb.Append("{\r\n");
            sb.Append("}\r\n");
            sb.Append("};\r\n");
            sb.Append("// -->\r\n");
            sb.Append("</script>");
            // Registers on the control's own page, not on _page, under the fixed key "SetFocus".
            control.Page.ClientScript.RegisterStartupScript(control.Page.GetType(), "SetFocus", sb.ToString());
        }

        /// <summary>
        /// Prepares text for a single-quoted JS literal.
        /// </summary>
        private static string JavaScriptReplacer(string message)
        {
            // Backslashes are escaped before quotes, so the escape added for a quote is not
            // doubled.
            message = message.Replace("\\", "\\\\");
            message = message.Replace("'", "\\'");

            // Where Environment.NewLine is "\r\n", CRLF becomes a literal \n first, then each bare
            // LF is widened to CRLF and converted the same way; "a\r\nb\nc" ends as a\nb\nc with
            // literal backslash-n sequences.
            message = message.Replace(Environment.NewLine, "\\n");
            message = message.Replace("\n", Environment.NewLine);
            message = message.Replace(Environment.NewLine, "\\n");

            // Each tab becomes four spaces.
            message = message.Replace("\t", "    ");
            return message;
        }

        /// <summary>
        /// Prepares text for a double-quoted VBScript string by closing the literal around each
        /// line break and joining it with vbcrlf.
        /// </summary>
        private static string VBScriptReplacer(string message)
        {
            // VBScript escapes a quote by doubling it, so He said "hi" becomes He said ""hi"".
            message = message.Replace("\"", "\"\"");
            // Double line feeds are replaced first so they become two vbcrlf joins before the
            // single \n rule below could split them.
            message = message.Replace("\n\n", "\" + vbcrlf + vbcrlf + \"");

            message = message.Replace(System.Environment.NewLine, "\" + vbcrlf + \"");
            message = message.Replace("\n", "\" + vbcrlf + \"");
            return message;
        }
    }
}
