-- Site map rows of the settings pages for directory, ConfigMgr, reporting and OSD (run once after dbTables.sql, dbSeed.sql and dbSeedSettingsPortal.sql, one batch).
-- The pages hang below the settings overview pages of dbSeedSettingsPortal.sql; pages with class rights carry their system class.
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedSettingsSite.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedSettingsSite.sql')
DECLARE @p int, @remote int, @ou int, @series int, @templates int, @distribution int
SELECT @remote = ID FROM SystemClass WHERE Alias = 'remotetools'
SELECT @ou = ID FROM SystemClass WHERE Alias = 'settings/ou'
SELECT @series = ID FROM SystemClass WHERE Alias = 'settings/numberserie'
SELECT @templates = ID FROM SystemClass WHERE Alias = 'settings/namingtemplates'
SELECT @distribution = ID FROM SystemClass WHERE Alias = 'distribution'
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsgeneraloverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsdomain', '/pages/settings/domain.aspx', 'Domains', '', '', 2, 0),
(@p, 0, 'settingsdomain_addedit', '/pages/settings/domain_addedit.aspx', 'Domain', '', '', 2, 1),
(@p, 0, 'settingsdns', '/pages/settings/dns.aspx', 'DNS', '', '', 3, 0),
(@p, 0, 'settingsdns_addedit', '/pages/settings/dns_addedit.aspx', 'DNS Server', '', '', 3, 1),
(@p, 0, 'settingsprestaging', '/pages/settings/prestaging.aspx', 'Commence', '', '', 4, 0),
(@p, @remote, 'settingsremotetools', '/pages/settings/remotetools.aspx', 'External Tools', '', '', 8, 0),
(@p, @remote, 'settingsremotetools_addedit', '/pages/settings/remotetools_addedit.aspx', 'External Tool', '', '', 8, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsconfigmgroverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsconfigmgr', '/pages/settings/configmgr.aspx', 'General', '', '', 1, 0),
(@p, 0, 'settingsconfigmgrinfo', '/pages/settings/configmgrinfo.aspx', 'Configuration Manager Info', '', '', 1, 1),
(@p, 0, 'settingsreporting', '/pages/settings/reporting.aspx', 'Reporting', '', '', 2, 0),
(@p, 0, 'settingssites', '/pages/settings/sites.aspx', 'Sites', '', '', 4, 0),
(@p, 0, 'settingssitemodel', '/pages/settings/sitemodel.aspx', 'Site Model', '', '', 4, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsosdoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, 0, 'settingsosd', '/pages/settings/osd.aspx', 'General', '', '', 1, 0),
(@p, @ou, 'settingsou', '/pages/settings/ou.aspx', 'Organizational Units', '', '', 2, 0),
(@p, @ou, 'settingsou_addedit', '/pages/settings/ou_addedit.aspx', 'Organizational Unit', '', '', 2, 1),
(@p, @ou, 'settingsadbrowser', '/pages/settings/adbrowser.aspx', 'AD Browser', '', '', 2, 1),
(@p, @series, 'settingsnumberserie', '/pages/settings/osdnumberserie.aspx', 'Number Series', '', '', 3, 0),
(@p, @series, 'settingsnumberserie_addedit', '/pages/settings/osdnumberserie_addedit.aspx', 'Number Series', '', '', 3, 1),
(@p, @templates, 'settingsnamingtemplates', '/pages/settings/osdtemplate.aspx', 'Naming Templates', '', '', 4, 0),
(@p, @templates, 'settingsnamingtemplates_addedit', '/pages/settings/osdtemplate_addedit.aspx', 'Naming Template', '', '', 4, 1)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingssecurityoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, @distribution, 'distributionscope', '/pages/settings/distributionscope.aspx', 'Deployment Scopes', '', '', 1, 0),
(@p, @distribution, 'distributionscope_addedit', '/pages/settings/distributionscope_addedit.aspx', 'Computer Deployment Scope', '', '', 1, 1),
(@p, @distribution, 'distributionscopeuser_addedit', '/pages/settings/distributionscopeuser_addedit.aspx', 'User Deployment Scope', '', '', 1, 1)
END
