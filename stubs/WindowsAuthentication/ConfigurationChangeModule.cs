// Stand-in for IIS's restart of an application whose web.config changed (Mono's host goes on serving with the old
// settings): once web.config is newer than the application's start, requests are answered 503 with a retry until
// the host (scripts/start-portal.sh) has restarted the application.
using System;
using System.IO;
using System.Web;

namespace GarneRel.Stubs.WindowsAuthentication
{
    public class ConfigurationChangeModule : IHttpModule
    {
        static readonly DateTime Started = DateTime.UtcNow;

        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) =>
            {
                HttpContext context = ((HttpApplication)sender).Context;
                if (File.GetLastWriteTimeUtc(context.Server.MapPath("~/web.config")) <= Started)
                    return;
                context.Response.StatusCode = 503;
                context.Response.AddHeader("Retry-After", "2");
                context.Response.AddHeader("Refresh", "2");
                context.Response.Write("The application is restarting.");
                ((HttpApplication)sender).CompleteRequest();
            };
        }

        public void Dispose()
        {
        }
    }
}
