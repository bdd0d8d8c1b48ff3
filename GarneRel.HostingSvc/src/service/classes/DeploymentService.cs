/*
 * Hosts the deployment WCF service in-process at a configured HTTP address and exposes its
 * operations through the generated `iDeploymentServiceClient` proxy. `StartHostDeploymentService`
 * opens a `ServiceHost` with a `WSHttpBinding` endpoint plus HTTP GET and MEX metadata. It sets
 * `IsWCFHosted` once the host is open, then builds `client` for the same address with Windows
 * impersonation allowed. Every other public method is a thin pass-through to `client` with no
 * exception handling, so each needs a prior successful start and lets remote faults propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneRel.HostingSvc.CMPDeploymentService;

namespace service.classes
{
    public class DeploymentService
    {
        private iDeploymentServiceClient client = null;
        private System.ServiceModel.ServiceHost m_Host = null;
        public Boolean IsWCFHosted = false;
        /// <summary>
        /// The initializer runs before either constructor body, so this setting must exist even
        /// when the endpoint constructor later overwrites the value; otherwise `ToString` on null
        /// throws during construction.
        /// </summary>
        public string _endpoint = System.Configuration.ConfigurationManager.AppSettings["DeploymentServiceEndPoint"].ToString();
        public static string _name = "Deployment Service";

        public DeploymentService() { 
        }
        public DeploymentService(string endpoint)
        {
            _endpoint = endpoint;
        }

        public void StartHostDeploymentService()
        {
            try
            {
                // Cleared before the attempt so that a failure anywhere below leaves it false.
                IsWCFHosted = false;

                Log.WriteProgress("Attempting to host Deployment Service on '" + _endpoint + "'.");
                // executing the web-services
                Uri baseAddress = new Uri(_endpoint);
                // The host serves the concrete service type; the contract on the next line is the
                // interface exposed at the base address via an empty relative address.
                m_Host = new System.ServiceModel.ServiceHost(typeof(GarneRel.DeploySvc.DeploymentService), baseAddress);

                m_Host.AddServiceEndpoint(typeof(GarneRel.DeploySvc.iDeploymentService), new System.ServiceModel.WSHttpBinding(), "");

                System.ServiceModel.Description.ServiceMetadataBehavior smd = new System.ServiceModel.Description.ServiceMetadataBehavior();
                smd.HttpGetEnabled = true;
                m_Host.Description.Behaviors.Add(smd);
                // Adds a WS-MetadataExchange endpoint beside the HTTP GET metadata, so tools that
                // query MEX can also fetch the contract.
                m_Host.AddServiceEndpoint(typeof(System.ServiceModel.Description.IMetadataExchange), System.ServiceModel.Description.MetadataExchangeBindings.CreateMexHttpBinding(), _endpoint + "/mex");

                m_Host.Open();
                // Set only after `Open` succeeds; the client below is created only on that same
                // success path.
                IsWCFHosted = true;

                // setup the client connection

                client = new iDeploymentServiceClient("WSHttpBinding_IDeploymentService", new System.ServiceModel.EndpointAddress(baseAddress));
                // Lets the service act as the calling Windows identity on its own machine when it
                // uses the caller's credentials.
                client.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'service.classes' - WCFHosting.StartHostDeploymentService");
            }
        }
        public void StopHostDeploymentService()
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
            { Log.WriteError(ex, "Error in 'service.classes' - WCFHosting.StopHostDeploymentService"); } // That will also catch an InvalidOperaitonException
        }

        /// <summary>
        /// Always passes false for the second parameter, so callers of this wrapper cannot choose
        /// it.
        /// </summary>
        public bool ExistsComputerName(string name)
        {
            return client.ExistsComputerName(name,false);
        }
        public bool ExistsComputerMAC(string MACAddress)
        {
            return client.ExistsComputerMAC(MACAddress);
        }
        public bool ExistsComputerSMBios(string SMBios) {
            // Also fixes the second parameter at false, matching `ExistsComputerName`.
            return client.ExistsComputerSMBios(SMBios,false);
        }
        public bool ExistsMAC(string MACAddress)
        {
            return client.ExistsMAC(MACAddress);
        }
        public string GetComputerNameByMAC(string MACAddress)
        {
            return client.GetComputerNameByMAC(MACAddress);
        }
        public string GetComputerNameBySMBios(string SMBios)
        {
            return client.GetComputerNameBySMBios(SMBios);
        }
        /// <summary>
        /// Forwards the template ID unchanged; the name is produced by the remote service.
        /// </summary>
        public string GetNextComputerName(int OSDTemplate)
        {
            return client.GetNextComputerName(OSDTemplate);
        }
        public bool DeleteComputerByName(string name)
        {
            return client.DeleteComputerByName(name);
        }
        public bool DeleteComputerByMAC(string MACAdress)
        {
            return client.DeleteComputerByMAC(MACAdress);
        }
        public System.Data.DataTable GetOSDTemplates()
        {
            return client.GetOSDTemplates();
        }
        public System.Data.DataTable GetOSDTemplateByID(int OSDTemplateID)
        {
            return client.GetOSDTemplateByID(OSDTemplateID);
        }
        public System.Data.DataTable GetOSDTemplateByName(string OSDTemplateName)
        {
            return client.GetOSDTemplateByName(OSDTemplateName);
        }
        public System.Data.DataTable GetMDTRoles()
        {
            return client.GetMDTRoles();
        }
        public List<int> GetMDTRolesByOSDID(int OSDTemplateID)
        {
            // `ToList` copies the sequence returned by the proxy into a new `List<int>` for the
            // caller.
            return client.GetMDTRolesByOSDID(OSDTemplateID).ToList();
        }
        public System.Data.DataTable GetOUs()
        {
            return client.GetOUs();
        }
        public System.Data.DataTable GetOUsByOSDID(int OSDTemplateID)
        {
            return client.GetOUsByOSDID(OSDTemplateID);
        }
        public System.Data.DataTable GetSites()
        {
            return client.GetSites();
        }
        public System.Data.DataTable GetCollections(string startingPoint)
        {
            return client.GetCollections(startingPoint);
        }
        public string GetVersion()
        {
            return client.GetVersion();
        }
        /// <summary>
        /// Separate from `GetVersion`; both are plain remote calls with no caching here.
        /// </summary>
        public string GetProductVersion()
        {
            return client.GetProductVersion();
        }
    }
}
