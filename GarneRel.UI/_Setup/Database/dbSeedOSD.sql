-- Site map rows of the OS deployment pages: reinstall, package variables, MDT roles and package mapping (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedOSD.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedOSD.sql')
DECLARE @root int, @osd int, @roles int, @packages int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @osd = ID FROM SystemClass WHERE Alias = 'osd'
SELECT @roles = ID FROM SystemClass WHERE Alias = 'mdtroles'
SELECT @packages = ID FROM SystemClass WHERE Alias = 'packages'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @osd, 'reinstall', '/pages/osd/reinstall.aspx', 'Reinstall', 'Reinstall the selected computers through OS deployment.', '', 100, 1),
(@root, @osd, 'metadata', '/pages/osd/metadata.aspx', 'Package Variables', 'The package variables of a computer.', '', 100, 1),
(@root, @osd, 'assignmetadatacomputer', '/pages/osd/assignmetadatacomputer.aspx', 'Package Variables', 'The package variables of a new computer from its MDT roles.', '', 100, 1),
(@root, @roles, 'mdtroles', '/pages/osd/role.aspx', 'MDT Roles', 'Create and manage the MDT roles and their software.', '', 70, 0),
(@root, @roles, 'role_create', '/pages/osd/role_create.aspx', 'Create New Role', 'Create an MDT role.', '', 100, 1),
(@root, @roles, 'role_edit', '/pages/osd/role_edit.aspx', 'Rename MDT Role', 'Rename an MDT role.', '', 100, 1),
(@root, @roles, 'role_manage', '/pages/osd/role_manage.aspx', 'Edit MDT Role', 'The packages and applications of an MDT role.', '', 100, 1),
(@root, @roles, 'assignmetadatarole', '/pages/osd/assignmetadatarole.aspx', 'Package Variables', 'The package variables of the computers of an MDT role.', '', 100, 1),
(@root, @packages, 'packages_assignmetadatarole', '/pages/packages/assignmetadatarole.aspx', 'Package Variables', 'The package variables of the computers of an MDT role.', '', 100, 1),
(@root, @packages, 'packagemapping', '/pages/packages/packagemapping.aspx', 'Package Mapping', 'Map installed programs to packages for MDT.', '', 100, 0)
END
