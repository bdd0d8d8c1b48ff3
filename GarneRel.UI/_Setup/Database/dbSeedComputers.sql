-- Site map nodes of the computer pages and the default computer and device views (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedComputers.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedComputers.sql')
DECLARE @root int, @computers int, @class int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'computer'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'computers')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'computers', '/pages/lists/computers.aspx', 'Computers', 'Browse, add, edit and delete computers', '', 2, 0)
SELECT @computers = ID FROM SystemPage WHERE Alias = 'computers'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'devices')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'devices', '/pages/lists/devices.aspx', 'Devices', 'Browse devices', '', 3, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'computer_add')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'computer_add', '/pages/lists/computer_add.aspx', 'Add Computer', '', '', 1, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'registercomputer')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'registercomputer', '/pages/osd/registercomputer.aspx', 'Pre-register Computer', '', '', 2, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'import')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'import', '/pages/osd/import.aspx', 'Import Computers', '', '', 3, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'importvalidate')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'importvalidate', '/pages/osd/importvalidate.aspx', 'Import Validation', '', '', 4, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'computer_edit')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'computer_edit', '/pages/osd/computer_edit.aspx', 'Edit Computer', '', '', 5, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'viewinfo')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'viewinfo', '/pages/common/viewinfo.aspx', 'Computer Information', '', '', 6, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'uda_edit')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@computers, @class, 'uda_edit', '/pages/uda/uda_edit.aspx', 'Edit User Device Affinity', '', '', 7, 1)
IF NOT EXISTS (SELECT 1 FROM ComputerView)
INSERT INTO ComputerView (Name, Description, FK_FilterID) VALUES ('All Computers', 'Every computer', 0)
IF NOT EXISTS (SELECT 1 FROM DeviceView)
INSERT INTO DeviceView (Name, Description, FK_FilterID) VALUES ('All Devices', 'Every device', 0)
END
