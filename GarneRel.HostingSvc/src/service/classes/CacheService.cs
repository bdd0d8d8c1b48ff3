/*
 * Hosts the caching WCF service in-process at a configurable HTTP address and then calls it
 * through the generated `CacheServiceClient` proxy. `StartHostCachingService` works in this order:
 * it resolves the endpoint, opens a `ServiceHost` with a `WSHttpBinding` endpoint and HTTP GET
 * metadata, sets `IsWCFHosted`, and creates `client` aimed at that same address.
 * `BeginSynchronization`, `CancelSynchronization` and `GetVersion` forward to `client`, so they
 * depend on a successful start. Start, stop and the two synchronization calls log exceptions
 * instead of throwing them.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Description;
using System.Configuration;
using GarneRel.HostingSvc.CMPCacheService;

namespace service.classes
{
    public class CacheService
    {
        private CacheServiceClient client = null;
        private System.ServiceModel.ServiceHost m_Host = null;
        public Boolean IsWCFHosted = false;
        public string _endpoint = "http://localhost:8080/CachingService/";
        public static string _name = "Caching Service";

        public CacheService() { 
        }
        public CacheService(string endpoint)
        {
            _endpoint = endpoint;
        }

        public void StartHostCachingService()
        {
            try
            {
                // A non-null `CachingServiceEndPoint` setting overrides whatever endpoint the
                // constructor set.
                if (ConfigurationManager.AppSettings["CachingServiceEndPoint"] != null)
                {
                    _endpoint = ConfigurationManager.AppSettings["CachingServiceEndPoint"].ToString();
                }
                // Only when the setting exists but is empty is the address derived from the
                // deployment endpoint, by renaming the path segment: ".../DeploymentService/"
                // becomes ".../CachingService/".
                if (string.IsNullOrEmpty(_endpoint))
                {
                    if (ConfigurationManager.AppSettings["DeploymentServiceEndPoint"] != null)
                    {
                        _endpoint = ConfigurationManager.AppSettings["DeploymentServiceEndPoint"].ToString().Replace("DeploymentService", "CachingService");
                    }
                }

                // Closing an existing host first lets a repeated start release the previous
                // listener before a new host is built.
                if (m_Host != null)
                {
                    m_Host.Close();
                }

                // Reset before the attempt so that any exception below leaves the flag false.
                IsWCFHosted = false;

                Log.WriteProgress("Attempting to host Caching Service on '" + _endpoint + "'.");
                // executing the web-services
                Uri baseAddress = new Uri(_endpoint);
                m_Host = new System.ServiceModel.ServiceHost(typeof(GarneRel.Caching.Service.CacheService), baseAddress);

                // An empty relative address places the service endpoint directly at the base
                // address.
                m_Host.AddServiceEndpoint(typeof(GarneRel.Caching.Service.ICacheService), new System.ServiceModel.WSHttpBinding(), "");

                System.ServiceModel.Description.ServiceMetadataBehavior smd = new System.ServiceModel.Description.ServiceMetadataBehavior();
                // Publishes the service metadata through an HTTP GET on the base address.
                smd.HttpGetEnabled = true;
                m_Host.Description.Behaviors.Add(smd);

                // open the host
                m_Host.Open();

                // Reached only if `Open` did not throw.
                IsWCFHosted = true;
                // The binding settings come from the named client configuration, but the address
                // is overridden with `baseAddress`, so the proxy talks to the host opened just
                // above.
                client = new CacheServiceClient("WSHttpBinding_ICacheService", new System.ServiceModel.EndpointAddress(baseAddress));
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'service.classes' - WCFHosting.StartHostCachingService");
            }
        }
        public void StopHostCashingService()
        {
            try
            {
                if (m_Host != null)
                {
                    m_Host.Close();
                    m_Host = null;
                }
            }
            catch (Exception ex)
            { Log.WriteError(ex, "Error in 'service.classes' - WCFHosting.StopHostCashingService"); } // That will also catch an InvalidOperaitonException
        }

        /// <summary>
        /// A null `client` (start never succeeded) surfaces here as an exception that is logged,
        /// not thrown.
        /// </summary>
        public void BeginSynchronization()
        {
            try
            {
                client.StartSynchronizationThread();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'service.classes.BeginSynchronization");
            }
        }
        public void CancelSynchronization()
        {
            try
            {
                client.CancelAllSynchronization();
            }
            catch (Exception ex)
            { Log.WriteError(ex, "Error in 'service.classes' - WCFHosting.StopHostCashingService"); } // That will also catch an InvalidOperaitonException
        }
        /// <summary>
        /// Unlike the other calls this has no try/catch, so remote faults, or a null `client`
        /// before a successful start, reach the caller.
        /// </summary>
        public string GetVersion()
        {
            return client.GetVersion();
        }

    }
}
