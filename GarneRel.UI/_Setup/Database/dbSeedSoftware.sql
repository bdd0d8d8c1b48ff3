-- Rows the software list and the package pages read but never create (site map nodes and the default software view)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedSoftware.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedSoftware.sql')
DECLARE @root int, @class int, @p int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'packages'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @class, 'software', '/pages/lists/software.aspx', 'Software', 'The packages, applications and task sequences of Configuration Manager', '', 4, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'packages' OR SysFile = '/pages/packages/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'packages', '/pages/packages/default.aspx', 'Packages', '', '', 100, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'packages' OR SysFile = '/pages/packages/default.aspx'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, @class, 'packageproperties', '/pages/packages/properties.aspx', 'Software Properties', 'The general settings, categories, package variables and software order settings of the software', '', 100, 1),
(@p, @class, 'packagetabs', '/pages/packages/packages.aspx', 'Packages', '', '', 100, 1),
(@p, @class, 'packagenewmetadata', '/pages/packages/newmetadata.aspx', 'Package Variables', 'Define a package variable of the software', '', 100, 1),
(@p, @class, 'packagedpview', '/pages/packages/dp_view.aspx', 'Content Status', 'The distribution points and groups the software content is on', '', 100, 1),
(@p, @class, 'packagereplicate', '/pages/packages/replicate.aspx', 'Distribute Content', 'Distribute, refresh or remove software content on distribution points', '', 100, 1)
IF NOT EXISTS (SELECT 1 FROM SoftwareView)
	INSERT INTO SoftwareView (Name, Description, FK_FilterID) VALUES ('All Software', 'Every software item', 0)
END
