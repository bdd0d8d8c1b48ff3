using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Hosting;
using System.Xml;
using GarneRel.Core;
using GarneRel.UI.Controllers;

namespace GarneRel.UI.API
{
    public static class Admin
    {
        /// <summary>
        /// Loads the settings file (relative paths are under the web root); a missing file gives an empty CompanySettings document.
        /// </summary>
        public static XmlDocument GetSettingsContentFromFile(string location)
        {
            XmlDocument doc = new XmlDocument();
            string path = MapLocation(location);
            if (File.Exists(path))
                doc.Load(path);
            else
                doc.AppendChild(doc.CreateElement("CompanySettings"));
            return doc;
        }

        /// <summary>
        /// Saves the posted settings document to the settings file; content that is not XML is refused.
        /// </summary>
        public static HttpResponseMessage CompanySettings(CompanySettings setting)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(setting?.Content ?? string.Empty);
            }
            catch (XmlException ex)
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(ex.Message) };
            }
            doc.Save(MapLocation(Settings.PortalCompanySettingsContentLocation));
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        private static string MapLocation(string location)
        {
            return Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? string.Empty, location ?? string.Empty);
        }
    }
}
