/*
 * Drives the portal's task sequence pages over HTTP through Browser and checks the results in two
 * databases: the site database at Site, where the pages write packages and sequences, and the
 * installed portal's database, read through Db. CreateCustom and CreateSoftware run a wizard to
 * its finish postback, then poll the portal's Software table through Registered until the new row
 * appears, so later steps have an ID to act on. Steps pulls step and group names out of the stored
 * sequence XML, so a test can compare their order. Test names carry DateTime.Now.Ticks, so rows
 * left behind by earlier runs never match a new test's Single lookups.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Task sequences through the installed portal: the list, the custom, software and OSD wizards, editing
    /// the software steps, viewing the steps and deleting. The pages write SMS_TaskSequencePackage and its sequence
    /// through the ConfigMgr stand-in and register each task sequence in the portal's Software table, which otherwise
    /// the Caching Service's sync fills; its software sync runs first, for the site's 7-Zip (PS100001), Notepad++
    /// (PS100002) and task sequence Deploy Windows 10 (PS100006).
    /// </summary>
    public class TaskSequenceTests
    {
        /// <summary>The names the software sync gives the site's 7-Zip and Notepad++ packages.</summary>
        const string SevenZip = "Igor Pavlov 7-Zip 19.00 English", Notepad = "Notepad++ Team Notepad++ 8.1 English";
        /// <summary>
        /// Connection to the site database, which the tests query directly to see what the pages
        /// stored there.
        /// </summary>
        const string Site = "Data Source=127.0.0.1;Initial Catalog=CM_PS1;User ID=sa;Password=";
        const string List = "Pages/TaskSequence/TaskSequence.aspx";
        /// <summary>
        /// Postback target of the wizard control; Post takes it as "target|argument", so Wizard +
        /// "|finish" presses the wizard's finish button.
        /// </summary>
        const string Wizard = "ctl00$Content$RadWizardTSWizard";
        /// <summary>
        /// Prefix of the wizard's form field names; a field name is this plus the control's own
        /// name.
        /// </summary>
        const string Field = "ctl00$Content$RadWizardTSWizard$";

        /// <summary>
        /// A static constructor runs once, before the first test of this class touches it.
        /// </summary>
        static TaskSequenceTests()
        {
            // The wizards list software from the portal's Software table and the tests look
            // packages up there, so that table is synced before anything else runs.
            Browser.Sync("Software");
        }

        static System.Collections.Generic.List<object[]> Db(string sql, params object[] args) { return PortalDatabase.Sql(Browser.InstalledDb, sql, args); }

        /// <summary>
        /// Single throws when no package or several packages have the name, which is one reason
        /// every test builds a unique name.
        /// </summary>
        static string Sequence(string name) { return (string)PortalDatabase.Sql(Site, "SELECT Sequence FROM SMS_TaskSequencePackage WHERE Name = @p0", name).Single()[0]; }

        /// <summary>The step names of a sequence, in order.</summary>
        static string[] Steps(string sequence) { return Regex.Matches(sequence, "<(?:step|group) [^>]*name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray(); }

        /// <summary>The name of the form field ending with the suffix in the innermost table row that shows the text.</summary>
        static string Row(string page, string rowText, string suffix)
        {
            // Singleline lets a row span lines, and the lazy match ends at the first </tr>.
            foreach (Match row in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
                if (row.Value.Contains(rowText) && !row.Groups[1].Value.Contains("<tr"))
                {
                    // Takes either a field's name attribute or the target of a __doPostBack link,
                    // whose quotes are HTML-encoded as &#39;. The captured name stops at a quote
                    // or an ampersand and must end with the suffix, so "RadButtonAdd" returns the
                    // full name of the Add button in that row.
                    Match m = Regex.Match(row.Value, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*" + Regex.Escape(suffix) + ")[\"&]");
                    if (m.Success) return m.Groups[1].Value;
                }
            // null when no row shows the text or no such field is in it.
            return null;
        }

        /// <summary>The portal's Software row of a task sequence (ID, PackageID) once the wizard saved its owner.</summary>
        static object[] Registered(string name)
        {
            // Polls up to 120 times, 500 ms apart, so about a minute, because the wizard's page
            // can answer before its Software row has an owner.
            for (int i = 0; i < 120; i++)
            {
                // PackageTypeID 2 is the type ViewTellsWhenTheSoftwareIsNoTaskSequence treats as a
                // task sequence. A row with an empty Owner is not taken.
                var row = Db("SELECT ID, PackageID FROM Software WHERE Name = @p0 AND PackageTypeID = 2 AND Owner <> ''", name).FirstOrDefault();
                if (row != null) return row;
                Thread.Sleep(500);
            }
            throw new TimeoutException(name + " was not registered in the portal.");
        }

        /// <summary>
        /// Returns the site PackageID (column 1 of Registered), while CreateSoftware returns the
        /// portal's Software ID (column 0).
        /// </summary>
        static string CreateCustom(Browser browser, string name)
        {
            const string url = "Pages/TaskSequence/TSWizard.aspx";
            string page = browser.Get(url);
            // A single finish postback carries name, description and boot image. Browser.Option
            // reads the combo option's value for the label from the page just fetched.
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name, Field + "RadTextBoxDescription", "Custom " + name,
                Field + "RadComboBoxBootImage", Browser.Option(page, "RadComboBoxBootImage", "Boot image (x64)"));
            // Success shows as the dialog's close call, RadClose() here and RadClose('true') for
            // the other wizards.
            Assert.Contains("RadClose();", page);
            return (string)Registered(name)[1];
        }

        /// <summary>Creates a software task sequence with 7-Zip, then Notepad++; returns its portal ID.</summary>
        static int CreateSoftware(Browser browser, string name)
        {
            const string url = "Pages/TaskSequence/TSSoftwareWizard.aspx";
            string page = browser.Get(url);
            // Each Add is its own postback on the page the last one returned, because Row reads
            // the button's name from the current page. The order of the two Adds becomes the order
            // of the steps.
            page = browser.Post(url, page, Row(page, SevenZip, "RadButtonAdd"));
            page = browser.Post(url, page, Row(page, Notepad, "RadButtonAdd"));
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name, Field + "RadTextBoxDescription", "Software " + name);
            Assert.Contains("RadClose('true');", page);
            return (int)Registered(name)[0];
        }

        [Fact]
        public void ListShowsTheTaskSequencesOfThePortalThatConfigMgrHas()
        {
            string page = Browser.Text(Browser.Installed().Get(List));
            Assert.Contains("Deploy Windows 10", page);
            Assert.Contains("PS100006", page);
            Assert.Contains("New OSD Task Sequence", page);
            // A plain software package is in the Software table but must not appear in the task
            // sequence list.
            Assert.DoesNotContain(SevenZip, page);
        }

        [Fact]
        public void CustomWizardCreatesAnEmptyTaskSequenceWithItsBootImage()
        {
            string name = "TS Custom " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            string id = CreateCustom(browser, name);
            var package = PortalDatabase.Sql(Site, "SELECT PackageType, BootImageID, Category, Description FROM SMS_TaskSequencePackage WHERE PackageID = @p0", id).Single();
            // Values are compared in SELECT order: package type 4, boot image PS100004, category
            // and description.
            Assert.Equal(new object[] { 4, "PS100004", "TS Packages", "Custom " + name }, package);
            // Packages and collections take their IDs from one series: the new one follows every collection's.
            Assert.True(string.CompareOrdinal(id, (string)PortalDatabase.Sql(Site, "SELECT MAX(CollectionID) FROM SMS_Collection WHERE CollectionID LIKE 'PS1%'").Single()[0]) > 0);
            // The custom wizard stores a sequence without any step or group.
            Assert.Empty(Steps(Sequence(name)));
            Assert.Equal(new object[] { "Boot image (x64)", "Custom " + name }, Db("SELECT BootImage, Description FROM Software WHERE PackageID = @p0", id).Single());
            // Refreshed, then filtered to its package ID, as the list pages through many task sequences.
            string list = browser.Post(List, browser.Get(List), "ctl00$Content$RadToolBarTaskSequences|click:2");
            // Field prefix of the grid's filter row. Posting the filter button with the text box
            // set to the package ID narrows the list to one package.
            const string filter = "ctl00$Content$RadGridDefault$ctl00$ctl00$f$";
            Assert.Contains(name, Browser.Text(browser.Post(List, list, filter + "Filter_PackageID", filter + "FilterTextBox_PackageID", id)));
        }

        [Fact]
        public void SoftwareWizardCreatesATaskSequenceThatInstallsTheSoftwareInOrder()
        {
            string name = "TS Software " + DateTime.Now.Ticks;
            CreateSoftware(Browser.Installed(), name);
            // SevenZip was added first, so its step comes first.
            Assert.Equal(new[] { SevenZip, Notepad }, Steps(Sequence(name)));
            // The second step installs package PS100002 with its "Install" program.
            Assert.Contains("<variable property=\"PackageID\">PS100002</variable><variable property=\"ProgramName\">Install</variable>", Sequence(name));
            Assert.Equal("Software Task Sequences", Db("SELECT TaskSequenceCategory FROM Software WHERE Name = @p0", name).Single()[0]);
        }

        [Fact]
        public void OsdWizardCreatesATaskSequenceThatAppliesTheImageAndInstallsTheSoftware()
        {
            string name = "TS OSD " + DateTime.Now.Ticks;
            const string url = "Pages/TaskSequence/TSOSDWizard.aspx";
            var browser = Browser.Installed();
            string page = browser.Get(url);
            // Choosing the image posts back with an empty argument ("target|"), and the returned
            // page then lists the images in that package, checked next.
            page = browser.Post(url, page, Field + "RadComboBoxImagePackages|", Field + "RadComboBoxImagePackages", Browser.Option(page, "RadComboBoxImagePackages", "Windows 10 Enterprise x64 21H2 English"));
            Assert.Contains("1 - Windows 10 Enterprise", page);
            page = browser.Post(url, page, Row(page, Notepad, "RadButtonAdd"));
            // The finish postback has to carry the organization fields and the client package,
            // which OsdWizardChecksTheWindowsAndClientSettingsBeforeCreating shows are required.
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name, Field + "RadTextBoxOrganizationUserName", "IT",
                Field + "RadTextBoxOrganization", "Garne", Field + "RadComboBoxClientPackage", Browser.Option(page, "RadComboBoxClientPackage", "Configuration Manager Client Package"));
            Assert.Contains("RadClose('true');", page);

            Registered(name);
            string sequence = Sequence(name);
            // The wizard's fixed OSD steps come first, and the added software comes last as
            // "Install " plus its name.
            Assert.Equal(new[] { "Install Operating System", "Restart in Windows PE", "Partition Disk 0 - BIOS", "Partition Disk 0 - UEFI", "Apply Operating System", "Apply Windows Settings",
                "Apply Network Settings", "Apply Device Drivers", "Setup Operating System", "Setup Windows and Configuration Manager", "Install " + Notepad }, Steps(sequence));
            Assert.Contains("<variable property=\"ImagePackageID\">PS100005</variable>", sequence);
            Assert.Contains("<variable property=\"RegisteredOrgName\">Garne</variable>", sequence);
            Assert.Equal(new object[] { "PS100004", "OSD Task Sequences" }, PortalDatabase.Sql(Site, "SELECT BootImageID, Category FROM SMS_TaskSequencePackage WHERE Name = @p0", name).Single());
            // Counts the new sequence's reference rows whose RefPackageID is one of these three
            // IDs; exactly 3 are expected.
            Assert.Equal(3, PortalDatabase.Sql(Site, "SELECT COUNT(*) FROM SMS_TaskSequencePackageReference r JOIN SMS_TaskSequencePackage p ON p.PackageID = r.PackageID WHERE p.Name = @p0 AND r.RefPackageID IN ('PS100002', 'PS100003', 'PS100005')", name).Single()[0]);
        }

        [Fact]
        public void EditRemovesAddsAndReordersTheSoftwareSteps()
        {
            string name = "TS Edit " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            int id = CreateSoftware(browser, name);
            string packageId = (string)Db("SELECT PackageID FROM Software WHERE ID = @p0", id).Single()[0];
            // The wizard read the session's software list before the task sequence was there; closing it refreshes the list.
            string list = browser.Post(List, browser.Get(List), "ctl00$Content$RadToolBarTaskSequences|click:2");
            // With the package ID in the hidden selection field, the menu's edit item answers with
            // a script that opens TS_Manage.aspx for the portal ID.
            Assert.Contains("'/Pages/TaskSequence/TS_Manage.aspx?ID=" + id + "'", browser.Post(List, list, "$$RadMenuTS_edit|true", "ctl00$Content$HiddenFieldSelectedPackageID", packageId));

            string url = "Pages/TaskSequence/TS_Manage.aspx?ID=" + id;
            string page = browser.Get(url);
            // The row's postback ending in ctl03, with an empty argument, removes SevenZip from
            // the pending list, leaving only Notepad.
            page = browser.Post(url, page, Row(page, SevenZip, "ctl03") + "|");
            // Adding SevenZip back puts it last, at index 1: Notepad, SevenZip.
            page = browser.Post(url, page, Row(page, SevenZip, "RadButtonAdd"));
            // Move up on the selected index 1 swaps it with Notepad. That gives SevenZip, Notepad
            // again, the same order the saved sequence must have.
            page = browser.Post(url, page, "ctl00$Content$BtnMoveUp", "ctl00$Content$grdPendingOrders$sel", "1");
            page = browser.Post(url, page, "ctl00$Content$RadBtnSave");
            Assert.Contains("RadClose();", page);
            Assert.Equal(new[] { SevenZip, Notepad }, Steps(Sequence(name)));

            page = browser.Get(url);
            // A fresh GET starts the second edit from the saved list, and removing Notepad leaves
            // only SevenZip.
            page = browser.Post(url, page, Row(page, Notepad, "ctl03") + "|");
            browser.Post(url, page, "ctl00$Content$RadBtnSave");
            Assert.Equal(new[] { SevenZip }, Steps(Sequence(name)));
        }

        [Fact]
        public void ViewShowsTheStepsOfATaskSequenceAndTheClickedStep()
        {
            var browser = Browser.Installed();
            // MIN(ID) picks a single ID when several Software rows share PS100006; Single always
            // works here because the aggregate returns one row.
            int id = (int)Db("SELECT MIN(ID) FROM Software WHERE PackageID = 'PS100006'").Single()[0];
            // For PS100006 the edit item opens the read-only view page TaskSequence_AddEdit.aspx,
            // not TS_Manage.aspx.
            Assert.Contains("'/Pages/TaskSequence/TaskSequence_AddEdit.aspx?ID=" + id + "'", browser.Post(List, browser.Get(List), "$$RadMenuTS_edit|true", "ctl00$Content$HiddenFieldSelectedPackageID", "PS100006"));

            string url = "Pages/TaskSequence/TaskSequence_AddEdit.aspx?ID=" + id;
            string page = browser.Get(url);
            Assert.Contains("Setup Windows and ConfigMgr", Browser.Text(page));
            Assert.Contains("Type ApplyOperatingSystemAction Name Apply Operating System", Browser.Text(page));
            // Clicking tree node index 2 posts back, and the page then shows the type and name of
            // that step.
            page = browser.Post(url, page, "ctl00$Content$RadTreeViewTSSteps|click:2");
            Assert.Contains("Type InstallSoftwareAction Name Install 7-Zip", Browser.Text(page));
        }

        [Fact]
        public void DeleteRemovesTheTaskSequenceFromConfigMgrAndThePortal()
        {
            string name = "TS Delete " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            string id = CreateCustom(browser, name);
            // The delete postback carries the selected ID and the list of checked IDs, which here
            // is the same single ID.
            string page = browser.Post(List, browser.Get(List), "$$RadMenuTS_delete|true", "ctl00$Content$HiddenFieldSelectedPackageID", id, "ctl00$Content$HiddenFieldSelectedPackageIDs", id);
            Assert.DoesNotContain(name, Browser.Text(page));
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_TaskSequencePackage WHERE PackageID = @p0", id));
            Assert.Empty(Db("SELECT 1 FROM Software WHERE PackageID = @p0", id));
        }

        [Fact]
        public void CheckedTaskSequencesAreDeletedTogether()
        {
            string first = "TS Both " + DateTime.Now.Ticks, second = first + " 2";
            var browser = Browser.Installed();
            string a = CreateCustom(browser, first), b = CreateCustom(browser, second);
            // Two IDs, comma-separated, are checked while only b is selected. All checked packages
            // go, as the count in the message shows.
            string page = browser.Post(List, browser.Get(List), "$$RadMenuTS_delete|true", "ctl00$Content$HiddenFieldSelectedPackageID", b, "ctl00$Content$HiddenFieldSelectedPackageIDs", a + "," + b);
            Assert.Contains("Deleted 2 Task Sequence Packages.", page);
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_TaskSequencePackage WHERE PackageID IN (@p0, @p1)", a, b));
            Assert.Empty(Db("SELECT 1 FROM Software WHERE PackageID IN (@p0, @p1)", a, b));
            // Each is deleted once: a second delete would log that it found the task sequence no more.
            Assert.Empty(Db("SELECT Message FROM EventLog WHERE Message LIKE 'Failed to delete TaskSequence!%' AND (Message LIKE @p0 OR Message LIKE @p1)", "%" + a + "%", "%" + b + "%"));
        }

        [Fact]
        public void CustomWizardWantsANameNoOtherSoftwareHas()
        {
            const string url = "Pages/TaskSequence/TSWizard.aspx";
            var browser = Browser.Installed();
            // A name of a single space counts as no name.
            string page = browser.Post(url, browser.Get(url), Wizard + "|finish", Field + "RadTextBoxTSName", " ");
            Assert.Contains("You need to provide a name for the Task Sequence package.", page);
            // The name of an existing software package is refused as well, even though that
            // package is no task sequence.
            page = browser.Post(url, browser.Get(url), Wizard + "|finish", Field + "RadTextBoxTSName", Notepad);
            Assert.Contains("A software package with that name already exists.", page);
            // Neither refused name produced a package in the site database.
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_TaskSequencePackage WHERE Name IN (' ', @p0)", Notepad));
        }

        [Fact]
        public void OsdWizardChecksTheWindowsAndClientSettingsBeforeCreating()
        {
            string name = "TS OSD Check " + DateTime.Now.Ticks;
            const string url = "Pages/TaskSequence/TSOSDWizard.aspx";
            var browser = Browser.Installed();
            string page = browser.Get(url);
            // Each finish below posts the page the previous postback returned, so earlier choices
            // stay in the form. The errors show up one at a time: image, then user name, then
            // client package.
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name);
            Assert.Contains("Please select a Windows installation Image package.", page);
            page = browser.Post(url, page, Field + "RadComboBoxImagePackages|", Field + "RadComboBoxImagePackages", Browser.Option(page, "RadComboBoxImagePackages", "Windows 10 Enterprise x64 21H2 English"));
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name);
            Assert.Contains("Please specify a Windows User Name.", page);
            page = browser.Post(url, page, Wizard + "|finish", Field + "RadTextBoxTSName", name, Field + "RadTextBoxOrganizationUserName", "IT", Field + "RadTextBoxOrganization", "Garne");
            Assert.Contains("Please select a Configuration Manager client package.", page);
            // Even after three finish postbacks, nothing was created.
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_TaskSequencePackage WHERE Name = @p0", name));
        }

        [Fact]
        public void NewMenuOpensTheSoftwareAndOsdWizards()
        {
            var browser = Browser.Installed();
            // Each action opens its wizard, and the page then posts back to its bare path, so that a postback opens none.
            foreach (var wizard in new[] { new[] { "create-software-task-sequence", "'/Pages/TaskSequence/TSSoftwareWizard.aspx','New Software Task Sequence','1200px','650px'" },
                new[] { "create-osd-task-sequence", "'/Pages/TaskSequence/TSOSDWizard.aspx','New OSD Task Sequence','1200px','650px'" } })
            {
                // The action query string on the dashboard picks which wizard the page opens.
                string page = browser.Get("Pages/Dashboard/Index.aspx?action=" + wizard[0]);
                Assert.Contains(wizard[1], page);
                Assert.Contains("action=\"/Pages/Dashboard/Index.aspx\"", page);
            }
        }

        [Fact]
        public void ViewTellsWhenTheSoftwareIsNoTaskSequence()
        {
            var browser = Browser.Installed();
            // PS100001 is plain software and PS100006 a task sequence, so the loop checks both
            // branches of the view page.
            foreach (string package in new[] { "PS100001", "PS100006" })
            {
                // Reads the lowest-ID Software row for the package, the same one whose view page
                // is opened.
                object[] item = Db("SELECT ID, Name, PackageTypeID FROM Software WHERE ID = (SELECT MIN(ID) FROM Software WHERE PackageID = @p0)", package).Single();
                string page = Browser.Text(browser.Get("Pages/TaskSequence/TaskSequence_AddEdit.aspx?ID=" + item[0]));
                bool sequence = Convert.ToInt32(item[2]) == 2;
                // Exactly one of the two messages appears: the refusal for plain software, the
                // step view heading for a task sequence.
                Assert.Equal(!sequence, page.Contains("The software package '" + item[1] + "' is not a Task Sequence."));
                Assert.Equal(sequence, page.Contains("View Task Sequence steps - " + item[1]));
            }
        }
    }
}
