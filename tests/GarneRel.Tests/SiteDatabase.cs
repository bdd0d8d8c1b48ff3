using System.Data.SqlClient;

namespace GarneRel.Tests
{
    /// <summary>The ConfigMgr site database (CM_PS1) that PortalDatabase creates on the SQL Server stand-in.</summary>
    public static class SiteDatabase
    {
        /// <summary>The site server the tests connect to: the SQL Server stand-in that serves CM_PS1.</summary>
        public const string Server = "127.0.0.1";

        public static string ConnectionString
        {
            get { return new SqlConnectionStringBuilder(PortalDatabase.ConnectionString) { InitialCatalog = "CM_PS1" }.ConnectionString; }
        }
    }
}
