using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Jobs W1 (site shell) and W2 (first-time setup) through the running portal over HTTP, as far as the licence
    /// lets a fresh install go without a key. .ci/run starts it from a fresh copy of the web root (PORTAL_WEB) on
    /// PORTAL_URL, over an empty portal database.
    /// </summary>
    public class PortalTests
    {
        static readonly string Url = Environment.GetEnvironmentVariable("PORTAL_URL") ?? "http://127.0.0.1:8080/";
        static readonly string Web = Environment.GetEnvironmentVariable("PORTAL_WEB") ?? Path.Combine("006_GarneRelUI", "src");
        const string PortalDb = "Data Source=127.0.0.1;Initial Catalog=GarneRel;User ID=sa;Password=";
        const string Wizard = "Pages/Wizards/StartupWizard.aspx", Next = "WizardStartup$StepNavigationTemplateContainerID$StepNextButton";

        static HttpClient Client()
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");
            return client;
        }

        static string Get(HttpClient client, string path, out string landed)
        {
            HttpResponseMessage response = client.GetAsync(path).Result;
            landed = response.IsSuccessStatusCode ? response.RequestMessage.RequestUri.AbsolutePath : null;
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the page's form back as a browser does: its fields, the changed ones, and the clicked button.</summary>
        static string Post(HttpClient client, string path, string page, string button, params string[] changed)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input([^>]*)>"))
            {
                string a = input.Groups[1].Value, type = Attr(a, "type") ?? "text", name = Attr(a, "name");
                if (name != null && type != "submit" && (type != "checkbox" || a.Contains("checked")))
                    fields[name] = WebUtility.HtmlDecode(Attr(a, "value") ?? "");
            }
            foreach (Match select in Regex.Matches(page, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>");
                fields[select.Groups[1].Value] = Attr(option.Success ? option.Value : Regex.Match(select.Groups[2].Value, "<option[^>]*>").Value, "value");
            }
            for (int i = 0; i < changed.Length; i += 2)
                fields[changed[i]] = changed[i + 1];
            fields[button] = "x";
            return client.PostAsync(path, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        }

        static string Attr(string attributes, string name)
        {
            Match m = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        static List<string> Sql(string sql)
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(PortalDb))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader[0].ToString());
            }
            return rows;
        }

        [Fact]
        public void W2_FirstTimeSetupStopsAtTheLicenceStepWithoutAValidKey()
        {
            HttpClient client = Client();
            string landed;
            Get(client, "", out landed);
            Assert.Equal("/_setup/", landed);
            string page = Get(client, Wizard, out landed);
            page = Post(client, Wizard, page, "WizardStartup$StartNavigationTemplateContainerID$StartNextButton");
            Assert.Contains("License Key", page);

            page = Post(client, Wizard, page, Next, "WizardStartup$TextBoxLicense", "");
            Assert.Contains("The license license key cannot be blank", page);
            // The all-zero placeholder means no licence yet: it has no activation date, so the wizard refuses it too.
            page = Post(client, Wizard, page, Next, "WizardStartup$TextBoxLicense", "00000-00000-00000-00000-00000");
            Assert.Contains("The entered license key is not valid", page);
            Assert.DoesNotContain("Portal Database", page);
            Assert.Matches("key=\"Version\" value=\"\"", File.ReadAllText(Path.Combine(Web, "web.config")));
            Assert.Empty(Sql("SELECT name FROM sys.tables"));
        }

        [Fact]
        public void W1_UnconfiguredPortalSendsEveryPageToSetupAndShowsTheErrorPage()
        {
            HttpClient client = Client();
            string landed;
            foreach (string path in new[] { "", "pages/dashboard/index.aspx", "Default.aspx" })
            {
                Get(client, path, out landed);
                Assert.Equal("/_setup/", landed);
            }
            string error = client.PostAsync(Wizard, new FormUrlEncodedContent(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__VIEWSTATE", "garbage" } })).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("We are sorry, something went wrong", error);
        }
    }
}
