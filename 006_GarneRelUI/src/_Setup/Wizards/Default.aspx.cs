using System;
using System.Web.UI;

namespace GarneRel.UI._Setup.Wizards
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Nothing is prepared on load; the page renders from its markup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
