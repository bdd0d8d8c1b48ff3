-- Site map rows of the settings pages for the portal, security and services (run once after dbTables.sql and dbSeed.sql, one batch).
-- The Settings node and the six settings overview pages are shared parents: other settings pages hang below them by alias.
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedSettingsPortal.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedSettingsPortal.sql')
DECLARE @root int, @settings int, @p int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settings' OR SysFile = '/pages/settings/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, 0, 'settings', '/pages/settings/default.aspx', 'Settings', '', '', 100, 0)
SELECT @settings = ID FROM SystemPage WHERE Alias = 'settings'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsgeneraloverview' OR SysFile = '/pages/settings/generaloverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsgeneraloverview', '/pages/settings/generaloverview.aspx', 'General', '', '', 10, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsconfigmgroverview' OR SysFile = '/pages/settings/configmgroverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsconfigmgroverview', '/pages/settings/configmgroverview.aspx', 'Configuration Manager', '', '', 20, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsosdoverview' OR SysFile = '/pages/settings/osdoverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsosdoverview', '/pages/settings/osdoverview.aspx', 'OSD', '', '', 30, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingssoftwareoverview' OR SysFile = '/pages/settings/softwareoverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingssoftwareoverview', '/pages/settings/softwareoverview.aspx', 'Software', '', '', 40, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsserviceoverview' OR SysFile = '/pages/settings/serviceoverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsserviceoverview', '/pages/settings/serviceoverview.aspx', 'Services', '', '', 50, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingssecurityoverview' OR SysFile = '/pages/settings/securityoverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingssecurityoverview', '/pages/settings/securityoverview.aspx', 'Security', '', '', 60, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsgeneraloverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsgeneral', '/pages/settings/general.aspx', 'General Settings', '', '', 1, 0),
(@p, 0, 'cache', '/pages/settings/cache.aspx', 'Cache', '', '', 7, 0),
(@p, 0, 'settingslicense', '/pages/settings/license.aspx', 'License', '', '', 9, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsserviceoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsservices', '/pages/settings/cachingservices.aspx', 'Registered Services', '', '', 1, 0),
(@p, 0, 'settingsservicestasks', '/pages/settings/tasks.aspx', 'Tasks', '', '', 2, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingssecurityoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsgroups', '/pages/settings/securitygroup.aspx', 'Security Groups', '', '', 2, 0),
(@p, 0, 'settingsgroups_addedit', '/pages/settings/securitygroup_addedit.aspx', 'Security Group', '', '', 2, 1),
(@p, 0, 'settingssecurityareas', '/pages/settings/securityareas.aspx', 'Security Areas', '', '', 3, 0),
(@p, 0, 'settingssecurity', '/pages/settings/security.aspx', 'System Administrators', '', '', 4, 0),
(@p, 0, 'settingssystempage', '/pages/settings/systempage.aspx', 'System Pages', '', '', 5, 0),
(@p, 0, 'settingssystempage_addedit', '/pages/settings/systempage_addedit.aspx', 'System Page', '', '', 5, 1),
(@p, 0, 'settingssystemclass', '/pages/settings/systemclass.aspx', 'System Classes', '', '', 6, 0),
(@p, 0, 'settingssystemclass_addedit', '/pages/settings/systemclass_addedit.aspx', 'System Class', '', '', 6, 1),
(@p, 0, 'settingssecuritypermission', '/pages/settings/securitypermission.aspx', 'Permissions', '', '', 7, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingssoftwareoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingssoftwareorder', '/pages/settings/softwareorder.aspx', 'Software Order', '', '', 5, 0),
(@p, 0, 'settingssendtestmail', '/pages/settings/sendtestmail.aspx', 'Send Test Mail', '', '', 5, 1),
(@p, 0, 'settingssoftwareorderstrings', '/pages/settings/softwareorder_stringeditor.aspx', 'Software Order Localization', '', '', 7, 0),
(@p, 0, 'settingssoftwareorder_addlanguage', '/pages/settings/softwareorder_addlanguage.aspx', 'Add Language', '', '', 7, 1)
END
