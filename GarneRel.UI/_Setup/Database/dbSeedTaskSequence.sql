-- Rows the task sequence pages read but never create (site map nodes of the list and its dialogs)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedTaskSequence.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedTaskSequence.sql')
DECLARE @root int, @class int, @ts int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'tasksequence'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @class, 'tasksequences', '/pages/tasksequence/tasksequence.aspx', 'Task Sequences', 'The task sequences of Configuration Manager', '', 5, 0)
SELECT @ts = ID FROM SystemPage WHERE Alias = 'tasksequences'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@ts, @class, 'tswizard', '/pages/tasksequence/tswizard.aspx', 'New Custom Task Sequence', 'Create an empty task sequence', '', 100, 1),
(@ts, @class, 'tssoftwarewizard', '/pages/tasksequence/tssoftwarewizard.aspx', 'New Software Task Sequence', 'Create a task sequence that installs software in order', '', 100, 1),
(@ts, @class, 'tsosdwizard', '/pages/tasksequence/tsosdwizard.aspx', 'New OSD Task Sequence', 'Create a task sequence that installs an operating system', '', 100, 1),
(@ts, @class, 'tsmanage', '/pages/tasksequence/ts_manage.aspx', 'Edit Task Sequence', 'The software steps of a software task sequence', '', 100, 1),
(@ts, @class, 'tsaddedit', '/pages/tasksequence/tasksequence_addedit.aspx', 'View Task Sequence steps', 'The steps of a task sequence', '', 100, 1)
END
