-- Site map nodes of the deployment pages: status overview, deployment wizard and its dialogs, clean and clone (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedDeployment.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedDeployment.sql')
DECLARE @root int, @deploy int, @class int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'distribution'
IF NOT EXISTS (SELECT 1 FROM SystemPage WHERE Alias = 'deploy')
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES (@root, @class, 'deploy', '/pages/distribution/deploy.aspx', 'Software Deployments', 'Deployment status by time span', '', 6, 0)
SELECT @deploy = ID FROM SystemPage WHERE Alias = 'deploy'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@deploy, @class, 'deploywizard', '/pages/distribution/deploywizard.aspx', 'Software Deployment', 'Deploy software to computers, users or collections', '', 1, 1),
(@deploy, @class, 'importresources', '/pages/distribution/importresources.aspx', 'Import resources', 'Import computer names from a file into the deployment list', '', 2, 1),
(@deploy, @class, 'importresourcesdialog', '/dialogs/importresources.aspx', 'Import resources', 'Import computer names from a file', '', 3, 1),
(@deploy, @class, 'assignmetadata', '/pages/distribution/assignmetadata.aspx', 'Package Variables', 'Set package variables for the target computers', '', 4, 1),
(@deploy, @class, 'clean', '/pages/distribution/clean.aspx', 'Clear Collection Membership', 'Remove all software from a computer', '', 5, 1),
(@deploy, @class, 'clone', '/pages/distribution/clone.aspx', 'Clone Computer', 'Copy the software of one computer onto another', '', 6, 1)
END
