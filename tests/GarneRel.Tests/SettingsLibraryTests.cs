/*
 * Drives the installed portal's settings pages over HTTP through Browser and checks the results in
 * the portal database through Scalar and in the portal's Configuration.xml through Config. Each
 * Post is given the page text it follows on from, so every post builds on a page that Get or an
 * earlier Post returned. Link, Value, Closed and Ticked read that markup with regular expressions
 * to find postback targets, field values, a dialog closing itself and ticked grid rows. Most tests
 * build names from DateTime.Now.Ticks so reruns do not collide, create an item through its dialog
 * or wizard, read it back, edit it and delete it. Settings pages keep the page as first fetched
 * and post it back with Save at the end to restore the earlier values.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// The settings of views, publishing profiles, software-library folders and naming,
    /// program and task-sequence defaults, software sources, platforms, languages, templates, detection scripts, return
    /// codes, categories and OS types through the installed portal over HTTP. Pages shown in the overview tabs and
    /// popups are opened directly, as their frames do. Settings a test changes are saved back to what they were.
    /// </summary>
    public class SettingsLibraryTests
    {
        /// <summary>
        /// S prefixes the settings page paths and C the names of controls in the content area, so C
        /// + "RadTextBoxName" posts as "ctl00$Content$RadTextBoxName".
        /// </summary>
        const string S = "Pages/Settings/", C = "ctl00$Content$";

        /// <summary>
        /// Returns the first column of the first row, or null when the query finds nothing.
        /// Assert.Null(Scalar(...)) therefore proves a row is gone, while the (int) casts elsewhere
        /// throw a NullReferenceException when the expected row was never written.
        /// </summary>
        static object Scalar(string sql, params object[] args)
        {
            var rows = PortalDatabase.Sql(Browser.InstalledDb, sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>
        /// The file is read again on every call, so an assertion made just after a save sees what
        /// that save wrote.
        /// </summary>
        static string Config() { return File.ReadAllText(Path.Combine(Browser.InstalledWeb, "Configuration.xml")); }

        /// <summary>The postback target of the first link with this text after the marker (a grid row's command button).</summary>
        static string Link(string page, string marker, string text)
        {
            // The marker is escaped and matched literally, but the text is used as a pattern. Lazy
            // matching over newlines picks the first __doPostBack link with an empty argument
            // after the first occurrence of the marker. The target stops at '&' because the page
            // writes the quotes as &#39;.
            Match m = Regex.Match(page, Regex.Escape(marker) + ".*?__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + text, RegexOptions.Singleline);
            Assert.True(m.Success, "no " + text + " after " + marker);
            // The trailing "|" gives the "target|argument" form with an empty argument, like
            // "$$RadMenuView_edit|true" in the posts below.
            return m.Groups[1].Value + "|";
        }

        /// <summary>The value of a field as the page shows it.</summary>
        static string Value(string page, string name)
        {
            // The name is escaped and may sit anywhere in the tag. A tag without a value attribute
            // yields "", and HtmlDecode turns an encoded "&amp;" back into "&".
            string input = Regex.Match(page, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>").Value;
            return System.Net.WebUtility.HtmlDecode(Regex.Match(input, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>Whether the dialog closed itself (the startup script GUI.CloseRadWindow registers).</summary>
        internal static bool Closed(string page) { return Regex.IsMatch(page, "(?<!return )RadClose\\(\\);"); }

        /// <summary>Whether the grid row holding this text has its check box ticked.</summary>
        static bool Ticked(string page, string text)
        {
            // After the cell holding the text, the tempered token (?:(?!</tr>).)*? keeps the
            // search inside the same row. A ticked check box in a later row therefore does not
            // count.
            return Regex.IsMatch(page, Regex.Escape(text) + "</td>(?:(?!</tr>).)*?<input[^>]*type=\"checkbox\"[^>]*checked=\"checked\"", RegexOptions.Singleline);
        }

        /// <summary>
        /// The computer view is built with one filter expression, previewed, saved with an extra
        /// column, reopened, opened from the list, and deleted.
        /// </summary>
        [Fact]
        public void ComputerViewsAreDefinedWithAFilterAndListedEditedAndDeleted()
        {
            // The preview lists the portal's computers, which the Caching Service's computer sync fills.
            Browser.Sync("Computer");
            // Each query below runs against the portal database, so the preview at 347 depends on
            // the sync having finished before the form is fetched.
            var browser = Browser.Installed();
            // cond is the prefix of the field, function and value controls of the filter builder's
            // first expression.
            string name = "Site CM " + DateTime.Now.Ticks, form = S + "ComputerView_AddEdit.aspx", cond = C + "RadFilterQueryBuilder$ctl01$ctl01$";
            string page = browser.Get(form);
            // Posts the AddExpression link's own target first, so the next post's page holds the
            // controls named by cond.
            page = browser.Post(form, page, Regex.Match(page, "__doPostBack\\(&#39;([^&]*AddExpression)&#39;").Groups[1].Value + "|");
            // Toolbar click:0 refreshes the preview with the filter Name StartsWith "CM0", which
            // must keep the synced CM01.
            page = browser.Post(form, page, C + "RadToolBarComputers|click:0", cond + "field", "Name", cond + "fn", "StartsWith", cond + "v1", "CM0");
            Assert.Contains("CM01", Browser.Text(page));
            // RadComboboxColumns$10 ticks the column at index 10. Reopening the view at 356 shows
            // it as the checked "ID" column.
            page = browser.Post(form, page, C + "RadButtonSave", C + "RadTextBoxName", name, C + "RadToolBarComputers$ctl00$RadComboboxColumns$10", "on");
            Assert.True(Closed(page));
            int id = (int)Scalar("SELECT ID FROM ComputerView WHERE Name = @p0", name);
            // The chosen columns are stored apart from the view, in GridColumnData under the
            // view's ColumnDataKey.
            Assert.NotNull(Scalar("SELECT ColumnData FROM GridColumnData WHERE [Key] = (SELECT ColumnDataKey FROM ComputerView WHERE ID = @p0)", id));

            page = browser.Get(form + "?ID=" + id);
            Assert.Equal(name, Value(page, C + "RadTextBoxName"));
            Assert.Matches("<option selected=\"selected\" value=\"StartsWith\">", page);
            Assert.Contains("RadComboboxColumns$10\" checked=\"checked\" />ID<", page);

            string list = S + "ComputerView.aspx";
            page = browser.Get(list);
            Assert.Contains(name, page);
            // The list's context menu acts on the ID and type written into its hidden fields. Edit
            // answers with the dialog URL that carries the view's ID.
            page = browser.Post(list, page, "$$RadMenuView_edit|true", C + "HiddenFieldSelectedID", id.ToString(), C + "HiddenFieldSelectedType", "Computer View");
            Assert.Contains("ComputerView_AddEdit.aspx?ID=" + id, page);
            // Toolbar click:2 answers with the user view dialog, not the computer view one.
            page = browser.Post(list, page, C + "RadToolBarViews|click:2");
            Assert.Contains("UserView_AddEdit.aspx", page);
            page = browser.Post(list, page, "$$RadMenuView_delete|true", C + "HiddenFieldSelectedID", id.ToString(), C + "HiddenFieldSelectedType", "Computer View");
            Assert.Contains("The Computer View has been deleted", page);
            Assert.Null(Scalar("SELECT ID FROM ComputerView WHERE ID = @p0", id));
        }

        [Fact]
        public void PublishingProfilesAreSavedAndEdited()
        {
            var browser = Browser.Installed();
            string name = "Profile " + DateTime.Now.Ticks, form = S + "PublishingProfile_AddEdit.aspx", g = C + "RadPanelBarTemplate$ctl00$";
            // One post fills and saves the new profile. CheckBoxForce32bit lives in the second
            // panel (ctl01), the other fields in the first (ctl00).
            string page = browser.Post(form, browser.Get(form), C + "ButtonSave", g + "RadTextBoxName", name, g + "CheckBoxWOL", "on", g + "CheckBoxAllowFallback", "on", C + "RadPanelBarTemplate$ctl01$CheckBoxForce32bit", "on");
            Assert.True(Closed(page));
            int id = (int)Scalar("SELECT ID FROM PublishingProfile WHERE Name = @p0", name);
            // Priority is compared through ToString because its column type is not fixed here. A
            // new profile gets 1.
            Assert.Equal("1", Scalar("SELECT Priority FROM PublishingProfile WHERE ID = @p0", id).ToString());

            page = browser.Get(form + "?ID=" + id);
            Assert.Equal(name, Value(page, g + "RadTextBoxName"));
            Assert.Matches("name=\"" + Regex.Escape(g + "CheckBoxWOL") + "\"[^>]*checked", page);
            // Saved again under a new name, the profile keeps its 32-bit choice, download fallback and logging options.
            Assert.True(Closed(browser.Post(form + "?ID=" + id, page, C + "ButtonSave", g + "RadTextBoxName", name + " renamed")));
            // The rename post sends only the name. Every other field comes from the page loaded at
            // 380, which is why the values checked next survive it.
            Assert.Equal(name + " renamed", Scalar("SELECT Name FROM PublishingProfile WHERE ID = @p0", id));
            Assert.True(Convert.ToBoolean(Scalar("SELECT Forcex86 FROM PublishingProfile WHERE ID = @p0", id)));
            Assert.Equal("21", Scalar("SELECT ContentDownload FROM PublishingProfile WHERE ID = @p0", id).ToString());
            Assert.Equal("l*vv", Scalar("SELECT MSILoggingOptions FROM PublishingProfile WHERE ID = @p0", id));
        }

        [Fact]
        public void SoftwareLibraryFoldersAndNamingAreSaved()
        {
            var browser = Browser.Installed();
            string form = S + "package.aspx", p = C + "RadPanelBarSoftwareLibrary$ctl00$";
            string page = browser.Get(form);
            // The unchanged page is kept so that posting it with Save at 411 writes the earlier
            // folder and naming settings back.
            string original = page;
            Assert.Contains("Word Viewer 2013", page);
            // The check box is both the postback target and the field ticked, so the page posts
            // back at once. The preview name then gains the version, as "Word Viewer 2013
            // 15.0.4420.1017".
            page = browser.Post(form, page, p + "CheckBoxNamingIncludeVersion", p + "CheckBoxNamingIncludeVersion", "on");
            Assert.Contains("Word Viewer 2013 15.0.4420.1017", page);
            // The folder path is display text. The hidden folder ID is what the configuration
            // stores as PackageRootFolderID, as 404 checks.
            page = browser.Post(form, page, C + "ButtonSave", p + "RadiobuttonListPackageRoot", "1", p + "RadTextBoxConfigMgrPackageFolder", "Application Management/Packages/Portal",
                C + "HiddenFieldPackageFolderId", "16777217");
            Assert.Contains("Settings saved", page);
            Assert.Contains("<PackageRootFolderID>16777217</PackageRootFolderID>", Config());
            Assert.Matches("<PackageNamingIncludeVersion>True</PackageNamingIncludeVersion>", Config());

            page = browser.Get(form);
            Assert.Equal("Application Management/Packages/Portal", Value(page, p + "RadTextBoxConfigMgrPackageFolder"));
            // The browse button answers with the folder picker titled "Define Package Root".
            page = browser.Post(form, page, p + "RadButtonBrowseFolder");
            Assert.Contains("Define Package Root", page);
            browser.Post(form, original, C + "ButtonSave");
            // Restoring from the original page must remove the folder ID the test saved.
            Assert.DoesNotContain("<PackageRootFolderID>16777217", Config());
        }

        [Fact]
        public void ProgramAndTaskSequenceDefaultsAreSaved()
        {
            var browser = Browser.Installed();
            string form = S + "Program.aspx", original = browser.Get(form);
            // Saves a repair command line and flag value. Both land in the configuration file, as
            // the check on its text shows.
            string page = browser.Post(form, original, C + "ButtonSave", C + "TextBoxRepairCommandLine", "msiexec /fa setup.msi /qn", C + "TextBoxRepairProgramFlag", "135308288");
            Assert.Contains("Settings saved!", page);
            Assert.Contains("msiexec /fa setup.msi /qn", Config());
            // An image button posts its click point as .x/.y fields with an empty target. The
            // response opens ProgramFlag.aspx with the saved flag as its value query.
            page = browser.Post(form, browser.Get(form), "", C + "ImageButtonRepairProgramFlag.x", "1", C + "ImageButtonRepairProgramFlag.y", "1");
            Assert.Contains("ProgramFlag.aspx?value=135308288", page);
            browser.Post(form, original, C + "ButtonSave");
            Assert.DoesNotContain("msiexec /fa setup.msi /qn", Config());

            form = S + "TaskSequence.aspx";
            original = browser.Get(form);
            // A program flag that is not a number is refused with an error. Both saves start from
            // the original page, so the refused post leaves nothing behind for the next one.
            page = browser.Post(form, original, C + "ButtonSave", C + "TextBoxPreFix", "GR-", C + "TextBoxProgramFlags", "not a number");
            Assert.Contains("Error saving settings:", page);
            page = browser.Post(form, original, C + "ButtonSave", C + "TextBoxPreFix", "GR-", C + "TextBoxProgramFlags", "128");
            Assert.Contains("Settings saved !", page);
            Assert.Equal("GR-", Value(browser.Get(form), C + "TextBoxPreFix"));
            // Posting the original page restores the prefix and flags this test changed.
            browser.Post(form, original, C + "ButtonSave");
        }

        [Fact]
        public void SoftwareSourcesAreAddedMadeDefaultAndDeleted()
        {
            var browser = Browser.Installed();
            // The folder is created before saving because the dialog refuses a path it cannot
            // write to, as 753 shows.
            string name = "Source " + DateTime.Now.Ticks, dir = Path.Combine(Path.GetTempPath(), name.Replace(' ', '_')), form = S + "PackageShares_AddEdit.aspx";
            Directory.CreateDirectory(dir);
            // The current default source for new packages is remembered so it can be made default
            // again at 458. It is null when there is none.
            object defaultShare = Scalar("SELECT ID FROM Repository WHERE DefaultCreate = 1");
            string page = browser.Post(form, browser.Get(form), C + "ButtonSave", C + "TextBoxName", name, C + "TextBoxPath", dir, C + "CheckBoxDefaultCreateShare", "on");
            Assert.True(Closed(page));
            int id = (int)Scalar("SELECT ID FROM Repository WHERE Name = @p0", name);
            // Scalar reads the first matching row, so this holds when the new source is the first
            // source marked DefaultCreate.
            Assert.Equal(id, Scalar("SELECT ID FROM Repository WHERE DefaultCreate = 1"));

            string list = S + "packageshares.aspx";
            page = browser.Get(list);
            Assert.True(Ticked(page, name));
            page = browser.Post(list, page, "$$RadMenuPS_edit|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("PackageShares_AddEdit.aspx?ID=" + id, page);
            // The save posts a null value for the check box. Afterwards the row has DefaultCreate
            // 0 and still DefaultImport 1, which 457 requires together.
            page = browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "ButtonSave", C + "CheckBoxDefaultCreateShare", null);
            Assert.True(Closed(page));
            Assert.Equal(id, Scalar("SELECT ID FROM Repository WHERE DefaultImport = 1 AND DefaultCreate = 0 AND ID = @p0", id));
            // The source the new one displaced becomes default again before the new one is
            // deleted.
            if (defaultShare != null) PortalDatabase.Sql(Browser.InstalledDb, "UPDATE Repository SET DefaultCreate = 1 WHERE ID = @p0", defaultShare);
            page = browser.Post(list, browser.Get(list), "$$RadMenuPS_delete|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("Software Source has been deleted", page);
            Assert.Null(Scalar("SELECT ID FROM Repository WHERE ID = @p0", id));

            form = S + "Software.aspx";
            // The original page restores the package settings file name at 468.
            string original = browser.Get(form);
            page = browser.Post(form, original, C + "ButtonSave", C + "DropDownListPackageSettingsFilename", "wrapper.xml");
            Assert.Contains("<PackageSettingsFilename>wrapper.xml</PackageSettingsFilename>", Config());
            Assert.Matches("<option selected=\"selected\" value=\"wrapper.xml\">", browser.Get(form));
            browser.Post(form, original, C + "ButtonSave");
        }

        [Fact]
        public void PlatformsAreAddedEditedMadeDefaultAndDeleted()
        {
            var browser = Browser.Installed();
            // The modulo keeps the name to at most 8 digits after "x". b adds "-arm" and later
            // becomes the edited name.
            string a = "x" + DateTime.Now.Ticks % 100000000, b = a + "-arm", form = S + "Platforms_AddEdit.aspx", list = S + "Platforms.aspx";
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "ButtonAddPlatforms", C + "TextBoxPlatform", a)));
            // The second platform is saved as default, so its row shows a ticked check box at 480.
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "ButtonAddPlatforms", C + "TextBoxPlatform", "tmp" + a, C + "CheckBoxDefaultPlatform", "on")));
            string page = browser.Get(list);
            Assert.Contains(">" + a + "<", page);
            Assert.True(Ticked(page, "tmp" + a));
            // Link finds the Edit button in the "tmp" row. The response carries the dialog URL
            // whose ID 482 captures.
            page = browser.Post(list, page, Link(page, ">tmp" + a + "<", "Edit"));
            Match edit = Regex.Match(page, "Platforms_AddEdit.aspx\\?ID=(\\d+)");
            Assert.True(edit.Success);
            page = browser.Get(form + "?ID=" + edit.Groups[1].Value);
            Assert.Equal("tmp" + a, Value(page, C + "TextBoxPlatform"));
            // Saving through the ID edits the same platform, so 489 checks that "tmp" + a is gone
            // and not kept beside b.
            Assert.True(Closed(browser.Post(form + "?ID=" + edit.Groups[1].Value, page, C + "ButtonAddPlatforms", C + "TextBoxPlatform", b)));
            page = browser.Get(list);
            Assert.Contains(">" + b + "<", page);
            Assert.DoesNotContain(">tmp" + a + "<", page);

            page = browser.Post(list, page, Link(page, ">" + a + "<", "Delete"));
            Assert.DoesNotContain(">" + a + "<", page);
            page = browser.Post(list, page, Link(page, ">" + b + "<", "Delete"));
            Assert.DoesNotContain(">" + b + "<", page);
            // After deleting b, the Platforms element of the configuration no longer names it.
            Assert.DoesNotMatch("<Platforms>[^<]*" + b, Config());
        }

        [Fact]
        public void LanguagesAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string lang = "NL-" + DateTime.Now.Ticks % 100000000, form = S + "Folder_AddEdit.aspx", list = S + "Folder.aspx";
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "ButtonAddLanguageAndCountry", C + "TextBoxLanguage", lang)));
            // The language's key is LACID, used as the selected ID for the list's menu and for the
            // edit URL.
            int id = (int)Scalar("SELECT LACID FROM LanguageAndCountry WHERE Value = @p0", lang);
            string page = browser.Get(list);
            Assert.Contains(lang, page);
            page = browser.Post(list, page, "$$RadMenuLang_edit|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("Folder_AddEdit.aspx?ID=" + id, page);
            page = browser.Get(form + "?ID=" + id);
            Assert.Equal(lang, Value(page, C + "TextBoxLanguage"));
            // Saving through ?ID= renames the same row, as the lookup by LACID at 512 shows.
            Assert.True(Closed(browser.Post(form + "?ID=" + id, page, C + "ButtonAddLanguageAndCountry", C + "TextBoxLanguage", lang + "-B")));
            Assert.Equal(lang + "-B", Scalar("SELECT Value FROM LanguageAndCountry WHERE LACID = @p0", id));
            page = browser.Post(list, browser.Get(list), "$$RadMenuLang_delete|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("language entry has been deleted", page);
            Assert.Null(Scalar("SELECT LACID FROM LanguageAndCountry WHERE LACID = @p0", id));
        }

        [Fact]
        public void TemplatesAreCreatedThroughTheirWizardsAndListedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string name = "Deploy " + DateTime.Now.Ticks, form = S + "PackageDeploymentTemplateWizard.aspx", w = C + "RadWizardAppDeploymentWizard";
            string page = browser.Get(form);
            // Adding an assignment schedule posts back with a schedule row whose first choice,
            // value 0, is "As soon as possible".
            page = browser.Post(form, page, w + "$RadMultiPageDeployment$RadPageViewDeploymentScheduling$RadAjaxPanelScheduling$RadButtonAddAssignmentSchedule");
            Assert.Matches("<option value=\"0\">\\s*As soon as possible\\s*</option>", page);
            Assert.True(Closed(browser.Post(form, page, w + "|finish", w + "$RadTextBoxName", name)));
            int id = (int)Scalar("SELECT ID FROM PackageDeploymentTemplate WHERE TemplateName = @p0", name);
            // The template stores that one schedule as RequiredEventSchedules, compared as the
            // string "1".
            Assert.Equal("1", Scalar("SELECT RequiredEventSchedules FROM PackageDeploymentTemplate WHERE ID = @p0", id));

            string package = "Package " + DateTime.Now.Ticks;
            form = S + "PackageTemplateWizard.aspx";
            page = browser.Get(form);
            // Run mode 1, drive mode 3 and drive letter "S" are saved in one finish post. 536 and
            // 537 read back the description and the letter.
            Assert.True(Closed(browser.Post(form, page, C + "RadWizardPubWizard|finish", C + "RadWizardPubWizard$RadTextBoxName", package,
                C + "RadWizardPubWizard$RadioButtonListRunMode", "1", C + "RadWizardPubWizard$RadTextBoxUserDescription", "Installs quietly",
                C + "RadWizardPubWizard$RadioButtonListDriveMode", "3", C + "RadWizardPubWizard$RadComboBoxDriveLetter", Browser.Option(page, "RadComboBoxDriveLetter", "S"))));
            Assert.Equal("Installs quietly", Scalar("SELECT ProgramDescription FROM PackageTemplate WHERE TemplateName = @p0", package));
            Assert.Equal("S", Scalar("SELECT ProgramDriveLetter FROM PackageTemplate WHERE TemplateName = @p0", package));
            string templateId = Scalar("SELECT ID FROM PackageTemplate WHERE TemplateName = @p0", package).ToString();
            Assert.Matches("selected=\"selected\">\\s*S\\s*</option>", browser.Get(form + "?ID=" + templateId));
            // The package publish wizard loads the template's run mode and drive letter in place of its default ones.
            string publish = "Pages/Packages/PublishPackage.aspx", p = C + "RadWizardPubWizard$";
            // The template's ID goes in the publish wizard's profile box before its Load Template
            // button is posted.
            page = browser.Post(publish, browser.Get(publish), p + "RadButtonLoadTemplate", p + "RadComboBoxPubProfile", templateId);
            Assert.Matches("RadioButtonListRunMode\" value=\"1\" checked", page);
            Assert.DoesNotMatch("RadioButtonListRunMode\" value=\"2\" checked", page);
            Assert.Matches("selected=\"selected\">\\s*S\\s*</option>", page);

            string list = S + "templates.aspx";
            page = browser.Get(list);
            Assert.Contains("Package Template", Browser.Text(page));
            // The number in the row's menuAction call is what the list posts as the selected ID.
            // The edit response maps it to the template's own ID, as 553 checks.
            string listId = Regex.Match(page, Regex.Escape(name) + ".*?menuAction\\(\"(\\d+)\"", RegexOptions.Singleline).Groups[1].Value;
            Assert.NotEqual("", listId);
            page = browser.Post(list, page, "$$RadMenuTemplates_edit|true", C + "HiddenFieldSelectedID", listId);
            Assert.Contains("PackageDeploymentTemplateWizard.aspx?ID=" + id, page);
            string edit = S + "PackageDeploymentTemplateWizard.aspx?ID=" + id, wizard = browser.Get(edit);
            Assert.Equal(name, Value(wizard, w + "$RadTextBoxName"));
            // Finishing the edit wizard with only a description changes that field of the row with
            // this ID.
            Assert.True(Closed(browser.Post(edit, wizard, w + "|finish", w + "$RadTextBoxDesc", "Weekly")));
            Assert.Equal("Weekly", Scalar("SELECT TemplateDescription FROM PackageDeploymentTemplate WHERE ID = @p0", id));
            // The delete reuses the list page fetched at 548 with the same list ID.
            page = browser.Post(list, page, "$$RadMenuTemplates_delete|true", C + "HiddenFieldSelectedID", listId);
            Assert.Contains("The Package Deployment Template has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM PackageDeploymentTemplate WHERE ID = @p0", id));
            // Toolbar click:4 answers with the application deployment template wizard.
            page = browser.Post(list, page, C + "RadToolBarTemplates|click:4");
            Assert.Contains("ApplicationDeploymentTemplateWizard.aspx", page);
        }

        [Fact]
        public void ApplicationAndTaskSequenceTemplatesAreCreatedThroughTheirWizardsEditedAndDeleted()
        {
            // The site has a global condition in a second category besides Device; one left by a run cut short goes first.
            Action dropCondition = () => PortalDatabase.Sql(SiteDatabase.ConnectionString, "DELETE FROM SMS_GlobalCondition WHERE CI_ID = 16777399; DELETE FROM SMS_GlobalCondition_LocalizedCategoryInstanceNames WHERE CI_ID = 16777399");
            // A condition left by an earlier run would collide on the fixed CI_ID, so it is
            // deleted before the insert. The same action runs again at 589 once the template is
            // saved.
            dropCondition();
            // The inserted condition gives the site a second category, "Custom", next to Device,
            // which the wizard then offers at 583.
            PortalDatabase.Sql(SiteDatabase.ConnectionString, "INSERT INTO SMS_GlobalCondition (CI_ID, CI_UniqueID, ModelName, LocalizedDisplayName, LocalizedDescription, DataType, IsLatest) VALUES " +
                "(16777399, 'GLOBAL/Custom-Setting/1', 'GLOBAL/Custom-Setting', 'Custom setting', '', 'String', 1); INSERT INTO SMS_GlobalCondition_LocalizedCategoryInstanceNames (CI_ID, LocalizedCategoryInstanceNames) VALUES (16777399, 'Custom')");
            var browser = Browser.Installed();
            string app = "AppT " + DateTime.Now.Ticks, form = S + "ApplicationTemplateWizard.aspx", w = C + "RadWizardPubWizard";
            string page = browser.Get(form);
            // Finishing without a name is refused. 578 shows a name alone is still refused without
            // a deployment type, and 579 that nothing was saved.
            Assert.Contains("A name for the Application Template is required.", browser.Post(form, page, w + "|finish"));
            page = browser.Post(form, page, w + "|finish", w + "$RadTextBoxName", app);
            Assert.Contains("Deployment Type is required.", page);
            Assert.Null(Scalar("SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0", app));
            // Picking the deployment type posts back to show its requirement and language
            // controls.
            page = browser.Post(form, page, w + "$RadComboBoxDTs|", w + "$RadComboBoxDTs", Browser.Option(page, w + "$RadComboBoxDTs", "Windows Installer"));
            // A CPU speed requirement is kept in MHz as entered, not scaled like a size in bytes. Picked after the
            // category is changed to another one and back to Device, it keeps the condition's CI_ID.
            page = browser.Post(form, page, w + "$RadComboBoxReqCategories|", w + "$RadComboBoxReqCategories", Browser.Option(page, w + "$RadComboBoxReqCategories", "Custom"));
            page = browser.Post(form, page, w + "$RadComboBoxReqCategories|", w + "$RadComboBoxReqCategories", Browser.Option(page, w + "$RadComboBoxReqCategories", "Device"));
            // No operator is posted, so the requirement takes the operator the page had selected,
            // stored as "Equals" at 591.
            page = browser.Post(form, page, w + "$RadButtonReqAdd", w + "$RadComboBoxReqConditions", Browser.Option(page, w + "$RadComboBoxReqConditions", "CPU speed"), w + "$RadTextBoxReqSingleValue", "3000");
            // Only the language selected is saved.
            Assert.True(Closed(browser.Post(form, page, w + "|finish", w + "$RadTextBoxName", app, w + "$RadTextBoxInstallProgram", "msiexec /i app.msi /q",
                w + "$RadListBoxDTLanguages", Browser.Option(page, w + "$RadListBoxDTLanguages", "German (Germany)"))));
            dropCondition();
            Assert.Equal("msiexec /i app.msi /q", Scalar("SELECT DeploymentTypeInstallProgram FROM ApplicationDeploymentTypeTemplate WHERE DeploymentTypeTechnology = 'Windows Installer' AND ApplicationTemplateId = (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0)", app));
            // The requirement is stored as "$$$"-separated category, condition, condition ID,
            // operator and value. EndsWith allows text stored before it.
            Assert.EndsWith("Device$$$CPU speed$$$16777300$$$Equals$$$3000", (string)Scalar("SELECT DeploymentTypeRequirements FROM ApplicationDeploymentTypeTemplate WHERE ApplicationTemplateId = (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0)", app));
            // Only "German (Germany)" was selected in the list box, and it is stored as its
            // culture name, de-DE.
            Assert.Equal("de-DE", Scalar("SELECT DeploymentTypeLanguages FROM ApplicationDeploymentTypeTemplate WHERE ApplicationTemplateId = (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0)", app));
            // Reopening the template shows the stored 3000 with MHz.
            Assert.Contains("3000 MHz", Browser.Text(browser.Get(form + "?ID=" + Scalar("SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0", app))));
            // A Script Installer template saved with both run-time boxes empty stores 0 minutes, as a Windows Installer one does.
            string script = "AppT script " + DateTime.Now.Ticks;
            page = browser.Get(form);
            page = browser.Post(form, page, w + "$RadComboBoxDTs|", w + "$RadComboBoxDTs", Browser.Option(page, w + "$RadComboBoxDTs", "Script Installer"));
            Assert.True(Closed(browser.Post(form, page, w + "|finish", w + "$RadTextBoxName", script, w + "$RadNumericTextBoxDTMaxRuntime", "", w + "$RadNumericTextBoxDTEstimatedInstallationTime", "")));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM ApplicationDeploymentTypeTemplate WHERE DeploymentTypeTechnology = 'Script Installer' AND DeploymentTypeMaxRunTimeMinutes = 0 AND DeploymentTypeEstimatedRunTimeMinutes = 0 AND ApplicationTemplateId = (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0)", script));
            // The Script Installer template is removed directly in the database: its deployment
            // type rows first, then the template row.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM ApplicationDeploymentTypeTemplate WHERE ApplicationTemplateId = (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p0); DELETE FROM ApplicationTemplate WHERE TemplateName = @p0", script);
            // The application name, version and manufacturer of a template are saved and read back (over the DAL, in the tests' database).
            var template = GarneRel.Core.DAL.ApplicationTemplate.AddNew(app);
            template.ApplicationName = "App";
            template.ApplicationVersion = "2.1";
            template.ApplicationManufacturer = "Contoso";
            template.Save();
            // Reading the template again by its Id makes the check below compare stored values,
            // not the object that was just saved.
            template = GarneRel.Core.DAL.ApplicationTemplate.GetItem(template.Id);
            Assert.Equal("App 2.1 Contoso", template.ApplicationName + " " + template.ApplicationVersion + " " + template.ApplicationManufacturer);
            template.Delete();

            string ts = "TST " + DateTime.Now.Ticks, t = C + "RadWizardTSWizard";
            form = S + "TaskSequenceTemplateWizard.aspx";
            page = browser.Get(form);
            // A task sequence template without a name is refused with its own message.
            Assert.Contains("You need to give the Task Sequence Template a name.", browser.Post(form, page, t + "|finish"));
            // The image package is picked by itself first, so the finish post starts from a page
            // built for that image. 618 then finds OSImageIndex 1.
            page = browser.Post(form, page, t + "$RadComboBoxImagePackages|", t + "$RadComboBoxImagePackages", Browser.Option(page, t + "$RadComboBoxImagePackages", "Windows 10 Enterprise x64 21H2 English"));
            Assert.True(Closed(browser.Post(form, page, t + "|finish", t + "$RadTextBoxName", ts, t + "$RadTextBoxWorkgroup", "WORKGROUP",
                t + "$RadComboBoxClientPackage", Browser.Option(page, t + "$RadComboBoxClientPackage", "Configuration Manager Client Package"))));
            Assert.Equal(1, Scalar("SELECT OSImageIndex FROM TaskSequenceTemplate WHERE TemplateName = @p0", ts));

            string list = S + "templates.aspx";
            // Each entry gives the template name, its table, its wizard's control prefix, and the
            // label the delete message uses. The table name plus "Wizard.aspx" forms the edit
            // page.
            foreach (var k in new[] { new[] { app, "ApplicationTemplate", w, "Application Template" }, new[] { ts, "TaskSequenceTemplate", t, "OSD Task Sequence Template" } })
            {
                page = browser.Get(list);
                string listId = Regex.Match(page, Regex.Escape(k[0]) + ".*?menuAction\\(\"(\\d+)\"", RegexOptions.Singleline).Groups[1].Value;
                int id = (int)Scalar("SELECT ID FROM " + k[1] + " WHERE TemplateName = @p0", k[0]);
                string edit = S + k[1] + "Wizard.aspx?ID=" + id;
                // The edit response names the wizard page without the settings prefix, so S is cut
                // from the expected text, as in "ApplicationTemplateWizard.aspx?ID=7".
                Assert.Contains(edit.Substring(S.Length), browser.Post(list, page, "$$RadMenuTemplates_edit|true", C + "HiddenFieldSelectedID", listId));
                string wizard = browser.Get(edit);
                Assert.Equal(k[0], Value(wizard, k[2] + "$RadTextBoxName"));
                Assert.True(Closed(browser.Post(edit, wizard, k[2] + "|finish", k[2] + "$RadTextBoxDesc", "Edited")));
                Assert.Equal("Edited", Scalar("SELECT TemplateDescription FROM " + k[1] + " WHERE ID = @p0", id));
                // The delete posts the list page fetched at the start of this iteration, with the
                // list's ID for the row.
                Assert.Contains("The " + k[3] + " has been deleted!", browser.Post(list, page, "$$RadMenuTemplates_delete|true", C + "HiddenFieldSelectedID", listId));
                Assert.Null(Scalar("SELECT ID FROM " + k[1] + " WHERE ID = @p0", id));
            }
        }

        [Fact]
        public void DetectionScriptsAndReturnCodesAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string name = "Detect " + DateTime.Now.Ticks, form = S + "DetectionScript_AddEdit.aspx", list = S + "DetectionScripts.aspx";
            string page = browser.Get(form);
            Assert.Contains("GARNE\\alice", Value(page, C + "RadTextBoxOwner"));
            // The script type is picked by its label. 647 shows the type is stored as "ps" for
            // PowerShell, and 653 as "js" for JScript.
            page = browser.Post(form, page, C + "RadButtonOK", C + "RadTextBoxName", name, C + "RadComboBoxScriptType", Browser.Option(page, C + "RadComboBoxScriptType", "Powershell Script"), C + "RadEditorScript", "if (Test-Path C:\\app) { 'found' }");
            Assert.True(Closed(page));
            int id = (int)Scalar("SELECT ID FROM DetectionScript WHERE Name = @p0", name);
            Assert.Equal("ps", Scalar("SELECT Type FROM DetectionScript WHERE ID = @p0", id));
            page = browser.Get(list);
            // The list shows the type's display name in the cell right after the name.
            Assert.Matches(Regex.Escape(name) + "</td><td>PowerShell", page);
            Assert.Contains("DetectionScript_AddEdit.aspx?ID=" + id, browser.Post(list, page, Link(page, name, "Edit")));
            page = browser.Get(form + "?ID=" + id);
            Assert.True(Closed(browser.Post(form + "?ID=" + id, page, C + "RadButtonOK", C + "RadComboBoxScriptType", Browser.Option(page, C + "RadComboBoxScriptType", "JScript"))));
            Assert.Equal("js", Scalar("SELECT Type FROM DetectionScript WHERE ID = @p0", id));
            // The Delete target is read from one fresh list page and posted with another, so both
            // hold the script's row.
            page = browser.Post(list, browser.Get(list), Link(browser.Get(list), name, "Delete"));
            Assert.Contains("The Detection Script has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM DetectionScript WHERE ID = @p0", id));

            string type = "Reboot " + DateTime.Now.Ticks;
            form = S + "ReturnCode_AddEdit.aspx";
            list = S + "ReturnCodes.aspx";
            // A return code is created with its code, a unique type and a description. 662 looks
            // up its ID by the unique type.
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "RadButtonOK", C + "RadNumericTextBoxReturnCode", "3010", C + "RadTextBoxType", type, C + "RadTextBoxDescription", "Soft reboot")));
            int code = (int)Scalar("SELECT ID FROM ReturnCode WHERE Type = @p0", type);
            page = browser.Get(form + "?ID=" + code);
            // Saving through ?ID= updates only the description of that row.
            Assert.True(Closed(browser.Post(form + "?ID=" + code, page, C + "RadButtonOK", C + "RadTextBoxDescription", "Restart required")));
            Assert.Equal("Restart required", Scalar("SELECT Description FROM ReturnCode WHERE ID = @p0", code));
            page = browser.Get(list);
            Assert.Contains("3010", page);
            // The list's Delete button is found by the unique type, not by the code, which other
            // rows may share.
            page = browser.Post(list, page, Link(page, type, "Delete"));
            Assert.Contains("The Returncode has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM ReturnCode WHERE ID = @p0", code));
        }

        [Fact]
        public void CategoriesAndOperatingSystemTypesAreManagedWithTheirImportDefaults()
        {
            var browser = Browser.Installed();
            string parent = "Office " + DateTime.Now.Ticks, child = "Viewers " + DateTime.Now.Ticks, form = S + "Category_AddEdit.aspx", list = S + "Category.aspx";
            // The parent category is saved first, so the child dialog at 681 can pick it by name.
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxName", parent)));
            int parentId = (int)Scalar("SELECT ID FROM Category WHERE Name = @p0", parent);
            string page = browser.Get(form);
            // The child gets the parent and the import default. 683 checks the parent ID was
            // stored, and 687 that the default shows ticked in the list.
            Assert.True(Closed(browser.Post(form, page, C + "ButtonSubmit", C + "RadTextBoxName", child, C + "RadComboBoxParentCategories", Browser.Option(page, C + "RadComboBoxParentCategories", parent), C + "CheckBoxImportDefault", "on")));
            int childId = (int)Scalar("SELECT ID FROM Category WHERE Name = @p0", child);
            Assert.Equal(parentId, Scalar("SELECT ParentCategoryID FROM Category WHERE ID = @p0", childId));
            // A new dialog lists the child under its path, parent\child.
            Assert.Contains(parent + "\\" + child, browser.Get(form));
            page = browser.Get(list);
            Assert.Contains(">" + parentId + "</td>", page);
            Assert.True(Ticked(page, child));
            Assert.Contains("Category_AddEdit.aspx?ID=" + childId, browser.Post(list, page, Link(page, child, "Edit")));
            // Deleting from the list answers with the list again, which no longer holds the child.
            page = browser.Post(list, page, Link(page, child, "Delete"));
            Assert.Contains("The Category has been deleted!", page);
            Assert.DoesNotContain(child, page);

            string os = "Windows 12 " + DateTime.Now.Ticks;
            form = S + "OperatingSystem_AddEdit.aspx";
            list = S + "OperatingSystem.aspx";
            // Ticking the import default adds the OS type's ID to DefaultImportOSTypes in the
            // configuration.
            Assert.True(Closed(browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "TextBoxName", os, C + "CheckBoxImportDefault", "on")));
            int osId = (int)Scalar("SELECT ID FROM OperatingSystem WHERE Name = @p0", os);
            // The \b bounds match the ID as a whole number, so ID 12 is not found inside 123.
            Assert.Matches("<DefaultImportOSTypes>[^<]*\\b" + osId + "\\b", Config());
            // Saving with the check box posted as null removes the ID from that list again, as 701
            // checks.
            page = browser.Post(form + "?ID=" + osId, browser.Get(form + "?ID=" + osId), C + "ButtonSubmit", C + "CheckBoxImportDefault", null);
            Assert.True(Closed(page));
            Assert.DoesNotMatch("<DefaultImportOSTypes>[^<]*\\b" + osId + "\\b", Config());
            page = browser.Get(list);
            page = browser.Post(list, page, Link(page, os, "Delete"));
            Assert.Contains("The Operating System Type has been deleted!", page);
        }

        /// <summary>The add/edit dialogs refuse an empty or already used name and keep the dialog open.</summary>
        [Fact]
        public void NamesMustBeGivenAndUnique()
        {
            var browser = Browser.Installed();
            string form = S + "Category_AddEdit.aspx";
            // An empty name is refused with "- Name is missing!".
            Assert.Contains("- Name is missing!", browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxName", ""));
            form = S + "ApplicationDeploymentTemplateWizard.aspx";
            string w = C + "RadWizardAppDeploymentWizard";
            // A name of only a space is also refused as missing.
            Assert.Contains("A name for the Application Deployment Template is required.", browser.Post(form, browser.Get(form), w + "|finish", w + "$RadTextBoxName", " "));
            string os = "Solaris " + DateTime.Now.Ticks;
            form = S + "OperatingSystem_AddEdit.aspx";
            browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "TextBoxName", os);
            // The second save of the same name is refused, and the dialog stays open. The row from
            // the first save is deleted at 723.
            string page = browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "TextBoxName", os);
            Assert.Contains("- Operating System with same name already exists!", page);
            Assert.False(Closed(page));
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OperatingSystem WHERE Name = @p0", os);

            string tsd = "TSD " + DateTime.Now.Ticks;
            form = S + "TaskSequenceDeploymentTemplateWizard.aspx";
            w = C + "RadWizardTSDeploymentWizard";
            browser.Post(form, browser.Get(form), w + "|finish", w + "$RadTextBoxName", tsd);
            // Renaming the second template to the first one's name is refused. 732 finds just one
            // row with that name.
            browser.Post(form, browser.Get(form), w + "|finish", w + "$RadTextBoxName", tsd + " 2");
            string edit = form + "?ID=" + Scalar("SELECT ID FROM TaskSequenceDeploymentTemplate WHERE TemplateName = @p0", tsd + " 2");
            Assert.False(Closed(browser.Post(edit, browser.Get(edit), w + "|finish", w + "$RadTextBoxName", tsd)));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM TaskSequenceDeploymentTemplate WHERE TemplateName = @p0", tsd));
            // A name an application template holds is free for a task sequence deployment template.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO ApplicationTemplate (TemplateName) VALUES (@p0)", tsd + " 3");
            // Scalar takes the first task sequence deployment template from this run whose ID
            // differs from the application template's ID.
            edit = form + "?ID=" + Scalar("SELECT ID FROM TaskSequenceDeploymentTemplate WHERE TemplateName LIKE @p0 AND ID <> (SELECT ID FROM ApplicationTemplate WHERE TemplateName = @p1)", tsd + "%", tsd + " 3");
            // Renaming it to the application template's name is accepted, because the check covers
            // only templates of its own kind.
            Assert.True(Closed(browser.Post(edit, browser.Get(edit), w + "|finish", w + "$RadTextBoxName", tsd + " 3")));
            // A new application template may not take that name: the wizard says so and keeps the dialog open.
            form = S + "ApplicationTemplateWizard.aspx";
            w = C + "RadWizardPubWizard";
            page = browser.Get(form);
            page = browser.Post(form, page, w + "$RadComboBoxDTs|", w + "$RadComboBoxDTs", Browser.Option(page, w + "$RadComboBoxDTs", "Windows Installer"));
            // Finishing a new application template with that taken name is refused. 745 finds only
            // the row inserted at 734.
            page = browser.Post(form, page, w + "|finish", w + "$RadTextBoxName", tsd + " 3");
            Assert.Contains("An Application Template with that name already exists.", page);
            Assert.False(Closed(page));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM ApplicationTemplate WHERE TemplateName = @p0", tsd + " 3"));
            // Removes this test's task sequence deployment templates by prefix, and the
            // application template by its exact name.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM TaskSequenceDeploymentTemplate WHERE TemplateName LIKE @p0; DELETE FROM ApplicationTemplate WHERE TemplateName = @p1", tsd + "%", tsd + " 3");

            form = S + "Folder_AddEdit.aspx";
            // A language dialog with an empty box is refused.
            Assert.Contains("Language must be specified.", browser.Post(form, browser.Get(form), C + "ButtonAddLanguageAndCountry", C + "TextBoxLanguage", ""));
            form = S + "PackageShares_AddEdit.aspx";
            // A software source without a path is refused before any write check.
            Assert.Contains("UNC Path must be specified.", browser.Post(form, browser.Get(form), C + "ButtonSave", C + "TextBoxName", "No path"));
            page = browser.Post(form, browser.Get(form), C + "ButtonSave", C + "TextBoxName", "Nowhere", C + "TextBoxPath", "/nonexistent/share");
            // A path that cannot be written is refused with its text in the message. 754 shows no
            // source was stored under that name.
            Assert.Contains("Unable to gain write access to the path '/nonexistent/share'.", page);
            Assert.Null(Scalar("SELECT ID FROM Repository WHERE Name = 'Nowhere'"));
        }
    }
}
