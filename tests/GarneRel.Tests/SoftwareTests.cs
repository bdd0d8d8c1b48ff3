/*
 * Drives the installed portal over HTTP through Browser, posting WebForms postbacks whose event
 * targets and field names are read from the returned HTML with regular expressions. Each outcome
 * is checked in the rendered text and also directly in the portal database, the ConfigMgr site
 * database and, in one test, an MDT database. Most tests start with NewPackage, which creates a
 * package through the product's own Package class and runs the software sync so the package gets a
 * portal row. Browser.Post takes the page it posts from, an event target and name/value pairs, so
 * calls are chained from one response to the next. Names carry a tick-based suffix so runs do not
 * collide on names that must be unique.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Browsing and maintaining software through the installed portal: the software list, the software
    /// properties with their categories, package variables and software order settings, the content status of a
    /// package on the distribution points, distributing content, and deleting software. The list reads the portal's
    /// Software table, which the Caching Service's software sync fills from the site database (Browser.Sync).
    /// </summary>
    public class SoftwareTests
    {
        /// <summary>
        /// Prefix of the names the pages give controls inside the Content placeholder; field names
        /// and event targets are built from it, e.g. Content + "RadButtonSave" gives
        /// ctl00$Content$RadButtonSave.
        /// </summary>
        private const string Content = "ctl00$Content$";

        /// <summary>The test settings are read before the product's Package class first starts System.Web's configuration.</summary>
        static SoftwareTests()
        {
            // RunClassConstructor runs a type's static constructor at most once, so this does
            // nothing more if PortalDatabase was already initialised.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PortalDatabase).TypeHandle);
        }

        /// <summary>
        /// Returns the first column of the first row from the installed portal database, or null
        /// when the query returns no rows; tests use the null to assert that a row is gone.
        /// </summary>
        private static object Scalar(string sql, params object[] args)
        {
            var rows = PortalDatabase.Sql(Browser.InstalledDb, sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>
        /// Appends the current tick count, e.g. Unique("W9Del") gives W9Del followed by an 18-digit
        /// number; two calls within the same tick return the same string.
        /// </summary>
        private static string Unique(string prefix) { return prefix + DateTime.Now.Ticks; }

        /// <summary>
        /// A new ConfigMgr package, made through the portal's Package class on the site the installed portal uses, and
        /// synced into the portal; returns its portal ID, package ID and name.
        /// </summary>
        private static Tuple<int, string, string> NewPackage(string name)
        {
            // CreatePackage returns the ConfigMgr package ID, but the portal has no row until the
            // software sync copies it, so Sync must run before the ID lookup or Convert would get
            // null.
            var packageId = new GarneRel.Core.Package().CreatePackage(name, "Test package", 2, @"\\CM01.corp.local\Sources$\Packages\" + name);
            Browser.Sync("Software");
            // Item1 is the portal's Software.ID used in Properties URLs, Item2 the ConfigMgr
            // PackageID used by DP_View and site queries, and Item3 the name used to filter lists.
            return Tuple.Create(Convert.ToInt32(Scalar("SELECT ID FROM Software WHERE PackageID = @p0", packageId)), packageId, name);
        }

        /// <summary>The "target|argument" of the postback link with this text whose target contains owner.</summary>
        private static string Link(string page, string owner, string text)
        {
            // The pattern reads both quoted arguments of an HTML-encoded __doPostBack call, whose
            // apostrophes appear as &#39;, in an anchor whose text is exactly text; the first
            // argument must contain owner, so the same caption in another control is skipped.
            // Neither argument may contain an ampersand.
            var m = Regex.Match(page, "__doPostBack\\(&#39;([^&]*" + Regex.Escape(owner) + "[^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "</a>");
            Assert.True(m.Success, "no link " + text);
            // Joined with a pipe, the result has the same target|argument form as the strings
            // other posts here pass directly, such as so + "CheckBoxEnableApprovers|" with an
            // empty argument.
            return m.Groups[1].Value + "|" + m.Groups[2].Value;
        }

        /// <summary>The name of the first check box in the table row that shows this text.</summary>
        private static string CheckBoxInRow(string page, string rowText)
        {
            // Each <tr> is matched only up to its own first </tr> by the negative lookahead, and
            // Singleline lets the dot cross line breaks; First throws when no row contains
            // rowText.
            var row = Regex.Matches(page, "<tr[^>]*>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Cast<Match>().First(r => r.Value.Contains(rowText));
            // The input tag must list type before name; when the row has no such check box, the
            // empty group value is returned.
            return Regex.Match(row.Value, "<input[^>]*type=\"checkbox\"[^>]*name=\"([^\"]*)\"").Groups[1].Value;
        }

        private static bool OnDistributionPoint(string packageId, string server)
        {
            // Queries the site database, not the portal; server is wrapped in wildcards, so "DP02"
            // matches any NAL path containing DP02.corp.local.
            return PortalDatabase.Sql(SiteDatabase.ConnectionString, "SELECT PackageID FROM SMS_DistributionPoint WHERE PackageID = @p0 AND ServerNALPath LIKE @p1", packageId, "%" + server + "%").Count > 0;
        }

        /// <summary>Opens the software list and refreshes the user's cached software view, as after a sync.</summary>
        private static string Refreshed(Browser browser)
        {
            var page = browser.Get("Pages/Lists/Software.aspx");
            // The Refresh toolbar postback reloads the user's cached list, which is how a package
            // synced after the list was first cached becomes visible.
            return browser.Post("Pages/Lists/Software.aspx", page, Link(page, "RadToolBarSoftware", "Refresh"));
        }

        /// <summary>The distribution page with its software list filtered to one name, as the list pages through many items.</summary>
        private static string ReplicateFilteredTo(Browser browser, string name)
        {
            // Refresh runs first so the package the test has just created is in the list that the
            // filter searches.
            Refreshed(browser);
            var page = browser.Get("Pages/Packages/Replicate.aspx");
            // Event target and text box of the grid's Name column filter; posting the target with
            // FilterTextBox_Name set to the package name narrows the grid to that one row.
            var filter = Content + "RadGrid1$ctl00$ctl00$f$";
            return browser.Post("Pages/Packages/Replicate.aspx", page, filter + "Filter_Name", filter + "FilterTextBox_Name", name);
        }

        [Fact]
        public void SoftwareListShowsTheSyncedSoftwareAndTheDistributionPointsOfTheSelectedItem()
        {
            // Syncing before the list opens puts the seeded 7-Zip and Notepad++ packages into the
            // Software table that the list reads.
            Browser.Sync("Software");
            var browser = Browser.Installed();
            var page = browser.Get("Pages/Lists/Software.aspx");
            Assert.Contains("All Software", Browser.Text(page));
            // The list is cached for the user until Refresh.
            page = browser.Post("Pages/Lists/Software.aspx", page, Link(page, "RadToolBarSoftware", "Refresh"));
            Assert.Contains("Igor Pavlov 7-Zip 19.00 English", Browser.Text(page));
            Assert.Contains("Notepad++ Team Notepad++ 8.1 English", Browser.Text(page));
            // 7-Zip's Distribution Points column counts the two distribution points that hold it.
            Assert.Matches("<td>PS100001</td><td>Igor Pavlov</td><td>19.00</td><td>[^<]*</td><td>2</td>", page);

            // Switching to the Distribution Points tab also posts HiddenFieldPackageID, which
            // selects the item whose distribution points the tab shows; PS100001 is the 7-Zip row
            // matched above.
            page = browser.Post("Pages/Lists/Software.aspx", page, Link(page, "RadTabStripProperties", "Distribution Points"), Content + "HiddenFieldPackageID", "PS100001");
            // Cuts the page text at the tab's heading so the assertions below only see the tab's
            // content; if the heading were missing, IndexOf would return -1 and Substring would
            // throw.
            var tab = Browser.Text(page).Substring(Browser.Text(page).IndexOf("Package ID N/A"));
            Assert.Contains("CM01.corp.local Distribution Point PS1", tab);
            Assert.Contains("DP02.corp.local Distribution Point PS1", tab);
            Assert.Contains("All Distribution Points Distribution Point Group PS1", tab);
        }

        [Fact]
        public void PropertiesSaveTheGeneralFieldsCategoriesAndSoftwareOrderSettings()
        {
            var package = NewPackage(Unique("W9Props"));
            // The category name also gets a tick suffix so the option pattern below finds exactly
            // this category.
            var category = Unique("Tools ");
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Category (ParentCategoryID, Name) VALUES (0, @p0)", category);
            var categoryId = Convert.ToInt32(Scalar("SELECT ID FROM Category WHERE Name = @p0", category));
            var browser = Browser.Installed();
            var url = "Pages/Packages/Properties.aspx?ID=" + package.Item1;
            var page = browser.Get(url);
            Assert.Contains("General Categories Package Variables Software Order", Browser.Text(page));

            var source = Content + "Categories_userControl$RadListBoxSourceCategories";
            // Takes the option value rendered for the new category; the \s* on both sides absorbs
            // the whitespace the list box puts around the text.
            var option = Regex.Match(page, "<option value=\"(\\d+)\">\\s*" + Regex.Escape(category) + "\\s*</option>").Groups[1].Value;
            // An empty event target with the list box's $transfer field set to Add moves the
            // chosen category into the assigned list within the page, and the Save below persists
            // it.
            page = browser.Post(url, page, "", source, option, source + "$transfer", "Add");
            page = browser.Post(url, page, Content + "RadButtonSave",
                Content + "General_userControl$RadTextBoxOwner", @"GARNE\bob",
                Content + "General_userControl$RadTextBoxPackageDescription", "Archiver",
                Content + "SoftwareOrder_userControl$CheckBoxEnableSO", "on",
                Content + "SoftwareOrder_userControl$RadTextBoxLicensePrice", "25");

            // The text "25" must be stored as the number 25, the checked Software Order box as
            // true, and ApprovalMethod as 0.
            Assert.Equal(new object[] { @"GARNE\bob", "Archiver", 25, true, 0 },
                PortalDatabase.Sql(Browser.InstalledDb, "SELECT Owner, Description, Price, SoftwareOrder, ApprovalMethod FROM Software WHERE ID = @p0", package.Item1).Single());
            Assert.NotNull(Scalar("SELECT ID FROM SoftwareToCategory WHERE FK_SoftwareID = @p0 AND FK_CategoryID = @p1", package.Item1, categoryId));
            Assert.Contains("Software Order is enabled for this package", Browser.Text(browser.Get(url)));

            // A description starting with a line break keeps it through an unchanged save.
            browser.Post(url, browser.Get(url), Content + "RadButtonSave", Content + "General_userControl$RadTextBoxPackageDescription", "\r\nArchiver");
            // This save posts no field values, so the description has to come back through the
            // reloaded form with its leading CR LF intact.
            browser.Post(url, browser.Get(url), Content + "RadButtonSave");
            Assert.Equal("\r\nArchiver", Scalar("SELECT Description FROM Software WHERE ID = @p0", package.Item1));

            // An approver typed as DOMAIN\user is looked up in the directory at the controller of the registered domain.
            UsersTests.RegisterDomain(browser);
            // Prefix of the Software Order user control's fields, used for the approver posts.
            var so = Content + "SoftwareOrder_userControl$";
            // Posting the check box as its own event target with an empty argument fires its
            // postback, so the approver controls are rendered on the returned page.
            page = browser.Post(url, browser.Get(url), so + "CheckBoxEnableApprovers|", so + "CheckBoxEnableApprovers", "on");
            page = browser.Post(url, page, so + "ButtonAddUser", so + "RadSearchBoxPrimaryUser", @"GARNE\carol");
            Assert.DoesNotContain("could not be located in AD", page);
            Assert.Contains(@"GARNE\carol", Browser.Text(page));

            // Approvers typed as user@domain are saved; opened again and saved unchanged twice (the first links of a new
            // database have their approvers' IDs), they stay, listed by name.
            page = browser.Post(url, browser.Get(url), so + "CheckBoxEnableApprovers|", so + "CheckBoxEnableApprovers", "on");
            // Each add posts from the page the previous add returned, so the approvers accumulate
            // in the order carol, alice, bob.
            foreach (var user in new[] { "carol", "alice", "bob" })
                page = browser.Post(url, page, so + "ButtonAddUser", so + "RadSearchBoxPrimaryUser", user + "@garne.test");
            browser.Post(url, page, Content + "RadButtonSave");
            // Joins the ApproverId values in Rank order into one string, so the comparison covers
            // both membership and order.
            Func<string> approvers = () => string.Join(" ", PortalDatabase.Sql(Browser.InstalledDb, "SELECT ApproverId FROM SoftwareApprover WHERE SoftwareId = @p0 ORDER BY Rank", package.Item1).Select(r => r[0]));
            // Snapshot after the first save; the two unchanged saves below must leave it
            // identical.
            var saved = approvers();
            for (int i = 0; i < 2; i++)
                browser.Post(url, browser.Get(url), Content + "RadButtonSave");
            Assert.Contains("carol@garne.test alice@garne.test bob@garne.test", Browser.Text(browser.Get(url)));
            Assert.Equal(saved, approvers());
        }

        [Fact]
        public void NewPackageVariableIsListedInThePropertiesAndDeletedThere()
        {
            var package = NewPackage(Unique("W9Vars"));
            var browser = Browser.Installed();
            // The package is in the MDT role of a new computer, which sits for a moment on a site whose server does not
            // answer: the variable is added, but its value cannot be written to the computer, and the dialog says so.
            const string Mdt = "Data Source=127.0.0.1;Initial Catalog=MDT;User ID=sa;Password=", add = "Pages/Lists/Computer_Add.aspx", window = "Pages/Packages/AssignMetaDataRole.aspx";
            // The computer name is WSVA plus the last eight digits of the tick count, zero-padded
            // by D8, e.g. ticks ending in 01234567 give WSVA01234567, twelve characters in all.
            string name = "WSVA" + (DateTime.Now.Ticks % 100000000).ToString("D8"), ou = Unique("OU Vars");
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO OrganizationalUnit (Name, LDAPPath, Owner) VALUES (@p0, @p1, 'test')", ou, "OU=" + name + ",DC=garne,DC=test");
            var page = browser.Get(add);
            // The MAC is 02 followed by the first five bytes of the tick count in hex;
            // BitConverter uses the machine's byte order, so on little-endian hardware the
            // fast-changing low bytes come first, which keeps the MAC unlikely to repeat.
            browser.Post(add, page, Content + "RadButtonOK", Content + "RadTextBoxName", name, Content + "RadTextBoxMAC", "02:" + string.Join(":", BitConverter.GetBytes(DateTime.Now.Ticks).Take(5).Select(b => b.ToString("X2"))),
                Content + "RadComboBoxOU", Browser.Option(page, Content + "RadComboBoxOU", ou));
            // Await polls with a limit of 120 until the computer exists with CMPresent = 1;
            // computer[0] is its ConfigMgr ResourceID and computer[1] its MDT ID.
            var computer = PortalDatabase.Await(120, Browser.InstalledDb, "SELECT ResourceID, MdtID FROM Computer WHERE Name = @p0 AND CMPresent = 1", name);
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES ('C', @p0, 1, 'Developer Workstation')", computer[1]);
            // Appends the package, written as PackageID:Install, to the end of the package list of
            // role ID 2 by taking MAX(Sequence) + 1.
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Packages (Type, ID, Sequence, Packages) SELECT 'R', 2, MAX(Sequence) + 1, @p0 FROM Settings_Packages WHERE Type = 'R' AND ID = 2", package.Item2 + ":Install");
            PortalDatabase.Sql(SiteDatabase.ConnectionString, "INSERT INTO SMS_Site (SiteCode, SiteName, ServerName, Type, ReportingSiteCode) VALUES ('PS8', 'Secondary Site 8', '127.0.0.8', 1, 'PS1')");
            PortalDatabase.Sql(SiteDatabase.ConnectionString, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS8' WHERE ResourceID = @p0", computer[0]);
            var url = "Pages/Packages/NewMetaData.aspx?id=" + package.Item1 + "&mode=new";
            page = browser.Get(url);
            var variable = Unique("InstallDir");
            // Creates the definition with the default C:\Tools; the response then contains the
            // script call that opens the role-assignment window.
            page = browser.Post(url, page, Content + "RadButtonCreate", Content + "RadTextBoxVariable", variable, Content + "RadTextBoxDefaultValue", @"C:\Tools");
            Assert.Contains("Successfully added metadata definition '" + variable + "'", Browser.Text(page));
            Assert.Contains("showRadWindowAssignMetaDataRole", page);
            var values = browser.Get(window);
            // click:1 on the window's footer toolbar submits D:\Tools for the value box, with
            // CheckBox1 on; the box's field name is read from the page because it is generated.
            values = browser.Post(window, values, Content + "RadToolBarResourcesFooter|click:1", Regex.Match(values, "name=\"([^\"]*RadTextStringValue[^\"]*)\"").Groups[1].Value, @"D:\Tools", Content + "RadToolBarResourcesFooter$ctl00$CheckBox1", "on");
            // click:2 finishes the dialog, which answers with CloseWindow().
            Assert.Contains("CloseWindow();", browser.Post(window, values, Content + "RadToolBarResourcesFooter|click:2"));
            // Back on the page returned by the create, the create-with-metadata button writes the
            // values to the computers, which fails while the computer sits on PS8.
            var failed = Browser.Text(browser.Post(url, page, Content + "RadbuttonCreateWithMetadata"));
            // The site assignment, the PS8 site, the MDT rows and the OU are restored before any
            // assertion, so a failing assertion does not leave them behind.
            PortalDatabase.Sql(SiteDatabase.ConnectionString, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS1' WHERE ResourceID = @p0", computer[0]);
            PortalDatabase.Sql(SiteDatabase.ConnectionString, "DELETE FROM SMS_Site WHERE SiteCode = 'PS8'");
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Packages WHERE Type = 'R' AND Packages = @p0", package.Item2 + ":Install");
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Roles WHERE Type = 'C' AND ID = @p0", computer[1]);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OrganizationalUnit WHERE Name = @p0", ou);
            Assert.DoesNotContain("Successfully updated metadata", failed);
            Assert.Contains("Failed to update metadata definition", failed);
            // The definition row exists despite the failure, linked to the package and still
            // holding its default C:\Tools.
            var metaId = Scalar("SELECT m.ID FROM MetaData m JOIN SoftwareToMetaData s ON s.FK_MetaDataID = m.ID WHERE s.FK_SoftwareID = @p0 AND m.Variable = @p1 AND m.DefaultValue = @p2", package.Item1, variable, @"C:\Tools");
            Assert.NotNull(metaId);

            // Made required in its edit dialog, the definition stays required when that dialog saves it again untouched.
            var edit = "Pages/Packages/NewMetaData.aspx?id=" + package.Item1 + "&mode=edit&metaid=" + metaId;
            // Posting CheckBoxRequired as on with the create button saves the definition as
            // required.
            browser.Post(edit, browser.Get(edit), Content + "RadButtonCreate", Content + "CheckBoxRequired", "on");
            Assert.True(Convert.ToBoolean(Scalar("SELECT Required FROM MetaData WHERE ID = @p0", metaId)));
            // This save posts only the button, so Required must come back from the edit page's
            // rendered form to stay true.
            browser.Post(edit, browser.Get(edit), Content + "RadButtonCreate");
            Assert.True(Convert.ToBoolean(Scalar("SELECT Required FROM MetaData WHERE ID = @p0", metaId)));

            url = "Pages/Packages/Properties.aspx?ID=" + package.Item1;
            page = browser.Get(url);
            Assert.Contains(variable + @" String C:\Tools", Browser.Text(page));
            // Software ordering is locked for a package with variables.
            Assert.Contains("Software Order is not available for this package because it has Package variables!", Browser.Text(page));
            // The Delete link in the package variable grid removes the definition; both the page
            // and the MetaData table must lose it.
            page = browser.Post(url, page, Link(page, "RadGridMeta", "Delete"));
            Assert.DoesNotContain(variable, Browser.Text(page));
            Assert.Null(Scalar("SELECT ID FROM MetaData WHERE ID = @p0", metaId));
        }

        [Fact]
        public void ContentStatusTargetsAndRemovesADistributionPoint()
        {
            var package = NewPackage(Unique("W9Dp"));
            var browser = Browser.Installed();
            var url = "Pages/Packages/DP_View.aspx?PackageID=" + package.Item2;
            var page = browser.Get(url);
            // A freshly made package is listed as not targeted on DP02.
            Assert.Contains("DP02.corp.local Distribution Point PS1 Not targeted", Browser.Text(page));
            // Posting DP02's row check box as on with RadButtonLink targets the package there; the
            // site row appears later, so Eventually polls for it.
            browser.Post(url, page, Content + "RadButtonLink", CheckBoxInRow(page, "DP02.corp.local"), "on");
            Assert.True(PortalDatabase.Eventually(() => OnDistributionPoint(package.Item2, "DP02")));

            page = browser.Get(url);
            Assert.DoesNotContain("DP02.corp.local Distribution Point PS1 Not targeted", Browser.Text(page));
            // The same button with the check box posted as null, meaning unchecked, removes the
            // package from DP02, again observed by polling.
            browser.Post(url, page, Content + "RadButtonLink", CheckBoxInRow(page, "DP02.corp.local"), null);
            Assert.True(PortalDatabase.Eventually(() => !OnDistributionPoint(package.Item2, "DP02")));
        }

        [Fact]
        public void ReplicateDistributesTheCheckedSoftwareToTheCheckedDistributionPoint()
        {
            var package = NewPackage(Unique("W9Rep"));
            var browser = Browser.Installed();
            var page = ReplicateFilteredTo(browser, package.Item3);
            // The package's row carries data-packageid followed directly by its check box input,
            // whose field name is taken from there.
            var box = Regex.Match(page, "data-packageid=\"" + package.Item2 + "\"><input[^>]*name=\"([^\"]*)\"").Groups[1].Value;
            // Only the package and DP02's row are checked, so DP02 must receive the package and
            // CM01 must not.
            page = browser.Post("Pages/Packages/Replicate.aspx", page, Content + "RadButtonReplicate", box, "on", CheckBoxInRow(page, @"\\DP02.corp.local\"), "on");
            Assert.Contains("Content distribution is now running in the background.", Browser.Text(page));
            Assert.True(PortalDatabase.Eventually(() => OnDistributionPoint(package.Item2, "DP02")));
            // Checked right away, once DP02 has shown the package, so CM01 had the same time to
            // receive it.
            Assert.False(OnDistributionPoint(package.Item2, "CM01"));
        }

        [Fact]
        public void DeletingSoftwareUnpublishesItFromConfigMgrAndTheNextSyncDropsIt()
        {
            var package = NewPackage(Unique("W9Del"));
            // The package sits in the seeded console folder "Applications", which it leaves when it is deleted.
            new GarneRel.Core.Folder(GarneRel.Core.Settings.ConfigMgr_Server).MoveConsoleFolderItem(package.Item2, 2, 0, 16777218);
            // Counts the package's entries in the console folder table of the site database; it is
            // 1 after the move and must be 0 after the delete.
            Func<int> inFolder = () => PortalDatabase.Sql(SiteDatabase.ConnectionString, "SELECT 1 FROM SMS_ObjectContainerItem WHERE InstanceKey = @p0 AND ObjectType = 2", package.Item2).Count;
            Assert.Equal(1, inFolder());
            var browser = Browser.Installed();
            var page = Refreshed(browser);
            // The context menu posts its item's value; without a licence key the menu's items are shown disabled.
            page = browser.Post("Pages/Lists/Software.aspx", page, "$$RadMenu1_delete|true", Content + "HiddenFieldSelectedPackageIDs", package.Item2, Content + "HiddenFieldPackageID", package.Item2);
            // The response only announces the delete; it runs in the background.
            Assert.Contains("The software is now being deleted", page);
            // The SMS_Package row is polled until it is gone from the site.
            Assert.True(PortalDatabase.Eventually(() => PortalDatabase.Sql(SiteDatabase.ConnectionString, "SELECT PackageID FROM SMS_Package WHERE PackageID = @p0", package.Item2).Count == 0));
            Assert.Equal(0, inFolder());
            // The sync that follows must drop the portal's Software row as well.
            Browser.Sync("Software");
            Assert.Null(Scalar("SELECT ID FROM Software WHERE PackageID = @p0", package.Item2));
            // The site does not give the deleted package's ID to the next package.
            Assert.NotEqual(package.Item2, new GarneRel.Core.Package().CreatePackage(Unique("W9Del"), "Test package", 2, @"\\CM01.corp.local\Sources$\Packages\W9Del"));
        }

        [Fact]
        public void PagesRefuseAnInvalidPriceADuplicateVariableAndADistributionWithoutSelection()
        {
            var package = NewPackage(Unique("W9Err"));
            var browser = Browser.Installed();
            var url = "Pages/Packages/Properties.aspx?ID=" + package.Item1;
            // A non-numeric price fails the page's validation, so nothing is saved.
            var page = browser.Post(url, browser.Get(url), Content + "RadButtonSave", Content + "SoftwareOrder_userControl$RadTextBoxLicensePrice", "ten");
            Assert.Contains("The format of the value entered for 'Price per licence' is invalid.", Browser.Text(page));
            // Price stays 0, the value a new package has.
            Assert.Equal(0, Scalar("SELECT Price FROM Software WHERE ID = @p0", package.Item1));

            url = "Pages/Packages/NewMetaData.aspx?id=" + package.Item1 + "&mode=new";
            page = browser.Get(url);
            var variable = Unique("Edition");
            // Creates the variable once; posting again from the same page with the upper-cased
            // name is refused, so the duplicate check ignores case.
            browser.Post(url, page, Content + "RadButtonCreate", Content + "RadTextBoxVariable", variable);
            Assert.Contains("The variable already exists.", Browser.Text(browser.Post(url, page, Content + "RadButtonCreate", Content + "RadTextBoxVariable", variable.ToUpper())));
            // An empty variable name is refused with the missing-value message.
            Assert.Contains("Missing value for parameter!", Browser.Text(browser.Post(url, page, Content + "RadButtonCreate", Content + "RadTextBoxVariable", "")));

            page = ReplicateFilteredTo(browser, package.Item3);
            // With nothing checked, the software check fails first; with only the package checked,
            // the distribution point check fails next.
            Assert.Contains("You have to select at least one software item", Browser.Text(browser.Post("Pages/Packages/Replicate.aspx", page, Content + "RadButtonReplicate")));
            var box = Regex.Match(page, "data-packageid=\"" + package.Item2 + "\"><input[^>]*name=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("You have to check at least one Distribution Point or Distribution Point Group", Browser.Text(browser.Post("Pages/Packages/Replicate.aspx", page, Content + "RadButtonReplicate", box, "on")));
        }

        [Fact]
        public void PackagesLandingPageTakesItsHeaderFromTheSiteMapAndTheTabPageOpensTheTabItNames()
        {
            var browser = Browser.Installed();
            string page = browser.Get("Pages/Packages/Default.aspx");
            // Landed is the path the browser ended on, so a redirect away from the landing page
            // would fail here.
            Assert.Equal("/Pages/Packages/Default.aspx", browser.Landed);
            // The header text must equal the SystemPage title stored under the lower-case path of
            // the same page.
            Assert.Equal(PortalDatabase.Sql(Browser.InstalledDb, "SELECT Title FROM SystemPage WHERE SysFile = '/pages/packages/default.aspx'").Single()[0], Regex.Match(page, "LabelHeaderTitle\">([^<]*)<").Groups[1].Value);
            // Each triple is the tabid query value, the expected bold tab caption and the expected
            // page view id after ctl00_Content_.
            foreach (var tab in new[] { new[] { "package", "Package", "RagPageViewPackage" }, new[] { "program", "Program", "RadPageViewProgram" } })
            {
                page = browser.Get("Pages/Packages/Packages.aspx?tabid=" + tab[0]);
                Assert.Equal(tab[1], Regex.Match(page, "font-weight:bold;\"><a[^>]*>([^<]*)<").Groups[1].Value);
                Assert.Equal(tab[2], Regex.Match(page, "id=\"ctl00_Content_(\\w+PageView\\w+)\">").Groups[1].Value);
            }
        }
    }
}
