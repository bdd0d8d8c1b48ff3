-- Site map rows of the maintenance window, report, event log and permission pages and of the empty landing pages (run once after dbTables.sql and dbSeed.sql, one batch).
-- The Settings node and its Configuration Manager overview are shared parents, created here as dbSeedSettingsPortal.sql creates them when that script has not run yet.
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedOperations.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedOperations.sql')
DECLARE @root int, @settings int, @p int, @reports int, @log int, @class int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settings' OR SysFile = '/pages/settings/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, 0, 'settings', '/pages/settings/default.aspx', 'Settings', '', '', 100, 0)
SELECT @settings = ID FROM SystemPage WHERE Alias = 'settings'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'settingsconfigmgroverview' OR SysFile = '/pages/settings/configmgroverview.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@settings, 0, 'settingsconfigmgroverview', '/pages/settings/configmgroverview.aspx', 'Configuration Manager', '', '', 20, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'settingsconfigmgroverview'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'servicewindows' OR SysFile = '/pages/servicewindow/collection.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@p, 0, 'servicewindows', '/pages/servicewindow/collection.aspx', 'Maintenance Windows', 'The maintenance window collections and their computers.', '', 5, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'servicewindows'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'servicewindowschedule' OR SysFile = '/pages/servicewindow/schedule.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@p, 0, 'servicewindowschedule', '/pages/servicewindow/schedule.aspx', 'Schedule', 'Create or edit the maintenance windows of a collection.', '', 1, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'servicewindowcollections' OR SysFile = '/pages/servicewindow/collections.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@p, 0, 'servicewindowcollections', '/pages/servicewindow/collections.aspx', 'Maintenance Window Collections', 'Pick the maintenance window collections of a computer.', '', 2, 1)
SELECT @class = ID FROM SystemClass WHERE Alias = 'reports'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'reports' OR SysFile = '/pages/reports/list.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'reports', '/pages/reports/list.aspx', 'Reports', 'Run the Configuration Manager reports linked to the portal.', '', 80, 0)
SELECT @reports = ID FROM SystemPage WHERE Alias = 'reports'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'report_add' OR SysFile = '/pages/reports/report_add.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@reports, @class, 'report_add', '/pages/reports/report_add.aspx', 'Link Report', 'Link a report of the report server to the portal.', '', 1, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'report_view' OR SysFile = '/pages/reports/view.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@reports, @class, 'report_view', '/pages/reports/view.aspx', 'View Report', 'Show a report of the report server.', '', 2, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'reports_default' OR SysFile = '/pages/reports/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@reports, @class, 'reports_default', '/pages/reports/default.aspx', 'Reports', '', '', 3, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'eventlog' OR SysFile = '/pages/log/view.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, 0, 'eventlog', '/pages/log/view.aspx', 'Events', 'The portal event log.', '', 90, 0)
SELECT @log = ID FROM SystemPage WHERE Alias = 'eventlog'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'eventlog_details' OR SysFile = '/pages/log/details.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@log, 0, 'eventlog_details', '/pages/log/details.aspx', 'Thread details', 'The event log entries of one thread.', '', 1, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'eventlog_cleanup' OR SysFile = '/pages/log/cleanup.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@log, 0, 'eventlog_cleanup', '/pages/log/cleanup.aspx', 'Clean Up Events', 'Delete event log entries older than a date.', '', 2, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'eventlog_default' OR SysFile = '/pages/log/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@log, 0, 'eventlog_default', '/pages/log/default.aspx', 'Events', '', '', 3, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'permissions' OR SysFile = '/dialogs/permissions.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, 0, 'permissions', '/dialogs/permissions.aspx', 'Permissions', 'The permissions of the security groups on a class, an instance or a page.', '', 100, 1)
SELECT @class = ID FROM SystemClass WHERE Alias = 'distribution'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'distribution_default' OR SysFile = '/pages/distribution/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'distribution_default', '/pages/distribution/default.aspx', 'Distribution', '', '', 100, 1)
SELECT @class = ID FROM SystemClass WHERE Alias = 'osd'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'osd_default' OR SysFile = '/pages/osd/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'osd_default', '/pages/osd/default.aspx', 'OS Deployment', '', '', 100, 1)
SELECT @class = ID FROM SystemClass WHERE Alias = 'tasksequence'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'tasksequence_default' OR SysFile = '/pages/tasksequence/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'tasksequence_default', '/pages/tasksequence/default.aspx', 'Task Sequences', '', '', 100, 1)
END
