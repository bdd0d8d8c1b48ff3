-- Site map rows of the users and portal group pages, and the default user view the users list falls back to (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedUsers.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedUsers.sql')
DECLARE @root int, @users int, @computer int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @users = ID FROM SystemClass WHERE Alias = 'users'
SELECT @computer = ID FROM SystemClass WHERE Alias = 'computer'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'users' OR SysFile = '/pages/lists/users.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @users, 'users', '/pages/lists/users.aspx', 'Users', 'Browse the users, their devices and deployments.', '', 30, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'setuserpassword' OR SysFile = '/pages/user/setuserpassword.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @users, 'setuserpassword', '/pages/user/setuserpassword.aspx', 'Set User Password', 'Set a new password for a user.', '', 100, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'uda_edit' OR SysFile = '/pages/uda/uda_edit.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @computer, 'uda_edit', '/pages/uda/uda_edit.aspx', 'Edit User Device Affinity', 'The primary users of a device or the primary devices of a user.', '', 100, 1)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'departmentgroups' OR SysFile = '/pages/groups/departmentgroups.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @computer, 'departmentgroups', '/pages/groups/departmentgroups.aspx', 'Portal Groups', 'The portal groups of computers and their members.', '', 100, 0)
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'departmentgroups_addedit' OR SysFile = '/pages/groups/default.aspx')
	INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @computer, 'departmentgroups_addedit', '/pages/groups/default.aspx', 'Portal Group Filter', 'Create or edit a portal group filter.', '', 100, 1)
-- The top portal group that new groups go under when none is chosen (the group dialog takes ID 1 for it).
IF NOT EXISTS (SELECT 1 FROM Department)
	INSERT INTO Department (Name, Type, Parent, Description) VALUES ('Portal Groups', 0, 0, 'All portal groups')
-- A first user view without a filter, so that a new install lists its users.
IF NOT EXISTS (SELECT 1 FROM UserView)
	INSERT INTO UserView (Name, Description, ColumnDataKey) VALUES ('All Users', 'Every user', '00000000-0000-0000-0000-000000000000')
END
