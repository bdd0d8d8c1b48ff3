/*
 * Serves the landing page. On the first request it hides the master page header and shows notices
 * for a session timeout and for Internet Explorer compatibility view. It also counts last year's
 * deployment summary rows per name into a pie series. It then sends the user to a start page
 * chosen from the configured browse areas, or to the dashboard for portal super-admins. Postbacks
 * skip all of this.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core.Helpers;
using GarneRel.Core.UI;
using System.Collections.Generic;
using GarneRel.Core.Classes;
using GarneRel.ConfigMgr;



namespace GarneRel.UI
{
    public class Default : BasePage
    {
        protected RadScriptBlock RadScriptCompViewCheck;
        protected RadBinaryImage RadBinaryImageLogo;

        protected void Page_Load(object sender, EventArgs e)
        {
            bool check = false;

            if (!IsPostBack)
            {
                pageHelper.QueryCheck_RadWizard(check);
                if (!check)
                {
                    LoadData();

                    // The notice appears only for timeout=yes; the comparison is case-sensitive,
                    // so "Yes" shows nothing.
                    if (Request.QueryString["timeout"] != null && Request.QueryString["timeout"].ToString().Equals("yes"))
                    {

                        gui.ShowNotification("Your Session has timed out due to inactivity.", GarneRel.Core.GUI.RadAlertIconType.Information, this.Page);
                    }

                    // The session flag is set whether or not the warning appears, so the
                    // user-agent test runs once per session.
                    if (Session["CompabilityViewCheckPerformed"] == null)
                    {
                        // Compatibility view reports the MSIE 7.0 token but keeps the Trident
                        // token, which a genuine IE 7 does not send, so both tokens must be
                        // present.
                        if (Request.UserAgent.Contains(@"Trident/") && Request.UserAgent.Contains(@"MSIE 7.0"))
                        {
                            gui.ShowNotification("Compatibility View detected. This site is running in compatibility view, " +
                            "which can cause the user interface to look odd. Please check your browsers " + 
                            "Compatibility View Settings", 
                            GarneRel.Core.GUI.RadAlertIconType.Warning, this.Page);
                        }

                        Session["CompabilityViewCheckPerformed"] = true;
                    }

                    Dictionary<string, int> dicSeries = new Dictionary<string, int>();

                    PieSeries series1 = new PieSeries();
                    // A slice with value 2 is labelled "2 deployments".
                    series1.LabelsAppearance.DataFormatString = "{0} deployments";
                    series1.TooltipsAppearance.DataFormatString = "{0} deployments";

                    // Called with a date one year before now; each returned row adds one to the
                    // count for its Name.
                    DataTable dt = Query.GetDeploymentSummary(DateTime.Now.AddYears(-1));

                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Rows named A, B, A give A = 2 and B = 1, which becomes one pie slice
                            // per distinct name.
                            if (!dicSeries.ContainsKey(dr["Name"].ToString()))
                            {
                                dicSeries.Add(dr["Name"].ToString(), 1);
                            }
                            else
                            {
                                int i = 0;
                                if (dicSeries.TryGetValue(dr["Name"].ToString(), out i))
                                {
                                    dicSeries[dr["Name"].ToString()] = i + 1;
                                }
                            }

                        }

                        foreach (KeyValuePair<string, int> kvp in dicSeries)
                        {
                            SeriesItem s = new SeriesItem();
                            s.Name = kvp.Key;
                            s.YValue = kvp.Value;
                            series1.Items.Add(s);
                        }
                    }
                }

                // Called last so the work above finishes first; the redirects pass false, so the
                // rest of the page lifecycle still runs instead of the request ending here.
                SetStartPage();
            }
        }


        /// <summary>
        /// Holds a name, a percentage and an exploded flag, all of which can be changed after
        /// construction.
        /// </summary>
        public class SWDistStat
        {
            private string _name;
            private double _percent;
            private bool _isExploded;

            public SWDistStat(string name, double percent, bool isExploded)
            {
                _name = name;
                _percent = percent;
                _isExploded = isExploded;
            }

            public string Name { get => _name; set => _name = value; }
            public double Percent { get => _percent; set => _percent = value; }
            public bool IsExploded { get => _isExploded; set => _isExploded = value; }
        }

        private void SetStartPage()
        {

            // Set start page
            if (GarneRel.Core.Security.IsPortalSuperAdmin() == false)
            {
                // Only areas of type "Browse" count; a null area list is treated as empty, which
                // leaves the user on this page.
                IList<PageAreaItem> items = GarneRel.Core.GlobalSettings.GetPageAreas() != null ? GarneRel.Core.GlobalSettings.GetPageAreas().Where(x => x.AreaType == "Browse").ToList() : new List<PageAreaItem>();

                if (items.Count > 0)
                {
                    // The area with the lowest Position decides, by its lower-cased Description;
                    // with Users at position 1 and Computers at position 2 the result is "users".
                    string page = items.OrderBy(x => x.Position).FirstOrDefault().Description.ToLower();

                    // A BrowseDashboard area overrides the position order.
                    if (items.Any(x => x.Area.Equals("BrowseDashboard")))
                    {
                        page = "dashboard";
                    }

                    // A description not listed here causes no redirect, so the user stays on this
                    // page; "software" is the only case that builds its URL from the name, giving
                    // /pages/lists/software.aspx.
                    switch (page)
                    {

                        case "dashboard":
                            Context.Response.Redirect("/pages/dashboard/index.aspx", false);
                            break;
                        case "computers":
                            Context.Response.Redirect(@"/pages/lists/computers.aspx", false);
                            break;
                        case "users":
                            Context.Response.Redirect(@"/pages/lists/users.aspx", false);
                            break;
                        case "software":
                            Context.Response.Redirect(@"/pages/lists/" + page + ".aspx", false);
                            break;
                        case "software deployments":
                            Context.Response.Redirect(@"/pages/distribution/deploy.aspx", false);
                            break;
                        case "reports":
                            Context.Response.Redirect(@"/pages/reports/list.aspx", false);
                            break;
                        case "task sequences":
                            Context.Response.Redirect(@"/pages/tasksequence/tasksequence.aspx", false);
                            break;
                        case "events":
                            Context.Response.Redirect(@"/pages/log/view.aspx", false);
                            break;
                        case "mdt roles":
                            Context.Response.Redirect(@"/pages/osd/role.aspx", false);
                            break;



                    }
                }
            }
            else
            {
                // Portal super-admins skip the area lookup and always land on the dashboard.
                Context.Response.Redirect(@"/pages/dashboard/index.aspx", false);
            }


        }

        private void LoadData()
        {

            GarneRel.UI.Controls.ContentHeaderTemplate headerTemplate = (GarneRel.UI.Controls.ContentHeaderTemplate)Master.FindControl("ContentHeaderTemplate");
            // The null check covers a master page that has no ContentHeaderTemplate control.
            if (headerTemplate != null)
            {
                headerTemplate.Visible = false;

            }
        }


    }
}
