using ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings;

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models
{
    /// <summary>
    /// There are no comments for ConfigurationManager.Portal.Core.CmpCoreConfiguration in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("CmpCoreConfiguration")]
    public class CmpCoreConfiguration : SystemSettingsBase
    {
        
    }
}
