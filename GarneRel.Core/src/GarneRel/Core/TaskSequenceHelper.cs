/*
 * Plain data classes that hold the settings of individual task sequence steps, shaped for
 * XmlSerializer. Each step type derives from BaseTaskSequenceSettings and adds its own members.
 * PartitionSettings, NetworkAdapterSettings and ApplicationInfo are item types, held in lists by
 * the partition, network and application steps. Unmarked properties serialize as child elements
 * named after the property, and XmlAttribute properties become attributes. XmlArray and
 * XmlArrayItem pairs set the wrapper and item element names. None of the classes holds logic or
 * checks values.
 */
using GarneRel.Entity;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections.Generic;

namespace GarneRel.Core
{
    /// <summary>
    /// One entry of PartitionDiskSettings.Partitions. FileSystem, SizeUnits and Type serialize as
    /// attributes of its PartitionSettings element, and every other member serializes as a child
    /// element.
    /// </summary>
    public class PartitionSettings
    {
        public bool AssignVolumeLetter { get; set; }

        public bool Bootable { get; set; }

        [System.Xml.Serialization.XmlAttribute("FileSystem")]
        public FileSystemType FileSystem { get; set; }

        public bool QuickFormat { get; set; }

        public int Size { get; set; }

        /// <summary>
        /// The attribute is named Units, not SizeUnits, so XML that is read or written must use
        /// that name.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Units")]
        public FileSystemSizeUnit SizeUnits { get; set; }

        [System.Xml.Serialization.XmlAttribute("Type")]
        public PartitionType Type { get; set; }

        public string VolumeLetterVariable { get; set; }

        public string VolumeName { get; set; }
    }

    /// <summary>
    /// One entry of ApplyNetworkSettings.Adapters. Each array property becomes a wrapper element
    /// named after the property, holding one child element per value, named string or int.
    /// </summary>
    public class NetworkAdapterSettings
    {
        public string[] DNSServerList { get; set; }

        public bool EnableDHCP { get; set; }

        public bool EnableDNSRegistration { get; set; }

        public bool EnableFullDNSRegistration { get; set; }

        public bool EnableIPProtocolFiltering { get; set; }

        public bool EnableLMHOSTS { get; set; }

        public bool EnableTCPFiltering { get; set; }

        public bool EnableUDPFiltering { get; set; }

        public bool EnableWINS { get; set; }

        public int GatewayCostMetric { get; set; }

        public string[] Gateways { get; set; }

        public int Index { get; set; }

        public string[] IPAddressList { get; set; }

        public string[] IPProtocolFilterList { get; set; }

        public string MACAddress { get; set; }

        public string Name { get; set; }

        public string[] SubnetMask { get; set; }

        public int[] TCPFilterPortList { get; set; }

        public int TcpipNetbiosOptions { get; set; }

        public int[] UDPFilterPortList { get; set; }

        public string[] WINSServerList { get; set; }
    }

    /// <summary>
    /// Item of InstallApplicationSettings.AppInfo, written as an ApplicationInfo element inside
    /// AppInfoArray.
    /// </summary>
    public class ApplicationInfo
    {
        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Every step class below inherits these members, so adding or renaming one here changes the
    /// XML of all step types.
    /// </summary>
    public class BaseTaskSequenceSettings
    {
        /// <summary>
        /// XmlSerializer cannot handle interface-typed members such as IResultObject. Without
        /// XmlIgnore, building a serializer for any derived step type would fail. These items are
        /// never written to XML and stay null after deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<IResultObject> ContitionItems { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public bool ContinueOnError { get; set; }

        /// <summary>
        /// This enum has no XmlAttribute, unlike the enums in the derived classes, so it is written
        /// as a child element.
        /// </summary>
        public SupportedEnvironment SupportedEnvironment { get; set; }

        public int Timeout { get; set; }

    }

    public class CaptureWindowsSettings : BaseTaskSequenceSettings
    {
        public bool MigrateComputerName { get; set; }

        public bool MigrateRegistrationInfo { get; set; }

        public bool MigrateTimeZone { get; set; }
    }

    public class CaptureNetworkSettings : BaseTaskSequenceSettings
    {
        public bool MigrateAdapterSettings { get; set; }

        public bool MigrateNetworkMembership { get; set; }
    }

    public class RequestStateStoreSettings : BaseTaskSequenceSettings
    {
        public bool FallbackToNAA { get; set; }

        [System.Xml.Serialization.XmlAttribute("RequestType")]
        public StateRequestType RequestType { get; set; }

