/*
 * Serves company settings over Web API. The GET action reads the settings XML from the file
 * location held in Settings and returns its outer XML as the body. The POST action of the same
 * name passes a CompanySettings object to API.Admin.CompanySettings and returns that response as
 * it is.
 */
using GarneRel.Core;
using GarneRel.UI.Controllers;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace GarneRel.UI.Controllers
{
    public class CompanySettingsController : ApiController
    {
        /// <summary>
        /// Get the CompanySettings
        /// </summary>
        /// <returns>The portalSettingType type requested</returns>
        [HttpGet]
        public HttpResponseMessage CompanySettings()
        {
            try
            {
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.OK,
                    Content = new StringContent(API.Admin.GetSettingsContentFromFile(Settings.PortalCompanySettingsContentLocation).OuterXml)
                };
            }
            catch (Exception ex)
            {
                // Any exception becomes a 500 whose body is the full exception text.
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent(ex.ToString())
                };
            }
        }

        [HttpPost]
        public HttpResponseMessage CompanySettings(CompanySettings setting) => API.Admin.CompanySettings(setting);
    }
}
