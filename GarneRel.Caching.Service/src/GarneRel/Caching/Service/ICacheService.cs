/*
 * Declares the WCF service contract for the caching service: operations that synchronize computers
 * and groups, start or cancel background synchronization, and report a software count and a
 * version string.
 */
namespace GarneRel.Caching.Service
{
    using System.ServiceModel;

    #region Interface

    [ServiceContract]
    public interface ICacheService
    {
        #region ConfigMgr Content
        /// <summary>
        /// Synchronize computers via web service
        /// </summary>
        [OperationContract]
        void SynchronizeComputers();

        /// <summary>
        /// Synchronize groups via web service
        /// </summary>
        [OperationContract]
        void SynchronizeGroups();

        #endregion ConfigMgr Content

        #region Misc.

        /// <summary>
        /// Only members marked [OperationContract] are exposed to clients of this contract.
        /// </summary>
        [OperationContract]
        void StartSynchronizationThread();
        [OperationContract]
        void CancelAllSynchronization();

        [OperationContract]
        int GetSoftwareCount();

        [OperationContract]
        string GetVersion();
        #endregion Misc.
    }
    #endregion Interface

}
