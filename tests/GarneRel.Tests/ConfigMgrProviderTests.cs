/*
 * Checks that the portal's ConfigMgr classes (Computer and Collection) read and write the site
 * database through its SMS Provider. Computer lookups are checked against seeded rows, and
 * collection changes are checked by querying the site views directly with SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using GarneRel.Core;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>The ConfigMgr stand-in's SMS Provider over the site database, driven through the product's own classes.</summary>
    public class ConfigMgrProviderTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test reads the site connection string
        /// when it starts.
        /// </summary>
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
            // A Guid in the name keeps reruns from clashing with collections left by earlier runs.
            var name = "Test " + Guid.NewGuid().ToString("N");
            var id = new Collection(SiteDatabase.Server).CreateCollection(name, "created by a test", true, Collection.PERIODIC_REFRESH, false, "16777217");

            var row = Sql("SELECT Name, LimitToCollectionID, MemberCount, ResultTableName FROM v_Collection WHERE CollectionID = @p0", id).Single();
            // The arrays are compared element by element, so MemberCount must come back as an int
            // 0; a long 0 would fail.
            Assert.Equal(new object[] { name, "SMS00001", 0, "v_CM_RES_COLL_" + id }, row);
            Assert.Empty(Sql("SELECT * FROM v_CM_RES_COLL_" + id));
            // The last CreateCollection argument shows up as the ContainerNodeID of the
            // collection's folder item.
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
    }
}