        public int SMPRetryCount { get; set; }

        public int SMPRetryTime { get; set; }

    }

    public class CaptureUserStateSettings : BaseTaskSequenceSettings
    {
        public bool EnableVerboseLogging { get; set; }

        public bool OfflineUserState { get; set; }

        public bool SkipEncryptedFiles { get; set; }

        public bool ContinueOnLockedFiles { get; set; }

        public bool UseHardlinks { get; set; }

        [System.Xml.Serialization.XmlAttribute("FileAccess")]
        public UserStateFileAccessType FileAccess { get; set; }

        [System.Xml.Serialization.XmlAttribute("Mode")]
        public UserStateMode Mode { get; set; }

        public string UsmtPackageID { get; set; }

        /// <summary>
        /// ConfigFiles is an array here but a List in RestoreUserStateSettings. XmlSerializer
        /// writes both as a ConfigFiles element with string children, so the two XML shapes match.
        /// </summary>
        public string[] ConfigFiles { get; set; }
    }

    /// <summary>
    /// Adds no members and carries only the base settings. Its root element name, taken from the
    /// class name, is what marks a serialized step of this kind.
    /// </summary>
    public class ReleaseStateStoreSettings : BaseTaskSequenceSettings
    {
    }

    public class DisableBitlockerSettings : BaseTaskSequenceSettings
    {
        public string TargetDrive { get; set; }
    }

    public class RebootSettings : BaseTaskSequenceSettings
    {
        public string Message { get; set; }

        [System.Xml.Serialization.XmlAttribute("Target")]
        public RebootTarget Target { get; set; }

        public int MessageTimeout { get; set; }
    }

    public class PartitionDiskSettings : BaseTaskSequenceSettings
    {
        public bool DiskpartBiosCompatibilityMode { get; set; }

        [System.Xml.Serialization.XmlAttribute("DiskType")]
        public PartitionDiskType DiskType { get; set; }

        public int DiskIndex { get; set; }

        public bool GPTBootDisk { get; set; }

        [System.Xml.Serialization.XmlAttribute("PartitionStyle")]
        public PartitionDiskStyle PartitionStyle { get; set; }

        /// <summary>
        /// XmlElement on a list drops the wrapper element. Each partition is written as a
        /// PartitionSettings element directly under the step element, and on reading each such
        /// element is appended to Partitions in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "PartitionSettings")]
        public List<PartitionSettings> Partitions { get; set; }
    }

    /// <summary>
    /// Like ReleaseStateStoreSettings, it adds nothing to the base, and only its element name
    /// distinguishes it.
    /// </summary>
    public class GroupSettings : BaseTaskSequenceSettings
    {
    }

    public class EnableBitLockerSettings : BaseTaskSequenceSettings
    {
        [System.Xml.Serialization.XmlAttribute("CreateRecoveryPassword")]
        public RecoveryPasswordType CreateRecoveryPassword { get; set; }

        [System.Xml.Serialization.XmlAttribute("Mode")]
        public KeyProtectorMode Mode { get; set; }

        public string PIN { get; set; }

        public string StartupKeyDrive { get; set; }

        public string TargetDrive { get; set; }

        public bool WaitForEncryption { get; set; }
    }

    public class PreprovisionBitLockerSettings : BaseTaskSequenceSettings
    {
        [System.Xml.Serialization.XmlAttribute("DestinationType")]
        public OSDestination DestinationType { get; set; }

        public int DestinationDisk { get; set; }

        public string DestinationLogicalDrive { get; set; }

        public int DestinationPartition { get; set; }

        public string DestinationVariable { get; set; }

        public bool SkipWhenTPMInvalid { get; set; }
    }

    /// <summary>
    /// DestinationType and ApplySourceType become attributes, and every other member is a child
    /// element.
    /// </summary>
    public class ApplyOperatingSystemSettings: BaseTaskSequenceSettings
    {
        [System.Xml.Serialization.XmlAttribute("DestinationType")]
        public OSDestination DestinationType { get; set; }

        [System.Xml.Serialization.XmlAttribute("ApplySourceType")]
        public OSApplySource ApplySourceType { get; set; }

        public string ConfigFileName { get; set; }

        public string ConfigFilePackage { get; set; }

        public int DestinationDisk { get; set; }

        public string DestinationLogicalDrive { get; set; }

        public int DestinationPartition { get; set; }

        public string DestinationVariable { get; set; }

        public int ImageIndex { get; set; }

        public string ImagePackageID { get; set; }

        public int InstallEditionIndex { get; set; }

