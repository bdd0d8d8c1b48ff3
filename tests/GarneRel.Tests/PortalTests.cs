using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// The site shell and the first-time setup through the running portal over HTTP, as far as the licence
    /// lets a fresh install go without a key. .ci/run starts it from a fresh copy of the web root (PORTAL_WEB) on
    /// PORTAL_URL, over an empty portal database.
    /// </summary>
    public class PortalTests
    {
        static readonly string Url = Environment.GetEnvironmentVariable("PORTAL_URL") ?? "http://127.0.0.1:8080/";
        static readonly string Web = Environment.GetEnvironmentVariable("PORTAL_WEB") ?? Path.Combine("GarneRel.UI");
        const string PortalDb = "Data Source=127.0.0.1;Initial Catalog=GarneRel;User ID=sa;Password=";
        const string Wizard = "Pages/Wizards/StartupWizard.aspx", Next = "WizardStartup$StepNavigationTemplateContainerID$StepNextButton";

        static List<string> Sql(string sql)
        {
            return PortalDatabase.Sql(PortalDb, sql).ConvertAll(row => row[0].ToString());
        }

        [Fact]
        public void FirstTimeSetupStopsAtTheLicenceStepWithoutAValidKey()
        {
            var browser = new Browser(Url);
            browser.Get("");
            Assert.Equal("/_setup/", browser.Landed);
            string page = browser.Get(Wizard);
            page = browser.Post(Wizard, page, "WizardStartup$StartNavigationTemplateContainerID$StartNextButton");
            Assert.Contains("License Key", page);

            page = browser.Post(Wizard, page, Next, "WizardStartup$TextBoxLicense", "");
            Assert.Contains("The license license key cannot be blank", page);
            // The all-zero placeholder means no licence yet: it has no activation date, so the wizard refuses it too.
            page = browser.Post(Wizard, page, Next, "WizardStartup$TextBoxLicense", "00000-00000-00000-00000-00000");
            Assert.Contains("The entered license key is not valid", page);
            Assert.DoesNotContain("Portal Database", page);
            Assert.Matches("key=\"Version\" value=\"\"", File.ReadAllText(Path.Combine(Web, "web.config")));
            Assert.Empty(Sql("SELECT name FROM sys.tables"));
        }

        [Fact]
        public void UnconfiguredPortalSendsEveryPageToSetupAndShowsTheErrorPage()
        {
            var browser = new Browser(Url);
            foreach (string path in new[] { "", "pages/dashboard/index.aspx", "Default.aspx" })
            {
                browser.Get(path);
                Assert.Equal("/_setup/", browser.Landed);
            }
            string error = browser.Post(Wizard, "", "", "__VIEWSTATE", "garbage");
            Assert.Contains("We are sorry, something went wrong", error);
        }
    }
}
