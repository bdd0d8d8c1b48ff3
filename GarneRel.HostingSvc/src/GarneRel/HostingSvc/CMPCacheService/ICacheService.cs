namespace GarneRel.HostingSvc.CMPCacheService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CMPCacheService.ICacheService")]
    public interface ICacheService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/SynchronizeComputers", ReplyAction="http://tempuri.org/ICacheService/SynchronizeComputersResponse")]
        void SynchronizeComputers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/SynchronizeComputers", ReplyAction="http://tempuri.org/ICacheService/SynchronizeComputersResponse")]
        System.Threading.Tasks.Task SynchronizeComputersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/SynchronizeGroups", ReplyAction="http://tempuri.org/ICacheService/SynchronizeGroupsResponse")]
        void SynchronizeGroups();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/SynchronizeGroups", ReplyAction="http://tempuri.org/ICacheService/SynchronizeGroupsResponse")]
        System.Threading.Tasks.Task SynchronizeGroupsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/StartSynchronizationThread", ReplyAction="http://tempuri.org/ICacheService/StartSynchronizationThreadResponse")]
        void StartSynchronizationThread();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/StartSynchronizationThread", ReplyAction="http://tempuri.org/ICacheService/StartSynchronizationThreadResponse")]
        System.Threading.Tasks.Task StartSynchronizationThreadAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/CancelAllSynchronization", ReplyAction="http://tempuri.org/ICacheService/CancelAllSynchronizationResponse")]
        void CancelAllSynchronization();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/CancelAllSynchronization", ReplyAction="http://tempuri.org/ICacheService/CancelAllSynchronizationResponse")]
        System.Threading.Tasks.Task CancelAllSynchronizationAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/GetSoftwareCount", ReplyAction="http://tempuri.org/ICacheService/GetSoftwareCountResponse")]
        int GetSoftwareCount();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/GetSoftwareCount", ReplyAction="http://tempuri.org/ICacheService/GetSoftwareCountResponse")]
        System.Threading.Tasks.Task<int> GetSoftwareCountAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/GetVersion", ReplyAction="http://tempuri.org/ICacheService/GetVersionResponse")]
        string GetVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICacheService/GetVersion", ReplyAction="http://tempuri.org/ICacheService/GetVersionResponse")]
        System.Threading.Tasks.Task<string> GetVersionAsync();
    }
}
