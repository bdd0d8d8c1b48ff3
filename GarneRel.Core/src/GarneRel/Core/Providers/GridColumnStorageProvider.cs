/*
 * Persists Telerik grid state strings in the GridColumnData table, keyed by a GUID, as the
 * persistence framework's storage provider. Loading returns the stored XML after rewriting the
 * column settings type name. Saving first asks ExistStateFromStorage, then updates or inserts the
 * row. Keys that don't parse as GUIDs are logged as warnings and give an empty string or no write.
 */
using GarneRel.Core.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarneRel.Core.Providers
{
    public class GridColumnStorageProvider : Telerik.Web.UI.PersistenceFramework.IStateStorageProvider
    {
        /// <summary>
        /// Static, so one helper built from the connection string serves every instance and both
        /// the instance and static methods.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = "GridColumnData";

        public string LoadStateFromStorage(string key)
        {
            Guid KeyAsGuid = Guid.Empty;
            if (Guid.TryParse(key, out KeyAsGuid))
            {
                var query = new SelectQueryBuilder();
                query.SelectFromTable("[" + TableName + "]");
                query.AddWhere("[Key]", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, KeyAsGuid);

                DataTable data = SqlHelper.ExecuteDataTable(query.BuildQuery());
                // Only the first row is read. An absent row gives an empty string, the same result
                // as a key that isn't a GUID.
                if (data.Rows.Count > 0)
                {
                    string columnData = data.Rows[0]["ColumnData"].ToString();
                    var doc = new System.Xml.XmlDocument();
                    // Clearing the resolver stops LoadXml from fetching external DTDs or entities.
                    // LoadXml sits outside the try, so text that isn't well-formed XML throws out
                    // of this method.
                    doc.XmlResolver = null;
                    doc.LoadXml(columnData);
                    try
                    {
                        // Strip the version information from the column settings type
                        System.Xml.XmlNode node = doc.SelectSingleNode("//ControlSetting [Name = 'MasterTableView.ColumnSettings']/Value");
                        System.Xml.XmlAttribute typeAttribute = node.Attributes["Type"];
                        // The replacement type name gives only the assembly's simple name, so no
                        // Version, Culture or PublicKeyToken is pinned. If no matching Value node
                        // or Type attribute exists, the access throws, and the catch returns the
                        // stored text unchanged.
                        node.Attributes["Type"].Value = "System.Collections.Generic.List`1[[Telerik.Web.UI.GridTableView+PersistableColumnSetting, Telerik.Web.UI]]";
                        columnData = doc.InnerXml;
                    } catch {
                        // Ignore exceptions - We dont care if column storage fails
                    }

                    return columnData;
                }
                else
                    return string.Empty;
            } else {
                Logging.AddNew(LogType.Settings, string.Format("{0}. Select failed. (Key: {1} is not a valid GUID/UniqueIdentifier)", TableName, key), LogLevel.Warning);
                return string.Empty;
            }
        }

        /// <summary>
        /// Static and reused by SaveStateToStorage to choose between update and insert. A key that
        /// isn't a GUID gives false without querying or logging.
        /// </summary>
        public static bool ExistStateFromStorage(string key)
        {
            Guid KeyAsGuid = Guid.Empty;
            if (Guid.TryParse(key, out KeyAsGuid))
            {
                var query = new SelectQueryBuilder();
                query.SelectFromTable("[" + TableName + "]");
                query.AddWhere("[Key]", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, KeyAsGuid);
                DataTable data = SqlHelper.ExecuteDataTable(query.BuildQuery());
                if (data.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        public void SaveStateToStorage(string key, string columnData)
        {
            Guid KeyAsGuid = Guid.Empty;
            // An unparsable key makes ExistStateFromStorage return false, so it reaches the insert
            // branch below and is logged there. For example, key "abc" logs "GridColumnData.
            // Insert failed. (Key: abc is not a valid GUID/UniqueIdentifier)" and nothing is
            // written.
            if (ExistStateFromStorage(key))
            {
                if (Guid.TryParse(key, out KeyAsGuid))
                {
                    var query = new UpdateQueryBuilder();
                    query.Table = "[" + TableName + "]";
                    query.SetField("ColumnData", columnData);
                    query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause("[Key]", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, KeyAsGuid));
                    SqlHelper.ExecuteNonQuery(query.BuildQuery());
                    Logging.AddNew(LogType.Settings, string.Format("{0} updated! (Key: {1})", TableName, key), LogLevel.Information);
                } else {
                    Logging.AddNew(LogType.Settings, string.Format("{0}. Update failed. (Key: {1} is not a valid GUID/UniqueIdentifier)", TableName, key), LogLevel.Warning);
                }
            }
            else
            {
                if (Guid.TryParse(key, out KeyAsGuid))
                {
                    var query = new InsertQueryBuilder();
                    query.Table = "[" + TableName + "]";
                    query.SetField("[Key]", KeyAsGuid);
                    query.SetField("ColumnData", columnData);
                    SqlHelper.ExecuteNonQuery(query.BuildQuery());
                    Logging.AddNew(LogType.Settings, string.Format("{0} inserted! (Key: {1})", TableName, KeyAsGuid), LogLevel.Information);
                } else {
                    Logging.AddNew(LogType.Settings, string.Format("{0}. Insert failed. (Key: {1} is not a valid GUID/UniqueIdentifier)", TableName, key), LogLevel.Warning);
                }
            }
        }
    }
}
