/*
 * Tests GarneRel.Core's rules against the configured portal database. The licence tests need no
 * data. The naming and DAL tests save rows under names made unique per run, then read them back by
 * name or Id. The site map tests build System.Web's request objects through reflection. They make
 * the provider see a portal super administrator by caching that flag under the same user name the
 * fake request carries.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarneRel.Core;
using GarneRel.Core.DAL;
using Xunit;
using LicenseValidation = GarneRel.Core.License.Validation;

namespace GarneRel.Tests
{
    /// <summary>Rules of GarneRel.Core that need no portal: licence validation, computer naming, OSD settings, software links and the site map over the DAL.</summary>
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test first checks that a connection
        /// string is configured.
        /// </summary>
        public CoreTests()
        {
            Assert.NotEmpty(PortalDatabase.ConnectionString);
        }

        [Fact]
        public void LicenceValidationRefusesEmptyAndMalformedKeys()
        {
            // ValidateFormat answers false on bad input, while Validate throws on it; both forms
            // are checked.
            Assert.False(LicenseValidation.ValidateFormat(""));
            Assert.False(LicenseValidation.ValidateFormat("12345-ABCDE-12345-ABCDE-1234G"));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate(""));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate("12345-ABCDE-12345"));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate("1234G-ABCDE-12345-ABCDE-12345"));
        }

        [Fact]
        public void NameGeneratorSkipsNamesMdtHasAndReservesTheNumberItGives()
        {
            // Eight hex characters of a new GUID keep this run's series and template names apart
            // from earlier runs, since GetItem looks them up by name.
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The series covers numbers 3 to 5, so the template's first candidate name is PC003.
            new OSDNumberSerie(0, DateTime.Now) { Name = "Series " + suffix, StartNumber = 3, EndNumber = 5 }.Save();
            var series = OSDNumberSeries.GetItem("Series " + suffix);
            Assert.Equal(3, series.StartNumber);
            new OSDTemplateItem { Name = "Template " + suffix, NumberSerieID = series.Id, NamingTemplate = "PC(n:3)" }.Save();
            var template = OSDTemplate.GetItem("Template " + suffix);
            Assert.Equal("PC(n:3)", template.NamingTemplate);

            // PC003 is a computer in the MDT database, so the generator moves on to PC004.
            Assert.True(new NameGenerator().IsFirstComputerNameExistByTemplate(template.Id));
            // PC003 is skipped and PC004 is handed out and reserved. The series' stored
            // StartNumber then becomes 5, the next number to give.
            Assert.Equal("PC004", new NameGenerator().GetComputerName(template.Id, true));
            // The series is read again by Id to see the reserved number as saved, not the earlier
            // object.
            Assert.Equal(5, OSDNumberSeries.GetItem(series.Id).StartNumber);
            Assert.Equal("PC005", new NameGenerator().GetComputerName(template.Id, true));
            // With false as its second argument, the generator is expected to give no name here.
            Assert.Null(new NameGenerator().GetComputerName(template.Id, false));
        }

        [Fact]
        public void NumberSeriesTemplatesAndUnitsSavedAgainAfterCreationUpdateTheirRow()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var series = new OSDNumberSerie(0, DateTime.Now) { Name = "Series " + suffix, StartNumber = 1, EndNumber = 9 };
            series.Save();
            series.EndNumber = 99;
            // The second Save on the same object must update its row; the lookup by name then sees
            // EndNumber 99, not 9.
            series.Save();
            Assert.Equal(99, OSDNumberSeries.GetItem("Series " + suffix).EndNumber);
            var template = new OSDTemplateItem { Name = "Template " + suffix, NumberSerieID = series.Id, NamingTemplate = "PC(n:2)" };
            template.Save();
            template.NamingTemplate = "WS(n:2)";
            template.Save();
            Assert.Equal("WS(n:2)", OSDTemplate.GetItem("Template " + suffix).NamingTemplate);
            var unit = new OrganizationalUnit(0, DateTime.Now) { Name = "Unit " + suffix, LDAPPath = "OU=A,DC=garne,DC=test" };
            unit.Save();
            unit.LDAPPath = "OU=B,DC=garne,DC=test";
            unit.Save();
            Assert.Equal("OU=B,DC=garne,DC=test", OrganizationalUnits.GetItem("Unit " + suffix).LDAPPath);

            // The template, which holds the series' Id, is deleted before the series.
            template.Delete();
            series.Delete();
            unit.Delete();
            Assert.Null(OSDTemplate.GetItem("Template " + suffix));
            Assert.Null(OSDNumberSeries.GetItem("Series " + suffix));
            Assert.Null(OrganizationalUnits.GetItem("Unit " + suffix));
        }

        [Fact]
        public void SavingASoftwareDepartmentLinkAddsItAndKeepsTheOtherLinks()
        {
            // Next(99999) gives 0 to 99998, so the ids used, software and software + 1, fall in
            // 900000 to 999999.
            int software = 900000 + new Random().Next(99999);
            SoftwareToDepartment.AddNew(software, 1);
            SoftwareToDepartment.AddNew(software + 1, 2);
            // Saving a third link for the same software must add it without replacing the links
            // saved through AddNew.
            new SoftwareToDepartmentItem { SoftwareId = software, DepartmentId = 3 }.Save();
            Assert.NotNull(SoftwareToDepartment.GetItem(software, 1));
            Assert.NotNull(SoftwareToDepartment.GetItem(software + 1, 2));
            Assert.NotNull(SoftwareToDepartment.GetItem(software, 3));

            // Each link is deleted by its software and department pair.
            foreach (var link in new[] { new[] { software, 1 }, new[] { software + 1, 2 }, new[] { software, 3 } })
                new SoftwareToDepartmentItem { SoftwareId = link[0], DepartmentId = link[1] }.Delete();
        }

        /// <summary>
        /// Looks up a System.Web type by its assembly-qualified name; with throwOnError true, a
        /// missing type throws instead of returning null.
        /// </summary>
        static Type Web(string name) { return Type.GetType("System.Web." + name + ", System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true); }

        /// <summary>The portal's site map provider, initialized; it is reached through reflection, as its base class is System.Web's.</summary>
        static object NewSitemap()
        {
            // Initialize gets the provider name and an empty configuration, then the super-admin
            // flag is cached for the user name that BuildSitemapUrl's request carries.
            object provider = Activator.CreateInstance(Type.GetType("GarneRel.Core.Providers.SitemapProvider, GarneRel.Core", true));
            provider.GetType().GetMethod("Initialize").Invoke(provider, new object[] { "PortalSiteMapProvider", new NameValueCollection() });
            GarneRel.Core.Caching.AddCustom("IsPortalSuperAdmin", "sitemap-admin", true);
            return provider;
        }

        /// <summary>Builds the site map in a request of a portal administrator and gives its root's address.</summary>
        static string BuildSitemapUrl(object provider)
        {
            // Trace reads its settings on first use: they are read before the request exists, as System.Web's configuration needs a hosted site.
            System.Diagnostics.Trace.IndentSize = System.Diagnostics.Trace.IndentSize;
            // The request has no file name, the root address and no query string; the response
            // writes to TextWriter.Null, so output is discarded.
            object context = Activator.CreateInstance(Web("HttpContext"), Activator.CreateInstance(Web("HttpRequest"), "", "http://localhost/", ""), Activator.CreateInstance(Web("HttpResponse"), System.IO.TextWriter.Null));
            Web("HttpContext").GetProperty("User").SetValue(context, new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("sitemap-admin"), new string[0]), null);
            // BuildSiteMap reads the request through HttpContext.Current; the finally block clears
            // it, so later tests and threads see no request.
            Web("HttpContext").GetProperty("Current").SetValue(null, context, null);
            object root;
            try { root = provider.GetType().GetMethod("BuildSiteMap").Invoke(provider, null); }
            finally { Web("HttpContext").GetProperty("Current").SetValue(null, null, null); }
            // A null root gives null; otherwise the root node's Url is returned.
            return root == null ? null : (string)root.GetType().GetProperty("Url").GetValue(root, null);
        }

        [Fact]
        public void SitemapBuildLoadsTheSecurityGroupsWhenTheirLoadFailedAtStart()
        {
            // allSecurityGroups is static, so clearing it affects every provider until it is
            // loaded again.
            object provider = NewSitemap();
            // The database was unavailable while the provider initialized, so the group list was left unset.
            provider.GetType().GetField("allSecurityGroups", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Building must load the groups itself and still reach the root at /default.aspx.
            Assert.Equal("/default.aspx", BuildSitemapUrl(provider));
        }

        [Fact]
        public void SitemapAskedWhileAnotherThreadBuildsItWaitsForTheTree()
        {
            object provider = NewSitemap();
            // _building is per instance and marks a build in progress.
            FieldInfo building = provider.GetType().GetField("_building", BindingFlags.NonPublic | BindingFlags.Instance);
            string url = null;
            var request = new Thread(() => url = BuildSitemapUrl(provider));
            // Another request thread is building the tree: it holds the provider's lock with the flag set.
            lock (provider)
            {
                // While this thread holds the provider's lock with the flag set, the request
                // thread cannot finish. Join(1000) waits up to a second for it.
                building.SetValue(provider, true);
                request.Start();
                request.Join(1000);
                // Clearing the flag before the lock is released lets the waiting request build the
                // tree itself.
                building.SetValue(provider, false);
            }
            // The unbounded Join lets the request finish, and makes its write to url visible
            // before the assertion.
            request.Join();
            Assert.Equal("/default.aspx", url);
        }
    }
}
