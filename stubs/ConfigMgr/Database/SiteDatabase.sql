-- Stands in for the ConfigMgr site database (site PS1) for the SQL Server stand-in: SMS_* class tables, the v_*/fn_* objects over them, and seed data.
CREATE DATABASE CM_PS1
GO
USE CM_PS1
GO
-- Site and site systems
CREATE TABLE SMS_Site (SiteCode nvarchar(3) NOT NULL PRIMARY KEY, SiteID nvarchar(38), SiteName nvarchar(256), ServerName nvarchar(256), Type int, ReportingSiteCode nvarchar(3), Version nvarchar(32), BuildNumber int, InstallDir nvarchar(512))
GO
CREATE TABLE SMS_SystemResourceList (RoleName nvarchar(64) NOT NULL, SiteCode nvarchar(3) NOT NULL, ServerName nvarchar(256) NOT NULL, ServerRemoteName nvarchar(256), NALPath nvarchar(512), NetworkOSPath nvarchar(512), ResourceType nvarchar(64), PRIMARY KEY (RoleName, SiteCode, ServerName))
GO
CREATE TABLE SMSData (SiteCode nvarchar(3) NOT NULL PRIMARY KEY, SiteNumber int, SiteName nvarchar(256), SiteServer nvarchar(256), SMSVersion nvarchar(32), FullVersion nvarchar(32))
GO
-- The last number each ID series of the site has given, so that the ID of a deleted object is not given again
CREATE TABLE IDSeries (Name nvarchar(128) NOT NULL PRIMARY KEY, LastNumber bigint)
GO
CREATE VIEW v_Site AS SELECT SiteCode, SiteName, ServerName, Type, ReportingSiteCode, Version, BuildNumber, InstallDir FROM SMS_Site
GO
CREATE VIEW v_SystemResourceList AS SELECT RoleName, SiteCode, ServerName, ServerRemoteName, NALPath, NetworkOSPath, ResourceType FROM SMS_SystemResourceList
GO
CREATE VIEW sysreslist AS SELECT SiteCode, RoleName, ServerName, ServerRemoteName, NALPath, NetworkOSPath FROM SMS_SystemResourceList
GO
-- Discovery: systems (array properties in <class>_<property> tables)
CREATE TABLE SMS_R_System (ResourceID int NOT NULL PRIMARY KEY, ResourceType int, Name nvarchar(256), NetbiosName nvarchar(256), Active int, Client int, ClientType int, ClientVersion nvarchar(64), Obsolete int, Decommissioned int, CreationDate datetime, DistinguishedName nvarchar(512), FullDomainName nvarchar(256), LastLogonTimestamp datetime, LastLogonUserName nvarchar(256), LastLogonUserDomain nvarchar(256), ResourceDomainORWorkgroup nvarchar(256), SMBIOSGUID nvarchar(64), SMSUniqueIdentifier nvarchar(64), PreviousSMSUUID nvarchar(64), IsVirtualMachine bit, VirtualMachineHostName nvarchar(256), WTGUniqueKey nvarchar(256), EASDeviceID nvarchar(256), OperatingSystemNameandVersion nvarchar(256), ADSiteName nvarchar(256), [rowversion] bigint)
GO
CREATE TABLE SMS_R_System_MACAddresses (ResourceID int NOT NULL, MACAddresses nvarchar(64) NOT NULL, PRIMARY KEY (ResourceID, MACAddresses))
GO
CREATE TABLE SMS_R_System_IPAddresses (ResourceID int NOT NULL, IPAddresses nvarchar(64) NOT NULL, PRIMARY KEY (ResourceID, IPAddresses))
GO
CREATE TABLE SMS_R_System_IPSubnets (ResourceID int NOT NULL, IPSubnets nvarchar(64) NOT NULL, PRIMARY KEY (ResourceID, IPSubnets))
GO
CREATE TABLE SMS_R_System_SystemOUName (ResourceID int NOT NULL, SystemOUName nvarchar(512) NOT NULL, PRIMARY KEY (ResourceID, SystemOUName))
GO
CREATE TABLE SMS_R_System_SystemContainerName (ResourceID int NOT NULL, SystemContainerName nvarchar(512) NOT NULL, PRIMARY KEY (ResourceID, SystemContainerName))
GO
CREATE TABLE SMS_R_System_SMSAssignedSites (ResourceID int NOT NULL, SMSAssignedSites nvarchar(3) NOT NULL, PRIMARY KEY (ResourceID, SMSAssignedSites))
GO
CREATE VIEW v_R_System AS SELECT ResourceID, ResourceType, Name AS Name0, NetbiosName AS Netbios_Name0, Active AS Active0, Client AS Client0, ClientType AS Client_Type0, ClientVersion AS Client_Version0, Obsolete AS Obsolete0, Decommissioned AS Decommissioned0, CreationDate AS Creation_Date0, DistinguishedName AS Distinguished_Name0, FullDomainName AS Full_Domain_Name0, LastLogonTimestamp AS Last_Logon_Timestamp0, LastLogonUserName AS User_Name0, LastLogonUserDomain AS User_Domain0, ResourceDomainORWorkgroup AS Resource_Domain_OR_Workgr0, SMBIOSGUID AS SMBIOS_GUID0, SMSUniqueIdentifier AS SMS_Unique_Identifier0, PreviousSMSUUID AS Previous_SMS_UUID0, IsVirtualMachine AS Is_Virtual_Machine0, VirtualMachineHostName AS Virtual_Machine_Host_Name0, OperatingSystemNameandVersion AS Operating_System_Name_and0, ADSiteName AS AD_Site_Name0 FROM SMS_R_System
GO
CREATE VIEW System_DISC AS SELECT ResourceID AS ItemKey, 5 AS DiscArchKey, Name AS Name0, NetbiosName AS Netbios_Name0, Active AS Active0, Client AS Client0, ClientType AS Client_Type0, ClientVersion AS Client_Version0, Obsolete AS Obsolete0, Decommissioned AS Decommissioned0, CreationDate AS Creation_Date0, DistinguishedName AS Distinguished_Name0, FullDomainName AS Full_Domain_Name0, LastLogonTimestamp AS Last_Logon_Timestamp0, LastLogonUserName AS User_Name0, ResourceDomainORWorkgroup AS Resource_Domain_OR_Workgr0, SMBIOSGUID AS SMBIOS_GUID0, SMSUniqueIdentifier AS SMS_Unique_Identifier0, PreviousSMSUUID AS Previous_SMS_UUID0, IsVirtualMachine AS Is_Virtual_Machine0, VirtualMachineHostName AS Virtual_Machine_Host_Name0, WTGUniqueKey, EASDeviceID AS EAS_DeviceID, OperatingSystemNameandVersion AS Operating_System_Name_and0, ADSiteName AS AD_Site_Name0, [rowversion] FROM SMS_R_System
GO
CREATE VIEW vLocalSystemIDXRef AS SELECT ResourceID AS MachineID FROM SMS_R_System
GO
CREATE VIEW v_RA_System_MACAddresses AS SELECT ResourceID, MACAddresses AS MAC_Addresses0 FROM SMS_R_System_MACAddresses
GO
CREATE VIEW v_RA_System_IPAddresses AS SELECT ResourceID, IPAddresses AS IP_Addresses0 FROM SMS_R_System_IPAddresses
GO
CREATE VIEW v_RA_System_IPSubnets AS SELECT ResourceID, IPSubnets AS IP_Subnets0 FROM SMS_R_System_IPSubnets
GO
CREATE VIEW v_RA_System_SystemOUName AS SELECT ResourceID, SystemOUName AS System_OU_Name0 FROM SMS_R_System_SystemOUName
GO
CREATE VIEW v_RA_System_SMSAssignedSites AS SELECT ResourceID, SMSAssignedSites AS SMS_Assigned_Sites0 FROM SMS_R_System_SMSAssignedSites
GO
CREATE VIEW System_IP_Address_ARR AS SELECT ResourceID AS ItemKey, IPAddresses AS IP_Addresses0 FROM SMS_R_System_IPAddresses
GO
CREATE VIEW System_System_Container_Name_A AS SELECT ResourceID AS ItemKey, SystemContainerName AS System_Container_Name0 FROM SMS_R_System_SystemContainerName
GO
-- Discovery: users and user groups
CREATE TABLE SMS_R_User (ResourceID int NOT NULL PRIMARY KEY, ResourceType int, Name nvarchar(256), UserName nvarchar(256), UniqueUserName nvarchar(256), WindowsNTDomain nvarchar(64), FullUserName nvarchar(256), UserPrincipalName nvarchar(256), Mail nvarchar(256), SID nvarchar(128), DistinguishedName nvarchar(512), FullDomainName nvarchar(256), CloudUserId nvarchar(64), CreationDate datetime)
GO
CREATE TABLE SMS_R_User_UserGroupName (ResourceID int NOT NULL, UserGroupName nvarchar(256) NOT NULL, PRIMARY KEY (ResourceID, UserGroupName))
GO
CREATE TABLE SMS_R_UserGroup (ResourceID int NOT NULL PRIMARY KEY, ResourceType int, Name nvarchar(256), UniqueUsergroupName nvarchar(256), UsergroupName nvarchar(256), WindowsNTDomain nvarchar(64), SID nvarchar(128), CreationDate datetime)
GO
CREATE VIEW v_R_User AS SELECT ResourceID, ResourceType, Name AS Name0, UserName AS User_Name0, UniqueUserName AS Unique_User_Name0, WindowsNTDomain AS Windows_NT_Domain0, FullUserName AS Full_User_Name0, UserPrincipalName AS User_Principal_Name0, Mail AS Mail0, SID AS SID0, DistinguishedName AS Distinguished_Name0, FullDomainName AS Full_Domain_Name0, CreationDate AS Creation_Date0 FROM SMS_R_User
GO
CREATE VIEW User_DISC AS SELECT ResourceID AS ItemKey, 4 AS DiscArchKey, Name AS Name0, UserName AS User_Name0, UniqueUserName AS Unique_User_Name0, WindowsNTDomain AS Windows_NT_Domain0, FullUserName AS Full_User_Name0, UserPrincipalName AS User_Principal_Name0, Mail AS Mail0, SID AS SID0, DistinguishedName AS Distinguished_Name0, FullDomainName AS Full_Domain_Name0, CloudUserId AS CloudUserID, CreationDate AS Creation_Date0 FROM SMS_R_User
GO
CREATE VIEW User_User_Group_Name_ARR AS SELECT ResourceID AS ItemKey, UserGroupName AS User_Group_Name0 FROM SMS_R_User_UserGroupName
GO
CREATE VIEW v_R_UserGroup AS SELECT ResourceID, ResourceType, Name AS Name0, UniqueUsergroupName AS Unique_Usergroup_Name0, UsergroupName AS Usergroup_Name0, WindowsNTDomain AS Windows_NT_Domain0, SID AS SID0, CreationDate AS Creation_Date0 FROM SMS_R_UserGroup
GO
CREATE VIEW User_Group_DISC AS SELECT ResourceID AS ItemKey, 3 AS DiscArchKey, Name AS Name0, UniqueUsergroupName AS Unique_Usergroup_Name0, UsergroupName AS Usergroup_Name0, WindowsNTDomain AS Windows_NT_Domain0, SID AS SID0 FROM SMS_R_UserGroup
GO
-- User device affinity
CREATE TABLE SMS_UserMachineRelationship (RelationshipResourceID int NOT NULL PRIMARY KEY, ResourceID int, ResourceName nvarchar(256), ResourceClientType int, UniqueUserName nvarchar(256), IsActive bit, CreationTime datetime)
GO
CREATE TABLE SMS_UserMachineRelationship_Types (RelationshipResourceID int NOT NULL, Types int NOT NULL, PRIMARY KEY (RelationshipResourceID, Types))
GO
CREATE TABLE SMS_UserMachineRelationship_Sources (RelationshipResourceID int NOT NULL, Sources int NOT NULL, PRIMARY KEY (RelationshipResourceID, Sources))
GO
CREATE TABLE UserMachineSources (SourceID int NOT NULL PRIMARY KEY, Name nvarchar(64))
GO
CREATE VIEW UserMachineRelation AS SELECT RelationshipResourceID, ResourceID AS MachineResourceID, UniqueUserName, CAST(IsActive AS int) AS RelationActive, CreationTime FROM SMS_UserMachineRelationship
GO
CREATE VIEW UserMachineTypeRelation AS SELECT RelationshipResourceID, Types AS TypeID FROM SMS_UserMachineRelationship_Types
GO
CREATE VIEW UserMachineSourceRelation AS SELECT RelationshipResourceID, Sources AS SourceID FROM SMS_UserMachineRelationship_Sources
GO
-- Collections and membership
CREATE TABLE SMS_Collection (CollectionID nvarchar(8) NOT NULL PRIMARY KEY, CollID int, Name nvarchar(256), Comment nvarchar(512), CollectionType int, LimitToCollectionID nvarchar(8), LimitToCollectionName nvarchar(256), IsBuiltIn bit, MemberCount int, MemberClassName nvarchar(64), LastChangeTime datetime, LastMemberChangeTime datetime, LastRefreshTime datetime, RefreshType int, RefreshSchedule nvarchar(256), OwnedByThisSite bit, ReplicateToSubSites bit)
GO
CREATE TABLE SMS_CollectToSubCollect (parentCollectionID nvarchar(8) NOT NULL, subCollectionID nvarchar(8) NOT NULL, PRIMARY KEY (parentCollectionID, subCollectionID))
GO
CREATE TABLE SMS_CollectionRuleDirect (CollectionID nvarchar(8) NOT NULL, ResourceID int NOT NULL, ResourceClassName nvarchar(64), RuleName nvarchar(256), PRIMARY KEY (CollectionID, ResourceID))
GO
CREATE TABLE SMS_CollectionRuleQuery (CollectionID nvarchar(8) NOT NULL, QueryID int NOT NULL, RuleName nvarchar(256), QueryExpression nvarchar(MAX), LimitToCollectionID nvarchar(8), PRIMARY KEY (CollectionID, QueryID))
GO
CREATE TABLE SMS_FullCollectionMembership (CollectionID nvarchar(8) NOT NULL, ResourceID int NOT NULL, ResourceType int, Name nvarchar(256), Domain nvarchar(64), SiteCode nvarchar(3), SMSID nvarchar(256), IsClient bit, IsObsolete bit, IsActive bit, IsDirect bit, IsAssigned bit, ClientType int, PRIMARY KEY (CollectionID, ResourceID))
GO
CREATE VIEW v_Collection AS SELECT CollectionID, CollID, Name, Comment, CollectionType, LimitToCollectionID, LimitToCollectionName, IsBuiltIn, MemberCount, MemberClassName, 'v_CM_RES_COLL_' + CollectionID AS ResultTableName, LastChangeTime, LastMemberChangeTime, LastRefreshTime, RefreshType FROM SMS_Collection
GO
CREATE VIEW v_Collections AS SELECT CollID AS CollectionID, CollectionID AS SiteID, Name AS CollectionName, Comment AS CollectionComment, CollectionType, LimitToCollectionID, LimitToCollectionName, IsBuiltIn, MemberCount, LastChangeTime, LastMemberChangeTime, RefreshType FROM SMS_Collection
GO
CREATE VIEW Collections_G AS SELECT CollID AS CollectionID, CollectionID AS SiteID, Name AS CollectionName, Comment AS CollectionComment, CollectionType, LimitToCollectionID, IsBuiltIn, LastChangeTime, LastMemberChangeTime, RefreshType FROM SMS_Collection
GO
CREATE VIEW Collections AS SELECT CollectionID, SiteID, CollectionName, CollectionComment, CollectionType, LimitToCollectionID, IsBuiltIn, LastChangeTime, LastMemberChangeTime, RefreshType FROM Collections_G
GO
CREATE VIEW v_CollectToSubCollect AS SELECT parentCollectionID, subCollectionID FROM SMS_CollectToSubCollect
GO
CREATE VIEW v_CollectionRuleDirect AS SELECT CollectionID, ResourceID, CASE ResourceClassName WHEN 'SMS_R_User' THEN 4 WHEN 'SMS_R_UserGroup' THEN 3 ELSE 5 END AS ResourceType, RuleName FROM SMS_CollectionRuleDirect
GO
CREATE VIEW v_CollectionRuleQuery AS SELECT CollectionID, QueryID, RuleName, QueryExpression, LimitToCollectionID FROM SMS_CollectionRuleQuery
GO
CREATE VIEW Collection_Rules AS SELECT c.CollID AS CollectionID, r.QueryID AS QueryKey, r.QueryID, r.RuleName AS QueryName, r.QueryExpression AS WQL, r.LimitToCollectionID FROM SMS_CollectionRuleQuery r JOIN SMS_Collection c ON c.CollectionID = r.CollectionID
GO
CREATE VIEW v_FullCollectionMembership AS SELECT CollectionID, ResourceID, ResourceType, Name, Domain, SiteCode, SMSID, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership
GO
CREATE VIEW CollectionMembers AS SELECT m.ResourceID AS MachineID, m.CollectionID AS SiteID, m.ResourceType AS ArchitectureKey, m.Name, m.Domain, m.SiteCode AS Sitecode, m.SMSID, m.IsClient, m.IsObsolete, m.IsDirect, m.IsAssigned, m.ClientType, s.[rowversion] FROM SMS_FullCollectionMembership m LEFT JOIN SMS_R_System s ON s.ResourceID = m.ResourceID
GO
CREATE VIEW CollectionMemberCounts AS SELECT c.CollID AS CollectionID, COUNT(m.ResourceID) AS AssignedCount, 0 AS UnassignedCount FROM SMS_Collection c LEFT JOIN SMS_FullCollectionMembership m ON m.CollectionID = c.CollectionID GROUP BY c.CollID
GO
CREATE VIEW v_CM_RES_COLL_SMS00001 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'SMS00001'
GO
CREATE VIEW v_CM_RES_COLL_SMS00002 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'SMS00002'
GO
CREATE VIEW v_CM_RES_COLL_SMS00003 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'SMS00003'
GO
CREATE VIEW v_CM_RES_COLL_SMS00004 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'SMS00004'
GO
CREATE VIEW v_CM_RES_COLL_PS100010 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100010'
GO
CREATE VIEW v_CM_RES_COLL_PS100011 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100011'
GO
CREATE VIEW v_CM_RES_COLL_PS100012 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100012'
GO
-- Queries
CREATE TABLE SMS_Query (QueryID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Comments nvarchar(512), TargetClassName nvarchar(64), Expression nvarchar(MAX), LimitToCollectionID nvarchar(8))
GO
CREATE VIEW v_Query AS SELECT QueryID, Name, Comments, TargetClassName, Expression, LimitToCollectionID FROM SMS_Query
GO
CREATE VIEW Queries AS SELECT QueryID AS QueryKey, Name, Comments, TargetClassName AS Architecture, Expression AS WQL, LimitToCollectionID FROM SMS_Query
GO
-- Console folders
CREATE TABLE SMS_ObjectContainerNode (ContainerNodeID int NOT NULL PRIMARY KEY, Name nvarchar(256), ObjectType int, ParentContainerNodeID int, SourceSite nvarchar(3), FolderGuid nvarchar(64), IsEmpty bit)
GO
CREATE TABLE SMS_ObjectContainerItem (MemberID int NOT NULL PRIMARY KEY, ContainerNodeID int, InstanceKey nvarchar(256), ObjectType int, SourceSite nvarchar(3), MemberGuid nvarchar(64))
GO
CREATE TABLE FolderTypes (FolderTypeID int NOT NULL PRIMARY KEY, FolderTypeName nvarchar(64))
GO
CREATE VIEW Folders AS SELECT ContainerNodeID, Name, ObjectType, ParentContainerNodeID, SourceSite, FolderGuid, IsEmpty FROM SMS_ObjectContainerNode
GO
CREATE VIEW vSMS_Folders AS SELECT ContainerNodeID, Name, ObjectType, ParentContainerNodeID, SourceSite, FolderGuid, IsEmpty FROM SMS_ObjectContainerNode
GO
CREATE VIEW FolderMembers AS SELECT MemberID, ContainerNodeID, InstanceKey, ObjectType, SourceSite, MemberGuid, 0 AS IsDeleted FROM SMS_ObjectContainerItem
GO
-- Packages, programs and content (one table per package class)
CREATE TABLE SMS_Package (PackageID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), Manufacturer nvarchar(64), Version nvarchar(64), Language nvarchar(64), PackageType int, PkgSourcePath nvarchar(512), PkgSourceFlag int, PkgFlags int, ShareName nvarchar(64), ShareType int, Priority int, PreferredAddressType nvarchar(64), MIFFilename nvarchar(64), MIFName nvarchar(64), MIFPublisher nvarchar(64), MIFVersion nvarchar(64), ForcedDisconnectDelay int, ForcedDisconnectEnabled bit, ForcedDisconnectNumRetries int, ExtendedData varbinary(MAX), ExtendedDataSize int, RefreshPkgSourceFlag bit, RefreshSchedule nvarchar(256), SourceDate datetime, SourceVersion int, SourceSite nvarchar(3), LastRefreshTime datetime)
GO
CREATE TABLE SMS_TaskSequencePackage (PackageID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), Manufacturer nvarchar(64), Version nvarchar(64), Language nvarchar(64), PackageType int, Type int, BootImageID nvarchar(8), Category nvarchar(256), Sequence nvarchar(MAX), PkgSourcePath nvarchar(512), PkgSourceFlag int, PkgFlags int, ShareName nvarchar(64), SourceDate datetime, SourceVersion int, SourceSite nvarchar(3), LastRefreshTime datetime)
GO
CREATE TABLE SMS_TaskSequencePackageReference (PackageID nvarchar(8) NOT NULL, RefPackageID nvarchar(8) NOT NULL, ProgramName nvarchar(256), PRIMARY KEY (PackageID, RefPackageID))
GO
CREATE TABLE SMS_ImagePackage (PackageID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), Manufacturer nvarchar(64), Version nvarchar(64), Language nvarchar(64), PackageType int, ImageOSVersion nvarchar(64), PkgSourcePath nvarchar(512), PkgSourceFlag int, PkgFlags int, ShareName nvarchar(64), SourceDate datetime, SourceVersion int, SourceSite nvarchar(3), LastRefreshTime datetime)
GO
CREATE TABLE SMS_ImageInformation (PackageID nvarchar(8) NOT NULL, [Index] int NOT NULL, Name nvarchar(256), Description nvarchar(512), Architecture nvarchar(16), Version nvarchar(64), Language nvarchar(64), PRIMARY KEY (PackageID, [Index]))
GO
CREATE TABLE SMS_BootImagePackage (PackageID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), Manufacturer nvarchar(64), Version nvarchar(64), Language nvarchar(64), PackageType int, Architecture int, ImagePath nvarchar(512), ImageIndex int, PkgSourcePath nvarchar(512), PkgSourceFlag int, PkgFlags int, ShareName nvarchar(64), SourceDate datetime, SourceVersion int, SourceSite nvarchar(3), LastRefreshTime datetime)
GO
CREATE TABLE SMS_ContentPackage (PackageID nvarchar(8) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), Manufacturer nvarchar(64), Version nvarchar(64), Language nvarchar(64), PackageType int, PkgSourcePath nvarchar(512), PkgSourceFlag int, PkgFlags int, ShareName nvarchar(64), SourceDate datetime, SourceVersion int, SourceSite nvarchar(3), LastRefreshTime datetime)
GO
CREATE TABLE SMS_Program (PackageID nvarchar(8) NOT NULL, ProgramName nvarchar(256) NOT NULL, ProgramID int, CommandLine nvarchar(512), Comment nvarchar(512), Description nvarchar(512), ProgramFlags int, DependentProgram nvarchar(512), DiskSpaceReq nvarchar(64), DriveLetter nvarchar(8), Duration int, MSIFilePath nvarchar(512), MSIProductID nvarchar(64), PackageVersion nvarchar(64), WorkingDirectory nvarchar(512), PRIMARY KEY (PackageID, ProgramName))
GO
CREATE TABLE SupportedPlatforms (Id int, OSName nvarchar(64), OSPlatform nvarchar(64), OSMinVersion nvarchar(64), OSMaxVersion nvarchar(64), DisplayText nvarchar(256), StringID int, ClientSupported bit)
GO
CREATE VIEW v_Package AS SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_Package
UNION ALL SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_TaskSequencePackage
UNION ALL SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_ImagePackage
UNION ALL SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_BootImagePackage
UNION ALL SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_ContentPackage
GO
CREATE VIEW SMSPackages_G AS SELECT PackageID AS PkgID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath AS Source, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime, 0 AS Action FROM v_Package
GO
CREATE VIEW SMSPackages AS SELECT PkgID, Name, Description, Manufacturer, Version, Language, PackageType, Source, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime, Action FROM SMSPackages_G
GO
CREATE VIEW vSMS_ContentPackage_List AS SELECT PackageID AS PkgID, Name, Description, Manufacturer, Version, Language, PackageType, SourceVersion, SourceSite FROM v_Package
GO
CREATE VIEW vSMS_Program AS SELECT ProgramID, PackageID AS PkgID, ProgramName AS Name, CommandLine, Comment, Description, ProgramFlags, DependentProgram, DiskSpaceReq, Duration, WorkingDirectory, MSIProductID FROM SMS_Program
GO
CREATE VIEW v_TaskSequencePackage AS SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, Type AS TS_Type, BootImageID, Category, PkgSourcePath, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_TaskSequencePackage
GO
CREATE VIEW vSMS_TaskSequencePackage AS SELECT PackageID AS PkgID, Name, Description, Manufacturer, Version, Language, PackageType, Type AS TS_Type, BootImageID, Category, SourceSite FROM SMS_TaskSequencePackage
GO
CREATE VIEW v_ImagePackage AS SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, ImageOSVersion, PkgSourcePath, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_ImagePackage
GO
CREATE VIEW v_BootImagePackage AS SELECT PackageID, Name, Description, Manufacturer, Version, Language, PackageType, Architecture, ImagePath, ImageIndex, PkgSourcePath, SourceDate, SourceVersion, SourceSite, LastRefreshTime FROM SMS_BootImagePackage
GO
CREATE VIEW v_TaskSequenceReferencesInfo AS SELECT r.PackageID, r.RefPackageID AS ReferencePackageID, r.ProgramName AS ReferenceProgramName, p.Name AS ReferenceName, p.Version AS ReferenceVersion, p.PackageType AS ReferencePackageType FROM SMS_TaskSequencePackageReference r LEFT JOIN v_Package p ON p.PackageID = r.RefPackageID
GO
CREATE FUNCTION fn_ListTaskSequencePackageReferences(@LocaleID int) RETURNS TABLE AS RETURN SELECT r.PackageID AS TSPackageID, r.RefPackageID AS ObjectID, p.Name AS ObjectName, CASE p.PackageType WHEN 3 THEN 23 WHEN 4 THEN 20 WHEN 8 THEN 31 WHEN 257 THEN 18 WHEN 258 THEN 19 WHEN 259 THEN 14 ELSE 2 END AS ObjectTypeID, r.ProgramName FROM SMS_TaskSequencePackageReference r LEFT JOIN v_Package p ON p.PackageID = r.RefPackageID
GO
-- Distribution points and content status
CREATE TABLE SMS_DistributionPointInfo (ID int NOT NULL PRIMARY KEY, ServerName nvarchar(256), NALPath nvarchar(512), SiteCode nvarchar(3), SiteName nvarchar(256), IsPXE bit, IsPullDP bit, Description nvarchar(512))
GO
CREATE TABLE SMS_DistributionPoint (PackageID nvarchar(8) NOT NULL, ServerNALPath nvarchar(512) NOT NULL, SiteCode nvarchar(3) NOT NULL, SiteName nvarchar(256), SourceSite nvarchar(3), Status int, RefreshNow bit, LastRefreshTime datetime, PRIMARY KEY (PackageID, ServerNALPath, SiteCode))
GO
CREATE TABLE SMS_DistributionPointGroup (GroupID nvarchar(64) NOT NULL PRIMARY KEY, Name nvarchar(256), Description nvarchar(512), SourceSite nvarchar(3), CreatedBy nvarchar(256), CreatedOn datetime)
GO
CREATE TABLE SMS_DPGroupMembers (GroupID nvarchar(64) NOT NULL, DPNALPath nvarchar(512) NOT NULL, PRIMARY KEY (GroupID, DPNALPath))
GO
CREATE TABLE SMS_DPGroupContentInfo (GroupID nvarchar(64) NOT NULL, PackageID nvarchar(8) NOT NULL, PRIMARY KEY (GroupID, PackageID))
GO
CREATE VIEW DistributionPoints AS SELECT ID AS DPID, ServerName, NALPath, SiteCode AS SMSSiteCode, CASE WHEN IsPullDP = 1 THEN 1 ELSE 0 END AS DPType, IsPXE, Description FROM SMS_DistributionPointInfo
GO
CREATE VIEW v_DistributionPoint AS SELECT PackageID, ServerNALPath, SiteCode, SiteName, SourceSite, Status, LastRefreshTime FROM SMS_DistributionPoint
GO
CREATE VIEW DistributionPointGroup AS SELECT GroupID AS ID, Name, Description, SourceSite, CreatedBy, CreatedOn FROM SMS_DistributionPointGroup
GO
CREATE VIEW DPGroupMembers AS SELECT GroupID, DPNALPath AS DPNalPath FROM SMS_DPGroupMembers
GO
CREATE VIEW v_DistributionPointGroup AS SELECT g.GroupID, g.Name AS sGroupName, m.DPNALPath AS NALPath FROM SMS_DistributionPointGroup g LEFT JOIN SMS_DPGroupMembers m ON m.GroupID = g.GroupID
GO
CREATE VIEW v_DPGroupPackages AS SELECT GroupID, PackageID AS PkgID FROM SMS_DPGroupContentInfo
GO
CREATE VIEW v_ContentDistributionReport AS SELECT PackageID AS PkgID, ServerNALPath AS DistributionPoint, SiteCode, Status AS State, CASE Status WHEN 0 THEN 'Package Installation complete' WHEN 1 THEN 'Package Installation pending' WHEN 2 THEN 'Package Installation retrying' WHEN 3 THEN 'Package Installation failed' ELSE 'Unknown' END AS StateName, LastRefreshTime AS LastUpdateDate FROM SMS_DistributionPoint
GO
CREATE VIEW v_ContDistStatSummary AS SELECT PackageID AS PkgID, COUNT(*) AS TargeteddDPCount, SUM(CASE WHEN Status = 0 THEN 1 ELSE 0 END) AS NumberInstalled, SUM(CASE WHEN Status = 1 THEN 1 ELSE 0 END) AS NumberInProgress, SUM(CASE WHEN Status IN (2, 3) THEN 1 ELSE 0 END) AS NumberErrors, SUM(CASE WHEN Status > 3 THEN 1 ELSE 0 END) AS NumberUnknown, MAX(LastRefreshTime) AS LastUpdateDate FROM SMS_DistributionPoint GROUP BY PackageID
GO
-- Applications, configuration items and categories
CREATE TABLE SMS_Application (CI_ID int NOT NULL PRIMARY KEY, CI_UniqueID nvarchar(512), ModelID int, ModelName nvarchar(512), LocalizedDisplayName nvarchar(256), LocalizedDescription nvarchar(512), Manufacturer nvarchar(256), SoftwareVersion nvarchar(64), CIVersion int, IsLatest bit, IsExpired bit, IsSuperseded bit, IsSuperseding bit, IsDeployed bit, IsEnabled bit, HasContent bit, NumberOfDeploymentTypes int, PackageID nvarchar(8), CreatedBy nvarchar(256), DateCreated datetime, LastModifiedBy nvarchar(256), DateLastModified datetime, LogonRequirement int, SDMPackageXML nvarchar(MAX))
GO
CREATE TABLE SMS_DeploymentType (CI_ID int NOT NULL PRIMARY KEY, CI_UniqueID nvarchar(512), CIType_ID int, ModelID int, ModelName nvarchar(512), AppModelName nvarchar(512), LocalizedDisplayName nvarchar(256), LocalizedDescription nvarchar(512), Technology nvarchar(64), ContentId nvarchar(256), CIVersion int, IsLatest bit, IsExpired bit, IsSuperseded bit, PriorityInLatestApp int, CreatedBy nvarchar(256), DateCreated datetime, SDMPackageXML nvarchar(MAX))
GO
CREATE TABLE SMS_CategoryInstance (CategoryInstanceID int NOT NULL PRIMARY KEY, CategoryInstance_UniqueID nvarchar(512), LocalizedCategoryInstanceName nvarchar(256), CategoryTypeName nvarchar(64), ParentCategoryInstanceID int)
GO
CREATE TABLE SMS_ConfigurationPlatform (CI_ID int NOT NULL PRIMARY KEY, CI_UniqueID nvarchar(512), LocalizedDisplayName nvarchar(256), IsSupported bit, PlatformType int)
GO
CREATE TABLE CICategories (CI_ID int NOT NULL, CategoryInstance_UniqueID nvarchar(512) NOT NULL, PRIMARY KEY (CI_ID, CategoryInstance_UniqueID))
GO
CREATE TABLE SMS_SoftwareUpdate (CI_ID int NOT NULL PRIMARY KEY, CI_UniqueID nvarchar(512), ArticleID nvarchar(32), LocalizedDisplayName nvarchar(512), IsDeployed bit, DatePosted datetime)
GO
CREATE TABLE SMS_UpdateComplianceStatus (CI_ID int NOT NULL, MachineID int NOT NULL, Status int, LastStatusCheckTime datetime, PRIMARY KEY (CI_ID, MachineID))
GO
CREATE VIEW CIContentPackage AS SELECT CI_ID, PackageID AS PkgID FROM SMS_Application WHERE PackageID IS NOT NULL
GO
CREATE VIEW CI_ConfigurationItems AS SELECT CI_ID, CI_UniqueID, ModelID, 10 AS CIType_ID, CIVersion, IsLatest, IsExpired, 0 AS IsTombstoned, CreatedBy, DateCreated, LastModifiedBy, DateLastModified FROM SMS_Application
UNION ALL SELECT CI_ID, CI_UniqueID, ModelID, CIType_ID, CIVersion, IsLatest, IsExpired, 0, CreatedBy, DateCreated, NULL, NULL FROM SMS_DeploymentType
GO
CREATE VIEW vSMS_ConfigurationItems AS SELECT CI_ID, CI_UniqueID, ModelID, CIType_ID, CIVersion, IsLatest, IsExpired, IsTombstoned, CreatedBy, DateCreated, LastModifiedBy, DateLastModified FROM CI_ConfigurationItems
GO
CREATE VIEW v_CICategories AS SELECT CI_ID, CategoryInstance_UniqueID FROM CICategories
GO
CREATE FUNCTION fn_ListApplicationCIs(@LocaleID int) RETURNS TABLE AS RETURN SELECT CI_ID, CI_UniqueID, ModelID, ModelName, LocalizedDisplayName AS DisplayName, LocalizedDescription AS Description, Manufacturer, SoftwareVersion, CIVersion, IsLatest, IsExpired, CAST(IsSuperseded AS int) AS IsSuperseded, CAST(IsSuperseding AS int) AS IsSuperseding, IsDeployed, IsEnabled, HasContent, NumberOfDeploymentTypes, CreatedBy, DateCreated, LastModifiedBy, DateLastModified, LogonRequirement, SDMPackageXML AS SDMPackageDigest FROM SMS_Application
GO
CREATE FUNCTION fn_ListLatestApplicationCIs(@LocaleID int) RETURNS TABLE AS RETURN SELECT CI_ID, CI_UniqueID, ModelID, ModelName, LocalizedDisplayName AS DisplayName, LocalizedDescription AS Description, Manufacturer, SoftwareVersion, CIVersion, IsLatest, IsExpired, CAST(IsSuperseded AS int) AS IsSuperseded, CAST(IsSuperseding AS int) AS IsSuperseding, IsDeployed, IsEnabled, HasContent, NumberOfDeploymentTypes, CreatedBy, DateCreated, LastModifiedBy, DateLastModified, LogonRequirement FROM SMS_Application WHERE IsLatest = 1
GO
CREATE FUNCTION fn_ListCategoryInstances(@LocaleID int) RETURNS TABLE AS RETURN SELECT @LocaleID AS LocaleID, CategoryInstanceID, CategoryInstance_UniqueID, LocalizedCategoryInstanceName AS CategoryInstanceName, CategoryTypeName, ParentCategoryInstanceID FROM SMS_CategoryInstance
GO
CREATE FUNCTION fn_ListPlatformCIs(@LocaleID int) RETURNS TABLE AS RETURN SELECT @LocaleID AS LocaleID, CI_ID, CI_UniqueID, LocalizedDisplayName AS DisplayName, IsSupported, PlatformType FROM SMS_ConfigurationPlatform
GO
-- Deployments: classic advertisements, application assignments, summaries and status
CREATE TABLE SMS_Advertisement (AdvertisementID nvarchar(8) NOT NULL PRIMARY KEY, AdvertisementName nvarchar(256), Comment nvarchar(512), CollectionID nvarchar(8), PackageID nvarchar(8), ProgramName nvarchar(256), OfferType int, AdvertFlags int, RemoteClientFlags int, PresentTime datetime, PresentTimeEnabled bit, PresentTimeIsGMT bit, ExpirationTime datetime, ExpirationTimeEnabled bit, ExpirationTimeIsGMT bit, AssignedSchedule nvarchar(256), AssignedScheduleEnabled bit, CreationTime datetime, SourceSite nvarchar(3))
GO
CREATE TABLE SMS_ApplicationAssignment (AssignmentID int NOT NULL PRIMARY KEY, AssignmentUniqueID nvarchar(256), AssignmentName nvarchar(256), AssignmentDescription nvarchar(512), ApplicationName nvarchar(256), AssignedCI_UniqueID nvarchar(512), AssignmentAction int, AssignmentType int, DesiredConfigType int, OfferTypeID int, OfferFlags int, TargetCollectionID nvarchar(8), CollectionName nvarchar(256), CreationTime datetime, StartTime datetime, EnforcementDeadline datetime, ExpirationTime datetime, LastModificationTime datetime, LastModifiedBy nvarchar(256), SourceSite nvarchar(3), LocaleID int, Enabled bit, NotifyUser bit, OverrideServiceWindows bit, RebootOutsideOfServiceWindows bit, SuppressReboot int, UserUIExperience bit, UseGMTTimes bit, WoLEnabled bit, RequireApproval bit, ApplyToSubTargets bit, ContainsExpiredUpdates bit, DisableMomAlerts bit, RaiseMomAlertsOnFailure bit, LogComplianceToWinEvent bit, SendDetailedNonComplianceStatus bit, StateMessagePriority int, UpdateSupersedence bit)
GO
CREATE TABLE SMS_ApplicationAssignment_AssignedCIs (AssignmentID int NOT NULL, AssignedCIs int NOT NULL, PRIMARY KEY (AssignmentID, AssignedCIs))
GO
CREATE TABLE CI_AssignmentTargetedGroups (AssignmentID int NOT NULL, CI_ID int NOT NULL, PRIMARY KEY (AssignmentID, CI_ID))
GO
CREATE TABLE SMS_DeploymentSummary (DeploymentID nvarchar(256) NOT NULL PRIMARY KEY, AssignmentID int, CollectionID nvarchar(8), CollectionName nvarchar(256), PackageID nvarchar(8), ProgramName nvarchar(256), SoftwareName nvarchar(256), ApplicationName nvarchar(256), CI_ID int, ModelName nvarchar(512), FeatureType int, DeploymentIntent int, SummaryType int, DeploymentTime datetime, CreationTime datetime, ModificationTime datetime, SummarizationTime datetime, EnforcementDeadline datetime, NumberSuccess int, NumberInProgress int, NumberErrors int, NumberUnknown int, NumberOther int, NumberTargeted int)
GO
CREATE TABLE SMS_ClientAdvertisementStatus (AdvertisementID nvarchar(8) NOT NULL, ResourceID int NOT NULL, LastAcceptanceMessageID int, LastAcceptanceMessageIDName nvarchar(256), LastAcceptanceState int, LastAcceptanceStateName nvarchar(64), LastAcceptanceStatusTime datetime, LastStatusMessageID int, LastStatusMessageIDName nvarchar(256), LastState int, LastStateName nvarchar(64), LastStatusTime datetime, LastExecutionResult nvarchar(64), PRIMARY KEY (AdvertisementID, ResourceID))
GO
CREATE TABLE SMS_SystemAuxInfo (NetbiosName nvarchar(256) NOT NULL PRIMARY KEY, SMBIOSGUID nvarchar(64), AdvertisementID nvarchar(8), LastPXEAdvertisementTime datetime)
GO
CREATE VIEW v_Advertisement AS SELECT AdvertisementID, AdvertisementName, Comment, CollectionID, PackageID, ProgramName, OfferType, AdvertFlags, RemoteClientFlags, PresentTime, PresentTimeEnabled, PresentTimeIsGMT, ExpirationTime, ExpirationTimeEnabled, ExpirationTimeIsGMT, AssignedScheduleEnabled, SourceSite FROM SMS_Advertisement
GO
CREATE VIEW vSMS_Advertisement AS SELECT AdvertisementID AS OfferID, AdvertisementName AS OfferName, Comment, PackageID AS PkgID, ProgramName AS PkgProgram, CollectionID, OfferType AS OfferTypeID, AdvertFlags, PresentTime, ExpirationTime, CreationTime, SourceSite FROM SMS_Advertisement
GO
CREATE VIEW vAdvertisement AS SELECT OfferID, OfferName, Comment, PkgID, PkgProgram, CollectionID, OfferTypeID, AdvertFlags, PresentTime, ExpirationTime, CreationTime, SourceSite FROM vSMS_Advertisement
GO
CREATE VIEW ProgramOffers AS SELECT AdvertisementID AS OfferID, AdvertisementName AS OfferName, PackageID AS PkgID, ProgramName, CollectionID, OfferType AS OfferTypeID, 0 AS Action FROM SMS_Advertisement
GO
CREATE VIEW v_AdvertisementInfo AS SELECT a.AdvertisementID, a.AdvertisementName, a.CollectionID, c.Name AS CollectionName, a.PackageID, p.Name AS PackageName, p.Manufacturer AS PackageManufacturer, p.Version AS PackageVersion, p.Language AS PackageLanguage, a.ProgramName, a.OfferType, a.PresentTime FROM SMS_Advertisement a LEFT JOIN SMS_Collection c ON c.CollectionID = a.CollectionID LEFT JOIN v_Package p ON p.PackageID = a.PackageID
GO
CREATE VIEW vClassicDeployments AS SELECT a.AdvertisementID AS DeploymentID, a.AdvertisementName AS DeploymentName, a.CollectionID, c.Name AS CollectionName, a.PackageID, p.Name AS PackageName, a.ProgramName, CASE a.OfferType WHEN 0 THEN 1 ELSE 2 END AS Purpose, a.PresentTime AS DeploymentTime, NULL AS DeadlineTime, a.CreationTime AS ModificationTime, CASE WHEN c.CollectionType = 2 THEN 1 ELSE 0 END AS IsDeviceDeployment, CASE WHEN p.PackageType = 4 THEN 1 ELSE 0 END AS IsTaskSequenceDeployment FROM SMS_Advertisement a LEFT JOIN SMS_Collection c ON c.CollectionID = a.CollectionID LEFT JOIN v_Package p ON p.PackageID = a.PackageID
GO
CREATE VIEW v_ClientAdvertisementStatus AS SELECT AdvertisementID, ResourceID, LastAcceptanceMessageID, LastAcceptanceMessageIDName, LastAcceptanceState, LastAcceptanceStateName, LastAcceptanceStatusTime, LastStatusMessageID, LastStatusMessageIDName, LastState, LastStateName, LastStatusTime, LastExecutionResult FROM SMS_ClientAdvertisementStatus
GO
CREATE VIEW System_AUX_Info AS SELECT NetbiosName AS Netbios_Name0, SMBIOSGUID AS SMBIOS_GUID0, AdvertisementID AS LastPXEAdvertisementID, LastPXEAdvertisementTime FROM SMS_SystemAuxInfo
GO
CREATE VIEW v_LastPXEDeployment AS SELECT NetbiosName AS Netbios_Name, SMBIOSGUID AS SMBIOS_GUID, AdvertisementID AS LastPXEAdvertisementID, LastPXEAdvertisementTime FROM SMS_SystemAuxInfo
GO
CREATE VIEW v_ApplicationAssignment AS SELECT AssignmentID, AssignmentUniqueID, AssignmentName, AssignmentDescription, ApplicationName, AssignedCI_UniqueID, AssignmentAction, AssignmentType, DesiredConfigType, OfferTypeID, TargetCollectionID AS CollectionID, CollectionName, CreationTime, StartTime, EnforcementDeadline, ExpirationTime, LastModificationTime, LastModifiedBy, Enabled, SourceSite FROM SMS_ApplicationAssignment
GO
CREATE VIEW vSMS_ApplicationAssignment AS SELECT AssignmentID, AssignmentUniqueID, AssignmentName, ApplicationName, TargetCollectionID AS CollectionID, CollectionName, OfferTypeID, CreationTime, LastModificationTime, LastModifiedBy FROM SMS_ApplicationAssignment
GO
CREATE VIEW v_AssignmentTargetedCIs AS SELECT AssignmentID, AssignedCIs AS CI_ID FROM SMS_ApplicationAssignment_AssignedCIs
GO
CREATE VIEW CI_AssignmentTargetedCIs AS SELECT AssignmentID, AssignedCIs AS CI_ID, AssignedCIs AS ActualCI_ID FROM SMS_ApplicationAssignment_AssignedCIs
GO
CREATE VIEW CI_CIAssignments AS SELECT a.AssignmentID, a.AssignmentUniqueID, a.AssignmentName, a.AssignmentType, c.CollID AS TargetCollectionID, a.OfferTypeID, a.CreationTime, a.StartTime, a.EnforcementDeadline, a.LastModificationTime, 0 AS IsTombstoned FROM SMS_ApplicationAssignment a LEFT JOIN SMS_Collection c ON c.CollectionID = a.TargetCollectionID
GO
CREATE VIEW v_CIAssignment AS SELECT AssignmentID, AssignmentUniqueID, AssignmentName, AssignmentType, TargetCollectionID AS CollectionID, CollectionName, OfferTypeID, CreationTime, StartTime, EnforcementDeadline, LastModificationTime FROM SMS_ApplicationAssignment
GO
CREATE VIEW v_DeploymentSummary AS SELECT DeploymentID, AssignmentID, CollectionID, CollectionName, PackageID, ProgramName, SoftwareName, ApplicationName, CI_ID, ModelName, FeatureType, DeploymentIntent, SummaryType, DeploymentTime, CreationTime, ModificationTime, SummarizationTime, EnforcementDeadline, NumberSuccess, NumberInProgress, NumberErrors, NumberUnknown, NumberOther, NumberTargeted AS NumberTotal FROM SMS_DeploymentSummary
GO
CREATE VIEW v_CIAssignmentSummary AS SELECT AssignmentID, NumberSuccess AS NumSuccess, NumberInProgress AS NumInProgress, NumberUnknown AS NumUnknown, NumberErrors AS NumError, NumberOther AS NumReqsNotMet, NumberTargeted AS NumTotal, SummarizationTime FROM SMS_DeploymentSummary WHERE AssignmentID <> 0
GO
CREATE VIEW DeploymentSummary AS SELECT CASE WHEN AssignmentID = 0 THEN DeploymentID ELSE '' END AS OfferID, AssignmentID, 0 AS ModelID, CollectionID, SoftwareName AS Description, FeatureType AS Type, SummaryType, DeploymentIntent, DeploymentTime, ModificationTime, SummarizationTime, NumberSuccess AS NumberInstalled, NumberInProgress, NumberUnknown, NumberErrors, NumberOther AS NumberReqsNotMet, (SELECT TOP 1 SiteNumber FROM SMSData) AS SiteNumber FROM SMS_DeploymentSummary
GO
CREATE TABLE SMS_AppDeploymentAssetDetails (AssignmentID int NOT NULL, AssignmentUniqueID nvarchar(256), AppCI int, AppName nvarchar(256), DTCI int, DTName nvarchar(256), CollectionID nvarchar(8), CollectionName nvarchar(256), DeploymentIntent int, MachineID int NOT NULL, MachineName nvarchar(256), UserName nvarchar(256) NOT NULL, PolicyModelID int, StatusType int, EnforcementState int, ErrorCode bigint, StartTime datetime, PRIMARY KEY (AssignmentID, MachineID, UserName))
GO
CREATE VIEW v_AppDeploymentAssetDetails AS SELECT AssignmentID, AssignmentUniqueID, AppCI, AppName, DTCI, DTName, CollectionID, CollectionName, DeploymentIntent, MachineID, MachineName, UserName, PolicyModelID, StatusType, EnforcementState, StartTime FROM SMS_AppDeploymentAssetDetails
GO
CREATE VIEW v_AppDeploymentErrorAssetDetails AS SELECT AssignmentID, AssignmentUniqueID, AppCI, AppName, DTCI, DTName, CollectionID, CollectionName, DeploymentIntent, MachineID, MachineName, UserName, PolicyModelID, StatusType, EnforcementState, ErrorCode, StartTime FROM SMS_AppDeploymentAssetDetails WHERE StatusType = 5
GO
CREATE VIEW v_ClassicDeploymentAssetDetails AS SELECT a.CollectionID, c.Name AS CollectionName, a.AdvertisementID AS DeploymentID, m.ResourceID AS DeviceID, m.Name AS DeviceName, cas.LastStatusMessageID AS MessageID, a.PackageID, p.Name AS PackageName, a.ProgramName, cas.LastStatusMessageIDName AS StatusDescription, CASE cas.LastStateName WHEN 'Succeeded' THEN 1 WHEN 'Failed' THEN 5 WHEN 'Running' THEN 2 WHEN 'Waiting' THEN 2 WHEN 'Retrying' THEN 2 WHEN 'Reboot Pending' THEN 2 ELSE 4 END AS StatusType, cas.LastStatusTime AS SummarizationTime, s.LastLogonUserDomain + '\' + s.LastLogonUserName AS UserName FROM SMS_Advertisement a INNER JOIN SMS_FullCollectionMembership m ON m.CollectionID = a.CollectionID LEFT JOIN SMS_ClientAdvertisementStatus cas ON cas.AdvertisementID = a.AdvertisementID AND cas.ResourceID = m.ResourceID LEFT JOIN SMS_Collection c ON c.CollectionID = a.CollectionID LEFT JOIN v_Package p ON p.PackageID = a.PackageID LEFT JOIN SMS_R_System s ON s.ResourceID = m.ResourceID
GO
-- Administrative users and security
CREATE TABLE SMS_Admin (AdminID int NOT NULL PRIMARY KEY, LogonName nvarchar(256), DisplayName nvarchar(256), AdminSid nvarchar(128), AccountType int, SourceSite nvarchar(3), CreatedBy nvarchar(256), CreatedDate datetime)
GO
CREATE TABLE SMS_SecuredCategoryMembership (CategoryID nvarchar(8) NOT NULL, ObjectKey nvarchar(256) NOT NULL, ObjectTypeID int NOT NULL, PRIMARY KEY (CategoryID, ObjectKey, ObjectTypeID))
GO
CREATE TABLE SMS_Permission (AdminID int NOT NULL, RoleID nvarchar(8) NOT NULL, CategoryID nvarchar(8) NOT NULL, CategoryTypeID int, PRIMARY KEY (AdminID, RoleID, CategoryID))
GO
CREATE VIEW v_Admins AS SELECT AdminID, LogonName, DisplayName, AdminSid AS AdminSID, CAST(CASE WHEN AccountType = 1 THEN 1 ELSE 0 END AS bit) AS IsGroup, CAST(0 AS bit) AS IsDeleted, SourceSite, CreatedBy, CreatedDate FROM SMS_Admin
GO
CREATE VIEW RBAC_Admins AS SELECT AdminID, LogonName, DisplayName, AdminSID, IsGroup, IsDeleted FROM v_Admins
GO
-- Client health and client state
CREATE TABLE CH_HealthCheckInfo (HealthCheckID int NOT NULL PRIMARY KEY, HealthCheckDescription nvarchar(256))
GO
CREATE TABLE CH_EvalResults (MachineID int NOT NULL, HealthCheckID int NOT NULL, EvalTime datetime NOT NULL, ResultCode int, PRIMARY KEY (MachineID, HealthCheckID, EvalTime))
GO
CREATE TABLE CH_ClientSummary (MachineID int NOT NULL PRIMARY KEY, ClientActiveStatus int, LastActiveTime datetime, LastDDR datetime, LastPolicyRequest datetime, LastHW datetime, LastSW datetime)
GO
CREATE TABLE ClientDeploymentState (SMSID nvarchar(64) NOT NULL PRIMARY KEY, ClientVersion nvarchar(64), DeploymentBeginTime datetime, DeploymentEndTime datetime, DeploymentState int)
GO
CREATE TABLE EP_AntimalwareHealthStatus (MachineID int NOT NULL PRIMARY KEY, LastQuickScanAge int, LastFullScanAge int, AntispywareSignatureVersion nvarchar(64), AntivirusSignatureVersion nvarchar(64))
GO
CREATE TABLE Update_ScanStatus (MachineID int NOT NULL PRIMARY KEY, LastScanTime datetime, LastScanState int)
GO
CREATE VIEW v_CH_ClientSummary AS SELECT MachineID AS ResourceID, ClientActiveStatus, LastActiveTime, LastDDR, LastPolicyRequest, LastHW, LastSW FROM CH_ClientSummary
GO
-- Hardware and software inventory
CREATE TABLE System_DATA (MachineID int NOT NULL PRIMARY KEY, Name00 nvarchar(256), Domain00 nvarchar(256), SystemRole00 nvarchar(64), SystemType00 nvarchar(64), TimeKey datetime)
GO
CREATE TABLE Operating_System_DATA (MachineID int NOT NULL PRIMARY KEY, Caption00 nvarchar(256), CSDVersion00 nvarchar(64), Version00 nvarchar(64), BuildNumber00 nvarchar(64), InstallDate00 datetime, LastBootUpTime00 datetime, TimeKey datetime)
GO
CREATE TABLE WorkstationStatus_DATA (MachineID int NOT NULL PRIMARY KEY, LastHWScan datetime, TimezoneOffset int, TimeKey datetime)
GO
CREATE TABLE SYSTEM_CONSOLE_USER_DATA (MachineID int NOT NULL, SystemConsoleUser00 nvarchar(256) NOT NULL, LastConsoleUse00 datetime, NumberOfConsoleLogons00 int, TotalUserConsoleMinutes00 int, TimeKey datetime, PRIMARY KEY (MachineID, SystemConsoleUser00))
GO
CREATE TABLE Network_Login_Profile_DATA (MachineID int NOT NULL, Name00 nvarchar(256) NOT NULL, LastLogon00 datetime, TimeKey datetime, PRIMARY KEY (MachineID, Name00))
GO
CREATE TABLE Network_DATA (MachineID int NOT NULL, Index00 int NOT NULL, Description00 nvarchar(256), IPAddress00 nvarchar(256), IPSubnet00 nvarchar(256), DefaultIPGateway00 nvarchar(256), MACAddress00 nvarchar(64), DHCPServer00 nvarchar(64), DNSHostName00 nvarchar(256), IPEnabled00 int, ServiceName00 nvarchar(64), TimeKey datetime, PRIMARY KEY (MachineID, Index00))
GO
CREATE TABLE Netcard_DATA (MachineID int NOT NULL, DeviceID00 int NOT NULL, Name00 nvarchar(256), AdapterType00 nvarchar(64), Description00 nvarchar(256), MACAddress00 nvarchar(64), TimeKey datetime, PRIMARY KEY (MachineID, DeviceID00))
GO
CREATE TABLE Computer_System_DATA (MachineID int NOT NULL PRIMARY KEY, Name00 nvarchar(256), Domain00 nvarchar(256), Manufacturer00 nvarchar(256), Model00 nvarchar(256), UserName00 nvarchar(256), TimeKey datetime)
GO
CREATE TABLE PC_Memory_DATA (MachineID int NOT NULL PRIMARY KEY, TotalPhysicalMemory00 int, AvailableVirtualMemory00 int, TimeKey datetime)
GO
CREATE TABLE PC_BIOS_DATA (MachineID int NOT NULL PRIMARY KEY, Manufacturer00 nvarchar(256), Version00 nvarchar(64), SerialNumber00 nvarchar(64), TimeKey datetime)
GO
CREATE TABLE System_Enclosure_DATA (MachineID int NOT NULL PRIMARY KEY, ChassisTypes00 nvarchar(64), SerialNumber00 nvarchar(64), TimeKey datetime)
GO
CREATE TABLE Processor_DATA (MachineID int NOT NULL, DeviceID00 nvarchar(16) NOT NULL, Name00 nvarchar(256), NumberOfCores00 int, TimeKey datetime, PRIMARY KEY (MachineID, DeviceID00))
GO
CREATE TABLE Logical_Disk_DATA (MachineID int NOT NULL, Name00 nvarchar(16) NOT NULL, DriveType00 int, FileSystem00 nvarchar(16), Size00 int, FreeSpace00 int, TimeKey datetime, PRIMARY KEY (MachineID, Name00))
GO
CREATE TABLE Services_DATA (MachineID int NOT NULL, Name00 nvarchar(256) NOT NULL, DisplayName00 nvarchar(256), StartMode00 nvarchar(16), State00 nvarchar(16), TimeKey datetime, PRIMARY KEY (MachineID, Name00))
GO
CREATE TABLE Add_Remove_Programs_DATA (MachineID int NOT NULL, ProdID00 nvarchar(256) NOT NULL, DisplayName00 nvarchar(256), InstallDate00 nvarchar(32), Publisher00 nvarchar(256), Version00 nvarchar(64), TimeKey datetime, PRIMARY KEY (MachineID, ProdID00))
GO
CREATE TABLE Add_Remove_Programs_64_DATA (MachineID int NOT NULL, ProdID00 nvarchar(256) NOT NULL, DisplayName00 nvarchar(256), InstallDate00 nvarchar(32), Publisher00 nvarchar(256), Version00 nvarchar(64), TimeKey datetime, PRIMARY KEY (MachineID, ProdID00))
GO
CREATE TABLE VIRTUAL_MACHINE_EXT_DATA (MachineID int NOT NULL PRIMARY KEY, PhysicalHostName00 nvarchar(256), PhysicalHostNameFullyQualified00 nvarchar(256), TimeKey datetime)
GO
CREATE VIEW v_GS_System AS SELECT MachineID AS ResourceID, Name00 AS Name0, Domain00 AS Domain0, SystemRole00 AS SystemRole0, SystemType00 AS SystemType0, TimeKey AS TimeStamp FROM System_DATA
GO
CREATE VIEW v_GS_OPERATING_SYSTEM AS SELECT MachineID AS ResourceID, Caption00 AS Caption0, CSDVersion00 AS CSDVersion0, Version00 AS Version0, BuildNumber00 AS BuildNumber0, InstallDate00 AS InstallDate0, LastBootUpTime00 AS LastBootUpTime0, TimeKey AS TimeStamp FROM Operating_System_DATA
GO
CREATE VIEW v_GS_WORKSTATION_STATUS AS SELECT MachineID AS ResourceID, LastHWScan, TimezoneOffset, TimeKey AS TimeStamp FROM WorkstationStatus_DATA
GO
CREATE VIEW v_GS_SYSTEM_CONSOLE_USER AS SELECT MachineID AS ResourceID, SystemConsoleUser00 AS SystemConsoleUser0, LastConsoleUse00 AS LastConsoleUse0, NumberOfConsoleLogons00 AS NumberOfConsoleLogons0, TotalUserConsoleMinutes00 AS TotalUserConsoleMinutes0, TimeKey AS TimeStamp FROM SYSTEM_CONSOLE_USER_DATA
GO
CREATE VIEW v_GS_NETWORK_LOGIN_PROFILE AS SELECT MachineID AS ResourceID, Name00 AS Name0, LastLogon00 AS LastLogon0, TimeKey AS TimeStamp FROM Network_Login_Profile_DATA
GO
CREATE VIEW v_GS_NETWORK_ADAPTER_CONFIGUR AS SELECT MachineID AS ResourceID, Index00 AS Index0, Description00 AS Description0, IPAddress00 AS IPAddress0, IPSubnet00 AS IPSubnet0, DefaultIPGateway00 AS DefaultIPGateway0, MACAddress00 AS MACAddress0, DHCPServer00 AS DHCPServer0, DNSHostName00 AS DNSHostName0, IPEnabled00 AS IPEnabled0, ServiceName00 AS ServiceName0, TimeKey AS TimeStamp FROM Network_DATA
GO
CREATE VIEW v_GS_NETWORK_ADAPTER AS SELECT MachineID AS ResourceID, DeviceID00 AS DeviceID0, Name00 AS Name0, AdapterType00 AS AdapterType0, Description00 AS Description0, MACAddress00 AS MACAddress0, TimeKey AS TimeStamp FROM Netcard_DATA
GO
CREATE VIEW v_Add_Remove_Programs AS SELECT MachineID AS ResourceID, ProdID00 AS ProdID0, DisplayName00 AS DisplayName0, InstallDate00 AS InstallDate0, Publisher00 AS Publisher0, Version00 AS Version0, TimeKey AS TimeStamp FROM Add_Remove_Programs_DATA
UNION ALL SELECT MachineID, ProdID00, DisplayName00, InstallDate00, Publisher00, Version00, TimeKey FROM Add_Remove_Programs_64_DATA
GO
-- Role-based access functions
CREATE FUNCTION fn_rbac_R_System(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_R_System
GO
CREATE FUNCTION fn_rbac_R_User(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_R_User
GO
CREATE FUNCTION fn_rbac_Package(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_Package
GO
CREATE FUNCTION fn_rbac_BootImagePackage(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_BootImagePackage
GO
CREATE FUNCTION fn_rbac_Collection(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_Collection
GO
CREATE FUNCTION fn_rbac_Collections(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_Collections
GO
CREATE FUNCTION fn_rbac_FullCollectionMembership(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_FullCollectionMembership
GO
CREATE FUNCTION fn_rbac_CIAssignment(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_CIAssignment
GO
CREATE FUNCTION fn_rbac_DeploymentSummary(@LocaleID int, @UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT * FROM v_DeploymentSummary
GO
CREATE FUNCTION fn_rbac_UpdateComplianceStatus(@UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT CI_ID, MachineID AS ResourceID, Status, LastStatusCheckTime FROM SMS_UpdateComplianceStatus
GO
CREATE FUNCTION fn_rbac_UpdateInfo(@LocaleID int, @UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT CI_ID, CI_UniqueID, ArticleID, LocalizedDisplayName AS Title, IsDeployed, DatePosted FROM SMS_SoftwareUpdate
GO
CREATE FUNCTION fn_rbac_CICategoryInfo_All(@LocaleID int, @UserSIDs nvarchar(MAX)) RETURNS TABLE AS RETURN SELECT c.CI_ID, i.CategoryInstanceID, i.CategoryInstance_UniqueID, i.LocalizedCategoryInstanceName AS CategoryInstanceName, i.CategoryTypeName FROM CICategories c JOIN SMS_CategoryInstance i ON i.CategoryInstance_UniqueID = c.CategoryInstance_UniqueID
GO
-- Other provider classes (embedded arrays in <class>_<property> tables)
CREATE TABLE SMS_CollectionSettings (CollectionID nvarchar(8) NOT NULL PRIMARY KEY, LocaleID int, SourceSite nvarchar(3))
GO
CREATE TABLE SMS_CollectionSettings_ServiceWindows (CollectionID nvarchar(8) NOT NULL, ServiceWindowID nvarchar(64) NOT NULL, Name nvarchar(256), Description nvarchar(512), IsEnabled bit, ServiceWindowSchedules nvarchar(256), ServiceWindowType int, PRIMARY KEY (CollectionID, ServiceWindowID))
GO
CREATE TABLE SMS_MachineSettings (ResourceID int NOT NULL, SourceSite nvarchar(3) NOT NULL, LocaleID int, PRIMARY KEY (ResourceID, SourceSite))
GO
CREATE TABLE SMS_MachineSettings_MachineVariables (ResourceID int NOT NULL, SourceSite nvarchar(3) NOT NULL, Name nvarchar(256) NOT NULL, Value nvarchar(MAX), IsMasked bit, PRIMARY KEY (ResourceID, SourceSite, Name))
GO
CREATE TABLE SMS_GlobalCondition (CI_ID int NOT NULL PRIMARY KEY, CI_UniqueID nvarchar(512), ModelName nvarchar(512), LocalizedDisplayName nvarchar(256), LocalizedDescription nvarchar(512), DataType nvarchar(64), IsLatest bit, CreatedBy nvarchar(256), DateCreated datetime, SDMPackageXML nvarchar(MAX))
GO
CREATE TABLE SMS_GlobalCondition_LocalizedCategoryInstanceNames (CI_ID int NOT NULL, LocalizedCategoryInstanceNames nvarchar(256) NOT NULL, PRIMARY KEY (CI_ID, LocalizedCategoryInstanceNames))
GO
CREATE TABLE SMS_VirtualApp (PackageID nvarchar(8) NOT NULL, GUID nvarchar(64) NOT NULL, Name nvarchar(256), Version nvarchar(64), Icon varbinary(MAX), IconSize int, PRIMARY KEY (PackageID, GUID))
GO
CREATE TABLE SMS_Alert (ID int NOT NULL PRIMARY KEY, Name nvarchar(256), TypeID int, TypeInstanceID nvarchar(256), FeatureArea int, FeatureGroup int, Severity int, SkipUntil datetime, InstanceNameParam1 nvarchar(256), ParameterValues nvarchar(MAX))
GO
CREATE TABLE SMS_StatusMessage (RecordID bigint NOT NULL PRIMARY KEY, Component nvarchar(128), MessageID int, MessageType int, Severity int, SiteCode nvarchar(3), MachineName nvarchar(256), ModuleName nvarchar(128), ProcessID int, ThreadID int, Time datetime)
GO
CREATE VIEW SMS_ObjectContentInfo AS SELECT PackageID, ModelName AS ObjectID, LocalizedDisplayName AS SoftwareName, 31 AS ObjectType FROM SMS_Application WHERE IsLatest = 1 AND PackageID IS NOT NULL
UNION ALL SELECT PackageID, PackageID, Name, 2 FROM SMS_Package
GO
-- Seed: site PS1 and its site systems
INSERT INTO SMS_Site (SiteCode, SiteID, SiteName, ServerName, Type, ReportingSiteCode, Version, BuildNumber, InstallDir) VALUES ('PS1', '{4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01}', 'Primary Site 1', 'CM01.corp.local', 2, '', '5.00.9096.1000', 9096, 'C:\Program Files\Microsoft Configuration Manager')
INSERT INTO SMSData (SiteCode, SiteNumber, SiteName, SiteServer, SMSVersion, FullVersion) VALUES ('PS1', 1, 'Primary Site 1', 'CM01.corp.local', '5.00.9096.1000', '5.00.9096.1000')
INSERT INTO SMS_SystemResourceList (RoleName, SiteCode, ServerName, ServerRemoteName, NALPath, NetworkOSPath, ResourceType) VALUES
('SMS Site Server', 'PS1', 'CM01.corp.local', 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', '\\CM01.corp.local', 'Windows NT Server'),
('SMS SQL Server', 'PS1', 'CM01.corp.local', 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', '\\CM01.corp.local', 'Windows NT Server'),
('SMS Provider', 'PS1', 'CM01.corp.local', 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', '\\CM01.corp.local', 'Windows NT Server'),
('SMS Management Point', 'PS1', 'CM01.corp.local', 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', '\\CM01.corp.local', 'Windows NT Server'),
('SMS Distribution Point', 'PS1', 'CM01.corp.local', 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', '\\CM01.corp.local', 'Windows NT Server'),
('SMS Distribution Point', 'PS1', 'DP02.corp.local', 'DP02.corp.local', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\', '\\DP02.corp.local', 'Windows NT Server')
INSERT INTO SMS_DistributionPointInfo (ID, ServerName, NALPath, SiteCode, SiteName, IsPXE, IsPullDP, Description) VALUES
(1, 'CM01.corp.local', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 1, 0, 'Site server distribution point'),
(2, 'DP02.corp.local', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\', 'PS1', 'Primary Site 1', 0, 0, 'Branch distribution point')
INSERT INTO SMS_DistributionPointGroup (GroupID, Name, Description, SourceSite, CreatedBy, CreatedOn) VALUES ('{6C1A2F4E-3B5D-4E8A-9C1F-2D3E4F5A6B01}', 'All Distribution Points', 'Both distribution points of PS1', 'PS1', 'CORP\Administrator', '2026-09-01T10:00:00')
INSERT INTO SMS_DPGroupMembers (GroupID, DPNALPath) VALUES
('{6C1A2F4E-3B5D-4E8A-9C1F-2D3E4F5A6B01}', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\'),
('{6C1A2F4E-3B5D-4E8A-9C1F-2D3E4F5A6B01}', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\')
GO
-- Seed: computers
INSERT INTO SMS_R_System (ResourceID, ResourceType, Name, NetbiosName, Active, Client, ClientType, ClientVersion, Obsolete, Decommissioned, CreationDate, DistinguishedName, FullDomainName, LastLogonTimestamp, LastLogonUserName, LastLogonUserDomain, ResourceDomainORWorkgroup, SMBIOSGUID, SMSUniqueIdentifier, PreviousSMSUUID, IsVirtualMachine, VirtualMachineHostName, WTGUniqueKey, EASDeviceID, OperatingSystemNameandVersion, ADSiteName, [rowversion]) VALUES
(16777220, 5, 'CM01', 'CM01', 1, 1, 1, '5.00.9096.1000', 0, 0, '2026-09-01T09:00:00', 'CN=CM01,OU=Servers,DC=corp,DC=local', 'corp.local', '2026-12-12T07:30:00', 'Administrator', 'CORP', 'CORP', '5A1F0C3E-7D2B-4C8E-9A10-000000000001', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000001', NULL, 1, 'HV01.corp.local', NULL, NULL, 'Microsoft Windows NT Server 10.0', 'Default-First-Site-Name', 1001),
(16777221, 5, 'SRV001', 'SRV001', 1, 1, 1, '5.00.9096.1000', 0, 0, '2026-09-20T11:00:00', 'CN=SRV001,OU=Servers,DC=corp,DC=local', 'corp.local', '2026-12-11T16:05:00', 'Administrator', 'CORP', 'CORP', '5A1F0C3E-7D2B-4C8E-9A10-000000000002', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000002', NULL, 1, 'HV01.corp.local', NULL, NULL, 'Microsoft Windows NT Server 10.0', 'Default-First-Site-Name', 1002),
(16777222, 5, 'PC001', 'PC001', 1, 1, 1, '5.00.9096.1000', 0, 0, '2026-10-05T08:40:00', 'CN=PC001,OU=Workstations,DC=corp,DC=local', 'corp.local', '2026-12-12T08:10:00', 'alice', 'CORP', 'CORP', '5A1F0C3E-7D2B-4C8E-9A10-000000000003', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000003', NULL, 1, 'HV01.corp.local', NULL, NULL, 'Microsoft Windows NT Workstation 10.0', 'Default-First-Site-Name', 1003),
(16777223, 5, 'PC002', 'PC002', 1, 1, 1, '5.00.9096.1000', 0, 0, '2026-10-05T09:15:00', 'CN=PC002,OU=Workstations,DC=corp,DC=local', 'corp.local', '2026-12-11T17:45:00', 'bob', 'CORP', 'CORP', '5A1F0C3E-7D2B-4C8E-9A10-000000000004', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000004', NULL, 1, 'HV01.corp.local', NULL, NULL, 'Microsoft Windows NT Workstation 10.0', 'Default-First-Site-Name', 1004),
(16777224, 5, 'PC003', 'PC003', NULL, 0, NULL, NULL, 0, 0, '2026-11-28T13:20:00', NULL, NULL, NULL, NULL, NULL, 'CORP', '5A1F0C3E-7D2B-4C8E-9A10-000000000005', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1005)
INSERT INTO SMS_R_System_MACAddresses (ResourceID, MACAddresses) VALUES (16777220, '00:15:5D:0A:02:10'), (16777221, '00:15:5D:0A:02:11'), (16777222, '00:15:5D:0A:01:01'), (16777223, '00:15:5D:0A:01:02'), (16777224, '00:15:5D:0A:01:03')
INSERT INTO SMS_R_System_IPAddresses (ResourceID, IPAddresses) VALUES (16777220, '10.0.2.10'), (16777221, '10.0.2.11'), (16777222, '10.0.1.101'), (16777223, '10.0.1.102')
INSERT INTO SMS_R_System_IPSubnets (ResourceID, IPSubnets) VALUES (16777220, '10.0.2.0'), (16777221, '10.0.2.0'), (16777222, '10.0.1.0'), (16777223, '10.0.1.0')
INSERT INTO SMS_R_System_SystemOUName (ResourceID, SystemOUName) VALUES (16777220, 'CORP.LOCAL/SERVERS'), (16777221, 'CORP.LOCAL/SERVERS'), (16777222, 'CORP.LOCAL/WORKSTATIONS'), (16777223, 'CORP.LOCAL/WORKSTATIONS')
INSERT INTO SMS_R_System_SystemContainerName (ResourceID, SystemContainerName) VALUES (16777220, 'CORP\SERVERS'), (16777221, 'CORP\SERVERS'), (16777222, 'CORP\WORKSTATIONS'), (16777223, 'CORP\WORKSTATIONS')
INSERT INTO SMS_R_System_SMSAssignedSites (ResourceID, SMSAssignedSites) VALUES (16777220, 'PS1'), (16777221, 'PS1'), (16777222, 'PS1'), (16777223, 'PS1'), (16777224, 'PS1')
GO
-- Seed: users, user groups and primary users
INSERT INTO SMS_R_User (ResourceID, ResourceType, Name, UserName, UniqueUserName, WindowsNTDomain, FullUserName, UserPrincipalName, Mail, SID, DistinguishedName, FullDomainName, CloudUserId, CreationDate) VALUES
(2063597570, 4, 'CORP\alice (Alice Anders)', 'alice', 'CORP\alice', 'CORP', 'Alice Anders', 'alice@corp.local', 'alice@corp.local', 'S-1-5-21-3623811015-3361044348-30300820-1105', 'CN=Alice Anders,OU=Staff,DC=corp,DC=local', 'corp.local', NULL, '2026-09-02T08:00:00'),
(2063597571, 4, 'CORP\bob (Bob Berg)', 'bob', 'CORP\bob', 'CORP', 'Bob Berg', 'bob@corp.local', 'bob@corp.local', 'S-1-5-21-3623811015-3361044348-30300820-1106', 'CN=Bob Berg,OU=Staff,DC=corp,DC=local', 'corp.local', NULL, '2026-09-02T08:00:00'),
(2063597572, 4, 'CORP\carol (Carol Christensen)', 'carol', 'CORP\carol', 'CORP', 'Carol Christensen', 'carol@corp.local', 'carol@corp.local', 'S-1-5-21-3623811015-3361044348-30300820-1107', 'CN=Carol Christensen,OU=Staff,DC=corp,DC=local', 'corp.local', NULL, '2026-09-02T08:00:00')
INSERT INTO SMS_R_UserGroup (ResourceID, ResourceType, Name, UniqueUsergroupName, UsergroupName, WindowsNTDomain, SID, CreationDate) VALUES
(2097152001, 3, 'CORP\Domain Users', 'CORP\Domain Users', 'Domain Users', 'CORP', 'S-1-5-21-3623811015-3361044348-30300820-513', '2026-09-02T08:00:00'),
(2097152002, 3, 'CORP\IT Staff', 'CORP\IT Staff', 'IT Staff', 'CORP', 'S-1-5-21-3623811015-3361044348-30300820-1110', '2026-09-02T08:00:00')
INSERT INTO SMS_R_User_UserGroupName (ResourceID, UserGroupName) VALUES (2063597570, 'CORP\Domain Users'), (2063597570, 'CORP\IT Staff'), (2063597571, 'CORP\Domain Users'), (2063597571, 'CORP\IT Staff'), (2063597572, 'CORP\Domain Users')
INSERT INTO UserMachineSources (SourceID, Name) VALUES (1, 'SoftwareCatalog'), (2, 'Administrator'), (3, 'User'), (4, 'UsageAgent'), (5, 'DeviceManagement'), (6, 'OSD'), (7, 'FastInstall'), (8, 'ExchangeServerConnector')
INSERT INTO SMS_UserMachineRelationship (RelationshipResourceID, ResourceID, ResourceName, ResourceClientType, UniqueUserName, IsActive, CreationTime) VALUES (25165825, 16777222, 'PC001', 1, 'CORP\alice', 1, '2026-10-06T09:00:00'), (25165826, 16777223, 'PC002', 1, 'CORP\bob', 1, '2026-10-06T09:05:00')
INSERT INTO SMS_UserMachineRelationship_Types (RelationshipResourceID, Types) VALUES (25165825, 1), (25165826, 1)
INSERT INTO SMS_UserMachineRelationship_Sources (RelationshipResourceID, Sources) VALUES (25165825, 2), (25165826, 2)
GO
-- Seed: collections, rules and membership
INSERT INTO SMS_Collection (CollectionID, CollID, Name, Comment, CollectionType, LimitToCollectionID, LimitToCollectionName, IsBuiltIn, MemberCount, MemberClassName, LastChangeTime, LastMemberChangeTime, LastRefreshTime, RefreshType, OwnedByThisSite, ReplicateToSubSites) VALUES
('SMS00001', 1, 'All Systems', 'All Systems', 2, '', '', 1, 5, 'SMS_CM_RES_COLL_SMS00001', '2026-09-01T09:00:00', '2026-11-28T13:30:00', '2026-12-12T06:00:00', 6, 1, 1),
('SMS00002', 2, 'All Users', 'All Users', 1, '', '', 1, 3, 'SMS_CM_RES_COLL_SMS00002', '2026-09-01T09:00:00', '2026-09-02T08:30:00', '2026-12-12T06:00:00', 6, 1, 1),
('SMS00003', 3, 'All User Groups', 'All User Groups', 1, '', '', 1, 2, 'SMS_CM_RES_COLL_SMS00003', '2026-09-01T09:00:00', '2026-09-02T08:30:00', '2026-12-12T06:00:00', 6, 1, 1),
('SMS00004', 4, 'All Users and User Groups', 'All Users and User Groups', 1, '', '', 1, 5, 'SMS_CM_RES_COLL_SMS00004', '2026-09-01T09:00:00', '2026-09-02T08:30:00', '2026-12-12T06:00:00', 6, 1, 1),
('PS100010', 16777217, 'OSD Deployment', 'Computers waiting for Windows 10', 2, 'SMS00001', 'All Systems', 0, 1, 'SMS_CM_RES_COLL_PS100010', '2026-11-15T08:00:00', '2026-11-28T13:30:00', '2026-12-12T06:00:00', 2, 1, 1),
('PS100011', 16777218, 'Workstations', 'Managed workstations', 2, 'SMS00001', 'All Systems', 0, 2, 'SMS_CM_RES_COLL_PS100011', '2026-10-05T10:00:00', '2026-10-05T10:00:00', '2026-12-12T06:00:00', 2, 1, 1),
('PS100012', 16777219, 'IT Staff Users', 'Users of the IT department', 1, 'SMS00002', 'All Users', 0, 2, 'SMS_CM_RES_COLL_PS100012', '2026-10-05T10:00:00', '2026-10-05T10:00:00', '2026-12-12T06:00:00', 2, 1, 1)
INSERT INTO SMS_CollectToSubCollect (parentCollectionID, subCollectionID) VALUES ('SMS00001', 'PS100010'), ('SMS00001', 'PS100011'), ('SMS00002', 'PS100012')
INSERT INTO SMS_CollectionRuleQuery (CollectionID, QueryID, RuleName, QueryExpression, LimitToCollectionID) VALUES
('SMS00001', 1, 'All Systems', 'select * from SMS_R_System', ''),
('SMS00002', 1, 'All Users', 'select * from SMS_R_User', ''),
('SMS00003', 1, 'All User Groups', 'select * from SMS_R_UserGroup', ''),
('SMS00004', 1, 'All Users', 'select * from SMS_R_User', ''),
('SMS00004', 2, 'All User Groups', 'select * from SMS_R_UserGroup', '')
INSERT INTO SMS_CollectionRuleDirect (CollectionID, ResourceID, ResourceClassName, RuleName) VALUES
('PS100010', 16777224, 'SMS_R_System', 'PC003'),
('PS100011', 16777222, 'SMS_R_System', 'PC001'),
('PS100011', 16777223, 'SMS_R_System', 'PC002'),
('PS100012', 2063597570, 'SMS_R_User', 'CORP\alice'),
('PS100012', 2063597571, 'SMS_R_User', 'CORP\bob')
INSERT INTO SMS_FullCollectionMembership (CollectionID, ResourceID, ResourceType, Name, Domain, SiteCode, SMSID, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType) VALUES
('SMS00001', 16777220, 5, 'CM01', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000001', 1, 0, 1, 0, 1, 1),
('SMS00001', 16777221, 5, 'SRV001', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000002', 1, 0, 1, 0, 1, 1),
('SMS00001', 16777222, 5, 'PC001', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000003', 1, 0, 1, 0, 1, 1),
('SMS00001', 16777223, 5, 'PC002', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000004', 1, 0, 1, 0, 1, 1),
('SMS00001', 16777224, 5, 'PC003', 'CORP', 'PS1', NULL, 0, 0, 0, 0, 1, NULL),
('PS100010', 16777224, 5, 'PC003', 'CORP', 'PS1', NULL, 0, 0, 0, 1, 1, NULL),
('PS100011', 16777222, 5, 'PC001', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000003', 1, 0, 1, 1, 1, 1),
('PS100011', 16777223, 5, 'PC002', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000004', 1, 0, 1, 1, 1, 1),
('SMS00002', 2063597570, 4, 'CORP\alice (Alice Anders)', 'CORP', NULL, 'CORP\alice', 0, 0, 1, 0, 1, NULL),
('SMS00002', 2063597571, 4, 'CORP\bob (Bob Berg)', 'CORP', NULL, 'CORP\bob', 0, 0, 1, 0, 1, NULL),
('SMS00002', 2063597572, 4, 'CORP\carol (Carol Christensen)', 'CORP', NULL, 'CORP\carol', 0, 0, 1, 0, 1, NULL),
('SMS00003', 2097152001, 3, 'CORP\Domain Users', 'CORP', NULL, 'CORP\Domain Users', 0, 0, 1, 0, 1, NULL),
('SMS00003', 2097152002, 3, 'CORP\IT Staff', 'CORP', NULL, 'CORP\IT Staff', 0, 0, 1, 0, 1, NULL),
('SMS00004', 2063597570, 4, 'CORP\alice (Alice Anders)', 'CORP', NULL, 'CORP\alice', 0, 0, 1, 0, 1, NULL),
('SMS00004', 2063597571, 4, 'CORP\bob (Bob Berg)', 'CORP', NULL, 'CORP\bob', 0, 0, 1, 0, 1, NULL),
('SMS00004', 2063597572, 4, 'CORP\carol (Carol Christensen)', 'CORP', NULL, 'CORP\carol', 0, 0, 1, 0, 1, NULL),
('SMS00004', 2097152001, 3, 'CORP\Domain Users', 'CORP', NULL, 'CORP\Domain Users', 0, 0, 1, 0, 1, NULL),
('SMS00004', 2097152002, 3, 'CORP\IT Staff', 'CORP', NULL, 'CORP\IT Staff', 0, 0, 1, 0, 1, NULL),
('PS100012', 2063597570, 4, 'CORP\alice (Alice Anders)', 'CORP', NULL, 'CORP\alice', 0, 0, 1, 1, 1, NULL),
('PS100012', 2063597571, 4, 'CORP\bob (Bob Berg)', 'CORP', NULL, 'CORP\bob', 0, 0, 1, 1, 1, NULL)
INSERT INTO SMS_Query (QueryID, Name, Comments, TargetClassName, Expression, LimitToCollectionID) VALUES
('SMS001', 'All Systems', 'All systems', 'SMS_R_System', 'select * from SMS_R_System', ''),
('SMS002', 'All Users', 'All users', 'SMS_R_User', 'select * from SMS_R_User', ''),
('SMS003', 'All User Groups', 'All user groups', 'SMS_R_UserGroup', 'select * from SMS_R_UserGroup', ''),
('PS100001', 'Systems without client', 'Discovered systems with no ConfigMgr client', 'SMS_R_System', 'select * from SMS_R_System where SMS_R_System.Client = 0', '')
GO
-- Seed: console folders
INSERT INTO FolderTypes (FolderTypeID, FolderTypeName) VALUES
(1, 'SMS_Collection'), (2, 'SMS_Package'), (3, 'SMS_Advertisement'), (7, 'SMS_Query'), (9, 'SMS_MeteredProductRule'), (11, 'SMS_ConfigurationItem'), (14, 'SMS_OperatingSystemInstallPackage'), (17, 'SMS_StateMigration'), (18, 'SMS_ImagePackage'), (19, 'SMS_BootImagePackage'), (20, 'SMS_TaskSequencePackage'), (21, 'SMS_DeviceSettingPackage'), (23, 'SMS_DriverPackage'), (25, 'SMS_Driver'), (31, 'SMS_Application'), (1011, 'SMS_SoftwareUpdate'), (2011, 'SMS_ConfigurationBaselineInfo'), (3011, 'SMS_GlobalCondition'), (5000, 'SMS_Collection_Device'), (5001, 'SMS_Collection_User'), (6000, 'SMS_ApplicationLatest'), (6001, 'SMS_ConfigurationItemLatest')
INSERT INTO SMS_ObjectContainerNode (ContainerNodeID, Name, ObjectType, ParentContainerNodeID, SourceSite, FolderGuid, IsEmpty) VALUES
(16777217, 'OSD', 5000, 0, 'PS1', '3E1D5C7A-2B4F-4A6E-8C9D-000000000001', 0),
(16777218, 'Applications', 2, 0, 'PS1', '3E1D5C7A-2B4F-4A6E-8C9D-000000000002', 0),
(16777219, 'Windows 10', 20, 0, 'PS1', '3E1D5C7A-2B4F-4A6E-8C9D-000000000003', 0)
INSERT INTO SMS_ObjectContainerItem (MemberID, ContainerNodeID, InstanceKey, ObjectType, SourceSite, MemberGuid) VALUES
(16777217, 16777217, 'PS100010', 5000, 'PS1', '7A2C4E6B-1D3F-4B5A-9E8C-000000000001'),
(16777218, 16777218, 'PS100001', 2, 'PS1', '7A2C4E6B-1D3F-4B5A-9E8C-000000000002'),
(16777219, 16777219, 'PS100006', 20, 'PS1', '7A2C4E6B-1D3F-4B5A-9E8C-000000000003')
GO
-- Seed: maintenance window collections in the console folder "Maintenance Windows", with their collection settings and one window
INSERT INTO SMS_Collection (CollectionID, CollID, Name, Comment, CollectionType, LimitToCollectionID, LimitToCollectionName, IsBuiltIn, MemberCount, MemberClassName, LastChangeTime, LastMemberChangeTime, LastRefreshTime, RefreshType, OwnedByThisSite, ReplicateToSubSites) VALUES
('PS100008', 16777215, 'MW Servers Sunday Night', 'Servers patched on Sunday night', 2, 'SMS00001', 'All Systems', 0, 1, 'SMS_CM_RES_COLL_PS100008', '2026-09-05T10:00:00', '2026-09-05T10:00:00', '2026-12-12T06:00:00', 2, 1, 1),
('PS100009', 16777216, 'MW Workstations Wednesday', 'Workstations patched on Wednesday evening', 2, 'SMS00001', 'All Systems', 0, 1, 'SMS_CM_RES_COLL_PS100009', '2026-09-05T10:00:00', '2026-09-05T10:00:00', '2026-12-12T06:00:00', 2, 1, 1)
INSERT INTO SMS_CollectToSubCollect (parentCollectionID, subCollectionID) VALUES ('SMS00001', 'PS100008'), ('SMS00001', 'PS100009')
INSERT INTO SMS_CollectionRuleDirect (CollectionID, ResourceID, ResourceClassName, RuleName) VALUES ('PS100008', 16777221, 'SMS_R_System', 'SRV001'), ('PS100009', 16777222, 'SMS_R_System', 'PC001')
INSERT INTO SMS_FullCollectionMembership (CollectionID, ResourceID, ResourceType, Name, Domain, SiteCode, SMSID, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType) VALUES
('PS100008', 16777221, 5, 'SRV001', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000002', 1, 0, 1, 1, 1, 1),
('PS100009', 16777222, 5, 'PC001', 'CORP', 'PS1', 'GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000003', 1, 0, 1, 1, 1, 1)
INSERT INTO SMS_ObjectContainerNode (ContainerNodeID, Name, ObjectType, ParentContainerNodeID, SourceSite, FolderGuid, IsEmpty) VALUES (16777220, 'Maintenance Windows', 5000, 0, 'PS1', '3E1D5C7A-2B4F-4A6E-8C9D-000000000004', 0)
INSERT INTO SMS_ObjectContainerItem (MemberID, ContainerNodeID, InstanceKey, ObjectType, SourceSite, MemberGuid) VALUES
(16777214, 16777220, 'PS100008', 5000, 'PS1', '7A2C4E6B-1D3F-4B5A-9E8C-000000000004'),
(16777215, 16777220, 'PS100009', 5000, 'PS1', '7A2C4E6B-1D3F-4B5A-9E8C-000000000005')
INSERT INTO SMS_CollectionSettings (CollectionID, LocaleID, SourceSite) VALUES ('PS100008', 1033, 'PS1'), ('PS100009', 1033, 'PS1')
INSERT INTO SMS_CollectionSettings_ServiceWindows (CollectionID, ServiceWindowID, Name, Description, IsEnabled, ServiceWindowSchedules, ServiceWindowType) VALUES
('PS100008', '{5B0C2D7E-8A41-4F3B-9C6D-000000000001}', 'Sunday night patching', 'Occurs every 1 weeks(s) on Sunday effective 9/6/2026 10:00:00 PM', 1, '02C69E0020192000', 4)
GO
CREATE VIEW v_CM_RES_COLL_PS100008 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100008'
GO
CREATE VIEW v_CM_RES_COLL_PS100009 AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100009'
GO
-- Seed: packages, programs, OS image, boot image, task sequence and application content
INSERT INTO SMS_Package (PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, ShareType, Priority, PreferredAddressType, MIFFilename, MIFName, MIFPublisher, MIFVersion, ForcedDisconnectDelay, ForcedDisconnectEnabled, ForcedDisconnectNumRetries, ExtendedData, ExtendedDataSize, RefreshPkgSourceFlag, SourceDate, SourceVersion, SourceSite, LastRefreshTime) VALUES
('PS100001', '7-Zip', 'File archiver', 'Igor Pavlov', '19.00', 'English', 0, '\\CM01.corp.local\Sources$\Packages\7-Zip 19.00', 2, 0, '', 1, 2, '', '', '', '', '', 5, 0, 2, NULL, 0, 0, '2026-10-10T10:00:00', 1, 'PS1', '2026-10-10T10:05:00'),
('PS100002', 'Notepad++', 'Text editor', 'Notepad++ Team', '8.1', 'English', 0, '\\CM01.corp.local\Sources$\Packages\Notepad++ 8.1', 2, 0, '', 1, 2, '', '', '', '', '', 5, 0, 2, NULL, 0, 0, '2026-10-12T10:00:00', 1, 'PS1', '2026-10-12T10:05:00'),
('PS100003', 'Configuration Manager Client Package', 'Client installation files', 'Microsoft Corporation', '5.00.9096.1000', '', 0, '\\CM01.corp.local\SMS_PS1\Client', 2, 0, '', 1, 2, '', '', '', '', '', 5, 0, 2, NULL, 0, 0, '2026-09-01T09:30:00', 1, 'PS1', '2026-09-01T09:35:00')
INSERT INTO SMS_Program (PackageID, ProgramName, ProgramID, CommandLine, Comment, Description, ProgramFlags, DependentProgram, DiskSpaceReq, DriveLetter, Duration, MSIFilePath, MSIProductID, PackageVersion, WorkingDirectory) VALUES
('PS100001', 'Install', 1, 'msiexec /i 7z1900-x64.msi /qn', 'Silent install', 'Installs 7-Zip 19.00', 135308288, '', '', '', 15, '', '{23170F69-40C1-2702-1900-000001000000}', '', ''),
('PS100001', 'Uninstall', 2, 'msiexec /x {23170F69-40C1-2702-1900-000001000000} /qn', 'Silent uninstall', 'Removes 7-Zip 19.00', 135308288, '', '', '', 15, '', '{23170F69-40C1-2702-1900-000001000000}', '', ''),
('PS100002', 'Install', 3, 'npp.8.1.Installer.x64.exe /S', 'Silent install', 'Installs Notepad++ 8.1', 135308288, '', '', '', 15, '', '', '', '')
INSERT INTO SMS_BootImagePackage (PackageID, Name, Description, Manufacturer, Version, Language, PackageType, Architecture, ImagePath, ImageIndex, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime) VALUES
('PS100004', 'Boot image (x64)', 'Windows PE x64', 'Microsoft Corporation', '10.0.19041.1', 'English', 258, 9, '\\CM01.corp.local\SMS_PS1\osd\boot\x64\boot.wim', 1, '\\CM01.corp.local\SMS_PS1\osd\boot\x64\boot.PS100004.wim', 2, 0, '', '2026-09-01T09:40:00', 1, 'PS1', '2026-09-01T09:45:00')
INSERT INTO SMS_ImagePackage (PackageID, Name, Description, Manufacturer, Version, Language, PackageType, ImageOSVersion, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime) VALUES
('PS100005', 'Windows 10 Enterprise x64', 'Reference image', 'Microsoft Corporation', '21H2', 'English', 257, '10.0.19044.1288', '\\CM01.corp.local\Sources$\OSD\Images\W10-21H2-x64.wim', 2, 0, '', '2026-11-01T12:00:00', 1, 'PS1', '2026-11-01T12:30:00')
INSERT INTO SMS_ImageInformation (PackageID, [Index], Name, Description, Architecture, Version, Language) VALUES ('PS100005', 1, 'Windows 10 Enterprise', 'Windows 10 Enterprise x64 reference image', 'x64', '10.0.19044.1288', 'en-US')
INSERT INTO SMS_TaskSequencePackage (PackageID, Name, Description, Manufacturer, Version, Language, PackageType, Type, BootImageID, Category, Sequence, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime) VALUES
('PS100006', 'Deploy Windows 10', 'Installs Windows 10 Enterprise x64', '', '', '', 4, 2, 'PS100004', 'OSD', '<sequence version="3.10" type="SMS_TaskSequence"><step type="SMS_TaskSequence_ApplyOperatingSystemAction" name="Apply Operating System"><defaultVarList><variable property="ImagePackageID">PS100005</variable><variable property="ImageIndex">1</variable></defaultVarList></step><step type="SMS_TaskSequence_SetupWindowsAndSMSAction" name="Setup Windows and ConfigMgr"><defaultVarList><variable property="ClientPackageID">PS100003</variable></defaultVarList></step><step type="SMS_TaskSequence_InstallSoftwareAction" name="Install 7-Zip"><defaultVarList><variable property="PackageID">PS100001</variable><variable property="ProgramName">Install</variable></defaultVarList></step></sequence>', '', 0, 0, '', '2026-11-10T14:00:00', 1, 'PS1', '2026-11-10T14:00:00')
INSERT INTO SMS_TaskSequencePackageReference (PackageID, RefPackageID, ProgramName) VALUES ('PS100006', 'PS100004', ''), ('PS100006', 'PS100005', ''), ('PS100006', 'PS100003', ''), ('PS100006', 'PS100001', 'Install')
INSERT INTO SMS_ContentPackage (PackageID, Name, Description, Manufacturer, Version, Language, PackageType, PkgSourcePath, PkgSourceFlag, PkgFlags, ShareName, SourceDate, SourceVersion, SourceSite, LastRefreshTime) VALUES
('PS100007', 'Contoso Timesheet', 'Content of application Contoso Timesheet', 'Contoso', '1.0', '', 8, '\\CM01.corp.local\Sources$\Applications\Contoso Timesheet 1.0', 2, 0, '', '2026-11-20T09:00:00', 1, 'PS1', '2026-11-20T09:05:00')
INSERT INTO SupportedPlatforms (Id, OSName, OSPlatform, OSMinVersion, OSMaxVersion, DisplayText, StringID, ClientSupported) VALUES
(1, 'Win NT', 'x64', '10.00.0000.0', '10.00.99999.9999', 'All Windows 10 (64-bit)', 1001, 1),
(2, 'Win NT', 'x86', '10.00.0000.0', '10.00.99999.9999', 'All Windows 10 (32-bit)', 1002, 1),
(3, 'Win NT', 'x64', '10.00.14393.0', '10.00.14393.9999', 'All Windows Server 2016 (64-bit)', 1003, 1)
GO
-- Seed: built-in global conditions of the Device category
INSERT INTO SMS_GlobalCondition (CI_ID, CI_UniqueID, ModelName, LocalizedDisplayName, LocalizedDescription, DataType, IsLatest, CreatedBy, DateCreated, SDMPackageXML) VALUES
(16777300, 'GLOBAL/Device-CPU_Speed/1', 'GLOBAL/Device-CPU_Speed', 'CPU speed', 'Processor speed of the device', 'Int64', 1, 'SYSTEM', '2026-09-01T09:00:00', '<AppMgmtObject Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItem"><Field Name="&lt;Settings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ComplexSetting"><Field Name="&lt;ChildSimpleSettings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting"><Field Name="&lt;LogicalName&gt;k__BackingField" Type="System.String">CPU_Speed</Field><Field Name="&lt;SettingDataType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DataType"><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">Int64</Field></Field><Field Name="&lt;SourceType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItemSettingSourceType">None</Field><Field Name="&lt;Annotation&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Annotation" /></Item></Field></Field></AppMgmtObject>'),
(16777301, 'GLOBAL/Device-Physical_Memory/1', 'GLOBAL/Device-Physical_Memory', 'Total physical memory', 'Physical memory of the device', 'Int64', 1, 'SYSTEM', '2026-09-01T09:00:00', '<AppMgmtObject Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItem"><Field Name="&lt;Settings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ComplexSetting"><Field Name="&lt;ChildSimpleSettings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting"><Field Name="&lt;LogicalName&gt;k__BackingField" Type="System.String">Physical_Memory</Field><Field Name="&lt;SettingDataType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DataType"><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">Int64</Field></Field><Field Name="&lt;SourceType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItemSettingSourceType">None</Field><Field Name="&lt;Annotation&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Annotation" /></Item></Field></Field></AppMgmtObject>'),
(16777302, 'GLOBAL/Device-Free_Disk_Space/1', 'GLOBAL/Device-Free_Disk_Space', 'Disk space', 'Free disk space of the device', 'Int64', 1, 'SYSTEM', '2026-09-01T09:00:00', '<AppMgmtObject Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItem"><Field Name="&lt;Settings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ComplexSetting"><Field Name="&lt;ChildSimpleSettings&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.SimpleSetting"><Field Name="&lt;LogicalName&gt;k__BackingField" Type="System.String">Free_Disk_Space</Field><Field Name="&lt;SettingDataType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DataType"><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">Int64</Field></Field><Field Name="&lt;SourceType&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ConfigurationItemSettingSourceType">None</Field><Field Name="&lt;Annotation&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Annotation" /></Item></Field></Field></AppMgmtObject>')
INSERT INTO SMS_GlobalCondition_LocalizedCategoryInstanceNames (CI_ID, LocalizedCategoryInstanceNames) VALUES (16777300, 'Device'), (16777301, 'Device'), (16777302, 'Device')
GO
-- Seed: content on the distribution points
INSERT INTO SMS_DistributionPoint (PackageID, ServerNALPath, SiteCode, SiteName, SourceSite, Status, RefreshNow, LastRefreshTime) VALUES
('PS100001', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-10-10T10:20:00'),
('PS100001', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-10-10T10:40:00'),
('PS100002', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-10-12T10:20:00'),
('PS100003', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-09-01T09:50:00'),
('PS100004', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-09-01T10:00:00'),
('PS100004', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-09-01T10:30:00'),
('PS100005', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-11-01T13:00:00'),
('PS100005', '["Display=\\DP02.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\DP02.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 1, 0, '2026-11-01T13:10:00'),
('PS100007', '["Display=\\CM01.corp.local\"]MSWNET:["SMS_SITE=PS1"]\\CM01.corp.local\', 'PS1', 'Primary Site 1', 'PS1', 0, 0, '2026-11-20T09:20:00')
INSERT INTO SMS_DPGroupContentInfo (GroupID, PackageID) VALUES ('{6C1A2F4E-3B5D-4E8A-9C1F-2D3E4F5A6B01}', 'PS100001'), ('{6C1A2F4E-3B5D-4E8A-9C1F-2D3E4F5A6B01}', 'PS100004')
GO
-- Seed: one application with its deployment type, platform and update categories
INSERT INTO SMS_Application (CI_ID, CI_UniqueID, ModelID, ModelName, LocalizedDisplayName, LocalizedDescription, Manufacturer, SoftwareVersion, CIVersion, IsLatest, IsExpired, IsSuperseded, IsSuperseding, IsDeployed, IsEnabled, HasContent, NumberOfDeploymentTypes, PackageID, CreatedBy, DateCreated, LastModifiedBy, DateLastModified, LogonRequirement, SDMPackageXML) VALUES
(16777500, 'ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01/Application_8A1B2C3D-4E5F-4A6B-9C7D-0E1F2A3B4C01/1', 16777230, 'ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01/Application_8A1B2C3D-4E5F-4A6B-9C7D-0E1F2A3B4C01', 'Contoso Timesheet', 'Time registration client', 'Contoso', '1.0', 1, 1, 0, 0, 0, 0, 1, 1, 1, 'PS100007', 'CORP\Administrator', '2026-11-20T09:00:00', 'CORP\Administrator', '2026-11-20T09:00:00', 0, '<AppMgmtObject Type="Microsoft.ConfigurationManagement.ApplicationManagement.Application"><Field Name="&lt;Publisher&gt;k__BackingField" Type="System.String">Contoso</Field><Field Name="&lt;SoftwareVersion&gt;k__BackingField" Type="System.String">1.0</Field><Field Name="&lt;AutoInstall&gt;k__BackingField" Type="System.Boolean">False</Field><Field Name="&lt;Enabled&gt;k__BackingField" Type="System.Boolean">True</Field><Field Name="&lt;Tags&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]" /><Field Name="&lt;DisplayInfo&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.AppDisplayInfoCollection"><Field Name="&lt;DefaultLanguage&gt;k__BackingField" Type="System.String">en-US</Field><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.AppDisplayInfo"><Field Name="&lt;Title&gt;k__BackingField" Type="System.String">Contoso Timesheet</Field><Field Name="&lt;Description&gt;k__BackingField" Type="System.String">Time registration client</Field><Field Name="&lt;Language&gt;k__BackingField" Type="System.String">en-US</Field><Field Name="&lt;Publisher&gt;k__BackingField" Type="System.String">Contoso</Field><Field Name="&lt;Version&gt;k__BackingField" Type="System.String">1.0</Field></Item></Field><Field Name="&lt;DeploymentTypes&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType"><Field Name="&lt;Technology&gt;k__BackingField" Type="System.String">MSI</Field><Field Name="&lt;HostingTechnology&gt;k__BackingField" Type="System.String">Native</Field><Field Name="&lt;Installer&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.MsiInstaller"><Field Name="&lt;ProductCode&gt;k__BackingField" Type="System.String">{5D2E8B41-7C3A-4F6E-9B10-0A1B2C3D4E01}</Field><Field Name="&lt;Technology&gt;k__BackingField" Type="System.String">MSI</Field><Field Name="&lt;Contents&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.ApplicationManagement.Content, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.Content"><Field Name="&lt;Id&gt;k__BackingField" Type="System.String">Content_5C6D7E8F-9A0B-4C1D-8E2F-3A4B5C6D7E01</Field><Field Name="&lt;Location&gt;k__BackingField" Type="System.String">\\CM01.corp.local\Sources$\Applications\Contoso Timesheet 1.0</Field><Field Name="&lt;Files&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.ApplicationManagement.ContentFile, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentFile"><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">ContosoTimesheet.msi</Field><Field Name="&lt;Size&gt;k__BackingField" Type="System.Int64">2097152</Field></Item></Field><Field Name="&lt;FallbackToUnprotectedDP&gt;k__BackingField" Type="System.Boolean">False</Field><Field Name="&lt;OnFastNetwork&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode">DoNothing</Field><Field Name="&lt;OnSlowNetwork&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode">DoNothing</Field><Field Name="&lt;PeerCache&gt;k__BackingField" Type="System.Boolean">False</Field><Field Name="&lt;PinOnClient&gt;k__BackingField" Type="System.Boolean">False</Field></Item></Field><Field Name="&lt;InstallContent&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentRef"><Field Name="&lt;Id&gt;k__BackingField" Type="System.String">Content_5C6D7E8F-9A0B-4C1D-8E2F-3A4B5C6D7E01</Field></Field><Field Name="&lt;InstallCommandLine&gt;k__BackingField" Type="System.String">msiexec /i "ContosoTimesheet.msi" /q</Field><Field Name="&lt;UninstallCommandLine&gt;k__BackingField" Type="System.String">msiexec /x {5D2E8B41-7C3A-4F6E-9B10-0A1B2C3D4E01} /q</Field><Field Name="&lt;ExecutionContext&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext">Any</Field><Field Name="&lt;ExecuteTime&gt;k__BackingField" Type="System.Int32">0</Field><Field Name="&lt;DetectionMethod&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.DetectionMethod">ProductCode</Field></Field><Field Name="&lt;Dependencies&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.DeploymentTypeRule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Requirements&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.Rule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Supersedes&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.DeploymentTypeRule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Scope&gt;k__BackingField" Type="System.String">ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01</Field><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">DeploymentType_2B3C4D5E-6F70-4A81-92A3-B4C5D6E7F801</Field><Field Name="&lt;Version&gt;k__BackingField" Type="System.Int32">1</Field><Field Name="&lt;Title&gt;k__BackingField" Type="System.String">Contoso Timesheet - Windows Installer (*.msi file)</Field><Field Name="&lt;Description&gt;k__BackingField" Type="System.String"></Field></Item></Field><Field Name="&lt;Scope&gt;k__BackingField" Type="System.String">ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01</Field><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">Application_8A1B2C3D-4E5F-4A6B-9C7D-0E1F2A3B4C01</Field><Field Name="&lt;Version&gt;k__BackingField" Type="System.Int32">1</Field><Field Name="&lt;Title&gt;k__BackingField" Type="System.String">Contoso Timesheet</Field><Field Name="&lt;Description&gt;k__BackingField" Type="System.String">Time registration client</Field></AppMgmtObject>')
INSERT INTO SMS_DeploymentType (CI_ID, CI_UniqueID, CIType_ID, ModelID, ModelName, AppModelName, LocalizedDisplayName, LocalizedDescription, Technology, ContentId, CIVersion, IsLatest, IsExpired, IsSuperseded, PriorityInLatestApp, CreatedBy, DateCreated, SDMPackageXML) VALUES
(16777501, 'ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01/DeploymentType_2B3C4D5E-6F70-4A81-92A3-B4C5D6E7F801/1', 21, 16777231, 'ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01/DeploymentType_2B3C4D5E-6F70-4A81-92A3-B4C5D6E7F801', 'ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01/Application_8A1B2C3D-4E5F-4A6B-9C7D-0E1F2A3B4C01', 'Contoso Timesheet - Windows Installer (*.msi file)', '', 'MSI', 'Content_5C6D7E8F-9A0B-4C1D-8E2F-3A4B5C6D7E01', 1, 1, 0, 0, 1, 'CORP\Administrator', '2026-11-20T09:00:00', '<AppMgmtObject Type="Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType"><Field Name="&lt;Technology&gt;k__BackingField" Type="System.String">MSI</Field><Field Name="&lt;HostingTechnology&gt;k__BackingField" Type="System.String">Native</Field><Field Name="&lt;Installer&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.MsiInstaller"><Field Name="&lt;ProductCode&gt;k__BackingField" Type="System.String">{5D2E8B41-7C3A-4F6E-9B10-0A1B2C3D4E01}</Field><Field Name="&lt;Technology&gt;k__BackingField" Type="System.String">MSI</Field><Field Name="&lt;Contents&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.ApplicationManagement.Content, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.Content"><Field Name="&lt;Id&gt;k__BackingField" Type="System.String">Content_5C6D7E8F-9A0B-4C1D-8E2F-3A4B5C6D7E01</Field><Field Name="&lt;Location&gt;k__BackingField" Type="System.String">\\CM01.corp.local\Sources$\Applications\Contoso Timesheet 1.0</Field><Field Name="&lt;Files&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.CustomCollection`1[[Microsoft.ConfigurationManagement.ApplicationManagement.ContentFile, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]"><Item Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentFile"><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">ContosoTimesheet.msi</Field><Field Name="&lt;Size&gt;k__BackingField" Type="System.Int64">2097152</Field></Item></Field><Field Name="&lt;FallbackToUnprotectedDP&gt;k__BackingField" Type="System.Boolean">False</Field><Field Name="&lt;OnFastNetwork&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode">DoNothing</Field><Field Name="&lt;OnSlowNetwork&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode">DoNothing</Field><Field Name="&lt;PeerCache&gt;k__BackingField" Type="System.Boolean">False</Field><Field Name="&lt;PinOnClient&gt;k__BackingField" Type="System.Boolean">False</Field></Item></Field><Field Name="&lt;InstallContent&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ContentRef"><Field Name="&lt;Id&gt;k__BackingField" Type="System.String">Content_5C6D7E8F-9A0B-4C1D-8E2F-3A4B5C6D7E01</Field></Field><Field Name="&lt;InstallCommandLine&gt;k__BackingField" Type="System.String">msiexec /i "ContosoTimesheet.msi" /q</Field><Field Name="&lt;UninstallCommandLine&gt;k__BackingField" Type="System.String">msiexec /x {5D2E8B41-7C3A-4F6E-9B10-0A1B2C3D4E01} /q</Field><Field Name="&lt;ExecutionContext&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext">Any</Field><Field Name="&lt;ExecuteTime&gt;k__BackingField" Type="System.Int32">0</Field><Field Name="&lt;DetectionMethod&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.ApplicationManagement.DetectionMethod">ProductCode</Field></Field><Field Name="&lt;Dependencies&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.DeploymentTypeRule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Requirements&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.Rule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Supersedes&gt;k__BackingField" Type="Microsoft.ConfigurationManagement.DesiredConfigurationManagement.DcmRuleSet`1[[Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.DeploymentTypeRule, Microsoft.ConfigurationManagement, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null]]" /><Field Name="&lt;Scope&gt;k__BackingField" Type="System.String">ScopeId_4F0F9C1A-52D6-4C1B-8E3A-5D7B9F2A1C01</Field><Field Name="&lt;Name&gt;k__BackingField" Type="System.String">DeploymentType_2B3C4D5E-6F70-4A81-92A3-B4C5D6E7F801</Field><Field Name="&lt;Version&gt;k__BackingField" Type="System.Int32">1</Field><Field Name="&lt;Title&gt;k__BackingField" Type="System.String">Contoso Timesheet - Windows Installer (*.msi file)</Field><Field Name="&lt;Description&gt;k__BackingField" Type="System.String"></Field></AppMgmtObject>')
INSERT INTO SMS_CategoryInstance (CategoryInstanceID, CategoryInstance_UniqueID, LocalizedCategoryInstanceName, CategoryTypeName, ParentCategoryInstanceID) VALUES
(16777300, 'Platform:Windows10', 'Windows 10', 'Platform', 0),
(16777301, 'Platform:Windows10_64', 'All Windows 10 (64-bit)', 'Platform', 16777300),
(16777302, 'Company:Microsoft', 'Microsoft', 'Company', 0),
(16777303, 'UpdateClassification:SecurityUpdates', 'Security Updates', 'UpdateClassification', 0)
INSERT INTO SMS_ConfigurationPlatform (CI_ID, CI_UniqueID, LocalizedDisplayName, IsSupported, PlatformType) VALUES (16777320, 'Windows/All_x64_Windows_10_and_higher_Clients', 'All Windows 10 (64-bit)', 1, 1)
INSERT INTO SMS_SoftwareUpdate (CI_ID, CI_UniqueID, ArticleID, LocalizedDisplayName, IsDeployed, DatePosted) VALUES (16777400, '0C2E5F13-5A7B-4D9E-8F10-A2B3C4D5E601', '5000001', '2026-11 Cumulative Update for Windows 10 Version 21H2 for x64-based Systems (KB5000001)', 0, '2026-11-10T17:00:00')
INSERT INTO CICategories (CI_ID, CategoryInstance_UniqueID) VALUES (16777320, 'Platform:Windows10_64'), (16777400, 'Company:Microsoft'), (16777400, 'UpdateClassification:SecurityUpdates')
INSERT INTO SMS_UpdateComplianceStatus (CI_ID, MachineID, Status, LastStatusCheckTime) VALUES (16777400, 16777222, 3, '2026-12-11T22:00:00'), (16777400, 16777223, 2, '2026-12-11T22:10:00')
GO
-- Seed: one deployment (the task sequence to the OSD collection) with its status
INSERT INTO SMS_Advertisement (AdvertisementID, AdvertisementName, Comment, CollectionID, PackageID, ProgramName, OfferType, AdvertFlags, RemoteClientFlags, PresentTime, PresentTimeEnabled, PresentTimeIsGMT, ExpirationTime, ExpirationTimeEnabled, ExpirationTimeIsGMT, AssignedScheduleEnabled, CreationTime, SourceSite) VALUES
('PS120001', 'Deploy Windows 10_OSD Deployment', 'Required OS deployment', 'PS100010', 'PS100006', '*', 0, 34209824, 3280, '2026-11-15T08:00:00', 1, 0, NULL, 0, 0, 1, '2026-11-15T08:00:00', 'PS1')
INSERT INTO SMS_DeploymentSummary (DeploymentID, AssignmentID, CollectionID, CollectionName, PackageID, ProgramName, SoftwareName, ApplicationName, CI_ID, ModelName, FeatureType, DeploymentIntent, SummaryType, DeploymentTime, CreationTime, ModificationTime, SummarizationTime, EnforcementDeadline, NumberSuccess, NumberInProgress, NumberErrors, NumberUnknown, NumberOther, NumberTargeted) VALUES
('PS120001', 0, 'PS100010', 'OSD Deployment', 'PS100006', '*', 'Deploy Windows 10', NULL, NULL, NULL, 7, 1, 1, '2026-11-15T08:00:00', '2026-11-15T08:00:00', '2026-11-15T08:00:00', '2026-12-12T06:00:00', '2026-11-15T08:00:00', 0, 1, 0, 0, 0, 1)
INSERT INTO SMS_ClientAdvertisementStatus (AdvertisementID, ResourceID, LastAcceptanceMessageID, LastAcceptanceMessageIDName, LastAcceptanceState, LastAcceptanceStateName, LastAcceptanceStatusTime, LastStatusMessageID, LastStatusMessageIDName, LastState, LastStateName, LastStatusTime, LastExecutionResult) VALUES
('PS120001', 16777224, 10002, 'Program received', 0, 'Accepted - No Further Status', '2026-12-01T10:02:00', 11140, 'The task sequence execution engine started execution of a task sequence', 9, 'Running', '2026-12-01T10:05:00', NULL)
INSERT INTO SMS_SystemAuxInfo (NetbiosName, SMBIOSGUID, AdvertisementID, LastPXEAdvertisementTime) VALUES ('PC003', '5A1F0C3E-7D2B-4C8E-9A10-000000000005', 'PS120001', '2026-12-01T10:00:00')
GO
-- Seed: administrative users
INSERT INTO SMS_Admin (AdminID, LogonName, DisplayName, AdminSid, AccountType, SourceSite, CreatedBy, CreatedDate) VALUES
(16777217, 'CORP\Administrator', 'Administrator', 'S-1-5-21-3623811015-3361044348-30300820-500', 0, 'PS1', 'CORP\Administrator', '2026-09-01T09:00:00'),
(16777218, 'CORP\IT Staff', 'IT Staff', 'S-1-5-21-3623811015-3361044348-30300820-1110', 1, 'PS1', 'CORP\Administrator', '2026-09-01T09:10:00')
INSERT INTO SMS_Permission (AdminID, RoleID, CategoryID, CategoryTypeID) VALUES (16777217, 'SMS0001R', 'SMS00UNA', 29), (16777218, 'SMS0001R', 'SMS00UNA', 29)
GO
-- Seed: client health and inventory of the clients
INSERT INTO CH_HealthCheckInfo (HealthCheckID, HealthCheckDescription) VALUES (1, 'Success'), (2, 'Failed')
INSERT INTO CH_EvalResults (MachineID, HealthCheckID, EvalTime, ResultCode) VALUES (16777220, 1, '2026-12-12T03:00:00', 0), (16777221, 1, '2026-12-12T03:05:00', 0), (16777222, 1, '2026-12-12T03:10:00', 0), (16777223, 2, '2026-12-12T03:15:00', 1)
INSERT INTO CH_ClientSummary (MachineID, ClientActiveStatus, LastActiveTime, LastDDR, LastPolicyRequest, LastHW, LastSW) VALUES
(16777220, 1, '2026-12-12T07:30:00', '2026-12-11T20:00:00', '2026-12-12T07:00:00', '2026-12-11T21:00:00', '2026-12-10T21:00:00'),
(16777221, 1, '2026-12-12T07:20:00', '2026-12-11T20:05:00', '2026-12-12T06:50:00', '2026-12-11T21:05:00', '2026-12-10T21:05:00'),
(16777222, 1, '2026-12-12T08:10:00', '2026-12-11T20:10:00', '2026-12-12T08:00:00', '2026-12-11T21:10:00', '2026-12-10T21:10:00'),
(16777223, 0, '2026-12-02T17:45:00', '2026-12-01T20:15:00', '2026-12-02T17:00:00', '2026-12-01T21:15:00', '2026-11-30T21:15:00')
INSERT INTO ClientDeploymentState (SMSID, ClientVersion, DeploymentBeginTime, DeploymentEndTime, DeploymentState) VALUES
('GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000001', '5.00.9096.1000', '2026-09-01T09:50:00', '2026-09-01T09:58:00', 3),
('GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000002', '5.00.9096.1000', '2026-09-20T11:10:00', '2026-09-20T11:18:00', 3),
('GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000003', '5.00.9096.1000', '2026-10-05T08:50:00', '2026-10-05T08:58:00', 3),
('GUID:9B2E4D61-1C3A-4F5B-8E7D-000000000004', '5.00.9096.1000', '2026-10-05T09:25:00', '2026-10-05T09:33:00', 3)
INSERT INTO EP_AntimalwareHealthStatus (MachineID, LastQuickScanAge, LastFullScanAge, AntispywareSignatureVersion, AntivirusSignatureVersion) VALUES (16777222, 1, 6, '1.381.1502.0', '1.381.1502.0'), (16777223, 9, 20, '1.379.980.0', '1.379.980.0')
INSERT INTO Update_ScanStatus (MachineID, LastScanTime, LastScanState) VALUES (16777220, '2026-12-11T22:00:00', 6), (16777221, '2026-12-11T22:05:00', 6), (16777222, '2026-12-11T22:00:00', 6), (16777223, '2026-12-11T22:10:00', 6)
INSERT INTO System_DATA (MachineID, Name00, Domain00, SystemRole00, SystemType00, TimeKey) VALUES
(16777220, 'CM01', 'CORP', 'Server', 'x64-based PC', '2026-12-11T21:00:00'),
(16777221, 'SRV001', 'CORP', 'Server', 'x64-based PC', '2026-12-11T21:05:00'),
(16777222, 'PC001', 'CORP', 'Workstation', 'x64-based PC', '2026-12-11T21:10:00'),
(16777223, 'PC002', 'CORP', 'Workstation', 'x64-based PC', '2026-12-01T21:15:00')
INSERT INTO Operating_System_DATA (MachineID, Caption00, CSDVersion00, Version00, BuildNumber00, InstallDate00, LastBootUpTime00, TimeKey) VALUES
(16777220, 'Microsoft Windows Server 2019 Standard', '', '10.0.17763', '17763', '2026-08-30T12:00:00', '2026-12-08T04:00:00', '2026-12-11T21:00:00'),
(16777221, 'Microsoft Windows Server 2019 Standard', '', '10.0.17763', '17763', '2026-09-20T10:00:00', '2026-12-08T04:10:00', '2026-12-11T21:05:00'),
(16777222, 'Microsoft Windows 10 Enterprise', '', '10.0.19044', '19044', '2026-10-05T08:00:00', '2026-12-12T07:55:00', '2026-12-11T21:10:00'),
(16777223, 'Microsoft Windows 10 Enterprise', '', '10.0.19044', '19044', '2026-10-05T08:30:00', '2026-12-01T08:00:00', '2026-12-01T21:15:00')
INSERT INTO WorkstationStatus_DATA (MachineID, LastHWScan, TimezoneOffset, TimeKey) VALUES
(16777220, '2026-12-11T21:00:00', -60, '2026-12-11T21:00:00'), (16777221, '2026-12-11T21:05:00', -60, '2026-12-11T21:05:00'), (16777222, '2026-12-11T21:10:00', -60, '2026-12-11T21:10:00'), (16777223, '2026-12-01T21:15:00', -60, '2026-12-01T21:15:00')
INSERT INTO SYSTEM_CONSOLE_USER_DATA (MachineID, SystemConsoleUser00, LastConsoleUse00, NumberOfConsoleLogons00, TotalUserConsoleMinutes00, TimeKey) VALUES
(16777220, 'CORP\Administrator', '2026-12-12T07:30:00', 40, 5200, '2026-12-11T21:00:00'),
(16777222, 'CORP\alice', '2026-12-12T08:10:00', 52, 21000, '2026-12-11T21:10:00'),
(16777223, 'CORP\bob', '2026-12-01T17:45:00', 38, 15800, '2026-12-01T21:15:00')
INSERT INTO Network_Login_Profile_DATA (MachineID, Name00, LastLogon00, TimeKey) VALUES
(16777220, 'CORP\Administrator', '2026-12-12T07:30:00', '2026-12-11T21:00:00'),
(16777222, 'CORP\alice', '2026-12-12T08:10:00', '2026-12-11T21:10:00'),
(16777223, 'CORP\bob', '2026-12-01T17:45:00', '2026-12-01T21:15:00')
INSERT INTO Network_DATA (MachineID, Index00, Description00, IPAddress00, IPSubnet00, DefaultIPGateway00, MACAddress00, DHCPServer00, DNSHostName00, IPEnabled00, ServiceName00, TimeKey) VALUES
(16777220, 1, 'Microsoft Hyper-V Network Adapter', '10.0.2.10', '255.255.255.0', '10.0.2.1', '00:15:5D:0A:02:10', NULL, 'CM01', 1, 'netvsc', '2026-12-11T21:00:00'),
(16777221, 1, 'Microsoft Hyper-V Network Adapter', '10.0.2.11', '255.255.255.0', '10.0.2.1', '00:15:5D:0A:02:11', NULL, 'SRV001', 1, 'netvsc', '2026-12-11T21:05:00'),
(16777222, 1, 'Microsoft Hyper-V Network Adapter', '10.0.1.101', '255.255.255.0', '10.0.1.1', '00:15:5D:0A:01:01', '10.0.2.5', 'PC001', 1, 'netvsc', '2026-12-11T21:10:00'),
(16777223, 1, 'Microsoft Hyper-V Network Adapter', '10.0.1.102', '255.255.255.0', '10.0.1.1', '00:15:5D:0A:01:02', '10.0.2.5', 'PC002', 1, 'netvsc', '2026-12-01T21:15:00')
INSERT INTO Netcard_DATA (MachineID, DeviceID00, Name00, AdapterType00, Description00, MACAddress00, TimeKey) VALUES
(16777220, 1, 'Microsoft Hyper-V Network Adapter', 'Ethernet 802.3', 'Microsoft Hyper-V Network Adapter', '00:15:5D:0A:02:10', '2026-12-11T21:00:00'),
(16777221, 1, 'Microsoft Hyper-V Network Adapter', 'Ethernet 802.3', 'Microsoft Hyper-V Network Adapter', '00:15:5D:0A:02:11', '2026-12-11T21:05:00'),
(16777222, 1, 'Microsoft Hyper-V Network Adapter', 'Ethernet 802.3', 'Microsoft Hyper-V Network Adapter', '00:15:5D:0A:01:01', '2026-12-11T21:10:00'),
(16777223, 1, 'Microsoft Hyper-V Network Adapter', 'Ethernet 802.3', 'Microsoft Hyper-V Network Adapter', '00:15:5D:0A:01:02', '2026-12-01T21:15:00')
INSERT INTO Computer_System_DATA (MachineID, Name00, Domain00, Manufacturer00, Model00, UserName00, TimeKey) VALUES
(16777220, 'CM01', 'corp.local', 'Microsoft Corporation', 'Virtual Machine', 'CORP\Administrator', '2026-12-11T21:00:00'),
(16777221, 'SRV001', 'corp.local', 'Microsoft Corporation', 'Virtual Machine', NULL, '2026-12-11T21:05:00'),
(16777222, 'PC001', 'corp.local', 'Microsoft Corporation', 'Virtual Machine', 'CORP\alice', '2026-12-11T21:10:00'),
(16777223, 'PC002', 'corp.local', 'Microsoft Corporation', 'Virtual Machine', 'CORP\bob', '2026-12-01T21:15:00')
INSERT INTO PC_Memory_DATA (MachineID, TotalPhysicalMemory00, AvailableVirtualMemory00, TimeKey) VALUES (16777220, 16776756, 9437184, '2026-12-11T21:00:00'), (16777221, 8388148, 5242880, '2026-12-11T21:05:00'), (16777222, 8388148, 4194304, '2026-12-11T21:10:00'), (16777223, 8388148, 3145728, '2026-12-01T21:15:00')
INSERT INTO PC_BIOS_DATA (MachineID, Manufacturer00, Version00, SerialNumber00, TimeKey) VALUES
(16777220, 'Microsoft Corporation', 'VRTUAL - 1', '4021-1846-0001', '2026-12-11T21:00:00'), (16777221, 'Microsoft Corporation', 'VRTUAL - 1', '4021-1846-0002', '2026-12-11T21:05:00'), (16777222, 'Microsoft Corporation', 'VRTUAL - 1', '4021-1846-0003', '2026-12-11T21:10:00'), (16777223, 'Microsoft Corporation', 'VRTUAL - 1', '4021-1846-0004', '2026-12-01T21:15:00')
INSERT INTO System_Enclosure_DATA (MachineID, ChassisTypes00, SerialNumber00, TimeKey) VALUES (16777220, '3', '4021-1846-0001', '2026-12-11T21:00:00'), (16777221, '3', '4021-1846-0002', '2026-12-11T21:05:00'), (16777222, '3', '4021-1846-0003', '2026-12-11T21:10:00'), (16777223, '3', '4021-1846-0004', '2026-12-01T21:15:00')
INSERT INTO Processor_DATA (MachineID, DeviceID00, Name00, NumberOfCores00, TimeKey) VALUES (16777220, 'CPU0', 'Intel(R) Xeon(R) Silver 4214 CPU @ 2.20GHz', 4, '2026-12-11T21:00:00'), (16777221, 'CPU0', 'Intel(R) Xeon(R) Silver 4214 CPU @ 2.20GHz', 2, '2026-12-11T21:05:00'), (16777222, 'CPU0', 'Intel(R) Core(TM) i5-10310U CPU @ 1.70GHz', 2, '2026-12-11T21:10:00'), (16777223, 'CPU0', 'Intel(R) Core(TM) i5-10310U CPU @ 1.70GHz', 2, '2026-12-01T21:15:00')
INSERT INTO Logical_Disk_DATA (MachineID, Name00, DriveType00, FileSystem00, Size00, FreeSpace00, TimeKey) VALUES
(16777220, 'C:', 3, 'NTFS', 129451, 61230, '2026-12-11T21:00:00'), (16777220, 'D:', 3, 'NTFS', 511863, 300120, '2026-12-11T21:00:00'), (16777221, 'C:', 3, 'NTFS', 129451, 88410, '2026-12-11T21:05:00'), (16777222, 'C:', 3, 'NTFS', 129451, 70322, '2026-12-11T21:10:00'), (16777223, 'C:', 3, 'NTFS', 129451, 52014, '2026-12-01T21:15:00'), (16777223, 'E:', 5, 'CDFS', 0, 0, '2026-12-01T21:15:00')
INSERT INTO Services_DATA (MachineID, Name00, DisplayName00, StartMode00, State00, TimeKey) VALUES
(16777220, 'SMS_EXECUTIVE', 'SMS_EXECUTIVE', 'Auto', 'Running', '2026-12-11T21:00:00'), (16777220, 'CcmExec', 'SMS Agent Host', 'Auto', 'Running', '2026-12-11T21:00:00'), (16777221, 'CcmExec', 'SMS Agent Host', 'Auto', 'Running', '2026-12-11T21:05:00'), (16777222, 'CcmExec', 'SMS Agent Host', 'Auto', 'Running', '2026-12-11T21:10:00'), (16777223, 'CcmExec', 'SMS Agent Host', 'Auto', 'Running', '2026-12-01T21:15:00')
INSERT INTO Add_Remove_Programs_DATA (MachineID, ProdID00, DisplayName00, InstallDate00, Publisher00, Version00, TimeKey) VALUES
(16777222, '{90160000-008C-0000-1000-0000000FF1CE}', 'Office 16 Click-to-Run Extensibility Component', '20261005', 'Microsoft Corporation', '16.0.14326.20404', '2026-12-11T21:10:00'),
(16777223, '{90160000-008C-0000-1000-0000000FF1CE}', 'Office 16 Click-to-Run Extensibility Component', '20261005', 'Microsoft Corporation', '16.0.14326.20404', '2026-12-01T21:15:00')
INSERT INTO Add_Remove_Programs_64_DATA (MachineID, ProdID00, DisplayName00, InstallDate00, Publisher00, Version00, TimeKey) VALUES
(16777220, '{6C4A3B58-2D24-4B2E-A6B4-000000000001}', 'Microsoft SQL Server 2019 (64-bit)', '20260830', 'Microsoft Corporation', '15.0.2000.5', '2026-12-11T21:00:00'),
(16777222, '{23170F69-40C1-2702-1900-000001000000}', '7-Zip 19.00 (x64 edition)', '20261010', 'Igor Pavlov', '19.00.00.0', '2026-12-11T21:10:00'),
(16777222, 'Notepad++', 'Notepad++ (64-bit x64)', '20261012', 'Notepad++ Team', '8.1', '2026-12-11T21:10:00'),
(16777223, '{23170F69-40C1-2702-1900-000001000000}', '7-Zip 19.00 (x64 edition)', '20261010', 'Igor Pavlov', '19.00.00.0', '2026-12-01T21:15:00')
INSERT INTO VIRTUAL_MACHINE_EXT_DATA (MachineID, PhysicalHostName00, PhysicalHostNameFullyQualified00, TimeKey) VALUES (16777220, 'HV01', 'HV01.corp.local', '2026-12-11T21:00:00'), (16777221, 'HV01', 'HV01.corp.local', '2026-12-11T21:05:00'), (16777222, 'HV01', 'HV01.corp.local', '2026-12-11T21:10:00'), (16777223, 'HV01', 'HV01.corp.local', '2026-12-01T21:15:00')
GO
