-- Stands in for the MDT database schema (deployment database of the Microsoft Deployment Toolkit) for the SQL Server stand-in, with seed data.
CREATE DATABASE MDT
GO
USE MDT
GO
-- Identity tables
CREATE TABLE ComputerIdentity (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Description nvarchar(255), AssetTag nvarchar(255), UUID nvarchar(50), SerialNumber nvarchar(255), MacAddress nvarchar(50))
GO
CREATE TABLE RoleIdentity (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Role nvarchar(255))
GO
CREATE TABLE MakeModelIdentity (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Make nvarchar(255), Model nvarchar(255))
GO
-- Settings of computers (Type C), roles (R) and make/models (M)
CREATE TABLE Settings (Type nvarchar(1) NOT NULL, ID int NOT NULL, OSInstall nvarchar(50), ComputerName nvarchar(255), OSDComputerName nvarchar(255), OSDNewMachineName nvarchar(255), MachineObjectOU nvarchar(255), JoinDomain nvarchar(255), JoinWorkgroup nvarchar(255), DomainAdmin nvarchar(255), DomainAdminDomain nvarchar(255), DomainAdminPassword nvarchar(255), UserDataLocation nvarchar(255), UDShare nvarchar(255), UDDir nvarchar(255), ComputerBackupLocation nvarchar(255), BackupShare nvarchar(255), BackupDir nvarchar(255), TaskSequenceID nvarchar(255), DeploymentType nvarchar(50), AdminPassword nvarchar(255), OrgName nvarchar(255), FullName nvarchar(255), ProductKey nvarchar(255), TimeZoneName nvarchar(255), KeyboardLocale nvarchar(255), UserLocale nvarchar(255), UILanguage nvarchar(255), SkipWizard nvarchar(50), SkipComputerName nvarchar(50), SkipDomainMembership nvarchar(50), SkipUserData nvarchar(50), SkipComputerBackup nvarchar(50), SkipTaskSequence nvarchar(50), SkipApplications nvarchar(50), SkipCapture nvarchar(50), SkipAdminPassword nvarchar(50), SkipProductKey nvarchar(50), SkipBitLocker nvarchar(50), SkipSummary nvarchar(50), SkipFinalSummary nvarchar(50), DoCapture nvarchar(50), FinishAction nvarchar(50), EventService nvarchar(255), SLShare nvarchar(255), WSUSServer nvarchar(255), HomePage nvarchar(255), BitsPerPel nvarchar(50), XResolution nvarchar(50), YResolution nvarchar(50), VRefresh nvarchar(50), PRIMARY KEY (Type, ID))
GO
CREATE TABLE Settings_Roles (Type nvarchar(1) NOT NULL, ID int NOT NULL, Sequence int NOT NULL, Role nvarchar(255), PRIMARY KEY (Type, ID, Sequence))
GO
CREATE TABLE Settings_Packages (Type nvarchar(1) NOT NULL, ID int NOT NULL, Sequence int NOT NULL, Packages nvarchar(255), PRIMARY KEY (Type, ID, Sequence))
GO
CREATE TABLE Settings_Applications (Type nvarchar(1) NOT NULL, ID int NOT NULL, Sequence int NOT NULL, Applications nvarchar(255), PRIMARY KEY (Type, ID, Sequence))
GO
CREATE TABLE Settings_Administrators (Type nvarchar(1) NOT NULL, ID int NOT NULL, Sequence int NOT NULL, Administrators nvarchar(255), PRIMARY KEY (Type, ID, Sequence))
GO
CREATE TABLE PackageMapping (ARPName nvarchar(255) NOT NULL, Packages nvarchar(255) NOT NULL, PRIMARY KEY (ARPName, Packages))
GO
CREATE TABLE ComputerVariables (FK_ComputerID int NOT NULL, Variable nvarchar(255) NOT NULL, Value nvarchar(MAX), PRIMARY KEY (FK_ComputerID, Variable))
GO
-- Views
CREATE VIEW ComputerSettings AS SELECT ci.Description, ci.AssetTag, ci.UUID, ci.SerialNumber, ci.MacAddress, s.* FROM ComputerIdentity ci JOIN Settings s ON s.ID = ci.ID AND s.Type = 'C'
GO
CREATE VIEW RoleSettings AS SELECT r.Role, s.* FROM RoleIdentity r JOIN Settings s ON s.ID = r.ID AND s.Type = 'R'
GO
CREATE VIEW MakeModelSettings AS SELECT mm.Make, mm.Model, s.* FROM MakeModelIdentity mm JOIN Settings s ON s.ID = mm.ID AND s.Type = 'M'
GO
CREATE VIEW ComputerRoles AS SELECT ci.ID, ci.Description, ci.AssetTag, ci.UUID, ci.SerialNumber, ci.MacAddress, sr.Sequence, sr.Role FROM ComputerIdentity ci JOIN Settings_Roles sr ON sr.ID = ci.ID AND sr.Type = 'C'
GO
CREATE VIEW RolePackages AS SELECT sp.Type, sp.ID, r.Role, sp.Sequence, sp.Packages FROM Settings_Packages sp JOIN RoleIdentity r ON r.ID = sp.ID WHERE sp.Type = 'R'
GO
CREATE VIEW RoleApplications AS SELECT sa.Type, sa.ID, r.Role, sa.Sequence, sa.Applications FROM Settings_Applications sa JOIN RoleIdentity r ON r.ID = sa.ID WHERE sa.Type = 'R'
GO
-- Seed: two roles and one computer
INSERT INTO RoleIdentity (Role) VALUES ('Standard Workstation')
INSERT INTO RoleIdentity (Role) VALUES ('Developer Workstation')
INSERT INTO Settings (Type, ID, OSInstall) VALUES ('R', 1, 'YES'), ('R', 2, 'YES')
INSERT INTO Settings_Packages (Type, ID, Sequence, Packages) VALUES ('R', 1, 1, 'PS100001:Install'), ('R', 2, 1, 'PS100001:Install'), ('R', 2, 2, 'PS100002:Install')
INSERT INTO Settings_Applications (Type, ID, Sequence, Applications) VALUES ('R', 2, 1, '{8A1B2C3D-4E5F-4A6B-9C7D-0E1F2A3B4C01}')
INSERT INTO ComputerIdentity (Description, AssetTag, UUID, SerialNumber, MacAddress) VALUES ('PC003', 'A-1003', '5A1F0C3E-7D2B-4C8E-9A10-000000000005', '4021-1846-0005', '00:15:5D:0A:01:03')
INSERT INTO Settings (Type, ID, OSInstall, ComputerName, OSDComputerName, MachineObjectOU, JoinDomain, UserDataLocation, TimeZoneName) VALUES ('C', 1, 'YES', 'PC003', 'PC003', 'OU=Workstations,DC=corp,DC=local', 'corp.local', 'NONE', 'W. Europe Standard Time')
INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES ('C', 1, 1, 'Standard Workstation')
INSERT INTO ComputerVariables (FK_ComputerID, Variable, Value) VALUES (1, 'OSDDiskPartitionStyle', 'GPT')
INSERT INTO MakeModelIdentity (Make, Model) VALUES ('Microsoft Corporation', 'Virtual Machine')
INSERT INTO Settings (Type, ID, OSInstall) VALUES ('M', 1, 'YES')
INSERT INTO PackageMapping (ARPName, Packages) VALUES ('{23170F69-40C1-2702-1900-000001000000}', 'PS100001:Install')
GO
