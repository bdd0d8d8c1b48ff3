/*
 * Reads, looks up and creates deployment template rows in the PackageDeploymentTemplate table
 * through one SQL helper built from the global connection string. GetAll is the single reader: it
 * takes an optional query builder, sets the table on it, runs the query and maps each row into a
 * PackageDeploymentTemplateItem. Every lookup (GetItem by id or by name, and GetByField) only adds
 * a WHERE clause before calling GetAll. GetItemID builds on the name lookup, and AddNew uses
 * GetItemID to refuse a name already in use, inserts just the name, then reads the row back so it
 * is returned with its database-assigned Id.
 */
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class to get collection of 'PackageDeploymentTemplate'
    /// </summary>
    public class PackageDeploymentTemplate
    {
        /// <summary>
        /// Retrieve all 'PackageDeploymentTemplate' records.
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns></returns>
        public static IList<PackageDeploymentTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            //Check for query parameter
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            //Set table name
            selectStatement.SelectFromTable("[" + TableName + "]");

            // Rows are collected into a fresh list that is wrapped read-only on return, so callers
            // can read the templates but not add or remove them through the returned list.
            List<PackageDeploymentTemplateItem> items = new List<PackageDeploymentTemplateItem>();

            //Read from MS SQL DB
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            // Each column is read by name, and most names come from the Field enum through
            // ToString, so renaming an enum member changes which column is asked for; asking a
            // DataRow for a column the result lacks throws.
            foreach (DataRow dr in dt.Rows)
            {
                // ID is the one column parsed strictly: a NULL or non-numeric ID makes int.Parse
                // throw and aborts the whole read, while every other numeric or flag column below
                // falls back to a default.
                int itemID = int.Parse(dr[PackageDeploymentTemplateItem.Field.ID.ToString()].ToString());

                // The Id can only be set through this constructor, which is why the row's ID is
                // parsed before anything else.
                PackageDeploymentTemplateItem item = new PackageDeploymentTemplateItem(itemID);
                // Text columns are copied via ToString, so a database NULL (DBNull) becomes an
                // empty string rather than null.
                item.TemplateName = dr[PackageDeploymentTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = dr[PackageDeploymentTemplateItem.Field.TemplateDescription.ToString()].ToString();

                int action = 0;
                // TryParse yields 0 when the text is empty or not a number, so a NULL Action reads
                // as 0.
                int.TryParse(dr[PackageDeploymentTemplateItem.Field.Action.ToString()].ToString(), out action);
                item.Action = action;

                int purpose = 0;
                int.TryParse(dr[PackageDeploymentTemplateItem.Field.Purpose.ToString()].ToString(), out purpose);
                item.Purpose = purpose;

                bool adminApproval = false;
                // A SQL bit column arrives as a Boolean whose text is "True" or "False", which
                // bool.TryParse accepts; a NULL gives an empty string and so false.
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.RequireAdminApproval.ToString()].ToString(), out adminApproval);
                item.RequireAdminApproval = adminApproval;

                // The comma list is checked piece by piece first, so Select(int.Parse) below
                // cannot throw; a single bad piece makes the whole list empty. For example, "1,3"
                // becomes [1, 3] and "1,x" becomes an empty list. An empty column also gives an
                // empty list, because Split returns one empty piece that fails to parse.
                var isInt = true;
                foreach (var splitString in dr[PackageDeploymentTemplateItem.Field.RequiredEventSchedules.ToString()].ToString().Split(','))
                {
                    int i = 0;
                    if (!int.TryParse(splitString, out i))
                    {
                        isInt = false;
                        break;
                    }
                }
                if (isInt)
                    item.RequiredEventSchedules = dr[PackageDeploymentTemplateItem.Field.RequiredEventSchedules.ToString()].ToString().Split(',').Select(int.Parse).ToList();
                else
                    item.RequiredEventSchedules = new List<int>();

                int rerunBehavior = 0;
                int.TryParse(dr[PackageDeploymentTemplateItem.Field.RerunBehavior.ToString()].ToString(), out rerunBehavior);
                item.RerunBehavior = rerunBehavior;

                bool allowUA = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowUserInstallation.ToString()].ToString(), out allowUA);
                item.AllowUserInstallation = allowUA;

                bool predeploy = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.Predeploy.ToString()].ToString(), out predeploy);
                item.Predeploy = predeploy;

                bool sendWol = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.SendWOL.ToString()].ToString(), out sendWol);
                item.SendWOL = sendWol;

                bool allowMetered = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowMeteredInternetClients.ToString()].ToString(), out allowMetered);
                item.AllowMeteredInternetClients = allowMetered;

                bool allowInstallOutsideMW = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowInstallOutsideMW.ToString()].ToString(), out allowInstallOutsideMW);
                item.AllowInstallOutsideMW = allowInstallOutsideMW;

                bool allowRestartOutsideMW = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowRestartOutsideMW.ToString()].ToString(), out allowRestartOutsideMW);
                item.AllowRestartOutsideMW = allowRestartOutsideMW;

                int fastNetOption = 0;
                // These two columns are addressed by literal names because they differ from the
                // properties they fill: FastNetworkOption feeds CurrentBoundaryOption and
                // SlowNetworkOption feeds NeighborBoundaryOption. Save writes them back under the
                // same literal names.
                int.TryParse(dr["FastNetworkOption"].ToString(), out fastNetOption);
                item.CurrentBoundaryOption = fastNetOption;

                int slowNetOption = 0;
                int.TryParse(dr["SlowNetworkOption"].ToString(), out slowNetOption);
                item.NeighborBoundaryOption = slowNetOption;

                bool allowBranchCache = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowBranchCache.ToString()].ToString(), out allowBranchCache);
                item.AllowBranchCache = allowBranchCache;

                bool allowFallback = false;
                bool.TryParse(dr[PackageDeploymentTemplateItem.Field.AllowFallback.ToString()].ToString(), out allowFallback);
                item.AllowFallback = allowFallback;

                //Add record
                items.Add(item);
            }
            // The table is released only after every row has been copied into items, and nothing
            // returned refers to it.
            dt.Dispose();

            return items.AsReadOnly();
        }

        /// <summary>
        /// Retrieve all deployment templates
        /// </summary>
        /// <returns></returns>
        public static IList<PackageDeploymentTemplateItem> GetAll()
        {
            // Passing null makes GetAll start from a new builder, so no WHERE clause is applied
            // and every row is returned.
            return GetAll(null);
        }

        /// <summary>
        /// Retrieve a single 'PackageDeploymentTemplate' record by ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static PackageDeploymentTemplateItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(PackageDeploymentTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<PackageDeploymentTemplateItem> items = GetAll(selectStatement);
            // Any count other than one gives null: zero when no row has this ID, and also when the
            // query matched several.
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve a single 'PackageDeploymentTemplate' record by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PackageDeploymentTemplateItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(PackageDeploymentTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            IList<PackageDeploymentTemplateItem> items = GetAll(selectStatement);
            // Names are matched with equality; when no row or several rows carry this name, the
            // method returns null instead of picking one.
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve a single 'PackageDeploymentTemplate' item ID by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetItemID(string name)
        {
            PackageDeploymentTemplateItem deploymentTemplate = GetItem(name);

            // 0 means "not found", and it is also returned when several rows share the name, since
            // GetItem then yields null. AddNew and PackageDeploymentTemplateItem.Save rely on this
            // value to detect duplicates.
            if (deploymentTemplate == null)
                return 0;
            else
                return deploymentTemplate.Id;
        }

        /// <summary>
        /// Retrieve 'PackageDeploymentTemplateItem' record(s) by field values
        /// </summary>
        /// <param name="field">Field to search, e.g. 'PERSON_ID'</param>
        /// <param name="operator">Operator to utilize for comparison</param>
        /// <param name="compareValue">Value to compare against</param>
        /// <returns>Collection of 'PackageDeploymentTemplate'</returns>
        public static IList<PackageDeploymentTemplateItem> GetByField(PackageDeploymentTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The Field member's name is used as the column in the WHERE clause, and compareValue
            // is handed to the builder as given.
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Add a new 'PackageDeploymentTemplate' record
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PackageDeploymentTemplateItem AddNew(string name)
        {
            // Only the empty string is rejected here; the duplicate check that follows runs a name
            // lookup against the table.
            if (name == string.Empty) throw new ArgumentException("Missing value for parameter!", "Name");

            //Check if item already exists
            if (GetItemID(name) > 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, name));

            // Only TemplateName is set on insert, so every other column takes whatever the table
            // supplies, and the row's Id is not known yet.
            InsertQueryBuilder iqb = new InsertQueryBuilder();

            //SQL table
            iqb.Table = String.Format("[{0}]", TableName);

            //SQL fields
            iqb.SetField(PackageDeploymentTemplateItem.Field.TemplateName.ToString(), name);

            //Execute
            SqlHelper.ExecuteNonQuery(iqb.BuildQuery());

            //Write log entry
            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1})", TableName, name));

            // The new row is read back by name to obtain its Id. Because the name was confirmed
            // unused just before the insert, the lookup is expected to find this row; it returns
            // null if no single row matches.
            return GetItem(name);
        }

        /// <summary>
        /// One helper for this class, built from GlobalSettings.DBConnString when the type is first
        /// used; every query in the class goes through it.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        //Table name in the dal is always defined by convention. PackageDeploymentTemplateItem.TableName,
        private static string TableName = PackageDeploymentTemplateItem.TableName;
    }
}
