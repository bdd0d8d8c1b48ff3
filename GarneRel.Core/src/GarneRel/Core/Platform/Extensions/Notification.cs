/*
 * Builds a client for the platform action service from the configured endpoint, or from a local
 * address taken from the current request, and gives it the default network credentials.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Threading;

using System.Web.UI;

namespace GarneRel.Core.Platform.Extensions
{
    public class Notification
    {
        public static global::ConfigMgr.TickerClient.ServiceClients.Action.Container GetServiceConnection(Page page)
        {
            string endpoint = Settings.PlatformEndPoint;

            if (string.IsNullOrEmpty(endpoint))
                endpoint = page.Request.Url.Scheme + "://localhost:" + page.Request.ServerVariables["SERVER_PORT"] +
                    page.Request.ApplicationPath?.TrimEnd('/') + "/platform/api";

            var context = new global::ConfigMgr.TickerClient.ServiceClients.Action.Container(new Uri(endpoint));

            var credentials = CredentialCache.DefaultNetworkCredentials;

            Logging.AddNew(LogType.System, string.Format("Connecting to Platform service on url {0} using default network credentials for {1}", endpoint, Thread.CurrentPrincipal.Identity.Name), LogLevel.Debug);

            context.Credentials = credentials;

            return context;
        }
    }
}
