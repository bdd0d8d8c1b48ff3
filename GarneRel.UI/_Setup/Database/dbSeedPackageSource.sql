-- Package source rows the code reads but never creates (run once after dbTables.sql by Settings.RunScript, one batch): the site map
-- nodes of the package source pages and dialogs, the default repository share and a default language.
-- The repository path is a local folder in upper case: the create dialogs upper-case the share path, which Windows ignores and
-- a case-sensitive file system does not.
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedPackageSource.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedPackageSource.sql')
DECLARE @root int, @class int, @p int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'packages'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @class, 'packagesource', '/pages/packages/packagesource.aspx', 'Package Sources', 'Browse the package sources in the software repository', '', 100, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'packagesource'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, @class, 'packagerepositorycontent', '/pages/packages/repositorycontent.aspx', 'Repository Content', 'The packages in the software repository', '', 100, 0),
(@p, @class, 'packagenew', '/new_package.aspx', 'New Package', 'Create the source folders of a new package', '', 100, 1),
(@p, @class, 'packagenewrelease', '/pages/packages/newrelease.aspx', 'New Release', 'Create a new release folder of a package', '', 100, 1),
(@p, @class, 'packagenewpatch', '/pages/packages/newpatch.aspx', 'New Patch', 'Create a new patch folder of a package release', '', 100, 1),
(@p, @class, 'packagedefinition', '/pages/packages/packagedefinition.aspx', 'Package Definition', 'The elements of a package definition', '', 100, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'fileexplorer')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, 0, 'fileexplorer', '/dialogs/fileexplorer.aspx', 'Browse Files', 'Choose a file in a package source folder', '', 100, 1)
IF NOT EXISTS (SELECT 1 FROM Repository WHERE DefaultCreate = 1)
INSERT INTO Repository (Name, RepPath, DefaultCreate, DefaultImport) VALUES ('Packages', '/Packages', 1, 1)
IF NOT EXISTS (SELECT 1 FROM LanguageAndCountry WHERE DefaultLAC = 1)
INSERT INTO LanguageAndCountry (Value, DefaultLAC) VALUES ('EN-US', 1)
END
