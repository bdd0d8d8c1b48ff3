namespace GarneRel.HostingSvc.CMPDeploymentService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CMPDeploymentService.iDeploymentService")]
    public interface iDeploymentService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/Connect", ReplyAction="http://tempuri.org/iDeploymentService/ConnectResponse")]
        bool Connect();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/Connect", ReplyAction="http://tempuri.org/iDeploymentService/ConnectResponse")]
        System.Threading.Tasks.Task<bool> ConnectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasAccess", ReplyAction="http://tempuri.org/iDeploymentService/HasAccessResponse")]
        bool HasAccess();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasAccess", ReplyAction="http://tempuri.org/iDeploymentService/HasAccessResponse")]
        System.Threading.Tasks.Task<bool> HasAccessAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsAdmin", ReplyAction="http://tempuri.org/iDeploymentService/IsAdminResponse")]
        bool IsAdmin();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsAdmin", ReplyAction="http://tempuri.org/iDeploymentService/IsAdminResponse")]
        System.Threading.Tasks.Task<bool> IsAdminAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/WhoAmI", ReplyAction="http://tempuri.org/iDeploymentService/WhoAmIResponse")]
        string WhoAmI();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/WhoAmI", ReplyAction="http://tempuri.org/iDeploymentService/WhoAmIResponse")]
        System.Threading.Tasks.Task<string> WhoAmIAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerName", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameResponse")]
        bool ExistsComputerName(string name, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerName", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameResponse")]
        System.Threading.Tasks.Task<bool> ExistsComputerNameAsync(string name, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerMAC", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerMACResponse")]
        bool ExistsComputerMAC(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerMAC", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerMACResponse")]
        System.Threading.Tasks.Task<bool> ExistsComputerMACAsync(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerSMBios", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerSMBiosResponse")]
        bool ExistsComputerSMBios(string SMBios, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerSMBios", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerSMBiosResponse")]
        System.Threading.Tasks.Task<bool> ExistsComputerSMBiosAsync(string SMBios, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerNameAndSMBios", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameAndSMBiosResponse")]
        bool ExistsComputerNameAndSMBios(string SMBios, string computerName, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerNameAndSMBios", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameAndSMBiosResponse")]
        System.Threading.Tasks.Task<bool> ExistsComputerNameAndSMBiosAsync(string SMBios, string computerName, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerNameAndMacAddress", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameAndMacAddressResponse")]
        bool ExistsComputerNameAndMacAddress(string macAddress, string computerName, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsComputerNameAndMacAddress", ReplyAction="http://tempuri.org/iDeploymentService/ExistsComputerNameAndMacAddressResponse")]
        System.Threading.Tasks.Task<bool> ExistsComputerNameAndMacAddressAsync(string macAddress, string computerName, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsMAC", ReplyAction="http://tempuri.org/iDeploymentService/ExistsMACResponse")]
        bool ExistsMAC(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsMAC", ReplyAction="http://tempuri.org/iDeploymentService/ExistsMACResponse")]
        System.Threading.Tasks.Task<bool> ExistsMACAsync(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerNameByMAC", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerNameByMACResponse")]
        string GetComputerNameByMAC(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerNameByMAC", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerNameByMACResponse")]
        System.Threading.Tasks.Task<string> GetComputerNameByMACAsync(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerNameBySMBios", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerNameBySMBiosResponse")]
        string GetComputerNameBySMBios(string SMBios);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerNameBySMBios", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerNameBySMBiosResponse")]
        System.Threading.Tasks.Task<string> GetComputerNameBySMBiosAsync(string SMBios);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerNameByMAC", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerNameByMACResponse")]
        string GetMDTComputerNameByMAC(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerNameByMAC", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerNameByMACResponse")]
        System.Threading.Tasks.Task<string> GetMDTComputerNameByMACAsync(string MACAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerNameBySMBios", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerNameBySMBiosResponse")]
        string GetMDTComputerNameBySMBios(string SMBios);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerNameBySMBios", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerNameBySMBiosResponse")]
        System.Threading.Tasks.Task<string> GetMDTComputerNameBySMBiosAsync(string SMBios);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetNextComputerName", ReplyAction="http://tempuri.org/iDeploymentService/GetNextComputerNameResponse")]
        string GetNextComputerName(int OSDTemplate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetNextComputerName", ReplyAction="http://tempuri.org/iDeploymentService/GetNextComputerNameResponse")]
        System.Threading.Tasks.Task<string> GetNextComputerNameAsync(int OSDTemplate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/DeleteComputerByName", ReplyAction="http://tempuri.org/iDeploymentService/DeleteComputerByNameResponse")]
        bool DeleteComputerByName(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/DeleteComputerByName", ReplyAction="http://tempuri.org/iDeploymentService/DeleteComputerByNameResponse")]
        System.Threading.Tasks.Task<bool> DeleteComputerByNameAsync(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/DeleteComputerByMAC", ReplyAction="http://tempuri.org/iDeploymentService/DeleteComputerByMACResponse")]
        bool DeleteComputerByMAC(string MACAdress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/DeleteComputerByMAC", ReplyAction="http://tempuri.org/iDeploymentService/DeleteComputerByMACResponse")]
        System.Threading.Tasks.Task<bool> DeleteComputerByMACAsync(string MACAdress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplates", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplatesResponse")]
        System.Data.DataTable GetOSDTemplates();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplates", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplatesResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplatesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplateByID", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplateByIDResponse")]
        System.Data.DataTable GetOSDTemplateByID(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplateByID", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplateByIDResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplateByIDAsync(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplateByName", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplateByNameResponse")]
        System.Data.DataTable GetOSDTemplateByName(string OSDTemplateName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDTemplateByName", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDTemplateByNameResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplateByNameAsync(string OSDTemplateName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRoles", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesResponse")]
        System.Data.DataTable GetMDTRoles();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRoles", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetMDTRolesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRolesByOSDID", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesByOSDIDResponse")]
        int[] GetMDTRolesByOSDID(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRolesByOSDID", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesByOSDIDResponse")]
        System.Threading.Tasks.Task<int[]> GetMDTRolesByOSDIDAsync(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOUs", ReplyAction="http://tempuri.org/iDeploymentService/GetOUsResponse")]
        System.Data.DataTable GetOUs();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOUs", ReplyAction="http://tempuri.org/iDeploymentService/GetOUsResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOUsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOUsByOSDID", ReplyAction="http://tempuri.org/iDeploymentService/GetOUsByOSDIDResponse")]
        System.Data.DataTable GetOUsByOSDID(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOUsByOSDID", ReplyAction="http://tempuri.org/iDeploymentService/GetOUsByOSDIDResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOUsByOSDIDAsync(int OSDTemplateID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerSetting", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerSettingResponse")]
        string GetMDTComputerSetting(string computerName, string setting);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTComputerSetting", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTComputerSettingResponse")]
        System.Threading.Tasks.Task<string> GetMDTComputerSettingAsync(string computerName, string setting);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetSites", ReplyAction="http://tempuri.org/iDeploymentService/GetSitesResponse")]
        System.Data.DataTable GetSites();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetSites", ReplyAction="http://tempuri.org/iDeploymentService/GetSitesResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetSitesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollections", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsResponse")]
        System.Data.DataTable GetCollections(string startingPoint);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollections", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsAsync(string startingPoint);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDCollections", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDCollectionsResponse")]
        System.Data.DataTable GetOSDCollections();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetOSDCollections", ReplyAction="http://tempuri.org/iDeploymentService/GetOSDCollectionsResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetOSDCollectionsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/CreateComputer", ReplyAction="http://tempuri.org/iDeploymentService/CreateComputerResponse")]
        bool CreateComputer(string Name, string MACAddress, string SMBios, string SiteServerName, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/CreateComputer", ReplyAction="http://tempuri.org/iDeploymentService/CreateComputerResponse")]
        System.Threading.Tasks.Task<bool> CreateComputerAsync(string Name, string MACAddress, string SMBios, string SiteServerName, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/RequestCollectionUpdate", ReplyAction="http://tempuri.org/iDeploymentService/RequestCollectionUpdateResponse")]
        bool RequestCollectionUpdate(string CollectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/RequestCollectionUpdate", ReplyAction="http://tempuri.org/iDeploymentService/RequestCollectionUpdateResponse")]
        System.Threading.Tasks.Task<bool> RequestCollectionUpdateAsync(string CollectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ReinstallComputer", ReplyAction="http://tempuri.org/iDeploymentService/ReinstallComputerResponse")]
        bool ReinstallComputer(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, bool AllowInstall, bool USMT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ReinstallComputer", ReplyAction="http://tempuri.org/iDeploymentService/ReinstallComputerResponse")]
        System.Threading.Tasks.Task<bool> ReinstallComputerAsync(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, bool AllowInstall, bool USMT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetVersion", ReplyAction="http://tempuri.org/iDeploymentService/GetVersionResponse")]
        string GetVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetVersion", ReplyAction="http://tempuri.org/iDeploymentService/GetVersionResponse")]
        System.Threading.Tasks.Task<string> GetVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetProductVersion", ReplyAction="http://tempuri.org/iDeploymentService/GetProductVersionResponse")]
        string GetProductVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetProductVersion", ReplyAction="http://tempuri.org/iDeploymentService/GetProductVersionResponse")]
        System.Threading.Tasks.Task<string> GetProductVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRolesByComputerName", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesByComputerNameResponse")]
        System.Data.DataTable GetMDTRolesByComputerName(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetMDTRolesByComputerName", ReplyAction="http://tempuri.org/iDeploymentService/GetMDTRolesByComputerNameResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetMDTRolesByComputerNameAsync(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputers", ReplyAction="http://tempuri.org/iDeploymentService/GetComputersResponse")]
        string[] GetComputers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputers", ReplyAction="http://tempuri.org/iDeploymentService/GetComputersResponse")]
        System.Threading.Tasks.Task<string[]> GetComputersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsServer", ReplyAction="http://tempuri.org/iDeploymentService/IsServerResponse")]
        bool IsServer(string computerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsServer", ReplyAction="http://tempuri.org/iDeploymentService/IsServerResponse")]
        System.Threading.Tasks.Task<bool> IsServerAsync(string computerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetLastCollectionFlush", ReplyAction="http://tempuri.org/iDeploymentService/GetLastCollectionFlushResponse")]
        System.DateTime GetLastCollectionFlush(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetLastCollectionFlush", ReplyAction="http://tempuri.org/iDeploymentService/GetLastCollectionFlushResponse")]
        System.Threading.Tasks.Task<System.DateTime> GetLastCollectionFlushAsync(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/FlushCollectionMemberships", ReplyAction="http://tempuri.org/iDeploymentService/FlushCollectionMembershipsResponse")]
        bool FlushCollectionMemberships(string collectionID, string advertisementID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/FlushCollectionMemberships", ReplyAction="http://tempuri.org/iDeploymentService/FlushCollectionMembershipsResponse")]
        System.Threading.Tasks.Task<bool> FlushCollectionMembershipsAsync(string collectionID, string advertisementID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/SetLastCollectionFlush", ReplyAction="http://tempuri.org/iDeploymentService/SetLastCollectionFlushResponse")]
        bool SetLastCollectionFlush(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/SetLastCollectionFlush", ReplyAction="http://tempuri.org/iDeploymentService/SetLastCollectionFlushResponse")]
        System.Threading.Tasks.Task<bool> SetLastCollectionFlushAsync(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/AddCollectionMemberShip", ReplyAction="http://tempuri.org/iDeploymentService/AddCollectionMemberShipResponse")]
        bool AddCollectionMemberShip(string computerName, string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/AddCollectionMemberShip", ReplyAction="http://tempuri.org/iDeploymentService/AddCollectionMemberShipResponse")]
        System.Threading.Tasks.Task<bool> AddCollectionMemberShipAsync(string computerName, string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsCollection", ReplyAction="http://tempuri.org/iDeploymentService/ExistsCollectionResponse")]
        bool ExistsCollection(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsCollection", ReplyAction="http://tempuri.org/iDeploymentService/ExistsCollectionResponse")]
        System.Threading.Tasks.Task<bool> ExistsCollectionAsync(string collectionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsAdvertisement", ReplyAction="http://tempuri.org/iDeploymentService/ExistsAdvertisementResponse")]
        bool ExistsAdvertisement(string advertisementID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsAdvertisement", ReplyAction="http://tempuri.org/iDeploymentService/ExistsAdvertisementResponse")]
        System.Threading.Tasks.Task<bool> ExistsAdvertisementAsync(string advertisementID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasMandatoryAssignment", ReplyAction="http://tempuri.org/iDeploymentService/HasMandatoryAssignmentResponse")]
        bool HasMandatoryAssignment(string resourceID, string collectionID, int packagetype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasMandatoryAssignment", ReplyAction="http://tempuri.org/iDeploymentService/HasMandatoryAssignmentResponse")]
        System.Threading.Tasks.Task<bool> HasMandatoryAssignmentAsync(string resourceID, string collectionID, int packagetype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasAvailableDeployment", ReplyAction="http://tempuri.org/iDeploymentService/HasAvailableDeploymentResponse")]
        bool HasAvailableDeployment(string resourceID, string collectionID, int packagetype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/HasAvailableDeployment", ReplyAction="http://tempuri.org/iDeploymentService/HasAvailableDeploymentResponse")]
        System.Threading.Tasks.Task<bool> HasAvailableDeploymentAsync(string resourceID, string collectionID, int packagetype);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerResourceID", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerResourceIDResponse")]
        int GetComputerResourceID(string computername, bool includeObsolete);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetComputerResourceID", ReplyAction="http://tempuri.org/iDeploymentService/GetComputerResourceIDResponse")]
        System.Threading.Tasks.Task<int> GetComputerResourceIDAsync(string computername, bool includeObsolete);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdvRespo" +
            "nse")]
        System.Data.DataTable GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdvRespo" +
            "nse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdvAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsInactiveComputerName", ReplyAction="http://tempuri.org/iDeploymentService/ExistsInactiveComputerNameResponse")]
        bool ExistsInactiveComputerName(string name);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/ExistsInactiveComputerName", ReplyAction="http://tempuri.org/iDeploymentService/ExistsInactiveComputerNameResponse")]
        System.Threading.Tasks.Task<bool> ExistsInactiveComputerNameAsync(string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetInactiveComputerResourceID", ReplyAction="http://tempuri.org/iDeploymentService/GetInactiveComputerResourceIDResponse")]
        int GetInactiveComputerResourceID(string computername);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetInactiveComputerResourceID", ReplyAction="http://tempuri.org/iDeploymentService/GetInactiveComputerResourceIDResponse")]
        System.Threading.Tasks.Task<int> GetInactiveComputerResourceIDAsync(string computername);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/iDeploymentService/AddLogEntry")]
        void AddLogEntry(string logEntry);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/iDeploymentService/AddLogEntry")]
        System.Threading.Tasks.Task AddLogEntryAsync(string logEntry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollectionsWithOSDTaskSequences", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsWithOSDTaskSequencesResponse")]
        System.Data.DataTable GetCollectionsWithOSDTaskSequences();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetCollectionsWithOSDTaskSequences", ReplyAction="http://tempuri.org/iDeploymentService/GetCollectionsWithOSDTaskSequencesResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsWithOSDTaskSequencesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetTaskSequenceOSImage", ReplyAction="http://tempuri.org/iDeploymentService/GetTaskSequenceOSImageResponse")]
        System.Data.DataTable GetTaskSequenceOSImage(string packageID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetTaskSequenceOSImage", ReplyAction="http://tempuri.org/iDeploymentService/GetTaskSequenceOSImageResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetTaskSequenceOSImageAsync(string packageID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsMDTEnabled", ReplyAction="http://tempuri.org/iDeploymentService/IsMDTEnabledResponse")]
        bool IsMDTEnabled();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/IsMDTEnabled", ReplyAction="http://tempuri.org/iDeploymentService/IsMDTEnabledResponse")]
        System.Threading.Tasks.Task<bool> IsMDTEnabledAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetUsers", ReplyAction="http://tempuri.org/iDeploymentService/GetUsersResponse")]
        System.Collections.Generic.Dictionary<string, string> GetUsers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/iDeploymentService/GetUsers", ReplyAction="http://tempuri.org/iDeploymentService/GetUsersResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetUsersAsync();
    }
}
