/*
 * Code-behind for a basic master page that declares one form and one content placeholder and has
 * no server-side logic.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarneRel.UI
{
    public class MasterPage : System.Web.UI.MasterPage
    {
        protected HtmlForm form1;
        protected ContentPlaceHolder ContentPlaceHolder1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }

}
