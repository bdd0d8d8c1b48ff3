-- Site map nodes of the software order pages (run once after dbTables.sql and dbSeed.sql, one batch)
IF NOT EXISTS (SELECT 1 FROM DatabaseHistory WHERE Name = 'dbSeedSoftwareOrder.sql')
BEGIN
INSERT INTO DatabaseHistory (Name) VALUES ('dbSeedSoftwareOrder.sql')
DECLARE @root int, @class int, @p int, @s int
SELECT @root = ID FROM SystemPage WHERE Alias = 'root'
SELECT @class = ID FROM SystemClass WHERE Alias = 'packages'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@root, @class, 'softwareorder', '/pages/software_order/order-view.aspx', 'Software Order', 'Software orders waiting for approval and the order history', '', 8, 0)
SELECT @p = ID FROM SystemPage WHERE Alias = 'softwareorder'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(@p, @class, 'softwareorderapprove', '/pages/software_order/order.aspx', 'Approve Orders', 'The pending software orders of an approver', '', 1, 0),
(@p, @class, 'softwareorderhistory', '/pages/software_order/order_history.aspx', 'Order History', 'The approved and declined software orders', '', 2, 0),
(@p, @class, 'softwareorderapprover', '/pages/software_order/approver.aspx', 'Pending Orders', 'Search the pending software orders', '', 3, 1),
(@p, @class, 'softwareorderedit', '/pages/software_order/order_edit.aspx', 'Edit Order', 'Approve or decline the lines of a software order', '', 4, 1),
(@p, @class, 'softwareorderaddapprover', '/pages/software_order/addapprover.aspx', 'Add Approver', 'Add an approver to orderable software', '', 5, 1)
SELECT @s = ID FROM SystemPage WHERE Alias = 'settingssoftwareoverview'
INSERT INTO SystemPage (ParentPageID, FK_SystemClassID, Alias, SysFile, Title, Description, Icon, SortIndex, Hidden) VALUES
(ISNULL(@s, @p), @class, 'softwareorderlinking', '/pages/software_order/linkeddepartments.aspx', 'Software Order Linking', 'Link orderable software to departments', '', 6, 1)
END
