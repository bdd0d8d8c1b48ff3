-- Portal seed rows the code reads but never creates (run once after dbTables.sql by Settings.RunScript("dbSeed.sql"), one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeed.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('ComputerTableUpdate'), ('dbSeed.sql')
INSERT INTO CachingServiceSyncSchedule (Enabled, SyncType, IntervalType, Interval) VALUES
(1, 'Group', 'minutes', 60), (1, 'User', 'minutes', 60), (1, 'Computer', 'minutes', 15), (1, 'Software', 'minutes', 60), (1, 'DeploymentScope', 'minutes', 60)
INSERT INTO SystemClass (Name, Alias, ClassPermissions, InstancePermissions, PagePermissions) VALUES
('Application Deployment Templates', 'applicationdeploymenttemplate', 31, 31, 31), ('Application Templates', 'applicationtemplate', 31, 31, 31),
('Computers', 'computer', 31, 31, 31), ('Computer Views', 'computerview', 31, 31, 31), ('Device Views', 'deviceview', 31, 31, 31),
('Distribution', 'distribution', 31, 31, 31), ('External Access', 'externalaccess', 31, 31, 31), ('MDT Roles', 'mdtroles', 31, 31, 31),
('OSD', 'osd', 31, 31, 31), ('Package Deployment Templates', 'packagedeploymenttemplate', 31, 31, 31), ('Packages', 'packages', 31, 31, 31),
('Package Templates', 'packagetemplate', 31, 31, 31), ('Remote Tools', 'remotetools', 31, 31, 31), ('Reports', 'reports', 31, 31, 31),
('Naming Templates', 'settings/namingtemplates', 31, 31, 31), ('Number Series', 'settings/numberserie', 31, 31, 31), ('Organizational Units', 'settings/ou', 31, 31, 31),
('Software Sources', 'softwaresources', 31, 31, 31), ('Software Views', 'softwareview', 31, 31, 31), ('Task Sequences', 'tasksequence', 31, 31, 31),
('Task Sequence Deployment Templates', 'tasksequencedeploymenttemplate', 31, 31, 31), ('Task Sequence Templates', 'tasksequencetemplate', 31, 31, 31),
('Users', 'users', 31, 31, 31), ('User Views', 'userview', 31, 31, 31)
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (0, 0, 'root', '/default.aspx', 'Home', '', '', 0, 0)
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) SELECT ID, 0, 'dashboard', '/pages/dashboard/index.aspx', 'Dashboard', 'Overview of the portal', '', 1, 0 FROM SystemPage WHERE Alias = 'root'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES
('Browse', 'BrowseDashboard', 'Dashboard', 0, 1), ('Browse', 'BrowseComputers', 'Computers', 0, 2), ('Browse', 'BrowseUsers', 'Users', 0, 3),
('Browse', 'BrowseSoftware', 'Software', 0, 4), ('Browse', 'BrowseTS', 'Task Sequences', 0, 5), ('Browse', 'BrowseDeployments', 'Deployments', 0, 6),
('Browse', 'BrowseMDTRoles', 'MDT Roles', 0, 7), ('Browse', 'BrowseReports', 'Reports', 0, 8), ('Browse', 'BrowseEventlog', 'Event Log', 0, 9),
('Settings', 'SettingsGeneral', 'General Settings', 0, 10), ('Settings', 'SettingsConfigMgr', 'Configuration Manager Settings', 0, 20),
('Settings', 'SettingsOSD', 'OSD Settings', 0, 30), ('Settings', 'SettingsSoftware', 'Software Settings', 0, 40),
('Settings', 'SettingsServices', 'Service Settings', 0, 50), ('Settings', 'SettingsSecurity', 'Security Settings', 0, 60),
('Root', 'NewRoot', 'New', 0, 70)
DECLARE @p int
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsGeneral'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsGeneralGeneral', 'General', @p, 1), ('Settings', 'SettingsGeneralDomains', 'Domains', @p, 2), ('Settings', 'SettingsGeneralDNS', 'DNS', @p, 3), ('Settings', 'SettingsGeneralCommence', 'Commence', @p, 4), ('Settings', 'SettingsGeneralViews', 'Views', @p, 5), ('Settings', 'SettingsGeneralAnnouncements', 'Announcements', @p, 6), ('Settings', 'SettingsGeneralCache', 'Cache', @p, 7), ('Settings', 'SettingsGeneralRemoteTools', 'Remote Tools', @p, 8), ('Settings', 'SettingsGeneralLicense', 'License', @p, 9)
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsConfigMgr'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsConfigMgrGeneral', 'General', @p, 1), ('Settings', 'SettingsConfigMgrReporting', 'Reporting', @p, 2), ('Settings', 'SettingsConfigMgrProfiles', 'Profiles', @p, 3), ('Settings', 'SettingsConfigMgrSites', 'Sites', @p, 4), ('Settings', 'SettingsConfigMgrMW', 'Maintenance Windows', @p, 5), ('Settings', 'SettingsConfigMgrAdvertisements', 'Advertisements', @p, 6), ('Settings', 'SettingsConfigMgrCollections', 'Collections', @p, 7), ('Settings', 'SettingsConfigMgrPackages', 'Packages', @p, 8), ('Settings', 'SettingsConfigMgrPrograms', 'Programs', @p, 9), ('Settings', 'SettingsConfigMgrTS', 'Task Sequences', @p, 10)
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsOSD'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsOSDGeneral', 'General', @p, 1), ('Settings', 'SettingsOSDOU', 'Organizational Units', @p, 2), ('Settings', 'SettingsOSDSeries', 'Number Series', @p, 3), ('Settings', 'SettingsOSDTemplates', 'Templates', @p, 4)
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsSoftware'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsSoftwareSources', 'Sources', @p, 1), ('Settings', 'SettingsSoftwareReplication', 'Replication', @p, 2), ('Settings', 'SettingsSoftwareArc', 'Architecture', @p, 3), ('Settings', 'SettingsSoftwareVersioning', 'Versioning', @p, 4), ('Settings', 'SettingsSoftwareSWOrder', 'Software Order', @p, 5), ('Settings', 'SettingsSoftwareSWOrderLinking', 'Software Order Linking', @p, 6)
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsServices'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsServicesReg', 'Registered Services', @p, 1), ('Settings', 'SettingsServicesTasks', 'Tasks', @p, 2)
SELECT @p = ID FROM PageArea WHERE Area = 'SettingsSecurity'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('Settings', 'SettingsSecurityDS', 'Distribution Scopes', @p, 1), ('Settings', 'SettingsSecurityGroups', 'Security Groups', @p, 2), ('Settings', 'SettingsSecurityAreas', 'Security Areas', @p, 3)
SELECT @p = ID FROM PageArea WHERE Area = 'NewRoot'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('New', 'NewAddComputer', 'Add Computer', @p, 1), ('New', 'NewDeploySW', 'Deploy Software', @p, 2), ('New', 'NewSW', 'Software', @p, 3), ('New', 'NewTS', 'Task Sequence', @p, 4), ('New', 'NewMDTRoles', 'MDT Role', @p, 5), ('New', 'NewReports', 'Report', @p, 6)
SELECT @p = ID FROM PageArea WHERE Area = 'NewAddComputer'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('New', 'NewPreRegisterComputer', 'Pre-register Computer', @p, 1), ('New', 'NewImportComputer', 'Import Computers', @p, 2)
SELECT @p = ID FROM PageArea WHERE Area = 'NewDeploySW'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('New', 'NewDeploySWFull', 'Standard Deployment', @p, 1), ('New', 'NewDeploySWQuick', 'Quick Deployment', @p, 2)
SELECT @p = ID FROM PageArea WHERE Area = 'NewSW'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('New', 'NewPublish', 'Publish Application', @p, 1), ('New', 'NewAddPackage', 'Add Package', @p, 2)
SELECT @p = ID FROM PageArea WHERE Area = 'NewTS'
INSERT INTO PageArea (AreaType, Area, Description, ParentArea, Position) VALUES ('New', 'NewSoftwareTaskSequence', 'Software Task Sequence', @p, 1), ('New', 'NewOSDTaskSequence', 'OSD Task Sequence', @p, 2)
INSERT INTO MailTemplateString (Type, LCID, EnglishString, LocalizedString) VALUES
('request', 1033, '%MailSubject%', 'Software order request'), ('request', 1033, 'Hello', 'Hello'),
('request', 1033, 'The following software has been ordered by', 'The following software has been ordered by'), ('request', 1033, 'Software description', 'Software description'),
('request', 1033, 'Approve/Decline Orders', 'Approve/Decline Orders'), ('status', 1033, '%MailSubject%', 'Software order status'), ('status', 1033, 'Hello', 'Hello'),
('status', 1033, 'Your software order has been handled', 'Your software order has been handled'),
('status', 1033, 'The status of each software request are listed below', 'The status of each software request are listed below'),
('status', 1033, 'Ordered Software', 'Ordered Software'), ('status', 1033, 'Rejected', 'Rejected'), ('status', 1033, 'Approved', 'Approved')
END
