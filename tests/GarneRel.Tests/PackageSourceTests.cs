/*
 * Drives the installed portal's package pages through Browser and checks both the returned page
 * text and the folders and files they leave under the repository share. Share is read from the
 * Repository row with DefaultCreate = 1 when the class is first used, and is created if absent.
 * Vendor seeds a uniquely named vendor tree with one release and its Package.xml, so each test
 * starts from release R1. Node pulls a tree node's postback index out of the rendered HTML, so
 * tests can expand, collapse or click nodes by their visible text. Form fields go to Browser.Post
 * as name/value pairs after the page and the control being fired.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Preparing a package's source in the software repository through the installed portal: the package, release
    /// and patch folders, the repository browsers, the file explorer and the file handler. The repository share is the
    /// local folder the seeded default Repository row names; each test makes its own uniquely named vendor in it.
    /// </summary>
    public class PackageSourceTests
    {
        /// <summary>
        /// Prefix of the content controls' posted names: Content + "RadButtonCreate" gives
        /// "ctl00$Content$RadButtonCreate".
        /// </summary>
        const string Content = "ctl00$Content$";
        /// <summary>
        /// Takes the first column of the first row, so if no row has DefaultCreate = 1 the indexer
        /// throws and type initialization fails for every test here.
        /// </summary>
        static readonly string Share = PortalDatabase.Sql(Browser.InstalledDb, "SELECT RepPath FROM Repository WHERE DefaultCreate = 1")[0][0].ToString();

        /// <summary>
        /// Runs after Share is initialized and before any test uses it; CreateDirectory does
        /// nothing when the folder already exists.
        /// </summary>
        static PackageSourceTests() { Directory.CreateDirectory(Share); }

        /// <summary>A new vendor folder in the share, with a release folder Application\1.0\X64_EN-US_R1 holding its source folder.</summary>
        static string Vendor(string prefix, string install = "")
        {
            // The Ticks suffix keeps names apart across tests and runs, e.g. "Fabrikam" plus the
            // tick count; the source path is Share\vendor\Viewer\1.0\X64_EN-US_R1\Windows.
            string vendor = prefix + DateTime.Now.Ticks, source = Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R1", "Windows");
            Directory.CreateDirectory(source);
            // install becomes the File inside Install and is empty by default; the file it names
            // is not written here.
            File.WriteAllText(Path.Combine(source, "Package.xml"), "<Package><ApplicationName>Viewer</ApplicationName><ApplicationManufacturer>" + vendor
                + "</ApplicationManufacturer><Install><File>" + install + "</File></Install></Package>");
            return vendor;
        }

        /// <summary>The postback argument of the tree node link showing text.</summary>
        static string Node(string page, string action, string text)
        {
            // Matches the anchor whose postback is 'RadTreeSources','click:index' (quotes
            // HTML-encoded as &#39;), an optional icon img, then the exact text followed by '<'.
            // For index "0_2" and action "expand" it returns "expand:0_2"; with no match the group
            // is empty and only "expand:" is returned.
            return action + ":" + Regex.Match(page, "RadTreeSources&#39;,&#39;click:([0-9_]+)&#39;\\)\"[^>]*>(<img[^>]*>)?" + Regex.Escape(text) + "<").Groups[1].Value;
        }

        [Fact]
        public void NewPackageCreatesTheSourceFoldersWithTheSettingsFile()
        {
            var browser = Browser.Installed();
            string vendor = "Contoso" + DateTime.Now.Ticks, page = browser.Get("new_package.aspx");
            page = browser.Post("new_package.aspx", page, Content + "RadButtonCreate", Content + "RadComboBoxVendors", vendor,
                Content + "TextBoxApplicationName", "Tool", Content + "TextBoxPackageVersion", "2.1", Content + "RadComboBoxPrograms$1", "on");

            // Without CheckBoxKeepOpen the answer is the script that closes the dialog rather than
            // a message.
            Assert.Contains("RadClose();", page);
            // This form's release folder is just the language, vendor\Tool\2.1\EN-US, with no
            // platform or R number.
            string release = Path.Combine(Share, vendor, "Tool", "2.1", "EN-US");
            Assert.True(Directory.Exists(Path.Combine(release, "Media", "Org")));
            string settings = File.ReadAllText(Path.Combine(release, "Windows", "Package.xml"));
            // The name joins vendor, application, version and language, e.g. "Contoso<ticks> Tool
            // 2.1_EN-US".
            Assert.Contains("<Name>" + vendor + " Tool 2.1_EN-US</Name>", settings);
            Assert.Contains("<Install>", settings);
            Assert.Contains("<Uninstall>", settings);
        }

        [Fact]
        public void NewReleaseCreatesTheNextReleaseFolder()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Fabrikam"), url = "pages/packages/newrelease.aspx", page = browser.Get(url);
            // Firing the dropdown itself (name plus "|") posts the vendor change, so the page
            // reloads that vendor's releases before Create.
            page = browser.Post(url, page, Content + "RadDropDownListVendors|", Content + "RadDropDownListVendors", Browser.Option(page, "RadDropDownListVendors", vendor));
            Assert.Contains("X64", Browser.Text(page));
            // From the seeded R1, Create must make R2, with UseWrapper set from the checked box.
            page = browser.Post(url, page, Content + "RadButtonCreate", Content + "CheckBoxKeepOpen", "on", Content + "CheckBoxUseWrapper", "on");

            Assert.Contains("New release folder has been created!", Browser.Text(page));
            string settings = File.ReadAllText(Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R2", "Windows", "Package.xml"));
            Assert.Contains("<ApplicationRelease>X64_EN-US_R2</ApplicationRelease>", settings);
            Assert.Contains("<UseWrapper>Yes</UseWrapper>", settings);
        }

        [Fact]
        public void NewReleaseListsTheLanguagesBesideAFolderWithOneUnderscore()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Wingtip"), url = "pages/packages/newrelease.aspx", page = browser.Get(url);
            // A folder of the platform that names no language, beside the release folder.
            Directory.CreateDirectory(Path.Combine(Share, vendor, "Viewer", "1.0", "X64_Backup"));
            // X64_Backup has only one underscore, so the language list must still come from
            // X64_EN-US_R1.
            page = browser.Post(url, page, Content + "RadDropDownListVendors|", Content + "RadDropDownListVendors", Browser.Option(page, "RadDropDownListVendors", vendor));
            Assert.Contains("EN-US", Browser.Text(page));
            page = browser.Post(url, page, Content + "RadButtonCreate", Content + "CheckBoxKeepOpen", "on");
            Assert.Contains("New release folder has been created!", Browser.Text(page));
            Assert.True(Directory.Exists(Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R2")));
        }

        [Fact]
        public void NewPatchCreatesTheNextPatchFolderOfTheRelease()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Northwind"), url = "pages/packages/newpatch.aspx", page = browser.Get(url);
            page = browser.Post(url, page, Content + "RadDropDownListVendors|", Content + "RadDropDownListVendors", Browser.Option(page, "RadDropDownListVendors", vendor));
            // Two Creates on the same page must number the patches Patch1 then Patch2 inside the
            // release's Windows folder.
            for (int patch = 1; patch <= 2; patch++)
            {
                page = browser.Post(url, page, Content + "RadButtonCreate", Content + "CheckBoxKeepOpen", "on");
                Assert.Contains("New patch folder has been created!", Browser.Text(page));
                Assert.True(Directory.Exists(Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R1", "Windows", "Patch" + patch)));
            }
        }

        [Fact]
        public void PackageSourceShowsTheVendorsPackagesAndImportsTheSelectedOne()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Litware", "setup.msi"), url = "pages/packages/packagesource.aspx", page = browser.Get(url);
            // Expanding the vendor loads Viewer and Windows beneath it; "[-]" in the text marks
            // the expanded node.
            page = browser.Post(url, page, Content + "RadTreeSources|" + Node(page, "expand", vendor));
            Assert.Contains(vendor + " [-] Viewer Windows", Browser.Text(page));
            // Vendor never writes the setup.msi named in the settings file, so the not-found
            // message is expected in the raw page.
            Assert.Contains("was not found or is inaccessible.", page);

            page = browser.Post(url, page, Content + "RadTreeSources|" + Node(page, "click", "Windows"));
            // With the Windows node selected, this toolbar click must answer with the script that
            // opens publishpackage.aspx titled Import Package.
            page = browser.Post(url, page, Content + "RadToolBarUpper|click:7");
            Assert.Contains("'/pages/packages/publishpackage.aspx','Import Package'", page);
        }

        [Fact]
        public void RepositoryContentListsTheReleasesOfAVendor()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Proseware", "setup.msi"), url = "pages/packages/repositorycontent.aspx", page = browser.Get(url);
            // The page expands the vendor nodes before their callbacks have loaded anything: collapse, then expand.
            page = browser.Post(url, page, Content + "RadTreeSources|" + Node(page, "collapse", vendor));
            page = browser.Post(url, page, Content + "RadTreeSources|" + Node(page, "expand", vendor));
            // The node carries the msi icon because the seeded settings file names setup.msi as
            // the install file.
            Assert.Contains("msi.png\" alt=\"\" />Viewer 1.0 X64_EN-US_R1<", page);
        }

        [Fact]
        public void FileExplorerReturnsTheChosenFileAndFolder()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Adatum"), root = Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R1");
            File.WriteAllText(Path.Combine(root, "Windows", "setup.msi"), "msi");
            // rootFolder is an escaped file-system path; pattern limits the listing to .msi files,
            // which is why Package.xml must not show.
            string url = "dialogs/fileexplorer.aspx?callerID=sourceFile&pattern=*.msi&rootFolder=" + Uri.EscapeDataString(root), page = browser.Get(url);
            page = browser.Post(url, page, Content + "RadFileExplorerMain|Windows");
            Assert.Contains("/X64_EN-US_R1/Windows/", Browser.Text(page));
            Assert.DoesNotContain("Package.xml", Browser.Text(page));

            page = browser.Post(url, page, Content + "RadButtonSave", Content + "HiddenFieldFileName", "setup.msi");
            // The dialog returns file name, folder relative to the root and callerID, joined by
            // "$$".
            Assert.Contains("RadClose('setup.msi$$Windows$$sourceFile')", page);

            // A folder outside the repositories is not browsed.
            string outside = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), vendor)).FullName;
            File.WriteAllText(Path.Combine(outside, "other.msi"), "msi");
            page = browser.Get("dialogs/fileexplorer.aspx?callerID=sourceFile&pattern=*.msi&rootFolder=" + Uri.EscapeDataString(outside));
            // Deleted before the assertion so a failure leaves no folder behind in the temp path.
            Directory.Delete(outside, true);
            Assert.DoesNotContain("other.msi", page);
        }

        [Fact]
        public void FileSystemHandlerServesFilesInsideARepositoryOnly()
        {
            var browser = Browser.Installed();
            // The path handed to the handler starts with the repository's Name, not its folder.
            string vendor = Vendor("Tailspin"), name = PortalDatabase.Sql(Browser.InstalledDb, "SELECT Name FROM Repository WHERE DefaultCreate = 1")[0][0].ToString();
            Assert.Contains("<ApplicationManufacturer>" + vendor, browser.Get("FileSystemHandler.ashx?path=" + name + "/" + vendor + "/Viewer/1.0/X64_EN-US_R1/Windows/Package.xml"));
            // A path that climbs out of the repository with ".." gets an empty body.
            Assert.Equal("", browser.Get("FileSystemHandler.ashx?path=" + name + "/../etc/hostname"));

            // A file whose name contains the repository's name is served too, as a download.
            string notes = vendor + "/Viewer/1.0/X64_EN-US_R1/Windows/Old" + name + ".txt";
            File.WriteAllText(Path.Combine(Share, notes), "Notes of " + vendor);
            // HttpClient is used here because Browser.Get returns only the body, and the test
            // needs the Content-Disposition header.
            var response = new System.Net.Http.HttpClient().GetAsync(Browser.InstalledUrl + "FileSystemHandler.ashx?path=" + name + "/" + notes).Result;
            Assert.Equal("Notes of " + vendor, response.Content.ReadAsStringAsync().Result);
            Assert.Equal("attachment", response.Content.Headers.ContentDisposition.DispositionType);
        }

        [Fact]
        public void PackageDefinitionListsTheElementsOfItsDefinitionFile()
        {
            // The page reads the definition file Wrapper.xml from the portal's web root.
            string file = Path.Combine(Browser.InstalledWeb, "Wrapper.xml"), element = "Detect" + DateTime.Now.Ticks;
            // The unique element name proves the page reads this file rather than any other copy.
            File.WriteAllText(file, "<Package><" + element + " /><Install>setup.exe</Install></Package>");
            try
            {
                // The text lists the elements in file order, so the new element comes right before
                // Install.
                Assert.Contains(element + " Install", Browser.Text(Browser.Installed().Get("pages/packages/packagedefinition.aspx")));
            }
            finally
            {
                // Removing Wrapper.xml in finally keeps the web root as it was even if the
                // assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void NewPackageRefusesAMissingVendorAndAnExistingFolder()
        {
            var browser = Browser.Installed();
            string vendor = "Wingtip" + DateTime.Now.Ticks, page = browser.Get("new_package.aspx");
            string[] fields = { Content + "TextBoxApplicationName", "Tool", Content + "TextBoxPackageVersion", "1.0" };
            // No vendor is posted, so the page refuses and no vendor folder may appear.
            Assert.Contains("Vendor is missing!", Browser.Text(browser.Post("new_package.aspx", page, Content + "RadButtonCreate", fields)));
            Assert.False(Directory.Exists(Path.Combine(Share, vendor)));

            // The same fields plus vendor and keep-open are posted twice from one page: the first
            // creates the folder, the second must be refused.
            fields = new[] { fields[0], fields[1], fields[2], fields[3], Content + "RadComboBoxVendors", vendor, Content + "CheckBoxKeepOpen", "on" };
            Assert.Contains("New package folder has been created!", Browser.Text(browser.Post("new_package.aspx", page, Content + "RadButtonCreate", fields)));
            Assert.Contains("Package folder already exists!", Browser.Text(browser.Post("new_package.aspx", page, Content + "RadButtonCreate", fields)));
        }

        [Fact]
        public void NewPatchRefusesAReleaseWithoutItsSourceFolder()
        {
            var browser = Browser.Installed();
            string vendor = Vendor("Fourth"), url = "pages/packages/newpatch.aspx";
            // Deleting the release's Windows folder leaves no source folder for the patch to go
            // into.
            Directory.Delete(Path.Combine(Share, vendor, "Viewer", "1.0", "X64_EN-US_R1", "Windows"), true);
            string page = browser.Get(url);
            page = browser.Post(url, page, Content + "RadDropDownListVendors|", Content + "RadDropDownListVendors", Browser.Option(page, "RadDropDownListVendors", vendor));
            page = browser.Post(url, page, Content + "RadButtonCreate", Content + "CheckBoxKeepOpen", "on");
            Assert.Contains("Could not create patch folder!", Browser.Text(page));
        }

        [Fact]
        public void PackageSourceShowsTheFoldersOfTheChosenRepository()
        {
            string name = "Archive" + DateTime.Now.Ticks, path = Path.Combine(Share, name);
            Directory.CreateDirectory(Path.Combine(path, "OldVendor"));
            // Registers a second repository that is default for neither create nor import, so it
            // must be picked by hand.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Repository (Name, RepPath, DefaultCreate, DefaultImport) VALUES (@p0, @p1, 0, 0)", name, path);
            try
            {
                var browser = Browser.Installed();
                string url = "pages/packages/packagesource.aspx", page = browser.Get(url), combo = Content + "RadToolBarUpper$ctl00$RadComboBoxRepository";
                // The page first shows the default repository, where OldVendor does not exist.
                Assert.DoesNotContain("OldVendor", Browser.Text(page));
                // Takes the option value the repository combo uses for the new repository's name.
                string index = Regex.Match(page, "<option value=\"(\\d+)\"[^>]*>\\s*" + name).Groups[1].Value;
                page = browser.Post(url, page, combo + "|", combo, index);
                // "[+]" shows OldVendor as a collapsed node of the chosen repository.
                Assert.Contains("[+] OldVendor", Browser.Text(page));
            }
            finally
            {
                // The row and folder are removed in finally so later tests see only the seeded
                // repositories.
                PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Repository WHERE Name = @p0", name);
                Directory.Delete(path, true);
            }
        }
    }
}
