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
        /// The reports of the catalog (type 2) as children of its root item, which has no ParentID (ItemID, Name, ParentID).
        /// </summary>
        public static DataTable GetReports()
        {
            return Fill("SELECT c.ItemID, c.Name, r.ItemID AS ParentID FROM dbo.Catalog c LEFT JOIN dbo.Catalog r ON r.ParentID IS NULL AND c.ParentID IS NOT NULL WHERE c.Type = 2 OR c.ParentID IS NULL ORDER BY c.Name", null);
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
