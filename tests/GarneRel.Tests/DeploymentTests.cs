using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GarneRel.Core;
using GarneRel.Core.Threads;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Deploying software through the deployment wizard and watching its status, and cleaning or cloning a
    /// computer's software, through the installed portal. The wizard's lists read the portal's Computer, User
    /// and Software tables, which the Caching Service fills from the site database: its sync runs first.
    /// </summary>
    public class DeploymentTests
    {
        static DeploymentTests()
        {
            // The test databases' settings are read before the portal's classes start System.Web's configuration.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PortalDatabase).TypeHandle);
            Browser.Sync("Computer", "User", "Software");
        }

        private const string Wizard = "/pages/distribution/deploywizard.aspx?wizardtype=";
        private const string WizardControl = "ctl00$Content$RadWizardDeploy";

        /// <summary>What the wizard's script does when a row's Add button is clicked: a JSON call to the DistSelection web service in the session.</summary>
        private static void Select(Browser browser, string method, string json)
        {
            browser.PostJson("/Webservice/DistSelection.asmx/" + method, json);
        }

        /// <summary>The wizard's Software step: the named software's Add button, which adds it with its default action.</summary>
        private static void AddSoftware(Browser browser, string page, string name)
        {
            var add = Regex.Match(page, @"value=""(\w+)"" onclick=""return AddSoftware\((\d+), [^,]*, &quot;(\d+)&quot;[^>]*data-name=""" + Regex.Escape(name) + @"""");
            Assert.True(add.Success, name + " is not offered");
            Select(browser, "AddSoftware", string.Format("{{\"id\":{0},\"name\":\"{1}\",\"type\":\"{3}\",\"action\":\"{2}\"}}", add.Groups[2].Value, name, add.Groups[1].Value, add.Groups[3].Value));
        }

        /// <summary>The wizard's Resources step: the named computer's Add link.</summary>
        private static void AddComputer(Browser browser, string page, string name)
        {
            var add = Regex.Match(page, "data-name='" + name + @"' onclick='return AddResource\((\d+),");
            Assert.True(add.Success, name + " is not offered");
            Select(browser, "AddResource", string.Format("{{\"id\":{0},\"name\":\"{1}\",\"type\":\"Computer\"}}", add.Groups[1].Value, name));
        }

        private static List<object[]> Site(string sql, params object[] args) { return PortalDatabase.Sql(SiteDatabase.ConnectionString, sql, args); }

        /// <summary>A new collection with a direct rule for the computer and a deployment of Notepad++ on it, through the portal's own classes.</summary>
        private static string DeployedCollection(string computer)
        {
            var name = "Deployment test " + DateTime.Now.Ticks;
            var collection = new Collection(Settings.ConfigMgr_Server);
            var id = collection.CreateCollection(name, "", true, Collection.PERIODIC_REFRESH, false, "0");
            collection.CreateDirectRule(id, "SMS_R_System", Convert.ToUInt32(Site("SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", computer)[0][0]));
            new Deployment().CreateDeployment(id, "PS100002", "Install", name, "", Settings.AdvertisementFlags, Settings.AdvertisementRemoteClientFlags);
            return id;
        }

        private static bool IsMember(string collectionId, string computer)
        {
            return Site("SELECT r.ResourceID FROM SMS_CollectionRuleDirect r JOIN v_R_System s ON s.ResourceID = r.ResourceID WHERE r.CollectionID = @p0 AND s.Name0 = @p1", collectionId, computer).Count > 0;
        }

        [Fact]
        public void StandardWizardDeploysSoftwareToAComputer()
        {
            var browser = Browser.Installed();
            var page = browser.Get(Wizard + "standard");
            // The software grid's Type filter keeps only the packages.
            page = browser.Post(Wizard + "standard", page, WizardControl + "$RadComboBoxPackageType|", WizardControl + "$RadComboBoxPackageType", "1");
            Assert.DoesNotContain("data-name=\"Deploy Windows 10\"", page);
            AddSoftware(browser, page, "Notepad++ Team Notepad++ 8.1 English");
            page = browser.Post(Wizard + "standard", page, WizardControl + "|next");
            Assert.Contains("Deploy to an existing collection", Browser.Text(page));
            page = browser.Post(Wizard + "standard", page, WizardControl + "|next");
            AddComputer(browser, page, "PC002");
            Select(browser, "AddResource", string.Format("{{\"id\":{0},\"name\":\"carol\",\"type\":\"User\"}}", PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID FROM [User] WHERE Name = 'carol'")[0][0]));
            page = browser.Post(Wizard + "standard", page, WizardControl + "|next");
            page = browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            Assert.Contains("You must specify an assignment schedule.", Browser.Text(page));
            // A recurrence from the schedule dialog goes into the list on the client: the page's script posts it in the list's client state.
            const string ScheduleDialog = "/pages/packages/schedule.aspx?caller=assignmentschedule";
            var closed = browser.Post(ScheduleDialog, browser.Get(ScheduleDialog), "ctl00$Content$RadButtonOK", "ctl00$Content$RadioListReccurrence", "custom", "ctl00$Content$TbDailyRecurEvery", new Random().Next(2, 5000).ToString());
            var schedule = Regex.Match(closed, @"RadClose\('""([^$]*)\$\$([^$]*)\$\$assignmentschedule""'\)");
            Assert.True(schedule.Success, "no schedule returned");
            page = browser.Post(Wizard + "standard", page, WizardControl + "$RadToolBarAssignmentSchedule|click:0", WizardControl + "$RadListBoxAssigmentSchedules$ClientState",
                "{\"logEntries\":[{\"Type\":\"Insert\",\"Index\":0,\"Text\":\"" + schedule.Groups[1].Value + "\",\"Value\":\"" + schedule.Groups[2].Value + "\"}]}");
            Assert.Contains(schedule.Groups[1].Value, Browser.Text(page));
            // With a package variable on Notepad++, Finish first asks for its value on the computer.
            string variable = "DeployVar" + DateTime.Now.Ticks;
            PortalDatabase.AddPackageVariable(variable, "PS100002", "");
            page = browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            const string Variables = "/pages/distribution/assignmetadata.aspx";
            // With the computer on a site whose server does not answer, its variable cannot be written: Finish says so
            // and the wizard stays open (the computer list's Clear search reloads the computers with their site).
            const string Computers = "/pages/lists/computers.aspx", ClearSearch = "ctl00$Content$RadToolBarComputers|click:3";
            var siteCode = PortalDatabase.Sql(Browser.InstalledDb, "SELECT SiteCode FROM Computer WHERE Name = 'PC002'")[0][0];
            Site("INSERT INTO SMS_Site (SiteCode, SiteName, ServerName, Type, ReportingSiteCode) VALUES ('PS9', 'Secondary Site 9', '127.0.0.9', 1, 'PS1')");
            PortalDatabase.Sql(Browser.InstalledDb, "UPDATE Computer SET SiteCode = 'PS9' WHERE Name = 'PC002'");
            browser.Post(Computers, browser.Get(Computers), ClearSearch);
            var dialog = browser.Get(Variables);
            var field = Regex.Match(dialog, @"name=""([^""]*RadTextStringValue[^""]*)""").Groups[1].Value;
            browser.Post(Variables, dialog, "ctl00$Content$RadButtonOK", field, "C:\\Notes");
            var failed = browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            PortalDatabase.Sql(Browser.InstalledDb, "UPDATE Computer SET SiteCode = @p0 WHERE Name = 'PC002'", siteCode);
            Site("DELETE FROM SMS_Site WHERE SiteCode = 'PS9'");
            browser.Post(Computers, browser.Get(Computers), ClearSearch);
            Assert.Contains("Package variables failed", Browser.Text(failed));
            Assert.DoesNotContain("RadClose('", failed);
            dialog = browser.Get(Variables);
            field = Regex.Match(dialog, @"name=""([^""]*RadTextStringValue[^""]*)""").Groups[1].Value;
            Assert.Contains("CloseWindow();", browser.Post(Variables, dialog, "ctl00$Content$RadButtonOK", field, "C:\\Notes"));
            page = browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SoftwareToMetaData WHERE FK_MetaDataID IN (SELECT ID FROM MetaData WHERE Variable = @p0)", variable);

            Func<List<object[]>> deployed = () => Site("SELECT a.AdvertisementID FROM SMS_Advertisement a JOIN v_Collection c ON c.CollectionID = a.CollectionID WHERE c.Name = @p0 AND a.PackageID = 'PS100002' AND a.ProgramName = 'Install'", "Notepad++ Team Notepad++ 8.1 English Install");
            Assert.True(PortalDatabase.Eventually(() => deployed().Count > 0));
            var collectionId = (string)Site("SELECT CollectionID FROM v_Collection WHERE Name = @p0", "Notepad++ Team Notepad++ 8.1 English Install")[0][0];
            Assert.True(PortalDatabase.Eventually(() => IsMember(collectionId, "PC002")));
            Assert.Equal("C:\\Notes", Site("SELECT v.Value FROM SMS_MachineSettings_MachineVariables v JOIN v_R_System s ON s.ResourceID = v.ResourceID WHERE s.Name0 = 'PC002' AND v.Name = @p0", variable)[0][0]);

            // The status page shows the deployment's summary: its collection's member has sent no status yet.
            var deploymentId = (string)deployed()[0][0];
            Assert.True(PortalDatabase.Eventually(() => Site("SELECT NumberTotal FROM v_DeploymentSummary WHERE DeploymentID = @p0 AND NumberTotal > 0", deploymentId).Count > 0));
            var row = StatusRow(browser, deploymentId, out var statusPage);
            Assert.Contains("value=\"Notepad++\"", row);
            Assert.Contains("value=\"Notepad++ Team Notepad++ 8.1 English Install\"", row);
            Assert.Contains("value=\"Unknown\"", row);
            // Its drill-down, clicked on the same page, as rows with one deployment time may come in another order on the
            // next read, lists the member that has sent no status as unknown.
            var unknown = browser.Post("/pages/distribution/deploy.aspx", statusPage, Regex.Match(row, "name=\"([^\"]*NumberUnknown)\"").Groups[1].Value);
            Assert.Contains("PC002", Browser.Text(unknown));
            // The user gets a user collection of its own, limited to All Users and User Groups, and a deployment to it.
            Assert.True(PortalDatabase.Eventually(() => Site("SELECT m.ResourceID FROM SMS_FullCollectionMembership m JOIN SMS_Advertisement a ON a.CollectionID = m.CollectionID WHERE m.ResourceID = 2063597572 AND a.PackageID = 'PS100002'").Count > 0));

            // With the cache cleared, a task sequence deployed to a computer picked from the Resources grid gets its new
            // collection and its deployment at the first deployment.
            const string TaskSequence = "Deploy Windows 10 Install", Cache = "/pages/settings/cache.aspx";
            foreach (var old in Site("SELECT AdvertisementID FROM SMS_Advertisement WHERE CollectionID IN (SELECT CollectionID FROM v_Collection WHERE Name = @p0)", TaskSequence)) new Deployment().DeleteDeployment((string)old[0]);
            foreach (var old in Site("SELECT CollectionID FROM v_Collection WHERE Name = @p0", TaskSequence)) new Collection(Settings.ConfigMgr_Server).DeleteCollection((string)old[0]);
            browser.Post(Cache, browser.Get(Cache), "ctl00$Content$ButtonClear");
            page = browser.Post(Wizard + "standard", browser.Get(Wizard + "standard"), WizardControl + "$RadComboBoxPackageType|", WizardControl + "$RadComboBoxPackageType", "2");
            AddSoftware(browser, page, "Deploy Windows 10");
            page = browser.Post(Wizard + "standard", browser.Post(Wizard + "standard", page, WizardControl + "|next"), WizardControl + "|next");
            AddComputer(browser, page, "PC001");
            page = browser.Post(Wizard + "standard", page, WizardControl + "|next");
            page = browser.Post(Wizard + "standard", page, WizardControl + "$RadComboBoxPurpose|", WizardControl + "$RadComboBoxPurpose", "1");
            browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            Func<List<object[]>> sequenceDeployed = () => Site("SELECT a.CollectionID FROM SMS_Advertisement a JOIN v_Collection c ON c.CollectionID = a.CollectionID WHERE c.Name = @p0 AND a.PackageID = 'PS100006'", TaskSequence);
            Assert.True(PortalDatabase.Eventually(() => sequenceDeployed().Count > 0));
            Assert.True(PortalDatabase.Eventually(() => IsMember((string)sequenceDeployed()[0][0], "PC001")));
        }

        [Fact]
        public void WizardDeploysBesideTwoComputersThatConfigMgrDoesNotHave()
        {
            // Two computers known to MDT only, added to the list as the Computers page adds them, have no ResourceID; the others in the list are still deployed to.
            const string TaskSequence = "Deploy Windows 10 Install", Cache = "/pages/settings/cache.aspx";
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Computer WHERE Name LIKE 'MDTONLY%'");
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Computer (Name, InMDT, InConfigMgr, Client) VALUES ('MDTONLY1', 1, 0, 0), ('MDTONLY2', 1, 0, 0)");
            foreach (var old in Site("SELECT CollectionID FROM v_Collection WHERE Name = @p0", TaskSequence)) new Collection(Settings.ConfigMgr_Server).DeleteCollection((string)old[0]);
            var browser = Browser.Installed();
            browser.Post(Cache, browser.Get(Cache), "ctl00$Content$ButtonClear");
            var page = browser.Post(Wizard + "standard", browser.Get(Wizard + "standard"), WizardControl + "$RadComboBoxPackageType|", WizardControl + "$RadComboBoxPackageType", "2");
            AddSoftware(browser, page, "Deploy Windows 10");
            page = browser.Post(Wizard + "standard", browser.Post(Wizard + "standard", page, WizardControl + "|next"), WizardControl + "|next");
            AddComputer(browser, page, "PC001");
            foreach (var id in PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID, Name FROM Computer WHERE Name LIKE 'MDTONLY%'")) Select(browser, "AddResource", "{\"id\":" + id[0] + ",\"name\":\"" + id[1] + "\",\"type\":\"Computer\"}");
            page = browser.Post(Wizard + "standard", page, WizardControl + "|next");
            page = browser.Post(Wizard + "standard", page, WizardControl + "$RadComboBoxPurpose|", WizardControl + "$RadComboBoxPurpose", "1");
            browser.Post(Wizard + "standard", page, WizardControl + "|finish");
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Computer WHERE Name LIKE 'MDTONLY%'");
            Func<List<object[]>> deployed = () => Site("SELECT a.CollectionID FROM SMS_Advertisement a JOIN v_Collection c ON c.CollectionID = a.CollectionID WHERE c.Name = @p0 AND a.PackageID = 'PS100006'", TaskSequence);
            Assert.True(PortalDatabase.Eventually(() => deployed().Count > 0 && IsMember((string)deployed()[0][0], "PC001")));
        }

        [Fact]
        public void WizardOpenedFromTheUsersListFiltersSoftwareByCategory()
        {
            // One category links Notepad++ and a task sequence, which the wizard does not offer when it is opened from the users list;
            // a second one, left unchecked at first, makes checking the first a single check and not a check of all.
            var category = "Deployment category " + DateTime.Now.Ticks;
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Category (Name) VALUES (@p0), (@p1)", category, category + " other");
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO SoftwareToCategory (FK_SoftwareID, FK_CategoryID) SELECT s.ID, c.ID FROM Software s, Category c WHERE s.Name IN ('Notepad++ Team Notepad++ 8.1 English', 'Deploy Windows 10') AND c.Name = @p0", category);
            try
            {
                // The users list's Deploy menu on bob opens the wizard.
                var browser = Browser.Installed();
                const string Users = "/pages/lists/users.aspx";
                browser.Post(Users, browser.Get(Users), "$$RadMenu1_deploy|true", "ctl00$Content$HiddenFieldSelectedResourceID", PortalDatabase.Sql(Browser.InstalledDb, "SELECT ResourceID FROM [User] WHERE Name = 'bob'")[0][0].ToString());
                var page = browser.Get(Wizard + "standard");
                const string Categories = WizardControl + "$RadComboBoxCategories";
                var boxes = Regex.Matches(page, @"name=""" + Regex.Escape(Categories) + @"\$(\d+)""[^>]*>\s*([^<]*)<");
                Assert.NotEmpty(boxes);
                var fields = new List<string>();
                foreach (Match box in boxes)
                    if (box.Groups[2].Value.Trim() == category) fields.AddRange(new[] { Categories + "$" + box.Groups[1].Value, "on" });
                Assert.Equal(2, fields.Count);
                // Checking the category leaves the task sequence out of the software list instead of failing.
                page = browser.Post(Wizard + "standard", page, Categories + "|", fields.ToArray());
                Assert.DoesNotContain("something went wrong", Browser.Text(page));
                // Checking every category lists Notepad++ without the task sequence.
                fields.Clear();
                foreach (Match box in boxes) fields.AddRange(new[] { Categories + "$" + box.Groups[1].Value, "on" });
                page = browser.Post(Wizard + "standard", page, Categories + "|", fields.ToArray());
                Assert.DoesNotContain("something went wrong", Browser.Text(page));
                Assert.Contains("data-name=\"Notepad++ Team Notepad++ 8.1 English\"", page);
                Assert.DoesNotContain("data-name=\"Deploy Windows 10\"", page);
            }
            finally
            {
                PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SoftwareToCategory WHERE FK_CategoryID IN (SELECT ID FROM Category WHERE Name LIKE @p0)", category + "%");
                PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Category WHERE Name LIKE @p0", category + "%");
            }
        }

        [Fact]
        public void SoftwareOrderDeploymentAddsEveryClientOfAMixedList()
        {
            // A computer, a user and a second computer: each gets into the collection of its kind.
            var name = "Mixed clients " + DateTime.Now.Ticks;
            var packages = new DataTable();
            foreach (var column in new[] { "PackageID", "PackageName", "InstallType", "Rerun" }) packages.Columns.Add(column);
            packages.Rows.Add("PS100002", name, "Install", "False");
            var clients = new DataTable();
            foreach (var column in new[] { "Name", "ResourceID", "ResourceType" }) clients.Columns.Add(column);
            foreach (var client in new[] { "PC001", "carol", "PC002" })
                clients.Rows.Add(client, (client == "carol" ? PortalDatabase.Sql(Browser.InstalledDb, "SELECT ResourceID FROM [User] WHERE Name = @p0", client) : Site("SELECT ResourceID FROM v_R_System WHERE Name0 = @p0", client))[0][0].ToString(), client == "carol" ? "User" : "Computer");
            new DistributePackageThread(packages, clients, (Core.DAL.PackageDeploymentTemplateItem)null, "", false).DistributeSO();
            var devices = (string)Site("SELECT CollectionID FROM v_Collection WHERE Name = @p0", name + " Install")[0][0];
            Assert.True(IsMember(devices, "PC001"));
            Assert.True(IsMember(devices, "PC002"));
            Assert.Equal(1, Site("SELECT r.ResourceID FROM SMS_CollectionRuleDirect r JOIN v_Collection c ON c.CollectionID = r.CollectionID WHERE c.Name = @p0", name + " UserInstall").Count);
        }

        /// <summary>The deployment's row on the status page, over all time, and that page.</summary>
        private static string StatusRow(Browser browser, string deploymentId, out string page)
        {
            const string status = "/pages/distribution/deploy.aspx", interval = "ctl00$Content$RadToolBarDeployments$ctl00$RadComboBoxInterval";
            page = browser.Post(status, browser.Get(status), interval + "|", interval, "8");
            var row = Regex.Match(page, "<tr[^>]*>((?!</tr>).)*>" + deploymentId + "<((?!</tr>).)*</tr>", RegexOptions.Singleline);
            Assert.True(row.Success, deploymentId + " is not on the status page");
            return row.Value;
        }

        [Fact]
        public void QuickWizardDeploysSoftwareWithADeploymentTemplate()
        {
            // An "Available" package deployment template with an "After log on" schedule, made in the Settings template wizard (combos post their item's index).
            var browser = Browser.Installed();
            var template = "Quick deployment " + DateTime.Now.Ticks;
            const string templateWizard = "/pages/settings/packagedeploymenttemplatewizard.aspx", templateControl = "ctl00$Content$RadWizardAppDeploymentWizard";
            var templatePage = browser.Post(templateWizard, browser.Get(templateWizard), templateControl + "$RadButtonAddAssignmentSchedule", templateControl + "$RadComboBoxAssignmentSchedule", "1");
            browser.Post(templateWizard, templatePage, templateControl + "|finish", templateControl + "$RadTextBoxName", template, templateControl + "$RadComboBoxPurpose", "1");
            Assert.Equal(2L, Convert.ToInt64(PortalDatabase.Sql(Browser.InstalledDb, "SELECT Purpose FROM PackageDeploymentTemplate WHERE TemplateName = @p0", template)[0][0]));

            // 7-Zip's earlier deployment to the wizard's collection goes first, so that the wizard makes a new one.
            const string collection = "Igor Pavlov 7-Zip 19.00 English Install";
            const string deployments = "SELECT a.AdvertisementID, a.OfferType, c.CollectionID, a.AdvertFlags FROM SMS_Advertisement a JOIN v_Collection c ON c.CollectionID = a.CollectionID WHERE c.Name = @p0 AND a.PackageID = 'PS100001' AND a.ProgramName = 'Install'";
            foreach (var old in Site(deployments, collection))
                new Deployment().DeleteDeployment((string)old[0]);
            // Package variables that other tests (OsdTests) give 7-Zip go too: with them Finish opens the variables dialog instead of deploying.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE m FROM SoftwareToMetaData m JOIN Software s ON s.ID = m.FK_SoftwareID WHERE s.PackageID = 'PS100001'");

            var page = browser.Get(Wizard + "quick");
            AddSoftware(browser, page, "Igor Pavlov 7-Zip 19.00 English");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|next");
            AddComputer(browser, page, "PC001");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|next");
            const string templates = WizardControl + "$RadComboBoxDeploymentTemplates";
            var option = Regex.Match(page, @"<option value=""(\d+)""[^>]*>\s*" + template + @"\s*</option>");
            Assert.True(option.Success, template + " is not offered");
            page = browser.Post(Wizard + "quick", page, templates + "|", templates, option.Groups[1].Value);
            page = browser.Post(Wizard + "quick", page, WizardControl + "|finish");

            // The template's purpose makes the deployment available, not required, and its schedule runs it after log on (0x200).
            Assert.True(PortalDatabase.Eventually(() => Site(deployments, collection).Count > 0), Browser.Text(page));
            var deployment = Site(deployments, collection)[0];
            Assert.Equal(2L, Convert.ToInt64(deployment[1]));
            Assert.Equal(0x200L, Convert.ToInt64(deployment[3]) & 0x200);
            Assert.True(PortalDatabase.Eventually(() => IsMember((string)deployment[2], "PC001")));
        }

        [Fact]
        public void WizardAsksForSoftwareAndForADeploymentTemplate()
        {
            var browser = Browser.Installed();
            var page = browser.Get(Wizard + "quick");
            Select(browser, "ClearSoftwareList", "{}");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|next");
            Assert.Contains("No software has been selected.", Browser.Text(page));

            AddSoftware(browser, page, "Notepad++ Team Notepad++ 8.1 English");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|next");
            AddComputer(browser, page, "PC002");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|next");
            page = browser.Post(Wizard + "quick", page, WizardControl + "|finish");
            // The quick wizard deploys only with a deployment template.
            Assert.Matches("no deployment templates assigned|select a Deployment Template", Browser.Text(page));
        }

        [Fact]
        public void DeploymentStatusShowsTheSiteSummaries()
        {
            var browser = Browser.Installed();
            var page = browser.Get("/pages/distribution/deploy.aspx");
            const string interval = "ctl00$Content$RadToolBarDeployments$ctl00$RadComboBoxInterval";
            page = browser.Post("/pages/distribution/deploy.aspx", page, interval + "|", interval, "8");
            // The seeded OSD deployment: one computer in progress.
            Assert.Contains("value=\"Deploy Windows 10\"", page);
            Assert.Contains("value=\"In Progress\"", page);
        }

        [Fact]
        public void CleanRemovesTheComputerFromItsCollections()
        {
            var collectionId = DeployedCollection("CM01");
            var browser = Browser.Installed();
            var page = browser.Get("/pages/distribution/clean.aspx?name=CM01");
            Assert.Contains(collectionId, Browser.Text(page));
            browser.Post("/pages/distribution/clean.aspx?name=CM01", page, "ctl00$Content$RadButtonClean");
            Assert.True(PortalDatabase.Eventually(() => !IsMember(collectionId, "CM01")));
        }

        [Fact]
        public void CleanShowsAndCleansTheComputerPickedInItsList()
        {
            var collectionId = DeployedCollection("CM01");
            var browser = Browser.Installed();
            const string clean = "/pages/distribution/clean.aspx?name=SRV001", computers = "ctl00$Content$RadComboBoxComputers";
            var page = browser.Get(clean);
            page = browser.Post(clean, page, "", computers, "CM");
            page = browser.Post(clean, page, "", computers, "CM01");
            Assert.Contains(collectionId, Browser.Text(page));
            browser.Post(clean, page, "ctl00$Content$RadButtonClean");
            Assert.True(PortalDatabase.Eventually(() => !IsMember(collectionId, "CM01")));
        }

        [Fact]
        public void CloneCopiesTheSoftwareOntoAnotherComputer()
        {
            var collectionId = DeployedCollection("SRV001");
            var browser = Browser.Installed();
            const string clone = "/pages/distribution/clone.aspx?name=SRV001", destination = "ctl00$Content$RadComboBoxDestination";
            var page = browser.Get(clone);
            page = browser.Post(clone, page, "", destination, "CM");
            page = browser.Post(clone, page, "", destination, "CM01");
            Assert.Contains(collectionId, Browser.Text(page.Substring(page.IndexOf("RadGridNewPackages"))));
            browser.Post(clone, page, "ctl00$Content$RadButtonClone");
            Assert.True(PortalDatabase.Eventually(() => IsMember(collectionId, "CM01")));
        }

        [Fact]
        public void ImportAddsTheFilesComputersToTheDeploymentList()
        {
            var browser = Browser.Installed();
            const string import = "/pages/distribution/importresources.aspx";
            var page = browser.Get(import);
            Select(browser, "ClearResourceList", "{}");
            // The file step's Next posts the chosen file, as the browser sends a form with a file input.
            page = browser.PostFile(import, page, "ctl00$Content$RadWizardImport|next", "ctl00$Content$RadWizardImport$RadUpload1", "computers.csv",
                Encoding.UTF8.GetBytes("Name,Owner\r\nPC001,alice\r\nNOSUCH" + DateTime.Now.Ticks + ",bob\r\n"));
            Assert.Contains("computers_", Browser.Text(page));
            browser.Post(import, page, "ctl00$Content$RadWizardImport|finish");

            var list = browser.PostJson("/Webservice/DistSelection.asmx/GetResourceList", "{}");
            Assert.Contains("\"Name\":\"PC001\"", list);
            Assert.DoesNotContain("NOSUCH", list);
        }

        [Fact]
        public void ImportReadsSemicolonFilesAndRowsAfterAShortOne()
        {
            var browser = Browser.Installed();
            const string import = "/pages/distribution/importresources.aspx";
            // The name is the second column; a row without it does not end the import.
            var page = browser.Get(import);
            Select(browser, "ClearResourceList", "{}");
            page = browser.PostFile(import, page, "ctl00$Content$RadWizardImport|next", "ctl00$Content$RadWizardImport$RadUpload1", "computers.csv",
                Encoding.UTF8.GetBytes("Owner,Name\r\nalice,PC001\r\nbob\r\ncarol,PC002\r\n"));
            browser.Post(import, page, "ctl00$Content$RadWizardImport|finish");
            var list = browser.PostJson("/Webservice/DistSelection.asmx/GetResourceList", "{}");
            Assert.Contains("\"Name\":\"PC001\"", list);
            Assert.Contains("\"Name\":\"PC002\"", list);

            // A file separated by semicolons gets its columns from that separator.
            page = browser.Get(import);
            Select(browser, "ClearResourceList", "{}");
            page = browser.PostFile(import, page, "ctl00$Content$RadWizardImport|next", "ctl00$Content$RadWizardImport$RadUpload1", "computers.csv",
                Encoding.UTF8.GetBytes("Owner;Name\r\nalice;PC003\r\n"));
            browser.Post(import, page, "ctl00$Content$RadWizardImport|finish");
            Assert.Contains("\"Name\":\"PC003\"", browser.PostJson("/Webservice/DistSelection.asmx/GetResourceList", "{}"));
        }
    }
}
