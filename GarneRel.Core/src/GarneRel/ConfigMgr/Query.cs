using System;
using System.Collections.Generic;
using System.Linq;
using GarneRel.Core.DAL;
using System.Data;
using GarneRel.Core;
using System.Data.SqlClient;


namespace GarneRel.ConfigMgr
{
    /// <summary>
    /// This class is for anything that does a SQL query
    /// </summary>
    public static class Query
    {
        /// <summary>
        /// This one helper, built with the connection string read at type initialisation, serves
        /// every query in the class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(Core.Settings.ConfigMgr_DBConnString);
        /// <summary>
        /// string.Empty marks "not yet loaded".
        /// </summary>
        private static string _SMSVersion = string.Empty;
        private static string SColID = "";
        private static string UCDColID = "";
        private static string SWColID = "";

        private static SqlParameter CreateParameter(string name, string value)
        {
            // A null value is sent as an empty string, so a null argument matches rows holding ''
            // and never rows holding NULL. A string value makes the parameter NVarChar.
            return new SqlParameter(name, value ?? string.Empty);
        }

        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes lets the value sit inside a '...' literal: O'Brien becomes
            // O''Brien. A null passes through, and string.Format then writes nothing between the
            // quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SafeIdentifier(string value)
        {
            // Only letters, digits and underscores survive, so "LAB0001; x" becomes "LAB0001x".
            // char.IsLetterOrDigit also keeps non-Latin letters. A null stays null, which
            // concatenates as nothing.
            return value == null ? null : new string(value.Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
        }

        /// <summary>
        /// Class contains all possible folder types in ConfigMgr inventory
        /// </summary>
        public enum FolderType
        {
            /// <summary>
            /// The numeric values are folder object types stored in the database, and the member
            /// names are used as text against FolderTypeName. Neither may be changed without
            /// matching the database.
            /// </summary>
            SMS_Collection = 1,
            SMS_Package = 2,
            SMS_Advertisement = 3,
            SMS_Query = 7,
            SMS_MeteredProductRule = 9,
            SMS_ConfigurationItem = 11,
            SMS_OperatingSystemInstallPackage = 14,
            SMS_StateMigration = 17,
            SMS_ImagePackage = 18,
            SMS_BootImagePackage = 19,
            SMS_TaskSequencePackage = 20,
            SMS_DeviceSettingPackage = 21,
            SMS_DriverPackage = 23,
            SMS_Driver = 25,
            SMS_Application = 31,
            SMS_SoftwareUpdate = 1011,
            SMS_ConfigurationBaselineInfo = 2011,
            SMS_GlobalCondition = 3011,
            SMS_Collection_Device = 5000,
            SMS_Collection_User = 5001,
            SMS_ApplicationLatest = 6000,
            SMS_ConfigurationItemLatest = 6001
        }

        /// <summary>
        /// Check if user has VIEW SERVER STATE permission. Required to access sys.dm#
        /// </summary>
        /// <returns>True if permission is present, false if not</returns>
        public static bool HasViewStatePermission()
        {
            bool instatePermission = false;

            try
            {
                // HAS_PERMS_BY_NAME returns 1, 0 or NULL. NULL reads back as "" and so counts as
                // no permission.
                string sql = "SELECT HAS_PERMS_BY_NAME(null, null, 'VIEW SERVER STATE')";
                DataTable result = SqlHelper.ExecuteDataTable(sql);

                if (result.Rows.Count > 0)
                    if (result.Rows[0][0].ToString() == "1")
                        instatePermission = true;

                return instatePermission;
            }
            catch (Exception)
            {
                // Any failure, including a lost connection, is reported as a missing permission.
                return false;
            }

        }

        /// <summary>
        /// Get the last time a table was updated
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <returns>DateTime of the last update</returns>
        public static DateTime GetLastTableUpdate(string tableName)
        {
            try
            {
                // sys.dm_db_index_usage_stats needs VIEW SERVER STATE, so without it the usage
                // check is skipped.
                if (HasViewStatePermission())
                {
                    string sql = "SELECT DISTINCT t.name, last_user_update " +
                        "FROM sys.dm_db_index_usage_stats i " +
                        "JOIN sys.tables t ON (t.object_id = i.object_id) " +
                        "WHERE database_id = db_id() AND name = @TableName";
                    DataTable result = SqlHelper.ExecuteDataTable(sql, CreateParameter("@TableName", tableName));

                    if (result.Rows.Count > 0)
                    {
                        if (result.Rows[0]["last_user_update"] != DBNull.Value)
                            return DateTime.Parse(result.Rows[0]["last_user_update"].ToString());
                        else
                            return new DateTime(2010, 1, 1);
                    }
                    else
                    {
                        //Means there is no information available in the table. Most likely because it has not had a 
                        //single hit... that is possible with the Collection tables
                        return (new DateTime(1970, 1, 1));
                    }
                }
                else
                {
                    //Since there is no permission to determine the last time a table was updated, 
                    //just return a bogus date, so the cache expires right away
                    return new DateTime(1970, 1, 1);
                }
            }
            catch (Exception)
            {
                // Any error yields the oldest date, so a cache based on it expires immediately.
                return new DateTime(1970, 1, 1);
            }
        }

        /// <summary>
        /// String property containing the version of the SMS Provider
        /// </summary>
        public static string SMSVersion
        {
            get
            {
                // The lookup runs only while the cache holds string.Empty. If the query returns
                // null, null is stored and returned from then on without another query.
                if (_SMSVersion == string.Empty)
                {
                    string sql = "SELECT SMSVersion FROM SMSData";
                    _SMSVersion = SqlHelper.ExecuteScalar<string>(sql);
                }
                return _SMSVersion;
            }

        }

        /// <summary>
        /// Gets a datatable with everything from the SMSDATA Table. This is useful when 
        /// needing to know which table contains which information. It's a single source of 
        /// information and can make it easier to just query that table than relying on
        /// custom queries with table names
        /// </summary>
        /// <returns>DataTable </returns>
        /// 
        public static DataTable GetSMSData()
        {
            string sql = "SELECT * from SMSDATA WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a list of all primary sites registered in ConfigMgr
        /// </summary>
        /// <returns>SiteCode, SiteName, ServerName</returns>
        /// 
        public static DataTable GetSites()
        {
            // Type=2 limits the result to primary sites.
            string sql = "SELECT SiteCode, SiteName, ServerName " +
                "FROM v_Site WITH (NOLOCK) " +
                "WHERE Type=2";
            return SqlHelper.ExecuteDataTable(sql);

        }

        /// <summary>
        /// Gets the site server for the specified site code
        /// </summary>
        /// <param name="siteCode">Site Code to search the server for</param>
        /// <returns>a string containing the FQDN of the server</returns>
        /// 
        public static string GetSiteServer(string siteCode)
        {
            string sql = "SELECT ServerName " +
                "FROM v_Site WITH (NOLOCK) " +
                "WHERE SiteCode = @SiteCode";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@SiteCode", siteCode));

            // Only the first match is used. No match gives "".
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["ServerName"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the site name for the specified ConfigMgr site code
        /// </summary>
        /// <param name="siteCode">Site Code to search the site name for</param>
        /// <returns>a string containing the site name</returns>
        /// 
        public static string GetSiteName(string siteCode)
        {
            string sql = "SELECT SiteName " +
                "FROM v_Site WITH (NOLOCK) " +
                "WHERE SiteCode = @SiteCode";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@SiteCode", siteCode));

            if (dt.Rows.Count > 0)
                return dt.Rows[0]["SiteName"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the site code from site server name
        /// </summary>
        /// <param name="siteServer">Site Server to search the sitecode for</param>
        /// <returns>a string containing the site code</returns>
        /// 
        public static string GetSiteCode(string siteServer)
        {
            string sql = "SELECT SiteCode FROM v_Site WITH (NOLOCK) WHERE ServerName = @ServerName";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ServerName", siteServer));

            if (dt.Rows.Count > 0)
                return dt.Rows[0]["SiteCode"].ToString();
            else
                return "";

        }


        /// <summary>
        /// Gets the site server remote names.
        /// </summary>
        /// <param name="siteCode">The site code.</param>
        /// <param name="servername">The servername.</param>
        /// <returns>List of servers.</returns>
        public static List<string> GetSiteServerRemoteNames(string siteCode, string servername)
        {
            string RoleName = "sms site server";
            List<string> serverList = new List<string>();
            // RoleName is fixed to the site server role, so only that role's remote names come
            // back.
            string sql = "select ServerRemoteName from sysreslist where " +
                "SiteCode=@SiteCode and RoleName=@RoleName and ServerName=@ServerName";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@SiteCode", siteCode), CreateParameter("@RoleName", RoleName), CreateParameter("@ServerName", servername));
            foreach (DataRow dr in dt.Rows)
            {
                serverList.Add(dr["ServerRemoteName"].ToString());
            }
            return serverList;

        }

        /// <summary>
        /// Gets all Sites and their SiteNames in the SCCM inventory
        /// </summary>
        /// <param name="primary">bool determining to only return primary sites</param>
        /// <returns> SiteName, ServerName</returns>
        /// 
        public static DataTable GetSites(bool primary)
        {
            string sql = "SELECT SiteName, ServerName " +
                "FROM v_Site WITH (NOLOCK)";
            // WHERE is added only for primary sites. Otherwise every site is returned.
            if (primary)
                sql += " WHERE Type=2";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the central site of the SCCM inventory
        /// </summary>
        /// <returns> SiteName, ServerName, SiteCode</returns>
        ///
        public static DataTable GetCentralSite()
        {
            //This might be a  problem if this query is run on a 2012+ Child since I don't capture the reporting site code
            string sql = "SELECT SiteName, ServerName, SiteCode " +
                "FROM v_Site WITH (NOLOCK) " +
                "WHERE ReportingSiteCode IS NULL OR ReportingSiteCode = ''";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets all Sites and their SiteNames in the SCCM inventory
        /// </summary>
        /// <returns> SiteName, SiteCode</returns>
        ///
        public static DataTable GetAllSites()
        {
            string sql = "SELECT SiteName, SiteCode " +
                "FROM v_Site WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing packages that only include the packageID, Name, Manufacturer and Version columns
        /// </summary>
        /// <returns> DataTable with columns: PackageID, Name, Manufacturer, Version, Language, PackageType</returns>
        /// 
        /// 
        public static DataTable GetPackages()
        {
            // The database name comes from settings and is bracketed into the text, because object
            // names cannot be parameters.
            string sql = "SELECT DISTINCT PackageID, Name, Manufacturer, Version, Language, PackageType FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package WITH (NOLOCK) ";
            sql += "WHERE PackageType = 0";
            return SqlHelper.ExecuteDataTable(sql);
        }
        /// <summary>
        /// Gets a datatable containing imported packages that only include the packageID, Name, Manufacturer and Version columns
        /// All the None-Legacy packages. Since all packages seem to be created on siteserver first, all the imported package 
        /// show up with SiteNumber16 in their Project ID
        /// </summary>
        /// <returns> DataTable with columns: PackageID, Name, Manufacturer, Version, Language, DateCreated, PackageType</returns>
        /// 
        /// 
        public static DataTable GetImportedPackages()
        {
            string sql = "SELECT DISTINCT PkgID AS PackageID, Name, Manufacturer, Version, Language, SourceDate AS DateCreated, PackageType FROM [" + Settings.ConfigMgr_DBName + "].[dbo].[SMSPackages_G] WITH (NOLOCK) ";
            // Only package types 0 and 4 are kept. The second test converts the PkgID without its
            // first character and compares it to a fixed threshold.
            sql += "WHERE (PackageType = 0 OR PackageType = 4) AND CONVERT(VARBINARY, CAST(RIGHT(PkgID,LEN(PkgID) -1) AS VARBINARY(MAX)), 2)+0 > 805319936";
            return SqlHelper.ExecuteDataTable(sql);

        }

        /// <summary>
        /// Gets a datatable containing packages that only include the packageID, Name, Manufacturer and Version columns for the specified Package type
        /// </summary>
        /// <returns> DataTable with columns: PackageID, Manufacturer, Name, Version, Language</returns>
        /// 
        /// 
        public static DataTable GetSoftwareByPackageType(int packageType)
        {
            // packageType is an int, so concatenation only ever adds digits.
            string sql = "SELECT DISTINCT PackageID, Manufacturer, Name, Version, Language FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package WITH (NOLOCK) WHERE PackageType = " + packageType.ToString();
            sql += " ORDER BY Manufacturer, Name, Version, Language";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the latest applications with their content package
        /// </summary>
        /// <returns> DataTable with the application columns plus PackageID, Language and ShortName</returns>
        /// 
        /// 
        public static DataTable GetApplications()
        {
            // PkgID column added so we can map database query result row to MVC view model with more efficient lambda! queries. 
            // Required for CategoryGridList page only.       

            string sql = "SELECT p.*, cip.pkgid AS PackageID, pkg.[Language], pkg.Name AS ShortName FROM [" + Settings.ConfigMgr_DBName + "].[dbo].fn_ListApplicationCIs(1033) p ";
            sql += "INNER JOIN CIContentPackage cip on cip.ci_id = p.ci_id ";
            sql += "INNER JOIN SMSPackages pkg on pkg.PkgID = cip.pkgid ";
            sql += "WHERE ISLATEST = 1";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the logon requirement for application deployment with PowerShell
        /// </summary>
        /// <returns> LogonRequirement</returns>
        /// 
        /// 
        public static int GetApplicationDeploymentLogonRequirement(string packageId)
        {


            string sql = "SELECT APP.CI_ID, APP.LogonRequirement " +
                "FROM DBO.FN_LISTLATESTAPPLICATIONCIS(1033) AS APP " +
                "WHERE CI_ID = @CIID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CIID", packageId));

            // No row gives 0. A NULL LogonRequirement reads as "", which int.Parse rejects with a
            // FormatException.
            return dt.Rows.Count > 0 ? int.Parse(dt.Rows[0]["LogonRequirement"].ToString()) : 0;
        }

        /// <summary>
        /// Gets a specific package by PackageID
        /// </summary>
        /// <returns>DataTable with one datarow</returns>
        /// 
        /// 
        public static DataTable GetPackageByID(string packageId)
        {
            string sql = "SELECT DISTINCT PackageID, Manufacturer, Name, Version, Language FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets program names of all packages
        /// </summary>
        /// <returns>DataTable with all program columns</returns>
        public static DataTable GetPackagePrograms()
        {
            string sql = string.Format("SELECT * FROM vSMS_Program WITH (NOLOCK) ORDER BY PkgID");
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets program names for the specified PackageID
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>DataTable with Name and ProgramFlags of the program. Useful for getting all programs for a package</returns>
        public static DataTable GetPackagePrograms(string packageId)
        {
            string sql = "SELECT Name, ProgramFlags FROM vSMS_Program WITH (NOLOCK) WHERE PkgID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets program names for the specified PackageID with the option to exclude Rerun as program. In some cases
        /// Packages are being deployed with the Rerun program which needs to be ignored without it messing up the rest
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>DataTable with Name of the program. Useful for getting all programs for a package</returns>
        public static DataTable GetPackagePrograms(string packageId, bool excludeRerun)
        {
            string sql = "SELECT Name FROM vSMS_Program WITH (NOLOCK) WHERE PkgID = @PackageID";
            if (excludeRerun)
                sql += " AND Name NOT LIKE '%_Rerun_%'";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        public static DataTable GetPackageProgramsExtended(string packageId)
        {
            string sql = "SELECT ProgramID,PkgID,Name,Comment,Description FROM vSMS_Program WITH (NOLOCK) WHERE PkgID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        public static DataTable GetPackageAdvertisementPrograms(string packageId)
        {
            string sql = "select OfferID,PkgID,PkgProgram,CollectionID,OfferName from vSMS_Advertisement WITH (NOLOCK) WHERE PkgID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets program names for the specified PackageID and the install type. InstallType is defined in Settings
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>DataTable with Name of the program. Useful for getting all programs for a package</returns>
        public static DataTable GetPackagePrograms(string packageId, string installType)
        {
            // installType is a prefix. Any % or _ in it act as wildcards, and a null becomes ''
            // which matches every program.
            string sql = "SELECT Name FROM vSMS_Program WITH (NOLOCK) WHERE PkgID = @PackageID AND Name LIKE @InstallType + '%'";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId), CreateParameter("@InstallType", installType));
        }

        /// <summary>
        /// Gets the properties for a specified PackageID
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>DataTable with all the Package properties, i.e. version, language, etc</returns>
        /// 
        public static DataTable GetPackageProperties(string packageId)
        {
            string sql = "SELECT * FROM v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets the full name string for a PackageID, i.e "Org PackageName Version Language"
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>String with full name of the package</returns>
        /// 
        public static string GetPackageFullName(string packageId)
        {
            string sql = "SELECT * FROM v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
            if (dt.Rows.Count > 0)
                return (dt.Rows[0]["Manufacturer"].ToString() + " " + dt.Rows[0]["Name"].ToString() + " " + dt.Rows[0]["Version"].ToString() + " " + dt.Rows[0]["Language"].ToString()).Trim();
            else
                return "";
        }

        /// <summary>
        /// Gets the name of the package for a PackageID
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>String with the package name</returns>
        public static string GetPackageShortName(string packageId)
        {
            string sql = "SELECT * FROM v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets only the package type for the package
        /// </summary>
        /// <param name="packageId">PackageID</param>
        /// <returns>int of the package type</returns>
        /// 
        public static int GetPackageType(string packageId)
        {
            //2 = Source, 0 = Standard, 5 = Driver, 3 = Drivers, 4 = Task Seq, 257 = Image
            string sql = "SELECT PackageType FROM v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
            int packageType = 0;
            if (dt.Rows.Count > 0)
            {
                // A non-numeric or NULL type leaves 0, which is the same value as a standard
                // package.
                int.TryParse(dt.Rows[0]["PackageType"].ToString(), out packageType);
            }

            return packageType;
        }

        /// <summary>
        /// Gets a datatable containing packages with the number of distribution points they are distributed to
        /// </summary>
        /// <returns> DataTable with columns: PackageID, Manufacturer, Name, Version, Language, DPCount</returns>
        /// 
        public static DataTable GetPackagesAndDistributionPointCount()
        {
            string sql = "SELECT DISTINCT p.PackageID, p.Manufacturer, p.Name, p.Version, p.Language, ";
            // Only distribution points with Status 0 and no PXE in the path are counted. ISNULL
            // turns a missing count into 0.
            sql += "ISNULL((SELECT COUNT(status)";
            sql += "FROM v_DistributionPoint ";
            sql += "WHERE Status = 0 ";
            sql += "AND PackageID = p.PackageID ";
            sql += "AND ServerNALPath NOT LIKE '%PXE%' ";
            sql += "), 0) ";
            sql += "AS DPCount ";
            sql += "FROM v_Package AS p ";
            sql += "ORDER BY p.Manufacturer, p.Name, p.Version, p.Language";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the DP's where the content for the specified PackageID is distributed
        /// </summary>
        /// <param name="packageId">The PackageID to search the DP's for</param>
        /// <returns>DataTable with: PackageID, Name, ServerNALPath, SiteCode, Status and SiteName columns </returns>
        /// 
        public static DataTable GetPackageDistributionPoints(string packageId)
        {
            string sql = "SELECT p.PackageID, p.Name, DP.ServerNALPath, DP.SiteCode, DP.Status, DP.SiteName ";
            sql += "FROM v_Package AS p WITH (NOLOCK) ";
            // PXE points are excluded inside the join, so a package with only PXE points returns
            // no rows.
            sql += "INNER JOIN v_DistributionPoint AS DP WITH (NOLOCK) ON DP.PackageID = p.PackageID AND ServerNALPath NOT LIKE '%PXE%' ";
            sql += "WHERE p.PackageID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets a datatable containing the DP Groups where the content for the specified PackageID is distributed
        /// </summary>
        /// <param name="packageId">The PackageID to search the DPGroups for</param>
        /// <returns>DataTable with: PackageID, Name, GroupName, SiteCode </returns>
        /// 
        public static DataTable GetPackageDistributionPointGroups(string packageId)
        {
            string sql = "SELECT p.PackageID, p.Name, DPGroup.Name as GroupName, DPGroup.SourceSite as SiteCode ";
            sql += "FROM v_Package AS p WITH(NOLOCK) ";
            sql += "INNER JOIN v_DPGroupPackages AS DPG WITH (NOLOCK)ON DPG.PkgID = p.PackageID ";
            sql += "INNER JOIN DistributionPointGroup AS DPGroup WITH(NOLOCK) ON DPG.GroupID = DPGroup.ID ";
            sql += "WHERE p.PackageID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets a datatable containing the overall package distribution summary
        /// </summary>
        /// <returns>DataTable with:Name, PkgID, Targeted, Installed, Failed / Retrying, In Progress, Unknown and Reports To Site Server</returns>
        /// 
        public static DataTable GetPackageDistributionSummary()
        {
            string sql = string.Format("SELECT * FROM v_ContDistStatSummary WITH (NOLOCK)");
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the overall package distribution summary for the specified package
        /// </summary>
        /// <param name="packageId">PackageID to summarize for</param>
        /// <returns>DataTable with:Name, PkgID, Targeted, Installed, Failed / Retrying, In Progress, Unknown and Reports To Site Server</returns>
        /// 
        public static DataTable GetPackageDistributionSummary(string packageId)
        {
            string sql = "SELECT * FROM v_ContDistStatSummary WITH (NOLOCK) WHERE PkgID = @PackageID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageId));
        }

        /// <summary>
        /// Gets the distribution status for the PackageID on the specified Distribution Point
        /// </summary>
        /// <param name="DPNALPath">NAL path of the DP to check the status for</param>
        /// <param name="packageID">PackageID</param>
        /// <returns>string with status information, i.e "Distributed"</returns>
        /// 
        public static string GetPackageDistributionStatus(string DPNALPath, string packageID)
        {
            string sql = "SELECT * FROM v_ContentDistributionReport WITH (NOLOCK) WHERE DistributionPoint = @DistributionPoint AND  PkgID = @PackageID";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@DistributionPoint", DPNALPath), CreateParameter("@PackageID", packageID));

            if (dt.Rows.Count > 0)
                return dt.Rows[0]["StateName"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the child colection membership for the specified root collection
        /// </summary>
        /// <param name="rootCollection">Root collection to build the list from</param>
        /// <returns>DataTable with: CollectionID, CollectionName, ResourceID, ComputerName, Domain, SiteCode</returns>
        /// 
        public static DataTable ChildCollectionMembership(string rootCollection)
        {
            try
            {
                string sql = "SELECT A.CollectionID, D.Name AS CollectionName, A.ResourceID, A.Name AS ComputerName, " +
                "IsNull(A.Domain, '') AS Domain, A.SiteCode " +
                "FROM v_FullCollectionMembership A " +
                "INNER JOIN v_CollectToSubCollect B ON B.SubCollectionID = A.CollectionID " +
                "INNER JOIN v_Collection C ON C.CollectionID = B.ParentCollectionID " +
                "INNER JOIN v_Collection D ON D.CollectionID = A.CollectionID " +
                "WHERE C.Name = @RootCollection " +
                "AND (A.IsObsolete <> 1) ";
                // Only SqlException is wrapped, and only its message is carried into the new
                // exception. Other exceptions pass through unchanged.
                return SqlHelper.ExecuteDataTable(sql, CreateParameter("@RootCollection", rootCollection));
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Gets a datatable containing the child collections of the specified root collection
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns>DataTable with: CollectionID, Name</returns>
        /// 
        public static DataTable GetChildCollections(string collectionName)
        {
            string sql = "SELECT col.CollectionID, col.Name FROM v_Collection col WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect sub WITH (NOLOCK) ON sub.subCollectionID = col.CollectionID ";
            sql += "WHERE sub.ParentCollectionID =  ";
            // TOP 1 picks one collection when several share a name, so duplicates give an
            // arbitrary parent.
            sql += "(SELECT TOP 1 CollectionID FROM v_Collection WITH (NOLOCK) WHERE Name = @CollectionName ) ";
            sql += "ORDER BY col.Name";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionName", collectionName));
        }

        /// <summary>
        /// Gets a datatable containing the child collections of the specified root collection
        /// </summary>
        /// <param name="collectionID"></param>
        /// <returns>DataTable with: CollectionID, Name</returns>
        /// 
        public static DataTable GetChildCollections(int collectionID)
        {
            string sql = "SELECT col.CollectionID, col.Name FROM v_Collection col WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect sub WITH (NOLOCK) ON sub.subCollectionID = col.CollectionID ";
            sql += "WHERE sub.ParentCollectionID =  ";
            sql += "(SELECT TOP 1 CollectionID FROM v_Collection WITH (NOLOCK) WHERE CollID = {0}) ";
            sql += "ORDER BY col.Name";

            // collectionID is an int, so the format can only insert digits.
            sql = string.Format(sql, collectionID);
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the child collections of the specified root collection
        /// </summary>
        /// <param name="folderID">The CollID of the parent collection</param>
        /// <returns>DataTable with: CollectionID, Name</returns>
        /// 
        public static DataTable GetChildCollectionsByFolderID(int folderID)
        {
            string sql = "SELECT col.CollectionID, col.Name FROM v_Collection col WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect sub WITH (NOLOCK) ON sub.subCollectionID = col.CollectionID ";
            sql += "WHERE sub.ParentCollectionID =  ";
            sql += "(SELECT TOP 1 CollectionID FROM v_Collection WITH (NOLOCK) WHERE CollID = {0}) ";
            sql += "ORDER BY col.Name";

            sql = string.Format(sql, folderID);
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the folder id of the specified folder
        /// </summary>
        /// <param name="folderName">The name of the folder to search. Warning, if there are multiple folders t he first folder ID will be returned!</param>
        /// <returns>The FolderID</returns>
        /// 
        public static int GetFolderID(string folderName)
        {
            // The name is placed between quotes, so quotes in it are doubled first.
            string sql = "SELECT ContainerNodeID FROM Folders WHERE Name = '{0}'";

            sql = string.Format(sql, EscapeLiteral(folderName));
            return SqlHelper.ExecuteScalar<int>(sql);
        }

        public static int GetFolderID(string folderName, int objectType)
        {
            // objectType is an int, so formatting it can only produce digits.
            string sql = "SELECT ContainerNodeID FROM Folders WHERE Name = '{0}' AND ObjectType = {1}";

            sql = string.Format(sql, EscapeLiteral(folderName), objectType);
            return SqlHelper.ExecuteScalar<int>(sql);
        }


        /// <summary>
        /// Gets the folder Name of the specified folder ID
        /// </summary>
        /// <param name="folderID">The Container NodeID of the folder to search</param>
        /// <returns>The folder name</returns>
        /// 
        public static string GetFolderName(int folderID)
        {
            string sql = "SELECT Name FROM Folders WHERE ContainerNodeID = {0}";

            sql = string.Format(sql, folderID);
            return SqlHelper.ExecuteScalar<string>(sql);
        }

        /// <summary>
        /// Gets the object type of the specified folder ID
        /// </summary>
        /// <param name="folderID">The Container NodeID of the folder to search</param>
        /// <returns>The object type of the folder</returns>
        /// 
        public static int GetFolderType(int folderID)
        {
            string sql = "SELECT ObjectType FROM Folders WHERE ContainerNodeID = {0}";

            sql = string.Format(sql, folderID);
            return SqlHelper.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Gets a datatable containing the Folder id, parent folder id and name 
        /// for all device collection folders in the selected site
        /// </summary>
        /// <returns>DataTable with Folder information</returns>
        /// 
        public static DataTable GetFolders()
        {
            // 5000 is the device collection folder type, as in FolderType.SMS_Collection_Device.
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID FROM vSMS_Folders WHERE ObjectType = 5000";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the Folder id, parent folder id, name and the 
        /// object type for all folders of a specified type for the entire hierarchy
        /// </summary>
        /// <returns>DataTable with Folder information</returns>
        /// 
        public static DataTable GetFolders(int objectType)
        {
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID, ObjectType FROM vSMS_Folders WHERE ObjectType = " + objectType;

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the Folder id, parent folder id, name and the 
        /// object type for all child folders of a specified parent ContainerNodeID
        /// </summary>
        /// <returns>DataTable with Folder information</returns>
        /// 
        public static DataTable GetChildFolders(int startingFolder, int objectType)
        {
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID, ObjectType FROM vSMS_Folders WHERE ParentContainerNodeID = " + startingFolder + " AND ObjectType = " + objectType;
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the Folder id, parent folder id, name and the 
        /// object type for all root folders of a specified object type
        /// </summary>
        /// <returns>DataTable with Folder information</returns>
        /// 
        public static DataTable GetRootFolders (int objectType)
        {
            // ParentContainerNodeID 0 marks a top-level folder.
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID, ObjectType FROM vSMS_Folders WHERE ParentContainerNodeID = 0 AND ObjectType = " + objectType;
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the Collection information for all collections in a specified ConfigMgr Folder
        /// </summary>
        /// <returns>DataTable with Collection information</returns>
        /// 
        public static DataTable GetFolderCollections(int startingFolder)
        {
            // The anchor and recursive members both cast Folder to VARCHAR(512) because a
            // recursive CTE needs matching column types. Paths longer than 512 characters are cut
            // off.
            string sql = "WITH fldr AS ( ";
            sql += "SELECT ";
            sql += "CAST(f.Name AS VARCHAR(512)) AS Folder, f.ContainerNodeID AS ID, f.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM ";
            sql += "dbo.vSMS_Folders f ";
            sql += "JOIN dbo.FolderTypes ft ON f.ObjectType = ft.FolderTypeID ";
            // The numeric ID is written inside quotes and SQL Server converts it back for the
            // comparison.
            sql += "WHERE f.ContainerNodeID = '{0}' ";
            sql += "UNION ALL ";
            sql += "SELECT ";
            // The path is joined with a backslash, for example "Apps\Office".
            sql += "CAST(Parent.Folder+'\\'+Child.Name AS VARCHAR(512)) AS Folder, Child.ContainerNodeID AS ID, Child.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM dbo.vSMS_Folders Child ";
            sql += "JOIN dbo.FolderTypes ft ON Child.ObjectType = ft.FolderTypeID ";
            sql += "JOIN fldr AS Parent ";
            sql += "ON Child.ParentContainerNodeID = Parent.ID ";
            // Requiring the same ObjectType keeps the walk inside one folder type even where node
            // IDs are nested across types.
            sql += "AND Child.ObjectType = Parent.FolderTypeID ";
            sql += ") ";
            sql += "SELECT Parent.ID, Parent.ParentID, Parent.Folder, col.SiteID, col.CollectionID, col.CollectionName ";
            sql += "FROM Collections_G col ";
            sql += "JOIN FolderMembers AS members ON col.SiteID = members.InstanceKey ";
            sql += "JOIN fldr AS Parent ";
            sql += "ON members.ContainerNodeID = Parent.ID ";
            sql += "ORDER BY Parent.Folder ";

            sql = string.Format(sql, startingFolder);

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetFolderStructure(FolderType folderType)
        {
            string sql = "WITH fldr AS ( ";
            sql += "SELECT CAST(f.Name AS VARCHAR(512)) AS Folder, f.Name, f.ContainerNodeID AS ID, f.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM dbo.vSMS_Folders f JOIN dbo.FolderTypes ft ON f.ObjectType = ft.FolderTypeID ";
            sql += "WHERE f.ParentContainerNodeID = 0 UNION ALL ";
            // This join adds no separator, so "Apps" then "Office" gives "AppsOffice".
            sql += "SELECT CAST(Parent.Folder+''+Child.Name AS VARCHAR(512)) AS Folder, Child.Name, Child.ContainerNodeID AS ID, Child.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM dbo.vSMS_Folders Child JOIN dbo.FolderTypes ft ON Child.ObjectType = ft.FolderTypeID JOIN fldr AS Parent ON Child.ParentContainerNodeID = Parent.ID AND Child.ObjectType = Parent.FolderTypeID ) ";
            sql += "SELECT ID, ParentID, Name, Folder, FolderTypeID, FolderTypeName FROM fldr ";
            // The enum member's name is compared with FolderTypeName. Renaming an enum member
            // changes which folders match.
            sql += "WHERE FolderTypeName = '{0}' ORDER BY ParentID";

            sql = string.Format(sql, folderType.ToString());

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetFolderStructure(int objectType)
        {
            string sql = "WITH fldr AS (";
            sql += "SELECT f.Name, CAST(f.Name AS VARCHAR(512)) AS Folder, f.ContainerNodeID AS ID, f.ParentContainerNodeID AS ParentID, f.ObjectType ";
            sql += "FROM dbo.vSMS_Folders f WHERE f.ParentContainerNodeID = 0 UNION ALL ";
            sql += "SELECT Child.Name, CAST(Parent.Folder+''+Child.Name AS VARCHAR(512)) AS Folder, Child.ContainerNodeID AS ID, Child.ParentContainerNodeID AS ParentID, Child.ObjectType ";
            sql += "FROM dbo.vSMS_Folders Child JOIN fldr AS Parent ON Child.ParentContainerNodeID = Parent.ID AND Child.ObjectType = Parent.ObjectType) ";
            sql += "SELECT ID, ParentID, Name, Folder, ObjectType FROM fldr WHERE ObjectType={0}";

            sql = string.Format(sql, objectType.ToString());

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the folder structure starting with the parent folder supplied
        /// </summary>
        /// <param name="startingFolder">int of the FolderID</param>
        /// <param name="folderType">The FolderType. Mainly so you can get PackageFolders or CollectionFolders. For a list of all folder types, look in the ConfigMgr database, table FolderTypes</param>
        /// <returns>DataTable with FolderID, ParentID, FolderTypeID, FolderTypeName and FolderPath</returns>
        /// 
        public static DataTable GetFolderStructure(int startingFolder, FolderType folderType)
        {
            string sql = "WITH fldr AS ( ";
            sql += "SELECT CAST(f.Name AS VARCHAR(512)) AS Folder, f.Name, f.ContainerNodeID AS ID, f.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM dbo.vSMS_Folders f JOIN dbo.FolderTypes ft ON f.ObjectType = ft.FolderTypeID ";
            sql += "WHERE f.ContainerNodeID = {0} UNION ALL ";
            sql += "SELECT CAST(Parent.Folder+''+Child.Name AS VARCHAR(512)) AS Folder, Child.Name, Child.ContainerNodeID AS ID, Child.ParentContainerNodeID AS ParentID, ft.FolderTypeID, ft.FolderTypeName ";
            sql += "FROM dbo.vSMS_Folders Child JOIN dbo.FolderTypes ft ON Child.ObjectType = ft.FolderTypeID JOIN fldr AS Parent ON Child.ParentContainerNodeID = Parent.ID AND Child.ObjectType = Parent.FolderTypeID ) ";
            sql += "SELECT ID, ParentID, Name, Folder, FolderTypeID, FolderTypeName FROM fldr ";
            sql += "WHERE FolderTypeName = '{1}' ORDER BY ParentID";

            sql = string.Format(sql, startingFolder, folderType.ToString());

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the collections and subcolections
        /// starting with the parent collection ID
        /// </summary>
        /// <param name="collectionID"></param>
        /// <returns>DataTable with CollectionName, CollectionID and ParentCollectionID</returns>
        /// 
        public static DataTable GetSubCollectionsRecursive(string collectionID, int maxlevel, string collectionPath)
        {
            //Improved to support 2012+ (v_CM_RES_COLLECTIONS_FOLDERMAP replaced by FolderMembers table and related tables/views)
            maxlevel--;

            string sql = "SELECT col.CollectionID, col.Name, sub.parentCollectionID FROM v_Collection col WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect sub WITH (NOLOCK) ON sub.subCollectionID = col.CollectionID ";
            sql += "WHERE sub.parentCollectionID = @CollectionID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
            
            // The root and service-window IDs are looked up once per process and kept in static
            // fields. Later calls reuse the first result even if settings change.
            if (SColID.Equals(string.Empty))
            {
                SColID = GetCollectionID(Settings.RootSearchCollection, "COLLROOT");
            }

            if (SWColID.Equals(string.Empty))
            {
                SWColID = GetCollectionID(Settings.ServiceWindowCollection, "COLLROOT");
            }

            // The new columns are added before Clone, so the accumulator table built from the
            // clone has the same schema and Merge can line the rows up.
            dt.Columns.Add(new System.Data.DataColumn("CollectionPath"));
            dt.Columns.Add(new System.Data.DataColumn("CurrentCollectionID"));
            dt.AcceptChanges();
            DataTable subCollectionsRecursiveByPath = dt.Clone();
            DataTable subCollectionsRecursiveByPathUnion = null;

            foreach (DataRow drCols in dt.Rows)
            {
                // parentCollectionID is overwritten with the caller's path. For path "A" and child
                // "B", parentCollectionID becomes "A" and CollectionPath becomes "A-B".
                drCols["parentCollectionID"] = collectionPath;
                drCols["CollectionPath"] = collectionPath + "-" + drCols["CollectionID"].ToString();
                drCols["CurrentCollectionID"] = drCols["CollectionID"].ToString();
            }
            foreach (DataRow dr in dt.Rows)
            {
                string currentCL = dr["CollectionID"].ToString();
                if (maxlevel > 0)
                {
                    // The service-window collection is listed but its children are never descended
                    // into.
                    if (currentCL != SWColID)
                    {
                        subCollectionsRecursiveByPathUnion = GetSubCollectionsRecursive(currentCL, maxlevel, dr["CollectionPath"].ToString());
                        subCollectionsRecursiveByPathUnion.AcceptChanges();
                        subCollectionsRecursiveByPath.Merge(subCollectionsRecursiveByPathUnion);
                        subCollectionsRecursiveByPath.AcceptChanges();
                    }
                }
            }
            // The table has no primary key, so Merge appends the descendants after the direct
            // children instead of matching rows.
            dt.Merge(subCollectionsRecursiveByPath);
            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Gets a datatable containing the collections and subcolections
        /// starting with the parent collection ID
        /// </summary>
        /// <param name="collectionID"></param>
        /// <returns>DataTable with CollectionName, CollectionID and ParentCollectionID</returns>
        /// 
        public static DataTable GetSubCollectionsRecursiveAsPath(string collectionID, int maxlevel)
        {
            //Improved to support 2012+ (v_CM_RES_COLLECTIONS_FOLDERMAP replaced by FolderMembers table and related tables/views)
            maxlevel--;

            string sql = "SELECT col.CollectionID, col.Name, sub.parentCollectionID FROM v_Collection col WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect sub  WITH (NOLOCK) ON sub.subCollectionID = col.CollectionID ";
            sql += "WHERE sub.parentCollectionID = @CollectionID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
            DataTable subCollectionsRecursiveByPath = dt.Clone();

            foreach (DataRow dr in dt.Rows)
            {
                string currentCL = dr["CollectionID"].ToString();
                string currentCLname = dr["Name"].ToString();
                string parentCollectionID = dr["parentCollectionID"].ToString();

                if (maxlevel > 0)
                {
                    DataTable subCollectionsRecursiveByPathUnion = GetSubCollectionsRecursiveAsPath(currentCL, maxlevel);
                    foreach (DataRow drCols in subCollectionsRecursiveByPathUnion.Rows)
                    {
                    }
                    subCollectionsRecursiveByPath.Merge(subCollectionsRecursiveByPathUnion);
                }
            }

            dt.Merge(subCollectionsRecursiveByPath);
            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Gets collection name for a parent of the specified collection
        /// </summary>
        /// <param name="collectionID">SiteID of subcollection</param>
        /// <returns>string of collection name : Sales</returns>
        /// 
        public static string GetParentCollectionName(string collectionID)
        {
            // The inner query must return at most one parent. A collection with two parents makes
            // SQL Server raise an error.
            string sql = "SELECT Name FROM v_Collection WITH (NOLOCK) WHERE CollectionID = (SELECT parentCollectionID FROM v_CollectToSubCollect WHERE subCollectionID = @CollectionID)";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets active directory group details for a specified collection ID
        /// </summary>
        /// <param name="RessourceID"></param>
        /// <returns>DataTable with the collection comment, i.e. AD1\SalesPersons</returns>
        /// 
        public static DataTable GetCollectionADGroupsByID(string RessourceID)
        {
            string sql = "SELECT Comment FROM v_Collection WITH (NOLOCK) ";
            sql += "WHERE CollectionID = @CollectionID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", RessourceID));
        }

        /// <summary>
        /// Gets a datatable containing collections matching the filter provided
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>DataTable with: CollectionID, Name</returns>
        /// 
        public static DataTable GetCollectionsByFilter(string filter)
        {
            string sql = "SELECT CollectionID, Name FROM v_Collection WITH (NOLOCK) ";
            sql += "WHERE name LIKE @Filter";

            // The filter is used as a LIKE pattern as given, so the caller supplies any wildcards.
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@Filter", filter));
        }

        /// <summary>
        /// Gets a datatable containing the member count of a collection that does not include obsolete machines
        /// </summary>
        /// <param name="collectionID">Collection ID to get member count from</param>
        /// <returns>DataTable with: CollectionName, MemberCount </returns>
        /// 
        public static DataTable GetCollectionMemberCount(string collectionID)
        {
            // The member count is assigned plus unassigned members.
            string sql = "select c.CollectionName, cmc.AssignedCount + cmc.UnassignedCount as MemberCount ";
            sql += "from CollectionMemberCounts cmc ";
            sql += "inner join Collections c on cmc.CollectionID = c.CollectionID ";
            sql += "where c.SiteID = @CollectionID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
        }

        public static DataTable GetCollectionsMemberCountByFolderID(int folderID, int objectType)
        {
            string sql = "select c.CollectionName, c.CollectionID, c.SiteID, cmc.AssignedCount + cmc.UnassignedCount as MemberCount ";
            sql += "from CollectionMemberCounts cmc ";
            sql += "inner join Collections c on cmc.CollectionID = c.CollectionID ";
            sql += "where c.SiteID IN ";
            sql += "(SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = (SELECT ContainerNodeID FROM Folders WHERE[ContainerNodeID] = " + folderID + "" +
                "  AND ObjectType = " + objectType + "))";

            sql = string.Format(sql, folderID, objectType);

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetAssignedPackageCollectionsByPackageID(string packageID)
        {
            string sql = "select pkg.name as PackageName, pkg.PackageID, col.name as CollectionName, col.CollectionID, adv.OfferName from ";
            sql += "vSMS_Advertisement adv ";
            sql += "inner join v_Collection col on col.CollectionID = adv.CollectionID ";
            sql += "inner join v_Package pkg on pkg.PackageID = adv.PkgID ";
            sql += "where pkg.PackageID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        public static DataTable GetCollectionsWithOSDTS()
        {
            string sql = "select tspkg.name as PackageName, tspkg.PackageID, col.name as CollectionName, col.CollID, col.CollectionID, adv.OfferName, adv.OfferTypeID from ";
            sql += "vSMS_Advertisement adv ";
            sql += "inner join v_Collection col on col.CollectionID = adv.CollectionID ";
            sql += "inner join v_TaskSequencePackage tspkg on tspkg.PackageID = adv.PkgID ";
            sql += "where tspkg.PackageType = 4 AND tspkg.TS_Type = 2";

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetTaskSequenceOSImage(string packageID)
        {
            // 1030 selects the locale of the listed text. ObjectTypeID 18 is the image package
            // type, as in FolderType.SMS_ImagePackage.
            string sql = "select * from fn_ListTaskSequencePackageReferences(1030) where TSPackageID = @PackageID AND ObjectTypeID = 18";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        public static DataTable GetAssignedApplicationCollectionsByPackageID(string packageID)
        {
            //This query is not optimized for 2012+, since we do not support upgrading a 2012+ site to 2012 R2. So even in the 2012+ codebase
            //we do not need to worry about the feautures that 2012 R2 offers, including Supersedence for applications, but without
            //a content the applications will not show up in the Applications tab.

            string sql = "select assign.ApplicationName, assign.CollectionName, assign.CollectionID, assign.AssignmentName, IIF(assign.AssignmentAction = 2, 'Install','Uninstall') as OfferName ";
            sql += "from v_ApplicationAssignment assign ";
            sql += "inner join v_AssignmentTargetedCIs assignTarget on assignTarget.AssignmentID = assign.AssignmentID ";
            sql += "inner  join CIContentPackage content on content.CI_ID = assignTarget.CI_ID ";
            sql += "where content.PkgID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        public static DataTable GetAssignedPackageResourcesByPackageID(string packageID)
        {
            string sql = "select res.Name0 as Name, res.ResourceID, res.ResourceType, pkg.name as PackageName, pkg.PackageID, colMem.CollectionID, adv.OfferName from ";
            sql += "vSMS_Advertisement adv ";
            sql += "inner join v_FullCollectionMembership colMem on colMem.CollectionID = adv.CollectionID ";
            sql += "inner join v_R_System res on res.ResourceID = colMem.ResourceID ";
            sql += "inner join v_Package pkg on pkg.PackageID = adv.PkgID ";
            sql += "where pkg.PackageID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        public static DataTable GetAssignedApplicationResourcesByPackageID(string packageID)
        {
            //This query is not optimized for 2012+, since we do not support upgrading a 2012+ site to 2012 R2. So even in the 2012+ codebase
            //we do not need to worry about the feautures that 2012 R2 offers, including Supersedence for applications, but without
            //a content the applications will not show up in the Applications tab.

            string sql = "select res.Name0 as Name, res.ResourceID, res.ResourceType, assign.ApplicationName, content.PkgID as PackageID, colMem.CollectionID, assign.AssignmentName, IIF(assign.AssignmentAction = 2, 'Install','Uninstall') as OfferName ";
            sql += "from v_ApplicationAssignment assign ";
            sql += "inner join v_FullCollectionMembership colMem on colMem.CollectionID = assign.CollectionID ";
            sql += "inner join v_R_System res on res.ResourceID = colMem.ResourceID ";
            sql += "inner join v_AssignmentTargetedCIs assignTarget on assignTarget.AssignmentID = assign.AssignmentID ";
            sql += "inner join CIContentPackage content on content.CI_ID = assignTarget.CI_ID ";
            sql += "where content.PkgID = @PackageID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        /// <summary>
        /// Gets a datatable containing the collections in a specified folder
        /// </summary>
        /// <param name="folderName">Name of folder to search</param>
        /// <param name="objectType">Type of collection, i.e. User 5001, Device 5000</param>
        /// <returns>DataTable with: CollectionID, CollectionName</returns>
        /// 
        public static DataTable GetCollectionsByFolder(string folderName, int objectType)
        {
            // The inner "=" needs exactly one folder. Two folders of that name and type make SQL
            // Server raise an error.
            string sql = "SELECT CollectionID, CollectionName FROM v_Collections WITH (NOLOCK) WHERE SiteID IN (SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = (SELECT ContainerNodeID FROM Folders WHERE Name = @FolderName AND ObjectType = " + objectType + "))";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@FolderName", folderName));
        }

        /// <summary>
        /// Gets a datatable containing the collections in a specified folder
        /// </summary>
        /// <param name="folderID">ID of folder to search</param>
        /// <returns>DataTable with: CollectionID, Name, CollectionType</returns>
        /// 
        public static DataTable GetCollectionsByFolderID(int folderID)
        {
            string sql = "SELECT CollectionID, Name, CollectionType FROM v_Collection WITH (NOLOCK) WHERE CollectionID IN (SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = (SELECT ContainerNodeID FROM Folders WHERE [ContainerNodeID] = " + folderID + "))";
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetCollectionsByFolderID(int folderID, int objectType)
        {
            string sql = "SELECT CollectionID, Name, CollectionType FROM v_Collection WITH (NOLOCK) WHERE CollectionID IN (SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = (SELECT ContainerNodeID FROM Folders WHERE [ContainerNodeID] = " + folderID + " AND ObjectType = " + objectType + "))";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the collections that are directly in the root of the collection inventory, i.e not in a folder
        /// </summary>
        /// <param name="collectionType">1=User, 2=Device</param>
        /// <returns>DataTable with: CollectionID, Name, CollectionType</returns>
        /// 
        public static DataTable GetRootCollections(int collectionType)
        {
            //Under 2012+ this will only return the "Folder Objects". Which is all that we need at this time.
            string sql = "SELECT CollectionID, Name, CollectionType FROM v_Collection WITH (NOLOCK) WHERE CollectionType = " + collectionType.ToString() + " AND CollectionID NOT IN (SELECT InstanceKey FROM FolderMembers) ";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing the collectionmembership count of collections that are in the root of the collection inventory
        /// </summary>
        /// <param name="collectionType">1=User, 2=Device</param>
        /// <returns>DataTable with: CollectionName, CollectionID, SiteID, MemberCount</returns>
        /// 
        public static DataTable GetRootCollectionMemberCount(int collectionType)
        {
            //Under 2012+ this will only return the "Folder Objects". Which is all that we need at this time.

            string sql = "select c.CollectionName, c.CollectionID, c.SiteID, cmc.AssignedCount + cmc.UnassignedCount as MemberCount ";
            sql += "from CollectionMemberCounts cmc ";
            sql += "inner join Collections c on cmc.CollectionID = c.CollectionID ";
            sql += "where c.CollectionType = {0} AND c.SiteID NOT IN ";
            sql += "(SELECT InstanceKey " +
                "FROM FolderMembers)";

            sql = string.Format(sql, collectionType);

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetCollectionParentFolder(string collectionID)
        {
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID FROM Folders WHERE ContainerNodeID IN (SELECT ContainerNodeID FROM FolderMembers WHERE InstanceKey = @CollectionID AND ObjectType = 2)";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
        }

        public static DataTable GetParentFolder(int folderID, int objectType)
        {
            string sql = "SELECT ContainerNodeID, Name, ParentContainerNodeID "
                + " FROM Folders WHERE ContainerNodeID IN (SELECT ParentContainerNodeID FROM Folders WHERE ContainerNodeID = "
                + folderID + " AND ObjectType = " + objectType + ")";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a datatable containing a list of all resourceID's matching the search parameter
        /// </summary>
        /// <param name="computerName">Name of the machine to search for</param>
        /// <returns>DataTable with: ResourceID, Name0, Operating_System_Name_and0</returns>
        /// 
        public static DataTable GetComputersByName(string computerName, bool includeServers)
        {
            string sql = "SELECT ResourceID, Name0, Operating_System_Name_and0 FROM v_R_System WITH (NOLOCK) ";
            sql += "WHERE Name0 like '%' + @ComputerName + '%' AND Client_Type0 = 1 ";
            // Both branches drop obsolete clients. Without servers, rows with a NULL OS name are
            // kept.
            if (includeServers) sql += "AND Obsolete0 = 0 "; else sql += "AND Obsolete0 = 0 AND (Operating_System_Name_and0 NOT like '%server%' OR Operating_System_Name_and0 IS NULL) ";
            sql += "ORDER BY Name0 ASC";

            // A * in the input becomes %, so "LAP*" matches like "LAP%". A null name throws before
            // any query runs.
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName.Replace("*", "%")));
        }

        /// <summary>
        /// Gets a Computername based on ResourceID. Useful when the ResourceID is already known
        /// </summary>
        /// <param name="resourceId">ResourceID of the computer</param>
        /// <returns>String with computername</returns>
        /// 
        public static string GetComputerNameByID(int resourceId)
        {
            string sql = string.Format("SELECT Name0 As Name " +
                "FROM v_R_System WITH (NOLOCK) " +
                "WHERE ResourceID = '{0}' " +
                "AND Obsolete0 = 0", resourceId.ToString());

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            if (dt.Rows.Count > 0)
                return (string)dt.Rows[0]["Name"];
            else
                return "";
        }

        /// <summary>
        /// Gets a Username based on ResourceID. Useful when the ResourceID is already known
        /// </summary>
        /// <param name="resourceId">ResourceID of the user</param>
        /// <returns>String with username</returns>
        /// 
        public static string GetUserNameByID(int resourceId)
        {
            string sql = string.Format("SELECT Name0 As Name " +
                "FROM v_R_User WITH (NOLOCK) " +
                "WHERE ResourceID = '{0}'", resourceId.ToString());

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            if (dt.Rows.Count > 0)
                return (string)dt.Rows[0]["Name"];
            else
                return "";
        }

        /// <summary>
        /// Gets a Computername based on ResourceID. Useful when the ResourceID is already known
        /// </summary>
        /// <param name="resourceId">ResourceID of the computer</param>
        /// <returns>String with computername</returns>
        /// 
        public static string GetComputerNameByID(int resourceId, bool includeObsolete)
        {
            string sql = string.Format("SELECT Name0 As Name " +
                "FROM v_R_System WITH (NOLOCK) " +
                "WHERE ResourceID = '{0}'", resourceId.ToString());

            if (!includeObsolete)
                sql += " AND Obsolete0 = 0";

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            if (dt.Rows.Count > 0)
                return (string)dt.Rows[0]["Name"];
            else
                return "";
        }

        /// <summary>
        /// Gets the computername from SQL where it's Obsolete0 = false. In Portal DB it's true, as configured by different migration tasks. Only triggered once ClientMigration is run
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public static string GetActiveAndRegisteredComputerNameByID(int resourceId)
        {
            string sql = string.Format("SELECT TOP 1 Name0 As Name " +
                "FROM v_R_System WITH (NOLOCK) " +
                "WHERE ResourceID = '{0}'", resourceId.ToString());

            // A NULL Obsolete0 counts as active here. TOP 1 limits the result to a single row.
            sql += " AND (Obsolete0 = 0 OR Obsolete0 IS NULL)";

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            if (dt.Rows.Count > 0)
                return (string)dt.Rows[0]["Name"];
            else
                return "";
        }

        /// <summary>
        /// Gets a resource id based on computername. Useful when the computername is already known
        /// </summary>
        /// <param name="computerName">Name of the computer</param>
        /// <returns>int of the resourceid</returns>
        /// 
        public static int GetComputerIDByName(string computerName)
        {
            // Only non-obsolete rows are read. When several match, the first one returned is used.
            string sql = "SELECT ResourceID FROM v_R_System WITH (NOLOCK) WHERE Name0 = @ComputerName AND Obsolete0 = 0";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["ResourceID"].ToString());
            }
            else
            {
                // This branch runs only when no row matched, so the logged count is 0.
                Logging.AddNew(LogType.Computer, "Error while getting resource ID by name. There are multiple results: " + dt.Rows.Count + " results.",
                    LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Gets a resource id based on computername. Useful when the computername is already known
        /// </summary>
        /// <param name="computerName">Name of the computer</param>
        /// <returns>List of resourceids</returns>
        /// 
        public static List<int> GetMultipleComputerIDByName(string computerName)
        {
            string sql = "SELECT ResourceID FROM v_R_System WITH (NOLOCK) WHERE Name0 = @ComputerName";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
            List<int> resourceIDs = new List<int>();
            if (dt.Rows.Count == 1)
            {
                int resourceid = int.Parse(dt.Rows[0]["ResourceID"].ToString());
                resourceIDs.Add(resourceid);
                return resourceIDs;
            }
            else
            {
                Logging.AddNew(LogType.Computer, "There are multiple results: " + dt.Rows.Count + " results. Returning them all.", LogLevel.Information);
                
                foreach (DataRow r in dt.Rows)
                {
                    Logging.AddNew(LogType.Computer, "Found resource ID: " + r["ResourceID"].ToString(), LogLevel.Debug);
                    resourceIDs.Add(int.Parse(r["ResourceID"].ToString()));
                }
                    
                return resourceIDs;
            }
        }

        /// <summary>
        /// Gets a resource id based on computername. Useful when the computername is already known
        /// </summary>
        /// <param name="computerName">Name of the computer</param>
        /// <returns>int of the resourceid</returns>
        /// 
        public static int GetComputerIDByName(string computerName, bool includeObsolete)
        {
            string sql = "SELECT ResourceID FROM v_R_System WITH (NOLOCK) WHERE Name0 = @ComputerName";

            if (!includeObsolete)
                sql += " AND Obsolete0 = 0";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
            if (dt.Rows.Count > 0)
                return int.Parse(dt.Rows[0]["ResourceID"].ToString());
            else
                return 0;
        }

        public static int GetInactiveComputerIDByName(string computerName)
        {
            string sql = "SELECT ResourceID FROM v_R_System WITH (NOLOCK) WHERE Name0 = @ComputerName";

            // Only rows whose Obsolete0 is NULL count as inactive here.
            sql += " AND Obsolete0 IS NULL";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
            if (dt.Rows.Count > 0)
                return int.Parse(dt.Rows[0]["ResourceID"].ToString());
            else
                return 0;
        }

        public static uint GetComputerIDByMACAddress(string mACAddress)
        {
            //Improved to support network adapters in 2012+ v_RA_System_MACAddresses
            string sql = "";
            sql = "SELECT TOP 1 SYS.ResourceID FROM v_R_System AS SYS WITH (NOLOCK)";
            sql += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
            // ISNULL counts a NULL Obsolete0 as active. The OnlyActive variant below drops such
            // rows.
            sql += " WHERE ISNULL(SYS.Obsolete0, 0) = 0 AND MAC_Addresses0 = @MACAddress";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@MACAddress", mACAddress));
            if (dt.Rows.Count > 0)
                return uint.Parse(dt.Rows[0]["ResourceID"].ToString());
            else
                return 0;
        }

        public static uint GetComputerIDByMACAddressOnlyActive(string mACAddress)
        {
            //Improved to support network adapters in 2012+ v_RA_System_MACAddresses
            string sql = "";
            sql = "SELECT TOP 1 SYS.ResourceID FROM v_R_System AS SYS WITH (NOLOCK)";
            sql += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
            // A NULL Obsolete0 fails "= 0", so those machines are skipped.
            sql += " WHERE Obsolete0 = 0 AND MAC_Addresses0 = @MACAddress";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@MACAddress", mACAddress));
            if (dt.Rows.Count > 0)
                return uint.Parse(dt.Rows[0]["ResourceID"].ToString());
            else
                return 0;
        }

        public static string GetComputerNameByMACAddress(string mACAddress)
        {
            //Improved to support network adapters in 2012+ v_RA_System_MACAddresses
            string sql = "";
            sql = "SELECT TOP 1 SYS.Name0 FROM v_R_System AS SYS WITH (NOLOCK)";
            sql += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
            sql += " WHERE Obsolete0 = 0 AND MAC_Addresses0 = @MACAddress";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@MACAddress", mACAddress));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name0"].ToString();
            else
                return "";
        }

        public static string GetComputerNameBySMBios(string uuid)
        {
            string sql = "";
            sql = "SELECT TOP 1 SYS.Name0 FROM SYSTEM_DISC AS SYS WITH (NOLOCK)";
            sql += " WHERE Obsolete0 = 0 AND SMBIOS_GUID0 = @SMBiosGuid";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@SMBiosGuid", uuid));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name0"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the names of all computers that have the specified MAC address.
        /// </summary>
        /// <param name="mACAddress"></param>
        /// <returns></returns>
        public static IList<string> GetComputerNamesByMACAddress(string mACAddress)
        {
            //Improved to support network adapters in 2012+ v_RA_System_MACAddresses
            List<string> computerNames = new List<string>();
            string sql = "";
            sql = "SELECT SYS.Name0 FROM v_R_System AS SYS WITH (NOLOCK)";
            sql += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
            // The MAC filter sits in the join condition, which acts like WHERE for an inner join.
            // Obsolete machines are included.
            sql += " AND MAC_Addresses0 = @MACAddress";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@MACAddress", mACAddress));

            foreach (DataRow r in dt.Rows)
            {
                computerNames.Add(r["Name0"].ToString());
            }
            return computerNames;
        }

        public static string GetComputerNameByName(string name, bool includeAllObsoleteStates)
        {
            string sql = "";
            sql = "SELECT TOP 1 Name0 FROM System_Disc WITH (NOLOCK)";
            // The strict branch needs Obsolete0 and Decommissioned0 both 0. The other branch
            // ignores Obsolete0 and also accepts a NULL Decommissioned0.
            if (!includeAllObsoleteStates)
            {
                sql += " WHERE Obsolete0 = 0 AND Name0 = @Name";
                sql += " AND Decommissioned0 = 0";
            }
            else
            {
                sql += " WHERE Name0 = @Name";
                sql += " AND (Decommissioned0 = 0 OR Decommissioned0 IS NULL)";
            }

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@Name", name));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name0"].ToString();
            else
                return "";
        }

        public static string GetInactiveComputerNameByName(string name)
        {
            string sql = "";
            sql = "SELECT TOP 1 Name0 FROM System_Disc WITH (NOLOCK)";

            sql += " WHERE Obsolete0 IS NULL AND Name0 = @Name";
            sql += " AND Decommissioned0 = 0";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@Name", name));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name0"].ToString();
            else
                return "";
        }



        /// <summary>
        /// Gets a datatable containing a list of all resourceID's matching the search parameter
        /// </summary>
        /// <param name="userName">Name of the user to search for</param>
        /// <returns>DataTable with: ResourceID, Name0</returns>
        /// 
        public static DataTable GetUsersByName(string userName)
        {
            string sql = "SELECT ResourceID, Name0 FROM v_R_User WITH (NOLOCK) ";
            sql += "WHERE Name0 like '%' + @UserName + '%' ";
            sql += "ORDER BY Name0 ASC";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@UserName", userName.Replace("*", "%")));
        }

        public static DataTable GetAllUsers()
        {
            //List/filter by domains? Weird domains show up ("root\mobileadmin" and "root\cimv2") which are a mess and it creates domains that makes no sense
            //I have previously filtered this, such as Where legacy_datasource = 'MDMCMG' to show only MDM users and onprem users
            var sql = "SELECT * FROM User_DISC WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetAllComputers()
        {
            // On 2012 and later, rows with an EAS_DeviceID are left out. The empty string adds
            // nothing to the query on older versions.
            string extraSQL = GlobalSettings.IsConfigMgr2012Plus() ? "AND EAS_DeviceID IS NULL" : "";

            // formattedRowversion turns the binary rowversion into a sortable BIGINT.
            // MAC_Addresses joins every address with a trailing separator, for example "AA;BB;".
            // The OUTER APPLY keeps only the newest health result per machine. Only DiscArchKey 5
            // rows that are not decommissioned are returned.
            string sql = $@"SELECT SYS.*, CAST(SYS.rowversion AS BIGINT) AS formattedRowversion, OS.Caption0 AS OperatingSystem, CLI.SMS_Assigned_Sites0 AS SiteCode, MAC.MAC_Addresses, H.HealthCheckDescription AS ClientHealthy, CS.LastDDR AS LastDiscoveryUpdate, CS.LastPolicyRequest AS LastPolicyUpdate
                              FROM System_DISC SYS 
                              LEFT OUTER JOIN v_GS_OPERATING_SYSTEM OS ON SYS.ItemKey = OS.ResourceId
                              LEFT OUTER JOIN v_RA_System_SMSAssignedSites CLI ON SYS.ItemKey = CLI.ResourceID 
                              LEFT OUTER JOIN (
                                SELECT p1.ResourceID, (
                                  SELECT ISNULL(MAC_Addresses0 + ';', '') 
                                  FROM dbo.v_RA_System_MACAddresses p2 
                                  WHERE p2.ResourceID = p1.ResourceID 
                                  ORDER BY MAC_Addresses0 
                                  FOR XML PATH('')
                                ) AS MAC_Addresses 
                                FROM dbo.v_RA_System_MACAddresses p1 
                                GROUP BY ResourceID
                              ) AS MAC ON MAC.ResourceID = CLI.ResourceID 
                              -- Client Health State. OUTER APPLY required because more than one result may come back
                              OUTER APPLY
                              (
                                SELECT TOP 1 HCI.HealthCheckDescription FROM dbo.CH_EvalResults ER
                                LEFT JOIN CH_HealthCheckInfo HCI ON HCI.HealthCheckID = ER.HealthCheckID
                                WHERE MachineID = SYS.ItemKey
                                ORDER BY ER.EvalTime DESC
                              ) AS H
                              -- Last Discovery Update AND Last Policy Update
                              LEFT OUTER JOIN CH_ClientSummary CS ON CS.MachineID = SYS.ItemKey
                              WHERE SYS.DiscArchKey = 5 
                              AND (SYS.Decommissioned0 IS NULL OR SYS.Decommissioned0 = 0)
                              AND (SYS.Client_Type0 IS NULL OR SYS.Client_Type0 = 1)
                              {extraSQL}";

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        //These functions are needed to be done like this because the new RBAC capabilities of 2012 SCCM
        public static DataTable GetAllAllowedComputers(IList<int> adminIDs)
        {
            // The IDs are joined into one quoted list, so [3, 7] becomes fn_rbac_R_System('3,7').
            // An empty list passes ''.
            string sql = "select * from dbo.fn_rbac_R_System('{0}')";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        public static DataTable GetAllAllowedUsers(IList<int> adminIDs)
        {
            string sql = "select * from dbo.fn_rbac_R_User('{0}')";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        public static DataTable GetAllAllowedSoftware(IList<int> adminIDs)
        {
            string sql = "select * from dbo.fn_rbac_Package('{0}')";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        public static DataTable GetAllAllowedCollections(IList<int> adminIDs)
        {
            string sql = "select * from dbo.fn_rbac_Collections('{0}')";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        public static DataTable GetAllAllowedBootImagePackages(IList<int> adminIDs)
        {
            string sql = "select * from dbo.fn_rbac_BootImagePackage('{0}')";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        public static DataTable GetAllAllowedOSImagePackages(IList<int> adminIDs)
        {
            string sql = "select * from dbo.fn_rbac_Package('{0}') where PackageID IN (SELECT PackageID FROM v_ImagePackage)";

            sql = string.Format(sql, string.Join(",", adminIDs));

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }




        /// <summary>
        /// Gets a datatable containing a list of all resource ID, name, domain and site code
        /// </summary>
        /// <returns>DataTable with all resources</returns>
        /// 
        public static DataTable GetAllComputersEx(bool includeObsolete)
        {
            string sql = "";

            if (GlobalSettings.IsConfigMgr2012Plus())
                sql += "SELECT DISTINCT Name, MachineID AS resourceID, Domain, Sitecode, CAST(rowversion AS BIGINT) AS rowversion FROM CollectionMembers WITH (NOLOCK) ";
            else
                sql += "SELECT DISTINCT Name, MachineID AS resourceID, Domain, Sitecode, IsObsolete, CAST(rowversion AS BIGINT) AS rowversion FROM CollectionMembers WITH (NOLOCK) ";

            // Only members of SMS00001 with architecture 5 and an SMSID are returned.
            sql += "WHERE SiteID = 'SMS00001' ";
            sql += "AND ArchitectureKey = 5 ";
            sql += "AND SMSID IS NOT NULL ";



            // IsObsolete is selected only before 2012, so the filter is applied only there.
            if (!includeObsolete && !GlobalSettings.IsConfigMgr2012Plus())
                sql += "AND IsObsolete = 0";

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        /// <summary>
        /// Gets a datatable containing all discovered devices that are not computers
        /// </summary>
        /// <returns>DataTable with all resources</returns>
        /// 
        public static DataTable GetAllDevices()
        {
            string sql = "";
            sql += "SELECT SYS.*, CAST(SYS.rowversion AS BIGINT) AS formattedRowversion ";
            sql += "FROM System_DISC SYS ";
            sql += "WHERE SYS.DiscArchKey <> 5 ";

            DataTable dt = new DataTable();

            dt = SqlHelper.ExecuteDataTable(sql);

            return dt;
        }

        /// <summary>
        /// Gets a datatable containing a list of all resource ID's from the specified collections
        /// </summary>
        /// <param name="collectionIDs">CollectionIDs</param>
        /// <returns>DataTable with resourceID's</returns>
        /// 
        /// 
        public static DataTable GetResourcesFromCollections(string[] collectionIDs)
        {
            string sql = "";
            List<SqlParameter> parameters = new List<SqlParameter>();
            //Hugely optimized with a union query!
            foreach (string s in collectionIDs)
            {
                string temp;
                // UNION rather than UNION ALL removes resources that appear in more than one
                // collection. Each ID gets its own parameter, named @CollectionID0, @CollectionID1
                // and so on.
                if (sql != "")
                    temp = "\nUNION\n";
                else
                    temp = "";

                temp += "SELECT DISTINCT ResourceID, ResourceType, Name, Domain, SMSID FROM v_FullCollectionMembership WITH (NOLOCK) ";
                temp += "WHERE CollectionID = {0}";
                string parameterName = "@CollectionID" + parameters.Count;
                temp = string.Format(temp, parameterName);
                parameters.Add(CreateParameter(parameterName, s));
                sql += temp;
            }

            DataTable dt = new DataTable();
            // An empty array runs no query and returns a DataTable with no columns.
            if (sql != string.Empty)
            {
                dt = SqlHelper.ExecuteDataTable(sql, parameters.ToArray());
            }

            return dt;
        }

        /// <summary>
        /// Gets a datatable containing a list of all resource ID's from a specific collection and matching the search parameter.
        /// This is mostly used to search for computers when deploying software to find oen or more specific computers
        /// </summary>
        /// <param name="collectionID">CollectionID to search</param>
        /// <param name="resourceName">The name of the resource to search for. I.e LAP0123901, or it could be just LAP*</param>
        /// <param name="resourceType">The ResourceType, i.e. "System" or "User"</param>
        /// <returns>DataTable with: ResourceID, Name0, Operating_System_Name_and0</returns>
        /// 
        public static DataTable GetResourceFromCollection(string collectionID, string resourceName, string resourceType, bool includeServers)
        {
            // The resource type is reduced to a bare identifier before it becomes part of the view
            // name: "System" gives v_R_System and "User" gives v_R_User.
            string sql = "SELECT Distinct sys.ResourceID, sys.Name0, sys.Operating_System_Name_and0 FROM v_R_" + SafeIdentifier(resourceType) + " sys WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID ";
            sql += "AND sys.ResourceType = col.ResourceType ";
            sql += "AND col.CollectionID = @CollectionID ";
            sql += "AND sys.Name0 like '%' + @ResourceName + '%' ";
            sql += "AND col.IsObsolete = 0 ";
            sql += "AND col.ClientType = 1 ";
            if (!includeServers)
                sql += "AND (sys.Operating_System_Name_and0 NOT like '%server%' OR sys.Operating_System_Name_and0 IS NULL)";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID), CreateParameter("@ResourceName", resourceName.Replace("*", "%")));
        }

        /// <summary>
        /// Gets a datatable containing a list of all resource ID's from a specific collection and matching the search parameter.
        /// This is mostly used to search for users when deploying software to find oen or more specific users
        /// </summary>
        /// <param name="collectionID">CollectionID to search</param>
        /// <param name="resourceName">The name of the resource to search for. It may contain * as wildcard</param>
        /// <param name="resourceType">The ResourceType, i.e. "System" or "User"</param>
        /// <returns>DataTable with: ResourceID, Name0</returns>
        /// 
        public static DataTable GetUsersFromCollection(string collectionID, string resourceName, string resourceType)
        {
            // The same identifier filter applies here. This query selects no OS column, so it also
            // works for v_R_User.
            string sql = "SELECT Distinct sys.ResourceID, sys.Name0 FROM v_R_" + SafeIdentifier(resourceType) + " sys WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID ";
            sql += "AND sys.ResourceType = col.ResourceType ";
            sql += "AND col.CollectionID = @CollectionID ";
            sql += "AND sys.Name0 like '%' + @ResourceName + '%' ";
            sql += "AND col.IsObsolete = 0 ";
            sql += "AND col.ClientType = 1 ";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID), CreateParameter("@ResourceName", resourceName.Replace("*", "%")));
        }

        /// <summary>
        /// Gets a datatable containing a list of all resource ID's from a specific collection
        /// </summary>
        /// <param name="collectionID">CollectionID to search</param>
        /// <returns>DataTable with resourceID's</returns>
        /// 
        /// 
        public static DataTable GetResourcesFromCollection(string collectionID)
        {
            string sql = "SELECT Distinct sys.ResourceID, sys.Name0, sys.Operating_System_Name_and0 FROM v_R_System sys WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID ";
            sql += "AND col.CollectionID = @CollectionID ";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));
        }

        /// <summary>
        /// Gets the advertisement ID for the advertisement name supplied
        /// </summary>
        /// <param name="advertisementName">Name of the advertisement to search. This should be the full name including version and language</param>
        /// <returns>String containing the advertisement ID</returns>
        /// 
        public static string GetAdvertisementID(string advertisementName)
        {
            string sql = "SELECT AdvertisementID FROM v_Advertisement WITH (NOLOCK) WHERE AdvertisementName = @AdvertisementName";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@AdvertisementName", advertisementName));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["AdvertisementID"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets all collection IDs
        /// </summary>
        /// <returns>DataTable with: CollectionID, Name, CollectionType, CollID </returns>
        /// 
        public static DataTable GetCollections()
        {
            string sql = string.Format("SELECT CollectionID, Name, CollectionType, CollID " +
                "FROM v_Collection WITH (NOLOCK) " +
                "ORDER BY Name");
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets all Collections
        /// </summary>
        /// <returns>DataTable with: everything</returns>
        /// 
        public static DataTable GetAllCollections()
        {
            string sql = string.Format("SELECT * " +
                "FROM Collections WITH (NOLOCK)");
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the Limiting Collection for a specific collection
        /// </summary>
        /// <returns>String with Collection ID</returns>
        /// 
        public static string GetLimitingCollection(string collectionID)
        {
            string sql = "SELECT LimitToCollectionID " +
                "FROM Collections WITH (NOLOCK) " +
                "WHERE SiteID = @CollectionID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionID));

            if (dt.Rows.Count > 0)
                return dt.Rows[0]["LimitToCollectionID"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets Built-In Collections
        /// </summary>
        /// <returns>DataTable with: CollectionID, CollectionName, CollectionType, SiteID</returns>
        /// 
        public static DataTable GetBuiltInCollections()
        {
            string sql = string.Format("SELECT CollectionID, CollectionName, CollectionType, SiteID " +
                "FROM v_Collections WITH (NOLOCK) " +
                "WHERE IsBuiltin = 1");
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the CollectionID for the specified collection name
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns>string with CollectionID (ex: LAB000123)</returns>
        /// 
        public static string GetCollectionID(string collectionName)
        {
            string sql = "SELECT CollectionID FROM v_Collection WITH (NOLOCK) WHERE Name = @CollectionName";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionName", collectionName));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["CollectionID"].ToString();
            else
                return "";
        }

        public static string GetCollectionIDForDistribution(string collectionName)
        {
            //There is a chance that this collection is a 2012+ where there can be 2 collections of the same name
            string CollectionID = "";
            string sql = "SELECT CollectionID FROM v_Collection WITH (NOLOCK) WHERE Name = @CollectionName";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionName", collectionName));
            // When the name is not unique, only collections below Settings.SoftwareRootCollection
            // are searched. The first one found with the same name wins. If none is found, the
            // result is "".
            if (dt.Rows.Count > 1)
            {
                //There are 2 collections, search by sub-collections instead.
                string softColID;
                DataTable dtSubCollectionsRecursive;

                softColID = GetCollectionID(Settings.SoftwareRootCollection);
                // Recursion from the software root runs at most 10 levels deep. The root's own ID
                // doubles as the start of the CollectionPath.
                dtSubCollectionsRecursive = GetSubCollectionsRecursive(softColID, 10, softColID);
                foreach (DataRow dr in dtSubCollectionsRecursive.Rows)
                {
                    if (dr["Name"].ToString().Equals(collectionName))
                    {
                        CollectionID = dr["CollectionID"].ToString();
                        break;
                    }
                }
            }
            else if (dt.Rows.Count > 0)
                CollectionID = dt.Rows[0]["CollectionID"].ToString();
            return CollectionID;
        }

        /// <summary>
        /// Gets the CollectionID for the specified collection name
        /// </summary>
        /// <param name="collectionName">Name of the Collection Name</param>
        /// <param name="parentCollectionID">Parent Collection ID to search</param>
        /// <returns>string with CollectionID (ex: LAB000123)</returns>
        /// 
        public static string GetCollectionID(string collectionName, string parentCollectionID)
        {
            string sql = "SELECT CollectionID from v_Collection WHERE Name = @CollectionName AND CollectionID IN (SELECT subCollectionID from v_CollectToSubCollect WHERE parentCollectionID=@ParentCollectionID)";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionName", collectionName), CreateParameter("@ParentCollectionID", parentCollectionID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["CollectionID"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the Name of a Collection for the specified collection ID
        /// </summary>
        /// <param name="collectionId">Name of the Collection ID</param>
        /// <returns>string with Collection Name</returns>
        /// 
        public static string GetCollectionName(string collectionId)
        {
            string sql = "SELECT Name FROM v_Collection WITH (NOLOCK) WHERE CollectionID = @CollectionID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Name"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the collection type of a collection for the specified collection ID
        /// </summary>
        /// <param name="collectionId">Collection ID to search for, ex: LAB0005</param>
        /// <returns>int with Collection Type (1=User, 2=Device)</returns>
        /// 
        public static int GetCollectionType(string collectionId)
        {
            int collID = 0;
            string sql = string.Empty;
            // A purely numeric ID is matched against CollID, while anything else is matched
            // against CollectionID. "16777220" takes the first path and "LAB0005" the second. The
            // @CollectionID parameter is always supplied, even when the numeric query does not use
            // it.
            if (int.TryParse(collectionId, out collID))
            {
                sql = string.Format("SELECT CollectionType FROM v_Collection WITH (NOLOCK) WHERE CollID = {0}", collID);
            }
            else
            {
                sql = "SELECT CollectionType FROM v_Collection WITH (NOLOCK) WHERE CollectionID = @CollectionID";
            }
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));
            if (dt.Rows.Count > 0)
                return int.Parse(dt.Rows[0]["CollectionType"].ToString());
            else
                return 0;
        }

        /// <summary>
        /// Gets collection rules for the specified collection ID
        /// </summary>
        /// <param name="collectionId">Collection ID to search for, ex: LAB0005</param>
        /// <returns>Multiple columns returned</returns>
        /// 
        public static DataTable GetCollectionRules(string collectionId)
        {
            string sql = "SELECT * FROM Collection_Rules WITH (NOLOCK) WHERE CollectionID = (SELECT CollectionID FROM Collections WHERE SITEID= @CollectionID) AND QueryKey = 1";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));
        }

        /// <summary>
        /// Gets query collection rules for the specified collection ID
        /// </summary>
        /// <param name="collectionId">Collection ID to search for, ex: LAB0005</param>
        /// <returns>Multiple columns returned</returns>
        /// 
        public static DataTable GetCollectionQueryRules(string collectionId)
        {
            string sql = "SELECT * FROM Collection_Rules WITH (NOLOCK) WHERE CollectionID = (SELECT CollectionID FROM Collections WHERE SITEID= @CollectionID) AND QueryKey > 0";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));
        }

        /// <summary>
        /// Gets all packages and programs advertised (distributed) for the named computer under the specified root collection. 
        /// This will include child collections to any level
        /// </summary>
        /// <param name="computerName">Name of the computer to get the information for</param>
        /// <param name="rootCollectionName">Root collectionname to search under. All child collections to this one will be included</param>
        /// <returns>DataTable with: CollectionName, CollectionID, ResourceID, Name</returns>
        /// 
        public static DataTable GetDistributedPackages(string computerName, string rootCollectionName)
        {
            string sql = "SELECT v2.Name as CollectionName, v2.CollectionID, v1.ResourceID, v3.Name0 AS Name ";
            sql += "FROM v_CollectionRuleDirect v1 WITH (NOLOCK) ";
            sql += "INNER JOIN v_Collection v2 WITH (NOLOCK) ON v2.CollectionID = v1.CollectionID ";
            sql += "INNER JOIN v_R_System v3 WITH (NOLOCK) ON v3.ResourceID = v1.ResourceID ";
            sql += "WHERE EXISTS(SELECT C.SubCollectionID ";
            sql += "FROM v_Collection A WITH (NOLOCK) ";
            sql += "INNER JOIN v_CollectToSubCollect B WITH (NOLOCK) ON A.CollectionID = B.ParentCollectionID ";
            sql += "INNER JOIN v_CollectToSubCollect C WITH (NOLOCK) ON B.SubCollectionID = C.ParentCollectionID ";
            sql += "INNER JOIN v_CollectToSubCollect D WITH (NOLOCK) ON C.SubCollectionID = D.ParentCollectionID ";
            sql += "WHERE A.Name = @RootCollectionName ";
            // The three hops through v_CollectToSubCollect mean only collections two or three
            // levels below the root are matched. Direct children of the root are not matched.
            sql += "AND v2.CollectionID IN (D.SubCollectionID, D.ParentCollectionID)) ";
            sql += "AND (v3.Name0 = @ComputerName) ";
            sql += "ORDER BY v2.Name";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@RootCollectionName", rootCollectionName), CreateParameter("@ComputerName", computerName));
        }

        /// <summary>
        /// Gets the full collection membership for the specified computer
        /// </summary>
        /// <param name="computerName">Name of the computer to get the information for</param>
        /// <returns>DataTable with: ResourceID, Name0, CollectionID, Name </returns>
        /// 
        public static DataTable GetCollectionMembership(string computerName)
        {
            string sql = "SELECT Distinct sys.ResourceID, sys.Name0, col.CollectionID, cols.Name FROM v_R_System sys WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID ";
            sql += "INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID ";
            sql += "AND sys.ResourceType = col.ResourceType ";
            sql += "AND sys.Name0 = @ComputerName";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
        }

        /// <summary>
        /// Gets a datatable containing a summary of all advertisements on a specific computer
        /// </summary>
        /// <param name="computerName">Name of the computer to get advertisement info for</param>
        /// <returns>DataTable with: CollectionID, CollectionName, PackageName, AdvertisementName, ProgramName</returns>
        /// 
        public static DataTable GetAdvertisementsDetails(string computerName)
        {
            string sql = "SELECT Distinct col.CollectionID, cols.Name as CollectionName, pkg.Name as PackageName, adv.AdvertisementName, adv.ProgramName FROM v_R_System sys WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID ";
            sql += "INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID ";
            sql += "INNER JOIN v_Advertisement adv WITH (NOLOCK) ON adv.CollectionID = cols.CollectionID ";
            sql += "INNER JOIN v_Package pkg WITH (NOLOCK) ON pkg.PackageID = adv.PackageID ";
            sql += "AND sys.ResourceType = col.ResourceType ";
            sql += "AND sys.Name0 = @ComputerName";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));


        }

        public static DataTable GetDeploymentSummary(string computerName)
        {
            string sql = "SELECT Distinct col.CollectionID, cols.Name as CollectionName, deployments.SoftwareName, deployments.ProgramName, deployments.FeatureType FROM v_R_System sys WITH (NOLOCK)" +
                                        " INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID " +
                                        "INNER JOIN v_DeploymentSummary deployments WITH (NOLOCK) ON deployments.CollectionID = col.CollectionID AND sys.ResourceType = col.ResourceType AND sys.Name0 = @ComputerName";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
        }

        public static DataTable GetUserDeploymentSummary(string userResourceID)
        {
            string sql = "SELECT Distinct col.CollectionID, cols.Name as CollectionName, deployments.SoftwareName, deployments.ProgramName, deployments.FeatureType FROM v_R_User usr WITH (NOLOCK)" +
                                        " INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON usr.ResourceID = col.ResourceID INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID " +
                                        "INNER JOIN v_DeploymentSummary deployments WITH (NOLOCK) ON deployments.CollectionID = col.CollectionID AND usr.ResourceType = col.ResourceType AND usr.ResourceID = @ResourceID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", userResourceID));
        }

        public static DataTable GetAdvertisementsDetailsForUser(string userResourceID)
        {
            string sql = "SELECT Distinct col.CollectionID, cols.Name as CollectionName, pkg.Name as PackageName, adv.AdvertisementName, adv.ProgramName FROM v_R_User usr WITH (NOLOCK) ";
            sql += "INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON usr.ResourceID = col.ResourceID ";
            sql += "INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID ";
            sql += "INNER JOIN v_Advertisement adv WITH (NOLOCK) ON adv.CollectionID = cols.CollectionID ";
            sql += "INNER JOIN v_Package pkg WITH (NOLOCK) ON pkg.PackageID = adv.PackageID ";
            sql += "AND usr.ResourceType = col.ResourceType ";
            sql += "AND usr.ResourceID = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", userResourceID));
        }

        /// <summary>
        /// Gets a datatable containing all computers where the logged on user matches the search parameter
        /// </summary>
        /// <param name="userName">Username to search for</param>
        /// <returns>DataTable with: ResourceID, Name, Domain, LogonName, LastLogon, LastHWInventory, OSRole</returns>
        /// 
        public static DataTable GetComputersByUserName(string userName, bool includeServers)
        {
            string sql = @"SELECT Sys.ResourceID, LOWER(Sys.Name0) AS Name, LOWER(Sys.Domain0) AS Domain, LOWER(Network.SystemConsoleUser0) AS LogonName, ISNULL(Network.LastConsoleUse0, Network.TimeStamp) AS LastLogon, WorkStation.TimeStamp AS LastHWInventory, Sys.SystemRole0 AS OSRole FROM v_GS_System AS Sys WITH (NOLOCK) INNER JOIN v_R_System AS Res WITH (NOLOCK) ON Res.ResourceID = Sys.ResourceID INNER JOIN v_GS_WORKSTATION_STATUS AS WorkStation WITH (NOLOCK) ON WorkStation.ResourceID = Sys.ResourceID INNER JOIN [v_GS_SYSTEM_CONSOLE_USER] AS Network WITH (NOLOCK) ON Network.ResourceID = Sys.ResourceID WHERE (Res.Obsolete0 = 0) AND (Network.SystemConsoleUser0 LIKE '%' + @UserName + '%') AND (Network.SystemConsoleUser0 NOT LIKE 'NT AUTHORITY\\%')";

            if (!includeServers)
                sql += " AND (Sys.SystemRole0 = 'Workstation')";
            sql += " ORDER BY LastLogon DESC";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@UserName", userName));
        }

        /// <summary>
        /// Gets a datatable containing all computers and a few columns of detail. This is to be used for searching computers. 
        /// Should be merged with the above query
        /// </summary>
        /// <param name="searchString">searchstring to search for</param>
        /// <returns>DataTable with: ResourceID, Name, Domain, LogonName, LastLogon, LastHWInventory, OSRole</returns>
        /// 
        public static DataTable GetUsersByComputer(string searchString, bool includeServers)
        {
            string tempSQL; string sql;
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The text is split at the first backslash, so "CORP\PC01" searches domain CORP and
            // names containing PC01.
            if (searchString.Contains("\\"))
            {
                string domain = searchString.Substring(0, searchString.IndexOf("\\"));
                string computer = searchString.Substring(searchString.IndexOf("\\") + 1);
                tempSQL = "(Sys.Domain0 LIKE @Domain + '%' AND Sys.Name0 LIKE '%' + @Computer + '%')";
                parameters.Add(CreateParameter("@Domain", domain));
                parameters.Add(CreateParameter("@Computer", computer));
            }
            else
            {
                tempSQL = "(Sys.Name0 LIKE '%' + @SearchString + '%')";
                parameters.Add(CreateParameter("@SearchString", searchString));
            }

            sql = "SELECT Sys.ResourceID, LOWER(Sys.Name0) AS Name, LOWER(Sys.Domain0) AS Domain, LOWER(Network.SystemConsoleUser0) AS LogonName, ISNULL(Network.LastConsoleUse0, Network.TimeStamp) AS LastLogon, WorkStation.TimeStamp AS LastHWInventory, Sys.SystemRole0 AS OSRole FROM v_GS_System AS Sys WITH (NOLOCK) INNER JOIN v_R_System AS Res WITH (NOLOCK) ON Res.ResourceID = Sys.ResourceID INNER JOIN v_GS_WORKSTATION_STATUS AS WorkStation WITH (NOLOCK) ON WorkStation.ResourceID = Sys.ResourceID INNER JOIN v_GS_SYSTEM_CONSOLE_USER AS Network WITH (NOLOCK) ON Network.ResourceID = Sys.ResourceID WHERE (Res.Client0 = 1) AND (Res.Obsolete0 = 0) AND " + tempSQL + " AND (Network.SystemConsoleUser0 not LIKE 'NT AUTHORITY\\%')";
            if (!includeServers)
                sql += " AND (Sys.SystemRole0 = 'Workstation')";

            sql += " ORDER BY LastLogon DESC";
            return SqlHelper.ExecuteDataTable(sql, parameters.ToArray());
        }

        /// <summary>
        /// Gets all logins for autocomplete
        /// </summary>
        /// <param name="searchString"></param>
        /// <returns>DataTable with List of all Logins</returns>
        /// 
        public static DataTable GetLogins(string searchString)
        {
            string sql = "";
            try
            {
                // The parameter is always supplied, even for the branch that does not use it. A
                // null search string takes the LIKE branch with an empty prefix.
                if (searchString != "")
                    sql = "SELECT DISTINCT [SystemConsoleUser0] FROM [v_GS_SYSTEM_CONSOLE_USER] WHERE SystemConsoleUser0 LIKE @SearchString + '%' ORDER BY SystemConsoleUser0 ASC";
                else
                    sql = "SELECT DISTINCT [SystemConsoleUser0] FROM [v_GS_SYSTEM_CONSOLE_USER] ORDER BY SystemConsoleUser0 ASC";
            }
            catch (Exception)
            {
                throw;
            }
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@SearchString", searchString));
        }

        /// <summary>
        /// Gets all computer names for autocomplete
        /// </summary>
        /// <param name="searchString">Entry typed in the ajax box</param>
        /// <returns>DataTable with computer names</returns>
        /// 
        public static DataTable GetComputerNames(string searchString)
        {
            string sql = "";
            List<SqlParameter> parameters = new List<SqlParameter>();
            if (searchString != "")
            {
                // With a backslash, the domain must start with the text before it and the name
                // with the text after it.
                if (searchString.Contains("\\"))
                {

                    string domain = searchString.Substring(0, searchString.IndexOf("\\"));
                    string computer = searchString.Substring(searchString.IndexOf("\\") + 1);
                    sql = "SELECT DISTINCT ResourceID, Resource_Domain_OR_Workgr0 + '\\' + Name0 AS ComputerName FROM v_R_System WHERE Client0 = 1 and Obsolete0 = 0 AND Resource_Domain_OR_Workgr0 LIKE @Domain + '%' AND NAME0 LIKE @Computer + '%' and Client_Type0 = 1 ORDER BY Resource_Domain_OR_Workgr0 + '\\' + Name0 ASC";
                    parameters.Add(CreateParameter("@Domain", domain));
                    parameters.Add(CreateParameter("@Computer", computer));
                }
                else
                {
                    sql = "SELECT DISTINCT ResourceID, Resource_Domain_OR_Workgr0 + '\\' + Name0 AS ComputerName FROM v_R_System WHERE Client0 = 1 and Obsolete0 = 0 AND NAME0 LIKE @SearchString + '%' and Client_Type0 = 1 ORDER BY Resource_Domain_OR_Workgr0 + '\\' + Name0 ASC";
                    parameters.Add(CreateParameter("@SearchString", searchString));
                }
            }
            else
                sql = "SELECT DISTINCT ResourceID, Resource_Domain_OR_Workgr0 + '\\' + Name0 AS ComputerName FROM v_R_System WHERE Client0 = 1 and Obsolete0 = 0 and Client_Type0 = 1 ORDER BY Resource_Domain_OR_Workgr0 + '\\' + Name0 ASC";

            return SqlHelper.ExecuteDataTable(sql, parameters.ToArray());
        }

        /// <summary>
        /// Gets computers based on search string
        /// </summary>
        /// <param name="searchString">SearchString</param>
        /// <returns>DataTable with: ResourceID, Name, Domain, LogonName, LastLogon, OSRole</returns>
        /// 
        public static DataTable GetComputers(string searchString, bool includeServers)
        {
            string tempSQL, sql;
            List<SqlParameter> parameters = new List<SqlParameter>();
            // A backslash is checked before a dot, so "CORP\PC.01" is treated as domain and name
            // split at the backslash.
            if (searchString.Contains("\\"))
            {
                string domain = searchString.Substring(0, searchString.IndexOf("\\"));
                string computer = searchString.Substring(searchString.IndexOf("\\") + 1);
                tempSQL = "(Sys.Domain0 LIKE @Domain + '%' AND Sys.Name0 LIKE '%' + @Computer + '%')";
                parameters.Add(CreateParameter("@Domain", domain));
                parameters.Add(CreateParameter("@Computer", computer));
            }
            else  if (searchString.Contains("."))
            {
                // The text is split at the first dot, so "PC01.corp.example" searches names
                // containing PC01 in domains starting with corp.example.
                string computer = searchString.Substring(0, searchString.IndexOf("."));
                string domain = searchString.Substring(searchString.IndexOf(".") + 1);
                tempSQL = "(Sys.Domain0 LIKE @Domain + '%' AND Sys.Name0 LIKE '%' + @Computer + '%')";
                parameters.Add(CreateParameter("@Domain", domain));
                parameters.Add(CreateParameter("@Computer", computer));
            }

            else
            {
                tempSQL = "(Sys.Name0 LIKE '%' + @SearchString + '%')";
                parameters.Add(CreateParameter("@SearchString", searchString));
            }

            // A missing logon time falls back to '', which SQL Server converts to 1900-01-01 in a
            // datetime column. Such rows therefore sort as the oldest logons.
            sql = "SELECT Sys.ResourceID, LOWER(Sys.Name0) as Name, LOWER(Sys.Domain0) AS Domain, ISNULL((SELECT TOP 1 LOWER(Name0) FROM v_GS_NETWORK_LOGIN_PROFILE WITH (NOLOCK) WHERE ResourceID = Sys.ResourceID AND LastLogon0 IS NOT NULL ORDER BY LastLogon0 DESC), '') AS LogonName, ISNULL((SELECT TOP 1 LastLogon0 FROM v_GS_NETWORK_LOGIN_PROFILE WITH (NOLOCK) WHERE ResourceID = Sys.ResourceID AND LastLogon0 IS NOT NULL ORDER BY LastLogon0 DESC), '') AS LastLogon, Sys.SystemRole0 AS OSRole FROM v_GS_System AS Sys WITH (NOLOCK) INNER JOIN v_R_System AS Res WITH (NOLOCK) ON Res.ResourceID = Sys.ResourceID WHERE (Res.Obsolete0 = 0) AND Sys.SystemRole0 <> 'Device' AND " + tempSQL;

            if (!includeServers)
                sql += " AND (Sys.SystemRole0 = 'Workstation')";

            sql += " ORDER BY Name ASC";
            return SqlHelper.ExecuteDataTable(sql, parameters.ToArray());
        }

        /// <summary>
        /// Gets installed software for a system from Add/Remove Programs
        /// </summary>
        /// <param name="resourceId">ResourceId of the system to get the information for</param>
        /// <returns>DataTable with: DisplayName0, Version0, TimeStamp</returns>
        /// 
        public static DataTable GetInstalledSoftware(int resourceId)
        {
            string sql = "SELECT DISTINCT DisplayName0, Version0, TimeStamp FROM v_Add_Remove_Programs WITH (NOLOCK) ";
            sql += "WHERE ResourceID = {0} ";
            sql += "ORDER BY DisplayName0";

            sql = string.Format(sql, resourceId);
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetPackagesInstalledByWrapper(int resourceId)
        {
            string sql = "SELECT Package.PackageID, Package.Manufacturer + ' ' + Package.Name AS DisplayName0, Package.Version + ' ' + Package.Language AS Version0, Wrapper.InstallDate0 AS TimeStamp, Status0 AS Status, Description0 AS Description FROM {0} As Wrapper WITH (NOLOCK) ";
            // The package is matched by its four name parts joined with spaces, so the wrapper's
            // PackageName0 must match that exact text.
            sql += "INNER JOIN v_Package As Package WITH (NOLOCK) On Package.Manufacturer + ' ' + Package.Name + ' ' + Package.Version + ' ' + Package.Language = Wrapper.PackageName0 ";
            sql += "WHERE ResourceID = {1} ORDER BY DisplayName0";

            // The table name comes from settings and is placed in the statement unquoted.
            sql = string.Format(sql, Settings.InstalledSoftwareSQLTable, resourceId.ToString());
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets all direct rules on a specified collection
        /// </summary>
        /// <param name="collectionId"></param>
        /// <returns>DataTable containing ResourceID, Name and ResourceType: User, System or Unknown</returns>
        /// 
        public static DataTable GetDirectRules(string collectionId)
        {
            //Add rules
            string sql = "SELECT ResourceID, RuleName AS Name, " +
                    "CASE ResourceType " +
                    "WHEN 4 THEN 'User' " +
                    "WHEN 5 THEN 'System' " +
                    "ELSE 'Unknown' " +
                    "END AS ResourceType " +
                    "From v_CollectionRuleDirect WITH (NOLOCK) " +
                    "WHERE CollectionID = @CollectionID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));
        }

        /// <summary>
        /// Checks whether a direct rule exists for the resource on a specified collection
        /// </summary>
        /// <param name="resourceId">ResourceID of the resource to check direct membership</param>
        /// <returns>bool</returns>
        /// 
        public static bool DirectRuleExists(int resourceId, string collectionId)
        {
            //Add rules
            string sql = "SELECT ResourceID, RuleName AS Name, " +
                    "CASE ResourceType " +
                    "WHEN 4 THEN 'User' " +
                    "WHEN 5 THEN 'System' " +
                    "ELSE 'Unknown' " +
                    "END AS ResourceType " +
                    "From v_CollectionRuleDirect WITH (NOLOCK) " +
                    "WHERE ResourceID = {0} AND CollectionID = @CollectionID";

            sql = string.Format(sql, resourceId);
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@CollectionID", collectionId));

            // Any matching direct rule counts, even if there are several.
            return dt.Rows.Count >= 1;
        }

        /// <summary>
        /// Gets all collections the resource is a direct member of
        /// </summary>
        /// <param name="resourceID">Resourceid of the computer or user for which you want to know the collections it is a direct member of</param>
        /// <returns>DataTable containing CollectionName and CollectionID</returns>
        /// 
        public static DataTable GetDirectRuleCollections(int resourceID)
        {
            //Add rules
            string sql = "SELECT v2.Name AS CollectionName, v2.CollectionID FROM v_CollectionRuleDirect v1 WITH (NOLOCK) INNER JOIN v_Collection v2 WITH (NOLOCK) ON v2.CollectionID = v1.CollectionID WHERE v1.ResourceID = {0}";

            sql = string.Format(sql, resourceID);
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a list of distribution points
        /// </summary>
        /// <returns>System resource rows of the distribution points</returns>
        /// 
        public static DataTable GetDistributionPoints()
        {
            string sql = "SELECT * FROM v_SystemResourceList WHERE RoleName = 'SMS Distribution Point' AND NALPath NOT LIKE '%PXE%'";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a List of distribution points in a group
        /// </summary>
        /// <returns>NALPath column of the group members</returns>
        /// 
        public static DataTable GetDistributionPoints(string groupName)
        {
            string sql;
            if (GlobalSettings.IsConfigMgr2012Plus())
            {
                sql = "SELECT DPNalPath AS NALPath FROM DPGroupMembers WHERE GroupID=(SELECT ID FROM DistributionPointGroup WHERE Name=@GroupName)";
            }

            else
            {
                // Before 2012, groups come from v_DistributionPointGroup with PXE paths removed. A
                // group member with a NULL path shows as ''.
                sql = "SELECT sGroupName AS Name, IsNull(NALPath, '') AS NALPath FROM v_DistributionPointGroup WITH (NOLOCK) WHERE sGroupName = @GroupName AND NALPath NOT LIKE '%PXE%'";
            }
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@GroupName", groupName));
        }

        /// <summary>
        /// Gets a single system resource based on the DP NAL Path
        /// </summary>
        /// <returns>System resource row of the distribution point</returns>
        /// 
        public static DataTable GetDistributionPointByNALPath(string NALPath)
        {
            string sql = "SELECT * FROM v_SystemResourceList WHERE RoleName = 'SMS Distribution Point' AND NALPath = @NALPath";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@NALPath", NALPath));
        }

        /// <summary>
        /// Gets a list of Distribution Points
        /// </summary>
        /// <returns>DataTable with DPID, ServerName, NALPath, SiteCode, DPType</returns>
        /// 
        public static DataTable GetDistributionPointsEx()
        {
            string sql = "SELECT DPID, ServerName, NALPath, SMSSiteCode AS SiteCode, DPType " +
                "FROM DistributionPoints";
            return SqlHelper.ExecuteDataTable(sql);

        }

        /// <summary>
        /// Gets a List of Distribution Point Groups
        /// </summary>
        /// <returns>DataTable with all Distribution Point Group columns</returns>
        /// 
        public static DataTable GetDistributionPointGroups()
        {
            string sql = "SELECT * FROM DistributionPointGroup";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Converts a NALPath to a DistributionShare path
        /// </summary>
        /// <param name="nalPath">NALPath, i.e ["Display=\\\\DP01.CORP.EXAMPLE\\"]MSWNET:["SMS_SITE=P01"]\\\\DP01.CORP.EXAMPLE\\</param>
        /// <returns>String with DistributionShare path</returns>
        /// 
        public static string NALPathToDistributionShare(string nalPath)
        {
            if (nalPath != null)
            {
                try
                {
                    // The result is the text after "Display=" up to the next double quote. For the
                    // documented sample, this is the UNC share of DP01.
                    string temp = nalPath.Substring(nalPath.IndexOf("Display=", StringComparison.OrdinalIgnoreCase));
                    temp = temp.Substring(temp.IndexOf("=") + 1);
                    temp = temp.Substring(0, temp.IndexOf("\""));
                    return temp;
                }
                catch
                {
                    return "";
                }
            }
            else
                return "";
        }

        /// <summary>
        /// Gets Distribution Point Groups from ConfigMgr
        /// </summary>
        /// <param name="distinct">true or false</param>
        /// <returns>Name</returns>
        /// 
        public static DataTable GetGroups(bool distinct)
        {
            string sql;

            if (GlobalSettings.IsConfigMgr2012Plus())
            {
                if (distinct)
                    sql = "SELECT DISTINCT Name FROM DistributionPointGroup WITH (NOLOCK)";
                else
                    sql = "SELECT Name FROM DistributionPointGroup WITH (NOLOCK)";
            }
            else
            {
                if (distinct)
                    sql = "SELECT DISTINCT sGroupName AS Name FROM v_DistributionPointGroup WITH (NOLOCK) WHERE NALPath NOT LIKE '%PXE%'";
                else
                    sql = "SELECT sGroupName AS Name FROM v_DistributionPointGroup WITH (NOLOCK) WHERE NALPath NOT LIKE '%PXE%'";
            }

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets Distribution Point information
        /// </summary>
        /// <returns>DataView</returns>
        /// 
        public static DataView GetInformation()
        {
            string sql = "SELECT * FROM v_SystemResourceList WITH (NOLOCK) WHERE Rolename = 'SMS Distribution Point' AND NALPath NOT LIKE '%PXE%'";

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            DataTable temp = new DataTable("NewDT");
            temp.Columns.Add("NALPath");
            temp.Columns.Add("ResourceType");
            temp.Columns.Add("RoleName");
            temp.Columns.Add("ServerName");
            temp.Columns.Add("SiteCode");
            temp.Columns.Add("DistributionShare");
            foreach (DataRow r in dt.Rows)
            {
                DataRow newRow = temp.NewRow();
                newRow["NALPath"] = r["NALPath"].ToString();
                newRow["ResourceType"] = r["ResourceType"].ToString();
                newRow["RoleName"] = r["RoleName"].ToString();
                newRow["ServerName"] = r["ServerName"].ToString();
                newRow["SiteCode"] = r["SiteCode"].ToString();
                newRow["DistributionShare"] = Query.NALPathToDistributionShare(r["NALPath"].ToString());
                temp.Rows.Add(newRow);
            }
            DataView dv = new DataView(temp);
            dv.Sort = "NALPath asc";

            return dv;
        }

        /// <summary>
        /// Gets Distribution Point information including PXE points
        /// </summary>
        /// <returns>DataView</returns>
        /// 
        public static DataView GetInformationPXE()
        {
            string sql = "SELECT * FROM v_SystemResourceList WITH (NOLOCK) WHERE Rolename = 'SMS Distribution Point'";

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            DataTable temp = new DataTable("NewDT");
            temp.Columns.Add("NALPath");
            temp.Columns.Add("ResourceType");
            temp.Columns.Add("RoleName");
            temp.Columns.Add("ServerName");
            temp.Columns.Add("SiteCode");
            temp.Columns.Add("DistributionShare");
            foreach (DataRow r in dt.Rows)
            {
                DataRow newRow = temp.NewRow();
                newRow["NALPath"] = r["NALPath"].ToString();
                newRow["ResourceType"] = r["ResourceType"].ToString();
                newRow["RoleName"] = r["RoleName"].ToString();
                newRow["ServerName"] = r["ServerName"].ToString();
                newRow["SiteCode"] = r["SiteCode"].ToString();
                newRow["DistributionShare"] = Query.NALPathToDistributionShare(r["NALPath"].ToString());
                temp.Rows.Add(newRow);
            }
            DataView dv = new DataView(temp);
            dv.Sort = "NALPath asc";

            return dv;
        }

        /// <summary>
        /// Gets the Site Code for the specified ResourceID
        /// </summary>
        /// <param name="resourceId">The resourceID to retrieve the information for</param>
        /// <returns>The value for the site code as string</returns>
        /// 
        public static string GetComputerSiteCode(int resourceId)
        {
            string sql = "SELECT TOP 1 SMS_Assigned_Sites0 As SiteCodes FROM v_RA_System_SMSAssignedSites WITH (NOLOCK) WHERE ResourceID = {0}";

            sql = string.Format(sql, resourceId.ToString());
            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            if (dt.Rows.Count > 0)
                return dt.Rows[0]["SiteCodes"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Gets the Site Codes for the specified ResourceID
        /// </summary>
        /// <param name="resourceId">The resourceID to retrieve the information for</param>
        /// <returns>DataTable with the SiteCodes column</returns>
        /// 
        public static DataTable GetComputerSiteCodes(int resourceId)
        {
            string sql = "SELECT distinct SMS_Assigned_Sites0 As SiteCodes FROM v_RA_System_SMSAssignedSites WITH (NOLOCK) WHERE ResourceID = {0}";

            sql = string.Format(sql, resourceId.ToString());
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets IP address, name and last logon for the specified ResourceID
        /// </summary>
        /// <param name="resourceId">The resource id of the system to pull information from</param>
        /// <returns>DataTable with: NetBiosName, Name, IPAddress, LogonName(accurate logon as in last logon) </returns>
        /// 
        public static DataTable GetComputerInfo(string resourceId, bool IncludeServers)
        {
            string sql = "SELECT  Sys.Name0 AS NetBIOSName, LOWER(Sys.Name0) + '.' + LOWER(Sys.Domain0) AS Name, (SELECT TOP 1 IPAddress0 FROM Network_DATA WITH (NOLOCK) WHERE IPAddress0 NOT IN ('0.0.0.0','NULL') AND MachineId = @ResourceID) AS IPAddress,  (SELECT TOP 1 Name0 FROM v_GS_NETWORK_LOGIN_PROFILE WITH (NOLOCK) WHERE ResourceID = @ResourceID AND Name0 NOT LIKE 'NT AUTHORITY\\%' ORDER BY LastLogon0 DESC) AS LogonName  FROM v_GS_System AS Sys WITH (NOLOCK) WHERE Sys.ResourceID = @ResourceID";

            if (!IncludeServers)
                sql += " AND (Sys.SystemRole0 = 'Workstation')";

            // On 2012 and later, every IPAddress0 in the statement is renamed to the IPAddress00
            // column.
            if (GlobalSettings.IsConfigMgr2012Plus())
                sql = sql.Replace("IPAddress0", "IPAddress00");

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        /// <summary>
        /// Gets a List of Task Sequences
        /// </summary>
        /// <returns>DataTable with all Task Sequence Information</returns>
        /// 
        public static DataTable GetTaskSequences()
        {
            string sql = "SELECT * FROM v_TaskSequencePackage WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetOSDTaskSequences()
        {
            string sql = "SELECT * FROM v_TaskSequencePackage WITH (NOLOCK) WHERE BootImageID IS NOT NULL";
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetNonOSDTaskSequences()
        {
            string sql = "SELECT * FROM v_TaskSequencePackage WITH (NOLOCK) WHERE BootImageID IS NULL";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a List of task sequences
        /// </summary>
        /// <param name="packageType">Name of the task sequence folder, i.e OSD Image, OSD Boot Image, etc</param>
        /// <returns>DataTable with Task Sequence Information: PackageID, Name</returns>
        /// 
        public static DataTable GetTaskSequences(string packageType)
        {
            string sql = "SELECT v_TaskSequencePackage.PackageID, v_TaskSequencePackage.Name ";
            sql += "FROM v_TaskSequencePackage WITH (NOLOCK) ";
            sql += "INNER JOIN FolderMembers WITH (NOLOCK) ON FolderMembers.InstanceKey = v_TaskSequencePackage.PackageID ";
            sql += "INNER JOIN Folders WITH (NOLOCK) ON Folders.ContainerNodeID = FolderMembers.ContainerNodeID ";
            sql += "WHERE Folders.ObjectType = 20 AND Folders.Name IN (@PackageType) ";
            sql += "ORDER BY v_TaskSequencePackage.Name";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageType", packageType));
        }

        /// <summary>
        /// Gets all Task Sequences that Reference the Specified Package
        /// </summary>
        /// <param name="packageID">PackageID to lookup</param>
        /// <returns>DataTable with: TaskSequenceID, TaskSequenceName, PackageID, ProgramName, PackageName, PackageVersion</returns>
        /// 
        public static DataTable GetTaskSequencePackages(string packageID)
        {
            string sql = "SELECT TSPkg.PackageID As TaskSequenceID, TSPkg.Name AS TaskSequenceName, RefInfo.ReferencePackageID as PackageID, RefInfo.ReferenceProgramName as ProgramName, RefInfo.ReferenceName as PackageName, RefInfo.ReferenceVersion AS PackageVersion ";
            sql += "FROM v_TaskSequenceReferencesInfo AS RefInfo WITH (NOLOCK) ";
            sql += "INNER JOIN v_TaskSequencePackage AS TSPkg WITH (NOLOCK) ON TSPkg.PackageID = RefInfo.PackageID ";
            sql += "WHERE RefInfo.ReferencePackageID = @PackageID  ORDER BY TSPkg.Name";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
        }

        /// <summary>
        /// Gets a List of Boot Images
        /// </summary>
        /// <returns>DataTable with all info from v_BootImagePackage</returns>
        /// 
        public static DataTable GetBootImages()
        {
            string sql = "SELECT * FROM v_BootImagePackage WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets a List of All OS Images
        /// </summary>
        /// <returns>DataTable with all information from v_ImagePackage</returns>
        /// 
        public static DataTable GetOSImages()
        {
            string sql = "SELECT * FROM v_ImagePackage";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Cleans up FolderMembers when a package or task sequence has moved between folders.
        /// Do NOT use this for advertistments, as multiple can have the same ID, so be specific.
        /// </summary>
        /// <param name="packageId">PackageID to clean up</param>
        /// <param name="oldFolderId">The folder ID that it was previously in</param>
        /// 
        public static void CleanUpTaskSequenceMove(string packageId, int oldFolderId)
        {
            // The package ID sits inside a quoted literal, so its quotes are doubled first. Only
            // the membership row for the old folder is deleted.
            string query = string.Format("DELETE FROM FolderMembers WHERE InstanceKey = '{0}' AND ContainerNodeID = {1}", EscapeLiteral(packageId), oldFolderId);
            SqlHelper.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Gets a datatable containing all the members (packages or collections) that lives in the specified folder.
        /// </summary>
        /// <param name="folderID">FolderID to get members for</param>
        /// <returns>DataTable with: InstanceKey</returns>
        /// 
        public static DataTable GetFolderMembers(int folderID)
        {
            string sql = "SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = " + folderID;
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static bool ExistsFolderMember(int folderID, string member)
        {
            string sql = "SELECT InstanceKey FROM FolderMembers WHERE ContainerNodeID = " + folderID + " AND InstanceKey = @Member AND IsDeleted = 0";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@Member", member)).Rows.Count >= 1 ? true : false;
        }

        /// <summary>
        /// Gets a matching computer object from ConfigMgr
        /// </summary>
        /// <param name="computerName">Name of the computer to search for</param>
        /// <returns>ResourceID of the computer</returns>
        public static uint GetComputerFromConfigMgr(string computerName)
        {
            // The name is a LIKE pattern, so without wildcards it acts as an equality test. A NULL
            // Obsolete0 counts as active.
            string sql = "SELECT ResourceID FROM v_R_System WITH (NOLOCK) WHERE Name0 LIKE @ComputerName AND ISNULL(Obsolete0, 0) = 0";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", computerName));
            if (dt.Rows.Count > 0)
                return uint.Parse(dt.Rows[0]["ResourceID"].ToString());
            else
                return 0;
        }

        /// <summary>
        /// Gets a datatable with ARP names from ConfigMgr
        /// </summary>
        /// <param name="displayName">Filters for the matching displayname</param>
        /// <returns>DataTable with ARP names</returns>
        /// 
        public static DataTable GetARP(string displayName)
        {
            string sql = "SELECT Distinct ProdID0, DisplayName0 FROM v_Add_Remove_Programs WITH (NOLOCK) WHERE DisplayName0 LIKE '%' + @DisplayName + '%' ORDER BY DisplayName0";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@DisplayName", displayName));
        }

        /// <summary>
        /// Gets a datatable with all ARP names from ConfigMgr
        /// </summary>
        /// <returns>DataTable with ARP names</returns>
        /// 
        public static DataTable GetARP()
        {
            string sql = "SELECT Distinct ProdID0, DisplayName0 FROM v_Add_Remove_Programs WITH (NOLOCK) ORDER BY DisplayName0";
            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the Add Remove Programs Name for the specified ProductId
        /// </summary>
        /// <param name="productId">String Product ID of the name to return</param>
        /// <returns>Display Name as String</returns>
        /// 
        public static string GetArpName(string productId)
        {
            string sql = "SELECT DisplayName0 " +
                "FROM v_Add_Remove_Programs WITH (NOLOCK) " +
                "WHERE ProdID0 = @ProductID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ProductID", productId));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["DisplayName0"].ToString();
            else
                return productId;
        }

        /// <summary>
        /// Gets computers from a collection for distribution.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetComputersFromCollection(string collectionId)
        {
            // The collection ID becomes part of a per-collection view name, for example "LAB00012"
            // gives v_CM_RES_COLL_LAB00012. A non-existent view raises a SQL error.
            collectionId = SafeIdentifier(collectionId);
            string sql = "select  v_CM_RES_COLL_" + collectionId + ".ResourceID,v_CM_RES_COLL_" + collectionId + ".Name,v_CM_RES_COLL_" +
                collectionId + ".ResourceType,Netbios_Name0 as netbiosname from v_CM_RES_COLL_" + collectionId +
                " join v_R_System on v_CM_RES_COLL_" + collectionId + ".ResourceID=v_R_System.ResourceID";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Exist computer in collection.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <param name="resoureId">Resource ID.</param>
        /// <returns>True if the computer is a member of the collection.</returns>
        public static bool ExistComputerInCollection(string collectionId, uint resoureId)
        {
            // The uint ID is written in quotes and SQL Server converts it for the comparison.
            collectionId = SafeIdentifier(collectionId);
            string sql = "select  v_CM_RES_COLL_" + collectionId + ".ResourceID,v_CM_RES_COLL_" + collectionId + ".Name,v_CM_RES_COLL_" +
            collectionId + ".ResourceType,Netbios_Name0 as netbiosname from v_CM_RES_COLL_" + collectionId +
            " join v_R_System on v_CM_RES_COLL_" + collectionId + ".ResourceID=v_R_System.ResourceID  where v_R_System.ResourceID='" +
            resoureId + "'";


            return SqlHelper.ExecuteDataTable(sql).Rows.Count > 0;
        }

        /// <summary>
        /// Gets computer that is not in the collection.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetComputersNotInCollection(string collectionId)
        {
            collectionId = SafeIdentifier(collectionId);
            // The NOT IN subquery reads the per-collection view. ResourceType 5 limits the result
            // to systems.
            string sql = " select ResourceID,Name0 as name,ResourceType from v_R_System where ResourceID not in (select ResourceID from v_CM_RES_COLL_" + collectionId + ") and ResourceType=5";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets users not in collection.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetUsersNotInCollection(string collectionId)
        {
            collectionId = SafeIdentifier(collectionId);
            // ResourceType 4 limits the result to users.
            string sql = " select ResourceID,Name0 as name,ResourceType from v_R_User where ResourceID not in (select ResourceID from v_CM_RES_COLL_" + collectionId + ") and ResourceType=4";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets users.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetUsersFromCollection(string collectionId)
        {
            collectionId = SafeIdentifier(collectionId);
            string sql = "select  v_CM_RES_COLL_" + collectionId + ".ResourceID,v_CM_RES_COLL_" + collectionId + ".Name,v_CM_RES_COLL_" +
                collectionId + ".ResourceType" +
                " from v_CM_RES_COLL_" + collectionId +
                " join v_R_User on v_CM_RES_COLL_" + collectionId + ".ResourceID=v_R_User.ResourceID";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets user groups not in collection.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetUserGroupsNotInCollection(string collectionId)
        {
            collectionId = SafeIdentifier(collectionId);
            // ResourceType 3 limits the result to user groups.
            string sql = " select ResourceID,Name0 as name,ResourceType from v_R_UserGroup where ResourceID not in (select ResourceID from v_CM_RES_COLL_" + collectionId + ") and ResourceType=3";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets user group from collection.
        /// </summary>
        /// <param name="collectionId">Collection ID.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetUserGroupFromCollection(string collectionId)
        {
            collectionId = SafeIdentifier(collectionId);
            string sql = "select  v_CM_RES_COLL_" + collectionId + ".ResourceID,v_CM_RES_COLL_" + collectionId + ".Name,v_CM_RES_COLL_" +
                collectionId + ".ResourceType" +
                " from v_CM_RES_COLL_" + collectionId +
                " join v_R_UserGroup on v_CM_RES_COLL_" + collectionId + ".ResourceID=v_R_UserGroup.ResourceID";

            return SqlHelper.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Gets the inventory information for Portal.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <returns>DataTable.</returns>
        public static DataTable GetInventoryForPortal(string resourceId)
        {
            string sql = "SELECT DISTINCT " +

            "IP.ResourceID, " +
            "IP.IP_Addresses0 AS IPAddress, " +
            "IPSUB.IP_Subnets0 as Subnet, " +
            "NETW.DefaultIPGateway0 as Gateway, " +
            "NET.MACAddress0 as MACAddress, " +
            "Operating_System_Name_and0 as OS," +
            "v_RA_System_SystemOUName.System_OU_Name0 as OU " +

        "FROM  " +
            "dbo.v_RA_System_IPSubnets IPSUB  " +
                "INNER JOIN dbo.v_R_System SYS  " +
                    "ON IPSUB.ResourceID = SYS.ResourceID " +
                "INNER JOIN dbo.v_GS_NETWORK_ADAPTER_CONFIGUR NETW  " +
                    "ON SYS.ResourceID = NETW.ResourceID  " +
                "INNER JOIN dbo.v_GS_NETWORK_ADAPTER NET  " +
                    "ON SYS.ResourceID = NET.ResourceID  " +
                "INNER JOIN dbo.v_RA_System_IPAddresses IP  " +
                    "ON IPSUB.ResourceID = IP.ResourceID " +
                "left JOIN dbo.v_RA_System_SystemOUName  " +
                    "ON IP.ResourceID = dbo.v_RA_System_SystemOUName.ResourceID " +
        "WHERE (SYS.Client0 = 1) " +
            "AND (NOT (NETW.DefaultIPGateway0 = 'NULL')) " +
            "AND (NOT (IP.IP_Addresses0 = 'NULL')) " +
            "AND (NOT (IP.IP_Addresses0 = '0.0.0.0')) " +
            "and (NET.AdapterType0 = 'Ethernet 802.3') " +
            "AND (Not (NET.Description0 LIKE '%MiniPort%')) " +
            "AND (NOT (NET.Description0 LIKE '%virtual%')) " +
            "AND (NOT (NET.Description0 LIKE '%1394%')) " +
            "AND (NOT (NET.Description0 LIKE '%wifi%')) " +
            "AND (NOT (NET.Description0 LIKE '%wireless%')) " +
            "AND (SYS.ResourceID = @ResourceID)  ";
            // Only wired Ethernet adapters are kept. Miniport, virtual, FireWire and wireless
            // descriptions are excluded by name.
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        /// <summary>
        /// Gets the default gateway.
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <returns>System.String.</returns>
        public static string GetDefaultGateway(string resourceId)
        {
            String sql = "SELECT DISTINCT " +
            "NETW.DefaultIPGateway0 as Gateway " +
        "FROM  " +
            "dbo.v_RA_System_IPSubnets IPSUB " +
                "INNER JOIN dbo.v_R_System SYS " +
                    "ON IPSUB.ResourceID = SYS.ResourceID " +
                "INNER JOIN dbo.v_GS_NETWORK_ADAPTER_CONFIGUR NETW " +
                    "ON SYS.ResourceID = NETW.ResourceID " +
                "INNER JOIN dbo.v_GS_NETWORK_ADAPTER NET " +
                    "ON SYS.ResourceID = NET.ResourceID " +
                "INNER JOIN dbo.v_RA_System_IPAddresses IP " +
                    "ON IPSUB.ResourceID = IP.ResourceID " +
        "WHERE (SYS.Client0 = 1) " +
            "AND (NOT (NETW.DefaultIPGateway0 = 'NULL')) " +
            "AND (NOT (IP.IP_Addresses0 = 'NULL')) " +
            "AND (NOT (IP.IP_Addresses0 = '0.0.0.0')) " +
            "and (NET.AdapterType0 = 'Ethernet 802.3') " +
            "AND (Not (NET.Description0 LIKE '%MiniPort%')) " +
            "AND (NOT (NET.Description0 LIKE '%virtual%')) " +
            "AND (NOT (NET.Description0 LIKE '%1394%')) " +
            "AND (NOT (NET.Description0 LIKE '%wifi%')) " +
            "AND (NOT (NET.Description0 LIKE '%wireless%')) " +
            "AND (SYS.ResourceID = @ResourceID)";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Gateway"].ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Gets the last PXE advertisement count by SMS netbios name.
        /// </summary>
        /// <param name="netbiosname">The netbiosname.</param>
        /// <returns>System.Int32.</returns>
        public static int GetLastPXEAdvertisementCountByName(string netbiosname)
        {
            string sql = string.Empty;
            if (GarneRel.Core.GlobalSettings.IsConfigMgr2012Plus())
            {
                sql = "SELECT COUNT([LastPXEAdvertisementTime]) FROM [v_LastPXEDeployment] WHERE [Netbios_Name] = '{0}'";
            }
            else
            {
                sql = "select COUNT(SAI.LastPXEAdvertisementTime) from System_AUX_Info AS SAI INNER JOIN vAdvertisement AS ADV ON SAI.LastPXEAdvertisementID = ADV.OfferID where SAI.Netbios_Name0 = '{0}'";
            }
            // The name is placed between quotes, so quotes in it are doubled first.
            sql = string.Format(sql, EscapeLiteral(netbiosname));
            return SqlHelper.ExecuteScalar2<int>(sql);
        }

        /// <summary>
        /// Gets the last PXE advertisement count by SMBIOS_GUID.
        /// </summary>
        /// <param name="biosguid">The biosguid.</param>
        /// <returns>System.Int32.</returns>
        /// 
        public static int GetLastPXEAdvertisementCountByBIOSGUID(string biosguid)
        {
            string sql = string.Empty;

            if (GarneRel.Core.GlobalSettings.IsConfigMgr2012Plus())
            {

                sql = "SELECT COUNT([LastPXEAdvertisementTime]) FROM [v_LastPXEDeployment] WHERE [SMBIOS_GUID] = '{0}'";
            }
            else
            {
                sql = "SELECT COUNT([LastPXEAdvertisementID]) FROM [System_AUX_Info] WHERE [SMBIOS_GUID0] = '{0}'";
            }
            // The GUID text is placed between quotes, so quotes in it are doubled first.
            sql = string.Format(sql, EscapeLiteral(biosguid));
            return SqlHelper.ExecuteScalar2<int>(sql);
        }

        /// <summary>
        /// Gets the last PXE advertisement time for the specified computer.
        /// </summary>
        /// <param name="netbiosname">The computer name.</param>
        /// <returns>System.DateTime.</returns>
        public static DateTime GetLastPXEAdvertisementByName(string netbiosname)
        {
            DateTime returnDateTime = new DateTime();

            string sql = string.Empty;
            if (GarneRel.Core.GlobalSettings.IsConfigMgr2012Plus())
            {
                sql = "SELECT [LastPXEAdvertisementTime] FROM [v_LastPXEDeployment] WHERE [Netbios_Name] = @NetbiosName";
            }
            else
            {
                sql = "select all SAI.LastPXEAdvertisementTime, SAI.LastPXEAdvertisementID from System_AUX_Info AS SAI INNER JOIN vAdvertisement AS ADV ON SAI.LastPXEAdvertisementID = ADV.OfferID where SAI.Netbios_Name0 = @NetbiosName";
            }

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@NetbiosName", netbiosname));

            if (dt.Rows.Count > 0)
            {
                // A NULL or unparsable time leaves DateTime.MinValue.
                DateTime.TryParse(dt.Rows[0]["LastPXEAdvertisementTime"].ToString(), out returnDateTime);
            }

            return returnDateTime;
        }

        /// <summary>
        /// Gets the last PXE advertisement for the specified SMBIOS_GUID.
        /// </summary>
        /// <param name="biosguid">The SMBIOS_GUID.</param>
        /// <returns>System.DateTime.</returns>
        public static DateTime GetLastPXEAdvertisementByBIOSGUID(string biosguid)
        {
            DateTime returnDateTime = new DateTime();

            string sql = string.Empty;
            if (GarneRel.Core.GlobalSettings.IsConfigMgr2012Plus())
            {
                sql = "SELECT [LastPXEAdvertisementTime] FROM [v_LastPXEDeployment] WHERE [SMBIOS_GUID] = @BiosGuid";
            }
            else
            {
                sql = "SELECT [LastPXEAdvertisementTime] FROM [System_AUX_Info] WHERE [SMBIOS_GUID0] = @BiosGuid";
            }

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@BiosGuid", biosguid));

            if (dt.Rows.Count > 0)
            {
                // A NULL or unparsable time leaves DateTime.MinValue.
                DateTime.TryParse(dt.Rows[0]["LastPXEAdvertisementTime"].ToString(), out returnDateTime);
            }

            return returnDateTime;
        }

        /// <summary>
        /// Gets the last SMSID the device had.
        /// </summary>
        /// <param name="resourceID">The resource ID.</param>
        /// <returns>SMS UUID as string</returns>
        /// 
        public static string GetLastSMSID(string resourceID)
        {
            string sql = "SELECT [Previous_SMS_UUID0] FROM System_DISC WHERE ItemKey = @ResourceID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Previous_SMS_UUID0"].ToString();
            else
                return string.Empty;
        }

        public static IList<string> GetADGroups()
        {
            List<string> adGroups = new List<string>();
            string sql = "SELECT DISTINCT Name0 FROM v_r_usergroup WITH (NOLOCK)";

            DataTable dt = SqlHelper.ExecuteDataTable(sql);

            foreach (DataRow r in dt.Rows)
            {
                adGroups.Add(r["Name0"].ToString());
            }

            return adGroups;
        }

        public static DataTable GetAppDeployments(int maxNumber)
        {
            string sql = "SELECT TOP({0}) ds.NumberSuccess, ds.NumberInProgress, ds.NumberErrors, ds.NumberTotal, ds.ProgramName, ds.SummarizationTime, ds.PackageID, ds.CollectionName, ds.AssignmentID, ds.ModificationTime, ds.DeploymentTime, aa.LastModifiedBy, aa.AssignmentName, cpl.Name FROM v_DeploymentSummary AS ds LEFT JOIN vSMS_ApplicationAssignment AS aa ON ds.AssignmentID = aa.AssignmentID JOIN vSMS_ContentPackage_List AS cpl ON ds.PackageID = cpl.PkgID WHERE ds.PackageID <> '' ORDER BY ds.ModificationTime DESC";
            sql = string.Format(sql, maxNumber.ToString());
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetAppDeploymentSummary(DateTime newerThan)
        {
            // NotStarted is whatever remains of the total. A total of 10 with 4 success, 1 in
            // progress, 2 errors and 1 unknown or other gives 2.
            string sql = "SELECT sum(NumberSuccess) as Completed, sum(NumberInProgress) as InProgress, sum(NumberErrors) as Failed, sum(NumberUnknown) + sum (NumberOther) as Unknown, sum(NumberTotal) - (sum(NumberSuccess) + sum(NumberInProgress) + sum(NumberErrors) + sum(NumberUnknown) + sum(NumberOther)) as NotStarted, sum(NumberTotal) as Total FROM v_DeploymentSummary WHERE DeploymentTime > '{0}'";
            // The format always writes "000" in the seconds place, for example "14:05:000". This
            // makes the comparison start at the top of the minute.
            sql = string.Format(sql, newerThan.ToString("yyyy-MM-dd HH:mm:000")); //added 000 seconds to fix the deployments are not showing on the same day problem
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetDeploymentSummary(DateTime newerThan)
        {
            // Empty manufacturer, version or language parts add no extra space. For example,
            // "Acme", "Tool", "" and "EN" give "Acme Tool EN".
            string sql = "select IIF(Len(PackageManufacturer) > 0, PackageManufacturer + ' ', '') + PackageName + IIF(Len(PackageVersion) > 0, ' ' + PackageVersion, '') +  IIF(Len(PackageLanguage) > 0, ' ' + PackageLanguage, '') as Name, ai.CollectionName, ai.ProgramName, Name0 as 'Computer Name', User_Name0 as 'User Name', LastAcceptanceMessageIDName, LastAcceptanceStateName, LastAcceptanceStatusTime, LastStatusMessageIDName, LastStateName, LastStatusTime, LastExecutionResult from v_ClientAdvertisementStatus cas inner join v_R_System sys on sys.ResourceID = cas.ResourceID inner join v_AdvertisementInfo ai on ai.AdvertisementID = cas.AdvertisementID where LastAcceptanceStatusTime is not null and LastAcceptanceStatusTime >= '{0}' ORDER BY LastAcceptanceStatusTime Desc";
            // The same minute-level cutoff is used here with >=, so deployments accepted during
            // that minute are included.
            sql = string.Format(sql, newerThan.ToString("yyyy-MM-dd HH:mm:000")); //added 000 seconds to fix the deployments are not showing on the same day problem
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static string GetManufacturerByPackageID(string packageID)
        {
            string sql = "SELECT DISTINCT Manufacturer FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package WITH (NOLOCK) WHERE PackageID = @PackageID";
            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@PackageID", packageID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Manufacturer"].ToString();
            else
                return "";
        }

        public static DataTable GetDeviceRelations(string username)
        {
            string sql = "SELECT DISTINCT Relationship.UniqueUserName as UserName, SD.Name0 as DeviceName, SD.DiscArchKey as DeviceType, SD.ItemKey as ResourceID, UG.ItemKey AS UserResourceID, ums.Name as RelationType ";

            sql += "FROM UserMachineRelation AS Relationship ";
            sql += "INNER JOIN User_DISC AS UD ON Relationship.UniqueUserName = UD.Unique_User_Name0 ";
            sql += "INNER JOIN System_DISC SD on SD.ItemKey = Relationship.MachineResourceID ";
            sql += "INNER JOIN User_User_Group_Name_ARR AS UUG ON UD.ItemKey = UUG.ItemKey ";
            sql += "INNER JOIN User_Group_DISC AS UG ON UG.Unique_Usergroup_Name0 = UUG.User_Group_Name0 ";
            sql += "INNER JOIN UserMachineTypeRelation AS MachineRelation ON Relationship.RelationshipResourceID = MachineRelation.RelationshipResourceID ";
            sql += "INNER JOIN vLocalSystemIDXRef AS MG ON Relationship.MachineResourceID = MG.MachineID ";
            sql += "INNER JOIN UserMachineSourceRelation umsr on umsr.RelationshipResourceID = Relationship.RelationshipResourceID ";
            sql += "INNER JOIN UserMachineSources ums on ums.SourceID = umsr.SourceID ";
            sql += "WHERE Relationship.RelationActive = 1 ";
            sql += "AND MachineRelation.TypeID = 1 ";
            sql += "AND Relationship.UniqueUserName = @Username";

            // The name has no leading @, and SqlClient still binds it to @Username.
            SqlParameter user = new SqlParameter("Username", username);

            return SqlHelper.ExecuteDataTable(sql, user);
        }

        public static DataTable GetDeviceRelationsByResourceID(string userResourceID)
        {
            string sql = "SELECT DISTINCT Relationship.UniqueUserName as UserName, SD.Name0 as DeviceName, SD.DiscArchKey as DeviceType, SD.ItemKey as ResourceID, UG.ItemKey AS UserResourceID, ums.Name as RelationType ";

            sql += "FROM UserMachineRelation AS Relationship ";
            sql += "INNER JOIN User_DISC AS UD ON Relationship.UniqueUserName = UD.Unique_User_Name0 ";
            sql += "INNER JOIN System_DISC SD on SD.ItemKey = Relationship.MachineResourceID ";
            sql += "INNER JOIN User_User_Group_Name_ARR AS UUG ON UD.ItemKey = UUG.ItemKey ";
            sql += "INNER JOIN User_Group_DISC AS UG ON UG.Unique_Usergroup_Name0 = UUG.User_Group_Name0 ";
            sql += "INNER JOIN UserMachineTypeRelation AS MachineRelation ON Relationship.RelationshipResourceID = MachineRelation.RelationshipResourceID ";
            sql += "INNER JOIN vLocalSystemIDXRef AS MG ON Relationship.MachineResourceID = MG.MachineID ";
            sql += "INNER JOIN UserMachineSourceRelation umsr on umsr.RelationshipResourceID = Relationship.RelationshipResourceID ";
            sql += "INNER JOIN UserMachineSources ums on ums.SourceID = umsr.SourceID ";
            sql += "WHERE Relationship.RelationActive = 1 ";
            sql += "AND MachineRelation.TypeID = 1 ";
            sql += "AND UD.ItemKey = @UserResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@UserResourceID", userResourceID));
        }

        public static DataTable GetUserRelationsByResourceID(string resourceID)
        {
            string sql = "SELECT DISTINCT UD.ItemKey AS UserResourceID, Relationship.UniqueUserName AS UserName, UD.Full_User_Name0 as UserDisplayName, Relationship.MachineResourceID AS ResourceID, SD.Name0 as DeviceName, SD.DiscArchKey as DeviceType, ums.Name as RelationType, Relationship.RelationActive ";

            sql += "FROM UserMachineRelation AS Relationship ";
            sql += "INNER JOIN User_DISC AS UD ON Relationship.UniqueUserName = UD.Unique_User_Name0 ";
            sql += "INNER JOIN System_DISC SD on SD.ItemKey = Relationship.MachineResourceID ";
            sql += "INNER JOIN UserMachineTypeRelation AS MachineRelation ON Relationship.RelationshipResourceID = MachineRelation.RelationshipResourceID ";
            sql += "INNER JOIN vLocalSystemIDXRef AS MG ON Relationship.MachineResourceID = MG.MachineID ";
            sql += "INNER JOIN UserMachineSourceRelation umsr on umsr.RelationshipResourceID = Relationship.RelationshipResourceID ";
            sql += "INNER JOIN UserMachineSources ums on ums.SourceID = umsr.SourceID ";
            sql += "WHERE MachineRelation.TypeID = 1 ";
            sql += "AND Relationship.MachineResourceID = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceID));
        }

        public static DataTable GetActiveUserRelationsByResourceID(string resourceID)
        {
            string sql = "SELECT DISTINCT UD.ItemKey AS UserResourceID, Relationship.UniqueUserName AS UserName, UD.Full_User_Name0 as UserDisplayName, Relationship.MachineResourceID AS ResourceID, SD.Name0 as DeviceName, SD.DiscArchKey as DeviceType, ums.Name as RelationType ";

            sql += "FROM UserMachineRelation AS Relationship ";
            sql += "INNER JOIN User_DISC AS UD ON Relationship.UniqueUserName = UD.Unique_User_Name0 ";
            sql += "INNER JOIN System_DISC SD on SD.ItemKey = Relationship.MachineResourceID ";
            sql += "INNER JOIN UserMachineTypeRelation AS MachineRelation ON Relationship.RelationshipResourceID = MachineRelation.RelationshipResourceID ";
            sql += "INNER JOIN vLocalSystemIDXRef AS MG ON Relationship.MachineResourceID = MG.MachineID ";
            sql += "INNER JOIN UserMachineSourceRelation umsr on umsr.RelationshipResourceID = Relationship.RelationshipResourceID ";
            sql += "INNER JOIN UserMachineSources ums on ums.SourceID = umsr.SourceID ";
            sql += "WHERE Relationship.RelationActive = 1 ";
            sql += "AND MachineRelation.TypeID = 1 ";
            sql += "AND Relationship.MachineResourceID = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceID));
        }

        public static DataTable GetQueries(bool includeADGroupQueries)
        {
            string sql = "SELECT QueryID, Name " +
                ",[Comments] " +
                ",[TargetClassName] " +
                ",CASE WHEN QueryID LIKE 'SMS%' THEN 'BuiltIn' " +
                "ELSE 'Custom' END AS QueryType " +
                ",CASE WHEN QueryID LIKE 'SMS%' THEN 'Q0' " +
                "ELSE 'Q1' END AS ParentID " +
            "FROM v_Query WHERE TargetClassName IN ({0})";

            string targetClasses = string.Empty;

            // The class list is a fixed literal, so formatting it into IN (...) only ever inserts
            // these quoted names.
            if (includeADGroupQueries)
                targetClasses = "'sms_r_system','sms_r_user','sms_r_usergroup'";
            else
                targetClasses = "'sms_r_system','sms_r_user'";

            DataTable dt = SqlHelper.ExecuteDataTable(string.Format(sql, targetClasses));

            // These rows are appended in select-column order: QueryID, Name, Comments,
            // TargetClassName, QueryType, ParentID. Q0 and Q1 hang under QROOT, giving a
            // two-branch tree of built-in and custom queries. QROOT supplies only five values, so
            // its ParentID stays null and it is the tree's top.
            dt.Rows.Add(new object[] { "Q0", "BuiltIn", "BuiltIn", "", "BuiltIn", "QROOT" });
            dt.Rows.Add(new object[] { "Q1", "Custom", "Custom", "", "Custom", "QROOT" });
            dt.Rows.Add(new object[] { "QROOT", " Queries", "Root", "", "Custom" });
            dt.AcceptChanges();

            return dt;
        }

        public static string GetQueryStatement(string queryID)
        {
            string sql = "SELECT WQL FROM Queries WITH (NOLOCK) WHERE QueryKey = @QueryID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@QueryID", queryID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["WQL"].ToString();
            else
                return "";
        }

        public static string GetQueryType(string queryID)
        {
            string sql = "SELECT Architecture FROM Queries WITH (NOLOCK) WHERE QueryKey = @QueryID";

            DataTable dt = SqlHelper.ExecuteDataTable(sql, CreateParameter("@QueryID", queryID));
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["Architecture"].ToString();
            else
                return "";
        }

        public static DataTable GetGlobalConditionOSTypeList()
        {
            string sql = "select distinct platformTable.LocaleID,";
            sql += "ChildCategory.LocaleID,";
            sql += "platformTable.CI_UniqueID,";
            sql += "platformTable.DisplayName,";
            sql += "ChildCategory.CategoryInstanceID,";
            sql += "ChildCategory.ParentCategoryInstanceID,";
            sql += "ChildCategory.CategoryInstanceName ";
            sql += "from ";
            sql += "fn_ListCategoryInstances(1033) as ParentCategory,";
            sql += "fn_ListCategoryInstances(1033) as ChildCategory,";
            sql += "fn_ListPlatformCIs(1033) as platformTable LEFT OUTER JOIN v_CICategories AS platformTablev_CICategories ";
            sql += "ON platformTable.CI_ID = platformTablev_CICategories.CI_ID ";
            sql += "where((((ParentCategory.CategoryInstanceID = ChildCategory.ParentCategoryInstanceID AND ";
            sql += "ParentCategory.CategoryTypeName = N'Platform') AND ";
            sql += "platformTablev_CICategories.CategoryInstance_UniqueID = ChildCategory.CategoryInstance_UniqueID) AND ";
            sql += "platformTable.IsSupported = 1) AND ";
            sql += "platformTable.PlatformType = 1) ";
            sql += "order by ChildCategory.ParentCategoryInstanceID,";
            sql += "ChildCategory.CategoryInstanceID";

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetPackagePlatforms()
        {
            string sql = "select * from SupportedPlatforms Where ClientSupported=1 and StringId is not null";

            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetConfigMgrAdmins()
        {
            //The only thing I actually use is UserGroupName in the AutoCollections, but they might be used in the future
            string sql = "select * from v_Admins where IsDeleted = 0";
            // The shown code selects every column of non-deleted admins.
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetConfigMgrAdminGroups()
        {
            //The only thing I actually use is UserGroupName in the AutoCollections, but they might be used in the future
            string sql = "select * from v_Admins where IsGroup = 1 and IsDeleted = 0";
            return SqlHelper.ExecuteDataTable(sql);
        }

        public static DataTable GetInventorySummary(string resourceId)
        {
            //Enhanced the query significantly here to add:
            //* Timezone related stuff
            //* HW Scan date UTC
            //* Client Version
            //* Client Healthy In Session
            //* Client Health Result Code
            //* Client Last Health Evaluation Time
            //* Last AV updates to the client
            //* AV Definition Version on Client (AntispywareSignatureVersion)
            //* All IPs non-IPv6 or IPv6 assigned to Device
            //* Root AD Domain that the device belongs to
            //* OU the device belongs to
            //* Primary users assigned to the device 

            string sql = @"
                DECLARE @UserSIDs nvarchar(max)

                SELECT @UserSIDs = COALESCE(@UserSIDs + ',', '') + CAST(SIDs.[AdminID] AS nvarchar(50))
                FROM (SELECT DISTINCT [AdminID] FROM [RBAC_Admins]) SIDs;

                WITH CollectionMembership (CollectionName, ItemKey) 
                AS 
                (
                  SELECT COLL.Name AS CollectionName, FCM.ResourceID AS ItemKey
                  FROM fn_rbac_FullCollectionMembership(@UserSIDs) FCM
                  INNER JOIN fn_rbac_Collection(@UserSIDs) COLL ON FCM.CollectionID = COLL.CollectionID
                )
                SELECT 
                 D.Name0 AS ComputerName,
                USS.LastScanTime AS LastScanDate,
				GSWS.LastHWScan AS LastHWScanDate,
				DATEADD(MINUTE,-GSWS.TimezoneOffset,GSWS.LastHWScan) AS LastHWScanDateUtc,
                CDS.ClientVersion AS ClientVersion, 
                CASE WHEN H.HealthCheckDescription = 'Success' THEN 1 ELSE 0 END AS ClientHealthy,
				H.ResultCode AS ClientHealthResultCode,
				H.EvalTime AS ClientLastHealthEvaluationTime,
                CASE WHEN AHS.LastQuickScanAge > AHS.LastFullScanAge 
                THEN AHS.LastQuickScanAge ELSE AHS.LastFullScanAge
                END AS AVLastRun,
                AHS.AntispywareSignatureVersion AS AVDefinitions,
                STUFF((
                SELECT '|' + IP.IP_Addresses0 FROM [System_IP_Address_ARR] IP 
                WHERE IP.ItemKey = D.ItemKey FOR XML PATH('')
                ), 1, 1, '') AS IpAddresses,
                D.Full_Domain_Name0 AS Domain,
                SCN.System_Container_Name0 AS OrganizationalUnit,
                STUFF((
                SELECT '|' + [UniqueUserName] FROM UserMachineRelation UMR
                WHERE UMR.RelationActive = 1
                AND UMR.MachineResourceID = D.ItemKey FOR XML PATH('')
                ), 1, 1, '') AS PrimaryUsers
            FROM System_DISC D
            LEFT JOIN ClientDeploymentState CDS ON CDS.SMSID = D.SMS_Unique_Identifier0
            LEFT JOIN Update_ScanStatus USS ON USS.MachineID = D.ItemKey
            LEFT JOIN EP_AntimalwareHealthStatus AHS ON AHS.MachineID = D.ItemKey
            LEFT JOIN System_System_Container_Name_A SCN ON SCN.ItemKey = D.ItemKey
			LEFT JOIN v_GS_WORKSTATION_STATUS GSWS ON GSWS.ResourceID = D.ItemKey
            OUTER APPLY
            (
                SELECT TOP 1 HCI.HealthCheckDescription, ER.EvalTime, ER.ResultCode FROM dbo.CH_EvalResults ER
                LEFT JOIN CH_HealthCheckInfo HCI ON HCI.HealthCheckID = ER.HealthCheckID
                WHERE MachineID = D.ItemKey
            ) AS H
            WHERE d.ItemKey = @ResourceID";
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        public static DataTable GetInventoryHardware(string resourceId)
        {
            // The statement is assembled at run time so that D.SerialNumber is referenced only
            // when System_DISC has that column. A static reference to a missing column would make
            // the whole batch fail to compile. Inside these literals every single quote is
            // doubled, so ''|'' reaches sp_executesql as '|'.
            string sql = @"
                DECLARE @Part1 nvarchar(max) = 'SELECT 
	                CASE WHEN vCS.ClientActiveStatus = 1 THEN DATEDIFF(minute, vCS.LastActiveTime, GETUTCDATE()) ELSE 0 END AS Uptime,
	                STUFF((
		                SELECT ''|'' + SCUD.SystemConsoleUser00
		                FROM System_DATA AS SData WITH (NOLOCK)
		                INNER JOIN System_DISC AS SDisc WITH (NOLOCK) ON SDisc.ItemKey = SData.MachineID
		                INNER JOIN WorkstationStatus_DATA AS WSD WITH (NOLOCK) ON WSD.MachineID = SData.MachineID
		                INNER JOIN SYSTEM_CONSOLE_USER_DATA AS SCUD WITH (NOLOCK) ON SCUD.MachineID = SData.MachineID
		                WHERE SDisc.Client0 = 1 AND SDisc.Obsolete0 = 0 AND SDisc.Decommissioned0 = 0 
		                AND ((SDisc.ItemKey < 16777216) OR (SDisc.ItemKey BETWEEN 16777216 AND 33554431) OR (SDisc.ItemKey >= 2030043136))
		                AND (SCUD.SystemConsoleUser00 NOT LIKE ''NT AUTHORITY\\%'')
		                AND SData.MachineID = D.ItemKey
		                FOR XML PATH('''')
	                ), 1, 1, '''') AS LoggedInUsers,
	                CSD.Manufacturer00 AS Manufacturer,
	                CSD.Model00 AS Model,
	                ';

                DECLARE @Part2 nvarchar(max) = ''''' AS SerialNumber,';

                IF  EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'System_DISC' AND COLUMN_NAME = 'SerialNumber')
                BEGIN
	                SET @Part2 = 'D.SerialNumber,';
                END

                DECLARE @Part3 nvarchar(max) = '
	                STUFF((
		                SELECT ''|'' + CPU.Name00 FROM Processor_DATA CPU 
		                WHERE CPU.MachineID = D.ItemKey FOR XML PATH('''')
	                ), 1, 1, '''') AS CPUs,
	                STUFF((
		                SELECT ''|'' + LDD.Name00 
		                + '','' + CONVERT(nvarchar(25), ISNULL(LDD.Size00, ''-1'')) 
		                + '','' + CONVERT(nvarchar(25), ISNULL(LDD.FreeSpace00, ''-1'')) 
		                FROM Logical_Disk_DATA LDD
		                WHERE LDD.MachineID = D.ItemKey AND LDD.DriveType00 NOT IN (2, 5) FOR XML PATH('''') 
	                ), 1, 1, '''') AS DiskSpace,
	                PMD.TotalPhysicalMemory00 AS TotalMemory,
	                PMD.AvailableVirtualMemory00 AS AvailableMemory,
	                OSD.Caption00 AS OperatingSystem,
	                OSD.CSDVersion00 AS OperatingSystemServicePack,
	                PBD.Version00 AS BiosVersion,
	                D.Is_Virtual_Machine0 AS IsVM,
	                D.Virtual_Machine_Host_Name0 AS VMHost,
	                SED.ChassisTypes00 AS Chassis
	                FROM System_DISC D
	                LEFT JOIN Computer_System_DATA CSD ON CSD.MachineID = D.ItemKey
	                LEFT JOIN PC_Memory_DATA PMD ON PMD.MachineID = D.ItemKey
	                LEFT JOIN Operating_System_DATA OSD ON OSD.MachineID = D.ItemKey
	                LEFT JOIN PC_BIOS_DATA PBD ON PBD.MachineID = D.ItemKey
	                LEFT JOIN System_Enclosure_DATA SED ON SED.MachineID = D.ItemKey
	                LEFT JOIN v_CH_ClientSummary vCS ON vCS.ResourceID = D.ItemKey
	                LEFT JOIN VIRTUAL_MACHINE_EXT_DATA VMED ON VMED.MachineID = vCS.ResourceID
                    WHERE D.ItemKey = @ItemKey';

                DECLARE @Statement nvarchar(max) = @Part1 + @Part2 + @Part3;

                EXEC sp_executesql @Statement, N'@ItemKey nvarchar(50)', @ItemKey = @ResourceID;";

            // The @ResourceID given here is passed on to the dynamic statement as @ItemKey
            // nvarchar(50). The value is never spliced into the statement text.
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        public static DataTable GetInventorySoftware(string resourceId)
        {
            string sql = @"
                DECLARE @UserSIDs nvarchar(max)

                SELECT @UserSIDs = COALESCE(@UserSIDs + ',', '') + CAST(SIDs.[AdminID] AS nvarchar(50))
                FROM (SELECT DISTINCT [AdminID] FROM [RBAC_Admins]) SIDs;

                SELECT DISTINCT 'Installed' AS [Type], [DisplayName00] AS Name, [Version00] AS [Version], [InstallDate00] AS InstallDate
                FROM
                (
                    SELECT [MachineID],[DisplayName00],[InstallDate00],[Version00]
                    FROM [dbo].[Add_Remove_Programs_DATA]
                    UNION ALL
                    SELECT [MachineID],[DisplayName00],[InstallDate00],[Version00]
                    FROM [dbo].[Add_Remove_Programs_64_DATA]
                ) P
                WHERE P.MachineID = @ResourceID
  
                UNION ALL

                SELECT DISTINCT 'Available' AS [Type], SP.Name AS Name, '' AS [Version], '' AS InstallDate
                FROM System_DISC SD WITH (NOLOCK)
                INNER JOIN CollectionMembers CM WITH (NOLOCK) ON SD.ItemKey = CM.MachineID
                INNER JOIN Collections C WITH (NOLOCK) ON CM.SiteID = C.SiteID
                INNER JOIN ProgramOffers PO WITH (NOLOCK) ON PO.CollectionID = C.SiteID 
                    AND PO.[Action] <> 3
                INNER JOIN SMSPackages SP WITH (NOLOCK) ON SP.PkgID = PO.PkgID
                    AND SP.[Action] <> 3
                WHERE SD.DiscArchKey = CM.ArchitectureKey
                    AND SD.Decommissioned0 = 0
                    AND ((SD.ItemKey < 16777216) OR (SD.ItemKey BETWEEN 16777216 AND 33554431) OR (SD.ItemKey >= 2030043136))
                AND SD.ItemKey = @ResourceID

                UNION ALL

                SELECT 'Running' AS [Type], SData.DisplayName00 AS Name, '' AS [Version], '' AS InstallDate
                FROM Services_DATA SData
                WHERE SData.MachineID = @ResourceID

                UNION ALL

                SELECT 'Deployed' AS [Type], ds.SoftwareName AS Name, '' AS [Version], '' AS InstallDate
                FROM fn_rbac_R_System(@UserSIDs) sd
                INNER JOIN fn_rbac_FullCollectionMembership(@UserSIDs) cm ON cm.ResourceID = sd.ResourceID
                INNER JOIN fn_rbac_DeploymentSummary(1033, @UserSIDs) ds ON ds.CollectionID = cm.CollectionID AND ds.FeatureType = 1
                INNER JOIN fn_rbac_CIAssignment(@UserSIDs) cia ON cia.AssignmentID = ds.AssignmentID
                WHERE Client0 = 1
                AND sd.ResourceID = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        public static DataTable GetInventoryNetwork(string resourceId)
        {
            string sql = @"
                SELECT NCard.[Name00] AS Name
                      ,ND.[DefaultIPGateway00] AS Gateway
                      ,ND.[IPAddress00] AS IPAddress
                      ,ND.[IPSubnet00] AS IPSubnet
                      ,ND.[MACAddress00] AS MACAddress
                      ,ND.[DHCPServer00] AS DHCPServer
                      ,ND.[DNSHostName00] AS DNSHostName
                FROM [Network_DATA] ND
                LEFT JOIN Netcard_DATA NCard ON NCard.DeviceID00 = ND.Index00 AND NCard.MachineID = ND.MachineID
                WHERE 
                (
                  ND.DefaultIPGateway00 IS NOT NULL OR 
                  ND.IPAddress00 IS NOT NULL OR
                  ND.IPSubnet00 IS NOT NULL OR
                  ND.MACAddress00 IS NOT NULL OR
                  ND.DHCPServer00 IS NOT NULL OR
                  ND.DNSHostName00 IS NOT NULL
                ) 
                AND ND.IPEnabled00 = 1
                AND ND.ServiceName00 = 'netvsc'
                AND ND.[MachineID] = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        public static DataTable GetInventoryClient(string resourceId)
        {
            string sql = @"
                DECLARE @UserSIDs nvarchar(max)

                SELECT @UserSIDs = COALESCE(@UserSIDs + ',', '') + CAST(SIDs.[AdminID] AS nvarchar(50))
                FROM (SELECT DISTINCT [AdminID] FROM [RBAC_Admins]) SIDs;

                WITH Updates (Name, Installed, MachineID)
                AS
                (
                    SELECT UI.Title, Installed = (CASE WHEN CSS.[Status] = 3 THEN 1 ELSE 0 END), CSS.ResourceID
                    FROM fn_rbac_UpdateComplianceStatus(@UserSIDs) CSS
                    JOIN fn_rbac_UpdateInfo(1033, @UserSIDs) UI ON UI.CI_ID = CSS.CI_ID
                    JOIN fn_rbac_CICategoryInfo_All(1033, @UserSIDs) VND ON VND.CI_ID = ui.CI_ID AND VND.CategoryTypeName = 'Company'
                    JOIN fn_rbac_CICategoryInfo_All(1033, @UserSIDs) CLS ON CLS.CI_ID = ui.CI_ID AND CLS.CategoryTypeName = 'UpdateClassification'
                )
                SELECT
                    CDS.ClientVersion AS ClientVersion, 
                    CDS.DeploymentEndTime AS ClientInstalled,
                    H.EvalTime AS ClientLastHealthEvaluationTime,
                    CASE WHEN H.HealthCheckDescription = 'Success' THEN 1 ELSE 0 END AS ClientHealthy,
                    STUFF((
                        SELECT '|' + Updates.Name FROM Updates
                        WHERE Updates.MachineID = D.ItemKey AND Updates.Installed = 1 FOR XML PATH('')
                    ), 1, 1, '') AS UpdatesApplied,
                    STUFF((
                        SELECT '|' + Updates.Name FROM Updates
                        WHERE Updates.MachineID = D.ItemKey AND Updates.Installed = 0 FOR XML PATH('')
                    ), 1, 1, '') AS UpdatesAvailable,
                    STUFF((
                        SELECT '|' + COLL.Name 
                        FROM fn_rbac_FullCollectionMembership(@UserSIDs) FCM
                        INNER JOIN fn_rbac_Collection(@UserSIDs) COLL ON FCM.CollectionID = COLL.CollectionID
                        WHERE FCM.ResourceID = D.ItemKey
                        FOR XML PATH('')  
                    ), 1, 1, '') AS CollectionNames
                FROM System_DISC D
                LEFT JOIN ClientDeploymentState CDS ON CDS.SMSID = D.SMS_Unique_Identifier0
                OUTER APPLY
                (
                    SELECT TOP 1 HCI.HealthCheckDescription, ER.EvalTime FROM dbo.CH_EvalResults ER
                    LEFT JOIN CH_HealthCheckInfo HCI ON HCI.HealthCheckID = ER.HealthCheckID
                    WHERE MachineID = D.ItemKey
                ) AS H
                WHERE D.ItemKey = @ResourceID";

            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ResourceID", resourceId));
        }

        public static DataTable GetSoftwareDeploymentsForMachine(string strComputerName) {
            // Both parts are declared nvarchar(max) before they are joined. This keeps the
            // combined statement, which is far longer than 4000 characters, from being cut short.
            // Quotes inside the parts are doubled, so '''' reaches sp_executesql as ''.
            string sql = @"
                DECLARE @Part1 nvarchar(max) = 'WITH dsum as ( 
					  SELECT MAX(dsc.CollectionID) as CollectionID,  
							 dsc.OfferID,  
							 MAX(dsc.ModelID) as ModelID,  
							 dsc.AssignmentID, 
							 MAX(co.CollectionName) AS CollectionName,  
							 MAX(dsc.Description) AS SoftwareName,  
							 MAX(dsc.DeploymentTime) AS DeploymentTime, 
							 MAX(dsc.ModificationTime) as ModificationTime,  
							 MAX(dsc.Type) AS FeatureType,  
							 MAX(dsc.SummaryType) AS SummaryType,  
							 MAX(dsc.DeploymentIntent) AS DeploymentIntent, 
							 SUM(dsc.NumberInstalled) AS NumberSuccess,  
							 SUM(dsc.NumberInProgress) AS NumberInProgress,  
							 SUM(dsc.NumberUnknown) AS NumberUnknown, 
							 SUM(dsc.NumberErrors) AS NumberErrors,  
							 SUM(dsc.NumberReqsNotMet) as NumberOther, 
							 MAX(dsc.SummarizationTime) as SummarizationTime  
					  FROM dbo.DeploymentSummary AS dsc INNER JOIN 
						   dbo.Collections AS co ON dsc.CollectionID = co.SiteID 
					  WHERE dsc.Type NOT IN (2, 3, 5, 7) /* Exclude Classic and SUM Deployments */  
						AND (dsc.SummaryType=1 or (dsc.SummaryType=2 and dsc.SiteNumber = (SELECT TOP 1 [SiteNumber] FROM [SMSData]))) 
				 GROUP BY dsc.OfferID, dsc.AssignmentID),
				 tempDeploymentStatusView as 
				 (  
 
					 SELECT CollectionID, 
						OfferID, 
						cipolicy.ModelID as PolicyModelID,    
						dsum.ModelID,  
						dsum.AssignmentID,  
						CollectionName,  
						dsum.SoftwareName,  
						DeploymentTime,  
						cia.CreationTime, 
						ModificationTime,  
						FeatureType,  
						SummaryType, 
						DeploymentIntent,  
						cia.EnforcementDeadline,  
						NumberSuccess,  
						NumberInProgress, 
						CASE WHEN OfferTypeID=2 THEN 0 
								 ELSE NumberUnknown  
						END AS NumberUnknown,  
						NumberErrors,  
						NumberOther, 
						NumberSuccess + NumberInProgress + NumberUnknown + NumberOther + NumberErrors as NumberTotal, 
						SummarizationTime,  
						NULL AS ProgramName,  
						ccp.PkgID as PackageID  
					 FROM dsum  
					 INNER JOIN CI_CIAssignments cia on dsum.AssignmentID = cia.AssignmentID  
					 INNER JOIN CI_AssignmentTargetedCIs cit on cit.AssignmentID = dsum.AssignmentID 
					 INNER JOIN CI_ConfigurationItems cipolicy on cipolicy.CI_ID = cit.ActualCI_ID 
					 LEFT JOIN CIContentPackage ccp on ccp.CI_ID = cit.CI_ID  
					 WHERE cia.IsTombstoned = 0  
  
					 UNION ALL  
  
					 SELECT distinct co.SiteID as CollectionID,   
							'''' as OfferID, 
							cipolicy.ModelID as PolicyModelID,    
							ci.ModelID as ModelID,   
							cia.AssignmentID,   
							co.CollectionName,   
							'''' as SoftwareName,   
							cia.StartTime as DeploymentTime,   
							cia.CreationTime,   
							cia.LastModificationTime as ModificationTime,   
							CASE WHEN ci.CIType_ID = 2 THEN 6  
								 WHEN ci.CIType_ID = 10 THEN 1  
								 WHEN ci.CIType_ID = 50 THEN 11 
								 END as FeatureType,          
							case when co.CollectionType = 2 then 1  
								 when co.CollectionType = 1 then 2  
								 else 0  
								 end as SummaryType, 
							CASE WHEN OfferTypeID=0 THEN 1  
								 WHEN OfferTypeID=2 THEN 2  
								 WHEN OfferTypeID=3 THEN 3 
								 ELSE 0 
								 END as DeploymentIntent,  
							cia.EnforcementDeadline as EnforcementDeadline,  
							NULL as NumberSuccess,  
							Null as NumberInProgress,  
							NULL as NumberUnknown,  
							NULL as NumberErrors,  
							NULL as NumberOther, 
							NULL as NumberTotal,  
							NULL as SummarizationTime, 
							NULL AS ProgramName,  
							ccp.PkgID as PackageID  
					 from CI_CIAssignments cia   
					 inner join CI_AssignmentTargetedCIs cit on cia.AssignmentID = cit.AssignmentID 
					 INNER JOIN CI_ConfigurationItems cipolicy on cipolicy.CI_ID = cit.ActualCI_ID  
					 LEFT JOIN CIContentPackage ccp on ccp.CI_ID = cit.CI_ID  
					 INNER JOIN vSMS_ConfigurationItems ci ON cit.CI_ID = ci.CI_ID  
					 inner join Collections co on co.CollectionID = cia.TargetCollectionID  
					 where (ci.CIType_ID = 2 or ci.CIType_ID = 10 or ci.CIType_ID = 50) and not exists (select 1 from dsum where dsum.AssignmentID = cia.AssignmentID) and cia.IsTombstoned = 0  
  
					UNION ALL  
						--  
						-- Query Classic Deployments (previously known as Advertisements)  
						--  
						SELECT   
							MIN(cd.CollectionID)          AS CollectionID,  
							cd.DeploymentID               AS OfferID, 
							0 /* Not Applicable */        AS PolicyModelID,           
							0 /* Not Applicable */        AS ModelID,  
							0  /* Not Applicable */       AS AssignmentID,        
							MIN(cd.CollectionName)        AS CollectionName,  
							CASE  
								WHEN MIN(cd.IsTaskSequenceDeployment) = 1 THEN MIN(cd.PackageName)  
								ELSE MIN(cd.PackageName) + N'' ('' + MIN(cd.ProgramName) + N'')''  
							END                           AS [SoftwareName],  
							MAX(cd.DeploymentTime)        AS DeploymentTime,  
							NULL /* Not Applicable */     AS CreationTime,  
							MAX(cd.ModificationTime)      AS ModificationTime,  
							CASE   
								WHEN MIN(cd.IsDeviceDeployment) = 1         THEN 3 /* Device Program */  
								WHEN MIN(cd.IsTaskSequenceDeployment) = 1   THEN 7 /* Task Sequence */  
								ELSE 2                                             /* Program */  
							END                           AS FeatureType, 
							CASE  
								WHEN MIN(IsDeviceDeployment) = 1 THEN  1  
								ELSE 2 
							END                           AS SummaryType, 
							MIN(cd.Purpose)               AS DeploymentIntent, 
							MIN(cd.DeadlineTime)          AS EnforcementDeadline, 
							SUM(dsc.NumberInstalled)      AS NumberSuccess, 
							SUM(dsc.NumberInProgress)     AS NumberInProgress, 
							CASE  
								WHEN MIN(cd.Purpose) = 2 THEN 0 
								ELSE SUM(dsc.NumberUnknown) 
							END AS NumberUnknown, 
							SUM(dsc.NumberErrors)         AS NumberErrors, 
							SUM(dsc.NumberReqsNotMet)     AS NumberOther, 
							SUM(NumberInstalled) + SUM(NumberInProgress) + SUM(NumberUnknown) + SUM(NumberReqsNotMet) + SUM(NumberErrors) as NumberTotal, 
							MAX(dsc.SummarizationTime)    AS SummarizationTime, 
							MIN(cd.ProgramName)           AS ProgramName, 
							MIN(cd.PackageID)             AS PackageID 
						FROM vClassicDeployments cd 
						LEFT JOIN DeploymentSummary dsc ON (dsc.OfferID = cd.DeploymentID AND dsc.Type IN (2, 3, 7)) 
						GROUP BY cd.DeploymentID 
 
					UNION ALL 
 
						-- SUM deployment summaries  
						select distinct  
							a.CollectionID, 
							OfferID='''', 
							PolicyModelID=ci.ModelId,   
							ModelID=ci.ModelId,  
							a.AssignmentID,  
							a.CollectionName,  
							'''' AS [SoftwareName],  
							DeploymentTime=a.StartTime,  
							CreationTime=a.CreationTime,  
							ModificationTime=a.LastModificationTime,  
							FeatureType=5,  
							SummaryType=1, 
							DeploymentIntent=case when a.EnforcementDeadline is not null then 1 else 2 end,  
							a.EnforcementDeadline,  
							NumberSuccess=ISNULL(NumSuccess, 0),  
							NumberInProgress=ISNULL(NumInProgress, 0),  
							NumberUnknown=ISNULL(NumUnknown, 0),  
							NumberErrors=ISNULL(NumError, 0),  
							NumberOther=ISNULL(NumReqsNotMet, 0),  
							NumberTotal=(ISNULL(NumSuccess, 0) + ISNULL(NumInProgress, 0) + ISNULL(NumUnknown, 0) + ISNULL(NumError, 0) + ISNULL(NumReqsNotMet, 0)), 
							SummarizationTime,  
							ProgramName='''',         
							PackageID='''' 
						from v_CIAssignment a  
						left join CI_AssignmentTargetedGroups atg on atg.AssignmentID=a.AssignmentID 
						left join CI_AssignmentTargetedCIs atc on atc.AssignmentID=a.AssignmentID           
						left join v_CIAssignmentSummary cas on cas.AssignmentID=a.AssignmentID  
						left join CI_ConfigurationItems ci on ci.CI_ID = ISNULL(atg.CI_ID, atc.CI_id) 
						where a.AssignmentType in (1,5) 
				) '

                DECLARE @Part2 nvarchar(max) = '
					                SELECT Distinct 
						                col.CollectionID,
						                cols.Name as CollectionName, 
						                (case when tempDeploymentStatusView.SoftwareName is not null AND tempDeploymentStatusView.SoftwareName != '''' then tempDeploymentStatusView.SoftwareName
							                when tempDeploymentStatusView.ProgramName is not null AND tempDeploymentStatusView.ProgramName  != '''' then tempDeploymentStatusView.ProgramName
							                else pkg.Name 
						                end) as ProgramName,
						                (case when pkg.Name is null
							                then tempDeploymentStatusView.ProgramName
							                else pkg.Name
						                end) as PackageName,
                                        pkg.PackageID,
										CASE WHEN DeploymentIntent = 1 THEN ''Required'' ELSE ''Available'' END AS Program,
				                        CASE 
											WHEN FeatureType = 1 THEN ''Application'' 
											WHEN FeatureType = 2 THEN ''Program''
											WHEN FeatureType = 7 THEN ''Task Sequence''
											ELSE ''UNKNOWN'' 
										END AS FeatureType, 
										CASE WHEN NumberErrors > 0 THEN 0
											WHEN NumberInProgress > 0 THEN 1
											WHEN NumberUnknown > 0 THEN 2
											WHEN NumberOther > 0 THEN 3
											ELSE 4
										END AS [Status],
                                        COALESCE(ProgramName, ''Install'') AS Action, 
										NumberSuccess,
										NumberInProgress,
										NumberUnknown,
										NumberErrors,
										NumberOther

					                FROM v_R_System sys WITH (NOLOCK) 
					                INNER JOIN v_FullCollectionMembership col WITH (NOLOCK) ON sys.ResourceID = col.ResourceID 
					                INNER JOIN v_Collection cols WITH (NOLOCK) ON col.CollectionID = cols.CollectionID 
					                INNER JOIN tempDeploymentStatusView WITH (NOLOCK) ON tempDeploymentStatusView.CollectionID = cols.CollectionID
						                AND sys.ResourceType = col.ResourceType 
					                INNER JOIN v_Package pkg WITH (NOLOCK) ON pkg.PackageID = tempDeploymentStatusView.PackageID 
					                where sys.Name0 = @ComputerName
					                order by ProgramName' 
 
                    DECLARE @Statement nvarchar(max) = @Part1 + @Part2

                    EXEC sp_executesql @Statement, N'@ComputerName nvarchar(256)', @ComputerName = @ComputerName";

            // The computer name travels as @ComputerName nvarchar(256) into the dynamic statement.
            // The inner join on v_Package drops any deployment row whose PackageID is NULL.
            // [Status] picks the worst state first: 1 error and 5 in progress gives 0, while 0
            // errors and 5 in progress gives 1.
            return SqlHelper.ExecuteDataTable(sql, CreateParameter("@ComputerName", strComputerName));
        }

    }
}
