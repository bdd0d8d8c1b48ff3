/*
 * Holds the site server, user name and password for the adapter as an OData client entity derived
 * from SystemSettingsBase. Each setter first stores the value in its backing field and then calls
 * OnPropertyChanged with the property's literal name, so the base class hears of every assignment.
 */
using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager;
using ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings;

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models
{
    /// <summary>
    /// Configuration for the ConfigMrg Adapter
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("AdapterConfiguration")]
    public class AdapterConfiguration : SystemSettingsBase
    {
        
        /// <summary>
        /// OriginalNameAttribute maps this property to the name the service uses. If the property
        /// is renamed, keep that string and the one passed to OnPropertyChanged in step.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ConfigMgrSiteServer")]
        public string ConfigMgrSiteServer
        {
            get
            {
                return _ConfigMgrSiteServer;
            }
            set
            {
                this._ConfigMgrSiteServer = value;
                // Runs on every assignment, even when the new value equals the old one, because no
                // comparison is made first.
                this.OnPropertyChanged("ConfigMgrSiteServer");
            }
        }
        private string _ConfigMgrSiteServer;
    
        
        [Microsoft.OData.Client.OriginalNameAttribute("ConfigMgrUserName")]
        public string ConfigMgrUserName
        {
            get
            {
                return _ConfigMgrUserName;
            }
            set
            {
                this._ConfigMgrUserName = value;
                this.OnPropertyChanged("ConfigMgrUserName");
            }
        }
        private string _ConfigMgrUserName;
        
        
        [Microsoft.OData.Client.OriginalNameAttribute("ConfigMgrPassword")]
        public string ConfigMgrPassword
        {
            get
            {
                return _ConfigMgrPassword;
            }
            set
            {
                this._ConfigMgrPassword = value;
                this.OnPropertyChanged("ConfigMgrPassword");
            }
        }
        private string _ConfigMgrPassword;
    }
}
