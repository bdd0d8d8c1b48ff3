/*
 * Code-behind for the OSD landing page, which has no server-side logic beyond what BasePage
 * supplies.
 */
namespace GarneRel.UI.Pages.OSD
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Telerik.Web.UI;

	using GarneRel.UI.Controls;
    using GarneRel.ConfigMgr;
    using GarneRel.MDT;
	using GarneRel.Core;
	using GarneRel.Core.UI;

    public class Default : BasePage
    {      
		protected void Page_Load(object sender, EventArgs e)
		{             
		}        
    }
}
