/*
 * Shows an error page whose headline and body depend on the type query parameter: access denied,
 * database connection failure, or an unknown error. PreInit picks the dialog master when asked,
 * and Page_Load turns off caching and calls LoadData on the first request. LoadData fills a
 * literal and pushes a title, description and icon into the master's header template. For database
 * failures, IsAdmin decides whether the reader gets a setup wizard link or an administrator mail
 * link.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Helpers;

namespace GarneRel.UI
{
    public class Error : System.Web.UI.Page
    {
        protected Literal LiteralDescription;

        /// <summary>
        /// The master page can only be changed in PreInit, so this cannot move to Page_Load;
        /// TryParse accepts "true" in any case, and a missing or other value leaves isDialog false.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            bool isDialog = false;
            bool.TryParse(Request["dialog"], out isDialog);
            if (isDialog)
                this.MasterPageFile = "~/Dialog.Master";
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // A negative expiry marks the response as already stale, so browsers fetch the page
            // again instead of showing a cached copy.
            Response.Expires = -1;

            if (!Page.IsPostBack)
            {
                LoadData();

            }
        }

        private bool IsAdmin()
        {
            bool isAdmin = false;
            char[] delimiterChars = { ',', ';' };

            // Groups may be separated by commas or semicolons; "Admins;Ops" checks Admins first
            // and stops at the first group the user belongs to.
            string[] securityGroups =
                                    Settings.SystemAdministratorGroup.Split(delimiterChars);

            foreach (string sysGroup in securityGroups)
            {
                if (Security.IsMemberOf(sysGroup))
                {
                    isAdmin = true;
                    break;
                }
            }

            return isAdmin;
        }

        private void LoadData()
        {
            try
            {
                string title = "Error";
                string description = "An error occurred while loading the page. See details below...";
                string image = "~/Gfx/Icons/48x48/Clear.png";
                bool showImage = true;

                string msg = Convert.ToString(HttpContext.Current.Items["ErrorMessage"]);
                if (string.IsNullOrEmpty(msg))
                    msg = "";

                string type = Request.QueryString["type"];

                // With no type the method returns before touching the literal or the header, so
                // the page keeps its markup defaults.
                if (string.IsNullOrEmpty(type))
                    return;

                // Matching ignores case, so "AccessDenied" also selects the first case.
                switch (type.ToLower())
                {
                    case "accessdenied":
                        title = "Access Denied";
                        description = "Access to the requested page is denied due to security permissions!";
                        LiteralDescription.Text = string.Format(@"You have been denied access to the requested page.<br/><br/>Contact the <a href=""mailto:{0}"">Administrator</a> if you need access to the page.", Settings.AdminEmail);

                        break;


                    case "dbconnfailed":
                        // Tries the configured connection string and shows the returned message
                        // below the server, database and authentication settings.
                        string ErrorMsg = GarneRel.Core.Query.GetDatabaseConnectionMessage(Settings.Portal_DBConnString);
                        title = "Database Connection Failed";
                        description = "The system is unable to establish a connection to the database.";
                        LiteralDescription.Text = "SQL Server :              " + Settings.Portal_DBServer + "<br />";
                        LiteralDescription.Text = LiteralDescription.Text + "SQL Database :            " + Settings.Portal_DBName + "<br />";
                        LiteralDescription.Text = LiteralDescription.Text + "SQL Authentication Mode : " + Settings.Portal_DBAuthenticationMode + "<br /><br />";
                        LiteralDescription.Text = LiteralDescription.Text + "Error message:            " + ErrorMsg + "<br /><br />";
                        if (IsAdmin())
                        {
                            LiteralDescription.Text += "As member of the True Control Center Administrator group, you can run the <a href=\"/_setup/\"><b>Setup Wizard</b></a> to reconfigure the SQL settings.";
                        }
                        else
                        {
                            LiteralDescription.Text += string.Format(@"Contact the <a href=""mailto:{0}"">True Control Center Administrator</a> if this error persists.", Settings.AdminEmail);
                        }


                        break;

                    default:
                        LiteralDescription.Text = @"An unknown error occurred!";
                        break;
                }

                // Runs after every named type; the image and its visibility are the same for all
                // of them.
                GarneRel.UI.Controls.ContentHeaderTemplate headerTemplate = (GarneRel.UI.Controls.ContentHeaderTemplate)Master.FindControl("ContentHeaderTemplate");

                if (headerTemplate != null)
                {
                    headerTemplate.Headline = title;
                    headerTemplate.Description = description;
                    headerTemplate.Image = image;
                    headerTemplate.ShowImage = showImage;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
