namespace GarneRel.HostingSvc.CMPDeploymentService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class iDeploymentServiceClient : System.ServiceModel.ClientBase<iDeploymentService>, iDeploymentService {
        
        public iDeploymentServiceClient() {
        }
        
        public iDeploymentServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public iDeploymentServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public iDeploymentServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public iDeploymentServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public bool Connect() {
            return base.Channel.Connect();
        }
        
        public System.Threading.Tasks.Task<bool> ConnectAsync() {
            return base.Channel.ConnectAsync();
        }
        
        public bool HasAccess() {
            return base.Channel.HasAccess();
        }
        
        public System.Threading.Tasks.Task<bool> HasAccessAsync() {
            return base.Channel.HasAccessAsync();
        }
        
        public bool IsAdmin() {
            return base.Channel.IsAdmin();
        }
        
        public System.Threading.Tasks.Task<bool> IsAdminAsync() {
            return base.Channel.IsAdminAsync();
        }

        public string WhoAmI() {
            return base.Channel.WhoAmI();
        }
        
        public System.Threading.Tasks.Task<string> WhoAmIAsync() {
            return base.Channel.WhoAmIAsync();
        }

        public bool ExistsComputerName(string name, bool includeObsolete) {
            return base.Channel.ExistsComputerName(name, includeObsolete);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsComputerNameAsync(string name, bool includeObsolete) {
            return base.Channel.ExistsComputerNameAsync(name, includeObsolete);
        }
        
        public bool ExistsComputerMAC(string MACAddress) {
            return base.Channel.ExistsComputerMAC(MACAddress);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsComputerMACAsync(string MACAddress) {
            return base.Channel.ExistsComputerMACAsync(MACAddress);
        }
        
        public bool ExistsComputerSMBios(string SMBios, bool includeObsolete) {
            return base.Channel.ExistsComputerSMBios(SMBios, includeObsolete);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsComputerSMBiosAsync(string SMBios, bool includeObsolete) {
            return base.Channel.ExistsComputerSMBiosAsync(SMBios, includeObsolete);
        }
        
        public bool ExistsComputerNameAndSMBios(string SMBios, string computerName, bool includeObsolete) {
            return base.Channel.ExistsComputerNameAndSMBios(SMBios, computerName, includeObsolete);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsComputerNameAndSMBiosAsync(string SMBios, string computerName, bool includeObsolete) {
            return base.Channel.ExistsComputerNameAndSMBiosAsync(SMBios, computerName, includeObsolete);
        }
        
        public bool ExistsComputerNameAndMacAddress(string macAddress, string computerName, bool includeObsolete) {
            return base.Channel.ExistsComputerNameAndMacAddress(macAddress, computerName, includeObsolete);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsComputerNameAndMacAddressAsync(string macAddress, string computerName, bool includeObsolete) {
            return base.Channel.ExistsComputerNameAndMacAddressAsync(macAddress, computerName, includeObsolete);
        }
        
        public bool ExistsMAC(string MACAddress) {
            return base.Channel.ExistsMAC(MACAddress);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsMACAsync(string MACAddress) {
            return base.Channel.ExistsMACAsync(MACAddress);
        }

        public string GetComputerNameByMAC(string MACAddress) {
            return base.Channel.GetComputerNameByMAC(MACAddress);
        }
        
        public System.Threading.Tasks.Task<string> GetComputerNameByMACAsync(string MACAddress) {
            return base.Channel.GetComputerNameByMACAsync(MACAddress);
        }
        
        public string GetComputerNameBySMBios(string SMBios) {
            return base.Channel.GetComputerNameBySMBios(SMBios);
        }
        
        public System.Threading.Tasks.Task<string> GetComputerNameBySMBiosAsync(string SMBios) {
            return base.Channel.GetComputerNameBySMBiosAsync(SMBios);
        }
        
        public string GetMDTComputerNameByMAC(string MACAddress) {
            return base.Channel.GetMDTComputerNameByMAC(MACAddress);
        }
        
        public System.Threading.Tasks.Task<string> GetMDTComputerNameByMACAsync(string MACAddress) {
            return base.Channel.GetMDTComputerNameByMACAsync(MACAddress);
        }
        
        public string GetMDTComputerNameBySMBios(string SMBios) {
            return base.Channel.GetMDTComputerNameBySMBios(SMBios);
        }
        
        public System.Threading.Tasks.Task<string> GetMDTComputerNameBySMBiosAsync(string SMBios) {
            return base.Channel.GetMDTComputerNameBySMBiosAsync(SMBios);
        }
        
        public string GetNextComputerName(int OSDTemplate) {
            return base.Channel.GetNextComputerName(OSDTemplate);
        }
        
        public System.Threading.Tasks.Task<string> GetNextComputerNameAsync(int OSDTemplate) {
            return base.Channel.GetNextComputerNameAsync(OSDTemplate);
        }
        
        public bool DeleteComputerByName(string name) {
            return base.Channel.DeleteComputerByName(name);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteComputerByNameAsync(string name) {
            return base.Channel.DeleteComputerByNameAsync(name);
        }
        
        public bool DeleteComputerByMAC(string MACAdress) {
            return base.Channel.DeleteComputerByMAC(MACAdress);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteComputerByMACAsync(string MACAdress) {
            return base.Channel.DeleteComputerByMACAsync(MACAdress);
        }

        public System.Data.DataTable GetOSDTemplates() {
            return base.Channel.GetOSDTemplates();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplatesAsync() {
            return base.Channel.GetOSDTemplatesAsync();
        }
        
        public System.Data.DataTable GetOSDTemplateByID(int OSDTemplateID) {
            return base.Channel.GetOSDTemplateByID(OSDTemplateID);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplateByIDAsync(int OSDTemplateID) {
            return base.Channel.GetOSDTemplateByIDAsync(OSDTemplateID);
        }
        
        public System.Data.DataTable GetOSDTemplateByName(string OSDTemplateName) {
            return base.Channel.GetOSDTemplateByName(OSDTemplateName);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOSDTemplateByNameAsync(string OSDTemplateName) {
            return base.Channel.GetOSDTemplateByNameAsync(OSDTemplateName);
        }
        
        public System.Data.DataTable GetMDTRoles() {
            return base.Channel.GetMDTRoles();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetMDTRolesAsync() {
            return base.Channel.GetMDTRolesAsync();
        }

        public int[] GetMDTRolesByOSDID(int OSDTemplateID) {
            return base.Channel.GetMDTRolesByOSDID(OSDTemplateID);
        }
        
        public System.Threading.Tasks.Task<int[]> GetMDTRolesByOSDIDAsync(int OSDTemplateID) {
            return base.Channel.GetMDTRolesByOSDIDAsync(OSDTemplateID);
        }

        public System.Data.DataTable GetOUs() {
            return base.Channel.GetOUs();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOUsAsync() {
            return base.Channel.GetOUsAsync();
        }
        
        public System.Data.DataTable GetOUsByOSDID(int OSDTemplateID) {
            return base.Channel.GetOUsByOSDID(OSDTemplateID);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOUsByOSDIDAsync(int OSDTemplateID) {
            return base.Channel.GetOUsByOSDIDAsync(OSDTemplateID);
        }
        
        public string GetMDTComputerSetting(string computerName, string setting) {
            return base.Channel.GetMDTComputerSetting(computerName, setting);
        }
        
        public System.Threading.Tasks.Task<string> GetMDTComputerSettingAsync(string computerName, string setting) {
            return base.Channel.GetMDTComputerSettingAsync(computerName, setting);
        }

        public System.Data.DataTable GetSites() {
            return base.Channel.GetSites();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetSitesAsync() {
            return base.Channel.GetSitesAsync();
        }
        
        public System.Data.DataTable GetCollections(string startingPoint) {
            return base.Channel.GetCollections(startingPoint);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsAsync(string startingPoint) {
            return base.Channel.GetCollectionsAsync(startingPoint);
        }
        
        public System.Data.DataTable GetOSDCollections() {
            return base.Channel.GetOSDCollections();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetOSDCollectionsAsync() {
            return base.Channel.GetOSDCollectionsAsync();
        }

        public bool CreateComputer(string Name, string MACAddress, string SMBios, string SiteServerName, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT) {
            return base.Channel.CreateComputer(Name, MACAddress, SMBios, SiteServerName, CollectionID, ComputerOU, mdtRoles, primaryUser, AllowInstall, USMT);
        }
        
        public System.Threading.Tasks.Task<bool> CreateComputerAsync(string Name, string MACAddress, string SMBios, string SiteServerName, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT) {
            return base.Channel.CreateComputerAsync(Name, MACAddress, SMBios, SiteServerName, CollectionID, ComputerOU, mdtRoles, primaryUser, AllowInstall, USMT);
        }
        
        public bool RequestCollectionUpdate(string CollectionID) {
            return base.Channel.RequestCollectionUpdate(CollectionID);
        }
        
        public System.Threading.Tasks.Task<bool> RequestCollectionUpdateAsync(string CollectionID) {
            return base.Channel.RequestCollectionUpdateAsync(CollectionID);
        }
        
        public bool ReinstallComputer(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, bool AllowInstall, bool USMT) {
            return base.Channel.ReinstallComputer(Name, MACAddress, SMBios, CollectionID, ComputerOU, mdtRoles, AllowInstall, USMT);
        }
        
        public System.Threading.Tasks.Task<bool> ReinstallComputerAsync(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU, System.Data.DataTable mdtRoles, bool AllowInstall, bool USMT) {
            return base.Channel.ReinstallComputerAsync(Name, MACAddress, SMBios, CollectionID, ComputerOU, mdtRoles, AllowInstall, USMT);
        }
        
        public string GetVersion() {
            return base.Channel.GetVersion();
        }
        
        public System.Threading.Tasks.Task<string> GetVersionAsync() {
            return base.Channel.GetVersionAsync();
        }

        public string GetProductVersion() {
            return base.Channel.GetProductVersion();
        }
        
        public System.Threading.Tasks.Task<string> GetProductVersionAsync() {
            return base.Channel.GetProductVersionAsync();
        }
        
        public System.Data.DataTable GetMDTRolesByComputerName(string name) {
            return base.Channel.GetMDTRolesByComputerName(name);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetMDTRolesByComputerNameAsync(string name) {
            return base.Channel.GetMDTRolesByComputerNameAsync(name);
        }
        
        public string[] GetComputers() {
            return base.Channel.GetComputers();
        }
        
        public System.Threading.Tasks.Task<string[]> GetComputersAsync() {
            return base.Channel.GetComputersAsync();
        }
        
        public bool IsServer(string computerName) {
            return base.Channel.IsServer(computerName);
        }
        
        public System.Threading.Tasks.Task<bool> IsServerAsync(string computerName) {
            return base.Channel.IsServerAsync(computerName);
        }
        
        public System.DateTime GetLastCollectionFlush(string collectionID) {
            return base.Channel.GetLastCollectionFlush(collectionID);
        }
        
        public System.Threading.Tasks.Task<System.DateTime> GetLastCollectionFlushAsync(string collectionID) {
            return base.Channel.GetLastCollectionFlushAsync(collectionID);
        }
        
        public bool FlushCollectionMemberships(string collectionID, string advertisementID) {
            return base.Channel.FlushCollectionMemberships(collectionID, advertisementID);
        }
        
        public System.Threading.Tasks.Task<bool> FlushCollectionMembershipsAsync(string collectionID, string advertisementID) {
            return base.Channel.FlushCollectionMembershipsAsync(collectionID, advertisementID);
        }
        
        public bool SetLastCollectionFlush(string collectionID) {
            return base.Channel.SetLastCollectionFlush(collectionID);
        }
        
        public System.Threading.Tasks.Task<bool> SetLastCollectionFlushAsync(string collectionID) {
            return base.Channel.SetLastCollectionFlushAsync(collectionID);
        }
        
        public bool AddCollectionMemberShip(string computerName, string collectionID) {
            return base.Channel.AddCollectionMemberShip(computerName, collectionID);
        }
        
        public System.Threading.Tasks.Task<bool> AddCollectionMemberShipAsync(string computerName, string collectionID) {
            return base.Channel.AddCollectionMemberShipAsync(computerName, collectionID);
        }
        
        public bool ExistsCollection(string collectionID) {
            return base.Channel.ExistsCollection(collectionID);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsCollectionAsync(string collectionID) {
            return base.Channel.ExistsCollectionAsync(collectionID);
        }
        
        public bool ExistsAdvertisement(string advertisementID) {
            return base.Channel.ExistsAdvertisement(advertisementID);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsAdvertisementAsync(string advertisementID) {
            return base.Channel.ExistsAdvertisementAsync(advertisementID);
        }
        
        public bool HasMandatoryAssignment(string resourceID, string collectionID, int packagetype) {
            return base.Channel.HasMandatoryAssignment(resourceID, collectionID, packagetype);
        }
        
        public System.Threading.Tasks.Task<bool> HasMandatoryAssignmentAsync(string resourceID, string collectionID, int packagetype) {
            return base.Channel.HasMandatoryAssignmentAsync(resourceID, collectionID, packagetype);
        }
        
        public bool HasAvailableDeployment(string resourceID, string collectionID, int packagetype) {
            return base.Channel.HasAvailableDeployment(resourceID, collectionID, packagetype);
        }
        
        public System.Threading.Tasks.Task<bool> HasAvailableDeploymentAsync(string resourceID, string collectionID, int packagetype) {
            return base.Channel.HasAvailableDeploymentAsync(resourceID, collectionID, packagetype);
        }
        
        public int GetComputerResourceID(string computername, bool includeObsolete) {
            return base.Channel.GetComputerResourceID(computername, includeObsolete);
        }
        
        public System.Threading.Tasks.Task<int> GetComputerResourceIDAsync(string computername, bool includeObsolete) {
            return base.Channel.GetComputerResourceIDAsync(computername, includeObsolete);
        }
        
        public System.Data.DataTable GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv() {
            return base.Channel.GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdvAsync() {
            return base.Channel.GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdvAsync();
        }
        
        public bool ExistsInactiveComputerName(string name) {
            return base.Channel.ExistsInactiveComputerName(name);
        }
        
        public System.Threading.Tasks.Task<bool> ExistsInactiveComputerNameAsync(string name) {
            return base.Channel.ExistsInactiveComputerNameAsync(name);
        }
        
        public int GetInactiveComputerResourceID(string computername) {
            return base.Channel.GetInactiveComputerResourceID(computername);
        }
        
        public System.Threading.Tasks.Task<int> GetInactiveComputerResourceIDAsync(string computername) {
            return base.Channel.GetInactiveComputerResourceIDAsync(computername);
        }
        
        public void AddLogEntry(string logEntry) {
            base.Channel.AddLogEntry(logEntry);
        }
        
        public System.Threading.Tasks.Task AddLogEntryAsync(string logEntry) {
            return base.Channel.AddLogEntryAsync(logEntry);
        }
        
        public System.Data.DataTable GetCollectionsWithOSDTaskSequences() {
            return base.Channel.GetCollectionsWithOSDTaskSequences();
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetCollectionsWithOSDTaskSequencesAsync() {
            return base.Channel.GetCollectionsWithOSDTaskSequencesAsync();
        }
        
        public System.Data.DataTable GetTaskSequenceOSImage(string packageID) {
            return base.Channel.GetTaskSequenceOSImage(packageID);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetTaskSequenceOSImageAsync(string packageID) {
            return base.Channel.GetTaskSequenceOSImageAsync(packageID);
        }
        
        public bool IsMDTEnabled() {
            return base.Channel.IsMDTEnabled();
        }
        
        public System.Threading.Tasks.Task<bool> IsMDTEnabledAsync() {
            return base.Channel.IsMDTEnabledAsync();
        }

        public System.Collections.Generic.Dictionary<string, string> GetUsers() {
            return base.Channel.GetUsers();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetUsersAsync() {
            return base.Channel.GetUsersAsync();
        }
    }
}
