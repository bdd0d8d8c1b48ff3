using ConfigMgr.TickerClient.ServiceClients.System;
using System.Runtime.Serialization.Json;



namespace PrirolioPortalBridge
{
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums;
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier;
    using Microsoft.OData.Client;
    using System.Runtime.Serialization.Json;
    using Microsoft.OData.Edm;
    using Microsoft.OData.Edm.Library;
    using ConfigMgr.TickerClient.ServiceClients.System;
}
