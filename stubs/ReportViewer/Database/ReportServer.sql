-- Stands in for the report catalog of SQL Server Reporting Services (database ReportServer) for the SQL Server stand-in, with the
-- folders and reports of a Configuration Manager reporting point as seed data. Type 1 is a folder, 2 a report; the root item has no ParentID.
CREATE DATABASE ReportServer
GO
USE ReportServer
GO
CREATE TABLE Catalog (ItemID uniqueidentifier NOT NULL PRIMARY KEY, Path nvarchar(425) NOT NULL, Name nvarchar(425) NOT NULL, ParentID uniqueidentifier NULL, Type int NOT NULL, Description nvarchar(512) NULL, Hidden bit NULL, CreationDate datetime NOT NULL, ModifiedDate datetime NOT NULL)
GO
INSERT INTO Catalog (ItemID, Path, Name, ParentID, Type, Description, Hidden, CreationDate, ModifiedDate) VALUES
('8C1A0B2D-3E4F-4A5B-9C6D-000000000001', '', '', NULL, 1, NULL, 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000002', '/ConfigMgr_PS1', 'ConfigMgr_PS1', '8C1A0B2D-3E4F-4A5B-9C6D-000000000001', 1, 'Configuration Manager reports of site PS1', 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000003', '/ConfigMgr_PS1/Hardware - General', 'Hardware - General', '8C1A0B2D-3E4F-4A5B-9C6D-000000000002', 1, NULL, 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000004', '/ConfigMgr_PS1/Software Distribution - Collections', 'Software Distribution - Collections', '8C1A0B2D-3E4F-4A5B-9C6D-000000000002', 1, NULL, 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000005', '/ConfigMgr_PS1/Hardware - General/Computer information for a specific computer', 'Computer information for a specific computer', '8C1A0B2D-3E4F-4A5B-9C6D-000000000003', 2, 'Summary information about a computer', 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000006', '/ConfigMgr_PS1/Hardware - General/Computers with a specific operating system', 'Computers with a specific operating system', '8C1A0B2D-3E4F-4A5B-9C6D-000000000003', 2, 'The computers that run a given operating system', 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000007', '/ConfigMgr_PS1/Software Distribution - Collections/All collections', 'All collections', '8C1A0B2D-3E4F-4A5B-9C6D-000000000004', 2, 'Every collection with its member count', 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00'),
('8C1A0B2D-3E4F-4A5B-9C6D-000000000008', '/ConfigMgr_PS1/Software Distribution - Collections/Maintenance windows available to a specified client', 'Maintenance windows available to a specified client', '8C1A0B2D-3E4F-4A5B-9C6D-000000000004', 2, 'The maintenance windows of the collections a client is in', 0, '2026-09-01T09:00:00', '2026-09-01T09:00:00')
GO
