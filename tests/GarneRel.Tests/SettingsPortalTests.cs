/*
 * Drives the installed portal's settings pages over HTTP through Browser. Each step gets a page,
 * or posts back on the page text returned before it, naming an event target in target|argument
 * form and the form fields to set. The test then checks the returned HTML, rows read with
 * PortalDatabase.Sql from the installed database, or web.config and Configuration.xml under the
 * installed web folder. Generated names such as grid command targets, checkbox names and option
 * values are found in the markup with regular expressions, Link and Browser.Option. Names get a
 * DateTime.Now.Ticks suffix so they stay unique between runs, and several tests delete the rows
 * they inserted at their end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Portal, security and services settings through the installed
    /// portal over HTTP. Pages shown in the overview tabs and popups are opened directly, as their frames do.
    /// </summary>
    public class SettingsPortalTests
    {
        /// <summary>
        /// S is the path of the settings pages, and C the prefix the content placeholder gives its
        /// controls' form names, so C + "ButtonSave" is the posted name of the Save button.
        /// </summary>
        const string S = "Pages/Settings/", C = "ctl00$Content$";

        /// <summary>
        /// Returns the first column of the first row, or null when the query finds no row; the
        /// tests use the null to show that a row was deleted.
        /// </summary>
        static object Scalar(string sql, params object[] args)
        {
            var rows = PortalDatabase.Sql(Browser.InstalledDb, sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>The postback target of the first link with this text after the marker (a grid row's command button).</summary>
        static string Link(string page, string marker, string text)
        {
            // Singleline lets the lazy .*? run across lines from the marker to the first
            // __doPostBack link whose text starts with the given text. &#39; is the HTML-encoded
            // quote around the target that group 1 captures. With a system class alias as marker
            // and "Delete" as text, this takes the Delete button of that class's grid row.
            Match m = Regex.Match(page, Regex.Escape(marker) + ".*?__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + text, RegexOptions.Singleline);
            Assert.True(m.Success, "no " + text + " after " + marker);
            // The '|' adds an empty event argument, giving the same target|argument form that
            // other posts write out themselves.
            return m.Groups[1].Value + "|";
        }

        [Fact]
        public void SettingsAreasShowTheirTabsAndOpenTheRequestedOne()
        {
            var browser = Browser.Installed();
            // tabid=groups asks for the Security Groups tab to be the one opened.
            string page = browser.Get(S + "SecurityOverview.aspx?tabid=groups");
            foreach (string tab in new[] { "Deployment Scopes", "Security Groups", "Security Rights", "System Administrators" })
                Assert.Contains(tab, Browser.Text(page));
            // The opened tab's view holds the iframe of its page, while another tab's view is
            // rendered hidden.
            Assert.Matches("<div id=\"ctl00_Content_RadPageViewGroups\">\\s*<iframe src=\"[^\"]*SecurityGroup.aspx\"", page);
            Assert.Matches("id=\"ctl00_Content_RadPageViewScopes\" style=\"display:none;\"", page);
            // The other overview areas are checked only for embedding an iframe.
            foreach (string area in new[] { "GeneralOverview", "configmgrOverview", "OSDOverview", "SoftwareOverview", "ServiceOverview" })
                Assert.Contains("<iframe", browser.Get(S + area + ".aspx"));
            browser.Get(S + "Default.aspx");
            // Requesting the settings Default.aspx must end on General.aspx.
            Assert.Equal("/Pages/Settings/General.aspx", browser.Landed);
            Assert.Contains("Your session has expired.", browser.Get(S + "SessionExpired.aspx"));
        }

        /// <summary>
        /// The save writes the portal settings, then the portal database login and then web.config. The stand-in SQL
        /// Server's sa has no password, which the login part refuses; and Mono's configuration API, asked to save
        /// web.config, rewrites it without most of its sections, so the save is not carried through here.
        /// </summary>
        [Fact]
        public void GeneralSettingsShowTheCurrentValuesAndNeedTheDatabasePassword()
        {
            var browser = Browser.Installed();
            // The culture combo sits inside the panel bar, so its form name carries that nesting.
            string page = browser.Get(S + "General.aspx"), culture = C + "RadPanelBarGeneralSetting$ctl00$RadComboBoxCulture";
            // English (United States) must be the preselected culture, and its option value is
            // matched as any number.
            Assert.Matches("<option value=\"\\d+\" selected=\"selected\">\\s*English \\(United States\\)", page);
            // The database field shows the catalog named in the installed connection string.
            Assert.Contains("value=\"" + new System.Data.SqlClient.SqlConnectionStringBuilder(Browser.InstalledDb).InitialCatalog + "\"", page);
            Assert.Contains("UI Assembly (GarneRel.UI.dll)", page);
            // web.config is read before the save, so the refused save can be shown to leave it
            // unchanged.
            string config = File.ReadAllText(Path.Combine(Browser.InstalledWeb, "web.config"));
            // Option looks the English value up by its text, which keeps the culture unchanged
            // while Save is posted.
            page = browser.Post(S + "General.aspx", page, C + "ButtonSave", culture, Browser.Option(page, culture, "English (United States)"));
            Assert.Contains("Error saving settings:\nThe password field is not set.", page);
            Assert.Equal(config, File.ReadAllText(Path.Combine(Browser.InstalledWeb, "web.config")));
        }

        [Fact]
        public void LicenseKeysThatAreNotValidAreRefused()
        {
            var browser = Browser.Installed();
            string page = browser.Get(S + "License.aspx");
            Assert.Contains("cannot be blank", page);
            // A key in the grouped five-part shape that does not validate is answered with the
            // error and a disabled Save button.
            page = browser.Post(S + "License.aspx", page, C + "ButtonValidate", C + "RadTextBoxLicense", "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY");
            Assert.Contains("The license key entered is not valid!", page);
            Assert.Matches("name=\"ctl00\\$Content\\$ButtonSave\"[^>]*disabled", page);
            // A Save posted despite the disabled button is still refused: the page shows the
            // blank-key message again, and Configuration.xml is checked not to have taken the
            // posted key.
            page = browser.Post(S + "License.aspx", page, C + "ButtonSave", C + "RadTextBoxLicense", "00000-00000-00000-00000-00000");
            Assert.Contains("cannot be blank", page);
            Assert.DoesNotContain("<LicenseKey>0", File.ReadAllText(Path.Combine(Browser.InstalledWeb, "Configuration.xml")));
        }

        [Fact]
        public void CacheEntriesAreListedRemovedAndCleared()
        {
            var browser = Browser.Installed();
            string page = browser.Get(S + "Cache.aspx");
            // The list holds a security-groups entry cached for a domain login.
            Assert.Contains("garne\\alice:securitygroups", page);
            // The context menu's delete command is posted with argument true, and the hidden field
            // names the entry it acts on.
            page = browser.Post(S + "Cache.aspx", page, "$$RadMenuCache_delete|true", C + "HiddenFieldSelectedID", "garne\\alice:securitygroups");
            Assert.DoesNotContain("garne\\alice:securitygroups", Browser.Text(page));
            // Only the selected entry goes, and another entry of the same login stays.
            Assert.Contains("garne\\alice:isportalsuperadmin", Browser.Text(page));
            page = browser.Post(S + "Cache.aspx", page, C + "ButtonClear");
            // After Clear, the page text must no longer show MemoryCache at all.
            Assert.DoesNotContain("MemoryCache", Browser.Text(page));
        }

        [Fact]
        public void SecurityGroupsAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            // The Ticks suffix makes the group name unique, so it can be looked up by name below.
            string name = "Helpdesk " + DateTime.Now.Ticks, form = S + "SecurityGroup_AddEdit.aspx";
            // Each RadButtonAddRole post adds the login chosen in the combo to the role list
            // carried on the returned page, so the second post builds on the first one's page.
            string page = browser.Post(form, browser.Get(form), C + "RadButtonAddRole", C + "RadComboBoxLogins", "GARNE\\bob");
            page = browser.Post(form, page, C + "RadButtonAddRole", C + "RadComboBoxLogins", "GARNE\\PortalUsers");
            page = browser.Post(form, page, C + "ButtonSubmit", C + "RadTextBoxName", name);
            // On success, the reply calls RadClose() to close the popup.
            Assert.Contains("RadClose()", page);
            int id = (int)Scalar("SELECT ID FROM SecurityGroup WHERE Name = @p0", name);
            // Roles are stored as one string, joined by ';' in the order they were added.
            Assert.Equal("GARNE\\bob;GARNE\\PortalUsers", Scalar("SELECT Roles FROM SecurityGroup WHERE ID = @p0", id));

            page = browser.Get(S + "SecurityGroup.aspx");
            Assert.Contains(name, page);
            // The grid's edit menu answers with the edit form's URL holding the ID, and the form
            // is then opened directly, as the popup frame would open it.
            page = browser.Post(S + "SecurityGroup.aspx", page, "$$RadMenuSG_edit|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("SecurityGroup_AddEdit.aspx?ID=" + id, page);
            page = browser.Get(form + "?ID=" + id);
            Assert.Contains("GARNE\\bob", page);
            // Only the name is posted on the loaded form, and the rename must land on the same ID.
            browser.Post(form + "?ID=" + id, page, C + "ButtonSubmit", C + "RadTextBoxName", name + " 2");
            Assert.Equal(name + " 2", Scalar("SELECT Name FROM SecurityGroup WHERE ID = @p0", id));

            // The delete is posted on a freshly loaded grid page, and Scalar returning null shows
            // the row is gone.
            page = browser.Post(S + "SecurityGroup.aspx", browser.Get(S + "SecurityGroup.aspx"), "$$RadMenuSG_delete|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("The Security Group has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM SecurityGroup WHERE ID = @p0", id));
        }

        [Fact]
        public void SecurityGroupNeedsAUniqueName()
        {
            var browser = Browser.Installed();
            string name = "Unique " + DateTime.Now.Ticks, form = S + "SecurityGroup_AddEdit.aspx";
            // An empty name is refused with its own message.
            Assert.Contains("Name must be specified.", browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxName", ""));
            // The duplicate is inserted straight into SecurityGroup, so the form meets an existing
            // name without a prior save.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO SecurityGroup (Name, Roles) VALUES (@p0, '')", name);
            Assert.Contains("already exists", browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxName", name));
            // Exactly one group still has the name after the refused submit.
            Assert.Equal(1, PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID FROM SecurityGroup WHERE Name = @p0", name).Count);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SecurityGroup WHERE Name = @p0", name);
        }

        [Fact]
        public void RightsOfASecurityGroupAreSaved()
        {
            var browser = Browser.Installed();
            // The group picker sits in the upper toolbar; posting its own name as target with an
            // empty argument, and its value looked up by text, selects the new group.
            string name = "Rights " + DateTime.Now.Ticks, form = S + "SecurityAreas.aspx", combo = C + "RadToolBarUpper$ctl00$RadComboBoxSecurityGroups";
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO SecurityGroup (Name, Roles) VALUES (@p0, 'GARNE\\carol')", name);
            int id = (int)Scalar("SELECT ID FROM SecurityGroup WHERE Name = @p0", name);
            string page = browser.Get(form);
            page = browser.Post(form, page, combo + "|", combo, Browser.Option(page, combo, name));
            // The SettingsServices node has a checkbox and an expand link whose argument is
            // expand:N; N is captured so the node can be opened by posting that argument to the
            // tree.
            string services = Regex.Match(page, "expand:(\\d+)&#39;\\)\">\\[\\+\\]</a> <input type=\"checkbox\" name=\"ctl00\\$Content\\$RadTreeViewAreas\\$c\" value=\"\\d+\" /><a[^>]*>SettingsServices<").Groups[1].Value;
            page = browser.Post(form, page, C + "RadTreeViewAreas|expand:" + services);
            // Child node values may contain underscores, as [\d_]+ allows, unlike the digits-only
            // top-level value taken later.
            string tasks = Regex.Match(page, "value=\"([\\d_]+)\" /><a[^>]*>SettingsServicesTasks<").Groups[1].Value;
            // The first checkbox named with chk_1 after the Computers cell is the box that ends up
            // in SecurityClassPermission for the class with alias computer.
            string computers = Regex.Match(page, "Computers</td>.*?name=\"([^\"]*chk_1)\"", RegexOptions.Singleline).Groups[1].Value;
            // One save posts the ticked tree node, the AllowADDeployment box and the Computers
            // permission box together.
            page = browser.Post(form, page, C + "RadToolBarUpper$ctl00$RadComboBoxSecurityGroupsButtonSaveButton",
                C + "RadTreeViewAreas$c", tasks, C + "CheckBoxAllowADDeployment", "on", computers, "on");
            Assert.Contains("Settings saved !", page);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM PageAreaToSecurityGroup p JOIN PageArea a ON a.ID = p.FK_PageAreaID WHERE p.FK_SecurityGroupID = @p0 AND a.Area = 'SettingsServicesTasks'", id)));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT Value FROM SecurityGroupPermissions WHERE FK_SecurityGroupID = @p0 AND Name = 'AllowADDeployment'", id)));
            // The deployment limit was not posted, yet it is stored as -1.
            Assert.Equal(-1, Convert.ToInt32(Scalar("SELECT Value FROM SecurityGroupPermissions WHERE FK_SecurityGroupID = @p0 AND Name = 'PackageDeploymentLimitAmount'", id)));
            // The one ticked Computers box is stored as Permissions 1.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT Permissions FROM SecurityClassPermission s JOIN SystemClass c ON c.ID = s.FK_SystemClassID WHERE s.FK_SecurityGroupID = @p0 AND c.Alias = 'computer'", id)));
            // A top-level area, such as a Browse area, is saved as a nested one is.
            string browse = Regex.Match(page, "value=\"(\\d+)\" /><a[^>]*>BrowseComputers<").Groups[1].Value;
            // The second save ticks only the Browse node.
            browser.Post(form, page, C + "RadToolBarUpper$ctl00$RadComboBoxSecurityGroupsButtonSaveButton", C + "RadTreeViewAreas$c", browse);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM PageAreaToSecurityGroup p JOIN PageArea a ON a.ID = p.FK_PageAreaID WHERE p.FK_SecurityGroupID = @p0 AND a.Area = 'BrowseComputers'", id)));
            // Rows referring to the group are deleted table by table before the group itself, so
            // none is left pointing at a missing group.
            foreach (string table in new[] { "PageAreaToSecurityGroup", "SecurityGroupPermissions", "SecurityClassPermission" })
                PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM " + table + " WHERE FK_SecurityGroupID = @p0", id);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SecurityGroup WHERE ID = @p0", id);
        }

        [Fact]
        public void SystemAdministratorGroupMustExistInTheDirectory()
        {
            var browser = Browser.Installed();
            string page = browser.Get(S + "Security.aspx");
            Assert.Contains("GARNE\\PortalAdmins", page);
            // A group name the directory cannot resolve is refused.
            page = browser.Post(S + "Security.aspx", page, C + "ButtonSave", C + "TextBoxSystemAdministratorGroup", "GARNE\\NoSuchGroup");
            Assert.Contains("could not be found in current AD", page);
            // Saving the group shown at first load puts it back and writes it to
            // Configuration.xml.
            page = browser.Post(S + "Security.aspx", page, C + "ButtonSave", C + "TextBoxSystemAdministratorGroup", "GARNE\\PortalAdmins");
            Assert.Contains("The Administrator Group has been saved!", page);
            Assert.Contains("<SystemAdministratorGroup>GARNE\\PortalAdmins</SystemAdministratorGroup>", File.ReadAllText(Path.Combine(Browser.InstalledWeb, "Configuration.xml")));
        }

        [Fact]
        public void SystemClassesAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string alias = "class" + DateTime.Now.Ticks, form = S + "SystemClass_AddEdit.aspx";
            // A blank name and alias produce both missing-field messages in one reply.
            string page = browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "TextBoxName", "", C + "TextBoxAlias", "");
            Assert.Contains("- Name is missing!", page);
            Assert.Contains("- Alias is missing!", page);
            // Permissions 9 is a starting value that is replaced by 31 below.
            browser.Post(form, page, C + "ButtonSubmit", C + "TextBoxName", "Printers", C + "TextBoxAlias", alias, C + "TextBoxClassPermissions", "9");
            int id = (int)Scalar("SELECT ID FROM SystemClass WHERE Alias = @p0", alias);
            // A second class that reuses the alias under another name is refused.
            Assert.Contains("- System Class with same name already exists!", browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "TextBoxName", "Other", C + "TextBoxAlias", alias));

            page = browser.Get(form + "?ID=" + id);
            Assert.Contains("Printers", page);
            // Permissions and name are edited in separate posts, and each edit is checked in the
            // SystemClass row by ID.
            browser.Post(form + "?ID=" + id, page, C + "ButtonSubmit", C + "TextBoxClassPermissions", "31");
            Assert.Equal(31, Convert.ToInt32(Scalar("SELECT ClassPermissions FROM SystemClass WHERE ID = @p0", id)));
            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "ButtonSubmit", C + "TextBoxName", "Label printers");
            Assert.Equal("Label printers", Scalar("SELECT Name FROM SystemClass WHERE ID = @p0", id));

            page = browser.Get(S + "SystemClass.aspx");
            // Link finds the grid's Delete command in the row after the alias.
            page = browser.Post(S + "SystemClass.aspx", page, Link(page, alias, "Delete"));
            Assert.Contains("The System Class has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM SystemClass WHERE ID = @p0", id));
            // The permission page must still render after the class is removed.
            Assert.Contains("manage", Browser.Text(browser.Get(S + "SecurityPermission.aspx")));
        }

        [Fact]
        public void SystemPagesAndTheirViewPermissionsAreSaved()
        {
            var browser = Browser.Installed();
            string alias = "page" + DateTime.Now.Ticks, form = S + "SystemPage_AddEdit.aspx";
            string page = browser.Get(form);
            // Without a system file the page is refused, even though alias and title are set.
            Assert.Contains("- System File is missing!", browser.Post(form, page, C + "ButtonSubmit", C + "TextBoxAlias", alias, C + "TextBoxTitle", "Cache page"));
            // The parent is picked by its option text, and the file value is stored exactly as
            // posted, mixed slashes included.
            page = browser.Post(form, page, C + "ButtonSubmit", C + "TextBoxAlias", alias, C + "TextBoxTitle", "Cache page", C + "TextBoxSortIndex", "3",
                C + "DropDownListSysFile", "\\pages/settings/cache.aspx", C + "DropDownListParentPageId", Browser.Option(page, C + "DropDownListParentPageId", "root\\settings"));
            Assert.Contains("RadClose()", page);
            Assert.Equal("\\pages/settings/cache.aspx", Scalar("SELECT SysFile FROM SystemPage WHERE Alias = @p0", alias));

            string group = "Pages " + DateTime.Now.Ticks, combo = C + "RadToolBarUpper$ctl00$RadComboBoxSecurityGroups";
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO SecurityGroup (Name, Roles) VALUES (@p0, '')", group);
            int groupId = (int)Scalar("SELECT ID FROM SecurityGroup WHERE Name = @p0", group), pageId = (int)Scalar("SELECT ID FROM SystemPage WHERE Alias = @p0", alias);
            page = browser.Get(S + "SystemPage.aspx");
            // Selecting the new group in the toolbar combo loads that group's page permissions.
            page = browser.Post(S + "SystemPage.aspx", page, combo + "|", combo, Browser.Option(page, combo, group));
            // The view permission checkbox is the first one after the alias text, in the new
            // page's row.
            string check = Regex.Match(page, alias + ".*?name=\"([^\"]*chkViewPermissions)\"", RegexOptions.Singleline).Groups[1].Value;
            // Result joins the toolbar target and its click:N argument into the target|argument
            // form that Post takes.
            string save = Regex.Match(page, "__doPostBack\\(&#39;(ctl00\\$Content\\$RadToolBarUpper)&#39;,&#39;(click:\\d+)&#39;\\)\">Save page permissions").Result("$1|$2");
            page = browser.Post(S + "SystemPage.aspx", page, save, check, "on");
            // The save succeeds but warns, because the root page is not ticked for the group.
            Assert.Contains("has been saved, but since the root page is not checked", page);
            // The ticked view box is stored as Permissions 1 for this page and group.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT Permissions FROM SecurityPagePermission WHERE FK_SystemPageID = @p0 AND FK_SecurityGroupID = @p1", pageId, groupId)));

            // The page returned by the save is reused, and its grid still lists the new page.
            page = browser.Post(S + "SystemPage.aspx", page, Link(page, alias, "Delete"));
            Assert.Contains("The System Page has been deleted.", page);
            Assert.Null(Scalar("SELECT ID FROM SystemPage WHERE ID = @p0", pageId));
            // The group's page permissions are removed before the group itself.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SecurityPagePermission WHERE FK_SecurityGroupID = @p0", groupId);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM SecurityGroup WHERE ID = @p0", groupId);
        }

        [Fact]
        public void RegisteredServicesAndTheCacheSyncScheduleAreShownAndSaved()
        {
            string server = "SRV" + DateTime.Now.Ticks;
            // The services grid lists this hosting row, with its heartbeat set to now; the Ticks
            // suffix makes its server name unique.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO HostingService (ServiceName, ServerName, Version, HeartBeat, ProductVersion) VALUES ('Hosting Service', @p0, '1.0', GETDATE(), '1.0')", server);
            int id = (int)Scalar("SELECT Id FROM HostingService WHERE ServerName = @p0", server);
            // A hosted caching service is attached through HostingService_id, so the details page
            // has an endpoint to list.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO HostedServices (Name, Version, Endpoint, HostingService_id, ProductVersion) VALUES ('Caching Service', '1.0', 'http://127.0.0.1:8733/', @p0, '1.0')", id);
            var browser = Browser.Installed();
            string page = browser.Get(S + "CachingServices.aspx");
            Assert.Contains(server, page);
            // View Details answers with the details form's URL for this ID, which is then opened
            // directly.
            page = browser.Post(S + "CachingServices.aspx", page, "$$RadMenuSvc_ViewDetails|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("ServiceDetailsForm.aspx?ServiceID=" + id, page);
            page = browser.Get(S + "ServiceDetailsForm.aspx?ServiceID=" + id);
            Assert.Contains("Services hosted by service with the ID: " + id, page);
            Assert.Contains("http://127.0.0.1:8733/", page);

            page = browser.Get(S + "Tasks.aspx");
            // Choosing Software as the task type reloads the schedule fields for that type.
            page = browser.Post(S + "Tasks.aspx", page, C + "ComboBox_TaskType|", C + "ComboBox_TaskType", Browser.Option(page, C + "ComboBox_TaskType", "Software"));
            Assert.Contains("Get Software every:", page);
            browser.Post(S + "Tasks.aspx", page, C + "button_SaveChanges", C + "textBox_RadNumericPCs", "2", C + "ComboBox_TimeValuesPCs", Browser.Option(page, C + "ComboBox_TimeValuesPCs", "hours"));
            // IntervalType and Interval are read back joined by a space, so two hours gives "hours
            // 2".
            Assert.Equal("hours 2", PortalDatabase.Sql(Browser.InstalledDb, "SELECT IntervalType, Interval FROM CachingServiceSyncSchedule WHERE SyncType = 'Software'").ConvertAll(r => r[0] + " " + r[1])[0]);
            // The Software schedule is then set to 60 minutes.
            PortalDatabase.Sql(Browser.InstalledDb, "UPDATE CachingServiceSyncSchedule SET IntervalType = 'minutes', Interval = 60 WHERE SyncType = 'Software'");
        }

        [Fact]
        public void SoftwareOrderSettingsAreSavedAndATestMailIsSent()
        {
            var browser = Browser.Installed();
            // The page as first loaded is kept, so its values can be saved back at the end.
            string before = browser.Get(S + "SoftwareOrder.aspx");
            string page = browser.Post(S + "SoftwareOrder.aspx", before, C + "ButtonSave", C + "TextBoxCurrency", "EUR", C + "TextBoxAdministratorEmail", "alice@garne.test",
                C + "TextBoxRequestMailSubject", "New order", C + "TextBoxStatusMailSubject", "Order handled");
            Assert.Contains("Settings saved!", page);
            Assert.Contains("<Currency>EUR</Currency>", File.ReadAllText(Path.Combine(Browser.InstalledWeb, "Configuration.xml")));
            // Each subject goes to the template its mail reads, and is shown in its box again.
            Assert.Equal(new object[] { "New order", "Order handled" }, PortalDatabase.Sql(Browser.InstalledDb, "SELECT LocalizedString FROM MailTemplateString WHERE Type IN ('request', 'status') AND LCID = 1033 AND EnglishString = '%MailSubject%' ORDER BY Type").ConvertAll(r => r[0]));
            // The request subject box shows the saved subject again.
            Assert.Contains("value=\"New order\"", Regex.Match(browser.Get(S + "SoftwareOrder.aspx"), "<input[^>]*TextBoxRequestMailSubject[^>]*>").Value);
            // Save is posted on the first-loaded page with no field overrides, which stores its
            // original values again.
            browser.Post(S + "SoftwareOrder.aspx", before, C + "ButtonSave");

            string subject = "Test " + DateTime.Now.Ticks;
            page = browser.Get(S + "SendTestMail.aspx");
            // A send with an empty sender is refused.
            Assert.Contains("Please fill in all fields", browser.Post(S + "SendTestMail.aspx", page, C + "RadButtonSend", C + "RadTextBoxFrom", ""));
            // SmtpSink takes the mail on its Port, which the form uses as the server port; Mail
            // returns what arrived, checked for the RCPT TO command and the Subject header.
            using (var sink = new SmtpSink())
            {
                browser.Post(S + "SendTestMail.aspx", page, C + "RadButtonSend", C + "RadTextBoxFrom", "portal@garne.test", C + "RadTextBoxRecipient", "alice@garne.test",
                    C + "RadTextBoxSMTP", "127.0.0.1", C + "RadTextBoxPort", sink.Port.ToString(), C + "RadTextBoxSubject", subject, C + "RadTextBoxBody", "Hello");
                string mail = sink.Mail();
                Assert.Contains("RCPT TO:<alice@garne.test>", mail);
                Assert.Contains("Subject: " + subject, mail);
            }
            // With port 1 and no subject or body the send fails, and the page reports the error.
            page = browser.Post(S + "SendTestMail.aspx", page, C + "RadButtonSend", C + "RadTextBoxFrom", "portal@garne.test", C + "RadTextBoxRecipient", "alice@garne.test",
                C + "RadTextBoxSMTP", "127.0.0.1", C + "RadTextBoxPort", "1");
            Assert.Contains("There was an error sending the mail", page);
        }

        [Fact]
        public void SoftwareOrderStringsAreEditedPerLanguage()
        {
            var browser = Browser.Installed();
            // The English (LCID 1033) Rejected status string is the one edited.
            int id = (int)Scalar("SELECT ID FROM MailTemplateString WHERE Type = 'status' AND LCID = 1033 AND EnglishString = 'Rejected'");
            string form = S + "SoftwareOrder_StringEditor.aspx", text = "Declined " + DateTime.Now.Ticks;
            string page = browser.Get(form);
            Assert.Contains("English (United States)", page);
            // Link's marker is the row's English and localized cells, both Rejected, so the row
            // must still be unedited.
            page = browser.Post(form, page, Link(page, "Rejected</td><td>Rejected", "Edit"));
            // The grid's edit row supplies the box name and the Update command target.
            string box = Regex.Match(page, "name=\"([^\"]*TB_LocalizedString)\"").Groups[1].Value;
            string update = Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Update").Groups[1].Value;
            browser.Post(form, page, update + "|", box, text);
            Assert.Equal(text, Scalar("SELECT LocalizedString FROM MailTemplateString WHERE ID = @p0", id));
            // The localized string is set back to Rejected.
            PortalDatabase.Sql(Browser.InstalledDb, "UPDATE MailTemplateString SET LocalizedString = 'Rejected' WHERE ID = @p0", id);

            // The language popup offers the installed Windows cultures not localized yet; Mono lists no Windows
            // cultures, so here it offers none and hands back only the separator.
            page = browser.Get(S + "SoftwareOrder_AddLanguage.aspx");
            // English (United States) is already localized, so the popup does not offer it.
            Assert.DoesNotContain("English (United States)", page);
            Assert.Contains("RadClose('$$')", browser.Post(S + "SoftwareOrder_AddLanguage.aspx", page, C + "ButtonSubmit"));

            // A language the popup hands back goes into the editor's list on the client and is picked (the script posts the list's
            // client state): its mail strings start as copies of the English ones.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM MailTemplateString WHERE LCID = 1031");
            page = browser.Get(form);
            string list = Regex.Match(page, "<select name=\"([^\"]*RadComboBoxEditLanguage)\"").Groups[1].Value;
            // count is the number of options in the list, used as the index of the appended
            // language.
            int count = Regex.Matches(Regex.Match(page, "<select name=\"" + Regex.Escape(list) + "\".*?</select>", RegexOptions.Singleline).Value, "<option").Count;
            // The post selects that new index and sends client state that logs the German item
            // inserted there.
            browser.Post(form, page, list + "|", list, count.ToString(), list + "$ClientState",
                "{\"logEntries\":[{\"Type\":\"Insert\",\"Index\":" + count + ",\"Text\":\"German (Germany)\",\"Value\":\"1031\"}]}");
            // The German strings were deleted before the editor was loaded, so exactly one status
            // Rejected copy must now exist.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM MailTemplateString WHERE LCID = 1031 AND Type = 'status' AND EnglishString = 'Rejected'")));
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM MailTemplateString WHERE LCID = 1031");
        }
    }
}
