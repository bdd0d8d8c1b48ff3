using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Reinstalling a computer with its package variables and the MDT roles with their packages and the
    /// installed-program mapping, through the installed portal. The pages read the portal's Computer and Software
    /// tables, which the tests fill by running the Caching Service's syncs from the site database (PC003, 7-Zip PS100001,
    /// Notepad++ PS100002). Other tests add packages of their own, so the tests find theirs as a user would: by the
    /// grid's filter on the package ID, or by paging the grid on.
    /// </summary>
    public class OsdTests
    {
        const string Mdt = "Data Source=127.0.0.1;Initial Catalog=MDT;User ID=sa;Password=";
        const string Site = "Data Source=127.0.0.1;Initial Catalog=CM_PS1;User ID=sa;Password=";

        static OsdTests()
        {
            Browser.Sync("Computer", "Software");
        }

        static System.Collections.Generic.List<object[]> Db(string sql, params object[] args) { return PortalDatabase.Sql(Browser.InstalledDb, sql, args); }

        /// <summary>The name of the form field whose name ends with the suffix, in the table row that shows the text.</summary>
        static string Field(string page, string rowText, string suffix)
        {
            foreach (Match row in Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
                if (row.Value.Contains(rowText) && !row.Groups[1].Value.Contains("<tr"))
                {
                    Match m = Regex.Match(row.Value, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*" + Regex.Escape(suffix) + ")[\"&]");
                    if (m.Success) return m.Groups[1].Value;
                }
            return null;
        }

        /// <summary>
        /// Opens the pages signed in as GARNE\bob, who is no portal administrator, and returns them. Bob owns a new site
        /// package that installs without a user logged on (its owner is his sign-in name, as the portal stores owners),
        /// whose name comes out, and a security group of his own lets him open the home page and these pages, nothing
        /// more. The installed portal signs in the account its web.config names, so it restarts with bob's there and
        /// then again with alice's.
        /// </summary>
        static string[] AsPackageOwner(out string name, params string[] urls)
        {
            name = "Owned " + DateTime.Now.Ticks;
            string packageId = "OWN" + Guid.NewGuid().ToString("N").Substring(0, 5).ToUpper(), config = Path.Combine(Browser.InstalledWeb, "web.config"), alice = File.ReadAllText(config);
            PortalDatabase.Sql(Site, "INSERT INTO SMS_Package (PackageID, Name, Manufacturer, Version, Language, PackageType) VALUES (@p0, @p1, 'Garne', '1.0', 'English', 0)", packageId, name);
            Db("INSERT INTO Software (Name, PackageID, PackageTypeID, Owner, LogonRequirement) VALUES (@p0, @p1, 1, 'GARNE\\bob', 0)", name, packageId);
            Db("INSERT INTO SecurityGroup (Name, Roles) VALUES (@p0, 'GARNE\\bob')", name);
            foreach (string page in urls.Select(u => u.Split('?')[0]).Concat(new[] { "default.aspx" }))
                Db("INSERT INTO SecurityPagePermission (FK_SystemPageID, FK_SecurityGroupID, Permissions) SELECT p.ID, g.ID, 1 FROM SystemPage p, SecurityGroup g WHERE p.SysFile = @p0 AND g.Name = @p1", "/" + page.ToLower(), name);
            try
            {
                Configure(config, Regex.Replace(alice, "(key=\"StandInWindowsUser\" value=\")[^\"]*", "${1}GARNE\\bob"));
                var browser = Browser.Installed();
                return urls.Select(u => browser.Get(u)).ToArray();
            }
            finally
            {
                Configure(config, alice);
                Db("DELETE FROM SecurityPagePermission WHERE FK_SecurityGroupID IN (SELECT ID FROM SecurityGroup WHERE Name = @p0)", name);
                Db("DELETE FROM SecurityGroup WHERE Name = @p0", name);
                Db("DELETE FROM Software WHERE PackageID = @p0", packageId);
                PortalDatabase.Sql(Site, "DELETE FROM SMS_Package WHERE PackageID = @p0", packageId);
            }
        }

        /// <summary>Writes the installed portal's web.config and waits until the portal, restarted on it, answers again.</summary>
        static void Configure(string config, string text)
        {
            File.WriteAllText(config, text);
            Assert.True(PortalDatabase.Eventually(() => { var browser = Browser.Installed(); browser.Get(""); return browser.Landed != null; }));
        }

        [Fact]
        public void PackageVariableOfAComputerIsSavedToConfigMgrAndMdtAndDeleted()
        {
            string variable = "OsdVar" + DateTime.Now.Ticks;
            PortalDatabase.AddPackageVariable(variable, "PS100001", "en");
            var browser = Browser.Installed();
            const string url = "Pages/OSD/MetaData.aspx?ID=16777224";
            string page = browser.Get(url);
            Assert.Contains(variable, page);
            string value = Field(page, variable, "RadTextStringValue00000000-0000-0000-0000-000000000000");
            page = browser.Post(url, page, Field(page, variable, "$ctl01") + "|", value, "de");
            Assert.Contains("Value was saved.", page);
            Assert.Equal("de", Db("SELECT Value FROM [CM_PS1].dbo.SMS_MachineSettings_MachineVariables WHERE ResourceID = 16777224 AND Name = @p0", variable).Single()[0]);
            Assert.Equal("de", PortalDatabase.Sql(Mdt, "SELECT Value FROM ComputerVariables WHERE FK_ComputerID = 1 AND Variable = @p0", variable).Single()[0]);
            page = browser.Post(url, page, Field(page, variable, "$ctl01") + "|", Field(page, variable, "RadTextStringValue00000000-0000-0000-0000-000000000000"), "fr");
            Assert.Equal("fr", Db("SELECT Value FROM [CM_PS1].dbo.SMS_MachineSettings_MachineVariables WHERE ResourceID = 16777224 AND Name = @p0", variable).Single()[0]);
            Assert.Equal("fr", PortalDatabase.Sql(Mdt, "SELECT Value FROM ComputerVariables WHERE FK_ComputerID = 1 AND Variable = @p0", variable).Single()[0]);

            page = browser.Post(url, page, Field(page, variable, "$ctl02") + "|");
            Assert.Contains("Variable was deleted from Configuration Manager.", page);
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT Value FROM SMS_MachineSettings_MachineVariables WHERE ResourceID = 16777224 AND Name = @p0", variable));
            Assert.Empty(PortalDatabase.Sql(Mdt, "SELECT Value FROM ComputerVariables WHERE FK_ComputerID = 1 AND Variable = @p0", variable));
        }

        /// <summary>
        /// A computer the test adds (with a primary user and an OU registered on the OU settings page) is reinstalled
        /// with the Standard Workstation role, whose 7-Zip package has a variable: the dialog first asks for an OU, then
        /// opens the package variable window; after its values are saved the background reinstall puts the computer in
        /// the OSD collection, clears its PXE flag and sets its MDT OU, role and variable.
        /// </summary>
        [Fact]
        public void ReinstallAsksForAnOUSetsThePackageVariablesAndRedeploysTheComputer()
        {
            const string C = "ctl00$Content$", ouForm = "Pages/Settings/OU_AddEdit.aspx", add = "Pages/Lists/Computer_Add.aspx", reinstall = "Pages/OSD/Reinstall.aspx", window = "Pages/OSD/AssignMetaDataRole.aspx";
            string tag = (DateTime.Now.Ticks % 100000000).ToString("D8"), name = "WSRE" + tag, ou = "OU Reinstall " + tag, variable = "OsdLang" + tag;
            Browser.Sync("User");
            var browser = Browser.Installed();
            foreach (string o in new[] { "Old", "New" })
                browser.Post(ouForm, browser.Get(ouForm), C + "ButtonSubmit", C + "RadTextBoxName", ou + o, C + "RadTextBoxLDAPPath", "OU=" + o + tag + ",DC=garne,DC=test");
            string url = "Pages/Packages/NewMetaData.aspx?mode=new&id=" + Db("SELECT MIN(ID) FROM Software WHERE PackageID = 'PS100001'").Single()[0];
            browser.Post(url, browser.Get(url), C + "RadButtonCreate", C + "RadTextBoxVariable", variable, C + "RadTextBoxDefaultValue", "en");
            string page = browser.Get(add);
            browser.Post(add, page, C + "RadButtonOK", C + "RadTextBoxName", name, C + "RadTextBoxMAC", "02:" + string.Join(":", BitConverter.GetBytes(DateTime.Now.Ticks).Take(5).Select(b => b.ToString("X2"))),
                C + "RadComboBoxOU", Browser.Option(page, C + "RadComboBoxOU", ou + "Old"), C + "RadSearchBoxPrimaryUser", "CORP\\carol");
            object[] computer = PortalDatabase.Await(120, Browser.InstalledDb, "SELECT ResourceID, MdtID FROM Computer WHERE Name = @p0 AND PrimaryUser = 'CORP\\carol'", name);
            // The computer has PXE-booted once: the site holds the PXE deployment it ran.
            PortalDatabase.Sql(Site, "INSERT INTO SMS_SystemAuxInfo (NetbiosName, AdvertisementID, LastPXEAdvertisementTime) VALUES (@p0, 'PS120001', GETDATE())", name);

            browser = Browser.Installed();
            page = browser.Get("Pages/Lists/Computers.aspx");
            browser.Post("Pages/Lists/Computers.aspx", page, "$$RadMenu1_reinstall|true", C + "HiddenFieldSelectedResourceID", computer[0].ToString(), C + "HiddenFieldSelectedResourceIDs", computer[0].ToString());
            page = browser.Get(reinstall);
            Assert.Contains("value=\"CORP\\carol\"", page);
            // A refused selection and the package variable step leave the dialog open; the reinstall with the variables closes it.
            string refused = browser.Post(reinstall, page, C + "ButtonReinstall");
            Assert.True(refused.Contains("Please select OU!") && !SettingsLibraryTests.Closed(refused));
            page = browser.Post(reinstall, page, "", C + "RadListBoxRoles", Browser.Option(page, C + "RadListBoxRoles", "Standard Workstation"), C + "RadListBoxRoles$transfer", "Add");
            page = browser.Post(reinstall, page, C + "ButtonReinstall", C + "DrpDwnLstCollection", "PS100010", C + "DrpDwnLstOU", Browser.Option(page, C + "DrpDwnLstOU", ou + "New"), C + "CheckBoxAllowInstall", "on");
            Assert.True(page.Contains("showRadWindowAssignMetaDataRole") && !SettingsLibraryTests.Closed(page));
            string variables = browser.Get(window);
            variables = browser.Post(window, variables, C + "RadToolBarResourcesFooter|click:1", Field(variables, variable, "RadTextStringValue00000000-0000-0000-0000-000000000000"), "sv", C + "RadToolBarResourcesFooter$ctl00$CheckBox1", "on");
            Assert.Contains("CloseWindow();", browser.Post(window, variables, C + "RadToolBarResourcesFooter|click:2"));
            Assert.True(SettingsLibraryTests.Closed(browser.Post(reinstall, page, C + "RadBtnSaveWithMetadata")));

            Assert.NotNull(PortalDatabase.Await(120, Site, "SELECT 1 FROM SMS_CollectionRuleDirect WHERE CollectionID = 'PS100010' AND ResourceID = @p0", computer[0]));
            Assert.NotNull(PortalDatabase.Await(120, Site, "SELECT 1 FROM SMS_SystemAuxInfo WHERE NetbiosName = @p0 AND AdvertisementID IS NULL", name));
            Assert.Equal("sv", PortalDatabase.Sql(Site, "SELECT Value FROM SMS_MachineSettings_MachineVariables WHERE ResourceID = @p0 AND Name = @p1", computer[0], variable).Single()[0]);
            Assert.Equal(new object[] { "OU=New" + tag + ",DC=garne,DC=test", "garne.test", "YES", "sv", "Standard Workstation" }, PortalDatabase.Sql(Mdt, "SELECT MachineObjectOU, JoinDomain, OSInstall, " +
                "(SELECT Value FROM ComputerVariables WHERE FK_ComputerID = s.ID AND Variable = @p1), (SELECT Role FROM Settings_Roles WHERE Type = 'C' AND ID = s.ID) FROM Settings s WHERE Type = 'C' AND ID = @p0", computer[1], variable).Single());

            // Reinstalled alone again, the role it now has asks for its package's variables again, and not for those of
            // Notepad++, which only the other seeded role has.
            string other = "OsdEdition" + tag;
            PortalDatabase.AddPackageVariable(other, "PS100002", "x");
            // It has a second role, whose one package the portal does not know; that package is passed over.
            string partly = "OSD Partly " + tag;
            PortalDatabase.Sql(Mdt, "INSERT INTO RoleIdentity (Role) VALUES (@p0)", partly);
            object partlyId = PortalDatabase.Sql(Mdt, "SELECT ID FROM RoleIdentity WHERE Role = @p0", partly).Single()[0];
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Packages (Type, ID, Sequence, Packages) VALUES ('R', @p0, 1, 'PS1FFFFF:Install')", partlyId);
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES ('C', @p0, 2, @p1)", computer[1], partly);
            browser = Browser.Installed();
            browser.Post("Pages/Lists/Computers.aspx", browser.Get("Pages/Lists/Computers.aspx"), "$$RadMenu1_reinstall|true", C + "HiddenFieldSelectedResourceID", computer[0].ToString(), C + "HiddenFieldSelectedResourceIDs", computer[0].ToString());
            page = browser.Get(reinstall);
            string asking = browser.Post(reinstall, page, C + "ButtonReinstall", C + "DrpDwnLstCollection", "PS100010", C + "DrpDwnLstOU", Browser.Option(page, C + "DrpDwnLstOU", ou + "New"), C + "CheckBoxAllowInstall", "on"), asked = browser.Get(window);
            Db("DELETE FROM SoftwareToMetaData WHERE FK_MetaDataID = (SELECT ID FROM MetaData WHERE Variable = @p0)", other);
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Roles WHERE Type = 'C' AND Role = @p0", partly);
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = @p0", partlyId);
            PortalDatabase.Sql(Mdt, "DELETE FROM RoleIdentity WHERE ID = @p0", partlyId);
            Db("DELETE FROM MetaData WHERE Variable = @p0", other);
            Assert.Contains("add_load(showRadWindowAssignMetaDataRole)", asking);
            Assert.True(asked.Contains(variable) && !asked.Contains(other));

            // Chosen together with a second computer, it is reinstalled without a primary user (the box is hidden).
            page = browser.Get(add);
            browser.Post(add, page, C + "RadButtonOK", C + "RadTextBoxName", name + "B", C + "RadTextBoxMAC", "02:" + string.Join(":", BitConverter.GetBytes(DateTime.Now.Ticks).Take(5).Select(b => b.ToString("X2"))),
                C + "RadComboBoxOU", Browser.Option(page, C + "RadComboBoxOU", ou + "Old"));
            object second = PortalDatabase.Await(120, Browser.InstalledDb, "SELECT ResourceID FROM Computer WHERE Name = @p0 AND CMPresent = 1", name + "B")[0];
            // Alone, on a site whose server does not answer, its package variable cannot be written: the reinstall does not
            // start and the dialog says so.
            PortalDatabase.Sql(Site, "INSERT INTO SMS_Site (SiteCode, SiteName, ServerName, Type, ReportingSiteCode) VALUES ('PS9', 'Secondary Site 9', '127.0.0.9', 1, 'PS1')");
            PortalDatabase.Sql(Site, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS9' WHERE ResourceID = @p0", second);
            browser = Browser.Installed();
            browser.Post("Pages/Lists/Computers.aspx", browser.Get("Pages/Lists/Computers.aspx"), "$$RadMenu1_reinstall|true", C + "HiddenFieldSelectedResourceID", second.ToString(), C + "HiddenFieldSelectedResourceIDs", second.ToString());
            page = browser.Get(reinstall);
            page = browser.Post(reinstall, page, "", C + "RadListBoxRoles", Browser.Option(page, C + "RadListBoxRoles", "Standard Workstation"), C + "RadListBoxRoles$transfer", "Add");
            page = browser.Post(reinstall, page, C + "ButtonReinstall", C + "DrpDwnLstCollection", "PS100010", C + "DrpDwnLstOU", Browser.Option(page, C + "DrpDwnLstOU", ou + "Old"), C + "CheckBoxAllowInstall", "on");
            variables = browser.Get(window);
            variables = browser.Post(window, variables, C + "RadToolBarResourcesFooter|click:1", Field(variables, variable, "RadTextStringValue00000000-0000-0000-0000-000000000000"), "da", C + "RadToolBarResourcesFooter$ctl00$CheckBox1", "on");
            browser.Post(window, variables, C + "RadToolBarResourcesFooter|click:2");
            string failed = browser.Post(reinstall, page, C + "RadBtnSaveWithMetadata");
            PortalDatabase.Sql(Site, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS1' WHERE ResourceID = @p0", second);
            PortalDatabase.Sql(Site, "DELETE FROM SMS_Site WHERE SiteCode = 'PS9'");
            Assert.True(failed.Contains("Package variables saving failed.") && !SettingsLibraryTests.Closed(failed));
            browser = Browser.Installed();
            page = browser.Get("Pages/Lists/Computers.aspx");
            browser.Post("Pages/Lists/Computers.aspx", page, "$$RadMenu1_reinstall|true", C + "HiddenFieldSelectedResourceID", second.ToString(), C + "HiddenFieldSelectedResourceIDs", computer[0] + "," + second);
            page = browser.Get(reinstall);
            Assert.DoesNotContain("RadSearchBoxPrimaryUser", page);
            browser.Post(reinstall, page, C + "ButtonReinstall", C + "DrpDwnLstCollection", "PS100010", C + "DrpDwnLstOU", Browser.Option(page, C + "DrpDwnLstOU", ou + "Old"), C + "CheckBoxAllowInstall", "on");
            Assert.NotNull(PortalDatabase.Await(60, Site, "SELECT 1 FROM SMS_CollectionRuleDirect WHERE CollectionID = 'PS100010' AND ResourceID = @p0", second));
        }

        [Fact]
        public void RoleIsCreatedRenamedGivenAPackageAndDeleted()
        {
            string name = "OSD Role " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            string page = browser.Get("Pages/Dashboard/Index.aspx?action=add-mdt-role");
            Assert.Contains("/Pages/OSD/Role_Create.aspx", page);

            page = browser.Get("Pages/OSD/Role_Create.aspx");
            string box = Regex.Match(page, "name=\"([^\"]*RadTextBoxRoleName)\"").Groups[1].Value, save = Regex.Match(page, "name=\"([^\"]*RadButtonSave)\"").Groups[1].Value;
            browser.Post("Pages/OSD/Role_Create.aspx", page, save, box, name);
            int id = Convert.ToInt32(PortalDatabase.Sql(Mdt, "SELECT ID FROM RoleIdentity WHERE Role = @p0", name).Single()[0]);
            Assert.Contains("Role with that name already exist.", browser.Post("Pages/OSD/Role_Create.aspx", page, save, box, name));

            string edit = "Pages/OSD/Role_Edit.aspx?ID=" + id;
            page = browser.Get(edit);
            browser.Post(edit, page, Regex.Match(page, "name=\"([^\"]*RadButton1)\"").Groups[1].Value, Regex.Match(page, "name=\"([^\"]*TextBoxName)\"").Groups[1].Value, name + " renamed");
            Assert.Equal(name + " renamed", PortalDatabase.Sql(Mdt, "SELECT Role FROM RoleIdentity WHERE ID = @p0", id).Single()[0]);

            // The role's computer (MDT computer 1, ResourceID 16777224) gets the variables of the package added to it.
            string variable = "RoleVar" + DateTime.Now.Ticks, window = "Pages/OSD/AssignMetaDataRole.aspx", toolbar = "ctl00$Content$RadToolBarResourcesFooter";
            PortalDatabase.AddPackageVariable(variable, "PS100001", "en");
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES ('C', 1, @p0, @p1)", 1000 + id, name + " renamed");
            // The role already holds an application of the portal and two the portal does not know; all stay applications, each its own.
            string unknown = "{" + Guid.NewGuid().ToString().ToUpper() + "}", second = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Applications (Type, ID, Sequence, Applications) VALUES ('R', @p0, 1, 'Contoso Timesheet'), ('R', @p0, 2, @p1), ('R', @p0, 3, @p2)", id, unknown, second);
            string manage = "Pages/OSD/Role_Manage.aspx?ID=" + id;
            page = browser.Get(manage);
            string filter = Regex.Match(page, "name=\"([^\"]*RadGridSourcePackages\\$[^\"]*\\$)Filter_packageID\"").Groups[1].Value;
            page = browser.Post(manage, page, filter + "Filter_packageID", filter + "FilterTextBox_packageID", "PS100001");
            // Other users opening the dialog meanwhile do not keep the package from being added.
            bool done = false;
            string filtered = page, add = Field(page, "PS100001", "RadButtonAdd");
            var others = Enumerable.Range(0, 3).Select(i => System.Threading.Tasks.Task.Run(() => { var other = Browser.Installed(); while (!done) other.Get(manage); })).ToArray();
            var added = Enumerable.Range(0, 5).Select(i => page = browser.Post(manage, filtered, add)).ToList();
            done = true;
            System.Threading.Tasks.Task.WaitAll(others);
            Assert.All(added, a => Assert.Contains(Regex.Matches(a, "<tr[^>]*>((?:(?!</?tr).)*)</tr>", RegexOptions.Singleline).Cast<Match>(), row => row.Value.Contains("PS100001") && row.Value.Contains("grdPendingOrders")));
            string saved = browser.Post(manage, page, Regex.Match(page, "name=\"([^\"]*RadBtnSave)\"").Groups[1].Value);
            Assert.Contains("add_load(showRadWindowAssignMetaDataRole)", saved);
            string variables = browser.Get(window);
            variables = browser.Post(window, variables, toolbar + "|click:1", Field(variables, variable, "RadTextStringValue00000000-0000-0000-0000-000000000000"), "nb", toolbar + "$ctl00$CheckBox1", "on");
            Assert.Contains("CloseWindow();", browser.Post(window, variables, toolbar + "|click:2"));
            browser.Post(manage, saved, Regex.Match(saved, "name=\"([^\"]*RadBtnSaveWithMetadata)\"").Groups[1].Value);
            Assert.Equal("PS100001:Install", PortalDatabase.Sql(Mdt, "SELECT Packages FROM RolePackages WHERE ID = @p0", id).Single()[0]);
            Assert.Equal(new object[] { "Contoso Timesheet", unknown, second }, PortalDatabase.Sql(Mdt, "SELECT Applications FROM RoleApplications WHERE ID = @p0 ORDER BY Sequence", id).Select(r => r[0]));
            Assert.Equal("nb", PortalDatabase.Sql(Site, "SELECT Value FROM SMS_MachineSettings_MachineVariables WHERE ResourceID = 16777224 AND Name = @p0", variable).Single()[0]);
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Roles WHERE Type = 'C' AND ID = 1 AND Sequence = @p0", 1000 + id);
            Db("DELETE FROM SoftwareToMetaData WHERE FK_MetaDataID IN (SELECT ID FROM MetaData WHERE Variable = @p0)", variable);

            page = browser.Get("Pages/OSD/Role.aspx");
            Assert.Contains(name + " renamed", Browser.Text(page));
            page = browser.Post("Pages/OSD/Role.aspx", page, "$$RadMenuMDT_delete|true", Regex.Match(page, "name=\"([^\"]*HiddenFieldSelectedRoleID)\"").Groups[1].Value, id.ToString());
            Assert.Contains("MDT Role was successfully deleted.", page);
            Assert.Empty(PortalDatabase.Sql(Mdt, "SELECT ID FROM RoleIdentity WHERE ID = @p0", id));
        }

        /// <summary>A package added to a role with "Add selected" is stored with the program the row offers, as a single add stores it.</summary>
        [Fact]
        public void PackageAddedBySelectionIsStoredWithItsProgram()
        {
            string name = "OSD Role " + DateTime.Now.Ticks;
            PortalDatabase.Sql(Mdt, "INSERT INTO RoleIdentity (Role) VALUES (@p0)", name);
            object id = PortalDatabase.Sql(Mdt, "SELECT ID FROM RoleIdentity WHERE Role = @p0", name).Single()[0];
            var browser = Browser.Installed();
            string manage = "Pages/OSD/Role_Manage.aspx?ID=" + id, page = browser.Get(manage);
            string filter = Regex.Match(page, "name=\"([^\"]*RadGridSourcePackages\\$[^\"]*\\$)Filter_packageID\"").Groups[1].Value;
            page = browser.Post(manage, page, filter + "Filter_packageID", filter + "FilterTextBox_packageID", "PS100001");
            Match box = Regex.Match(page, "<tr[^>]*>(?:(?!</?tr).)*<input[^>]*name=\"([^\"]*RadGridSourcePackages\\$sel)\" value=\"([^\"]*)\"(?:(?!</?tr).)*>PS100001<", RegexOptions.Singleline);
            page = browser.Post(manage, page, "ctl00$Content$RadToolBarSourceFooter|click:0", box.Groups[1].Value, box.Groups[2].Value);
            browser.Post(manage, page, Regex.Match(page, "name=\"([^\"]*RadBtnSave)\"").Groups[1].Value);
            var saved = PortalDatabase.Sql(Mdt, "SELECT Packages FROM RolePackages WHERE ID = @p0", id).Select(r => r[0]).ToList();
            PortalDatabase.Sql(Mdt, "DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = @p0", id);
            PortalDatabase.Sql(Mdt, "DELETE FROM RoleIdentity WHERE ID = @p0", id);
            Assert.Equal(new object[] { "PS100001:Install" }, saved);
        }

        /// <summary>A user who is no administrator and has no other right on software finds the software they own among the software to add to a role and to a task sequence.</summary>
        [Fact]
        public void OwnerFindsTheirSoftwareAmongTheSoftwareToAddToARoleOrTaskSequence()
        {
            string name;
            string[] pages = AsPackageOwner(out name, "Pages/OSD/Role_Manage.aspx?ID=" + PortalDatabase.Sql(Mdt, "SELECT ID FROM RoleIdentity WHERE Role = 'Standard Workstation'").Single()[0],
                "Pages/TaskSequence/TS_Manage.aspx?ID=" + Db("SELECT MIN(ID) FROM Software WHERE PackageID = 'PS100006'").Single()[0]);
            Assert.All(pages, page => Assert.Contains(name, Browser.Text(page)));
        }

        [Fact]
        public void InstalledProgramIsMappedToAPackageProgramAndUnmapped()
        {
            var browser = Browser.Installed();
            const string url = "Pages/Packages/PackageMapping.aspx";
            string page = browser.Get(url);
            // A package search lists the packages whose name or package ID holds the text in any case; an empty one all again.
            string search = Regex.Match(page, "name=\"([^\"]*RadSearchBoxPackages)\"").Groups[1].Value;
            var packages = PortalDatabase.Sql(Browser.InstalledDb, "SELECT PackageID, Name FROM Software WHERE PackageTypeID = 1");
            foreach (string text in new[] { "ps100002", "", "NOTEPAD" })
            {
                page = browser.Post(url, page, search + "$search", search, text);
                string[] expected = packages.Where(p => p.Any(v => v.ToString().ToLower().Contains(text.ToLower()))).Select(p => p[0].ToString()).ToArray();
                string[] listed = Regex.Matches(page, "<td>([^<]*)</td><td>[^<]*</td><td><span id=\"[^\"]*RadComboboxInstalltype").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(Math.Min(15, expected.Length), listed.Length);
                Assert.Subset(new System.Collections.Generic.HashSet<string>(expected), new System.Collections.Generic.HashSet<string>(listed));
                Assert.True(expected.Length <= 15 || page.Contains(", " + expected.Length + " items"));
            }
            Match arp = Regex.Match(page, "<tr[^>]*>((?:(?!</tr>).)*?\\{[0-9A-F-]+\\}(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
            string prodId = Regex.Match(arp.Value, "\\{[0-9A-F-]+\\}").Value;
            Match select = Regex.Match(arp.Value, "type=\"checkbox\" name=\"([^\"]*)\" value=\"([^\"]*)\"");
            PortalDatabase.Sql(Mdt, "DELETE FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", prodId);
            string program = Field(page, "PS100002", "RadComboboxInstalltype");
            string install = Regex.Match(page, Regex.Escape(program) + "\">.*?<option value=\"(\\d+)\">\\s*Install\\s*<", RegexOptions.Singleline).Groups[1].Value;
            page = browser.Post(url, page, Regex.Match(page, "name=\"([^\"]*RadButtonLink)\"").Groups[1].Value, select.Groups[1].Value, select.Groups[2].Value, program, install);
            Assert.Single(PortalDatabase.Sql(Mdt, "SELECT 1 FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", prodId));

            string delete = Regex.Matches(page, "<tr[^>]*>((?:(?!</?tr).)*)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Where(row => row.Value.Contains(prodId) && row.Value.Contains("PS100002"))
                .SelectMany(row => Regex.Matches(row.Value, "__doPostBack\\(&#39;([^&]*RadGridPackageMappings[^&]*)&#39;").Cast<Match>()).Last().Groups[1].Value;
            page = browser.Post(url, page, delete + "|");
            Assert.Empty(PortalDatabase.Sql(Mdt, "SELECT 1 FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", prodId));

            // The installed program a user's search found is the one linked, though another user opened the page meanwhile.
            string office = PortalDatabase.Sql(Site, "SELECT ProdID0 FROM v_Add_Remove_Programs WHERE DisplayName0 LIKE 'Office 16%'").First()[0].ToString(), arpSearch = Regex.Match(page, "name=\"([^\"]*RadSearchBoxArp)\"").Groups[1].Value;
            PortalDatabase.Sql(Mdt, "DELETE FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", office);
            page = browser.Post(url, page, arpSearch + "$search", arpSearch, "Office 16");
            Browser.Installed().Get(url);
            browser.Post(url, page, Regex.Match(page, "name=\"([^\"]*RadButtonLink)\"").Groups[1].Value, select.Groups[1].Value, "0", program, install);
            Assert.Single(PortalDatabase.Sql(Mdt, "SELECT 1 FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", office));
            PortalDatabase.Sql(Mdt, "DELETE FROM PackageMapping WHERE ARPName = @p0 AND Packages = 'PS100002:Install'", office);
        }
    }
}
