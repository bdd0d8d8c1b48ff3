/*
 * Lists the services hosted by one service, chosen by the ServiceID query string. OnInit, which
 * runs before Page_Load, parses the ID, writes it into the headline and gives the grid rows from
 * HostedServices.GetHostingServices. Without ServiceID the headline and grid are left as the
 * markup defines them.
 */
namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core.DAL;
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;

    public partial class ServiceDetailsForm : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (Request.QueryString["ServiceID"] != null)
            {
                // int.Parse throws on a non-numeric ServiceID, so the request fails instead of
                // listing anything.
                int serviceId = int.Parse(Request.QueryString["ServiceID"]);
                this.HeadLine.Text = "Services hosted by service with the ID: " + serviceId;

                this.HostedServicesGrid.DataSource = HostedServices.GetHostingServices("SELECT * FROM HostedServices WHERE HostingService_id = " + serviceId);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
