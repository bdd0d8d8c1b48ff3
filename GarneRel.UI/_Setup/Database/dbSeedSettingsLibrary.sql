-- Site map rows of the software-library settings pages (views, templates, folders and naming, program and task-sequence
-- defaults, software sources, platforms, languages, detection scripts, return codes, categories and OS types), run once
-- after dbTables.sql and dbSeed.sql, one batch. The Settings node and the overview pages they hang below are shared with
-- dbSeedSettingsPortal.sql, which may run later: they are added here only when missing, on the same alias or file.
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedSettingsLibrary.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedSettingsLibrary.sql')
DECLARE @root int, @settings int, @p int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settings' OR SysFile = '/pages/settings/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, 0, 'settings', '/pages/settings/default.aspx', 'Settings', '', '', 100, 0)
SELECT @settings = ID FROM SystemPage WHERE Alias = 'settings'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsgeneraloverview' OR SysFile = '/pages/settings/generaloverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsgeneraloverview', '/pages/settings/generaloverview.aspx', 'General', '', '', 10, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsconfigmgroverview' OR SysFile = '/pages/settings/configmgroverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsconfigmgroverview', '/pages/settings/configmgroverview.aspx', 'Configuration Manager', '', '', 20, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingssoftwareoverview' OR SysFile = '/pages/settings/softwareoverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingssoftwareoverview', '/pages/settings/softwareoverview.aspx', 'Software', '', '', 40, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsgeneraloverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsviews', '/pages/settings/computerview.aspx', 'Views', '', '', 5, 0),
(@p, 0, 'settingscomputerview_addedit', '/pages/settings/computerview_addedit.aspx', 'Computer View', '', '', 5, 1),
(@p, 0, 'settingssoftwareview_addedit', '/pages/settings/softwareview_addedit.aspx', 'Software View', '', '', 5, 1),
(@p, 0, 'settingsuserview_addedit', '/pages/settings/userview_addedit.aspx', 'User View', '', '', 5, 1),
(@p, 0, 'settingsdeviceview_addedit', '/pages/settings/deviceview_addedit.aspx', 'Device View', '', '', 5, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsconfigmgroverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingstemplates', '/pages/settings/templates.aspx', 'Templates', '', '', 3, 0),
(@p, 0, 'settingsapplicationtemplates', '/pages/settings/applicationtemplates.aspx', 'Application Templates', '', '', 3, 1),
(@p, 0, 'settingspackagetemplates', '/pages/settings/packagetemplates.aspx', 'Package Templates', '', '', 3, 1),
(@p, 0, 'settingspackagetemplatewizard', '/pages/settings/packagetemplatewizard.aspx', 'Package Template', '', '', 3, 1),
(@p, 0, 'settingsapplicationtemplatewizard', '/pages/settings/applicationtemplatewizard.aspx', 'Application Template', '', '', 3, 1),
(@p, 0, 'settingstasksequencetemplatewizard', '/pages/settings/tasksequencetemplatewizard.aspx', 'Task Sequence Template', '', '', 3, 1),
(@p, 0, 'settingspackagedeploymenttemplatewizard', '/pages/settings/packagedeploymenttemplatewizard.aspx', 'Package Deployment Template', '', '', 3, 1),
(@p, 0, 'settingsapplicationdeploymenttemplatewizard', '/pages/settings/applicationdeploymenttemplatewizard.aspx', 'Application Deployment Template', '', '', 3, 1),
(@p, 0, 'settingstasksequencedeploymenttemplatewizard', '/pages/settings/tasksequencedeploymenttemplatewizard.aspx', 'Task Sequence Deployment Template', '', '', 3, 1),
(@p, 0, 'settingspublishingprofile_addedit', '/pages/settings/publishingprofile_addedit.aspx', 'Publishing Profile', '', '', 3, 1),
(@p, 0, 'settingspackage', '/pages/settings/package.aspx', 'Software Library', '', '', 8, 0),
(@p, 0, 'settingsrootfolders', '/pages/settings/rootfolders.aspx', 'Root Folders', '', '', 8, 1),
(@p, 0, 'settingsprogram', '/pages/settings/program.aspx', 'Programs', '', '', 9, 0),
(@p, 0, 'settingstaskseq', '/pages/settings/tasksequence.aspx', 'Task Sequences', '', '', 10, 0),
(@p, 0, 'settingsdetectionscripts', '/pages/settings/detectionscripts.aspx', 'Detection Scripts', '', '', 11, 0),
(@p, 0, 'settingsdetectionscript_addedit', '/pages/settings/detectionscript_addedit.aspx', 'Detection Script', '', '', 11, 1),
(@p, 0, 'settingsreturncodes', '/pages/settings/returncodes.aspx', 'Return Codes', '', '', 12, 0),
(@p, 0, 'settingsreturncode_addedit', '/pages/settings/returncode_addedit.aspx', 'Return Code', '', '', 12, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingssoftwareoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingspackageshares', '/pages/settings/packageshares.aspx', 'Software Sources', '', '', 1, 0),
(@p, 0, 'settingspackageshares_addedit', '/pages/settings/packageshares_addedit.aspx', 'Software Source', '', '', 1, 1),
(@p, 0, 'settingssoftware', '/pages/settings/software.aspx', 'Package Source', '', '', 2, 0),
(@p, 0, 'settingsplatforms', '/pages/settings/platforms.aspx', 'Platforms', '', '', 3, 0),
(@p, 0, 'settingsplatforms_addedit', '/pages/settings/platforms_addedit.aspx', 'Platform', '', '', 3, 1),
(@p, 0, 'settingslanguages', '/pages/settings/folder.aspx', 'Languages', '', '', 4, 0),
(@p, 0, 'settingslanguages_addedit', '/pages/settings/folder_addedit.aspx', 'Language', '', '', 4, 1),
(@p, 0, 'settingscategory', '/pages/settings/category.aspx', 'Categories', '', '', 8, 0),
(@p, 0, 'settingscategory_addedit', '/pages/settings/category_addedit.aspx', 'Category', '', '', 8, 1),
(@p, 0, 'settingsostype', '/pages/settings/operatingsystem.aspx', 'Operating System Types', '', '', 9, 0),
(@p, 0, 'settingsostype_addedit', '/pages/settings/operatingsystem_addedit.aspx', 'Operating System Type', '', '', 9, 1)
END
