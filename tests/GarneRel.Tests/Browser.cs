using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace GarneRel.Tests
{
    /// <summary>
    /// A browser session on a running portal: cookies kept, forms posted back with their fields as a browser sends them.
    /// <see cref="Installed"/> is the portal .ci/run starts behind the setup wizard (tests/install-portal.sh):
    /// INSTALLED_URL, its web root INSTALLED_WEB and its database INSTALLED_DB.
    /// </summary>
    public class Browser
    {
        public static readonly string InstalledUrl = Environment.GetEnvironmentVariable("INSTALLED_URL") ?? "http://127.0.0.1:8082/";
        public static readonly string InstalledWeb = Environment.GetEnvironmentVariable("INSTALLED_WEB") ?? ".data/ci-installed";
        public static readonly string InstalledDb = "Data Source=127.0.0.1;Initial Catalog=" + (Environment.GetEnvironmentVariable("INSTALLED_DB") ?? "GarneRelInstalled") + ";User ID=sa;Password=";

        readonly HttpClient client;

        /// <summary>The page the last request ended on (after redirects), or null when it failed.</summary>
        public string Landed { get; private set; }

        public Browser(string url)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(url), Timeout = TimeSpan.FromMinutes(3) };
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");
        }

        /// <summary>A new session on the installed portal.</summary>
        public static Browser Installed() { return new Browser(InstalledUrl); }

        public string Get(string path)
        {
            return Read(client.GetAsync(path).Result);
        }

        /// <summary>
        /// Posts the page's form back as a browser does: its fields, the changed ones, and the clicked button. A button
        /// given as "target|argument" is sent as a __doPostBack event instead.
        /// </summary>
        public string Post(string path, string page, string button, params string[] changed)
        {
            return Read(client.PostAsync(path, new FormUrlEncodedContent(Fields(page, button, changed))).Result);
        }

        /// <summary>Posts the page's form as <see cref="Post"/> does, with a file in the named file input.</summary>
        public string PostFile(string path, string page, string button, string fileField, string fileName, byte[] content, params string[] changed)
        {
            return PostFiles(path, page, button, fileField, new[] { fileName }, content, changed);
        }

        /// <summary>As <see cref="PostFile"/>, with several files of the same content picked at once in the file input.</summary>
        public string PostFiles(string path, string page, string button, string fileField, string[] fileNames, byte[] content, params string[] changed)
        {
            var form = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in Fields(page, button, changed))
                form.Add(new StringContent(field.Value), field.Key);
            foreach (string fileName in fileNames)
                form.Add(new ByteArrayContent(content), fileField, fileName);
            return Read(client.PostAsync(path, form).Result);
        }

        /// <summary>Posts JSON as a page's script calls a web service in this session, and returns the answer.</summary>
        public string PostJson(string path, string json)
        {
            HttpResponseMessage response = client.PostAsync(path, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
            string answer = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(path + ": " + answer);
            return answer;
        }

        static Dictionary<string, string> Fields(string page, string button, string[] changed)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input([^>]*)>"))
            {
                string a = input.Groups[1].Value, type = Attr(a, "type") ?? "text", name = Attr(a, "name");
                if (name != null && type != "submit" && type != "image" && type != "button" && ((type != "checkbox" && type != "radio") || a.Contains("checked")))
                    fields[name] = WebUtility.HtmlDecode(Attr(a, "value") ?? (type == "checkbox" || type == "radio" ? "on" : ""));
            }
            foreach (Match area in Regex.Matches(page, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(?:\r?\n)?(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value);
            foreach (Match select in Regex.Matches(page, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>");
                string value = Attr(option.Success ? option.Value : Regex.Match(select.Groups[2].Value, "<option[^>]*>").Value, "value");
                if (value != null)
                    fields[select.Groups[1].Value] = WebUtility.HtmlDecode(value);
            }
            for (int i = 0; i < changed.Length; i += 2)
                fields[changed[i]] = changed[i + 1];
            if (button.Contains("|"))
            {
                fields["__EVENTTARGET"] = button.Split('|')[0];
                fields["__EVENTARGUMENT"] = button.Split('|')[1];
            }
            else if (button != "")
                fields[button] = "x";
            return fields;
        }

        string Read(HttpResponseMessage response)
        {
            Landed = response.IsSuccessStatusCode ? response.RequestMessage.RequestUri.AbsolutePath : null;
            return response.Content.ReadAsStringAsync().Result;
        }

        static string Attr(string attributes, string name)
        {
            Match m = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// Runs the Caching Service's syncs of the given types (Computer, User, Group, Software, DeploymentScope) against
        /// the installed portal's database, as its forced update does, in a process of their own (tests/InstalledSync).
        /// </summary>
        public static void Sync(params string[] types)
        {
            string exe = Path.Combine(PortalDatabase.Root, "tests", "InstalledSync", "bin", "Debug", "InstalledSync.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + Path.Combine(Path.GetFullPath(InstalledWeb), "Configuration.xml") + "\" " + string.Join(" ", types))
            { WorkingDirectory = Path.GetDirectoryName(exe), UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("InstalledSync failed: " + error);
            }
        }

        /// <summary>The value of the option showing the text, in the select whose name is, or ends with "$" and, the name.</summary>
        public static string Option(string page, string name, string text)
        {
            Match select = Regex.Match(page, "<select[^>]*name=\"(?:[^\"]*\\$)?" + Regex.Escape(name) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return Regex.Match(select.Groups[1].Value, "<option[^>]*value=\"([^\"]*)\"[^>]*>\\s*" + Regex.Escape(WebUtility.HtmlEncode(text)) + "\\s*<").Groups[1].Value;
        }

        /// <summary>The page's visible text, tags dropped and white space folded, for asserting what a user reads.</summary>
        public static string Text(string page)
        {
            page = Regex.Replace(page, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(page, "<[^>]*>", " ")), "\\s+", " ");
        }
    }
}
