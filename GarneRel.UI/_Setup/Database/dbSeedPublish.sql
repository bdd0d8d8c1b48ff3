-- Site map rows of the publish wizards and their dialogs (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedPublish.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedPublish.sql')
DECLARE @root int, @class int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'packages'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @class, 'publishpackage', '/pages/packages/publishpackage.aspx', 'Create New Software Package', 'Publish a package with its programs to Configuration Manager.', '', 100, 1),
(@root, @class, 'publishapplication', '/pages/packages/publishapplication.aspx', 'Create New Software Application', 'Publish an application with its deployment type to Configuration Manager.', '', 100, 1),
(@root, @class, 'supersedence_addedit', '/supersedence_addedit.aspx', 'Supersedence', 'Choose the applications this application supersedes.', '', 100, 1),
(@root, @class, 'detectionrule', '/pages/packages/detectionrule.aspx', 'Detection Rule', 'Choose the detection method of a deployment type.', '', 100, 1),
(@root, @class, 'program', '/pages/packages/program.aspx', 'New Program', 'Create a program for an existing package.', '', 100, 1),
(@root, @class, 'program_add', '/pages/packages/program_add.aspx', 'Add New Program', 'Name a new program.', '', 100, 1),
(@root, @class, 'deployment_add', '/pages/packages/deployment_add.aspx', 'Add New Deployment', 'Name a new deployment.', '', 100, 1),
(@root, @class, 'schedule', '/pages/packages/schedule.aspx', 'Add schedule', 'Define a schedule.', '', 100, 1),
(@root, 0, 'browsefolder', '/dialogs/browsefolder.aspx', 'Browse Folder', 'Choose a console folder or collection.', '', 100, 1)
END
