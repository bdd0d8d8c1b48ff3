/*
 * Declares the WCF service contract, the operations a client can call on the deployment service.
 * They cover caller access checks, lookups of computers by name, MAC address or SMBios, creating
 * and reinstalling computers, and reading OSD templates, MDT roles, OUs, sites, collections and
 * deployments. Tabular results come back as DataTable, and single values as strings, booleans,
 * ints or DateTime. AddLogEntry is the only one-way operation, and every other call waits for a
 * reply.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data;

namespace GarneRel.DeploySvc
{
    [ServiceContract]
    public interface iDeploymentService
    {
        [OperationContract]
        bool Connect();

        [OperationContract]
        bool HasAccess();

        [OperationContract]
        bool IsAdmin();

        [OperationContract]
        string WhoAmI();

        [OperationContract]
        bool ExistsComputerName(string name, bool includeObsolete);

        [OperationContract]
        bool ExistsComputerMAC(string MACAddress);

        [OperationContract]
        bool ExistsComputerSMBios(string SMBios, bool includeObsolete);

        /// <summary>
        /// SMBios comes before computerName, the reverse of the order in the method name, so
        /// positional arguments must follow the signature.
        /// </summary>
        [OperationContract]
        bool ExistsComputerNameAndSMBios(string SMBios, string computerName, bool includeObsolete);
        
        /// <summary>
        /// As above, the MAC address is the first argument and the computer name the second.
        /// </summary>
        [OperationContract]
        bool ExistsComputerNameAndMacAddress(string macAddress, string computerName, bool includeObsolete);

        [OperationContract]
        bool ExistsMAC(string MACAddress);

        [OperationContract]
        string GetComputerNameByMAC(string MACAddress);

        [OperationContract]
        string GetComputerNameBySMBios(string SMBios);

        [OperationContract]
        string GetMDTComputerNameByMAC(string MACAddress);

        [OperationContract]
        string GetMDTComputerNameBySMBios(string SMBios);

        /// <summary>
        /// Takes the numeric template ID, while GetOSDTemplateByName offers a lookup by name.
        /// </summary>
        [OperationContract]
        string GetNextComputerName(int OSDTemplate);

        [OperationContract]
        bool DeleteComputerByName(string name);

        [OperationContract]
        bool DeleteComputerByMAC(string MACAdress);

        [OperationContract]
        DataTable GetOSDTemplates();

        [OperationContract]
        DataTable GetOSDTemplateByID(int OSDTemplateID);

        [OperationContract]
        DataTable GetOSDTemplateByName(string OSDTemplateName);

        [OperationContract]
        DataTable GetMDTRoles();

        [OperationContract]
        List<int> GetMDTRolesByOSDID(int OSDTemplateID);

        [OperationContract]
        DataTable GetOUs();

        [OperationContract]
        DataTable GetOUsByOSDID(int OSDTemplateID);

        [OperationContract]
        string GetMDTComputerSetting(string computerName, string setting);
        
        [OperationContract]
        DataTable GetSites();

        [OperationContract]
        DataTable GetCollections(string startingPoint);

        [OperationContract]
        DataTable GetOSDCollections();

        /// <summary>
        /// The computer's roles are passed as a whole DataTable. The last two flags follow the
        /// primary user, so their order matters for positional callers.
        /// </summary>
        [OperationContract]
        bool CreateComputer(string Name, string MACAddress, string SMBios, string SiteServerName,
            string CollectionID, string ComputerOU, DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT);

        [OperationContract]
        bool RequestCollectionUpdate(string CollectionID);

        /// <summary>
        /// Unlike CreateComputer, this takes no site server name and no primary user. The remaining
        /// arguments keep the same relative order.
        /// </summary>
        [OperationContract]
        bool ReinstallComputer(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU,
            DataTable mdtRoles, bool AllowInstall, bool USMT);

        [OperationContract]
        string GetVersion();

        [OperationContract]
        string GetProductVersion();

        [OperationContract]
        DataTable GetMDTRolesByComputerName(string name);

        [OperationContract]
        List<string> GetComputers();

        [OperationContract]
        bool IsServer(string computerName);

        /// <summary>
        /// The return type is a non-nullable DateTime, so the contract has no null value for a
        /// collection that was never flushed.
        /// </summary>
        [OperationContract]
        DateTime GetLastCollectionFlush(string collectionID);

        [OperationContract]
        bool FlushCollectionMemberships(string collectionID, string advertisementID);

        [OperationContract]
        bool SetLastCollectionFlush(string collectionID);

        [OperationContract]
        bool AddCollectionMemberShip(string computerName, string collectionID);

        [OperationContract]
        bool ExistsCollection(string collectionID);

        [OperationContract]
        bool ExistsAdvertisement(string advertisementID);

        /// <summary>
        /// packagetype is a plain int in the contract, and the same parameter appears on
        /// HasAvailableDeployment.
        /// </summary>
        [OperationContract]
        bool HasMandatoryAssignment(string resourceID, string collectionID, int packagetype);

        [OperationContract]
        bool HasAvailableDeployment(string resourceID, string collectionID, int packagetype);

        /// <summary>
        /// Returns an int, so the contract has no separate not-found result beyond whatever number
        /// the service chooses.
        /// </summary>
        [OperationContract]
        int GetComputerResourceID(string computername, bool includeObsolete);

        [OperationContract]
        DataTable GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv();

        [OperationContract]
        bool ExistsInactiveComputerName(string name);

        [OperationContract]
        int GetInactiveComputerResourceID(string computername);

        /// <summary>
        /// Marked one-way, so the client does not wait for the service and receives no fault if the
        /// call fails on the service side.
        /// </summary>
        [OperationContract(IsOneWay=true)]
        void AddLogEntry(string logEntry);

        [OperationContract]
        DataTable GetCollectionsWithOSDTaskSequences();

        [OperationContract]
        DataTable GetTaskSequenceOSImage(string packageID);

        [OperationContract]
        bool IsMDTEnabled();

        /// <summary>
        /// A dictionary of string to string, serialized by WCF like every other result here.
        /// </summary>
        [OperationContract]
        Dictionary<string, string> GetUsers();
    }
}
