using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using GarneRel.Core;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>
    /// Software orders through the installed portal: the self-service client orders through
    /// Webservice/SoftwareOrder.asmx (SOAP, as its generated proxy calls it), the approver gets the request mail (an SMTP
    /// sink on the configured server's port 25), approves or declines in Order.aspx / Order_Edit.aspx, an approved order
    /// puts the computer into the software's install collection, and Order_History.aspx keeps the handled orders.
    /// Approvers are added in AddApprover.aspx and software is linked to departments in LinkedDepartments.aspx.
    /// Each test orders its own package: a site package with its "... Install" collection, and the portal's software
    /// row for it marked orderable (what the software sync and the software properties page leave).
    /// </summary>
    public class SoftwareOrderTests
    {
        const string C = "ctl00$Content$", Ns = "http://portal.prirolio.com/GarneRel", Computer = "PC002", ResourceId = "16777223";
        const string Link = "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">";

        static SoftwareOrderTests()
        {
            // The test databases' settings are read before the portal's classes start System.Web's configuration.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PortalDatabase).TypeHandle);
        }

        static List<object[]> Db(string sql, params object[] args) { return PortalDatabase.Sql(Browser.InstalledDb, sql, args); }

        static List<object[]> Site(string sql, params object[] args) { return PortalDatabase.Sql(SiteDatabase.ConnectionString, sql, args); }

        /// <summary>What the tests order: the portal's software row, its full package name and its install collection.</summary>
        class Orderable { public int Id; public string Name, Package, Collection, Department; }

        /// <summary>
        /// A new site package with its install collection, the portal's software row for it (orderable with the given
        /// approval method: 0 none, 1 approvers, 2 approvers but none for a re-order), a new department the ordering computer belongs to, and the
        /// registered domain the mails look users up in.
        /// </summary>
        static Orderable NewOrderable(int approvalMethod)
        {
            string ticks = DateTime.Now.Ticks.ToString(), packageId = "SO" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            var o = new Orderable { Name = "Ordered " + ticks, Department = "Orderers " + ticks };
            Site("INSERT INTO SMS_Package (PackageID, Name, Manufacturer, Version, Language, PackageType) VALUES (@p0, @p1, 'Garne', '1.0', 'English', 0)", packageId, o.Name);
            o.Package = "Garne " + o.Name + " 1.0 English";
            o.Collection = new Collection(Settings.ConfigMgr_Server).CreateCollection(o.Package + " Install", "", true, Collection.PERIODIC_REFRESH, false, "0");
            Db("INSERT INTO Software (Name, PackageID, PackageTypeID, Owner, Description, Price, SoftwareOrder, ApprovalMethod) VALUES (@p0, @p1, 0, '', 'Test software', 25, 1, @p2)", o.Name, packageId, approvalMethod);
            o.Id = Convert.ToInt32(Db("SELECT ID FROM Software WHERE Name = @p0", o.Name)[0][0]);
            Db("IF NOT EXISTS (SELECT 1 FROM Domain WHERE NetBiosName = 'GARNE') INSERT INTO Domain (Name, NetBiosName, UserName, UserPwd) VALUES ('garne.test', 'GARNE', '', '')");
            Db("IF NOT EXISTS (SELECT 1 FROM Computer WHERE Name = @p0) INSERT INTO Computer (Name, ResourceID, InConfigMgr, CMPresent, Active) VALUES (@p0, @p1, 1, 1, 1)", Computer, ResourceId);
            Db("INSERT INTO Department (Name, Type, Parent, Description) VALUES (@p0, 0, 1, '')", o.Department);
            Db("INSERT INTO ComputerToDepartment (ComputerId, DepartmentId) SELECT (SELECT MIN(ID) FROM Computer WHERE Name = @p0), ID FROM Department WHERE Name = @p1", Computer, o.Department);
            return o;
        }

        /// <summary>Links the software to its department through LinkedDepartments.aspx (one row checked in each grid).</summary>
        static string LinkToDepartment(Browser browser, Orderable o)
        {
            const string page = "Pages/Software_Order/LinkedDepartments.aspx";
            string form = browser.Get(page);
            return browser.Post(page, form, C + "RadButtonLink", C + "RadGridSoftwareOrderPackages$sel", Row(form, "RadGridSoftwareOrderPackages", o.Name),
                C + "RadGridDepartmentGroups$sel", Row(form, "RadGridDepartmentGroups", o.Department));
        }

        /// <summary>The index of the grid row showing the text.</summary>
        static string Row(string page, string grid, string text)
        {
            return Regex.Match(page, "_" + grid + "_ctl00_ctl00_r(\\d+)\">(?:(?!</tr>).)*?<td>" + Regex.Escape(text) + "</td>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>Adds the user as the next approver of the software through AddApprover.aspx; returns the page.</summary>
        static string AddApprover(Browser browser, int softwareId, string user)
        {
            string page = "Pages/Software_Order/AddApprover.aspx?id=" + softwareId;
            return browser.Post(page, browser.Get(page), C + "RadButtonOK", C + "RadSearchBoxPrimaryUser", user);
        }

        /// <summary>Calls a web method of the software order service as the client's SOAP proxy does; returns the response.</summary>
        internal static string Soap(string method, params object[] parameters)
        {
            var body = new StringBuilder();
            for (int i = 0; i < parameters.Length; i += 2)
                body.AppendFormat("<{0}>{1}</{0}>", parameters[i], parameters[i + 1] is DataSet ? DataSetXml((DataSet)parameters[i + 1]) : SecurityElement.Escape(parameters[i + 1].ToString()));
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("SOAPAction", "\"" + Ns + "/" + method + "\"");
                var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"" + Ns + "\">" + body + "</" + method + "></soap:Body></soap:Envelope>";
                return client.PostAsync(Browser.InstalledUrl + "Webservice/SoftwareOrder.asmx", new StringContent(envelope, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>A DataSet parameter on the wire: its schema and a diffgram whose rows are in no namespace.</summary>
        static string DataSetXml(DataSet ds)
        {
            StringWriter schema = new StringWriter(), data = new StringWriter();
            ds.WriteXmlSchema(schema);
            ds.WriteXml(data, XmlWriteMode.DiffGram);
            return Regex.Replace(schema.ToString() + data, "<\\?xml[^>]*\\?>", "").Replace("<" + ds.DataSetName + ">", "<" + ds.DataSetName + " xmlns=\"\">");
        }

        static string Result(string response, string method)
        {
            return Regex.Match(response, "<" + method + "Result>(.*?)</" + method + "Result>|<" + method + "Result />", RegexOptions.Singleline).Groups[1].Value;
        }

        static bool Deployed(Orderable o)
        {
            return Site("SELECT 1 FROM SMS_CollectionRuleDirect WHERE CollectionID = @p0 AND ResourceID = @p1", o.Collection, int.Parse(ResourceId)).Count > 0;
        }

        static object OrderStatus(int orderId) { return Db("SELECT Status FROM [Order] WHERE Id = @p0", orderId)[0][0]; }

        [Fact]
        public void AUserOrdersSoftwareTheApproverApprovesItAndItIsDeployed()
        {
            var browser = Browser.Installed();
            var o = NewOrderable(1);
            Assert.Contains("1 links between software and groups created.", LinkToDepartment(browser, o));
            Assert.Contains("RadClose()", AddApprover(browser, o.Id, "GARNE\\alice"));
            var o2 = NewOrderable(1);
            AddApprover(browser, o2.Id, "GARNE\\alice");

            // The client: is the service there, is the computer known, what may it order.
            Assert.Equal("true", Result(Soap("IsConnected"), "IsConnected"));
            Assert.Equal("true", Result(Soap("ResourceExists", "ComputerName", Computer), "ResourceExists"));
            Assert.Contains("<Name>" + o.Name + "</Name>", Soap("GetSoftwareList", "computerName", Computer, "categoryName", "all"));

            var packages = new DataTable("Packages");
            packages.Columns.Add("SoftwareID", typeof(int));
            packages.Columns.Add("InstallType", typeof(string));
            packages.Columns.Add("Reason", typeof(string));
            packages.Rows.Add(o.Id, "Install", "Needed for the project");
            packages.Rows.Add(o2.Id, "Install", "Needed for the project");
            var ds = new DataSet();
            ds.Tables.Add(packages);
            string mail;
            using (var sink = new SmtpSink(25))
            {
                string status = Soap("OrderMultiple", "ComputerName", Computer, "UserName", "GARNE\\dave", "PackageDS", ds);
                Assert.Contains("<Status>true</Status>", status);
                mail = sink.Mail();
            }
            Assert.Contains("MAIL FROM:<dave@garne.test>", mail);
            Assert.Contains("RCPT TO:<alice@garne.test>", mail);
            Assert.Contains("Subject: Software order request", mail);
            int orderId = Convert.ToInt32(Db("SELECT Id FROM [Order] WHERE SoftwareId = @p0", o.Id)[0][0]);
            Assert.Equal("Pending", OrderStatus(orderId));
            Assert.Single(Db("SELECT 1 FROM [Order] WHERE SoftwareId = @p0", o2.Id));

            // The approver's list, chosen in the toolbar by the approver's full name, shows the order; its View opens the order dialog.
            Db("IF NOT EXISTS (SELECT 1 FROM Approver WHERE Username = 'carol') INSERT INTO Approver (Username, FullName, Domain) VALUES ('carol', 'Carol White', 'garne.test')");
            string list = browser.Get("Pages/Software_Order/Order.aspx"), approvers = C + "RadToolBar1$ctl01$RadComboBoxApprovers";
            list = browser.Post("Pages/Software_Order/Order.aspx", list, approvers + "|", approvers, Browser.Option(list, approvers, "Carol White"));
            Assert.DoesNotContain(o.Package, Browser.Text(list));
            list = browser.Post("Pages/Software_Order/Order.aspx", list, approvers + "|", approvers, Browser.Option(list, approvers, "Alice Smith"));
            Assert.Contains(o.Package, Browser.Text(list));
            string view = Regex.Match(list, "<td>" + orderId + "</td>.*?" + Link + "View", RegexOptions.Singleline).Groups[1].Value;
            Assert.Contains("'Order_Edit.aspx?ID=" + orderId + "'", browser.Post("Pages/Software_Order/Order.aspx", list, view + "|"));

            string edit = "Pages/Software_Order/Order_Edit.aspx?ID=" + orderId, dialog = browser.Get(edit);
            Assert.Contains("Next approver Alice Smith", Browser.Text(dialog));
            Assert.Contains("RadClose()", browser.Post(edit, dialog, Regex.Match(dialog, Link + "Approve").Groups[1].Value + "|"));
            Assert.Equal("Approved", OrderStatus(orderId));
            Assert.Equal(DBNull.Value, Db("SELECT DeletedDate FROM [Order] WHERE Id = @p0", orderId)[0][0]);
            Assert.True(Deployed(o));

            string history = Browser.Text(browser.Get("Pages/Software_Order/Order_History.aspx"));
            Assert.Matches(orderId + " " + Regex.Escape(o.Package) + " GARNE\\\\dave " + Computer + " [\\d-]+ [\\d:]+ [\\d-]+ [\\d:]+ 1 False Approved", history);
            Assert.DoesNotContain(o.Package, Browser.Text(browser.Get("Pages/Software_Order/Order.aspx")));
        }

        [Fact]
        public void ApproversApproveInRankTheUserIsToldAndADeclineClosesTheOrder()
        {
            var browser = Browser.Installed();
            // Approvers, but a re-order of software approved before needs no new approval.
            var o = NewOrderable(2);
            AddApprover(browser, o.Id, "GARNE\\alice");
            AddApprover(browser, o.Id, "GARNE\\carol");
            Assert.Equal("1 2", string.Join(" ", Db("SELECT Rank FROM SoftwareApprover WHERE SoftwareId = @p0 ORDER BY Rank", o.Id).ConvertAll(r => r[0])));
            using (var sink = new SmtpSink(25))
            {
                Assert.Equal("", Result(Soap("OrderWithApproval", "ComputerName", Computer, "UserName", "GARNE\\bob", "SoftwareID", o.Id, "PackageName", o.Package, "Reason", "Sales tool"), "OrderWithApproval"));
                Assert.Contains("RCPT TO:<alice@garne.test>", sink.Mail());
            }
            int orderId = Convert.ToInt32(Db("SELECT Id FROM [Order] WHERE SoftwareId = @p0", o.Id)[0][0]);

            // The older pending-orders page finds it by user name.
            string pending = browser.Get("Pages/Software_Order/Approver.aspx");
            Assert.Contains(o.Package, Browser.Text(browser.Post("Pages/Software_Order/Approver.aspx", pending, C + "ButtonSearch", C + "TextBoxSearchString", "GARNE\\bob")));
            Assert.DoesNotContain(o.Package, Browser.Text(browser.Post("Pages/Software_Order/Approver.aspx", pending, C + "ButtonSearch", C + "TextBoxSearchString", "nobody")));

            // The first approver approves: the order waits for the second, and the user hears about it.
            string edit = "Pages/Software_Order/Order_Edit.aspx?ID=" + orderId, dialog = browser.Get(edit);
            Assert.Single(Regex.Matches(dialog, Link + "Approve"));
            using (var sink = new SmtpSink(25))
            {
                browser.Post(edit, dialog, Regex.Match(dialog, Link + "Approve").Groups[1].Value + "|");
                string mail = sink.Mail();
                Assert.Contains("RCPT TO:<bob@garne.test>", mail);
                Assert.Contains("Subject: Software order status", mail);
            }
            dialog = browser.Get(edit);
            Assert.Contains("Status Pending Next approver Carol White", Browser.Text(dialog));

            // The second declines: the order is closed and nothing is deployed, not even by an Approve clicked in a
            // dialog another session opened before the decline.
            var other = Browser.Installed();
            string stale = other.Get(edit);
            browser.Post(edit, dialog, Regex.Match(dialog, Link + "Decline").Groups[1].Value + "|");
            other.Post(edit, stale, Regex.Match(stale, Link + "Approve").Groups[1].Value + "|");
            Assert.Equal("Declined", OrderStatus(orderId));
            Assert.Contains("Status Closed Next approver None", Browser.Text(browser.Get(edit)));
            Assert.DoesNotMatch(Link + "(Approve|Decline)", browser.Get(edit));
            Assert.False(Deployed(o));

            // Ordered again after the decline, it waits for approval once more.
            var packages = new DataTable("Packages");
            packages.Columns.Add("SoftwareID", typeof(int));
            packages.Columns.Add("InstallType", typeof(string));
            packages.Rows.Add(o.Id, "Install");
            var ds = new DataSet();
            ds.Tables.Add(packages);
            using (new SmtpSink(25))
                Assert.Contains("<Status>true</Status>", Soap("OrderMultiple", "ComputerName", Computer, "UserName", "GARNE\\bob", "PackageDS", ds));
            Assert.False(Deployed(o));
            Assert.Single(Db("SELECT 1 FROM [Order] WHERE SoftwareId = @p0 AND Status = 'Pending'", o.Id));
        }

        [Fact]
        public void AUserNameWithoutItsDomainStillGetsTheRequestMailSent()
        {
            var browser = Browser.Installed();
            var o = NewOrderable(1);
            AddApprover(browser, o.Id, "GARNE\\alice");
            AddApprover(browser, o.Id, "GARNE\\[manager]");
            // The client may send the bare account name. With no domain to look the users up in, the request mail goes
            // from the order system's address to the order administrator's, as set in the software order settings,
            // and an AD-property approver such as [manager] stays unresolved.
            const string settings = "Pages/Settings/SoftwareOrder.aspx";
            string before = browser.Get(settings);
            browser.Post(settings, before, C + "ButtonSave", C + "TextBoxAdministratorEmail", "orders@garne.test", C + "TextBoxSystemEmail", "portal@garne.test");
            try
            {
                using (var sink = new SmtpSink(25))
                {
                    Assert.Equal("", Result(Soap("OrderWithApproval", "ComputerName", Computer, "UserName", "dave", "SoftwareID", o.Id, "PackageName", o.Package, "Reason", "Sales tool"), "OrderWithApproval"));
                    string mail = sink.Mail();
                    Assert.Contains("MAIL FROM:<portal@garne.test>", mail);
                    Assert.Contains("RCPT TO:<orders@garne.test>", mail);
                    Assert.Contains("Subject: Software order request", mail);
                }
            }
            finally
            {
                browser.Post(settings, before, C + "ButtonSave");
            }
        }

        [Fact]
        public void SoftwareWithoutApprovalIsDeployedAtOnceAndTheClientIsToldWhatIsWrong()
        {
            var o = NewOrderable(0);
            Assert.Equal("", Result(Soap("OrderSingle", "ComputerName", Computer, "UserName", "GARNE\\bob", "SoftwareID", o.Id, "PackageName", o.Package, "InstallType", "Install"), "OrderSingle"));
            Assert.True(Deployed(o));
            Assert.Empty(Db("SELECT 1 FROM [Order] WHERE SoftwareId = @p0", o.Id));

            Assert.Equal("false", Result(Soap("ResourceExists", "ComputerName", "NOSUCHPC"), "ResourceExists"));
            Assert.Equal("Software with ID 0 not found!", Result(Soap("OrderSingle", "ComputerName", Computer, "UserName", "GARNE\\bob", "SoftwareID", 0, "PackageName", o.Package, "InstallType", "Install"), "OrderSingle"));
            Assert.Equal("User Name not specified!", Result(Soap("OrderWithApproval", "ComputerName", Computer, "UserName", "", "SoftwareID", o.Id, "PackageName", o.Package, "Reason", ""), "OrderWithApproval"));
            Assert.Equal("Unable to order software! Collection was not found in Configuration Manager.",
                Result(Soap("OrderWithoutApproval", "ComputerName", Computer, "UserName", "GARNE\\bob", "PackageName", o.Package, "ProgramName", "Uninstall"), "OrderWithoutApproval"));
        }

        [Fact]
        public void AddApproverChecksTheUserAndItsDomain()
        {
            var browser = Browser.Installed();
            var o = NewOrderable(1);
            string page = "Pages/Software_Order/AddApprover.aspx?id=" + o.Id, form = browser.Get(page);
            Func<string, string, string> alert = (button, user) => Regex.Match(browser.Post(page, form, C + button, C + "RadSearchBoxPrimaryUser", user), "radalert\\('(.*?)', \\d").Groups[1].Value;
            Assert.Equal("User must be specified as domain\\\\username.", alert("RadButtonValidate", "alice"));
            Assert.Contains("has been validated", alert("RadButtonValidate", "GARNE\\alice"));
            Assert.Contains("could not be validated", alert("RadButtonValidate", "GARNE\\nobody"));
            Assert.Contains("is not registered in the portal database", alert("RadButtonOK", "NODOMAIN\\alice"));
            AddApprover(browser, o.Id, "GARNE\\alice");
            Assert.Equal("The approver is already approver on the software.", alert("RadButtonOK", "GARNE\\alice"));
            Assert.Single(Db("SELECT 1 FROM SoftwareApprover WHERE SoftwareId = @p0", o.Id));
        }

        /// <summary>The groups to link to are the groups under the top portal group (parent 0), not that group itself.</summary>
        [Fact]
        public void LinkedDepartmentsListsTheGroupsUnderTheTopGroupOnly()
        {
            var browser = Browser.Installed();
            string name = "Linkable " + DateTime.Now.Ticks, top = (string)Db("SELECT Name FROM Department WHERE Parent = 0")[0][0];
            Db("INSERT INTO Department (Name, Type, Parent, Description) VALUES (@p0, 0, 1, '')", name);
            string form = browser.Get("Pages/Software_Order/LinkedDepartments.aspx");
            Db("DELETE FROM Department WHERE Name = @p0", name);
            Assert.NotEqual("", Row(form, "RadGridDepartmentGroups", name));
            Assert.Equal("", Row(form, "RadGridDepartmentGroups", top));
        }

        [Fact]
        public void LinkedDepartmentsNeedsBothSelectionsAndRemovesALink()
        {
            var browser = Browser.Installed();
            var o = NewOrderable(1);
            const string page = "Pages/Software_Order/LinkedDepartments.aspx";
            string form = browser.Get(page);
            Assert.Contains("You need to check one or more software packages as well as groups", browser.Post(page, form, C + "RadButtonLink"));
            Assert.Contains("You need to check one or more groups", browser.Post(page, form, C + "RadButtonLink", C + "RadGridSoftwareOrderPackages$sel", Row(form, "RadGridSoftwareOrderPackages", o.Name)));
            LinkToDepartment(browser, o);
            Assert.Contains("1 links was skipped because they already exists.", LinkToDepartment(browser, o));

            // Expanding the software shows its department; removing the link empties it.
            form = browser.Get(page);
            form = browser.Post(page, form, C + "RadGridSoftwareOrderPackages$ctl00$ctl00$r" + Row(form, "RadGridSoftwareOrderPackages", o.Name) + "$ctl00|");
            Assert.Contains("<td>" + o.Department + "</td>", form);
            browser.Post(page, form, Regex.Match(form, Link + "Remove link").Groups[1].Value + "|");
            Assert.Empty(Db("SELECT 1 FROM SoftwareToDepartment WHERE SoftwareID = @p0", o.Id));
            Assert.DoesNotContain("<Name>" + o.Name + "</Name>", Soap("GetSoftwareList", "computerName", Computer, "categoryName", "all"));
        }
    }
}
