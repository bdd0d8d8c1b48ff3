using System;
using System.Data.SqlClient;
using GarneRel.Core;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace ConfigMgrExample
{
    /// <summary>
    /// The README example: through the portal's own Collection class, creates a collection on the ConfigMgr
    /// stand-in, adds a direct membership rule for a seeded computer, and shows the member back through WQL
    /// and through the site database's views.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The portal's own settings file names the ConfigMgr server and its site database.
            Settings.SetConfigPath(System.IO.Path.Combine(args.Length > 0 ? args[0] : ".", "GarneRel.UI", "Configuration.xml"));
            var server = Settings.ConfigMgr_Server;
            var collections = new Collection(server);
            var id = collections.CreateCollection("Example " + DateTime.Now.ToString("yyyyMMddHHmmss"), "created by the README example", true, Collection.PERIODIC_REFRESH, false, "0");
            Console.WriteLine("Created collection {0}", id);

            collections.CreateDirectRule(id, "SMS_R_System", 16777223);
            Console.WriteLine("Added a direct rule for resource 16777223");

            var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            connection.Connect(server);
            foreach (IResultObject member in connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_FullCollectionMembership WHERE CollectionID = '" + id + "'"))
                Console.WriteLine("WQL:  SMS_FullCollectionMembership {0} {1}", member["ResourceID"].IntegerValue, member["Name"].StringValue);

            using (var sql = new SqlConnection(Settings.ConfigMgr_DBConnString))
            using (var command = new SqlCommand("SELECT c.Name, c.MemberCount, m.ResourceID, m.Name FROM v_Collection c JOIN v_FullCollectionMembership m ON m.CollectionID = c.CollectionID WHERE c.CollectionID = @id", sql))
            {
                command.Parameters.AddWithValue("@id", id);
                sql.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        Console.WriteLine("SQL:  v_Collection {0} ({1} member) has {2} {3}", reader[0], reader[1], reader[2], reader[3]);
            }
        }
    }
}
