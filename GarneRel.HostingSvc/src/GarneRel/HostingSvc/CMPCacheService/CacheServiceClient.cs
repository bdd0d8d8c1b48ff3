/*
 * WCF client for the cache service: each method sends its call over the channel built by
 * ClientBase and returns the service's reply. The start and cancel calls return nothing.
 */
namespace GarneRel.HostingSvc.CMPCacheService {
    
    
    public class CacheServiceClient : System.ServiceModel.ClientBase<ICacheService> {
        
        /// <summary>
        /// The endpoint is read from the named client configuration, with remoteAddress used as its
        /// address.
        /// </summary>
        public CacheServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public void StartSynchronizationThread() {
            base.Channel.StartSynchronizationThread();
        }
        
        public void CancelAllSynchronization() {
            base.Channel.CancelAllSynchronization();
        }
        
        public string GetVersion() {
            return base.Channel.GetVersion();
        }
    }
}
