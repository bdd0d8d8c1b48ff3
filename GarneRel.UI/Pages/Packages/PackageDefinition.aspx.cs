/*
 * Dialog page that, on first load, reads Wrapper.xml from the application root and adds one panel
 * bar item for each child node of its Package root, titled with that node's name.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using Telerik.Web.UI;

using GarneRel.Core.DAL;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Packages
{
    public partial class PackageDefinition : BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadXml();
            }
        }

        private void LoadXml()
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops loading from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(Server.MapPath("~/Wrapper.xml"));

            // Evaluated from the document node, this path matches only a root element named
            // Package.
            XmlNode node = doc.SelectSingleNode("Package");

            XmlNodeList childs = node.ChildNodes;

            foreach (XmlNode child in childs)
            {
                RadPanelItem item = new RadPanelItem(child.Name);
                RadPanelBarDefinition.Items.Add(item);
            }
        }



    }




    
}
