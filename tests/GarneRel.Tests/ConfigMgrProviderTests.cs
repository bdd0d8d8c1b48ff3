using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using GarneRel.Core;
using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>The ConfigMgr stand-in's SMS Provider over the site database, driven through the product's own classes.</summary>
    public class ConfigMgrProviderTests
    {
        private readonly string _site = SiteDatabase.ConnectionString;

        private List<object[]> Sql(string sql, params object[] args)
        {
            return PortalDatabase.Sql(_site, sql, args);
        }

        [Fact]
        public void WqlQueriesReadTheSeededSiteRows()
        {
            var computer = new Computer(SiteDatabase.Server);
            Assert.Equal("PC001", computer.WMIComputerName(16777222, false));
            Assert.Equal(16777223u, computer.WMIComputerIDByMACAddress("00:15:5D:0A:01:02"));
            Assert.Equal("PC003", computer.WMIComputerNameByMACAddress("00:15:5D:0A:01:03"));
        }

        [Fact]
        public void CreatedCollectionShowsInTheSiteViews()
        {
            var name = "Test " + Guid.NewGuid().ToString("N");
            var id = new Collection(SiteDatabase.Server).CreateCollection(name, "created by a test", true, Collection.PERIODIC_REFRESH, false, "16777217");

            var row = Sql("SELECT Name, LimitToCollectionID, MemberCount, ResultTableName FROM v_Collection WHERE CollectionID = @p0", id).Single();
            Assert.Equal(new object[] { name, "SMS00001", 0, "v_CM_RES_COLL_" + id }, row);
            Assert.Empty(Sql("SELECT * FROM v_CM_RES_COLL_" + id));
            Assert.Single(Sql("SELECT * FROM SMS_ObjectContainerItem WHERE InstanceKey = @p0 AND ContainerNodeID = 16777217", id));
        }

        [Fact]
        public void DirectRuleAddsTheComputerToTheMembership()
        {
            var collections = new Collection(SiteDatabase.Server);
            var id = collections.CreateCollection("Test " + Guid.NewGuid().ToString("N"), "", true, 1, false, "0");

            collections.CreateDirectRule(id, "SMS_R_System", 16777223);

            Assert.Equal(new object[] { 16777223, "PC002", true }, Sql("SELECT ResourceID, Name, IsDirect FROM v_FullCollectionMembership WHERE CollectionID = @p0", id).Single());
            Assert.Equal(1, Sql("SELECT MemberCount FROM v_Collection WHERE CollectionID = @p0", id).Single()[0]);
            Assert.Equal("PC002", Sql("SELECT Name FROM v_CM_RES_COLL_" + id).Single()[0]);
        }

        // ConfigMgr.ApplicationManagement reads its site server from the web app's Configuration.xml,
        // so this saves an application the way its SaveApplication does, through the SDK.
        [Fact]
        public void ApplicationRoundTripsThroughSdmPackageXml()
        {
            var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            Assert.True(connection.Connect(SiteDatabase.Server));
            NamedObject.DefaultScope = "Portal";
            var title = "App " + Guid.NewGuid().ToString("N");
            var application = new Application { Title = title, Publisher = "Contoso", SoftwareVersion = "2.0", Version = 1 };
            application.DeploymentTypes.Add(new DeploymentType(new ScriptInstaller { InstallCommandLine = "setup.exe /q" }, "Script", "Native") { Title = title + " - Script", Version = 1 });
            var factory = new ApplicationFactory();
            var wrapper = AppManWrapper.Create(connection, factory);
            wrapper.InnerAppManObject = application;
            factory.PrepareResultObject(wrapper);
            wrapper.InnerResultObject.Put();

            var stored = connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_Application WHERE LocalizedDisplayName='" + title + "' AND IsLatest = 1").Cast<IResultObject>().Single();
            var read = (Application)AppManWrapper.WrapExisting(stored, factory).InnerAppManObject;
            Assert.Equal(SccmSerializer.SerializeToString(application), SccmSerializer.SerializeToString(read));
            Assert.Equal("setup.exe /q", read.DeploymentTypes.Single().Installer.InstallCommandLine);
            Assert.Equal(title + " - Script", Sql("SELECT LocalizedDisplayName FROM SMS_DeploymentType WHERE AppModelName = @p0 AND IsLatest = 1", stored["ModelName"].StringValue).Single()[0]);
        }
    }
}
