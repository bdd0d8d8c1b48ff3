using System;

namespace GarneRel.Core
{
    #region Attributes
    /// <summary>
    /// Enum ConditionOperator
    /// </summary>
    public enum ConditionOperator
    {
        /// <summary>
        /// The member names are lowercase camel case, so any text produced with ToString keeps that
        /// casing.
        /// </summary>
        exists,
        notExists,
        equals,
        notEquals,
        less,
        lessEqual,
        greater,
        greaterEqual
    }

    /// <summary>
    /// Enum FileSystemSizeUnit
    /// </summary>
    public enum FileSystemSizeUnit
    {
        /// <summary>
        /// Percent is listed with the units, so a size expressed with it is a share rather than an
        /// absolute amount.
        /// </summary>
        MB,
        GB,
        Percent
    }

    /// <summary>
    /// Enum FileSystemType
    /// </summary>
    public enum FileSystemType
    {
        FAT32,
        NTFS
    }

    /// <summary>
    /// Enum JoinType
    /// </summary>
    public enum JoinType
    {
        Domain,
        Workgroup
    }

    /// <summary>
    /// Enum KeyProtectorMode
    /// </summary>
    public enum KeyProtectorMode
    {
        TPM,
        Key,
        TPMAndKey,
        TPMAndPIN
    }

    /// <summary>
    /// Enum LogLevel
    /// </summary>
    public enum LogLevel
    {
        Error,
        Information,
        Warning,
        Debug
    }

    /// <summary>
    /// OrderlineItem logs under SoftwareOrder. Members are numbered in order, so inserting one in
    /// the middle renumbers every later member wherever the number is stored.
    /// </summary>
    public enum LogType
    {
        Computer,
        Distribution,
        Folder,
        Login,
        Mail,
        MDTRole,
        OSD,
        Packages,
        Reports,
        Settings,
        SoftwareOrder,
        Support,
        System,
        TaskSequence,
        Webservice,
        User,
        Announcement
    }

    /// <summary>
    /// Enum OSApplySource
    /// </summary>
    public enum OSApplySource
    {
        Image,
        Installation
    }

    /// <summary>
    /// Enum OSDestination
    /// </summary>
    public enum OSDestination
    {
        NextPartition,
        Disk,
        Drive,
        Variable
    }

    /// <summary>
    /// Enum PartitionDiskStyle
    /// </summary>
    public enum PartitionDiskStyle
    {
        GPT,
        MBR
    }

    /// <summary>
    /// Enum PartitionDiskType
    /// </summary>
    public enum PartitionDiskType
    {
        DYNAMIC,
        BASIC
    }

    /// <summary>
    /// Enum PartitionType
    /// </summary>
    public enum PartitionType
    {
        Primary,
        Extended,
        Logical,
        Hidden,
        EFI,
        MSR,
        Recovery
    }

    /// <summary>
    /// Enum RebootTarget
    /// </summary>
    public enum RebootTarget
    {

        HD,
        WinPE
    }

    /// <summary>
    /// Enum RecoveryPasswordType
    /// </summary>
    public enum RecoveryPasswordType
    {
        None,
        AD
    }

    /// <summary>
    /// Enum ServerLicenseMode
    /// </summary>
    public enum ServerLicenseMode
    {
        None,
        PerSeat,
        PerServer
    }

    /// <summary>
    /// Enum StateRequestType
    /// </summary>
    public enum StateRequestType
    {
        /// <summary>
        /// Lowercase names, like those of ConditionOperator, give lowercase text when formatted.
        /// </summary>
        capture,
        restore
    }

    /// <summary>
    /// Enum SupportedEnvironment
    /// </summary>
    public enum SupportedEnvironment
    {
        WinPE,
        FullOS,
        WinPEandFullOS
    }

    /// <summary>
    /// Enum UpdateTarget
    /// </summary>
    public enum UpdateTarget
    {
        Mandatory,
        All
    }

    /// <summary>
    /// Enum UserStateFileAccessType
    /// </summary>
    public enum UserStateFileAccessType
    {
        Normal,
        VSS
    }

    /// <summary>
    /// Enum UserStateMode
    /// </summary>
    public enum UserStateMode
    {
        Simple,
        Advanced
    }

    #endregion
}
