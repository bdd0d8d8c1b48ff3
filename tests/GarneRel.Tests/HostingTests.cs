using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GarneRel.Caching.Service;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.DeploySvc;
using Xunit;
using Host = GarneRel.HostingSvc.HostingService;
using SyncType = GarneRel.Core.DAL.CachingServiceSyncSchedule.EnumSyncType;

namespace GarneRel.Tests
{
    /// <summary>
    /// The Hosting Service's jobs: registering and heartbeating the host, hosting the Caching and Deployment
    /// Services, the Caching Service's syncs and their schedule, and Deployment Service operations.
    /// Mono's WCF opens the hosts on the code's WSHttpBinding but no client can call them on it, so the
    /// host's private start steps and the services' operations run in-process.
    /// </summary>
    public class HostingTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly string _portal = PortalDatabase.ConnectionString;

        private static IEnumerable<string> Column(string connectionString, string sql)
        {
            return PortalDatabase.Sql(connectionString, sql).Select(row => row[0] as string);
        }

        /// <summary>The host's registration step as StartUp runs it, for a service of the given name.</summary>
        private static Host Register(string name, string version)
        {
            var host = new Host { _servicename = name, _servername = Environment.MachineName, _version = version, _configPath = Settings.SetConfigPath(null) };
            Assert.True((bool)typeof(Host).GetMethod("RegistrerWindowsServiceDatabase", Private).Invoke(host, null));
            return host;
        }

        /// <summary>One timer tick of the Caching Service's task for a sync type, on the test's thread; returns the timer's next interval.</summary>
        private static double Tick(SyncType type)
        {
            var task = Activator.CreateInstance(typeof(Tasks), Private, null, new object[] { type }, null);
            typeof(Tasks).GetMethod("StartSync", Private).Invoke(task, new object[] { null, null });
            return ((System.Timers.Timer)typeof(Tasks).GetField("_timer", Private).GetValue(task)).Interval;
        }

        private static string Loopback(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/" + path + "/";
        }

        /// <summary>
        /// Runs a start or stop step on a thread of its own, as the Windows service does; Mono's
        /// ServiceHost.Open leaves a TransactionScope on the calling thread, which Close completes.
        /// </summary>
        private static void OnOwnThread(Action step)
        {
            var thread = new System.Threading.Thread(() => step());
            thread.Start();
            thread.Join();
        }

        private static bool Accepts(string url)
        {
            var uri = new Uri(url);
            using (var client = new TcpClient())
                try { client.Connect(uri.Host, uri.Port); return true; }
                catch (SocketException) { return false; }
        }

