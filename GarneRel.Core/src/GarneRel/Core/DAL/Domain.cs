/*
 * Reads and creates Domain rows and turns them into DomainItem objects, with two caches in front
 * of the database. When caching is allowed, GetAll fills a custom "Domains" entry with the raw
 * table if it is missing. For unfiltered queries it returns a cached list, or builds one and
 * caches it; filtered queries go to the database. In development mode the table name gets a "DEV_"
 * prefix. AddNew requires a unique name and NetBIOS name, inserts, clears the list cache and reads
 * the new row back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
namespace GarneRel.Core.DAL
{
    public class Domain
    {
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        static private IList<DomainItem> allDomains = null;

        /// <summary>
        /// This field is not readonly. GetAll prefixes it with "DEV_" in development mode, and the
        /// change lasts for every later use in this class, including log messages.
        /// </summary>
        static private string TableName = GarneRel.Core.DAL.DomainItem.TableName;

        public static IList<DomainItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            // The StartsWith test keeps repeated calls from stacking prefixes: "Domain" becomes
            // "DEV_Domain" and then stays "DEV_Domain".
            if (Settings.DevelopmentMode)
                TableName = TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName;
            selectStatement.SelectFromTable("[" + TableName + "]");

            DataTable data = null;
            List<DomainItem> returnValue = new List<DomainItem>();

            // Stores the whole table as a DataTable, whatever the caller's query is. The single &
            // evaluates both sides, so GetCustom is called even when caching is off.
            if (Settings.AllowCachedPages & Caching.GetCustom("Domains", "System") == null)
            {
                SelectQueryBuilder domainCacheStatement = new SelectQueryBuilder();
                domainCacheStatement.SelectFromTable("[" + TableName + "]");
                Caching.AddCustom("Domains", "System", SqlHelper.ExecuteDataTable(domainCacheStatement.BuildQuery()));
            }

            // Only queries without WHERE clauses use the cached list. A cached list is returned as
            // built, so an ORDER BY on the caller's builder has no effect on a cache hit.
            if (Settings.AllowCachedPages && selectStatement.Where.Count == 0)
            {
                // This cache holds the read-only list built further down.
                IList<DomainItem> cachedDomains = (IList<DomainItem>)Caching.Get(Caching.OBJECT_TYPE.CMPDomains, "SYSTEM");

                if (cachedDomains != null)
                    return cachedDomains;

                // Create statement
                data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
                foreach (DataRow dr in data.Rows)
                {
                    // Get each DomainItem for this row
                    int id = int.Parse(dr[DomainItem.Field.ID.ToString()].ToString());
                    // DateTime.Parse throws on an empty or unparsable CreatedDate, which aborts
                    // the read.
                    DateTime createdDate = DateTime.Parse(dr[DomainItem.Field.CreatedDate.ToString()].ToString());

                    // Add to the list
                    DomainItem newDomain = new DomainItem(id, createdDate);
                    newDomain.Name = dr[DomainItem.Field.Name.ToString()].ToString();
                    newDomain.NetBiosName = dr[DomainItem.Field.NetBiosName.ToString()].ToString();
                    newDomain.UserName = dr[DomainItem.Field.UserName.ToString()].ToString();
                    newDomain.UserPwd = dr[DomainItem.Field.UserPwd.ToString()].ToString();
                    // Records the password text exactly as read, so DomainItem.Save can tell
                    // whether UserPwd was reassigned.
                    newDomain._StoredPwd = newDomain.UserPwd;

                    returnValue.Add(newDomain);
                }
                // This list is cached, and the return at the end wraps the same list again.
                cachedDomains = returnValue.AsReadOnly();
                Caching.Add(Caching.OBJECT_TYPE.CMPDomains, "SYSTEM", cachedDomains);
            }
            else
            {
                // Create statement
                data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

                // Process each row in the results
                foreach (DataRow dr in data.Rows)
                {
                    // Get each DomainItem for this row
                    int id = int.Parse(dr[DomainItem.Field.ID.ToString()].ToString());
                    DateTime createdDate = DateTime.Parse(dr[DomainItem.Field.CreatedDate.ToString()].ToString());

                    // Add to the list
                    DomainItem newDomain = new DomainItem(id, createdDate);
                    newDomain.Name = dr[DomainItem.Field.Name.ToString()].ToString();
                    newDomain.NetBiosName = dr[DomainItem.Field.NetBiosName.ToString()].ToString();
                    newDomain.UserName = dr[DomainItem.Field.UserName.ToString()].ToString();
                    newDomain.UserPwd = dr[DomainItem.Field.UserPwd.ToString()].ToString();
                    newDomain._StoredPwd = newDomain.UserPwd;

                    returnValue.Add(newDomain);
                }

                // Only this branch releases the table here.
                data.Dispose();
            }

            return returnValue.AsReadOnly();
        }

        /// <summary>
        /// Sorts ascending on the given column before GetAll applies the cache rules above.
        /// </summary>
        public static IList<DomainItem> GetAll(DomainItem.Field orderByField)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.SelectFromTable(TableName);
            qry.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return Domain.GetAll(qry);
        }

        public static IList<DomainItem> GetAll()
        {
            return Domain.GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Requires exactly one match: two rows give null, the same as none.
        /// </summary>
        public static DomainItem GetItem(int id)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DomainItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DomainItem> collection = GetAll(qry);

            if (collection.Count == 1)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A name held by two rows gives null here, and GetItemID then reports 0.
        /// </summary>
        public static DomainItem GetItem(string name)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DomainItem.Field.Name.ToString(), Comparison.Equals, name);

            IList<DomainItem> collection = GetAll(qry);

            if (collection.Count == 1)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the name matches no row or more than one row.
        /// </summary>
        public static int GetItemID(string name)
        {
            var domain = Domain.GetItem(name);
            if (domain == null)
                return 0;
            else
                return domain.Id;
        }


        /// <summary>
        /// Same exactly-one rule as the other lookups, applied to the NetBIOS name.
        /// </summary>
        public static DomainItem GetItemByNetBiosName(string netBiosName)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DomainItem.Field.NetBiosName.ToString(), Comparison.Equals, netBiosName);

            IList<DomainItem> collection = GetAll(qry);

            if (collection.Count == 1)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        public static IList<DomainItem> GetByField(DomainItem.Field field, Comparison @operator, Object compareValue)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(qry);
        }

        /// <summary>
        /// Only the empty string is rejected for either argument; null passes these checks.
        /// UserName and UserPwd start empty and are set later through DomainItem.Save.
        /// </summary>
        public static DomainItem AddNew(string name, string netBiosName)
        {
            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Name");
            if (netBiosName == "")
                throw new ArgumentException("Missing value for parameter!", "NetBiosName");

            // Check if already exists
            if (Domain.GetItemID(name) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));
            if (Domain.GetItemByNetBiosName(netBiosName) != null)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (NetBiosName: {1})", TableName, netBiosName));

            InsertQueryBuilder qry = new InsertQueryBuilder();
            // Applies the same "DEV_" rule as GetAll, without changing the field.
            if (Settings.DevelopmentMode)
                qry.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                qry.Table = string.Format("[{0}]", TableName);

            qry.SetField(DomainItem.Field.Name.ToString(), name);
            qry.SetField(DomainItem.Field.NetBiosName.ToString(), netBiosName);
            qry.SetField(DomainItem.Field.UserName.ToString(), "");
            qry.SetField(DomainItem.Field.UserPwd.ToString(), "");


            // The insert runs before the cache is cleared. Only the CMPDomains list is removed
            // here; the custom raw-table entry is left as it is.
            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            //Clear cache
            Caching.Remove(Caching.OBJECT_TYPE.CMPDomains, "SYSTEM");
            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1} / NetBiosName: {2})", TableName, name, netBiosName));


            // Read back by name to pick up the ID and CreatedDate assigned by the database.
            return Domain.GetItem(name);
        }
    }
}