        public string InstallPackageID { get; set; }

        public bool RunFromNet { get; set; }
    }

    public class ApplyWindowsSettings : BaseTaskSequenceSettings
    {
        public string AdminPassword { get; set; }

        public string ComputerName { get; set; }

        public string ProductKey { get; set; }

        public bool RandomAdminPassword { get; set; }

        public string RegisteredOrgName { get; set; }

        public string RegisteredUserName { get; set; }

        [System.Xml.Serialization.XmlAttribute("ServerLicenseMode")]
        public ServerLicenseMode ServerLicenseMode { get; set; }

        public int ServerLicenseConnectionLimit { get; set; }

        public string TimeZone { get; set; }
    }

    public class ApplyNetworkSettings : BaseTaskSequenceSettings
    {
        /// <summary>
        /// Written as one Adapters element holding a NetworkAdapterSettings element per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArray("Adapters"),
         System.Xml.Serialization.XmlArrayItem("NetworkAdapterSettings")]
        public List<NetworkAdapterSettings> Adapters { get; set; }

        public string DNSDomain { get; set; }

        public List<string> DNSSuffixSearchOrder { get; set; }

        public string DomainName { get; set; }

        public string DomainOUName { get; set; }

        public string DomainPassword { get; set; }

        public string DomainUsername { get; set; }

        public bool EnableTCPIPFiltering { get; set; }

        public string WorkgroupName { get; set; }

        [System.Xml.Serialization.XmlAttribute("NetworkJoinType")]
        public JoinType NetworkJoinType { get; set; }

        /// <summary>
        /// Stored on its own; nothing in this class ties it to the number of entries in Adapters.
        /// </summary>
        public int NumAdapters { get; set; }
    }

    public class AutoApplyDriverSettings : BaseTaskSequenceSettings
    {
        /// <summary>
        /// Written as a CategoryArray element containing one CategoryName element per string.
        /// </summary>
        [System.Xml.Serialization.XmlArray("CategoryArray"),
         System.Xml.Serialization.XmlArrayItem("CategoryName")]
        public List<string> CategoryList { get; set; }

        public bool BestMatch { get; set; }

        public bool UnsignedDriver { get; set; }
    }

    public class SetupWindowsAndConfigMgrSettings : BaseTaskSequenceSettings
    {
        public string ClientInstallProperties { get; set; }

        public string ClientPackageID { get; set; }

        public string ClientPreProductionPackageID { get; set; }
    }

    public class RestoreUserStateSettings : BaseTaskSequenceSettings
    {
        public List<string> ConfigFiles { get; set; }

        public bool ContinueOnRestore { get; set; }

        public bool EnableVerboseLogging { get; set; }

        public bool LocalAccounts { get; set; }

        public string LocalAccountPassword { get; set; }

        [System.Xml.Serialization.XmlAttribute("Mode")]
        public UserStateMode Mode { get; set; }

        public string UsmtRestorePackageID { get; set; }
    }

    public class SetVariableSettings: BaseTaskSequenceSettings
    {
        public string VariableName { get; set; }

        public string VariableValue { get; set; }
    }

    public class InstallUpdateSettings : BaseTaskSequenceSettings
    {
        [System.Xml.Serialization.XmlAttribute("Target")]
        public UpdateTarget Target { get; set; }

        public bool UseCache { get; set; }

        /// <summary>
        /// RetryCount is text here and in the two install classes below, so any string is accepted
        /// on reading and written back verbatim.
        /// </summary>
        public string RetryCount { get; set; }

    }
    public class InstallApplicationSettings : BaseTaskSequenceSettings
    {
        /// <summary>
        /// Written as an AppInfoArray element holding one ApplicationInfo element per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArray("AppInfoArray"),
         System.Xml.Serialization.XmlArrayItem("ApplicationInfo")]
        public List<ApplicationInfo> AppInfo { get; set; }

        public bool ContinueOnInstallError { get; set; }

        public string ApplicationName { get; set; }

        public string BaseVariableName { get; set; }

        /// <summary>
        /// Like NumAdapters, it is not tied to the length of AppInfo by anything in this class.
        /// </summary>
        public int NumApps { get; set; }

        public string RetryCount { get; set; }
    }

    public class InstallSoftwareSettings : BaseTaskSequenceSettings
    {
        public bool ContinueOnInstallError { get; set; }

        public string PackageID { get; set; }

        public string ProgramName { get; set; }

        public string BaseVariableName { get; set; }

        public string RetryCount { get; set; }
    }
}
