using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>Publishing packages and applications to ConfigMgr through the portal's wizards and their dialogs.</summary>
    public class PublishTests
    {
        const string W = "ctl00$Content$RadWizardPubWizard$";
        static readonly string Site = new SqlConnectionStringBuilder(Browser.InstalledDb) { InitialCatalog = "CM_PS1" }.ConnectionString;

        /// <summary>The wizards offer the site's software that the sync has put in the portal.</summary>
        static PublishTests()
        {
            Browser.Sync("Software");
        }

        [Fact]
        public void PublishPackageCreatesPackageProgramsAndDistribution()
        {
            string name = "Pkg " + DateTime.Now.Ticks, url = "/pages/packages/publishpackage.aspx";
            var browser = Browser.Installed();
            // The distribution points' update schedule, as the Schedule... button's dialog returns it to the page.
            string dialog = "/pages/packages/schedule.aspx?caller=dpschedule", schedule = Regex.Match(browser.Post(dialog, browser.Get(dialog), "ctl00$Content$RadButtonOK",
                "ctl00$Content$RadioListReccurrence", "custom", "ctl00$Content$TbDailyRecurEvery", "3"), "RadClose\\('\"([^$]*)\\$\\$").Groups[1].Value;
            // Several files picked at once all go into the package's source folder.
            string page = UploadFiles(browser, url, SourcePage(browser, url), name + ".cmd", "setup.ini");
            Assert.True(File.Exists(Path.Combine(SourceFolder(name), "setup.ini")));
            // Install runs a program of the package searched for first, a postback before the one that keeps Install's settings.
            page = browser.Post(url, page, "", W + "RadSearchBoxRunFirstPackage", "Igor Pavlov 7-Zip 19.00 English", W + "RadSearchBoxRunFirstPackage$search", "x");
            // The page's script adds the add program dialog's "Repair" and removes "Uninstall" on the client, then picks Repair:
            // the list's client state carries the changes.
            page = browser.Post(url, page, W + "RadComboBoxPrograms|", W + "RadComboBoxPrograms", "1", W + "RadTextBoxCommandLine", "setup.cmd /install",
                W + "CheckBoxRunAnotherProgram", "on", W + "RadComboBoxRunFirstProgram", Browser.Option(page, "RadComboBoxRunFirstProgram", "Install"),
                W + "RadComboBoxPrograms$ClientState", "{\"logEntries\":[{\"Type\":\"Insert\",\"Index\":2,\"Text\":\"Repair\",\"Value\":\"repair\"},{\"Type\":\"Remove\",\"Index\":1}]}",
                W + "RadTextBoxPackageName", name, W + "RadTextBoxManufacturer", "Acme", W + "RadTextBoxVersion", "1.0", W + "distributionPointOptions$RadComboBoxDP$0", "on",
                W + "distributionPointOptions$CheckBoxPackageUpdateDPOnSchedule", "on", W + "distributionPointOptions$HiddenDPScheduleUpdateValue", schedule,
                W + "distributionPointOptions$CheckBoxPackageWinPETranferMulticastOnly", "on");
            // Going back to Install shows the program it runs first; going on to Repair keeps it.
            page = browser.Post(url, page, W + "RadComboBoxPrograms|", W + "RadComboBoxPrograms", "0");
            Assert.Matches("selected=\"selected\">\\s*Install\\s*</option>", Regex.Match(page, "<select[^>]*RadComboBoxRunFirstProgram.*?</select>", RegexOptions.Singleline).Value);
            page = browser.Post(url, page, W + "RadComboBoxPrograms|", W + "RadComboBoxPrograms", "1");
            page = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadTextBoxCommandLine", "setup.cmd /repair");

            Assert.Contains("RadClose('true')", page);
            Assert.Equal(1, PortalDatabase.Await(30, Browser.InstalledDb, "SELECT PackageTypeID FROM Software WHERE Name = @p0", name)[0]);
            object[] package = PortalDatabase.Sql(Site, "SELECT PackageID, RefreshPkgSourceFlag, RefreshSchedule, Description, PkgFlags FROM SMS_Package WHERE Name = @p0 AND Manufacturer = 'Acme'", name).Single();
            string id = (string)package[0];
            Assert.Equal(true, package[1]);
            Assert.NotEmpty((string)package[2]);
            // The user descriptions, left empty through the wizard's postbacks, stay empty.
            Assert.Equal("", package[3] + "");
            // "Transfer this package only via multicast" sets its own flag, not the encryption flag.
            Assert.Equal(0x00100000, Convert.ToInt32(package[4]) & 0x00300000);
            Assert.Equal(new[] { "Install|setup.cmd /install|", "Repair|setup.cmd /repair|" },
                PortalDatabase.Sql(Site, "SELECT ProgramName, CommandLine, Description FROM SMS_Program WHERE PackageID = @p0 ORDER BY ProgramName", id).Select(r => r[0] + "|" + r[1] + "|" + r[2]));
            Assert.Contains("CM01.corp.local", (string)PortalDatabase.Sql(Site, "SELECT ServerNALPath FROM SMS_DistributionPoint WHERE PackageID = @p0", id).Single()[0]);
            Assert.Equal("PS100001;;Install", PortalDatabase.Sql(Site, "SELECT DependentProgram FROM SMS_Program WHERE PackageID = @p0 AND ProgramName = 'Install'", id).Single()[0] + "");
            // The software list, refreshed and filtered to the package, counts that distribution point in its Distribution Points column.
            string list = "Pages/Lists/Software.aspx", filter = "ctl00$Content$RadGridSoftware$ctl00$ctl00$f$";
            page = browser.Get(list);
            page = browser.Post(list, page, Regex.Match(page, "__doPostBack\\(&#39;([^&]*RadToolBarSoftware[^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>Refresh</a>").Result("$1|$2"));
            page = browser.Post(list, page, filter + "Filter_PackageID", filter + "FilterTextBox_PackageID", id);
            Assert.Matches("<td>" + id + "</td><td>Acme</td><td>1.0</td><td>[^<]*</td><td>1</td>", page);

            // "Run another program first" offers the programs of the package searched for.
            page = browser.Post(url, browser.Get(url), "", W + "RadSearchBoxRunFirstPackage", "Igor Pavlov 7-Zip 19.00 English", W + "RadSearchBoxRunFirstPackage$search", "x");
            Assert.NotEqual("", Browser.Option(page, "RadComboBoxRunFirstProgram", "Uninstall"));
            // The program dialog adds a program to the new package, which has no language.
            dialog = "/pages/packages/program.aspx";
            page = browser.Get(dialog);
            foreach (string text in new[] { name.Substring(0, 4), name })
                page = browser.Post(dialog, page, "ctl00$Content$RadComboBox1|", "ctl00$Content$RadComboBox1", text);
            browser.Post(dialog, page, "ctl00$Content$RadButtonCreate", "ctl00$Content$TextBoxProgramName", "Custom");
            Assert.Single(PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_Program WHERE PackageID = @p0 AND ProgramName = 'Custom'", id));
            // A zipped source whose Package.xml names each program's file: Install's MSI gets a quiet msiexec command, picking Uninstall shows its own file.
            page = Upload(browser, url, SourcePage(browser, url), name + ".zip", Wrapped("install.msi", "remove.cmd"));
            Assert.Contains("value=\"msiexec.exe /i install.msi /q /l*v ", page);
            page = browser.Post(url, page, W + "RadComboBoxPrograms|", W + "RadComboBoxPrograms", "1");
            Assert.Contains("value=\"remove.cmd\"", page);
            // Picking Install again shows its msiexec command, quiet and not quoted as a whole.
            Assert.Contains("value=\"msiexec.exe /i install.msi /q /l*v ", browser.Post(url, page, W + "RadComboBoxPrograms|", W + "RadComboBoxPrograms", "0"));
        }

        [Fact]
        public void PublishApplicationCreatesApplicationWithDeploymentType()
        {
            string name = "App" + DateTime.Now.Ticks, url = "/pages/packages/publishapplication.aspx";
            var browser = Browser.Installed();
            // An application template with a requirement of 4096 MB and "Install for user", made just before, is loaded into the wizard.
            string form = "/pages/settings/applicationtemplatewizard.aspx", template = browser.Get(form);
            template = browser.Post(form, template, W + "RadComboBoxDTs|", W + "RadComboBoxDTs", Browser.Option(template, "RadComboBoxDTs", "Script Installer"), W + "RadComboBoxReqCategories", Browser.Option(template, "RadComboBoxReqCategories", "Device"));
            template = browser.Post(form, template, W + "RadComboBoxReqConditions|", W + "RadComboBoxReqConditions", Browser.Option(template, "RadComboBoxReqConditions", "Total physical memory"));
            template = browser.Post(form, template, W + "RadButtonReqAdd", W + "RadComboBoxReqOperators", Browser.Option(template, "RadComboBoxReqOperators", "Greater than"), W + "RadTextBoxReqSingleValue", "4096");
            browser.Post(form, template, W.TrimEnd('$') + "|finish", W + "RadTextBoxName", name, W + "RadTextBoxUninstallProgram", name + ".cmd /u",
                W + "RadComboBoxInstallBehaviour", Browser.Option(template, "RadComboBoxInstallBehaviour", "Install for user"),
                W + "RadComboBoxDTEnforceBehavior", Browser.Option(template, "RadComboBoxDTEnforceBehavior", "The software install program might force a device restart"));
            string page = UploadFiles(browser, url, SourcePage(browser, url), name + ".cmd", "setup.ini");
            Assert.True(File.Exists(Path.Combine(SourceFolder(name), "setup.ini")));
            // The upload's postback leaves the fixed lists without a second copy of their entries.
            Assert.Single(Regex.Matches(page, "'HKEY_LOCAL_MACHINE'").Cast<Match>());
            page = browser.Post(url, page, W + "RadButtonLoadTemplate", W + "RadComboBoxPubProfile", Browser.Option(page, "RadComboBoxPubProfile", name));
            Assert.Contains("Greater than 4096 MB", Browser.Text(page));
            Assert.Contains("value=\"" + name + ".cmd /u\"", page);
            Assert.Contains("value=\"" + name + ".cmd\"", page);
            // The seeded application Contoso Timesheet is superseded and required first; a CPU speed requirement is added.
            foreach (string box in new[] { "RadComboBoxSupersedence", "RadComboBoxDependencies" })
                foreach (string text in new[] { "Contoso", "Contoso Timesheet" })
                    page = browser.Post(url, page, W + box + "|", W + box, text);
            page = browser.Post(url, page, W + "RadButtonAdd");
            page = browser.Post(url, page, W + "RadComboBoxReqCategories|", W + "RadComboBoxReqCategories", Browser.Option(page, "RadComboBoxReqCategories", "Device"));
            page = browser.Post(url, page, W + "RadButtonReqAdd", W + "RadComboBoxReqConditions", Browser.Option(page, "RadComboBoxReqConditions", "CPU speed"), W + "RadTextBoxReqSingleValue", "2048");
            // A second requirement on CPU speed, less than 3333 MHz, is added beside it.
            page = browser.Post(url, page, W + "RadButtonReqAdd", W + "RadComboBoxReqOperators", Browser.Option(page, "RadComboBoxReqOperators", "Less than"), W + "RadTextBoxReqSingleValue", "3333");
            page = FinishApplication(browser, page, name);

            Assert.Contains("RadClose('true')", page);
            Assert.Equal(6000, PortalDatabase.Await(30, Browser.InstalledDb, "SELECT PackageTypeID FROM Software WHERE Name = @p0", name)[0]);
            object[] app = PortalDatabase.Sql(Site, "SELECT ModelName, PackageID, NumberOfDeploymentTypes, SDMPackageXML FROM SMS_Application WHERE LocalizedDisplayName = @p0 AND IsLatest = 1", name).Single();
            Assert.Equal(1, app[2]);
            Assert.Contains("Acme", (string)app[3]);
            // The supersedence, dependency and requirement rules are saved in revisions after the first.
            Func<string, string> latest = n => (string)PortalDatabase.Sql(Site, "SELECT SDMPackageXML FROM SMS_Application WHERE LocalizedDisplayName = @p0 AND IsLatest = 1", n).Single()[0];
            Assert.True(PortalDatabase.Eventually(() => new[] { ">NotPresent<", "Web Portal Dependency Group", "WebConsole_RequirementRule_" }.All(latest(name).Contains)));
            // The template's uninstall command and its 4096 MB (times 1024 * 1024) are saved beside the 2048 and 3333 MHz added, each kept as typed.
            Assert.True(PortalDatabase.Eventually(() => new[] { ">" + name + ".cmd /u<", ">4294967296<", ">2048<", ">3333<" }.All(latest(name).Contains)));
            // The template's "Install for user" runs the installer in the user's context.
            Assert.Contains("ApplicationManagement.ExecutionContext\">User</Field>", latest(name));
            Assert.Equal("Script", PortalDatabase.Sql(Site, "SELECT Technology FROM SMS_DeploymentType WHERE AppModelName = @p0 AND IsLatest = 1", app[0]).Single()[0]);
            Assert.Equal(2, PortalDatabase.Sql(Site, "SELECT ServerNALPath FROM SMS_DistributionPoint WHERE PackageID = @p0", app[1]).Count);

            // Detected by a folder instead, with the estimated installation time box left empty and the task sequence box ticked without a requirement:
            // the rule names the folder the user gives, and the application may be installed from a task sequence.
            page = Upload(browser, url, SourcePage(browser, url), name + "F.cmd");
            page = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadDropDownTreeDP$EmbeddedTree$c", "0", W + "RadComboBoxDetection", "1",
                W + "RadioButtonListFileSystem", "folder", W + "RadTextBoxFileOrFolder", @"C:\Program Files\Acme\" + name, W + "RadTextBoxInstallCommand", name + "F.cmd",
                W + "RadNumericTextBoxEstimatedTime", "", W + "CheckboxTS", "on");
            Assert.Contains("RadClose('true')", page);
            string rule = (string)PortalDatabase.Await(30, Site, "SELECT SDMPackageXML FROM SMS_Application WHERE LocalizedDisplayName = @p0 AND IsLatest = 1", name + "F")?[0];
            Assert.Contains(">Folder</Field>", rule);
            Assert.Contains(">" + name + "</Field><Field Name=\"&lt;Path&gt;k__BackingField\" Type=\"System.String\">C:\\Program Files\\Acme</Field>", rule);
            Assert.Contains("&lt;AutoInstall&gt;k__BackingField\" Type=\"System.Boolean\">True<", rule);
            // Detected by a file that is on the client devices and not on the web server: the rule names the file and its folder.
            page = Upload(browser, url, SourcePage(browser, url), name + "E.cmd");
            page = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadDropDownTreeDP$EmbeddedTree$c", "0", W + "RadComboBoxDetection", "1",
                W + "RadioButtonListFileSystem", "file", W + "RadTextBoxFileOrFolder", @"C:\Program Files\Contoso\" + name + ".exe", W + "RadTextBoxInstallCommand", name + "E.cmd");
            Assert.Contains("RadClose('true')", page);
            rule = (string)PortalDatabase.Await(30, Site, "SELECT SDMPackageXML FROM SMS_Application WHERE LocalizedDisplayName = @p0 AND IsLatest = 1", name + "E")?[0];
            Assert.Contains(">File</Field>", rule);
            Assert.Contains(">" + name + ".exe</Field><Field Name=\"&lt;Path&gt;k__BackingField\" Type=\"System.String\">C:\\Program Files\\Contoso</Field>", rule);
            // An App-V 5 package picked as the source selects the App-V 5 deployment type.
            page = Upload(browser, url, SourcePage(browser, url), name + "V.appv");
            Assert.Matches("selected=\"selected\">\\s*App-V 5\\s*</option>", Regex.Match(page, "<select[^>]*RadComboBoxDeploymentType.*?</select>", RegexOptions.Singleline).Value);
            // A second application supersedes and requires the first, whose stored definition the wizard reads back.
            string second = name + "b";
            browser = Browser.Installed();
            page = Upload(browser, url, SourcePage(browser, url), second + ".cmd");
            foreach (string box in new[] { "RadComboBoxSupersedence", "RadComboBoxDependencies" })
                foreach (string text in new[] { name.Substring(0, name.Length - 1), name })
                    page = browser.Post(url, page, W + box + "|", W + box, text);
            FinishApplication(browser, browser.Post(url, page, W + "RadButtonAdd"), second);
            Assert.True(PortalDatabase.Eventually(() => PortalDatabase.Sql(Site, "SELECT 1 FROM SMS_Application WHERE LocalizedDisplayName = @p0", second).Count > 0
                && new[] { ">NotPresent<", "Web Portal Dependency Group" }.All(latest(second).Contains)));
        }

        [Fact]
        public void WizardsRefuseIncompleteInput()
        {
            string name = "Bad " + DateTime.Now.Ticks, url = "/pages/packages/publishpackage.aspx";
            var browser = Browser.Installed();
            string page = Upload(browser, url, SourcePage(browser, url), name + ".cmd");
            string refused = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadTextBoxPackageName", name, W + "RadTextBoxCommandLine", "setup.cmd");
            Assert.Contains("No Distribution Points or groups selected!", Browser.Text(refused));
            refused = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadTextBoxPackageName", name, W + "RadTextBoxCommandLine", "setup.cmd", W + "distributionPointOptions$RadComboBoxDP$0", "on");
            Assert.Contains("The program 'Uninstall' does not have a command line defined.", Browser.Text(refused));

            url = "/pages/packages/publishapplication.aspx";
            page = Upload(browser, url, SourcePage(browser, url), name + ".cmd");
            refused = browser.Post(url, page, W.TrimEnd('$') + "|finish", W + "RadDropDownTreeDP$EmbeddedTree$c", "0", W + "RadComboBoxDetection", "2", W + "RadTextBoxInstallCommand", "setup.cmd");
            Assert.Contains("Registry \"Key\" field is required and cannot be empty", Browser.Text(refused));
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT PackageID FROM v_Package WHERE Name LIKE @p0", name + "%"));
        }

        [Fact]
        public void DialogsReturnTheChosenValues()
        {
            var browser = Browser.Installed();
            string url = "/pages/packages/program_add.aspx?exclude=Install,Uninstall", page = browser.Get(url);
            Assert.Contains("A program with the name 'Install' already exists", Browser.Text(browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", "Install")));
            Assert.Contains("RadClose('Repair')", browser.Post(url, page, "ctl00$Content$RadButtonOK", "ctl00$Content$RadTextBoxName", "Repair"));

            // The dialog starts every schedule now; its display text is the schedule's cache key, which saving the same schedule again replaces.
            url = "/pages/packages/schedule.aspx?caller=dpschedule";
            int days = new Random().Next(2, 5000);
            string closed = browser.Post(url, browser.Get(url), "ctl00$Content$RadButtonOK", "ctl00$Content$RadioListReccurrence", "custom", "ctl00$Content$TbDailyRecurEvery", days.ToString());
            Assert.Matches("RadClose\\('\"Occurs every " + days + " Days effective [^$]*\\$\\$instance of SMS_ST_RecurInterval [^$]*DaySpan = " + days + "; }\\$\\$dpschedule\"'\\)", closed);
            closed = browser.Post(url, browser.Get(url), "ctl00$Content$RadButtonOK", "ctl00$Content$RadioListReccurrence", "custom", "ctl00$Content$TbDailyRecurEvery", days.ToString());
            Assert.Contains("RadClose('\"Occurs every " + days + " Days effective ", closed);

            url = "/dialogs/programflag.aspx?value=16";
            page = browser.Post(url, browser.Get(url), "EVERYUSER|", "DEFAULT_PROGRAM", "on", "EVERYUSER", "on");
            Assert.Contains("value=\"65552\"", page);
            Assert.Contains("window.returnValue='65552'", browser.Post(url, page, "ButtonSubmit"));

            // The supersedence dialog lists the deployment types of the application added; OK, a later postback, keeps them and closes it.
            url = "/supersedence_addedit.aspx";
            page = browser.Post(url, browser.Get(url), "", "ctl00$Content$RadAutoCompleteBoxSupersede", "Contoso Timesheet");
            Assert.Contains("<td>Contoso Timesheet - Windows Installer (*.msi file)</td>", page);
            Assert.Matches("CDATA\\[\\s*RadClose\\(\\);", browser.Post(url, page, "ctl00$Content$RadButtonOK"));
        }

        [Fact]
        public void NewMenuOpensThePublishWizards()
        {
            var browser = Browser.Installed();
            // Each action opens its wizard, and the page then posts back to its bare path, so that a postback opens none.
            foreach (var wizard in new[] { new[] { "create-software-package", "'/pages/packages/publishpackage.aspx','Create New Software Package','950px','630px'" },
                new[] { "create-software-application", "'/pages/packages/publishapplication.aspx','Create New Software Application','950px','540px'" } })
            {
                string page = browser.Get("Pages/Dashboard/Index.aspx?action=" + wizard[0]);
                Assert.Contains(wizard[1], page);
                Assert.Contains("action=\"/Pages/Dashboard/Index.aspx\"", page);
            }
        }

        /// <summary>The wizard's first page with a new software source of its own chosen.</summary>
        static string SourcePage(Browser browser, string url)
        {
            string name = "Source " + DateTime.Now.Ticks, folder = Path.Combine(Path.GetTempPath(), name.Replace(' ', '_'));
            Directory.CreateDirectory(folder);
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Repository (Name, RepPath, DefaultCreate, DefaultImport) VALUES (@p0, @p1, 0, 0)", name, folder);
            string page = browser.Get(url);
            var options = Regex.Matches(Regex.Match(page, "<select[^>]*RadComboBoxPackageSource.*?</select>", RegexOptions.Singleline).Value, "<option value=\"(\\d+)\"[^>]*>\\s*([^<]*?)\\s*<");
            string index = options.Cast<Match>().Single(m => m.Groups[2].Value == name).Groups[1].Value;
            return Regex.Replace(page, "(<select[^>]*RadComboBoxPackageSource[^>]*>)(.*?)(</select>)", m => m.Groups[1].Value + m.Groups[2].Value.Replace(" selected=\"selected\"", "")
                .Replace("<option value=\"" + index + "\"", "<option selected=\"selected\" value=\"" + index + "\"") + m.Groups[3].Value, RegexOptions.Singleline);
        }

        /// <summary>Finishes the application wizard with a registry detection rule and a script installer named after the application.</summary>
        static string FinishApplication(Browser browser, string page, string name)
        {
            return browser.Post("/pages/packages/publishapplication.aspx", page, W.TrimEnd('$') + "|finish", W + "RadDropDownTreeDP$EmbeddedTree$c", "0", W + "RadComboBoxDetection", "2",
                W + "RadTextBoxKey", "SOFTWARE\\Acme\\" + name, W + "RadTextBoxEquals", "1.0", W + "RadTextBoxInstallCommand", name + ".cmd", W + "RadTextBoxManufacturer", "Acme");
        }

        /// <summary>Picks a source file as the upload box does: the form posted back with the file, its target "RadAsyncUploadSource".</summary>
        static string Upload(Browser browser, string url, string page, string fileName, byte[] content = null)
        {
            return browser.PostFile(url, page, "RadAsyncUploadSource|", W + "RadAsyncUploadSource", fileName, content ?? Encoding.ASCII.GetBytes("@echo setup\r\n"));
        }

        /// <summary>Picks several source files at once in the upload box.</summary>
        static string UploadFiles(Browser browser, string url, string page, params string[] fileNames)
        {
            return browser.PostFiles(url, page, "RadAsyncUploadSource|", W + "RadAsyncUploadSource", fileNames, Encoding.ASCII.GetBytes("@echo setup\r\n"));
        }

        /// <summary>The package folder that an upload whose first file is named after name made in the software source of <see cref="SourcePage"/>.</summary>
        static string SourceFolder(string name)
        {
            return Directory.GetDirectories(Path.GetTempPath(), "Source_*").Select(d => Path.Combine(d, name)).Single(Directory.Exists);
        }

        /// <summary>A zipped source folder with the wrapper's Windows\Package.xml naming the file of each program.</summary>
        static byte[] Wrapped(string install, string uninstall)
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("Windows/Package.xml").Open()))
                writer.Write("<Package><Install><File>" + install + "</File></Install><Uninstall><File>" + uninstall + "</File></Uninstall></Package>");
            return zip.ToArray();
        }

    }
}
