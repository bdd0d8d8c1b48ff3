using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using GarneRel.Core;
using GarneRel.Core.DAL;
using System.Collections;


namespace GarneRel.MDT
{
    /// <summary>
    /// Static data-access helpers for the deployment database. Every value put into a query string
    /// goes through EscapeSqlValue, and every column name goes through QuoteSqlIdentifier, because
    /// the SQL is built by string formatting rather than with parameters.
    /// </summary>
    public static class Query
    {

        /// <summary>
        /// Gets last modified time stamp of table.
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>DateTime</returns>
        public static DateTime GetLastTableUpdate(string tableName)
        {
            try
            {
                // Reads the last write time from the index usage statistics for the current
                // database. Those statistics are reset when the server restarts, so a table with
                // no writes since then returns no row.
                string SQLQuery = string.Format("SELECT DISTINCT t.name, last_user_update FROM sys.dm_db_index_usage_stats i JOIN sys.tables t ON (t.object_id = i.object_id) WHERE database_id = db_id() AND name = '{0}'",EscapeSqlValue(tableName));
                DataTable LastUpdateTable = SqlHelper.ExecuteDataTable(SQLQuery);

                // Zero rows (no writes recorded) or more than one row both fall back to the 1970
                // epoch, so callers always get a comparable date and never null.
                if (LastUpdateTable.Rows.Count == 1)
                    return DateTime.Parse(LastUpdateTable.Rows[0]["last_user_update"].ToString());
                else
                    return new DateTime(1970, 1, 1);
                
            }
            catch (Exception)
            {
                // Any failure, including a parse error or a lack of permission on the DMV, is
                // treated as "never updated" instead of being raised.
                return new DateTime(1970, 1, 1);
            }
        }
        
