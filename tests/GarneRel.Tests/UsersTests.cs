using System;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GarneRel.Core;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Users (list with views, unlock, set password, delete, user-device affinity) and portal groups (the
    /// tree, its filters and members) through the installed portal over HTTP. The portal's User, Computer and group
    /// member rows come from the Caching Service's syncs, run against the installed portal's database.
    /// </summary>
    public class UsersTests
    {
        const string List = "Pages/Lists/Users.aspx", Groups = "Pages/Groups/DepartmentGroups.aspx", C = "ctl00$Content$";
        // The directory's own administrator, whom the domain is registered with (scripts/start-ad.sh).
        const string Admin = @"GARNE\Administrator", AdminPassword = "Passw0rd!";
        static readonly string Site = SiteDatabase.ConnectionString;

        static object Scalar(string sql, params object[] args)
        {
            var rows = PortalDatabase.Sql(Browser.InstalledDb, sql, args);
            return rows.Count == 0 ? null : rows[0][0];
        }

        /// <summary>A user as ConfigMgr's user discovery records it, for a test to change or delete.</summary>
        static string DiscoverUser(string name, int resourceId, string domain = "CORP")
        {
            PortalDatabase.Sql(Site, "INSERT INTO SMS_R_User (ResourceID, ResourceType, Name, UserName, UniqueUserName, WindowsNTDomain, FullUserName, Mail, SID, CreationDate) " +
                "VALUES (@p0, 4, @p1, @p2, @p1, @p6, @p3, @p4, @p5, GETDATE())", resourceId, domain + "\\" + name, name, "Test " + name, name + "@corp.local", "S-1-5-21-1-2-3-" + resourceId, domain);
            return name;
        }

        /// <summary>
        /// Registers garne.test (NetBIOS GARNE) under Settings > Domains with an account that may reset passwords, or
        /// gives that account to the domain when it is registered already.
        /// </summary>
        internal static void RegisterDomain(Browser browser)
        {
            var id = Scalar("SELECT ID FROM Domain WHERE NetBiosName = 'GARNE'");
            var form = "Pages/Settings/Domain_AddEdit.aspx" + (id == null ? "" : "?ID=" + id);
            Assert.Contains("RadClose()", browser.Post(form, browser.Get(form), C + "ButtonSubmit", C + "RadTextBoxDomainName", "garne.test",
                C + "RadTextBoxNetbiosDomainName", "GARNE", C + "RadTextBoxAdmin", Admin, C + "RadTextBoxPassword", AdminPassword));
        }

        // Mono's LDAP client may crash the process when a connection closes while its reader thread runs (on Dispose or
        // in a finalizer), so the entries, and with them their connections, are kept open until the tests end.
        static readonly System.Collections.Generic.List<DirectoryEntry> Entries = new System.Collections.Generic.List<DirectoryEntry>();

        static DirectoryEntry Directory(string dn, string user = Admin, string password = AdminPassword)
        {
            var entry = new DirectoryEntry("LDAP://garne.test/" + dn, user, password, AuthenticationTypes.None);
            lock (Entries)
                Entries.Add(entry);
            return entry;
        }

        /// <summary>
        /// A user of the test's own: in the directory (enabled, no password yet) and in ConfigMgr's user discovery as
        /// GARNE\name, synced into the portal. Returns its ResourceID.
        /// </summary>
        static string DirectoryUser(string name)
        {
            var user = Directory("CN=Users,DC=garne,DC=test").Children.Add("CN=" + name, "user");
            user.Properties["objectClass"].Value = "user";
            user.Properties["sAMAccountName"].Value = name;
            user.Properties["userAccountControl"].Value = "544";
            user.CommitChanges();
            int resourceId = 2063800000 + (int)(DateTime.Now.Ticks % 90000);
            DiscoverUser(name, resourceId, "GARNE");
            Browser.Sync("User", "Computer", "Group");
            return resourceId.ToString();
        }

        static void RemoveDirectoryUser(string name)
        {
            Directory("CN=Users,DC=garne,DC=test").Children.Remove(Directory("CN=" + name + ",CN=Users,DC=garne,DC=test"));
            PortalDatabase.Sql(Site, "DELETE FROM SMS_R_User WHERE Name = @p0", "GARNE\\" + name);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM [User] WHERE Name = @p0", name);
        }

        /// <summary>True when the directory accepts a sign-in (simple bind) with this password.</summary>
        static bool Binds(string name, string password)
        {
            try
            {
                Directory("DC=garne,DC=test", name + "@garne.test", password).RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The Set User Password dialog the list's menu opens for its selected user.</summary>
        static string PasswordDialog(Browser browser, string page)
        {
            page = browser.Post(List, page, "$$RadMenu1_password|true");
            return Regex.Match(page, @"Pages/User/SetUserPassword\.aspx\?userid=\d+").Value;
        }

        /// <summary>The users list with a user selected, as a click on its row leaves it.</summary>
        static string Select(Browser browser, string page, string resourceId)
        {
            return browser.Post(List, page, TabClick(page, "Overview"), "ctl00$Content$HiddenFieldSelectedResourceID", resourceId);
        }

        /// <summary>The postback a tab's link makes ("target|argument").</summary>
        static string TabClick(string page, string tab)
        {
            var m = Regex.Match(page, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;(click:\d+)&#39;\)""[^>]*>" + tab + "<");
            Assert.True(m.Success, "tab " + tab);
            return m.Groups[1].Value + "|" + m.Groups[2].Value;
        }

        [Fact]
        public void UsersAreListedShownUnlockedGivenAPasswordLinkedAndDeleted()
        {
            var name = DiscoverUser("w6user" + DateTime.Now.Ticks % 1000000, 2063700000 + (int)(DateTime.Now.Ticks % 90000));
            Browser.Sync("User", "Computer", "Group");
            var id = Scalar("SELECT ResourceID FROM [User] WHERE Name = @p0", name).ToString();
            var bob = Scalar("SELECT ResourceID FROM [User] WHERE Name = 'bob'").ToString();

            var browser = Browser.Installed();
            string page = browser.Get(List);
            Assert.Equal("/Pages/Lists/Users.aspx", browser.Landed);
            Assert.Contains("All Users", page);
            foreach (var user in new[] { @"CORP\alice", @"CORP\bob", @"CORP\carol", @"CORP\" + name })
                Assert.Contains(user, Browser.Text(page));

            // A click on bob's row shows him in the overview tab; the Active Directory tab reads him from the directory.
            page = Select(browser, page, bob);
            Assert.Contains("Bob Berg", Browser.Text(page));
            page = browser.Post(List, page, TabClick(page, "Active Directory"));
            Assert.Contains("bob", Browser.Text(page.Substring(page.IndexOf("RadGridUserProperties"))));
            // bob's account does not forbid him to change his password.
            Assert.Contains("Can User Change Password True", Browser.Text(page.Substring(page.IndexOf("RadGridUserProperties"))));

            // Unlock asks the directory first; bob is not locked out.
            page = browser.Post(List, page, "$$RadMenu1_unlock|true");
            Assert.Contains(@"Account for 'bob' is not marked as locked.", Browser.Text(page));

            // Set password opens the dialog for the user; the dialog takes the password to the directory.
            page = browser.Post(List, page, "$$RadMenu1_password|true");
            var userId = Scalar("SELECT ID FROM [User] WHERE Name = 'bob'");
            Assert.Contains("/Pages/User/SetUserPassword.aspx?userid=" + userId, page);

            // User device affinity opens its dialog for the user.
            page = browser.Post(List, page, "$$RadMenu1_uda|true");
            Assert.Contains("/pages/uda/uda_edit.aspx?resourceid=" + bob + "&name=bob&resourcetype=4", page);

            // The affinity dialog links a device to the user in ConfigMgr; the Primary Devices tab then shows it.
            var uda = "Pages/UDA/UDA_Edit.aspx?resourceid=" + id + "&name=" + name + "&resourcetype=4";
            string dialog = browser.Get(uda);
            Assert.Contains("Manage Primary Devices for '" + name + "'", dialog);
            // Add with a name typed but no search result chosen leaves the dialog as it is.
            Assert.Contains("Manage Primary Devices for '" + name + "'", browser.Post(uda, dialog, "ctl00$Content$RadButtonAdd", "ctl00$Content$RadSearchBoxResources", "PC003"));
            dialog = browser.Post(uda, dialog, "ctl00$Content$RadSearchBoxResources$search", "ctl00$Content$RadSearchBoxResources", "PC003");
            dialog = browser.Post(uda, dialog, "ctl00$Content$RadButtonAdd");
            Assert.Contains("PC003", Browser.Text(dialog));
            browser.Post(uda, dialog, "ctl00$Content$RadButtonSave");
            Assert.Single(PortalDatabase.Sql(Site, "SELECT ResourceID FROM SMS_UserMachineRelationship WHERE UniqueUserName = @p0 AND ResourceName = 'PC003'", @"CORP\" + name));
            page = Select(browser, page, id);
            page = browser.Post(List, page, TabClick(page, "Primary Devices"));
            Assert.Contains("PC003", Browser.Text(page.Substring(page.IndexOf("RadGridLinked"))));
            // Removed again in the dialog, the link is gone from ConfigMgr.
            dialog = browser.Get(uda);
            var remove = Regex.Match(dialog, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\)""[^>]*>Remove<");
            dialog = browser.Post(uda, dialog, remove.Groups[1].Value + "|" + remove.Groups[2].Value);
            Assert.DoesNotContain("PC003", Browser.Text(dialog.Substring(dialog.IndexOf("RadGridUDA"))));
            browser.Post(uda, dialog, "ctl00$Content$RadButtonSave");
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT ResourceID FROM SMS_UserMachineRelationship WHERE UniqueUserName = @p0", @"CORP\" + name));

            // Delete removes the user from ConfigMgr and from the portal, on a thread of its own.
            page = browser.Post(List, page, "$$RadMenu1_delete|true");
            Assert.Contains("The user is now being deleted", Browser.Text(page));
            for (int i = 0; i < 50 && Scalar("SELECT COUNT(*) FROM [User] WHERE Name = @p0", name).ToString() != "0"; i++)
                System.Threading.Thread.Sleep(200);
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM [User] WHERE Name = @p0", name).ToString());
            Assert.Empty(PortalDatabase.Sql(Site, "SELECT ResourceID FROM SMS_R_User WHERE Name = @p0", @"CORP\" + name));
        }
    
        /// <summary>The postback of a link by its text ("target|argument").</summary>
        static string Link(string page, string text)
        {
            var m = Regex.Match(page, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\)""[^>]*>(<img[^>]*>)?" + Regex.Escape(text) + "<");
            Assert.True(m.Success, "link " + text);
            return m.Groups[1].Value + "|" + m.Groups[2].Value;
        }

        static string FieldName(string page, string pattern)
        {
            var m = Regex.Match(page, "name=\"(" + pattern + ")\"");
            Assert.True(m.Success, pattern);
            return m.Groups[1].Value;
        }

        /// <summary>A new portal group under the top group or the given one, with a one-condition filter on the given field, through its dialog.</summary>
        static string AddGroup(Browser browser, string name, string field, string function, string value, string parent = "Portal Groups")
        {
            var dialog = "Pages/Groups/Default.aspx?action=add&name=" + Uri.EscapeDataString(parent);
            string page = browser.Get(dialog);
            page = browser.Post(dialog, page, Link(page, "+ condition"));
            page = browser.Post(dialog, page, FieldName(page, @"ctl00\$Content\$RadFilter1[^""]*\$field") + "|",
                FieldName(page, @"ctl00\$Content\$RadFilter1[^""]*\$field"), field, FieldName(page, @"ctl00\$Content\$RadFilter1[^""]*\$fn"), function);
            var values = Regex.Matches(page, @"name=""(ctl00\$Content\$RadFilter1[^""]*\$(v[12]|MyText2?))""").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var changes = new System.Collections.Generic.List<string> { "ctl00$Content$RadTextBoxName", name };
            foreach (var part in value.Split('-').Zip(values, (v, n) => new[] { n, v })) changes.AddRange(part);
            page = browser.Post(dialog, page, "ctl00$Content$RadButtonPreview", changes.ToArray());
            return browser.Post(dialog, page, "ctl00$Content$RadButtonSave", changes.ToArray());
        }

        /// <summary>
        /// Set password and unlock reach the directory with the account of the registered domain that the user's
        /// NetBIOS domain names (the registered domain's name is the server asked).
        /// </summary>
        [Fact]
        public void WithItsDomainRegisteredAUserGetsANewPasswordAndIsUnlocked()
        {
            var browser = Browser.Installed();
            RegisterDomain(browser);
            var name = "w6pwd" + DateTime.Now.Ticks % 1000000;
            var resourceId = DirectoryUser(name);
            try
            {
                string page = Select(browser, browser.Get(List), resourceId), dialog = PasswordDialog(browser, page);
                Assert.Contains("This will set a new password for the user " + name, browser.Get(dialog));
                Assert.Contains("RadClose('PasswordChanged')", browser.Post(dialog, browser.Get(dialog), C + "RadButtonSave", C + "RadTextBoxPassword", "N3w-Passw0rd!"));
                page = browser.Post(List, page, "$$OnClientCloseEvent|PasswordChanged");
                Assert.Contains("The password for the user has been changed.", Browser.Text(page));
                Assert.True(Binds(name, "N3w-Passw0rd!"));

                // Three wrong passwords lock the account (the domain's lockout policy): the right one is then refused too.
                for (int i = 0; i < 3; i++)
                    Assert.False(Binds(name, "wrong" + i));
                Assert.False(Binds(name, "N3w-Passw0rd!"));
                page = browser.Post(List, page, "$$RadMenu1_unlock|true");
                Assert.Contains("Account for '" + name + "' has been unlocked.", Browser.Text(page));
                Assert.True(Binds(name, "N3w-Passw0rd!"));
            }
            finally
            {
                RemoveDirectoryUser(name);
            }
        }

        [Fact]
        public void PortalGroupsAreAddedWithAFilterFilledBySyncRenamedAndDeleted()
        {
            var name = "Workstations " + DateTime.Now.Ticks;
            var browser = Browser.Installed();
            AddGroup(browser, name, "Name", "StartsWith", "PC");
            var group = PortalDatabase.Sql(Browser.InstalledDb, "SELECT d.ID, d.Type, d.Parent, f.Name FROM Department d JOIN Filter f ON f.ID = d.FK_FilterID WHERE d.Name = @p0", name).Single();
            Assert.Equal(new object[] { 0, 1, "DepartmentFilter_" + name }, group.Skip(1).ToArray());

            // Its filter is edited in the same dialog, and a group added under it is saved there.
            string edit = "Pages/Groups/Default.aspx?action=edit&name=" + Uri.EscapeDataString(name), form = browser.Get(edit);
            Assert.Contains("RadClose()", browser.Post(edit, form, "ctl00$Content$RadButtonSave", FieldName(form, @"ctl00\$Content\$RadFilter1[^""]*\$v1"), "PC00"));
            Assert.Contains("\"v\":\"PC00\"", Encoding.UTF8.GetString(Convert.FromBase64String((string)PortalDatabase.Sql(Browser.InstalledDb, "SELECT Expression FROM Filter WHERE Name = @p0", "DepartmentFilter_" + name).Single()[0])));
            string sub = name.Replace("Workstations", "Laptops");
            AddGroup(browser, sub, "Name", "StartsWith", "PC", name);
            Assert.Equal(group[0], PortalDatabase.Sql(Browser.InstalledDb, "SELECT Parent FROM Department WHERE Name = @p0", sub).Single()[0]);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Department WHERE Name = @p0", sub);

            // The Caching Service's group sync links the portal computers that match the filter.
            Browser.Sync("User", "Computer", "Group");
            string page = browser.Get(Groups);
            page = browser.Post(Groups, page, Link(page, "[+]"));
            Assert.Contains(name, Browser.Text(page));
            page = browser.Post(Groups, page, Link(page, name));
            var members = Browser.Text(page.Substring(page.IndexOf("RadGridMembers")));
            Assert.Contains("PC001", members);
            Assert.Contains("PC003", members);
            Assert.DoesNotContain("CM01", members);

            // A new folder from its menu is a group under it, renamed in the tree.
            page = browser.Post(Groups, page, Link(page, "New Folder"));
            var folder = Regex.Match(page, @"New Group 1</a>.*?__doPostBack\(&#39;([^&]*)&#39;,&#39;(edit:[0-9_]+)&#39;\)").Groups;
            page = browser.Post(Groups, page, folder[1].Value + "|" + folder[2].Value, "ctl00$Content$RadTreeView1$edit", name + " folder");
            Assert.Equal(group[0], PortalDatabase.Sql(Browser.InstalledDb, "SELECT Parent FROM Department WHERE Name = @p0", name + " folder").Single()[0]);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Department WHERE Name = @p0", name + " folder");

            // Renamed in the tree, then deleted from its menu.
            page = browser.Post(Groups, page, Link(page, "Rename"), "ctl00$Content$RadTreeView1$edit", name + " renamed");
            Assert.Equal(1, PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID FROM Department WHERE Name = @p0", name + " renamed").Count);
            page = browser.Post(Groups, page, Link(page, "Delete"));
            Assert.DoesNotContain(name, Browser.Text(page));
            Assert.Empty(PortalDatabase.Sql(Browser.InstalledDb, "SELECT ID FROM Department WHERE ID = @p0", group[0]));
        }
    
        [Fact]
        public void GroupDialogWantsANewNameAndARangeOfNumbersGoesThroughTheSync()
        {
            var browser = Browser.Installed();
            var dialog = "Pages/Groups/Default.aspx?action=add&name=Portal%20Groups";
            string page = browser.Get(dialog);
            page = browser.Post(dialog, page, "ctl00$Content$RadButtonSave");
            Assert.Contains("Name is missing!", Browser.Text(page));
            page = browser.Post(dialog, page, "ctl00$Content$RadButtonSave", "ctl00$Content$RadTextBoxName", "Portal Groups");
            Assert.Contains("A Portal group with that name already exists!", Browser.Text(page));

            // The number field's editor (Controls/RadFilterDropDownEditor) gives a range; the sync evaluates it with Dynamic LINQ.
            var name = "Numbers " + DateTime.Now.Ticks;
            AddGroup(browser, name, "Number", "Between", "2-3");
            Browser.Sync("User", "Computer", "Group");
            var members = PortalDatabase.Sql(Browser.InstalledDb, "SELECT c.Name FROM Computer c JOIN ComputerToDepartment l ON l.ComputerId = c.ID JOIN Department d ON d.ID = l.DepartmentId WHERE d.Name = @p0", name)
                .Select(r => (string)r[0]).OrderBy(n => n).ToList();
            Assert.Equal(new[] { "PC002", "PC003" }, members);
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM ComputerToDepartment WHERE DepartmentId IN (SELECT ID FROM Department WHERE Name = @p0); DELETE FROM Department WHERE Name = @p0", name);

            // A collection group switched to a filter in its dialog is saved as a filter group with a filter of its own.
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Department (Name, Type, Parent, CollectionID) VALUES (@p0, 1, 1, 'SMS00001')", name = "Collection " + DateTime.Now.Ticks);
            string edit = "Pages/Groups/Default.aspx?action=edit&name=" + Uri.EscapeDataString(name), type = "ctl00$Content$RadComboBoxType";
            page = browser.Post(edit, browser.Get(edit), type + "|", type, "0");
            browser.Post(edit, page, "ctl00$Content$RadButtonSave");
            Assert.Equal(new object[] { 0, "DepartmentFilter_" + name }, PortalDatabase.Sql(Browser.InstalledDb, "SELECT d.Type, f.Name FROM Department d JOIN Filter f ON f.ID = d.FK_FilterID WHERE d.Name = @p0", name).Single());
            // Switched back to a collection there, it is a collection group again.
            page = browser.Post(edit, browser.Get(edit), type + "|", type, "1");
            page = browser.Post(edit, browser.Post(edit, page, "ctl00$Content$RadTreeViewCollection|expand:0_0"), "ctl00$Content$RadTreeViewCollection|click:0_0_0");
            browser.Post(edit, page, "ctl00$Content$RadButtonSave");
            Assert.Equal(new object[] { 1, "PS100010" }, PortalDatabase.Sql(Browser.InstalledDb, "SELECT Type, CollectionID FROM Department WHERE Name = @p0", name).Single());
            PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM Department WHERE Name = @p0; DELETE FROM Filter WHERE Name = @p1", name, "DepartmentFilter_" + name);
        }

        [Fact]
        public void SetPasswordShowsTheDirectorysAnswerAndAViewWithAFilterNarrowsTheList()
        {
            var browser = Browser.Installed();
            RegisterDomain(browser);
            var name = "w6pwd" + DateTime.Now.Ticks % 1000000;
            var resourceId = DirectoryUser(name);
            string page;
            try
            {
                // The directory's password policy refuses a short password, and the dialog shows its answer.
                string dialog = PasswordDialog(browser, Select(browser, browser.Get(List), resourceId));
                page = browser.Get(dialog);
                page = browser.Post(dialog, page, C + "RadButtonSave", C + "RadTextBoxPassword", "abc");
                Assert.Contains("Password could not be changed for the user " + name + ". Constraint Violation", Browser.Text(page));
                // "Must change password at next logon" expires the new password (pwdLastSet 0).
                Assert.Contains("RadClose('PasswordChanged')", browser.Post(dialog, page, C + "RadButtonSave", C + "RadTextBoxPassword", "N3w-Passw0rd!", C + "CheckBoxForceChange", "on"));
                Assert.Equal("0", Directory("CN=" + name + ",CN=Users,DC=garne,DC=test").Properties["pwdLastSet"].Value.ToString());
            }
            finally
            {
                RemoveDirectoryUser(name);
            }

            // A view whose filter keeps the names starting with "b" (the RadFilter settings a view keeps) lists bob only.
            var view = "Only b " + DateTime.Now.Ticks;
            var expression = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"op\":\"And\",\"items\":[{\"f\":\"Name\",\"fn\":\"StartsWith\",\"t\":\"System.String\",\"v\":\"b\",\"v2\":\"\"}]}"));
            PortalDatabase.Sql(Browser.InstalledDb, "INSERT INTO Filter (Name, Expression) VALUES (@p0, @p1); INSERT INTO UserView (Name, FK_FilterID, ColumnDataKey) VALUES (@p0, SCOPE_IDENTITY(), @p2)", view, expression, Guid.Empty);
            try
            {
                page = browser.Get(List);
                var option = Regex.Match(page, "<option value=\"(\\d+)\"[^>]*>\\s*" + view + "\\s*<").Groups[1].Value;
                page = browser.Post(List, page, "ctl00$Content$RadToolBarUsers$ctl00$RadComboBoxViews|", "ctl00$Content$RadToolBarUsers$ctl00$RadComboBoxViews", option);
                var rows = Browser.Text(page.Substring(page.IndexOf("RadGridUsers")));
                Assert.Contains(@"CORP\bob", rows);
                Assert.DoesNotContain(@"CORP\alice", rows);
            }
            finally
            {
                PortalDatabase.Sql(Browser.InstalledDb, "DELETE FROM UserView WHERE Name = @p0; DELETE FROM Filter WHERE Name = @p0", view);
            }
        }
}
}
