using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using GarneRel.Core;

// The tests share one SQL Server stand-in and the product's static settings: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GarneRel.Tests
{
    /// <summary>
    /// The test databases on the SQL Server stand-in, each created once when it does not exist yet:
    /// the portal database from the product's own schema and seed scripts, MDT and the ConfigMgr
    /// site database from the ConfigMgr stand-in's scripts, the report catalog ReportServer from the ReportViewer stand-in's.
    /// </summary>
    public static class PortalDatabase
    {
        /// <summary>
        /// Read before anything starts System.Web's configuration, which under Mono replaces the test
        /// assembly's appSettings; GarneRel.DAL's Database reads it once at the same moment.
        /// </summary>
        public static readonly string ConnectionString = GlobalSettings.ConnectionString;

        static PortalDatabase()
        {
            RuntimeHelpers.RunClassConstructor(typeof(GarneRel.DAL.Database).TypeHandle);
            Create(new SqlConnectionStringBuilder(ConnectionString).InitialCatalog, Path.Combine("GarneRel.UI", "_Setup", "Database", "dbTables.sql"), Path.Combine("GarneRel.UI", "_Setup", "Database", "dbSeed.sql"));
            Create("MDT", Path.Combine("stubs", "ConfigMgr", "Database", "MdtDatabase.sql"));
            Create("CM_PS1", Path.Combine("stubs", "ConfigMgr", "Database", "SiteDatabase.sql"));
            Create("ReportServer", Path.Combine("stubs", "ReportViewer", "Database", "ReportServer.sql"));
        }

        /// <summary>Runs SQL with @p0, @p1, ... bound to args and returns the rows.</summary>
        public static List<object[]> Sql(string connectionString, string sql, params object[] args)
        {
            var rows = new List<object[]>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        /// <summary>A required package variable with the default value, linked to the installed portal's software of the package.</summary>
        public static void AddPackageVariable(string variable, string packageId, string defaultValue)
        {
            Sql(Browser.InstalledDb, "INSERT INTO MetaData (Variable, ValueType, DefaultValue, Required, Description) VALUES (@p0, 'String', @p1, 1, '')", variable, defaultValue);
            Sql(Browser.InstalledDb, "INSERT INTO SoftwareToMetaData (FK_SoftwareID, FK_MetaDataID) SELECT (SELECT MIN(ID) FROM Software WHERE PackageID = @p1), ID FROM MetaData WHERE Variable = @p0", variable, packageId);
        }

        /// <summary>
        /// Waits up to the given seconds for a background thread of the portal to have written what the query finds;
        /// returns its first row, or null.
        /// </summary>
        public static object[] Await(int seconds, string connectionString, string sql, params object[] args)
        {
            for (int i = 0; i < seconds * 2; i++, Thread.Sleep(500))
                foreach (var row in Sql(connectionString, sql, args)) return row;
            return null;
        }

        /// <summary>Waits up to 30 seconds for a background thread's effect; returns whether it shows.</summary>
        public static bool Eventually(Func<bool> done)
        {
            for (var i = 0; i < 60 && !done(); i++)
                Thread.Sleep(500);
            return done();
        }

        public static string Root
        {
            get
            {
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "GarneRel.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        /// <summary>Runs the scripts in a new database; a script that creates its own database starts in master.</summary>
        private static void Create(string database, params string[] scripts)
        {
            var builder = new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "master" };
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (var exists = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
                {
                    exists.Parameters.AddWithValue("@name", database);
                    if (Convert.ToInt32(exists.ExecuteScalar()) > 0)
                        return;
                }
                foreach (var script in scripts)
                {
                    var text = File.ReadAllText(Path.Combine(Root, script));
                    if (!Regex.IsMatch(text, @"^CREATE DATABASE", RegexOptions.Multiline) && connection.Database == "master")
                    {
                        new SqlCommand("CREATE DATABASE [" + database + "]", connection).ExecuteNonQuery();
                        connection.ChangeDatabase(database);
                    }
                    foreach (var batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        if (batch.Trim().Length > 0)
                            new SqlCommand(batch, connection).ExecuteNonQuery();
                }
            }
        }
    }
}
