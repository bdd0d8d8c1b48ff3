/*
 * Reports whether the software row with a given package ID has at least one linked metadata row.
 */
using System;

using System.Data.SqlClient;
using System.Data.OleDb;


namespace GarneRel.Core.DAL
{
    public class SoftwareToMetadata
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static bool HasSoftwareMetadata(String packageId)
        {
            // Doubles single quotes so the ID fits inside the SQL literal, e.g. ab'c becomes
            // ab''c; null counts as empty.
            string safePackageId = (packageId ?? "").Replace("'", "''");
            int prevMarkedSoftwareCount = SoftwareToMetadata.SqlHelper.ExecuteDataTable("select * from Software join SoftwareToMetaData on Software.ID = SoftwareToMetaData.FK_SoftwareID WHERE PackageID='" + safePackageId + "'").Rows.Count;

            return prevMarkedSoftwareCount > 0;
        }
    }
}
