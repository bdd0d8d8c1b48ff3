using System.Data;
using System.Data.SqlClient;
using GarneRel.Core;

namespace GarneRel.Reporting
{
    /// <summary>
    /// Reads the report catalog of the Reporting Services database named in the Reporting settings.
    /// </summary>
    public static class Query
    {
        /// <summary>
        /// Folders and reports of the catalog (ItemID, Name, ParentID); the root item has no ParentID.
        /// </summary>
        public static DataTable GetReports()
        {
            return Fill("SELECT ItemID, Name, ParentID FROM dbo.Catalog WHERE Type IN (1, 2) ORDER BY Name", null);
        }

        /// <summary>
        /// One catalog item (ItemID, Name, Path, ParentID, Description) by its ItemID.
        /// </summary>
        public static DataTable GetReport(string itemID)
        {
            return Fill("SELECT ItemID, Name, Path, ParentID, Description FROM dbo.Catalog WHERE ItemID = @ItemID", itemID);
        }

        private static DataTable Fill(string sql, string itemID)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(Settings.Reporting_DBConnString))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                if (itemID != null)
                    cmd.Parameters.AddWithValue("@ItemID", itemID);
                new SqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }
    }
}
