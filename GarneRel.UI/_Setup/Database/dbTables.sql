-- Portal database schema: tables, view and stored procedures (run by Settings.RunScript("dbTables.sql"), batches split on GO)
CREATE TABLE DatabaseHistory (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255) NOT NULL, [TimeStamp] datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE Configuration (Category nvarchar(200) NOT NULL, Variable nvarchar(200) NOT NULL, Value nvarchar(MAX), DefaultValue nvarchar(MAX), PRIMARY KEY (Category, Variable))
CREATE TABLE License (LicenseKey nvarchar(MAX), IsCurrent bit NOT NULL DEFAULT 0)
CREATE TABLE EventLog (ID int IDENTITY(1,1) PRIMARY KEY, LogType nvarchar(50), ThreadFunction nvarchar(255), ThreadID nvarchar(50), Origin nvarchar(255), IsService bit NOT NULL DEFAULT 0, Username nvarchar(255), Message nvarchar(4000), Level nvarchar(50), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE GridColumnData ([Key] uniqueidentifier PRIMARY KEY, ColumnData nvarchar(MAX))
CREATE TABLE HostingService (Id int IDENTITY(1,1) PRIMARY KEY, ServiceName nvarchar(255), ServerName nvarchar(255), Created datetime NOT NULL DEFAULT GETDATE(), Version nvarchar(50), HeartBeat datetime, ConfigLocation nvarchar(MAX), ProductVersion nvarchar(50))
CREATE TABLE HostedServices (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Version nvarchar(50), Endpoint nvarchar(MAX), HostingService_id int NOT NULL DEFAULT 0, ProductVersion nvarchar(50))
CREATE TABLE CachingServiceSyncSchedule (Id int IDENTITY(1,1) PRIMARY KEY, Enabled bit NOT NULL DEFAULT 0, SyncType nvarchar(50), IntervalType nvarchar(50), Interval bigint NOT NULL DEFAULT 0)
CREATE TABLE SystemClass (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Alias nvarchar(255) NOT NULL, ClassPermissions int NOT NULL DEFAULT 0, InstancePermissions int NOT NULL DEFAULT 0, PagePermissions int NOT NULL DEFAULT 0)
CREATE TABLE SystemPage (ID int IDENTITY(1,1) PRIMARY KEY, ParentPageID int NOT NULL DEFAULT 0, FK_SystemClassID int NOT NULL DEFAULT 0, Alias nvarchar(255) NOT NULL, SysFile nvarchar(255) NOT NULL, Title nvarchar(255), Description nvarchar(MAX), Icon nvarchar(255) DEFAULT '', SortIndex int NOT NULL DEFAULT 100, Hidden bit NOT NULL DEFAULT 0, CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE SecurityGroup (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255) NOT NULL, Roles nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE SecurityGroupPermissions (ID int IDENTITY(1,1) PRIMARY KEY, FK_SecurityGroupID int, Name nvarchar(255), Value int)
CREATE TABLE SecurityClassPermission (ID int IDENTITY(1,1) PRIMARY KEY, FK_SystemClassID int NOT NULL, FK_SecurityGroupID int NOT NULL, Permissions int NOT NULL DEFAULT 0)
CREATE TABLE SecurityInstancePermission (ID int IDENTITY(1,1) PRIMARY KEY, FK_SystemClassID int NOT NULL, FK_SecurityGroupID int NOT NULL, InstanceKey nvarchar(255), Permissions int NOT NULL DEFAULT 0)
CREATE TABLE SecurityPagePermission (ID int IDENTITY(1,1) PRIMARY KEY, FK_SystemPageID int NOT NULL, FK_SecurityGroupID int NOT NULL, Permissions int NOT NULL DEFAULT 0)
CREATE TABLE PageArea (ID int IDENTITY(1,1) PRIMARY KEY, AreaType nvarchar(50), Area nvarchar(255), Description nvarchar(MAX), ParentArea int NOT NULL DEFAULT 0, Position int NOT NULL DEFAULT 0)
CREATE TABLE PageAreaToSecurityGroup (FK_PageAreaID int NOT NULL, FK_SecurityGroupID int NOT NULL)
CREATE TABLE Domain (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), NetBiosName nvarchar(255), UserName nvarchar(255), UserPwd nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE DEV_Domain (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), NetBiosName nvarchar(255), UserName nvarchar(255), UserPwd nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE DNSServer (ID int IDENTITY(1,1) PRIMARY KEY, ServerName nvarchar(255), DomainName nvarchar(255), UserName nvarchar(255), UserPwd nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE DEV_DNSServer (ID int IDENTITY(1,1) PRIMARY KEY, ServerName nvarchar(255), DomainName nvarchar(255), UserName nvarchar(255), UserPwd nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE ReportingServer (ID int IDENTITY(1,1) PRIMARY KEY, ServerURL nvarchar(MAX), UserName nvarchar(255), UserPwd nvarchar(MAX), AuthenticationMode nvarchar(50))
CREATE TABLE DEV_ReportingServer (ID int IDENTITY(1,1) PRIMARY KEY, ServerURL nvarchar(MAX), UserName nvarchar(255), UserPwd nvarchar(MAX), AuthenticationMode nvarchar(50))
CREATE TABLE Report (ID int IDENTITY(1,1) PRIMARY KEY, ItemID nvarchar(255), Path nvarchar(MAX), Name nvarchar(255), Description nvarchar(MAX), ParentItemID nvarchar(255))
CREATE TABLE RemoteTools (ID int IDENTITY(1,1) PRIMARY KEY, DisplayName nvarchar(255), URL nvarchar(MAX), IsTab bit NOT NULL DEFAULT 0)
CREATE TABLE Repository (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), RepPath nvarchar(MAX), DefaultCreate bit NOT NULL DEFAULT 0, DefaultImport bit NOT NULL DEFAULT 0)
CREATE TABLE ReturnCode (ID int IDENTITY(1,1) PRIMARY KEY, Value int NOT NULL DEFAULT 0, Type nvarchar(50), Description nvarchar(MAX))
CREATE TABLE LanguageAndCountry (LACID int IDENTITY(1,1) PRIMARY KEY, Value nvarchar(255), DefaultLAC bit NOT NULL DEFAULT 0)
CREATE TABLE OperatingSystem (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255))
CREATE TABLE Category (ID int IDENTITY(1,1) PRIMARY KEY, ParentCategoryID int NOT NULL DEFAULT 0, Name nvarchar(255), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE Filter (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Expression nvarchar(MAX))
CREATE TABLE FilterToDepartment (FK_FilterID int, FK_DepartmentID int NOT NULL)
CREATE TABLE Department (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Type int NOT NULL DEFAULT 0, Parent int NOT NULL DEFAULT 0, Description nvarchar(MAX), FK_FilterID int, CollectionID nvarchar(50))
CREATE TABLE ComputerToDepartment (ComputerId int NOT NULL, DepartmentId int NOT NULL)
CREATE TABLE ADGroupName (ID int IDENTITY(1,1) PRIMARY KEY, ADGroupName nvarchar(255))
CREATE TABLE DistributionScope (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), ResourceType int NOT NULL DEFAULT 0, Type nvarchar(50), Filter nvarchar(MAX), CollectionID nvarchar(50), Version int, MemberCount int, LastSummarized datetime)
CREATE TABLE FolderCollection (ID int IDENTITY(1,1) PRIMARY KEY, IdentifierName nvarchar(255), Type int NOT NULL DEFAULT 0, Name nvarchar(255), FolderID nvarchar(255), FolderType int NOT NULL DEFAULT 0)
CREATE TABLE DetectionScript (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Type nvarchar(50), Description nvarchar(MAX), Owner nvarchar(255), Content nvarchar(MAX), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE OrganizationalUnit (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), LDAPPath nvarchar(MAX), Owner nvarchar(255), DateCreated datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE OSDNumberSerie (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), StartNumber int NOT NULL DEFAULT 0, EndNumber int NOT NULL DEFAULT 0, Owner nvarchar(255), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE OSDTemplate (ID int IDENTITY(1,1) PRIMARY KEY, FK_NumberSerieID int NOT NULL DEFAULT 0, Name nvarchar(255), SiteServerName nvarchar(255), OUPath nvarchar(MAX), CollectionID nvarchar(50), MDTRoles nvarchar(MAX), NamingTemplate nvarchar(255), SecurityGroupLocked nvarchar(MAX), SecurityGroupVisible nvarchar(MAX), Owner nvarchar(255), CreatedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE ComputerView (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), FK_FilterID int, ColumnDataKey uniqueidentifier)
CREATE TABLE DeviceView (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), FK_FilterID int, ColumnDataKey uniqueidentifier)
CREATE TABLE SoftwareView (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), FK_FilterID int, ColumnDataKey uniqueidentifier)
CREATE TABLE UserView (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), FK_FilterID int, ColumnDataKey uniqueidentifier)
CREATE TABLE Computer (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Number bigint, Domain nvarchar(255), InConfigMgr bit, InMDT bit, ResourceID nvarchar(50), MACAddress nvarchar(MAX), OperatingSystem nvarchar(255), UserName nvarchar(255), ClientType int, CMUniqueIdentifier nvarchar(255), CMCreationDate datetime, SMBIOSGUID nvarchar(255), CMDecommissioned int, LastLogonTime datetime, IsVirtualMachine bit, VirtualMachineHostName nvarchar(255), WTGUniqueKey nvarchar(255), MdtID int, CMPresent bit, Obsolete bit, SiteCode nvarchar(50), RowVersion bigint, MDTMacAddress nvarchar(MAX), MDTOU nvarchar(MAX), MDTSMBIOSGUID nvarchar(255), Active bit, PrimaryUser nvarchar(MAX), State nvarchar(50), Client bit, ClientHealthy bit, LastDiscoveryUpdate datetime, LastPolicyUpdate datetime, DistinguishedName nvarchar(MAX))
CREATE TABLE Device (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Number bigint, Domain nvarchar(255), InConfigMgr bit, InMDT bit, ResourceID nvarchar(50), MACAddress nvarchar(MAX), OperatingSystem nvarchar(255), UserName nvarchar(255), ClientType int, CMUniqueIdentifier nvarchar(255), CMCreationDate datetime, SMBIOSGUID nvarchar(255), CMDecommissioned int, LastLogonTime datetime, IsVirtualMachine bit, VirtualMachineHostName nvarchar(255), WTGUniqueKey nvarchar(255), MdtID int, CMPresent bit, Obsolete bit, SiteCode nvarchar(50), RowVersion bigint, MDTMacAddress nvarchar(MAX), MDTOU nvarchar(MAX), MDTSMBIOSGUID nvarchar(255), Active bit, PrimaryUser nvarchar(MAX), State nvarchar(50))
CREATE TABLE [User] (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Domain nvarchar(255), ResourceID nvarchar(50), UPN nvarchar(255), UniqueName nvarchar(255), SID nvarchar(255), FullName nvarchar(255), DistinguishedName nvarchar(MAX), Mail nvarchar(255), CloudUserID uniqueidentifier, PrimaryComputer nvarchar(MAX))
CREATE TABLE UserToRole (UserName nvarchar(255) NOT NULL, RoleID int NOT NULL)
CREATE TABLE Software (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), ShortName nvarchar(255), Description nvarchar(MAX), Version nvarchar(255), Manufacturer nvarchar(255), Language nvarchar(255), Price int NOT NULL DEFAULT 0, Owner nvarchar(255), SoftwareOrder bit NOT NULL DEFAULT 0, ApprovalMethod int NOT NULL DEFAULT 0, PackageTypeID int NOT NULL DEFAULT 0, PackageID nvarchar(50), UpdatedDate datetime NOT NULL DEFAULT GETDATE(), CreatedDate datetime NOT NULL DEFAULT GETDATE(), DPCount int, IsSuperseded bit NOT NULL DEFAULT 0, IsSuperseding bit NOT NULL DEFAULT 0, IsExpired bit NOT NULL DEFAULT 0, CI_ID int, BootImage nvarchar(255), TaskSequenceType int, IsOSDTaskSequence bit, TaskSequenceCategory nvarchar(255), LogonRequirement bit)
CREATE TABLE SoftwareToADGroup (ADGroupID int NOT NULL, SoftwareID int NOT NULL)
CREATE TABLE SoftwareToCategory (ID int IDENTITY(1,1) PRIMARY KEY, FK_SoftwareID int NOT NULL, FK_CategoryID int NOT NULL)
CREATE TABLE SoftwareToDepartment (SoftwareID int NOT NULL, DepartmentID int NOT NULL)
CREATE TABLE SoftwareToOperatingSystem (ID int IDENTITY(1,1) PRIMARY KEY, FK_SoftwareID int NOT NULL, FK_OperatingSystemID int NOT NULL)
CREATE TABLE MetaData (ID int IDENTITY(1,1) PRIMARY KEY, Variable nvarchar(255), Value nvarchar(MAX), ValueType nvarchar(50), DefaultValue nvarchar(MAX), Required bit NOT NULL DEFAULT 0, MinLenght int NOT NULL DEFAULT 0, MaxLenght int NOT NULL DEFAULT 0, ValidationExpression nvarchar(MAX), Description nvarchar(MAX))
CREATE TABLE SoftwareToMetaData (FK_SoftwareID int NOT NULL, FK_MetaDataID int NOT NULL)
CREATE TABLE PublishingProfile (ID int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255), Description nvarchar(MAX), [Default] bit NOT NULL DEFAULT 0, Priority int, ContentDownload int, MSILoggingOptions nvarchar(255), Forcex86 bit, InstallBehaviour int, LogonBehaviour int, PreDeloy bit, SendWOL bit, AllowMeteredClientDownload bit, UseUTC bit, AllowUninstallAfterDeadline bit, AllowRestartAfterDeadline bit)
CREATE TABLE SO_ExceptionService (ID int IDENTITY(1,1) PRIMARY KEY, ServiceName nvarchar(255), DisplayName nvarchar(255), Description nvarchar(MAX), Enabled bit NOT NULL DEFAULT 0)
CREATE TABLE Approver (Id int IDENTITY(1,1) PRIMARY KEY, Username nvarchar(255), FullName nvarchar(255), Domain nvarchar(255))
CREATE TABLE SoftwareApprover (Id int IDENTITY(1,1) PRIMARY KEY, SoftwareId int NOT NULL, ApproverId int NOT NULL, Rank int NOT NULL DEFAULT 0)
CREATE TABLE [Order] (Id int IDENTITY(1,1) PRIMARY KEY, UserName nvarchar(255), ComputerName nvarchar(255), PackageName nvarchar(255), Status nvarchar(50), StatusDate datetime, CreatedDate datetime NOT NULL DEFAULT GETDATE(), Deleted bit NOT NULL DEFAULT 0, DeletedDate datetime, DistributeTo nvarchar(50), Reason nvarchar(MAX), SoftwareId int)
CREATE TABLE Orderline (Id int IDENTITY(1,1) PRIMARY KEY, ApproverId int NOT NULL, OrderId int NOT NULL, Status nvarchar(50), StatusDate datetime, Reason nvarchar(MAX), Rank int NOT NULL DEFAULT 0)
CREATE TABLE MailTemplateString (ID int IDENTITY(1,1) PRIMARY KEY, Type nvarchar(50), LCID int NOT NULL DEFAULT 1033, EnglishString nvarchar(MAX), LocalizedString nvarchar(MAX))
CREATE TABLE SoftwareOrderStrings (ID int IDENTITY(1,1) PRIMARY KEY, LCID int NOT NULL DEFAULT 1033, Page nvarchar(255), StandardString nvarchar(MAX), LocalizedString nvarchar(MAX))
CREATE TABLE ApplicationTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), ApplicationName nvarchar(255), ApplicationVersion nvarchar(255), ApplicationManufacturer nvarchar(255), ApplicationLanguages nvarchar(MAX), ApplicationDescription nvarchar(MAX), ApplicationOptionalReference nvarchar(255), ApplicationAdministrativeCategories nvarchar(MAX), ApplicationOwners nvarchar(MAX), ApplicationSupportContact nvarchar(MAX), ApplicationSourceFolder nvarchar(MAX), ApplicationUpdateDPOnSchedule bit, ApplicationDPSchedule nvarchar(255), ApplicationBinaryReplication bit, ApplicationAllowAsTS bit, ApplicationPriority int, ApplicationDistributeToPreferredDPEnabled bit, ApplicationPrestagedContent int, LimitingCollection nvarchar(255), DistributionGroups nvarchar(MAX), DistributionPoints nvarchar(MAX), DeploymentTypes nvarchar(MAX), PackageID nvarchar(50), ProgramID nvarchar(255), CollectionID nvarchar(50))
CREATE TABLE ApplicationDeploymentTypeTemplate (ID int IDENTITY(1,1) PRIMARY KEY, ApplicationTemplateId int NOT NULL DEFAULT 0, DeploymentTypeName nvarchar(255), DeploymentTypeTechnology nvarchar(50), DeploymentTypeAdminComments nvarchar(MAX), DeploymentTypeLanguages nvarchar(MAX), DeploymentTypePersistContent bit, DeploymentTypeAllowBranchCache bit, DeploymentTypeAllowFallback bit, DeploymentTypeSlowNetworkOption int, DeploymentTypeInstallProgram nvarchar(MAX), DeploymentTypeInstallStartIn nvarchar(MAX), DeploymentTypeUninstallProgram nvarchar(MAX), DeploymentTypeUninstallStartIn nvarchar(MAX), DeploymentTypeAlwaysRun32bit bit, DeploymentTypeInstallationBehavior int, DeploymentTypeLogonRequirement int, DeploymentTypeProgramVisibility int, DeploymentTypeAllowUserInteract bit, DeploymentTypeMaxRunTimeMinutes int, DeploymentTypeEstimatedRunTimeMinutes int, DeploymentTypeEnforcementBehavior int, DeploymentTypeRequirements nvarchar(MAX), DeploymentTypeReturnCodes nvarchar(MAX), DeploymentTypeMSIProductGUID nvarchar(255))
CREATE TABLE ApplicationDeploymentTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), [Action] int, Purpose int, RequireAdminApproval bit, AsapDeployment bit, Predeploy bit, SendWOL bit, AllowMeteredInternetClients bit, UserNotification int, AllowInstallOutsideMW bit, AllowRestartOutsideMW bit, PresentAfterScheduleEnabled bit, PresentAfterSchedule nvarchar(255), PresentAfterScheduleIsUTC bit, ExpirationScheduleEnabled bit, ExpirationSchedule nvarchar(255), ExpirationScheduleIsUTC bit, AlertLowSuccessThresholdEnabled bit, AlertLowSuccessThresholdDate datetime, AlertLowSuccessThresholdPercent int, AlertFailedThresholdEnabled bit, AlertFailedThresholdPercent int, EnableOpsMgrMaintMode bit, OpsMgrAlertOnFailure bit)
CREATE TABLE PackageTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), PackageName nvarchar(255), PackageVersion nvarchar(255), PackageManufacturer nvarchar(255), PackageLanguage nvarchar(255), PackageDescription nvarchar(MAX), PackageSourceFolder nvarchar(MAX), PackageUpdateDPOnSchedule bit, PackageDPSchedule nvarchar(255), PackagePersistContent bit, PackageBinaryReplication bit, PackageCopyToShare bit, PackageCustomShareNameEnabled bit, PackageCustomShareName nvarchar(255), PackageDisconnectUsers bit, PackageDisconnectRetries int, PackageDisconnectInterval int, PackagePriority int, PackageDistributeToPreferredDPEnabled bit, PackagePrestagedContent int, PackageWinPEMulticast bit, PackageWinPEEncrypt bit, PackageWinPETranferMulticastOnly bit, LimitingCollection nvarchar(255), DistributionGroups nvarchar(MAX), DistributionPoints nvarchar(MAX), ProgramName nvarchar(255), ProgramDescription nvarchar(MAX), ProgramCommandLine nvarchar(MAX), ProgramStartIn nvarchar(MAX), ProgramRunType int, ProgramAfterRunAction int, ProgramCategory nvarchar(255), ProgramEstimatedDiskSpace bigint, ProgramEstimatedDiskSpaceType nvarchar(50), ProgramEstimatedRunTimeMinutes int, ProgramPlatforms nvarchar(MAX), ProgramLogonRequirement int, ProgramRunMode int, ProgramDriveMode int, ProgramDriveLetter nvarchar(10), ProgramPreRun bit, ProgramPreRunPackageID nvarchar(50), ProgramPreRunProgramName nvarchar(255), ProgramAlwaysRunPreRun bit, ProgramRunBehavior int, ProgramSuppressNotifications bit, ProgramAllowAsTS bit, ProgramDisableOpsMgrAlerts bit, ProgramOpsMgrAlertOnFailure bit, ProgramMSIProductGUID nvarchar(255), ProgramMSIFileName nvarchar(MAX), PackageID nvarchar(50), ProgramID nvarchar(255), CollectionID nvarchar(50))
CREATE TABLE PackageDeploymentTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), Name nvarchar(255), ProgramName nvarchar(255), [Action] int, Purpose int, Predeploy bit, SendWOL bit, AllowMeteredInternetClients bit, RequireAdminApproval bit, PresentAfterScheduleEnabled bit, PresentAfterSchedule nvarchar(255), PresentAfterScheduleIsUTC bit, ExpirationScheduleEnabled bit, ExpirationSchedule nvarchar(255), ExpirationScheduleIsUTC bit, RequiredEventSchedules nvarchar(MAX), AssignmentSchedules nvarchar(MAX), RerunBehavior int, AllowUserInstallation bit, AllowInstallOutsideMW bit, AllowRestartOutsideMW bit, CurrentBoundaryOption int, NeighborBoundaryOption int, AllowBranchCache bit, AllowFallback bit, ProgramMSIProductGUID nvarchar(255), ProgramMSIFileName nvarchar(MAX), PackageID nvarchar(50), ProgramID nvarchar(255), CollectionID nvarchar(50), FastNetworkOption int, SlowNetworkOption int)
CREATE TABLE TaskSequenceTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), TaskSequenceName nvarchar(255), TaskSequenceDescription nvarchar(MAX), BootImageID nvarchar(50), OSImageID nvarchar(50), OSImageIndex int, Organization nvarchar(255), OrganizationUserName nvarchar(255), FormatTarget bit, UseBitLocker bit, WindowsProductKey nvarchar(255), ServerLicensingMode int, MaxServerConnections int, RandomizeLocalAdmin bit, LocalAdminPassword nvarchar(MAX), JoinWorkgroup bit, WorkgroupName nvarchar(255), JoinDomain bit, DomainName nvarchar(255), DomainOU nvarchar(MAX), DomainJoinUserName nvarchar(255), DomainJoinUserPassword nvarchar(MAX), ConfigMgrClientPackageID nvarchar(50), ConfigMgrClientPackageProperties nvarchar(MAX), CaptureUSMT bit, USMTPackageID nvarchar(50), CaptureLinks bit, CaptureSavePointType int, CaptureNetwork bit, CaptureWindowsSettings bit, UpdateInstallMode int, UseUpdatesCache bit, ApplicationList nvarchar(MAX), PackageList nvarchar(MAX))
CREATE TABLE TaskSequenceDeploymentTemplate (ID int IDENTITY(1,1) PRIMARY KEY, TemplateName nvarchar(255) NOT NULL, TemplateDescription nvarchar(MAX), Name nvarchar(255), Purpose int, SendWOL bit, AllowMeteredInternetClients bit, AvailableTo int, PresentAfterScheduleEnabled bit, PresentAfterSchedule nvarchar(255), PresentAfterScheduleIsUTC bit, ExpirationScheduleEnabled bit, ExpirationSchedule nvarchar(255), ExpirationScheduleIsUTC bit, RequiredEventSchedules nvarchar(MAX), AssignmentSchedules nvarchar(MAX), RerunBehavior int, AllowUserInstallation bit, ShowTSProgress bit, AllowInstallOutsideMW bit, AllowRestartOutsideMW bit, AllowTSForInternetClients bit, DeploymentDownloadOptions int, AllowRemoteDP bit, AllowBoundaryGroupDP bit, AllowBranchCache bit, PackageID nvarchar(50), CollectionID nvarchar(50))
CREATE TABLE NavigationNode (Id uniqueidentifier PRIMARY KEY, ParentId uniqueidentifier, Definition nvarchar(MAX), DisplayName nvarchar(255), Ordinal int NOT NULL DEFAULT 0, Sealed bit NOT NULL DEFAULT 0, IsVisible bit NOT NULL DEFAULT 1, IsPublic bit NOT NULL DEFAULT 0, Icon varbinary(MAX), IconClass nvarchar(255), LocationId uniqueidentifier NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000', LicenseRequired nvarchar(255), CreatedBy int, CreatedDate datetime NOT NULL DEFAULT GETDATE(), LastModifiedBy uniqueidentifier, LastModifiedDate datetime NOT NULL DEFAULT GETDATE())
CREATE TABLE DataSourceConfiguration (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(255) NOT NULL, ProviderName nvarchar(255), ConnectionString nvarchar(MAX), Enabled bit NOT NULL DEFAULT 1, Sealed bit NOT NULL DEFAULT 0, CreatedBy int, CreatedDate datetime NOT NULL DEFAULT GETDATE(), LastModifiedBy int, LastModifiedDate datetime)
CREATE TABLE DashboardQuery (Id uniqueidentifier PRIMARY KEY, Name nvarchar(255) NOT NULL, Query nvarchar(MAX), DataSourceId int)
INSERT INTO DatabaseHistory (Name) VALUES ('dbTables.sql')
GO
CREATE VIEW vSoftware AS
SELECT DISTINCT s.ID, s.Name, s.Description, s.Price, s.Owner, s.SoftwareOrder, s.ApprovalMethod, s.PackageTypeID, s.PackageID, s.UpdatedDate, s.CreatedDate, so.FK_OperatingSystemID, o.Name AS OperatingSystem, sc.FK_CategoryID, c.Name AS Category
FROM Software s
LEFT JOIN SoftwareToOperatingSystem so ON so.FK_SoftwareID = s.ID
LEFT JOIN OperatingSystem o ON o.ID = so.FK_OperatingSystemID
LEFT JOIN SoftwareToCategory sc ON sc.FK_SoftwareID = s.ID
LEFT JOIN Category c ON c.ID = sc.FK_CategoryID
GO
CREATE PROCEDURE spGet_ContainerNavigationNodes @LocaleId nvarchar(10) = NULL AS
SELECT Id, ParentId, Definition, ISNULL(DisplayName, '') AS DisplayString, Ordinal, Sealed, IsVisible, IsPublic, LastModifiedDate, CAST(CASE WHEN Icon IS NULL THEN 0 ELSE 1 END AS bit) AS HasImage, LocationId, IconClass
FROM NavigationNode ORDER BY Ordinal
GO
CREATE PROCEDURE spGet_NavigationNodeById @Id uniqueidentifier AS
SELECT Id, ParentId, Definition, ISNULL(DisplayName, '') AS DisplayString, Ordinal, Sealed, IsVisible, IsPublic, LastModifiedDate, CAST(CASE WHEN Icon IS NULL THEN 0 ELSE 1 END AS bit) AS HasImage, LocationId, IconClass
FROM NavigationNode WHERE Id = @Id
GO
CREATE PROCEDURE spUpdate_NavigationNodeDefinition @Id uniqueidentifier, @Definition nvarchar(MAX) AS
UPDATE NavigationNode SET Definition = @Definition, LastModifiedDate = GETDATE() WHERE Id = @Id
GO
CREATE PROCEDURE spAdd_NavigationNode @ID uniqueidentifier, @ParentId uniqueidentifier = NULL, @DisplayName nvarchar(255), @Ordinal int, @Sealed bit, @IsPublic bit, @Definition nvarchar(MAX) = NULL, @CreatedBy int, @IsVisible bit, @IconClass nvarchar(255) = NULL, @LicenseRequired nvarchar(255) = NULL AS
INSERT INTO NavigationNode (Id, ParentId, DisplayName, Ordinal, Sealed, IsPublic, Definition, CreatedBy, IsVisible, IconClass, LicenseRequired)
VALUES (@ID, @ParentId, @DisplayName, @Ordinal, @Sealed, @IsPublic, @Definition, @CreatedBy, @IsVisible, @IconClass, @LicenseRequired)
GO
CREATE PROCEDURE spUpdate_NavigationNode @ID uniqueidentifier, @ParentId uniqueidentifier = NULL, @Ordinal int, @Sealed bit, @IsPublic bit, @Definition nvarchar(MAX) = NULL, @Icon varbinary(MAX) = NULL, @LastModifiedBy uniqueidentifier, @IsVisible bit AS
UPDATE NavigationNode SET ParentId = @ParentId, Ordinal = @Ordinal, Sealed = @Sealed, IsPublic = @IsPublic, Definition = @Definition, Icon = ISNULL(@Icon, Icon), LastModifiedBy = @LastModifiedBy, LastModifiedDate = GETDATE(), IsVisible = @IsVisible
WHERE Id = @ID
GO
CREATE PROCEDURE spGet_DataSourceConfiguration @dsName nvarchar(255) AS
SELECT Id, Name, ProviderName, ConnectionString, Enabled, Sealed, CreatedBy, CreatedDate, LastModifiedBy, LastModifiedDate FROM DataSourceConfiguration WHERE Name = @dsName
GO
CREATE PROCEDURE spGet_DataSourceConfigurationAll @includeSealed bit, @onlyEnabled bit AS
SELECT Id, Name, ProviderName, ConnectionString, Enabled, Sealed, CreatedBy, CreatedDate, LastModifiedBy, LastModifiedDate FROM DataSourceConfiguration
WHERE (@includeSealed = 1 OR Sealed = 0) AND (@onlyEnabled = 0 OR Enabled = 1) ORDER BY Name
GO
CREATE PROCEDURE spAdd_DataSourceConfiguration @Name nvarchar(255), @ProviderName nvarchar(255), @ConnectionString nvarchar(MAX), @Enabled bit, @Sealed bit AS
INSERT INTO DataSourceConfiguration (Name, ProviderName, ConnectionString, Enabled, Sealed) VALUES (@Name, @ProviderName, @ConnectionString, @Enabled, @Sealed)
GO
CREATE PROCEDURE spUpdate_DataSourceConfiguration @Id int, @Name nvarchar(255), @ProviderName nvarchar(255), @ConnectionString nvarchar(MAX), @Enabled bit, @Sealed bit AS
UPDATE DataSourceConfiguration SET Name = @Name, ProviderName = @ProviderName, ConnectionString = @ConnectionString, Enabled = @Enabled, Sealed = @Sealed, LastModifiedDate = GETDATE() WHERE Id = @Id
GO
CREATE PROCEDURE spDelete_DataSourceConfiguration @dsName nvarchar(255) AS
DELETE FROM DataSourceConfiguration WHERE Name = @dsName
GO
CREATE PROCEDURE spGet_DashboardQueryById @Id uniqueidentifier AS
SELECT q.Id, q.Name, q.Query, q.DataSourceId, d.Name AS DataSourceName, d.ConnectionString
FROM DashboardQuery q LEFT JOIN DataSourceConfiguration d ON d.Id = q.DataSourceId WHERE q.Id = @Id
GO
CREATE PROCEDURE spGet_DashboardQueryByName @Name nvarchar(255) AS
SELECT q.Id, q.Name, q.Query, q.DataSourceId, d.Name AS DataSourceName, d.ConnectionString
FROM DashboardQuery q LEFT JOIN DataSourceConfiguration d ON d.Id = q.DataSourceId WHERE q.Name = @Name
GO
CREATE PROCEDURE spGet_DashboardQueryAll AS
SELECT q.Id, q.Name, q.Query, q.DataSourceId, d.Name AS DataSourceName, d.ConnectionString
FROM DashboardQuery q LEFT JOIN DataSourceConfiguration d ON d.Id = q.DataSourceId ORDER BY q.Name
GO
CREATE PROCEDURE spAdd_DashboardQuery @Id uniqueidentifier, @Name nvarchar(255), @Query nvarchar(MAX), @DatasourceId int AS
INSERT INTO DashboardQuery (Id, Name, Query, DataSourceId) VALUES (@Id, @Name, @Query, @DatasourceId)
GO
CREATE PROCEDURE spUpdate_DashboardQuery @Id uniqueidentifier, @Name nvarchar(255), @Query nvarchar(MAX), @DatasourceId int AS
UPDATE DashboardQuery SET Name = @Name, Query = @Query, DataSourceId = @DatasourceId WHERE Id = @Id
GO
CREATE PROCEDURE spCheck_DashboardQueryInUse @queryId nvarchar(50) AS
IF EXISTS (SELECT 1 FROM NavigationNode WHERE Definition LIKE '%' + @queryId + '%')
SELECT CAST(1 AS bit)
ELSE
SELECT CAST(0 AS bit)
GO
CREATE PROCEDURE spDelete_DashboardQuery @Id uniqueidentifier AS
DELETE FROM DashboardQuery WHERE Id = @Id
GO
CREATE PROCEDURE spSchema_CopyDefaults @SourceTable nvarchar(256), @TargetTable nvarchar(256) AS
DECLARE @sql nvarchar(MAX)
SET @sql = N''
SELECT @sql = @sql + N'ALTER TABLE ' + QUOTENAME(@TargetTable) + N' ADD DEFAULT ' + d.definition + N' FOR ' + QUOTENAME(c.name) + N';'
FROM sys.default_constraints d JOIN sys.columns c ON c.object_id = d.parent_object_id AND c.column_id = d.parent_column_id
WHERE d.parent_object_id = OBJECT_ID(@SourceTable)
IF @sql <> N'' EXEC sp_executesql @sql
