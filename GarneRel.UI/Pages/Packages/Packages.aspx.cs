/*
 * Tab host page that chooses the starting tab from the tabid query value, keeping the tab strip
 * and the multipage on the same index.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;



namespace GarneRel.UI.Pages.Packages
{
    public partial class Packages : GarneRel.Core.UI.BaseDialog
    {
        private string tabID = string.Empty;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // Setting the action to the bare path drops the query string from postbacks; tabID
                // is only needed on first load.
                this.Form.Action = Request.Url.AbsolutePath;
            }

            if (!IsPostBack)
            {
                if (tabID != string.Empty)
                {
                    // Both controls get the tab's Index, so tab order must match page view order;
                    // an unknown value falls back to the first tab.
                    RadTab tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID,true);
                    if (tab != null)
                    {
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        RadMultiPagePackages.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPagePackages.SelectedIndex = 0;
                    }

                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPagePackages.SelectedIndex = 0;
                }
            }
        }
    }
}
