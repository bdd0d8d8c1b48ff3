/*
 * Drives the installed portal's settings pages over HTTP and checks each save against the portal
 * database or Configuration.xml. A test gets a Browser, reads a page, then posts it back with an
 * event target and field values given as posted names, and asserts on the notification text, on
 * the RadClose() a popup writes when it succeeds, or on rows read through Scalar. Names and URLs
 * carry DateTime.Now ticks so rows left by earlier runs don't collide, and most tests delete what
 * they made at the end. Field and Node read posted names and tree paths from the markup, since
 * nested controls give fields names that aren't fixed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GarneRel.Core;
using GarneRel.Core.DAL;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Directory, ConfigMgr, reporting and OSD settings through the installed
    /// portal over HTTP. Pages shown in the overview tabs and popups are opened directly, as their frames do.
    /// </summary>
    public class SettingsSiteTests
    {
        /// <summary>
        /// S is the folder of the settings pages and C the posted-name prefix of the content
        /// controls; every URL, event target and field name below is built from them.
        /// </summary>
        const string S = "Pages/Settings/", C = "ctl00$Content$";

        static object Scalar(string sql, params object[] args)
        {
            var rows = PortalDatabase.Sql(Browser.InstalledDb, sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>
        /// Read again on every call, so each assert sees what the latest save wrote; the checks are
        /// substring matches on the raw XML.
        /// </summary>
        static string Config() { return File.ReadAllText(Path.Combine(Browser.InstalledWeb, "Configuration.xml")); }

        /// <summary>The message a page shows in its notification.</summary>
        static string Notice(string page, string start) { return Regex.Match(page, Regex.Escape(start) + "[^<]*").Value.Trim(); }

        /// <summary>What a list page's popup does when it closes: the grid's client fireCommand("RebindGrid").</summary>
        static string Rebind(string grid) { return C + grid + "|FireCommand:" + C + grid + "$ctl00;RebindGrid;"; }

        /// <summary>The posted name of the field with this ID (inside panels, grids and user controls).</summary>
        static string Field(string page, string id) { return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value; }

        /// <summary>
        /// Takes a domain through the list's register button, the add/edit popup, the edit menu, a
        /// grid rebind and the delete menu, checking the Domain table after each step, with a
        /// load-and-save of the stored password over the DAL in between.
        /// </summary>
        [Fact]
        public void DomainsAreRegisteredEditedAndDeleted()
        {
            var browser = Browser.Installed();
            // The NetBIOS name is "L" plus the last 9 digits of the ticks, so it is always 10
            // characters; ticks 638000000123456789 give L123456789.
            string stamp = DateTime.Now.Ticks.ToString(), name = "d" + stamp + ".test", netbios = "L" + stamp.Substring(stamp.Length - 9), form = S + "Domain_AddEdit.aspx", list = S + "Domain.aspx";
            string page = browser.Get(list);
            // The register link's postback target is read from the list markup, where its quotes
            // are HTML-encoded as &#39;, and posted with an empty argument after "|"; the reply
            // must send the browser to the add/edit page.
            Assert.Contains("Domain_AddEdit.aspx", browser.Post(list, page, Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Register New Domain").Groups[1].Value + "|"));
            page = browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxDomainName", name, C + "RadTextBoxNetbiosDomainName", netbios,
                C + "RadTextBoxAdmin", "LAB\\admin", C + "RadTextBoxPassword", "Passw0rd!");
            // RadClose() in the reply is the popup closing itself, which is how a successful save
            // shows.
            Assert.Contains("RadClose()", page);
            int id = (int)Scalar("SELECT ID FROM Domain WHERE Name = @p0", name);
            // Only the length of the stored password is kept: being longer than the typed one
            // shows it isn't stored as typed, and the length is compared again after the edit.
            int sealedLength = ((string)Scalar("SELECT UserPwd FROM Domain WHERE ID = @p0", id)).Length;
            Assert.True(sealedLength > "Passw0rd!".Length);

            page = browser.Get(list);
            Assert.Contains("LAB\\admin", Browser.Text(page));
            // The edit menu item carries the row's ID in the hidden field, and the reply must name
            // the edit URL with that ID.
            Assert.Contains("Domain_AddEdit.aspx?ID=" + id, browser.Post(list, page, "$$RadMenuDomain_edit|true", C + "HiddenFieldSelectedRoleID", id.ToString()));
            // The edit posts only the NetBIOS field, leaving the password empty.
            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "ButtonSubmit", C + "RadTextBoxNetbiosDomainName", netbios + "B");
            Assert.Equal(netbios + "B", Scalar("SELECT NetBiosName FROM Domain WHERE ID = @p0", id));
            // The stored password keeps its length through an edit with no password typed, so the
            // empty field didn't overwrite it.
            Assert.Equal(sealedLength, ((string)Scalar("SELECT UserPwd FROM Domain WHERE ID = @p0", id)).Length);
            // Reposting the list with the grid's rebind command, as the closing popup does, makes
            // the grid show the changed NetBIOS name.
            Assert.Contains(netbios + "B", Browser.Text(browser.Post(list, page, Rebind("RadGridDefault"))));
            // A stored domain loaded and saved again keeps a password that decrypts to the one set (over the DAL, in the tests' database).
            DomainItem domain = Domain.AddNew(name, netbios);
            domain.UserPwd = "Passw0rd!";
            domain.Save();
            domain = Domain.GetItem(domain.Id);
            domain.NetBiosName = netbios + "B";
            domain.Save();
            Assert.Equal("Passw0rd!", DPAPICrypt.Decrypt(Domain.GetItem(domain.Id).UserPwd));
            // Deletes the row AddNew made, so the delete step below works on the row the form
            // created.
            domain.Delete();

            // A fresh GET of the list is posted so the delete runs against the current grid; null
            // from Scalar proves the row was removed.
            page = browser.Post(list, browser.Get(list), "$$RadMenuDomain_delete|true", C + "HiddenFieldSelectedRoleID", id.ToString());
            Assert.Contains("The domain entry has been deleted !", page);
            Assert.Null(Scalar("SELECT ID FROM Domain WHERE ID = @p0", id));
        }

        /// <summary>
        /// With two domains the form lists the site servers whose domain has no account: the seeded site server
        /// CM01.corp.local is in corp.local, which no domain covers.
        /// </summary>
        [Fact]
        public void DomainFormChecksItsFieldsAndWarnsOfSiteServersWithoutAccess()
        {
            var browser = Browser.Installed();
            string name = "d" + DateTime.Now.Ticks + ".test", form = S + "Domain_AddEdit.aspx";
            // Neither NetBIOS name nor password is posted; both messages come in one notification
            // with no separator, which Notice reads from "NetBIOS" up to the next tag.
            string page = browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxDomainName", name, C + "RadTextBoxAdmin", "LAB\\admin");
            Assert.Equal("NetBIOS Domain Name must be specified.Password must be specified.", Notice(page, "NetBIOS"));
            // Two domains with empty accounts are inserted straight into the table, the second
            // one's name prefixed with "b" so it stays unique.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Domain (Name, NetBiosName, UserName, UserPwd) VALUES (@p0, 'A', '', ''), (@p1, 'B', '', '')", name, "b" + name);
            page = browser.Get(form);
            Assert.Contains("These sites has no user access !", page);
            // The site server lacking an account appears in the page script in lower case, under
            // an fqdn key.
            Assert.Contains("fqdn:'cm01.corp.local'", page);
            // Submitting a name that now exists gives the duplicate message, read with its own
            // Notice start so other messages in the notification don't matter.
            Assert.Equal("Domain Name '" + name + "' already exists.", Notice(browser.Post(form, page, C + "ButtonSubmit", C + "RadTextBoxDomainName", name), "Domain Name '"));
            // Removes both inserted domains by name so later runs start with no extra domains.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Domain WHERE Name IN (@p0, @p1)", name, "b" + name);
        }

        /// <summary>
        /// The cleanup options are settings only; the records themselves are removed over WMI on the DNS server
        /// (System.Management), which cannot run here.
        /// </summary>
        [Fact]
        public void DnsServersAreRegisteredAndRecordCleanupIsSet()
        {
            var browser = Browser.Installed();
            string server = "dns" + DateTime.Now.Ticks + ".garne.test", form = S + "DNS_AddEdit.aspx", list = S + "DNS.aspx";
            // A first submit without domain or password must give both messages joined in one
            // notification.
            string page = browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxServerName", server, C + "RadTextBoxAdmin", "GARNE\\dave");
            Assert.Equal("Domain Name must be specified.Password must be specified.", Notice(page, "Domain Name"));
            // The page from the failed post is posted again with every field filled, which saves
            // the server.
            page = browser.Post(form, page, C + "ButtonSubmit", C + "RadTextBoxServerName", server, C + "RadTextBoxDomain", "garne.test", C + "RadTextBoxAdmin", "GARNE\\dave", C + "RadTextBoxPassword", "Passw0rd!1");
            Assert.Contains("RadClose()", page);
            int id = (int)Scalar("SELECT ID FROM DNSServer WHERE ServerName = @p0", server);
            // A fresh form with the same server name is refused; Notice reads only the duplicate
            // message even if others come with it.
            Assert.Equal("DNS Server '" + server + "' is already registered.", Notice(browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxServerName", server, C + "RadTextBoxDomain", "garne.test"), "DNS Server '"));

            // The edit posts only the domain field, and the table must show the new value.
            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "ButtonSubmit", C + "RadTextBoxDomain", "lab.garne.test");
            Assert.Equal("lab.garne.test", Scalar("SELECT DomainName FROM DNSServer WHERE ID = @p0", id));
            // A stored server loaded and saved again keeps a password that decrypts to the one set (over the DAL, in the tests' database).
            DNSItem dns = GarneRel.Core.DAL.DNS.AddNew(server, "garne.test");
            dns.UserPwd = "Passw0rd!1";
            dns.Save();
            dns = GarneRel.Core.DAL.DNS.GetItem(dns.Id);
            dns.DomainName = "lab.garne.test";
            dns.Save();
            Assert.Equal("Passw0rd!1", DPAPICrypt.Decrypt(GarneRel.Core.DAL.DNS.GetItem(dns.Id).UserPwd));
            dns.Delete();

            page = browser.Get(list);
            Assert.Contains("lab.garne.test", Browser.Text(page));
            // Items 1 and 3 of the DNS checkbox list are posted checked, each with its own value;
            // the save must turn on DeleteOnInstall and DeleteOnDemand in Configuration.xml.
            page = browser.Post(list, page, C + "ButtonSave", C + "CheckBoxListDNS$1", "onInstall", C + "CheckBoxListDNS$3", "onDemand");
            Assert.Contains("Settings saved", page);
            Assert.Contains("<DeleteOnInstall>True</DeleteOnInstall>", Config());
            Assert.Contains("<DeleteOnDemand>True</DeleteOnDemand>", Config());
            // Unregistering through the context menu with the ID from the table, then null from
            // Scalar proves the row is gone.
            page = browser.Post(list, page, "$$RadMenuDNS_delete|true", C + "HiddenFieldSelectedRoleID", id.ToString());
            Assert.Contains("The DNS Server entry has been unregistered.", page);
            Assert.Null(Scalar("SELECT ID FROM DNSServer WHERE ID = @p0", id));
        }

        [Fact]
        public void PreStagingAutoNamingIsSaved()
        {
            var browser = Browser.Installed();
            string form = S + "PreStaging.aspx", page = browser.Get(form);
            // Saves NoAuto with prefix LAB, then checks the radio button is shown checked and both
            // values are written to the config.
            page = browser.Post(form, page, C + "RadButtonSave", C + "RadioButtonListAutonaming", "NoAuto", C + "RadTextBoxPrefix", "LAB");
            Assert.Contains("Setting saved", page);
            Assert.Matches("value=\"NoAuto\" checked", page);
            Assert.Contains("<NamingMethod>NoAuto</NamingMethod>", Config());
            Assert.Contains("<NamingPrefix>LAB</NamingPrefix>", Config());
            // A second save with another method shows the setting is rewritten on each save.
            page = browser.Post(form, page, C + "RadButtonSave", C + "RadioButtonListAutonaming", "PrefixMAC", C + "RadTextBoxPrefix", "PXE");
            Assert.Contains("<NamingMethod>PrefixMAC</NamingMethod>", Config());
        }

        [Fact]
        public void ExternalToolsAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string name = "Tool " + DateTime.Now.Ticks, form = S + "RemoteTools_AddEdit.aspx", list = S + "RemoteTools.aspx";
            string page = browser.Get(form);
            // An empty save must give only the name message.
            Assert.Equal("Name must be specified.", Notice(browser.Post(form, page, C + "RadButtonSave"), "Name must"));
            // With the tab check on, a value that isn't a URL is refused; the three posts all
            // reuse the first GET, so each starts from an empty form.
            Assert.Equal("Invalid Url or Url can't be opened on a browser tab.", Notice(browser.Post(form, page, C + "RadButtonSave", C + "RadTextName", name, C + "RadTextBoxUrl", "no url", C + "WebsiteCheck", "on"), "Invalid Url"));
            // A well-formed http URL with the tab check on is accepted and the popup closes.
            Assert.Contains("RadClose()", browser.Post(form, page, C + "RadButtonSave", C + "RadTextName", name, C + "RadTextBoxUrl", "http://127.0.0.1/console", C + "WebsiteCheck", "on"));
            int id = (int)Scalar("SELECT ID FROM RemoteTools WHERE DisplayName = @p0", name);

            page = browser.Get(list);
            Assert.Contains("http://127.0.0.1/console", page);
            // The edit menu posts the ID through HiddenFieldSelectedID, which differs from the
            // domain list's field name.
            Assert.Contains("RemoteTools_AddEdit.aspx?ID=" + id, browser.Post(list, page, "$$RadMenuExt_edit|true", C + "HiddenFieldSelectedID", id.ToString()));
            // WebsiteCheck posted empty unchecks it, and the IsTab column must follow it to false.
            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "RadButtonSave", C + "RadTextBoxUrl", "http://127.0.0.1/tools", C + "WebsiteCheck", "");
            Assert.Equal(false, Scalar("SELECT IsTab FROM RemoteTools WHERE ID = @p0", id));
            // The grid rebind must show the changed URL.
            Assert.Contains("http://127.0.0.1/tools", browser.Post(list, page, Rebind("RadGridRemoteTools")));

            page = browser.Post(list, page, "$$RadMenuExt_delete|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("External Tool has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM RemoteTools WHERE ID = @p0", id));
        }

        /// <summary>
        /// The stand-in SQL Server's sa has no password, which the database login part refuses as long as none is
        /// stored; a typed password (which the stand-in does not check) is stored encrypted.
        /// </summary>
        [Fact]
        public void ConfigMgrConnectionIsSavedAndTheSiteIsShown()
        {
            var browser = Browser.Installed();
            // The password box sits inside a nested control, so its full posted name is read from
            // the page.
            string form = S + "ConfigMgr.aspx", page = browser.Get(form), password = Field(page, "TextBoxPassword");
            // The form opens with the database CM_PS1 already filled in.
            Assert.Contains("value=\"CM_PS1\"", page);
            // The query interval is saved as 12 and must reach ADGroupQueryIntervalValue in the
            // config.
            page = browser.Post(form, page, C + "ButtonSave", C + "RadMaskedTextBoxInterval", "12", password, "stand-in");
            Assert.Contains("Settings saved!", page);
            Assert.Contains("<ADGroupQueryIntervalValue>12</ADGroupQueryIntervalValue>", Config());
            // The test-connection button's posted name is read from the page as well, and the
            // password is posted again with it.
            Assert.Contains("Successfully connected to database 'CM_PS1'", browser.Post(form, page, Field(page, "buttonTestCon"), password, "stand-in"));
            // The info button's reply must point at ConfigMgrInfo.aspx, which is then opened
            // directly.
            Assert.Contains("ConfigMgrInfo.aspx", browser.Post(form, page, C + "RadButtonInfo"));
            // The info page lists the site's code, number, name and server on one row of text.
            Assert.Contains("PS1 1 Primary Site 1 CM01.corp.local", Browser.Text(browser.Get(S + "ConfigMgrInfo.aspx")));
        }

        [Fact]
        public void ReportingServerAndItsAccountAreSaved()
        {
            var browser = Browser.Installed();
            // The URL carries ticks, so the rows below are found by ServerURL alone.
            string form = S + "Reporting.aspx", page = browser.Get(form), url = "http://127.0.0.1/ReportServer" + DateTime.Now.Ticks;
            // Custom credentials with a user and password are saved together with the URL.
            page = browser.Post(form, page, C + "ButtonSave", C + "RadTextBoxReportingURL", url, C + "RadioButtonListCredentials", "Custom",
                C + "RadTextBoxReportingUserName", "GARNE\\bob", C + "RadTextBoxReportingPwd", "Passw0rd!1", Field(page, "TextBoxPassword"), "stand-in");
            Assert.Contains("Settings saved!", page);
            // Finding the row by URL, user and mode proves all three were stored; the password's
            // length is kept for the check after the second save.
            int sealedLength = ((string)Scalar("SELECT UserPwd FROM ReportingServer WHERE ServerURL = @p0 AND UserName = 'GARNE\\bob' AND AuthenticationMode = 'Custom'", url)).Length;
            page = browser.Get(form);
            // The reloaded form must show Custom as the chosen credential mode.
            Assert.Matches("value=\"Custom\" checked", page);
            // A second save with no reporting password typed must leave the stored one at the same
            // length.
            browser.Post(form, page, C + "ButtonSave", Field(page, "TextBoxPassword"), "stand-in");
            Assert.Equal(sealedLength, ((string)Scalar("SELECT UserPwd FROM ReportingServer WHERE ServerURL = @p0", url)).Length);
            // A stored server loaded and saved again keeps a password that decrypts to the one set (over the DAL, in the tests' database).
            ReportingServerItem reporting = ReportingServer.AddNew(url, "GARNE\\bob", "Passw0rd!1", ReportingServer.AuthenticationMode.Custom);
            reporting.ServerURL = url + "/2";
            reporting.Save();
            Assert.Equal("Passw0rd!1", DPAPICrypt.Decrypt(ReportingServer.GetItem(reporting.Id).UserPwd));
            reporting.Delete();
        }

        [Fact]
        public void SiteServersAreDisabledAndEnabled()
        {
            var browser = Browser.Installed();
            // The enabled checkbox's posted name is read from the page, since it lives inside the
            // site list.
            string form = S + "Sites.aspx", page = browser.Get(form), box = Field(page, "CB_enabled");
            Assert.Contains("Primary Site 1", page);
            // Posting null for the checkbox clears it, and the save must write the site server
            // into DisabledSiteServers.
            page = browser.Post(form, page, C + "ButtonSave", box, null);
            Assert.Contains("Settings saved!", page);
            Assert.Contains("<DisabledSiteServers>CM01.corp.local</DisabledSiteServers>", Config());
            // With the site server disabled, the naming template form must no longer offer site
            // PS1.
            Assert.DoesNotContain("PS1", Browser.Text(browser.Get(S + "OSDTemplate_AddEdit.aspx")));
            page = browser.Get(form);
            // The second save goes through the "Save changes" link's postback target, read from
            // the markup, with the checkbox posted on; the server must leave the disabled list.
            page = browser.Post(form, page, Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Save changes<").Groups[1].Value + "|", box, "on");
            Assert.Contains("Settings saved!", page);
            Assert.DoesNotContain("<DisabledSiteServers>CM01.corp.local</DisabledSiteServers>", Config());
        }

        /// <summary>MDT integration needs the MDT database's name: without it the save turns MDT off.</summary>
        [Fact]
        public void OsdSettingsAreSavedAndMdtNeedsItsDatabase()
        {
            var browser = Browser.Installed();
            string form = S + "OSD.aspx", page = browser.Get(form), password = Field(page, "TextBoxPassword");
            // Turns USMT on and sets a UNC backup location; both must reach the config.
            page = browser.Post(form, page, C + "ButtonSave", password, "stand-in", Field(page, "CheckBoxEnableUSMT"), "on", Field(page, "RadTextBoxBackupLocation"), "\\\\127.0.0.1\\backup");
            Assert.Contains("Settings saved!", page);
            Assert.Contains("<ComputerBackupLocation>\\\\127.0.0.1\\backup</ComputerBackupLocation>", Config());
            Assert.Contains("<EnableUSMT>True</EnableUSMT>", Config());
            // The folder browser lists the device collection folders and hands the chosen one back to the page.
            string dialog = Regex.Match(browser.Post(form, page, Field(page, "RadButtonOSImageRootFolder")), "/dialogs/browsefolder\\.aspx[^'\"]*").Value, tree = C + "RadTreeViewCollection|";
            // The tree is expanded from its root, then at Device Collections, then OSD is clicked;
            // each post reuses the previous reply so the tree keeps its state.
            string browse = browser.Post(dialog, browser.Get(dialog), tree + "expand:0");
            browse = browser.Post(dialog, browse, tree + "expand:" + Node(browse, "Device Collections"));
            browse = browser.Post(dialog, browse, tree + "click:" + Node(browse, "OSD"));
            // Saving closes the dialog with an argument that joins the folder name, a part the
            // pattern leaves open, 16777217 and osdrootfolder with $$ between them.
            Assert.Matches("RadClose\\('OSD\\$\\$[^']*\\$\\$16777217\\$\\$osdrootfolder'\\)", browser.Post(dialog, browse, C + "RadButtonSave"));

            // An empty MDT database name saves MDT as off.
            browser.Post(form, page, C + "ButtonSave", password, "stand-in", Field(page, "TextBoxDatabase"), "");
            Assert.Contains("<Enabled>False</Enabled>", Config());
            // Leaving the database field at the value the page holds turns MDT back on.
            browser.Post(form, page, C + "ButtonSave", password, "stand-in");
            Assert.Contains("<Enabled>True</Enabled>", Config());
        }

        /// <summary>
        /// The LDAP path is picked in the AD browser: it finds the domain controller through NetGetDCName (the Netapi32
        /// stand-in), lists the registered domain's containers from the directory and hands the clicked one back to the
        /// form through the session.
        /// </summary>
        [Fact]
        public void OrganizationalUnitsAreAddedEditedAndDeleted()
        {
            // Builds the OU form, list and AD browser addresses and a unique name; the path is the
            // one the AD browser must return.
            var browser = Browser.Installed();
            string name = "OU " + DateTime.Now.Ticks, path = "OU=Domain Controllers,DC=garne,DC=test", form = S + "OU_AddEdit.aspx", list = S + "OU.aspx", ad = S + "ADBrowser.aspx";
            // Here the two missing-field messages are joined by a newline, unlike the other forms.
            Assert.Equal("Name must be specified.\nLDAP Path must be specified.", Notice(browser.Post(form, browser.Get(form), C + "ButtonSubmit"), "Name must"));

            // Registers garne.test, the domain the AD browser is opened for below.
            UsersTests.RegisterDomain(browser);
            // Posting the browse box gives a page that calls showRadwindowAdbrowser with the
            // registered domain.
            string page = browser.Post(form, browser.Get(form), C + "RadTextBoxBrowse");
            Assert.Contains("showRadwindowAdbrowser('garne.test')", page);
            // The form's script opens the AD browser at the address it builds for that domain.
            page = browser.Get(Regex.Match(page, "radopen\\(\"/([^\"]*)\" \\+ ids\\[domain\\]").Groups[1].Value + Regex.Match(page, "\"garne\\.test\": (\\d+)").Groups[1].Value);
            Assert.Contains("Browsing Active Directory for the domain 'garne.test'", page);
            // Expanding CN=Computers must list WS01 below it.
            page = browser.Post(ad, page, C + "RadTreeViewAD|expand:" + Node(page, "CN=Computers"));
            Assert.Contains("CN=WS01", Browser.Text(page));
            // Clicking the OU shows its full LDAP path on the browser page.
            Assert.Contains("LDAP path: " + path, Browser.Text(browser.Post(ad, page, C + "RadTreeViewAD|click:" + Node(page, "OU=Domain Controllers"))));
            // A plain postback with an empty target on a fresh form makes it take the chosen path
            // from the session and show it in the field.
            page = browser.Post(form, browser.Get(form), "|");
            Assert.Contains("value=\"" + path + "\"", page);
            Assert.Contains("RadClose()", browser.Post(form, page, C + "ButtonSubmit", C + "RadTextBoxName", name));
            int id = (int)Scalar("SELECT ID FROM OrganizationalUnit WHERE Name = @p0 AND LDAPPath = @p1", name, path);
            // The owner is recorded as the signed-in account.
            Assert.Equal("GARNE\\alice", Scalar("SELECT Owner FROM OrganizationalUnit WHERE ID = @p0", id));

            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "ButtonSubmit", C + "RadTextBoxName", name + " 2");
            Assert.Equal(name + " 2", Scalar("SELECT Name FROM OrganizationalUnit WHERE ID = @p0", id));
            page = browser.Get(list);
            Assert.Contains(name + " 2", page);
            // The permissions menu item must send the browser to the permissions page for this
            // item type.
            Assert.Contains("Permissions.aspx?type=I", browser.Post(list, page, "$$RadMenuOU_permissions|true", C + "HiddenFieldSelectedID", id.ToString()));
            // Deleting through the menu must give the confirmation and remove the row.
            Assert.Contains("The Organizational Unit has been deleted.", browser.Post(list, page, "$$RadMenuOU_delete|true", C + "HiddenFieldSelectedID", id.ToString()));
            Assert.Null(Scalar("SELECT ID FROM OrganizationalUnit WHERE ID = @p0", id));
        }

        /// <summary>The index path of the AD browser's tree node with this text, as its expand and click links post it.</summary>
        static string Node(string page, string text) { return Regex.Match(page, "click:([0-9_]+)&#39;\\)\">(?:<img[^>]*>)?" + Regex.Escape(text) + "</a>").Groups[1].Value; }

        [Fact]
        public void NumberSeriesAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string name = "Series " + DateTime.Now.Ticks, form = S + "OSDNumberSerie_AddEdit.aspx", list = S + "OSDNumberSerie.aspx";
            string page = browser.Get(form);
            // A new series form starts with 9999 filled in.
            Assert.Contains("value=\"9999\"", page);
            Assert.Equal("Name must be specified.", Notice(browser.Post(form, page, C + "RadButtonSave"), "Name must"));
            // A series from 100 to 199 is saved; the duplicate check after it uses a fresh form
            // with the same name.
            Assert.Contains("RadClose()", browser.Post(form, page, C + "RadButtonSave", C + "RadTextBoxName", name, C + "RadNumericTextBoxStart", "100", C + "RadNumericTextBoxEnd", "199"));
            int id = (int)Scalar("SELECT ID FROM OSDNumberSerie WHERE Name = @p0", name);
            Assert.Equal("Number Serie '" + name + "' already exists.", Notice(browser.Post(form, browser.Get(form), C + "RadButtonSave", C + "RadTextBoxName", name), "Number Serie"));

            // The edit posts only the end number, lowering it to 149.
            browser.Post(form + "?ID=" + id, browser.Get(form + "?ID=" + id), C + "RadButtonSave", C + "RadNumericTextBoxEnd", "149");
            Assert.Equal(149, Convert.ToInt32(Scalar("SELECT EndNumber FROM OSDNumberSerie WHERE ID = @p0", id)));
            page = browser.Get(list);
            // The list row shows name, start, end, 50 and owner; 50 equals the count of numbers
            // from 100 to 149 inclusive.
            Assert.Contains(name + " 100 149 50 GARNE\\alice", Browser.Text(page));
            // Deletes through the list's menu, and null from Scalar proves the row is gone.
            page = browser.Post(list, page, "$$RadMenuNum_delete|true", C + "HiddenFieldSelectedID", id.ToString());
            Assert.Contains("The number sequence '" + name + "' has been deleted!", page);
            Assert.Null(Scalar("SELECT ID FROM OSDNumberSerie WHERE ID = @p0", id));
        }

        [Fact]
        public void NamingTemplatesAreAddedEditedAndDeleted()
        {
            var browser = Browser.Installed();
            string name = "Template " + DateTime.Now.Ticks, form = S + "OSDTemplate_AddEdit.aspx", list = S + "OSDTemplate.aspx";
            // The series the template uses is inserted straight into the table with range 1 to 99
            // and shares the template's name.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO OSDNumberSerie (Name, Description, StartNumber, EndNumber, Owner) VALUES (@p0, '', 1, 99, '')", name);
            int series = (int)Scalar("SELECT ID FROM OSDNumberSerie WHERE Name = @p0", name);
            string page = browser.Get(form), seriesField = C + "ComboBoxNumberSerieID";
            // The series' option value is read from the combo, since the form posts that value
            // rather than a chosen name.
            string seriesOption = Regex.Match(page, "<option value=\"(\\d+)\"[^>]*>\\s*" + Regex.Escape(name)).Groups[1].Value;
            // Series "0" with no site must give both messages, joined with no separator.
            Assert.Contains("Number Sequencing must be selected.Site must be selected.", browser.Post(form, page, C + "ButtonSave", C + "RadTextBoxName", name, seriesField, "0"));

            // A postback with an empty target moves the role at index 0 into the chosen list
            // through the list box's "Add" transfer.
            page = browser.Post(form, page, "", C + "RadListBoxRoles", "0", C + "RadListBoxRoles$transfer", "Add");
            // Searching the collection box for All Systems sets the collection before the save.
            page = browser.Post(form, page, C + "RadSearchBoxCollection$search", C + "RadSearchBoxCollection", "All Systems");
            // Saves with naming template LAB-##, the series' option value and site 1.
            page = browser.Post(form, page, C + "ButtonSave", C + "RadTextBoxName", name, C + "RadTextBoxNamingTemplate", "LAB-##", seriesField, seriesOption, C + "ComboBoxListSite", "1");
            Assert.Contains("RadClose()", page);
            var row = PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID, SiteServerName, CollectionID, MDTRoles, FK_NumberSerieID FROM OSDTemplate WHERE Name = @p0", name)[0];
            // The row must hold the site server, the collection ID the search picked and the
            // series' table ID.
            Assert.Equal(new object[] { "CM01.corp.local", "SMS00001", series }, new[] { row[1], row[2], row[4] });
            // The chosen roles are stored as digits only.
            Assert.Matches("^\\d+$", (string)row[3]);
            int id = (int)row[0];

            page = browser.Get(form + "?ID=" + id);
            // The edit form must show the stored collection by name.
            Assert.Contains("value=\"All Systems\"", page);
            browser.Post(form + "?ID=" + id, page, C + "ButtonSave", C + "RadTextBoxNamingTemplate", "LAB-###");
            Assert.Equal("LAB-###", Scalar("SELECT NamingTemplate FROM OSDTemplate WHERE ID = @p0", id));
            page = browser.Get(list);
            // The list shows the name, the template and the series' name with its range in
            // brackets; the name appears twice because the template and the series share it.
            Assert.Contains(name + " LAB-### " + name + " (1-99)", Browser.Text(page));
            Assert.Contains("The OSD Template has been deleted !", browser.Post(list, page, "$$RadMenuOSTemplate_delete|true", C + "HiddenFieldSelectedID", id.ToString()));
            Assert.Null(Scalar("SELECT ID FROM OSDTemplate WHERE ID = @p0", id));
            // The series is deleted only after its template.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM OSDNumberSerie WHERE ID = @p0", series);
        }

        [Fact]
        public void ComputerScopesAreFilteredSavedAndEdited()
        {
            var browser = Browser.Installed();
            string stamp = DateTime.Now.Ticks.ToString(), name = "Scope " + stamp, form = S + "DistributionScope_AddEdit.aspx?action=add", list = S + "DistributionScope.aspx";
            // Two computers with the same stamp are inserted so the filter can be seen keeping one
            // and dropping the other.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Computer (Name, Domain, ResourceID) VALUES (@p0, 'GARNE', '1'), (@p1, 'GARNE', '2')", "LAB" + stamp, "SRV" + stamp);
            // AddExpression adds a filter row, whose value field is then posted under its ...$v1
            // name.
            string page = browser.Post(form, browser.Get(form), C + "RadFilter_v3$ctl01$AddExpression|");
            string value = C + "RadFilter_v3$ctl01$ctl01$v1";
            // Clicking toolbar button 0 with the value set applies the filter: the LAB computer
            // shows and the SRV one doesn't.
            page = browser.Post(form, page, C + "RadToolBarComputers_v3|click:0", value, "LAB" + stamp);
            Assert.Contains("LAB" + stamp, page);
            Assert.DoesNotContain("SRV" + stamp, page);
            // Without a name the save is refused, with a message that starts with "- Name".
            Assert.Equal("- Name is missing!", Notice(browser.Post(form, page, C + "RadButtonSave", value, "LAB" + stamp), "- Name"));
            Assert.Contains("RadClose()", browser.Post(form, page, C + "RadButtonSave", C + "RadTextBoxName", name, value, "LAB" + stamp));
            // The saved row must be a type-5 Filter scope with version 3, found by name.
            int id = (int)Scalar("SELECT ID FROM DistributionScope WHERE Name = @p0 AND ResourceType = 5 AND Type = 'Filter' AND Version = 3", name);

            page = browser.Get(list);
            Assert.Contains(name + " 5 Computers Filter SMS00001", Browser.Text(page));
            Assert.Contains("DistributionScope_AddEdit.aspx?ID=" + id + "&action=edit", browser.Post(list, page, "$$RadMenuDS_edit|true", C + "HiddenFieldSelectedID", id.ToString()));
            string edit = S + "DistributionScope_AddEdit.aspx?ID=" + id + "&action=edit";
            page = browser.Get(edit);
            // The edit page must restore the filter value and list only the matching computer.
            Assert.Contains("value=\"LAB" + stamp + "\"", page);
            Assert.DoesNotContain("SRV" + stamp, page);
            browser.Post(edit, page, C + "RadButtonSave", C + "RadTextBoxName", name + " 2");
            Assert.Equal(name + " 2", Scalar("SELECT Name FROM DistributionScope WHERE ID = @p0", id));
            // The delete menu posted with "false" must not delete: the row is still there
            // afterwards.
            Assert.DoesNotContain("has been deleted", browser.Post(list, browser.Get(list), "$$RadMenuDS_delete|false", C + "HiddenFieldSelectedID", id.ToString()));
            Assert.Equal(id, Scalar("SELECT ID FROM DistributionScope WHERE ID = @p0", id));
            // The same delete posted with "true" removes the row.
            Assert.Contains("The Deployment Scope has been deleted!", browser.Post(list, browser.Get(list), "$$RadMenuDS_delete|true", C + "HiddenFieldSelectedID", id.ToString()));
            Assert.Null(Scalar("SELECT ID FROM DistributionScope WHERE ID = @p0", id));
            // The two computers are removed by name once the scope is gone.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Computer WHERE Name IN (@p0, @p1)", "LAB" + stamp, "SRV" + stamp);
        }

        /// <summary>A computer scope by collection, opened for editing, lists the portal computers of its collection.</summary>
        [Fact]
        public void ComputerScopeByCollectionShowsItsMembersWhenEdited()
        {
            string stamp = DateTime.Now.Ticks.ToString(), name = "Scope " + stamp;
            // The computer and a Collection-type scope are inserted straight into the tables; the
            // browser is made only after them.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Computer (Name, Domain, ResourceID) VALUES (@p0, 'GARNE', '16777222')", "LAB" + stamp);
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO DistributionScope (Name, ResourceType, Type, Filter, CollectionID, Version) VALUES (@p0, 5, 'Collection', '', 'PS100011', 3)", name);
            int id = (int)Scalar("SELECT ID FROM DistributionScope WHERE Name = @p0", name);
            var browser = Browser.Installed();
            string page = browser.Get(S + "DistributionScope_AddEdit.aspx?ID=" + id + "&action=edit");
            // The grid shows one portal computer for each member of the collection.
            Assert.Contains(PortalDatabase.Sql(Browser.InstalledDb, "SELECT Name FROM Computer WHERE ResourceID = '16777222'"), row => page.Contains("<td>" + row[0] + "</td>"));
            // The scope is removed before its computer.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM DistributionScope WHERE ID = @p0", id);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Computer WHERE Name = @p0", "LAB" + stamp);
        }

        /// <summary>A user scope by collection needs a collection: the one picked in the collection browser is kept.</summary>
        [Fact]
        public void UserScopesTakeTheirMembersFromACollection()
        {
            var browser = Browser.Installed();
            string name = "Users " + DateTime.Now.Ticks, form = S + "DistributionScopeUser_AddEdit.aspx?action=add";
            string page = browser.Get(S + "DistributionScope.aspx");
            // Toolbar button 1 on the scope list must open the user scope form in add mode.
            Assert.Contains("DistributionScopeUser_AddEdit.aspx?action=add", browser.Post(S + "DistributionScope.aspx", page, C + "RadToolBarDistScope|click:1"));
            // Posting a change of the type combo to value 1 switches the form to a scope by
            // collection.
            page = browser.Post(form, browser.Get(form), C + "RadComboBoxType|", C + "RadComboBoxType", "1");
            // The browse button must open the collection browser limited to user collections.
            Assert.Contains("usercollections=true", browser.Post(form, page, C + "RadButtonBrowseCollections"));
            // Saving with a name but no collection is refused.
            Assert.Equal("You need to select a collection holding your users.", Notice(browser.Post(form, page, C + "RadButtonSave", C + "RadTextBoxName", name), "You need"));
            // The collection's name and ID are set in the hidden fields, as the collection browser
            // sets them, and posted with an empty target; the page must then show the ID.
            page = browser.Post(form, page, "", C + "HiddenFieldCollectionName", "All Users", C + "HiddenFieldCollectionID", "SMS00002");
            Assert.Contains("SMS00002", Browser.Text(page));
            Assert.Contains("RadClose()", browser.Post(form, page, C + "RadButtonSave", C + "RadTextBoxName", name));
            // The row must be stored as a type-4 Collection scope with the chosen collection.
            Assert.Equal("SMS00002", Scalar("SELECT CollectionID FROM DistributionScope WHERE Name = @p0 AND ResourceType = 4 AND Type = 'Collection'", name));
            string edit = S + "DistributionScopeUser_AddEdit.aspx?ID=" + Scalar("SELECT ID FROM DistributionScope WHERE Name = @p0", name) + "&action=edit";
            // Saving the edit form with no changes must keep the stored collection.
            Assert.Contains("RadClose()", browser.Post(edit, browser.Get(edit), C + "RadButtonSave"));
            Assert.Equal("SMS00002", Scalar("SELECT CollectionID FROM DistributionScope WHERE Name = @p0", name));
            // A new scope with the same name is refused.
            Assert.Equal("Deployment Scope with same name already exists!", Notice(browser.Post(form, browser.Get(form), C + "RadButtonSave", C + "RadTextBoxName", name), "Deployment Scope with"));
            // Removes the scope by name, since no delete menu is used here.
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM DistributionScope WHERE Name = @p0", name);
        }
    }
}
