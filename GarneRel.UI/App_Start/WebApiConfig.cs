using System.Web.Http;

namespace GarneRel.WebAPI
{
    public static class WebApiConfig
    {
        /// <summary>
        /// Maps api/{controller}/{id}: the controller's GET and POST actions are chosen by verb.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
        }
    }
}