        [Fact]
        public void HostRegistersItsRowOnceAndKeepsItsHeartbeat()
        {
            var name = "Hosting Service " + Guid.NewGuid().ToString("N");
            var host = Register(name, "1.0.0.0");
            var row = HostingService.GetFromServicename(name);
            Assert.Equal(new[] { Environment.MachineName, "1.0.0.0", "1.0.0.0", Settings.SetConfigPath(null) }, new[] { row.ServerName, row.Version, row.ProductVersion, row.ConfigLocation });

            PortalDatabase.Sql(_portal, "UPDATE HostingService SET HeartBeat = @p0 WHERE Id = @p1", new DateTime(2000, 1, 1), row.Id);
            typeof(Host).GetMethod("StartHeartBeat", Private).Invoke(host, new object[] { null, null });
            Assert.InRange(HostingService.GetFromServicename(name).HeartBeat, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // A restart after an upgrade updates the same row.
            Register(name, "2.0.0.0");
            Assert.Equal(new object[] { row.Id, "2.0.0.0" }, PortalDatabase.Sql(_portal, "SELECT Id, Version FROM HostingService WHERE ServiceName = @p0", name).Single());
        }

        [Fact]
        public void HostOpensBothServicesOnLoopbackAndFindsThemRegisteredOnRestart()
        {
            var name = "Hosting Service " + Guid.NewGuid().ToString("N");
            Register(name, "1.0.0.0");
            var cache = new service.classes.CacheService(Loopback("CachingService"));
            // The deployment host reads this setting when it is made, even when given an endpoint.
            ConfigurationManager.AppSettings["DeploymentServiceEndPoint"] = Loopback("DeploymentService");
            var deployment = new service.classes.DeploymentService();
            ConfigurationManager.AppSettings["DeploymentServiceEndPoint"] = null;
            try
            {
                OnOwnThread(() => { cache.StartHostCachingService(); deployment.StartHostDeploymentService(); });
                Assert.True(cache.IsWCFHosted && Accepts(cache._endpoint));
                Assert.True(deployment.IsWCFHosted && Accepts(deployment._endpoint));

                // The host asks each service for its version over WCF, which Mono cannot call on the
                // code's binding; the service classes give the same answer in-process.
                HostedServices.Create(service.classes.CacheService._name, new CacheService().GetVersion(), "1.0.0.0", cache._endpoint, Host.host.Id);
                HostedServices.Create(service.classes.DeploymentService._name, new DeploymentService().GetVersion(), new DeploymentService().GetProductVersion(), deployment._endpoint, Host.host.Id);
                Register(name, "1.0.0.0");
                Assert.Equal(cache._endpoint, Host._hostedcacheservice.Endpoint);
                Assert.Equal(new DeploymentService().GetVersion(), Host._hosteddeploymentservice.Version);
            }
            finally
            {
                OnOwnThread(() => { cache.StopHostCashingService(); deployment.StopHostDeploymentService(); });
            }
            Assert.False(Accepts(cache._endpoint));
        }

        [Fact]
        public void SyncTicksFillThePortalFromTheSiteDatabase()
        {
            // A portal computer the site no longer has.
            var gone = "GONE" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PortalDatabase.Sql(_portal, "INSERT INTO Computer (Name, ResourceID, CMPresent) VALUES (@p0, @p1, 1)", gone, "16999999");

            Tick(SyncType.Computer);
            Tick(SyncType.User);
            Tick(SyncType.Software);

            var site = SiteDatabase.ConnectionString;
            Assert.Subset(new HashSet<string>(Column(_portal, "SELECT Name + '/' + ResourceID FROM Computer")), new HashSet<string>(Column(site, "SELECT Name0 + '/' + CAST(ResourceID AS nvarchar(50)) FROM v_R_System")));
            Assert.Subset(new HashSet<string>(Column(_portal, "SELECT SID FROM [User]")), new HashSet<string>(Column(site, "SELECT SID0 FROM v_R_User")));
            // Packages, task sequences and applications' content; boot and OS images are not offered.
            Assert.Subset(new HashSet<string>(Column(_portal, "SELECT PackageID FROM Software")), new HashSet<string>(Column(site, "SELECT PkgID FROM SMSPackages_G WHERE PackageType IN (0, 4, 8)")));
            Assert.Empty(PortalDatabase.Sql(_portal, "SELECT ID FROM Computer WHERE Name = @p0", gone));
        }

        [Fact]
        public void SyncTickTakesItsNextIntervalFromTheScheduleRow()
        {
            var seeded = CachingServiceSyncSchedule.GetSchedule(SyncType.DeploymentScope);
            try
            {
                Assert.True(CachingServiceSyncSchedule.SetSchedule(SyncType.DeploymentScope, CachingServiceSyncSchedule.EnumIntervalType.hours, 2, true));
                Assert.Equal(2 * 60 * 60 * 1000, Tick(SyncType.DeploymentScope));
                Assert.True(CachingServiceSyncSchedule.SetSchedule(SyncType.DeploymentScope, CachingServiceSyncSchedule.EnumIntervalType.seconds, 90, true));
                Assert.Equal(90 * 1000, Tick(SyncType.DeploymentScope));
            }
            finally
            {
                CachingServiceSyncSchedule.SetSchedule(SyncType.DeploymentScope, seeded.IntervalType, (int)seeded.Interval, true);
            }
        }

        [Fact]
        public void DeploymentServiceAnswersFromThePortalAndSiteDatabases()
        {
            var service = new DeploymentService();
            var name = "DS" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PortalDatabase.Sql(_portal, "INSERT INTO Computer (Name, ResourceID) VALUES (@p0, @p1)", name, "16999998");
            try
            {
                var computers = service.GetComputers();
                Assert.Contains(name, computers);
                Assert.Equal(Column(_portal, "SELECT Name FROM Computer").OrderBy(n => n), computers.OrderBy(n => n));
            }
            finally
            {
                PortalDatabase.Sql(_portal, "DELETE FROM Computer WHERE Name = @p0", name);
            }
            Assert.True(service.ExistsCollection("SMS00001"));
            Assert.False(service.ExistsCollection("PS1" + Guid.NewGuid().ToString("N").Substring(0, 5)));
        }

        [Fact]
        public void DeploymentServiceAccessCheckRefusesACallerWithoutWindowsIdentity()
        {
            // The gate is kept per service instance, that is per client session: a refused caller
            // closes its own gate, not an authorized caller's.
            var authorized = new DeploymentService { HasClientAccess = true };
            var refused = new DeploymentService { HasClientAccess = true };
            Assert.False(refused.HasAccess());
            Assert.False(refused.HasClientAccess);
            Assert.True(authorized.HasClientAccess);

            // A caller that has not passed the check changes no collection; the refusal is logged
            // under the WCF caller's Windows identity, which an in-process call has none of.
            var id = new GarneRel.Core.Collection(SiteDatabase.Server).CreateCollection("Test " + Guid.NewGuid().ToString("N"), "", true, 1, false, "0");
            Assert.True(authorized.AddCollectionMemberShip("PC002", id));
            var caller = new DeploymentService();
            Assert.Throws<NullReferenceException>(() => caller.AddCollectionMemberShip("PC001", id));
            Assert.Throws<NullReferenceException>(() => caller.FlushCollectionMemberships(id, "PS120000"));
            Assert.Throws<NullReferenceException>(() => caller.SetLastCollectionFlush(id));
            Assert.Equal(new object[] { 16777223, "" }, PortalDatabase.Sql(SiteDatabase.ConnectionString, "SELECT m.ResourceID, c.Comment FROM v_FullCollectionMembership m JOIN v_Collection c ON c.CollectionID = m.CollectionID WHERE m.CollectionID = @p0", id).Single());
        }
    }
}
