/*
 * Application-level handlers for the portal. When a session starts, they clear leftover cookies
 * and build a user record from the request's Windows identity. That record is serialized to JSON,
 * encrypted with a key loaded once per application and sent as a session cookie. Requests to the
 * report viewer handler may have their path rewritten before processing. Unhandled errors are
 * either transferred to an error page or written out as an inline HTML page, whose technical
 * details appear only when debugging is enabled.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using GarneRel.Core;
using GarneRel.UI.PortalAuthentication;
using GarneRel.WebAPI;
using Newtonsoft.Json;
using Trace = System.Diagnostics.Trace;

namespace GarneRel.UI.Pages
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// Cleared at every session start but never set by this class.
        /// </summary>
        private const string PlatformCookieName = "Witc";
        private const string PortalAuthUserCookieName = "CPAuth";
        
        /// <summary>
        /// Lazy runs the key query once, on first use, and shares the result across all requests
        /// and threads; a null result falls back to a fixed string. In the default Lazy mode an
        /// exception from the query is cached, and every later access rethrows it.
        /// </summary>
        private static Lazy<string> AuthKey = new Lazy<string>(() =>
        {
            var key = Query.GetEncryptionKey();
            return key ?? "Development";
        });

        protected void Application_Start(object sender, EventArgs e)
        {
            Trace.WriteLine("Application start.");
            var elapsed = GlobalSettings.Elapsed;
            // Registers the Web API routes and settings once per application start.
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            Trace.WriteLine("Session initialized.");
            // Stored as a display string in the server's local time.
            Session["session.start"] = DateTime.Now.ToLongTimeString();

            // Both cookies are expired first, so values a browser brings back from an earlier
            // session do not survive into this one.
            DeleteCookie(PlatformCookieName);
            DeleteCookie(PortalAuthUserCookieName);

            var portalAuthUser = CreatePortalAuthUser();
            var serialize = SerializePortalAuthUser(portalAuthUser);
            // The cookie value is the Base64 text from ProtectForPortal and can be read back only
            // with the same key through UnprotectForPortal.
            var protectedAuthUser = serialize.ProtectForPortal(AuthKey.Value);

            // With no expiry this is a browser-session cookie.
            CreateCookie(PortalAuthUserCookieName, protectedAuthUser);
        }

        private void DeleteCookie(string cookieName)
        {
            // Nothing is sent when the browser did not send the cookie; otherwise an empty cookie
            // of the same name dated yesterday tells the browser to drop it.
            if (CookieExists(cookieName))
            {
                CreateCookie(cookieName, "", DateTime.Now.AddDays(-1));
            }
        }

        private PortalAuthUser CreatePortalAuthUser()
        {
            // Resolve the user's name and roles from the windows identity.
            var windowsPrincipal = User as WindowsPrincipal;
            // This is null when authentication is not Windows-based; ResolveRoles is an extension
            // method, so the call still runs on null and returns an empty role list.
            var windowsIdentity = User.Identity as WindowsIdentity;
            var userName = User.Identity.Name;
            var roles = windowsIdentity.ResolveRoles();

            // Create my own cookie format.
            return new PortalAuthUser
            {
                UserName = userName,
                Roles = roles
            };
        }

        private string SerializePortalAuthUser(PortalAuthUser portalAuthUser)
        {
            // Serialize the cookie information.
            return JsonConvert.SerializeObject(portalAuthUser);
        }

        private void CreateCookie(string name, string value, DateTime expiry)
        {
            // Create a new cookie and wipe out the old cookie by setting 
            // the expiry time to a date in the past.
            var cookie = new HttpCookie(name, value)
            {
                Expires = expiry
            };
            Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// No Expires is set, so the browser keeps this cookie only until it closes.
        /// </summary>
        private void CreateCookie(string name, string value)
        {
            var cookie = new HttpCookie(name, value);
            Response.Cookies.Add(cookie);
        }

        private bool CookieExists(string name)
        {
            // Checks the incoming request, not cookies already added to the response.
            return Request.Cookies[name] != null;
        }

        /// <summary>
        /// With debugging enabled the detail is HTML-encoded before it goes into the page;
        /// otherwise an empty string hides it and the table rows show labels only.
        /// </summary>
        private string ErrorDetail(string value)
        {
            return Context.IsDebuggingEnabled ? HttpUtility.HtmlEncode(value) : string.Empty;
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            var url = HttpContext.Current.Request.Url.PathAndQuery;
            var urlToLower = HttpContext.Current.Request.Url.ToString().ToLower();
            // Matches only when the path starts with the handler name in exactly this case and the
            // lowercased full URL contains no "iteration".
            if (url.StartsWith("/Reserved.ReportViewerWebControl.axd") && !urlToLower.Contains("iteration"))
            {
                var resourceStreamId = HttpContext.Current.Request.QueryString["ResourceStreamId"];
                if (resourceStreamId == null)
                {
                    return;
                }

                // The comparison ignores case, so
                // "/Reserved.ReportViewerWebControl.axd?ResourceStreamId=Blank.gif" is rewritten
                // to the same path and query plus "&IterationId=0".
                if (resourceStreamId.ToString().Equals("blank.gif", StringComparison.InvariantCultureIgnoreCase))
                {
                    Context.RewritePath(HttpContext.Current.Request.Url.PathAndQuery + "&IterationId=0");
                }
            }
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            var exc = Server.GetLastError();
            // The type comparison is exact, so classes derived from HttpException skip this branch
            // and get the inline page.
            if (exc.GetType() == typeof(HttpException))
            {
                // Returning without ClearError leaves these errors to ASP.NET's default handling.
                if (exc.Message.Contains("NoCatch") || exc.Message.Contains("maxUrlLength"))
                    return;

                try
                {
                    // Any exception from the transfer is swallowed, and control falls through to
                    // the inline page below.
                    Server.Transfer("HttpErrorPage.aspx");
                }
                catch (Exception)
                {
                }
            }

            var context = HttpContext.Current;
            var url = context.Request.Url.ToString();
            Response.Write("<p style='background-color:black; font-size:14pt; font-family: verdana, arial, helvetica, sans-serif'>\n");

            var divMessageHeader = "<center><img src='/gfx/risk_64.png' alt='Portal error' height='64' width='64'><br/><br/>" +
            "<table><tr><td style='background-color:orangered; color:white; text-align:center; width:500px'><p>We are sorry, something went wrong</p></td></tr></table>";

            Response.Write(divMessageHeader + "\n");
            Response.Write("It appears that True Control Center is having trouble processing some data or action for you.<br/>");
            Response.Write("You can try again shortly, or you can go to the frontpage.<br/><br/>");
            // CurrentExecutionFilePath has no query string, so the reload link drops any query
            // parameters.
            Response.Write("Click <a href='" + ((HttpApplication)sender).Request.CurrentExecutionFilePath + "'>here</a> to reload the current page.<br/>");
            Response.Write("Click <a href='/'>here</a> to go to the frontpage.<br/>");
            Response.Write("<hr/></center><br/>");

            Response.Write("<p style='font-size:9pt;font-family: verdana, arial, helvetica, sans-serif'>");
            Response.Write("<h3>Technical information</h3>\n");
            Response.Write("<table style='border:1px solid green;border-collapse:collapse;'><tr>\n");
            // The full exception text, inner exceptions included, goes to the trace listeners
            // whatever the debugging setting.
            Trace.TraceError(exc.ToString());
            // When an inner exception exists, its message, source and stack trace are shown
            // instead of the outer exception's, plus the message of one further inner level if
            // present.
            if (exc.InnerException != null)
            {
                Response.Write("<td style='border:1px solid grey;'>Message</p></td><td style='border:1px solid grey;'>" + ErrorDetail(exc.InnerException.Message) + "</td></tr>");
                Response.Write("<td style='border:1px solid grey;'><p>Source</p></td><td style='border:1px solid grey;'>" + ErrorDetail(exc.InnerException.Source) + "</td></tr>");
                Response.Write("<td style='border:1px solid grey;'><p>StackTrace</p></td><td style='width:700px;border:1px solid grey;'>" + ErrorDetail(exc.InnerException.StackTrace) + "</td></tr>");
                if (exc.InnerException.InnerException != null)
                {
                    Response.Write("<td style='border:1px solid grey;'><p>InnerException</p></td><td style='border:1px solid grey;'>" + ErrorDetail(exc.InnerException.InnerException.Message) + "</td></tr>");
                }
            }
            else
            {
                Response.Write("<td style='border:1px solid grey;'>Message</p></td><td style='border:1px solid grey;'>" + ErrorDetail(exc.Message) + "</td></tr>");
                Response.Write("<td style='border:1px solid grey;'><p>Source</p></td><td style='border:1px solid grey;'>" + ErrorDetail(exc.Source) + "</td></tr>");
                Response.Write("<td style='border:1px solid grey;'><p>StackTrace</p></td><td style='width:700px;border:1px solid grey;'>" + ErrorDetail(exc.StackTrace) + "</td></tr>");
            }
            Response.Write("</table>\n");
            Response.Write("</p>\n");
            // Clearing the error stops ASP.NET from replacing this output with its own error page.
            Server.ClearError();
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
