/*
 * Drives the installed portal through the Browser helper: each test gets or posts a page, then
 * checks the HTML and reads back the rows that the action wrote, either through Db for the portal
 * database or through the Site connection for the site database. The private helpers pull postback
 * targets, generated input names and table-row inputs out of raw HTML with regular expressions, so
 * a test can post to a control without knowing its generated name in advance. Schedules, reports,
 * log entries and groups get unique names from DateTime.Now.Ticks or fixed item IDs, and the tests
 * remove their own rows, so runs can repeat on the same databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Maintenance windows on the collections of the console folder "Maintenance Windows", reports of the report
    /// catalog linked to the portal, the portal event log and the permissions of security groups on classes,
    /// instances and pages, through the installed portal. The collections MW Servers Sunday Night (PS100008, with
    /// SRV001) and MW Workstations Wednesday (PS100009, with PC001) and the report catalog are the stand-ins' seed data.
    /// </summary>
    public class OperationsTests
    {
        /// <summary>
        /// Connection to the site database CM_PS1 on the loopback address; the maintenance window
        /// and collection membership checks query it directly.
        /// </summary>
        const string Site = "Data Source=127.0.0.1;Initial Catalog=CM_PS1;User ID=sa;Password=";
        /// <summary>
        /// Page of the console folder tree; Tree is the full generated name of its tree control,
        /// used both as postback target and to find node scripts.
        /// </summary>
        const string Collection = "Pages/ServiceWindow/collection.aspx";
        const string Tree = "ctl00$Content$RadTreeView1";

        static List<object[]> Db(string sql, params object[] args) { return PortalDatabase.Sql(Browser.InstalledDb, sql, args); }

        /// <summary>
        /// Returns the first name attribute whose value ends with the suffix, so a control can be
        /// found whatever prefix the page generates for it; with no match the group value is an
        /// empty string.
        /// </summary>
        static string Name(string page, string suffix)
        {
            return Regex.Match(page, "name=\"([^\"]*" + Regex.Escape(suffix) + ")\"").Groups[1].Value;
        }

        /// <summary>The input of the table row showing the text whose name ends with the suffix: its name and value.</summary>
        static string[] RowInput(string page, string rowText, string suffix)
        {
            // The lazy pattern ends at the first closing tag, so a match that starts at an outer
            // row of a nested table runs into an inner row; such spans contain "<tr" in their body
            // and are skipped, leaving only innermost rows.
            foreach (Match row in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
                if (row.Value.Contains(">" + rowText + "<") && !row.Groups[1].Value.Contains("<tr"))
                {
                    // The row text must stand alone between ">" and "<", so "PC002" does not match
                    // a cell holding "PC0021"; within the row only the first input whose name ends
                    // with the suffix is taken.
                    Match m = Regex.Match(row.Value, "<input[^>]*name=\"([^\"]*" + Regex.Escape(suffix) + ")\"[^>]*>");
                    // The value is an empty string when the input has no value attribute.
                    if (m.Success) return new[] { m.Groups[1].Value, Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value };
                }
            // Callers index the result directly, so a missing row shows up as a
            // NullReferenceException in the test.
            return null;
        }

        /// <summary>The postback that clicks the tree node showing the text.</summary>
        static string Node(string page, string tree, string text)
        {
            // Finds the click script that the tree renders for a node, with an optional icon
            // before the node text, and takes its "click:" argument made of digits and
            // underscores.
            Match m = Regex.Match(page, Regex.Escape(tree) + "&#39;,&#39;(click:[0-9_]+)&#39;\\)[^>]*>(?:<img[^>]*>)?" + Regex.Escape(text) + "<");
            // Joins control and argument with a bar, the form every Post call in this file takes
            // as its third argument; when the node is not found the argument is empty and the
            // result is just "tree|".
            return tree + "|" + m.Groups[1].Value;
        }

        static string ScheduleWindow(string name)
        {
            // Windows are looked up by name; the tests make names unique with ticks, because
            // Single would throw if two rows shared one.
            var row = PortalDatabase.Sql(Site, "SELECT Description FROM SMS_CollectionSettings_ServiceWindows WHERE Name = @p0", name);
            return row.Count == 0 ? null : (string)row.Single()[0];
        }

        [Fact]
        public void MaintenanceWindowIsCreatedOnACollectionAndChanged()
        {
            // Ticks give each run a new window name, so ScheduleWindow finds only this run's row.
            string name = "Window " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            string page = browser.Get(Collection);
            Assert.Contains("MW Servers Sunday Night", Browser.Text(page));
            // Selecting the collection node first is what makes the tree render the context menu
            // whose "Maintenance Windows" entry is posted next.
            page = browser.Post(Collection, page, Node(page, Tree, "MW Workstations Wednesday"));
            string menu = Regex.Match(page, Regex.Escape(Tree) + "&#39;,&#39;(menu:[0-9_.:]+)&#39;\\)\">Maintenance Windows<").Groups[1].Value;
            page = browser.Post(Collection, page, Tree + "|" + menu);
            Assert.Contains("schedule.aspx?collectionId=PS100009", page);

            // The page is opened directly for PS100009, the collection the menu link pointed to.
            const string url = "Pages/ServiceWindow/Schedule.aspx?collectionId=PS100009";
            page = browser.Get(url);
            // 2027-01-06 is a Wednesday; 20:00 to 23:00 every 2 weeks is expected to be stored
            // with ServiceWindowType 1 and the description checked below.
            page = browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$TbName", name, "ctl00$Content$DatePickerEffectiveDate", "2027-01-06",
                "ctl00$Content$RadTimePickerStart", "20:00", "ctl00$Content$RadTimePickerEnd", "23:00", "ctl00$Content$RadioListReccurrence", "weekly",
                "ctl00$Content$RbWeeklyWeekdays", "Wednesday", "ctl00$Content$TbWeeklyRecurEvery", "2");
            Assert.Contains("Schedule was created.", page);
            Assert.StartsWith("Occurs every 2 weeks(s) on Wednesday effective", ScheduleWindow(name));
            Assert.Single(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_CollectionSettings_ServiceWindows WHERE Name = @p0 AND CollectionID = 'PS100009' AND ServiceWindowType = 1", name));

            // The window combo lists windows by description, with the effective date in
            // month/day/year form, so the option is found by that text and its value posted as the
            // selection.
            string item = Regex.Match(page, "<option value=\"(\\d+)\">\\s*Occurs every 2 weeks\\(s\\) on Wednesday effective 1/6/2027").Groups[1].Value;
            // Selecting the option reloads the form with the stored window: its name and the 3
            // hour span from 20:00 to 23:00.
            page = browser.Post(url, page, "ctl00$Content$CbWindows|", "ctl00$Content$CbWindows", item);
            Assert.Contains("value=\"" + name + "\"", page);
            Assert.Contains("3 Hour(s) 0 minute(s)", page);
            // Posting OK while a window is loaded updates that window rather than creating a new
            // one, so the same name now carries the 3 day description.
            page = browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadioListReccurrence", "custom", "ctl00$Content$TbDailyRecurEvery", "3");
            Assert.Contains("Schedule was updated.", page);
            Assert.StartsWith("Occurs every 3 day(s) effective", ScheduleWindow(name));
        }

        [Fact]
        public void MaintenanceWindowShorterThanAnHourKeepsItsMinutes()
        {
            string name = "Window " + DateTime.Now.Ticks;
            // The option below is found by this description alone, so windows left with it by
            // earlier runs are deleted first; otherwise Regex.Match could pick an older one.
            const string description = "Occurs every 5 weeks(s) on Wednesday effective 2/3/2027";
            PortalDatabase.Sql(Site, "DELETE FROM SMS_CollectionSettings_ServiceWindows WHERE Description LIKE @p0", description + "%");
            var browser = Browser.Installed();
            const string url = "Pages/ServiceWindow/Schedule.aspx?collectionId=PS100009";
            string page = browser.Get(url);
            page = browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$TbName", name, "ctl00$Content$DatePickerEffectiveDate", "2027-02-03",
                "ctl00$Content$RadTimePickerStart", "20:00", "ctl00$Content$RadTimePickerEnd", "20:45", "ctl00$Content$RadioListReccurrence", "weekly",
                "ctl00$Content$RbWeeklyWeekdays", "Wednesday", "ctl00$Content$TbWeeklyRecurEvery", "5");
            Assert.Contains("Schedule was created.", page);
            string item = Regex.Match(page, "<option value=\"(\\d+)\">\\s*" + Regex.Escape(description)).Groups[1].Value;
            page = browser.Post(url, page, "ctl00$Content$CbWindows|", "ctl00$Content$CbWindows", item);
            Assert.Contains("value=\"" + name + "\"", page);
            // 20:00 to 20:45 is under an hour, so the hour part reads 0 and the 45 minutes stay.
            Assert.Contains("0 Hour(s) 45 minute(s)", page);
            // Cleanup runs only when every assertion has passed; a failed run leaves its window,
            // which the delete by description above clears next time.
            PortalDatabase.Sql(Site, "DELETE FROM SMS_CollectionSettings_ServiceWindows WHERE Name = @p0", name);
        }

        [Fact]
        public void MonthlyWindowOnTheFirstTuesdayIsStoredForTheFirstWeek()
        {
            string name = "Window " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            const string url = "Pages/ServiceWindow/Schedule.aspx?collectionId=PS100009";
            string page = browser.Get(url);
            // The week and weekday combos post their item's index: First and Tuesday.
            page = browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$TbName", name, "ctl00$Content$DatePickerEffectiveDate", "2027-01-05",
                "ctl00$Content$RadTimePickerStart", "20:00", "ctl00$Content$RadTimePickerEnd", "23:00", "ctl00$Content$RadioListReccurrence", "monthly",
                "ctl00$Content$Monthly", "RbMonthlyWeekdays", "ctl00$Content$CbMonthlyWeekIndex", "0", "ctl00$Content$CbMonthlyWeekDays", "2", "ctl00$Content$TbMonthly", "1");
            Assert.Contains("Schedule was created.", page);
            Assert.StartsWith("Occurs the First Tuesday of every 1 month(s) effective", ScheduleWindow(name));
            // The site numbers the week order from Last = 0, so the first week is stored as 1 (bits 8-10 of the token's low word).
            string token = (string)PortalDatabase.Sql(Site, "SELECT ServiceWindowSchedules FROM SMS_CollectionSettings_ServiceWindows WHERE Name = @p0", name).Single()[0];
            // Substring(8, 8) reads hex digits 9 to 16 as one 32-bit number; shifting right by 8
            // and masking with 7 keeps three bits, so a value of 0x00000100 would yield 1.
            Assert.Equal(1u, (Convert.ToUInt32(token.Substring(8, 8), 16) >> 8) & 7);
            PortalDatabase.Sql(Site, "DELETE FROM SMS_CollectionSettings_ServiceWindows WHERE Name = @p0", name);
        }

        [Fact]
        public void ComputerIsAddedToAMaintenanceWindowCollectionAndRemoved()
        {
            var browser = Browser.Installed();
            string page = browser.Get(Collection);
            page = browser.Post(Collection, page, Node(page, Tree, "MW Workstations Wednesday"));
            // The selection checkbox of PC002's row in the grid of computers not yet in the
            // collection, posted with its own value as if ticked.
            string[] box = RowInput(page, "PC002", "RadDataGridAvailableComputers$sel");
            // click:0 is the first button of the toolbar under the available computers grid, the
            // one that adds the ticked rows.
            page = browser.Post(Collection, page, "ctl00$Content$RadToolBar2|click:0", box[0], box[1]);
            Assert.Contains("All resources was successfully added.", page);
            // 16777223 is the resource ID the site database holds for PC002; membership shows in
            // the full membership table.
            Assert.Single(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_FullCollectionMembership WHERE CollectionID = 'PS100009' AND ResourceID = 16777223"));

            box = RowInput(page, "PC002", "RadDataGridLinkedComputers$sel");
            // The first button of the toolbar under the linked computers grid removes the ticked
            // rows; the check then looks at the direct rule table, where the add left its rule.
            page = browser.Post(Collection, page, "ctl00$Content$RadToolBar6|click:0", box[0], box[1]);
            Assert.Contains("All resources was successfully removed.", page);
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_CollectionRuleDirect WHERE CollectionID = 'PS100009' AND ResourceID = 16777223"));
            // Only the text after the linked computers heading is searched, since PC002 is again
            // listed among the available computers; if the heading were missing, IndexOf would
            // give -1 and Substring would throw.
            Assert.DoesNotContain("PC002", Browser.Text(page).Substring(Browser.Text(page).IndexOf("Computers in the collection")));
        }

        [Fact]
        public void ScheduleWithoutANameIsRefusedAndThePickerMarksTheCollectionsOfAComputer()
        {
            var browser = Browser.Installed();
            const string url = "Pages/ServiceWindow/Schedule.aspx?collectionId=PS100008";
            string page = browser.Get(url);
            Assert.Contains("Occurs every 1 weeks(s) on Sunday effective", page);
            // Counts the collection's windows before the refused post, so the test can show that
            // nothing was written.
            int before = PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_CollectionSettings_ServiceWindows WHERE CollectionID = 'PS100008'").Count;
            // TbName is left out of the post, which the page answers with its validation message
            // instead of a new window.
            page = browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$DatePickerEffectiveDate", "2027-01-03", "ctl00$Content$RadTimePickerStart", "01:00");
            Assert.Contains("Enter all details", page);
            Assert.Equal(before, PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_CollectionSettings_ServiceWindows WHERE CollectionID = 'PS100008'").Count);

            // The picker marks the collections that the computer with this MAC address belongs to;
            // it is expected in MW Servers Sunday Night only.
            const string picker = "Pages/ServiceWindow/Collections.aspx?MACAddress=00:15:5D:0A:02:11";
            page = browser.Get(picker);
            Assert.Matches("value=\"[0-9_]+\" checked=\"checked\" />\\s*<a[^>]*>(<img[^>]*>)?MW Servers Sunday Night<", page);
            Assert.DoesNotMatch("checked=\"checked\" />\\s*<a[^>]*>(<img[^>]*>)?MW Workstations Wednesday<", page);
            // OK returns the picked collections as "name;ID," entries, each ending in a comma.
            page = browser.Post(picker, page, "ctl00$Content$RadButtonOK");
            Assert.Contains("value=\"MW Servers Sunday Night;PS100008,\"", page);
        }

        [Fact]
        public void ReportOfTheCatalogIsLinkedViewedAndRemoved()
        {
            // A fixed catalog item; its portal row is deleted first so the add below creates a new
            // one.
            const string itemId = "8c1a0b2d-3e4f-4a5b-9c6d-000000000006";
            Db("DELETE FROM Report WHERE ItemID = @p0", itemId);
            // The view page builds its frame from a reporting server row, so one is added when the
            // table has none.
            Db("IF NOT EXISTS (SELECT 1 FROM ReportingServer) INSERT INTO ReportingServer (ServerURL, UserName, UserPwd, AuthenticationMode) VALUES ('http://127.0.0.1/ReportServer', '', '', 'IIS')");
            var browser = Browser.Installed();
            const string add = "Pages/Reports/Report_Add.aspx";
            const string tree = "ctl00$Content$RadTreeViewSSRSReports";
            string page = browser.Get(add);
            // The tree offers the catalog's reports under its root, and no folder.
            Assert.Contains(">All Configuration Manager Reports<", page);
            Assert.DoesNotContain("Hardware - General", page);
            page = browser.Post(add, page, Node(page, tree, "Computers with a specific operating system"));
            browser.Post(add, page, "ctl00$Content$RadButtonOK");
            // The linked row carries the item's full catalog path; Single fails if the add wrote
            // none or more than one.
            int id = Convert.ToInt32(Db("SELECT ID FROM Report WHERE ItemID = @p0 AND Path = '/ConfigMgr_PS1/Hardware - General/Computers with a specific operating system'", itemId).Single()[0]);

            const string list = "Pages/Reports/List.aspx";
            page = browser.Get(list);
            Assert.Contains("Computers with a specific operating system", Browser.Text(page));
            // The run entry of the list's context menu takes the report ID from the hidden field
            // and answers with the view page address.
            string opened = browser.Post(list, page, "$$RadMenuReport_run|true", "ctl00$Content$HiddenFieldSelectedRoleID", id.ToString());
            Assert.Contains("/pages/reports/view.aspx?id=" + id, opened);
            // The view is expected to use the first reporting server by ID.
            string server = (string)Db("SELECT TOP 1 ServerURL FROM ReportingServer ORDER BY ID")[0][0];
            string view = browser.Get("Pages/Reports/View.aspx?id=" + id);
            Assert.Contains("/ConfigMgr_PS1/Hardware - General/Computers with a specific operating system", Browser.Text(view));
            // The frame address is the server URL, "?", the path with spaces as %20 and the render
            // command, with & written as &amp; in the HTML.
            Assert.Contains("<iframe src=\"" + server + "?/ConfigMgr_PS1/Hardware%20-%20General/Computers%20with%20a%20specific%20operating%20system&amp;rs:Command=Render\"", view);

            // The same hidden field carries the ID for the delete entry; the row goes and the list
            // no longer shows the report.
            page = browser.Post(list, page, "$$RadMenuReport_delete|true", "ctl00$Content$HiddenFieldSelectedRoleID", id.ToString());
            Assert.Empty(Db("SELECT 1 FROM Report WHERE ID = @p0", id));
            Assert.DoesNotContain("Computers with a specific operating system", Browser.Text(page));
        }

        [Fact]
        public void ReportLinkedTwiceIsRefused()
        {
            const string itemId = "8c1a0b2d-3e4f-4a5b-9c6d-000000000008";
            // The item is inserted when missing, so the add meets an already linked report and
            // must refuse it.
            Db("IF NOT EXISTS (SELECT 1 FROM Report WHERE ItemID = @p0) INSERT INTO Report (ItemID, Path, Name, Description, ParentItemID) VALUES (@p0, '/ConfigMgr_PS1/Software Distribution - Collections/Maintenance windows available to a specified client', 'Maintenance windows available to a specified client', '', '8c1a0b2d-3e4f-4a5b-9c6d-000000000004')", itemId);
            var browser = Browser.Installed();
            const string add = "Pages/Reports/Report_Add.aspx";
            const string tree = "ctl00$Content$RadTreeViewSSRSReports";
            string page = browser.Get(add);
            page = browser.Post(add, page, Node(page, tree, "Maintenance windows available to a specified client"));
            page = browser.Post(add, page, "ctl00$Content$RadButtonOK");
            Assert.Contains("Selected Report is already registered in database", page);
            // Still exactly one row, so the refusal wrote nothing.
            Assert.Single(Db("SELECT 1 FROM Report WHERE ItemID = @p0", itemId));
        }

        [Fact]
        public void EventLogIsSearchedAThreadShownAndOldEntriesCleanedUp()
        {
            // The tag serves as both the thread ID and the message prefix, so search and details
            // match only this run's entries.
            string tag = "Oplog" + DateTime.Now.Ticks;
            Db("INSERT INTO EventLog (LogType, ThreadFunction, ThreadID, Origin, IsService, Username, Message, Level) VALUES ('Distribution', 'DistributePackage', @p0, 'Portal', 0, 'GARNE\\alice', @p1, 'Information'), ('Distribution', 'DistributePackage', @p0, 'Portal', 0, 'GARNE\\alice', @p2, 'Information')",
                tag, tag + " started", tag + " succeeded");
            // A call to the web service's ResourceExists operation writes its own log entry naming
            // the tag's computer, which the search must find too.
            SoftwareOrderTests.Soap("ResourceExists", "ComputerName", tag + "'s PC");
            var browser = Browser.Installed();
            const string url = "Pages/Log/View.aspx";
            string page = browser.Get(url);
            // The search box's generated name is looked up, then posted both as target and as the
            // field carrying the tag.
            string search = Name(page, "RadTextBoxSearchText");
            page = browser.Post(url, page, search + "|", search, tag);
            string text = Browser.Text(page);
            Assert.Contains(tag + " started", text);
            Assert.Contains(tag + " succeeded", text);
            Assert.Contains("Checking if computer resource with name '" + tag + "'s PC' exists.", text);
            Assert.Contains("Deployment", text);
            // The results are limited to matching entries, so unrelated entries such as "logged
            // on" messages must be absent.
            Assert.DoesNotContain("logged on", text);

            string details = RowInput(page, tag + " started", "ImageButtonDetails")[0];
            // An image button submits as name.x and name.y coordinates with no event target; the
            // answer points to the details of the row's thread.
            string opened = browser.Post(url, page, "", details + ".x", "1", details + ".y", "1");
            Assert.Contains("/pages/Log/Details.aspx?threadId=" + tag, opened);
            text = Browser.Text(browser.Get("Pages/Log/Details.aspx?threadId=" + tag));
            // Details lists a thread's entries in the order they were logged.
            Assert.True(text.IndexOf(tag + " started") < text.IndexOf(tag + " succeeded"));

            // Two entries dated 2001, one Debug and one Information, both older than the cutoff
            // used below.
            Db("INSERT INTO EventLog (LogType, Username, Message, Level, CreatedDate) VALUES ('System', 'GARNE\\alice', @p0, 'Debug', '2001-05-01T10:00:00'), ('System', 'GARNE\\alice', @p1, 'Information', '2001-05-01T10:00:00')", tag + " old debug", tag + " old info");
            const string cleanup = "Pages/Log/Cleanup.aspx";
            page = browser.Get(cleanup);
            // With the debug-only box ticked, only Debug entries older than the date are removed.
            browser.Post(cleanup, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadCalendarLog", "2002-01-01", "ctl00$Content$CheckBoxDebugOnly", "on");
            // The clean up runs on its own thread, so the test polls up to 50 times 200 ms, ten
            // seconds, before asserting.
            for (int i = 0; i < 50 && Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " old debug").Count > 0; i++) Thread.Sleep(200);
            Assert.Empty(Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " old debug"));
            Assert.Single(Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " old info"));
            Assert.Contains("The clean up has begun in a seperate thread.", browser.Post(url, browser.Get(url), ""));

            page = browser.Get(cleanup);
            // Without the box every level older than the date goes; the entries inserted above
            // without CreatedDate are expected to stay.
            browser.Post(cleanup, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadCalendarLog", "2002-01-01");
            for (int i = 0; i < 50 && Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " old info").Count > 0; i++) Thread.Sleep(200);
            Assert.Empty(Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " old info"));
            Assert.Single(Db("SELECT 1 FROM EventLog WHERE Message = @p0", tag + " started"));
        }

        [Fact]
        public void SecurityGroupIsGivenClassInstanceAndPagePermissions()
        {
            // A fresh group with no roles, so the permission rows read back below belong to this
            // test only.
            string group = "Operations " + DateTime.Now.Ticks;
            Db("INSERT INTO SecurityGroup (Name, Roles) VALUES (@p0, '')", group);
            int groupId = Convert.ToInt32(Db("SELECT ID FROM SecurityGroup WHERE Name = @p0", group).Single()[0]);
            int classId = Convert.ToInt32(Db("SELECT ID FROM SystemClass WHERE Alias = 'reports'").Single()[0]);
            int pageId = Convert.ToInt32(Db("SELECT ID FROM SystemPage WHERE Alias = 'reports'").Single()[0]);
            try
            {
                var browser = Browser.Installed();
                string url = "Dialogs/Permissions.aspx?type=C&id=" + classId;
                string page = browser.Get(url);
                Assert.Contains("Object Name: System Class\\Reports", Browser.Text(page));
                // Ticking flags 1 and 4 for the group in the class dialog stores their sum as one
                // bit mask.
                browser.Post(url, page, "ctl00$Content$ButtonSave", RowInput(page, group, "Permission_1")[0], "on", RowInput(page, group, "Permission_4")[0], "on");
                // 1 + 4 = 5.
                Assert.Equal(5, Db("SELECT Permissions FROM SecurityClassPermission WHERE FK_SystemClassID = @p0 AND FK_SecurityGroupID = @p1", classId, groupId).Single()[0]);
                page = browser.Get(url);
                Assert.Contains("name=\"" + RowInput(page, group, "Permission_4")[0] + "\" checked=\"checked\"", page);
                // Unticking every flag deletes the group's row instead of storing 0.
                browser.Post(url, page, "ctl00$Content$ButtonSave", RowInput(page, group, "Permission_1")[0], "", RowInput(page, group, "Permission_4")[0], "");
                Assert.Empty(Db("SELECT 1 FROM SecurityClassPermission WHERE FK_SecurityGroupID = @p0", groupId));

                url = "Dialogs/Permissions.aspx?type=I&id=" + classId + "&key=" + groupId;
                page = browser.Get(url);
                browser.Post(url, page, "ctl00$Content$ButtonSave", RowInput(page, group, "Permission_8")[0], "on");
                // In the instance dialog, flag 8 alone is stored as 8 for the instance keyed by
                // the group's ID.
                Assert.Equal(8, Db("SELECT Permissions FROM SecurityInstancePermission WHERE FK_SystemClassID = @p0 AND InstanceKey = @p1 AND FK_SecurityGroupID = @p1", classId, groupId.ToString()).Single()[0]);

                url = "Dialogs/Permissions.aspx?Type=P&ID=" + pageId;
                page = browser.Get(url);
                Assert.Contains("Object Name: System Page\\Reports", Browser.Text(page));
                // Page permissions offer no create column; flag 1 is shown as "view" in the
                // permission view.
                Assert.DoesNotContain("<th>create</th>", page);
                browser.Post(url, page, "ctl00$Content$ButtonSave", RowInput(page, group, "Permission_1")[0], "on");
                Assert.Equal(1, Db("SELECT Permissions FROM SecurityPagePermission WHERE FK_SystemPageID = @p0 AND FK_SecurityGroupID = @p1", pageId, groupId).Single()[0]);
                Assert.Contains(group + " view", Browser.Text(browser.Get("Dialogs/PermissionView.aspx?id=" + pageId)));
            }
            finally
            {
                // Runs even when an assertion fails, so no permission rows or group are left
                // behind.
                foreach (string table in new[] { "SecurityClassPermission", "SecurityInstancePermission", "SecurityPagePermission" })
                    Db("DELETE FROM " + table + " WHERE FK_SecurityGroupID = @p0", groupId);
                Db("DELETE FROM SecurityGroup WHERE ID = @p0", groupId);
            }
        }

        [Fact]
        public void PermissionFlagSumsTheCheckedFlagsAndTheServiceKeepsInstancePermissionsPerSession()
        {
            var browser = Browser.Installed();
            // The dialog starts from value 5, that is flags 1 and 4 ticked.
            const string url = "Dialogs/PermissionFlag.aspx?value=5&label=Instance";
            string page = browser.Get(url);
            // Ticking the fourth item, worth 8, makes the sum 5 + 8 = 13, shown in the text box
            // and returned on submit.
            page = browser.Post(url, page, "CheckBoxListFlags$3|", "CheckBoxListFlags$3", "8");
            Assert.Contains("value=\"13\"", Regex.Match(page, "<input[^>]*TextBoxPermissionFlag[^>]*>").Value);
            Assert.Contains("window.returnValue='13'", browser.Post(url, page, "ButtonSubmit"));

            // A client with its own empty cookie container starts a session of its own, so only
            // the items added here are listed.
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Browser.InstalledUrl) };
            Func<string, string, string> call = (method, json) =>
                client.PostAsync("Webservice/InstancePermissions.asmx/" + method, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            call("AddInstancePermissionItem", "{\"classId\":14,\"instanceKey\":7,\"permissions\":1}");
            // A second add for class 14 and key 7 leaves one entry with 9, not two entries.
            call("AddInstancePermissionItem", "{\"classId\":14,\"instanceKey\":7,\"permissions\":9}");
            call("AddInstancePermissionItem", "{\"classId\":3,\"instanceKey\":2,\"permissions\":4}");
            // The service answers in the ASP.NET AJAX form, wrapped in a "d" property; the class
            // filter leaves out the entry of class 3.
            Assert.Equal("{\"d\":[{\"ClassID\":14,\"InstanceKey\":7,\"Permissions\":9}]}", call("GetInstancePermissions", "{\"classId\":14}"));
            // Class 3 comes before class 14 although it was added after it; class 5 has no entries
            // and adds nothing.
            Assert.Equal("{\"d\":[{\"ClassID\":3,\"InstanceKey\":2,\"Permissions\":4},{\"ClassID\":14,\"InstanceKey\":7,\"Permissions\":9}]}", call("GetMultipleInstancePermissions", "{\"classIDs\":[3,14,5]}"));
        }

        [Fact]
        public void LandingPagesTakeTheirHeaderFromTheSiteMapAndTheNotificationServiceKeepsEachUsersNotifications()
        {
            var browser = Browser.Installed();
            foreach (string url in new[] { "Pages/Distribution/Default.aspx", "Pages/OSD/Default.aspx", "Pages/TaskSequence/Default.aspx", "Pages/Reports/Default.aspx", "Pages/Log/Default.aspx" })
            {
                string page = browser.Get(url);
                // Each page is reached without a redirect, so its own header is the one checked.
                Assert.EndsWith(url, browser.Landed, StringComparison.OrdinalIgnoreCase);
                // The header label shows the Title of the SystemPage row whose SysFile is the
                // lowercased path with a leading slash.
                Assert.Equal(Db("SELECT Title FROM SystemPage WHERE SysFile = @p0", "/" + url.ToLower()).Single()[0], Regex.Match(page, "LabelHeaderTitle\">([^<]*)<").Groups[1].Value);
            }
            // The dashboard's header and title come from its site map node.
            Assert.Matches("<title>\\s*Dashboard\\s*</title>", browser.Get("Pages/Dashboard/Index.aspx"));
            // HasActiveNotifications first reads a process-wide counter that a Completed without a Created (the new package
            // folder's) takes below zero, so its answer depends on other jobs; the notifications themselves are kept per user.
            string user = "notified" + DateTime.Now.Ticks, id = Guid.NewGuid().ToString();
            // Unlike the permission service, these calls share the browser's signed-in session.
            Func<string, string, string> call = (method, json) => browser.PostJson("Webservice/Notification.asmx/" + method, json);
            call("AddNotification", "{\"Id\":\"" + id + "\",\"Area\":\"Test\",\"ItemName\":\"Item\",\"State\":\"inprogress\",\"Message\":\"" + user + "\",\"UserName\":\"" + user + "\"}");
            // The notification is kept for the signed-in user, not for the user the call names.
            Assert.Contains("{\"ID\":\"" + id + "\",\"Area\":\"Test\",\"ItemName\":\"Item\",\"StateEntry\":1,\"Message\":\"" + user + "\",\"UserName\":\"GARNE\\\\alice\",", call("GetNotifications", "{\"userName\":\"GARNE\\\\alice\"}"));
            // Asked for the user named in the add, the service returns an empty list, since
            // nothing was stored under that name.
            Assert.Equal("{\"d\":[]}", call("GetNotifications", "{\"userName\":\"" + user + "\"}"));
        }
    }
}
