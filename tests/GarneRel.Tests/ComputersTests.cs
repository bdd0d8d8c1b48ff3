/*
 * Drives the installed portal over HTTP with Browser sessions and checks the outcome directly in
 * three databases: the portal's (Browser.InstalledDb), the site database (Site) and the MDT
 * database (Mdt). Each test gets a page first, then posts that page back with changed fields, so
 * the post carries the hidden fields the page rendered. Work the portal finishes in the background
 * is awaited with PortalDatabase.Await. Browser.Sync first copies site data into the portal's
 * tables wherever a page lists computers, users or software. Most tests delete the OU and
 * package-variable rows they inserted, and the primary-site test restores the site tables in a
 * finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Managing computers through the installed portal over HTTP. The portal's computer list reads the
    /// portal's Computer table, which the Caching Service fills from the site database: its computer and user syncs
    /// run in-process, in an application domain of their own that reads the installed portal's Configuration.xml.
    /// </summary>
    public class ComputersTests
    {
        /// <summary>
        /// The site database: v_R_System, SMS_Site, SMS_UserMachineRelationship and the other SMS_
        /// tables the tests read and change live here.
        /// </summary>
        const string Site = "Data Source=127.0.0.1;Initial Catalog=CM_PS1;User ID=sa;Password=";
        const string Mdt = "Data Source=127.0.0.1;Initial Catalog=MDT;User ID=sa;Password=";
        /// <summary>
        /// Paths have no leading slash, so HttpClient resolves them against the Browser's
        /// BaseAddress, e.g. InstalledUrl plus "Pages/Lists/Computers.aspx".
        /// </summary>
        const string List = "Pages/Lists/Computers.aspx", Add = "Pages/Lists/Computer_Add.aspx", Register = "Pages/OSD/RegisterComputer.aspx";

        /// <summary>
        /// The prefix plus the tick count's last eight decimal digits, zero-padded, e.g. ticks
        /// ending in 0123456789 give "PXE23456789", so each run's names differ from those of
        /// earlier runs.
        /// </summary>
        static string Name(string prefix) { return prefix + (DateTime.Now.Ticks % 100000000).ToString("D8"); }

        /// <summary>
        /// "02" followed by the first five bytes of the tick count in BitConverter's byte order,
        /// giving six colon-separated hex octets such as "02:1A:2B:3C:4D:5E"; 02 marks a locally
        /// administered unicast address.
        /// </summary>
        static string Mac()
        {
            var b = BitConverter.GetBytes(DateTime.Now.Ticks);
            return "02:" + string.Join(":", b.Take(5).Select(x => x.ToString("X2")));
        }

        /// <summary>
        /// Returns null when the query yields no row, which is what the tests' Assert.Null checks
        /// rely on.
        /// </summary>
        static object[] Row(string connection, string sql, params object[] args)
        {
            return PortalDatabase.Sql(connection, sql, args).FirstOrDefault();
        }

        /// <summary>
        /// Inserts the OU straight into the portal's table with an LDAP path under
        /// DC=garne,DC=test, then reads its ID back by name.
        /// </summary>
        static int AddOU(string name)
        {
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO OrganizationalUnit (Name, LDAPPath, Owner) VALUES (@p0, @p1, 'test')", name, "OU=" + name + ",DC=garne,DC=test");
            return Convert.ToInt32(Row(Browser.InstalledDb, "SELECT ID FROM OrganizationalUnit WHERE Name = @p0", name)[0]);
        }

        /// <summary>Adds a computer through the add dialog (MDT on, so with an OU) and waits for its portal row.</summary>
        static object[] AddComputer(Browser browser, string name, string ou)
        {
            // The page is read first so that Browser.Option can turn the OU's name into the option
            // value the combo box posts.
            string page = browser.Get(Add);
            browser.Post(Add, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", name, "ctl00$Content$RadTextBoxMAC", Mac(),
                "ctl00$Content$RadComboBoxOU", Browser.Option(page, "ctl00$Content$RadComboBoxOU", ou));
            // Returns the columns ID, ResourceID and MdtID in that order;
            // EditSavesTheMdtSettingsAndThePrimaryUser indexes them as [0], [1] and [2].
            return PortalDatabase.Await(30, Browser.InstalledDb, "SELECT ID, ResourceID, MdtID FROM Computer WHERE Name = @p0 AND CMPresent = 1", name);
        }

        [Fact]
        public void ListShowsTheSiteComputersInTheDefaultViewAndFiltersThem()
        {
            // Without this sync the portal's Computer table, which the list reads, may not hold
            // the site's computers.
            Browser.Sync("Computer", "User");
            var browser = Browser.Installed();
            string page = browser.Get(List);
            Assert.Contains("All Computers", page);
            foreach (var name in new[] { "CM01", "SRV001", "PC001", "PC002", "PC003" })
                Assert.Contains(">" + name + "<", page);

            // Clicks the Name column's filter button with "PC00" in its text box; the list then
            // shows PC002 but no longer SRV001.
            page = browser.Post(List, page, "ctl00$Content$RadGridComputers$ctl00$ctl00$f$Filter_Name", "ctl00$Content$RadGridComputers$ctl00$ctl00$f$FilterTextBox_Name", "PC00");
            Assert.Contains(">PC002<", page);
            Assert.DoesNotContain(">SRV001<", page);
        }

        [Fact]
        public void PreRegisterImportsTheComputerIntoConfigMgrAndRefusesAKnownMac()
        {
            var browser = Browser.Installed();
            string name = Name("PXE"), mac = Mac();
            // The dashboard's register action leads to the register page, whose markup contains
            // its own path.
            Assert.Contains("/Pages/OSD/RegisterComputer.aspx", browser.Get("Pages/Dashboard/Index.aspx?action=register-computer"));
            string page = browser.Get(Register);
            // The name box comes prefilled with "PXE".
            Assert.Contains("value=\"PXE\"", page);
            browser.Post(Register, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", name, "ctl00$Content$RadTextBoxMAC", mac);
            // The post's answer is not checked; the computer's presence in v_R_System shows the
            // import happened.
            Assert.NotNull(Row(Site, "SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", name));

            // A fresh page and a new name, but the same MAC as before, which the portal must
            // refuse.
            page = browser.Post(Register, browser.Get(Register), "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", Name("PXE"), "ctl00$Content$RadTextBoxMAC", mac);
            Assert.Contains("A computer with this MAC Address already exists in Configuration Manager", Browser.Text(page));
        }

        [Fact]
        public void AddComputerCreatesItInMdtConfigMgrAndThePortalAndRequiresAName()
        {
            var browser = Browser.Installed();
            string ou = Name("OU"), name = Name("WSADD"), mac = Mac();
            AddOU(ou);
            // A call of the computer view service leaves no transaction behind that would hold the saves that follow.
            Assert.Equal("{\"d\":null}", browser.PostJson("Webservice/ComputerView.svc/LoadComputerNames", "{\"d\":{}}"));
            // The dashboard's add-computer action leads to the add dialog.
            Assert.Contains("/Pages/Lists/Computer_Add.aspx", browser.Get("Pages/Dashboard/Index.aspx?action=add-computer"));
            string page = browser.Get(Add);
            // Looked up once and posted again with each later OK on this page.
            string ouValue = Browser.Option(page, "ctl00$Content$RadComboBoxOU", ou);
            // Posts everything but the name, so the dialog must answer with its missing-name
            // notice.
            string missing = browser.Post(Add, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxMAC", mac, "ctl00$Content$RadComboBoxOU", ouValue);
            Assert.Contains("The Computer Name is missing", Browser.Text(missing));

            // Posts the first page again rather than the notice page, now with the name.
            page = browser.Post(Add, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", name, "ctl00$Content$RadTextBoxMAC", mac, "ctl00$Content$RadComboBoxOU", ouValue);
            // RadClose( in the answer means the dialog closed after a successful save.
            Assert.Contains("RadClose(", page);
            var computer = PortalDatabase.Await(30, Browser.InstalledDb, "SELECT ResourceID, MdtID, MACAddress FROM Computer WHERE Name = @p0 AND CMPresent = 1", name);
            Assert.NotNull(computer);
            // The portal's ResourceID must be the one the site gave the computer; both sides are
            // compared as strings so their column types need not match.
            Assert.Equal(computer[0].ToString(), Row(Site, "SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", name)[0].ToString());
            // computer[1] is the MdtID, which keys the MDT Settings row of type 'C'.
            Assert.Equal("OU=" + ou + ",DC=garne,DC=test", Row(Mdt, "SELECT MachineObjectOU FROM Settings WHERE Type = 'C' AND ID = @p0", computer[1])[0]);

            // With a role whose package (7-Zip) has a variable, OK first asks for its value; the next OK adds the computer with it.
            Browser.Sync("Software");
            // The variable's name carries the tick count so it is unique to this run.
            string variable = "AddVar" + DateTime.Now.Ticks, other = Name("WSVAR"), window = "Pages/OSD/AssignMetaDataComputer.aspx", toolbar = "ctl00$Content$RadToolBarResourcesFooter";
            PortalDatabase.AddPackageVariable(variable, "PS100001", "en");
            page = browser.Get(Add);
            // An empty button adds no button field, so this postback only moves Standard
            // Workstation into the roles list through the list box's transfer fields.
            page = browser.Post(Add, page, "", "ctl00$Content$RadListBoxRoles", Browser.Option(page, "ctl00$Content$RadListBoxRoles", "Standard Workstation"), "ctl00$Content$RadListBoxRoles$transfer", "Add");
            // Name/value pairs reused by both OK posts below.
            string[] form = { "ctl00$Content$RadTextBoxName", other, "ctl00$Content$RadTextBoxMAC", Mac(), "ctl00$Content$RadComboBoxOU", ouValue };
            page = browser.Post(Add, page, "ctl00$Content$RadButtonOK", form);
            Assert.Contains("add_load(ShowAssignPackageVariableForm)", page);
            string variables = browser.Get(window);
            // Takes the name of the first RadTextStringValue box after the variable's name in the
            // form's markup; that box holds this variable's value.
            string box = Regex.Match(variables, Regex.Escape(variable) + ".*?name=\"([^\"]*RadTextStringValue[^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
            // "toolbar|click:0" is sent as a __doPostBack with the toolbar as target and click:0
            // as argument, here with "fi" in the variable's box.
            variables = browser.Post(window, variables, toolbar + "|click:0", box, "fi");
            Assert.Contains("CloseWindow();", browser.Post(window, variables, toolbar + "|click:1"));
            // Kept open for the next computer, the dialog leaves the added computer's variables to be asked again when it is edited.
            Assert.Contains("has started in the background", Browser.Text(browser.Post(Add, page, "ctl00$Content$RadButtonOK", form.Concat(new[] { "ctl00$Content$CheckBoxKeepOpen", "on" }).ToArray())));
            // Waits for the computer the kept-open OK added, then for its variable with the value
            // "fi" on the site.
            object[] added = PortalDatabase.Await(30, Browser.InstalledDb, "SELECT ResourceID, ID FROM Computer WHERE Name = @p0 AND CMPresent = 1", other);
            Assert.NotNull(PortalDatabase.Await(30, Site, "SELECT 1 FROM SMS_MachineSettings_MachineVariables WHERE ResourceID = @p0 AND Name = @p1 AND Value = 'fi'", added[0], variable));
            string edit = "Pages/OSD/Computer_Edit.aspx?ID=" + added[1] + "&cmpPresent=True&isClient=False";
            // Saving the new computer in the editor asks again for the variable's value.
            Assert.Contains("add_load(ShowAssignPackageVariableForm)", browser.Post(edit, browser.Get(edit), "ctl00$Content$ButtonSave"));
            // Unlinks the test variable from its package, so later saves of roles with that
            // package do not ask for it.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SoftwareToMetaData WHERE FK_MetaDataID IN (SELECT ID FROM MetaData WHERE Variable = @p0)", variable);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OrganizationalUnit WHERE Name = @p0", ou);
        }

        [Fact]
        public void ImportValidatesTheFileThenCreatesItsComputers()
        {
            string ou = Name("OU"), name = Name("WSIMP");
            AddOU(ou);
            var browser = Browser.Installed();
            // Import and the validation page post the same button field name.
            const string Import = "Pages/OSD/Import.aspx", Validate = "Pages/OSD/ImportValidate.aspx", Upload = "ctl00$Content$RadAsyncUploadImport", Button = "ctl00$Content$ButtonImport";
            // Uploads the given text as computers.csv through the upload field, posting the given
            // page as the form; each line is name;MAC;OU;site followed by three empty fields.
            Func<string, string, string> file = (form, content) => browser.PostFile(Import, form, Button, Upload, "computers.csv", System.Text.Encoding.UTF8.GetBytes(content));
            Assert.Contains("/Pages/OSD/Import.aspx", browser.Get("Pages/Dashboard/Index.aspx?action=import-computer"));
            string page = browser.Get(Import);
            // "00-11" is too short for a MAC, so the file is refused before validation.
            Assert.Contains("The MAC Address has an invalid format!", Browser.Text(file(page, name + ";00-11;" + ou + ";PS1;;;")));
            // The format help allows dashes between the MAC address's hex values.
            Assert.Contains("add_load(showRadwindowImportValidate)", file(page, name + ";" + Mac().Replace(':', '-') + ";" + ou + ";PS1;;;"));

            // Two lines, the second with an OU the portal does not know, so validation opens but
            // flags that line.
            page = file(page, name + ";" + Mac() + ";" + ou + ";PS1;;;\n" + name + "B;" + Mac() + ";NoSuchOU;PS1;;;");
            Assert.Contains("showRadwindowImportValidate", page);
            page = browser.Get(Validate);
            Assert.Contains(name + "B", page);
            Assert.Contains("OU Name entry does not exist", page);
            // With an invalid line the validation page disables its import button.
            Assert.Contains("disabled", Regex.Match(page, "<input[^>]*ButtonImport[^>]*>").Value);

            // A fresh import page with only the valid line.
            page = file(browser.Get(Import), name + ";" + Mac() + ";" + ou + ";PS1;;;");
            page = browser.Get(Validate);
            Assert.DoesNotContain("disabled", Regex.Match(page, "<input[^>]*ButtonImport[^>]*>").Value);
            browser.Post(Validate, page, Button);
            Assert.NotNull(PortalDatabase.Await(30, Browser.InstalledDb, "SELECT ResourceID FROM Computer WHERE Name = @p0 AND CMPresent = 1", name));
            // The MDT side stores the computer's name in ComputerIdentity.Description.
            Assert.NotNull(Row(Mdt, "SELECT ID FROM ComputerIdentity WHERE Description = @p0", name));
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OrganizationalUnit WHERE Name = @p0", ou);
        }

        [Fact]
        public void EditSavesTheMdtSettingsAndThePrimaryUser()
        {
            var browser = Browser.Installed();
            // Two OUs: the computer is added in the first and moved to the other by the edit.
            string ou = Name("OU"), other = Name("OU"), name = Name("WSEDT");
            AddOU(ou);
            AddOU(other);
            var computer = AddComputer(browser, name, ou);
            string edit = "Pages/OSD/Computer_Edit.aspx?ID=" + computer[0] + "&cmpPresent=True&isClient=False";
            string page = browser.Get(edit);
            Assert.Contains(name, page);
            // "0" posts the OU list with no OU chosen, which the editor refuses with "Select OU".
            string missing = browser.Post(edit, page, "ctl00$Content$ButtonSave", "ctl00$Content$DrpDwnLstOURad", "0");
            Assert.Contains("Select OU", Browser.Text(missing));
            // The notice leaves the dialog open for the user to choose an OU.
            Assert.DoesNotMatch("(?m)(^|;)RadClose\\(", missing);

            // Posts the first edit page again, now with the other OU and a primary user.
            page = browser.Post(edit, page, "ctl00$Content$ButtonSave", "ctl00$Content$DrpDwnLstOURad", Browser.Option(page, "ctl00$Content$DrpDwnLstOURad", other),
                "ctl00$Content$RadSearchBoxPrimaryUser", "CORP\\carol");
            Assert.Contains("RadClose(", page);
            var settings = Row(Mdt, "SELECT MachineObjectOU, OSInstall, JoinDomain FROM Settings WHERE Type = 'C' AND ID = @p0", computer[2]);
            // Besides the new OU, the save writes OSInstall YES and the domain garne.test into the
            // MDT settings.
            Assert.Equal(new object[] { "OU=" + other + ",DC=garne,DC=test", "YES", "garne.test" }, settings);
            // computer[1] is the ResourceID, passed as a long to match the site's column.
            Assert.NotNull(Row(Site, "SELECT RelationshipResourceID FROM SMS_UserMachineRelationship WHERE ResourceID = @p0 AND UniqueUserName = @p1", Convert.ToInt64(computer[1]), "CORP\\carol"));

            // A role the computer already has, whose package (7-Zip) has a variable, asks for its value on save.
            Browser.Sync("Software");
            string variable = "EditVar" + DateTime.Now.Ticks;
            // Gives the computer the role directly in MDT, with sequence 1, so no add dialog is
            // needed.
            PortalDatabase.Sql(Mdt, "INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES ('C', @p0, 1, 'Standard Workstation')", computer[2]);
            PortalDatabase.AddPackageVariable(variable, "PS100001", "en");
            string asked = browser.Post(edit, browser.Get(edit), "ctl00$Content$ButtonSave");
            Assert.Contains("add_load(ShowAssignPackageVariableForm)", asked);
            // The dialog stays open under the variable form, so the edit is saved once the values are given.
            Assert.DoesNotMatch("(?m)(^|;)RadClose\\(", asked);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SoftwareToMetaData WHERE FK_MetaDataID IN (SELECT ID FROM MetaData WHERE Variable = @p0)", variable);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OrganizationalUnit WHERE Name IN (@p0, @p1)", ou, other);
        }

        [Fact]
        public void DeleteRemovesTheComputerFromConfigMgrAndThePortal()
        {
            var browser = Browser.Installed();
            string name = Name("PXE");
            // Registers the computer on the site, then syncs so that the portal's list shows it.
            browser.Post(Register, browser.Get(Register), "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", name, "ctl00$Content$RadTextBoxMAC", Mac());
            Browser.Sync("Computer", "User");
            var computer = Row(Browser.InstalledDb, "SELECT ResourceID FROM Computer WHERE Name = @p0", name);
            string page = browser.Get(List);
            Assert.Contains(">" + name + "<", page);
            // Sends the menu's delete as a __doPostBack with target "$$RadMenu1_delete" and
            // argument "true", with the computer chosen through the hidden ResourceID field.
            page = browser.Post(List, page, "$$RadMenu1_delete|true", "ctl00$Content$HiddenFieldSelectedResourceID", computer[0].ToString());
            Assert.Contains("The computer is now being deleted", Browser.Text(page));
            // Polls the site up to 60 times at 500 ms, so for up to 30 seconds, until the computer
            // is gone.
            for (int i = 0; i < 60 && Row(Site, "SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", name) != null; i++)
                Thread.Sleep(500);
            Assert.Null(Row(Site, "SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", name));
            // The NOT EXISTS query yields a row only once the portal's Computer row is gone, so
            // Await waits for the deletion.
            Assert.NotNull(PortalDatabase.Await(30, Browser.InstalledDb, "SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM Computer WHERE Name = @p0)", name));
        }

        [Fact]
        public void OsdReadinessOfAComputerOnAPrimarySiteComparesItsRequiredDeploymentThere()
        {
            // A primary site below the central site PS1, whose provider is the same site database here.
            var browser = Browser.Installed();
            string name = Name("PXE");
            browser.Post(Register, browser.Get(Register), "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", name, "ctl00$Content$RadTextBoxMAC", Mac());
            var resourceId = Convert.ToInt32(Row(Site, "SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", name)[0]);
            // PS2 reports to PS1 and names the same server; SiteID is a new upper-case GUID in
            // braces.
            PortalDatabase.Sql(Site, "INSERT INTO SMS_Site (SiteCode, SiteID, SiteName, ServerName, Type, ReportingSiteCode, Version, BuildNumber, InstallDir) VALUES ('PS2', @p0, 'Primary Site 2', '127.0.0.1,1433', 2, 'PS1', '5.00.9096.1000', 9096, '')", "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}");
            try
            {
                // The computer is assigned to PS2 and has the one required OS deployment of the OSD collection.
                PortalDatabase.Sql(Site, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS2' WHERE ResourceID = @p0", resourceId);
                // The direct rule puts the computer into collection PS100010; its membership row
                // is then moved to PS2.
                new GarneRel.Core.Collection(SiteDatabase.Server).CreateDirectRule("PS100010", "SMS_R_System", (uint)resourceId);
                PortalDatabase.Sql(Site, "UPDATE SMS_FullCollectionMembership SET SiteCode = 'PS2' WHERE ResourceID = @p0", resourceId);
                Browser.Sync("Computer");
                // After the sync the portal must record PS2 as the computer's site.
                Assert.Equal("PS2", Row(Browser.InstalledDb, "SELECT SiteCode FROM Computer WHERE Name = @p0", name)[0]);

                string page = browser.Get(List);
                // Clicks the properties tab strip's fifth tab (index 4) for the chosen computer.
                page = browser.Post(List, page, "ctl00$Content$RadTabStripProperties|click:4", "ctl00$Content$HiddenFieldSelectedResourceID", resourceId.ToString());
                var tab = Browser.Text(page);
                Assert.Contains("OSD Deployments (Central Site) Deploy Windows 10", tab);
                Assert.Contains("OSD Deployments (Primary Site) Deploy Windows 10", tab);
                Assert.DoesNotContain("not yet replicated", page);
            }
            finally
            {
                // Runs whether or not the assertions pass, removing the rule and putting the site
                // rows back on PS1 so other tests see PS1 alone.
                new GarneRel.Core.Collection(SiteDatabase.Server).DeleteDirectRule("PS100010", name);
                PortalDatabase.Sql(Site, "UPDATE SMS_R_System_SMSAssignedSites SET SMSAssignedSites = 'PS1' WHERE ResourceID = @p0; UPDATE SMS_FullCollectionMembership SET SiteCode = 'PS1' WHERE ResourceID = @p0; DELETE FROM SMS_Site WHERE SiteCode = 'PS2'", resourceId);
            }
        }

        [Fact]
        public void InfoShowsTheComputerAndItsInstalledSoftware()
        {
            // 16777222 is the ResourceID the affinity test below opens as PC001.
            string page = Browser.Text(Browser.Installed().Get("Pages/Common/ViewInfo.aspx?ResourceID=16777222"));
            Assert.Contains("pc001.corp", page);
            Assert.Contains("CORP\\alice", page);
            Assert.Contains("7-Zip", page);
        }

        [Fact]
        public void AffinityEditorAddsAndRemovesAPrimaryUser()
        {
            Browser.Sync("Computer", "User");
            var browser = Browser.Installed();
            string uda = "Pages/UDA/UDA_Edit.aspx?resourceid=16777222&name=PC001&resourcetype=5", user = "CORP\\carol";
            string page = browser.Get(uda);
            Assert.Contains("Manage Primary Users for 'PC001'", page);
            // Runs the search box's search with the user's name before it is added.
            page = browser.Post(uda, page, "ctl00$Content$RadSearchBoxResources$search", "ctl00$Content$RadSearchBoxResources", user);
            page = browser.Post(uda, page, "ctl00$Content$RadButtonAdd");
            Assert.Contains(user, page);
            browser.Post(uda, page, "ctl00$Content$RadButtonSave");
            Assert.NotNull(Row(Site, "SELECT 1 FROM SMS_UserMachineRelationship WHERE ResourceID = 16777222 AND UniqueUserName = @p0", user));

            page = browser.Get(uda);
            // Finds the table row that shows the user and captures the __doPostBack target of its
            // remove link; the quotes around it are HTML-encoded as &#39;.
            var remove = Regex.Match(page, "<tr[^>]*>(?:(?!</tr>).)*" + Regex.Escape(user) + "(?:(?!</tr>).)*__doPostBack\\(&#39;([^&]*)&#39;", RegexOptions.Singleline);
            // "target|" posts that target with an empty event argument.
            page = browser.Post(uda, page, remove.Groups[1].Value + "|");
            // Only the table is checked, as the user's name may still appear elsewhere on the
            // page, such as in the search box.
            Assert.DoesNotContain(user, Regex.Match(page, "<table.*</table>", RegexOptions.Singleline).Value);
            browser.Post(uda, page, "ctl00$Content$RadButtonSave");
            Assert.Null(Row(Site, "SELECT 1 FROM SMS_UserMachineRelationship WHERE ResourceID = 16777222 AND UniqueUserName = @p0", user));
        }
    }
}