        /// <summary>
        /// Gets details for a computer
        /// </summary>
        /// <returns>A datatable containing details of all computers.</returns>
        public static DataTable GetComputers()
        {
            string SQLQuery = "SELECT * FROM ComputerSettings WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets all computer objects
        /// </summary>
        /// <returns>A datatable containing details of all computers.</returns>
        public static DataTable GetAllComputers()
        {
            string SQLQuery = "SELECT * FROM ComputerIdentity WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets details for a computer by specified search criteria.
        /// </summary>
        /// <param name="ColumnName">Column name</param>
        /// <param name="Value">Specified value</param>
        /// <returns>A datatable containing details of computers matching the specified list of columns and their required values.</returns>
        public static DataTable GetComputerSettings(string ColumnName, string Value)
        {
            // LIKE is used rather than equality, so % and _ in Value act as wildcards. Only quotes
            // are escaped, so "00:11%" could match several MAC addresses.
            string SQLQuery = "SELECT * FROM ComputerSettings WITH (NOLOCK) WHERE {0} like '{1}'";
            SQLQuery = string.Format(SQLQuery, QuoteSqlIdentifier(ColumnName), EscapeSqlValue(Value));
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets all computer settings properties.
        /// </summary>
        /// <returns>A datatable containing details of all computers.</returns>
        public static DataTable GetComputerSettings()
        {
            string SQLQuery = "SELECT MachineObjectOU, UUID, MacAddress,ComputerName,OSDComputerName FROM ComputerSettings WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets a computer ID by the specified MAC address.
        /// </summary>
        /// <param name="MACAddress">MAC address</param>
        /// <returns>Integer value for the computer ID.</returns>
        public static int GetComputerIDByMACAddress(string MACAddress)
        {
            DataTable SQLResult = Query.GetComputerSettings("MacAddress", MACAddress);

            // An ID is returned only when exactly one row matches. Zero rows or duplicates both
            // give 0, so callers cannot tell "missing" from "ambiguous".
            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["ID"];
            else
                return 0;
        }

        /// <summary>
        /// Returns a list of computers by the specifed MAC address.
        /// </summary>
        /// <param name="MACAddress">MAC address</param>
        /// <returns>A list of computers</returns>
        public static IList<string> GetComputersByMACAddress(string MACAddress)
        {
            List<string> Computerlist = new List<string>();
            DataTable CompResult = Query.GetComputerSettings("MacAddress", MACAddress);

            foreach (DataRow row in CompResult.Rows)
            {
                // The OSD name takes precedence over the plain computer name. A row where both are
                // empty is left out of the list.
                string ActiveComputerName = row["OSDComputerName"].ToString() != string.Empty ? row["OSDComputerName"].ToString() : row["ComputerName"].ToString();
                if (ActiveComputerName != string.Empty)
                    Computerlist.Add(ActiveComputerName);
            }
            return Computerlist;
        }

        /// <summary>
        /// Returns a list of computers by the specifed SMBIOS GUID
        /// </summary>
        /// <param name="SMBIOSGUID">SMBIOSGUID</param>
        /// <returns>A list of computers</returns>
        public static IList<string> GetComputersBySMBIOSGUID(string SMBIOSGUID)
        {
            List<string> Computerlist = new List<string>();
            DataTable CompResult = Query.GetComputerSettings("UUID", SMBIOSGUID);

            foreach (DataRow row in CompResult.Rows)
            {
                string ActiveComputerName = row["OSDComputerName"].ToString() != string.Empty ? row["OSDComputerName"].ToString() : row["ComputerName"].ToString();
                if (ActiveComputerName != string.Empty)
                    Computerlist.Add(ActiveComputerName);
            }
            return Computerlist;
        }

        /// <summary>
        /// Gets a computer ID by the specified SMBIOS GUID.
        /// </summary>
        /// <param name="SMBIOSGUID">SMBIOS GUID</param>
        /// <returns>Integer value for the computer ID.</returns>
        public static int GetComputerIDBySMBIOSGUID(string SMBIOSGUID)
        {
            DataTable SQLResult = Query.GetComputerSettings("UUID", SMBIOSGUID);

            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["ID"];
            else
                return 0;
        }

        /// <summary>
        /// Gets a computer ID by the specified computer name.
        /// </summary>
        /// <param name="Name">Computer name</param>
        /// <returns>Integer value for the computer ID.</returns>
        public static int GetComputerIDByName(string Name)
        {
            DataTable SQLResult = Query.GetComputerSettings("ComputerName", Name);

            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["ID"];
            else
                return 0;
        }

        /// <summary>
        /// Gets a computers MAC address by the specifed ID.
        /// </summary>
        /// <param name="ID">Computer ID</param>
        /// <returns>MAC address</returns>
        public static string GetMACAddress(int id)
        {
            // The ID passes through the LIKE lookup as text. An integer holds no wildcard
            // characters, so this behaves as an exact match.
            DataTable SQLResult = Query.GetComputerSettings("ID", id.ToString());

            if (SQLResult.Rows.Count == 1)
                return (string)SQLResult.Rows[0]["MacAddress"];
            else
                return "";
        }

        /// <summary>
        /// Gets a computers UUID by the specifed ID.
        /// </summary>
        /// <param name="ID">Computer ID</param>
        /// <returns>UUID</returns>
        public static string GetUUID(int id)
        {
            DataTable SQLResult = Query.GetComputerSettings("ID", id.ToString());
            string UUID = string.Empty;

            // Unlike its sibling methods, this takes the first row whenever there is at least one,
            // instead of requiring exactly one.
            if (SQLResult.Rows.Count > 0)
            {
                // A database NULL comes back as DBNull, not null, so this check always passes and
                // a NULL UUID becomes an empty string through ToString.
                if ((SQLResult.Rows[0]["UUID"] != null))
                    UUID = SQLResult.Rows[0]["UUID"].ToString();

                 return UUID;
            }
            else
                return "";
        }

        /// <summary>
        /// Gets a computers name by the specifed ID.
        /// </summary>
        /// <param name="ID">Computer ID</param>
        /// <returns>Computer name</returns>
        public static string GetComputerName(int id)
        {
            DataTable SQLResult = Query.GetComputerSettings("ID", id.ToString());

            if (SQLResult.Rows.Count == 1)
                return (string)(SQLResult.Rows[0]["OSDComputerName"] ?? SQLResult.Rows[0]["ComputerName"]);
            else
                return "";
        }

        /// <summary>
        /// Gets computer identity by the specifed settings columns.
        /// </summary>
        /// <param name="ColumnName">Column Name to Search</param>
        /// <param name="Value">Value to Search On</param>
        /// <returns>Computer Identity</returns>
        public static int ComputerExists(string ColumnName, string Value)
        {
            // TOP 1 means duplicate matches still give an ID, namely the first row the server
            // returns, unlike the Settings lookups that demand exactly one row.
            string SQLQuery = "SELECT TOP 1 * FROM ComputerIdentity WITH (NOLOCK) WHERE {0} = '{1}'";
            SQLQuery = string.Format(SQLQuery, QuoteSqlIdentifier(ColumnName), EscapeSqlValue(Value));
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);
           
            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["ID"];
            else
                return 0;
        }

        /// <summary>
        /// Gets a requested computer property value.
        /// </summary>
        /// <param name="ID">Computer ID</param>
        /// <param name="ColumnName">Column name</param>
        /// <returns>Value</returns>
        public static string GetComputerIdentityProperty(int id, string ColumnName)
        {
            string SQLQuery = "SELECT {0} FROM ComputerIdentity WITH (NOLOCK) WHERE ID = {1}";
            SQLQuery = string.Format(SQLQuery, QuoteSqlIdentifier(ColumnName), id);
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            if (SQLResult.Rows.Count == 1)
                return SQLResult.Rows[0][ColumnName].ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Creates a new computer
        /// </summary>
        /// <param name="OSDComputerName">Computer Name</param>
        /// <param name="AssetTag">Asset Tag Number</param>
        /// <param name="UUID">UUID</param>
        /// <param name="SerialNumber">Serial Number</param>
        /// <param name="MacAddress">MAC Address</param>
        public static void CreateComputer(string OSDComputerName, string AssetTag, string UUID, string SerialNumber, string MacAddress)
        {

            // The identity row must be inserted first. The Settings insert below looks up the new
            // ID by Description, so the two inserts cannot be reordered.
            string SQLQuery = "INSERT INTO ComputerIdentity (Description, AssetTag, UUID, SerialNumber, MacAddress) VALUES('{0}', '{1}', '{2}', '{3}', '{4}')";
            SQLQuery = string.Format(SQLQuery, EscapeSqlValue(OSDComputerName), EscapeSqlValue(AssetTag), EscapeSqlValue(UUID), EscapeSqlValue(SerialNumber), EscapeSqlValue(MacAddress));
            SqlHelper.ExecuteNonQuery(SQLQuery);

            SQLQuery = "INSERT INTO Settings (ID, Type, ComputerName, OSDComputerName) VALUES('{0}', '{1}', '{2}', '{3}')";
            // The ID is found by matching Description to the computer name. If another identity
            // already has that description, TOP 1 may return a different ID. If nothing is found,
            // 0 is inserted.
            SQLQuery = string.Format(SQLQuery, ComputerExists("Description", OSDComputerName), "C", EscapeSqlValue(OSDComputerName), EscapeSqlValue(OSDComputerName));
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Updates a given Computer Identity properties.
        /// </summary>
        /// <param name="ComputerID">Computer ID</param>
        /// <param name="Property">Setting/Property Name</param>
        /// <param name="Value">Value</param>
        public static void UpdateComputerIdentity(int ComputerID, string Property, string Value)
        {
            //Identity properties in ComputerIdentity Table
            string SQLQuery = "UPDATE ComputerIdentity SET {0} = '{1}' WHERE ID = {2}";
            SQLQuery = string.Format(SQLQuery, QuoteSqlIdentifier(Property), EscapeSqlValue(Value), ComputerID);
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Gets a computer settings property.
        /// </summary>
        /// <param name="ComputerID">Computer ID</param>
        /// <param name="Property">Property name</param>
        /// <returns>The property value.</returns>
        public static string GetComputerProperty(int ComputerID, string Property)
        {
            try
            {
                string SQLResult = string.Empty;
                // Settings holds rows for several owner types. Type 'C' limits the lookup to
                // computer rows, which share the ID space with roles ('R').
                string SQLQuery = "SELECT " + QuoteSqlIdentifier(Property) + " FROM Settings WHERE ID = " + ComputerID + " AND Type = 'C'";
                DataTable ComputerPropertyTable = SqlHelper.ExecuteDataTable(SQLQuery);
                if (ComputerPropertyTable.Rows.Count == 1)
                    return (string)ComputerPropertyTable.Rows[0][Property];
                else
                    return string.Empty;


            }
            catch (SqlException ex)
            {
                // The SqlException is wrapped into a plain Exception with only its message, so the
                // error number and stack are not carried to callers.
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Gets all settings of a computer.
        /// </summary>
        /// <param name="ComputerID">Computer ID</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetComputerProperties(int ComputerID)
        {
            try
            {
                string SQLResult = string.Empty;
                string SQLQuery = "SELECT * FROM ComputerSettings WHERE ID = " + ComputerID + " AND Type = 'C'";
                DataTable ComputerPropertyTable = SqlHelper.ExecuteDataTable(SQLQuery);


                return ComputerPropertyTable;


            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Updates a computer property
        /// </summary>
        /// <param name="ComputerID">Computer ID</param>
        /// <param name="Property">Setting/Property Name</param>
        /// <param name="Value">Value</param>
        public static void UpdateComputerProperty(int ComputerID, string Property, string Value)
        {
            //special properties in computer identity
            string SQLQuery = "";
            // These three columns live in ComputerIdentity, and all other properties live in
            // Settings. The comparison ignores case, so "macaddress" is routed the same way as
            // "MacAddress".
            if (Property.ToLower().Equals("SerialNumber".ToLower()) || Property.ToLower().Equals("MacAddress".ToLower()) || Property.ToLower().Equals("UUID".ToLower()))
                SQLQuery = "UPDATE ComputerIdentity SET {0} = '{1}' WHERE ID = {2}";
            else
                SQLQuery = "UPDATE Settings SET {0} = '{1}' WHERE ID = {2} AND Type = 'C'";

            SQLQuery = string.Format(SQLQuery, QuoteSqlIdentifier(Property), EscapeSqlValue(Value), ComputerID);
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Updates a computer role
        /// </summary>
        /// <param name="ComputerID">Computer ID</param>
        /// <param name="Roles">Roles</param>
        public static void AddComputerRole(int ComputerID, DataTable Roles)
        {
            // Sequence numbers start at 1 and follow the row order of the given table, so that
            // order is the role order applied to the computer.
            int index = 1;

            //Clear all roles fist
            string SQLQuery = string.Format("DELETE FROM Settings_Roles WHERE Type='C' AND ID = '{0}'", ComputerID);
            // Existing roles are removed before the new ones are inserted, which makes the call a
            // full replace. An empty table therefore leaves the computer with no roles. There is
            // no transaction, so a failed insert leaves only part of the list.
            SqlHelper.ExecuteNonQuery(SQLQuery);  
            
            foreach (DataRow r in Roles.Rows)
            {
                SQLQuery = "INSERT INTO Settings_Roles (Type, ID, Sequence, Role) VALUES('{0}', '{1}', '{2}', '{3}')";
                SQLQuery = string.Format(SQLQuery, "C", ComputerID, index, EscapeSqlValue(r["Role"].ToString()));
                SqlHelper.ExecuteNonQuery(SQLQuery);     
                index++;
            }
        }

        /// <summary>
        /// Deletes computer.
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>A bool value if record was deleted successfully.</returns>
        public static bool DeleteComputer(int computerId)
        {
            try
            {
                // Only the identity row is deleted here. Settings, roles and variables for this ID
                // are not touched by this statement.
                string SQLQuery = string.Format("DELETE FROM ComputerIdentity WHERE ID = {0}", computerId.ToString());

                SqlHelper.ExecuteNonQuery(SQLQuery);
                return true;
            }
            catch (Exception)
            {
                throw;
            }  
        }

        /// <summary>
        /// Gets all role identify in a datatable.
        /// </summary>
        /// <returns>A datatable.</returns>
        public static DataTable GetRoles()
        {
            string SQLQuery = "SELECT ID, Role FROM RoleIdentity WITH (NOLOCK) ORDER BY Role";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets role ID based on the specified name.
        /// </summary>
        /// <param name="name">Role name</param>
        /// <returns>Role ID</returns>
        public static int GetRoleID(string name)
        {
            string SQLQuery = string.Format("SELECT ID FROM RoleIdentity WITH (NOLOCK) WHERE Role = '{0}'", EscapeSqlValue(name));
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["ID"];
            else
                return 0;
        }

        /// <summary>
        /// Gets a role name by the specifed ID.
        /// </summary>
        /// <param name="roleId">role ID</param>
        /// <returns>Role name</returns>
        public static string GetRoleName(int roleId)
        {
            string SQLQuery = string.Format("SELECT Role FROM RoleIdentity WITH (NOLOCK) WHERE ID = '{0}'", roleId);
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            if (SQLResult.Rows.Count == 1)
                return SQLResult.Rows[0]["Role"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Add a new role to the database and link to the username
        /// </summary>
        /// <param name="Role">New Role</param>
        /// <param name="userName">Username</param>
        public static void AddRole(string Role, string userName)
        {
            string SQLQuery = string.Format("INSERT INTO RoleIdentity (Role) VALUES('{0}')", EscapeSqlValue(Role));
            // @@IDENTITY returns the last identity generated in the session, which can come from a
            // trigger rather than from the RoleIdentity insert.
            SQLQuery += "\n SELECT @@IDENTITY \n";

            //Inserted RoleID
            int roleID = SqlHelper.ExecuteScalar<int>(SQLQuery);

            //Insert Settings Record
            if (roleID > 0)
            {
                SQLQuery = string.Format("INSERT INTO SETTINGS ([Type],ID,OSInstall) VALUES ('R',{0},'YES')", roleID);
                SqlHelper.ExecuteNonQuery(SQLQuery);

                UserToRole.LinkOwner(userName, roleID);
            }
        }

        /// <summary>
        /// Renames a role
        /// </summary>
        /// <param name="oldName">Current role name</param>
        /// <param name="newName">New role name</param>
        public static void RenameRole(string oldName, string newName)
        {
            // Roles are linked to computers by name, not by ID, so both tables must be renamed
            // together. The transaction keeps the name consistent between them.
            string SQLQuery = "BEGIN TRANSACTION\n";
            SQLQuery += "UPDATE RoleIdentity SET Role = '" + EscapeSqlValue(newName) + "' WHERE Role = '" + EscapeSqlValue(oldName) + "'\n";
            SQLQuery += "UPDATE Settings_Roles SET Role = '" + EscapeSqlValue(newName) + "' WHERE Role = '" + EscapeSqlValue(oldName) + "'\n";
            SQLQuery += "COMMIT TRANSACTION\n";
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Deletes role based on the specified id.
        /// </summary>
        /// <param name="roleId">Role Id</param>
        public static void DeleteRole(int roleId)
        {           
            // Settings_Roles entries that reference the role by name are not removed here. Only
            // the ownership links are cleared afterwards.
            string SQLQuery = string.Format("DELETE FROM RoleIdentity WHERE ID = '{0}'", roleId);
            SqlHelper.ExecuteNonQuery(SQLQuery);

            //Delete Linked Records
            UserToRole.ClearRoleLinks(roleId);
        }

        /// <summary>
        /// Gets role package details by the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <returns>A datatable</returns>
        public static DataTable GetRolePackages(int RoleID)
        {
            string SQLQuery = string.Format("SELECT * FROM RolePackages WITH (NOLOCK) WHERE ID = '{0}' ", RoleID);
            SQLQuery += "ORDER BY Sequence";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets role application details by the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <returns>A datatable</returns>
        public static DataTable GetRoleApplications(int RoleID)
        {
            string SQLQuery = string.Format("SELECT * FROM RoleApplications WITH (NOLOCK) WHERE ID = '{0}' ", RoleID);
            SQLQuery += "ORDER BY Sequence";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets role packages by the specified package ID.
        /// </summary>
        /// <param name="packageID">Package ID</param>
        /// <returns>A datatable</returns>
        public static DataTable GetRolesByPackage(string packageID)
        {
            // Packages values are stored as "PackageID:ProgramName". Matching on the prefix plus a
            // colon finds every program of one package. Wildcards in packageID are not escaped.
            string SQLQuery = string.Format("SELECT DISTINCT [ROLE], [ID] FROM RolePackages WITH (NOLOCK) WHERE Packages LIKE '{0}:%'", EscapeSqlValue(packageID));
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets role packages by the specified packages ID.
        /// </summary>
        /// <param name="packageID">Package ID</param>
        /// <returns>A datatable</returns>
        public static DataTable GetRolePackages(string packageID)
        {
            string SQLQuery = string.Format("SELECT * FROM RolePackages WITH (NOLOCK) WHERE Packages LIKE '{0}:%' ", EscapeSqlValue(packageID));
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Deletes role package by the specified role ID and sequence.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <param name="Sequence">Role sequence</param>
        public static void DeleteRolePackage( int RoleID, int Sequence )
        {
            string SQLQuery = string.Format("DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = '{0}' AND Sequence = '{1}'", RoleID, Sequence);            
            SqlHelper.ExecuteNonQuery(SQLQuery);            
        }

        /// <summary>
        /// Deletes role package by the specified role ID and package ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <param name="PackageID">Package ID</param>
        /// <param name="ProgramName">Program Name</param>
        public static void DeleteRolePackage( int RoleID, string PackageID, string ProgramName )
        {
            // The key is rebuilt in the same "PackageID:ProgramName" form used when the package
            // was stored.
            string SQLQuery = string.Format("DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = '{0}' AND Packages = '{1}:{2}'", RoleID, EscapeSqlValue(PackageID), EscapeSqlValue(ProgramName));
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Gets the next package sequence number for the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <returns>An int.</returns>
        public static int GetNewRolePackageSequence(int RoleID)
        {
            // The next sequence is the highest existing value plus one. A role with no packages
            // starts at 1. Two callers reading at the same time can get the same number.
            string SQLQuery = string.Format("SELECT TOP 1 Sequence FROM RolePackages WITH (NOLOCK) WHERE ID = '{0}' ", RoleID);
            SQLQuery += "ORDER BY Sequence DESC";

            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            if (SQLResult.Rows.Count == 1)
                return (int)SQLResult.Rows[0]["Sequence"] + 1;
            else
                return 1;

        }

        /// <summary>
        /// Adds role packages on the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <param name="PackageSequence">Package sequence</param>
        /// <param name="PackageID">Package ID</param>
        /// <param name="ProgramName">Program Name</param>
        public static void AddRolePackage(int RoleID, int PackageSequence, string PackageID, string ProgramName)
        {
            string SQLQuery = string.Format("INSERT INTO RolePackages (Type, ID, Sequence, Packages) VALUES('R', '{0}', '{1}', '{2}:{3}')", RoleID, PackageSequence, EscapeSqlValue(PackageID), EscapeSqlValue(ProgramName));
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Adds a role package
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <param name="PackageSequence">Package sequence</param>
        /// <param name="Package">Package id and program name ie: content1:Install UK English Application</param>
        public static void AddRolePackage(int RoleID, int PackageSequence, string Package)
        {
            string SQLQuery = string.Format("INSERT INTO RolePackages (Type, ID, Sequence, Packages) VALUES('R', '{0}', '{1}', '{2}')", RoleID, PackageSequence, EscapeSqlValue(Package));
            SqlHelper.ExecuteNonQuery(SQLQuery); 
        }    
  
        /// <summary>
        /// Updates role packages based on the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        public static void UpdateRolePackage(int RoleID)
        {
            try
            {
                string SQLQuery = string.Format("SELECT * FROM RolePackages WITH (NOLOCK) WHERE ID = '{0}' ", RoleID);
                SQLQuery += "ORDER BY Sequence";
                // The rows are read before the delete, ordered by Sequence. The loop then
                // renumbers them as 1, 2, 3…, closing any gaps. For example, sequences 2, 5, 9
                // become 1, 2, 3.
                DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

                // Delete Settings_Packages - we are going to put them back in again!
                SQLQuery = string.Format("DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = '{0}'", RoleID);
                SqlHelper.ExecuteNonQuery(SQLQuery);

                //Recreate Packages
                int sequence = 0;
                foreach (DataRow row in SQLResult.Rows)
                {
                    sequence++;
                    string packages = row["Packages"].ToString();
                    // The renumbered rows are inserted into RolePackages, while the delete above
                    // targeted Settings_Packages.
                    SQLQuery = string.Format("INSERT INTO RolePackages (Type, ID, Sequence, Packages) VALUES('R', '{0}', '{1}', '{2}')", RoleID, sequence, EscapeSqlValue(packages));
                    SqlHelper.ExecuteNonQuery(SQLQuery);
                }
            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes settings pakages by the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        public static void DeletettingsPackages(int RoleID)
        {
            try
            {
                string SQLQuery = "DELETE FROM Settings_Packages WHERE Type = 'R' AND ID = '" + RoleID + "'";
                SqlHelper.ExecuteNonQuery(SQLQuery);
            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes role applications on the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        public static void DeleteSettingsApplications(int RoleID)
        {
            try
            {
                string SQLQuery = "DELETE FROM Settings_Applications WHERE Type = 'R' AND ID = '" + RoleID + "'";
                SqlHelper.ExecuteNonQuery(SQLQuery);
            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates a new role package.
        /// </summary>
        /// <param name="rolename">Role name</param>
        /// <param name="RoleID">Role ID</param>
        /// <param name="sequence">Package sequence</param>
        /// <param name="Packages">Packages</param>
        public static void CreateRolePackage(string rolename, int RoleID, int sequence, string Packages)
        {
            try
            {
                string SQLQuery = string.Format("INSERT INTO RolePackages (Type, ID, Sequence, Packages) VALUES('R', '{0}', '{1}', '{2}')", RoleID, sequence, EscapeSqlValue(Packages));
                SqlHelper.ExecuteNonQuery(SQLQuery);         
            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates new role application.
        /// </summary>
        /// <param name="rolename">Role name</param>
        /// <param name="RoleID">Role ID</param>
        /// <param name="sequence">Application sequence</param>
        /// <param name="applicationName">Application name</param>
        public static void CreateRoleApplication(string rolename, int RoleID, int sequence, string applicationName)
        {
            try
            {
                string SQLQuery = string.Format("INSERT INTO RoleApplications (Type, ID, Sequence, Applications) VALUES('R', '{0}', '{1}', '{2}')", RoleID, sequence, EscapeSqlValue(applicationName));
                SqlHelper.ExecuteNonQuery(SQLQuery);    
            }
            catch (SqlException ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the package mapping.
        /// </summary>
        /// <returns>A datatable.</returns>
        public static DataTable GetPackageMapping()
        {
            string SQLQuery = "SELECT * FROM PackageMapping WITH (NOLOCK)";
            return SqlHelper.ExecuteDataTable(SQLQuery);   
        }

        /// <summary>
        /// Gets the package mapping by the specified package ID.
        /// </summary>
        /// <param name="packageID">Package ID</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetPackageMappingByPackageID(string packageID)
        {
            string SQLQuery = string.Format("SELECT DISTINCT ARPNAME FROM PackageMapping WITH (NOLOCK) WHERE Packages LIKE '{0}:%'", EscapeSqlValue(packageID));
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Adds a new package mapping.
        /// </summary>
        /// <param name="arpName">Package name</param>
        /// <param name="packages">Packages</param>
        public static void AddPackageMapping(string arpName, string packages)
        {
            string SQLQuery = string.Format("INSERT INTO PackageMapping (ARPName, Packages) VALUES('{0}', '{1}')", EscapeSqlValue(arpName), EscapeSqlValue(packages));
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Adds package mapping to the database.
        /// </summary>
        /// <param name="packageMapping">Datatable of package mapping</param>
        public static void PackageMapping(DataTable packageMapping)
        {
            string SQLQuery = "DELETE FROM PackageMapping";
            // This replaces the whole mapping table: the delete runs first and each row is then
            // added back one at a time, without a transaction. An empty table clears every
            // mapping.
            SqlHelper.ExecuteNonQuery(SQLQuery);

            foreach (DataRow row in packageMapping.Rows)
            {
                Query.AddPackageMapping(row["ARPName"].ToString(), row["Packages"].ToString());
            }
        }

        /// <summary>
        /// Deletes package mapping based on the specified name and packages.
        /// </summary>
        /// <param name="arpName">Package name</param>
        /// <param name="packages">Packages</param>
        public static void DeletePackageMapping(string arpName, string packages)
        {
            string SQLQuery = string.Format("DELETE FROM PackageMapping WHERE ARPName = '{0}' AND Packages = '{1}'", EscapeSqlValue(arpName), EscapeSqlValue(packages));
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Gets settings by the specified computer ID.
        /// </summary>
        /// <param name="computerID">Computer ID</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetSettingsByComputerID(int computerID)
        {
            string SQLQuery = "SELECT * FROM Settings WITH (NOLOCK) WHERE ID =" + computerID + " AND Type='C'";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets the roles assigned to the specified computer ID.
        /// </summary>
        /// <param name="computerId">Computer ID</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetRolesByComputer(int computerId)
        {
            string SQLQuery = "SELECT * FROM Settings_Roles WITH (NOLOCK) WHERE ID=" + computerId + " AND Type='C' ORDER BY Sequence ASC";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets the computers assigned to the specified role ID.
        /// </summary>
        /// <param name="RoleID">Role ID</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetRoleComputers(int RoleID)
        {
            // Computers reference roles by name, so the ID is first resolved to its name. If no
            // role has that ID, the subquery yields NULL and no rows match.
            string SQLQuery = "SELECT * FROM Settings_Roles WITH (NOLOCK) WHERE ROLE = (SELECT ROLE FROM RoleIdentity WHERE ID = " + RoleID + ") AND Type='C'";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Gets the ConfigMgr resource ids of the computers linked to the specified role ID.
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetLinkedComputerIds(string roleId)
        {
            // The ID is compared as a quoted string, so the server converts it implicitly to the
            // column type. A non-numeric roleId raises a conversion error.
            string SQLQuery = " select ComputerIdentity.ID from ComputerIdentity join Settings_Roles on ComputerIdentity.ID= Settings_Roles.ID join RoleIdentity on RoleIdentity.Role=Settings_Roles.Role where RoleIdentity.ID='" + EscapeSqlValue(roleId) + "'";
            DataTable computers = SqlHelper.ExecuteDataTable(SQLQuery);
            // The query gives MDT's own computer IDs; each becomes the ResourceID of the portal
            // computer with that MDT ID, or 0 when no computer in ConfigMgr has it.
            IList<ComputerItem> portalComputers = GarneRel.Core.DAL.Computer.GetAll();
            foreach (DataRow computer in computers.Rows)
            {
                string resourceId = "0";
                foreach (ComputerItem item in portalComputers)
                    if (item.MdtID == (int)computer["ID"] && item.ResourceID != string.Empty) resourceId = item.ResourceID;
                computer["ID"] = resourceId;
            }
            return computers;
        }

        /// <summary>
        /// Gets role ids linked to the specified computer ID.
        /// </summary>
        /// <param name="computerId">Computer Id</param>
        /// <returns>A datatable.</returns>
        public static DataTable GetLinkedRoleIds(int computerId)
        {
            string SQLQuery = "select RoleIdentity.ID, Settings_Roles.Sequence from ComputerIdentity  join Settings_Roles on ComputerIdentity.ID= Settings_Roles.ID join RoleIdentity on RoleIdentity.Role=Settings_Roles.Role where ComputerIdentity.ID=" + computerId + " order by Settings_Roles.Sequence ASC";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Add a new computer variable
        /// </summary>
        /// <param name="computerId">Computer ID</param>
        /// <param name="variable">Variable</param>
        /// <param name="value">Value</param>
        public static void AddComputerVariable(int computerId, string variable, string value)
        {
            // This works as an upsert: it checks whether the variable already exists for the
            // computer, then either updates its value or inserts it. A check and write done
            // separately can race, producing a duplicate insert.
            string SQLQuery = "SELECT * FROM ComputerVariables WITH (NOLOCK) WHERE FK_ComputerID = " + computerId + " AND Variable = '" + EscapeSqlValue(variable) + "'";
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            string statement = string.Empty;
            if (SQLResult.Rows.Count > 0)
            {
                //Update
                statement = string.Format("UPDATE ComputerVariables SET Value = '{2}' WHERE FK_ComputerID = {0} AND Variable = '{1}'", computerId, EscapeSqlValue(variable), EscapeSqlValue(value));
            }
            else
            {
                //Insert
                statement = string.Format("INSERT INTO ComputerVariables (FK_ComputerID, Variable, Value) VALUES({0},'{1}','{2}')", computerId, EscapeSqlValue(variable), EscapeSqlValue(value));
            }
            SqlHelper.ExecuteNonQuery(statement);
        }

        public static void DeleteComputerVariable(int computerId, string variable)
        {
            string SQLQuery = "SELECT * FROM ComputerVariables WITH (NOLOCK) WHERE FK_ComputerID = " + computerId + " AND Variable = '" + EscapeSqlValue(variable) + "'";
            DataTable SQLResult = SqlHelper.ExecuteDataTable(SQLQuery);

            string statement = string.Empty;
            if (SQLResult.Rows.Count > 0)
            {
                //Delete
                statement = string.Format("DELETE FROM ComputerVariables WHERE FK_ComputerID = {0} AND Variable = '{1}'", computerId, EscapeSqlValue(variable));
            }

            // When no row matches, the statement is an empty string and is still passed to
            // ExecuteNonQuery.
            SqlHelper.ExecuteNonQuery(statement);
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>The escaped value.</returns>
        internal static string EscapeSqlValue(string value)
        {
            // Doubling single quotes keeps a value inside a '...' literal. Null is passed through
            // as null, and string.Format renders it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Delimits a column name for use as a SQL identifier.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <returns>The delimited column name.</returns>
        private static string QuoteSqlIdentifier(string name)
        {
            // Closing brackets are doubled so the name stays one bracketed identifier. For
            // example, a]b becomes [a]]b]. Null becomes [], which the server rejects.
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// The helper is created once per application domain, using the deployment database
        /// connection string.
        /// </summary>
        private static GarneRel.Core.DAL.SQLHelper SqlHelper = new GarneRel.Core.DAL.SQLHelper(GarneRel.Core.Settings.MDT_DBConnString);
    }
}
