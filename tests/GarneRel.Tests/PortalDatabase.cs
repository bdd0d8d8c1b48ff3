using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using GarneRel.Core;

namespace GarneRel.Tests
{
    /// <summary>
    /// The test portal database on the SQL Server stand-in: created once from the product's own
    /// schema and seed scripts when it does not exist yet.
    /// </summary>
    public static class PortalDatabase
    {
        private static readonly object Lock = new object();
        private static bool _ready;

        public static string ConnectionString
        {
            get
            {
                lock (Lock)
                {
                    if (!_ready)
                    {
                        Create();
                        _ready = true;
                    }
                }
                return GlobalSettings.ConnectionString;
            }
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

        private static void Create()
        {
            var builder = new SqlConnectionStringBuilder(GlobalSettings.ConnectionString);
            var database = builder.InitialCatalog;
            builder.InitialCatalog = "master";
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (var exists = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
                {
                    exists.Parameters.AddWithValue("@name", database);
                    if (Convert.ToInt32(exists.ExecuteScalar()) > 0)
                        return;
                }
                new SqlCommand("CREATE DATABASE [" + database + "]", connection).ExecuteNonQuery();
                connection.ChangeDatabase(database);
                foreach (var script in new[] { "dbTables.sql", "dbSeed.sql" })
                {
                    var text = File.ReadAllText(Path.Combine(Root, "006_GarneRelUI", "src", "_Setup", "Database", script));
                    foreach (var batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        if (batch.Trim().Length > 0)
                            new SqlCommand(batch, connection).ExecuteNonQuery();
                }
            }
        }
    }
}
