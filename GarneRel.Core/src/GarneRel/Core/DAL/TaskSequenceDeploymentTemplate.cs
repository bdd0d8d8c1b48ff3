/*
 * Reads and creates rows of a task-sequence deployment-template table, turning each row into a
 * TaskSequenceDeploymentTemplateItem. GetAll is the single path that runs a query: it points an
 * optional SelectQueryBuilder at the table, runs it through the shared static SQLHelper and maps
 * each row. The lookup and insert methods build conditions around it and interpret the list it
 * returns. The RequiredEventSchedules column is the one column needing its own handling: it holds
 * comma-separated text that is converted into a list of integers, all or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class TaskSequenceDeploymentTemplate
    {
        /// <summary>
        /// Both fields are readonly and shared by every call; the connection string is read once,
        /// when the static field is initialised.
        /// </summary>
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static readonly string TableName = TaskSequenceDeploymentTemplateItem.TableName;

        #region ApplicationDeploymentTemplate

        /// <summary>
        /// A null builder selects every row. A supplied builder is changed in place, because its
        /// table is set here. The list comes back wrapped as read-only.
        /// </summary>
        public static IList<TaskSequenceDeploymentTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<TaskSequenceDeploymentTemplateItem> templates = new List<TaskSequenceDeploymentTemplateItem>();
            System.Data.DataTable res = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (System.Data.DataRow row in res.Rows)
            {
                // Column lookups use the Field enum member names as column names. Only ID uses
                // int.Parse, so a NULL or non-numeric ID throws and the whole call fails.
                int id = int.Parse(row[TaskSequenceDeploymentTemplateItem.Field.ID.ToString()].ToString());
                var item = new TaskSequenceDeploymentTemplateItem(id);
                item.TemplateName = row[TaskSequenceDeploymentTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = row[TaskSequenceDeploymentTemplateItem.Field.TemplateDescription.ToString()].ToString();
                // Unparsable or NULL numbers become 0.
                int tmpPurpose = 0;
                int.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.Purpose.ToString()].ToString(), out tmpPurpose);
                item.Purpose = tmpPurpose;
                // Every piece is checked before any conversion, so a single bad entry empties the
                // whole list instead of dropping only that entry. For example, "1, 4,7" becomes
                // [1,4,7] because int.TryParse allows surrounding spaces, while "1,x" becomes [].
                // An empty or NULL column splits into one "" piece, which fails to parse and also
                // gives [].
                bool itemparsed = true; // records if the parsing succeeded
                foreach (var testItem in row[TaskSequenceDeploymentTemplateItem.Field.RequiredEventSchedules.ToString()].ToString().Split(','))
                {
                    var testValue = 0;
                    if (!int.TryParse(testItem, out testValue))
                    {
                        itemparsed = false;
                        break;
                    }
                }
                if (itemparsed)
                    item.RequiredEventSchedules = row[TaskSequenceDeploymentTemplateItem.Field.RequiredEventSchedules.ToString()].ToString().Split(',').Select(int.Parse).ToList(); // this will parse the string
                else
                    item.RequiredEventSchedules = new List<int>();

                // bool.TryParse accepts only "True" or "False", ignoring case. Anything else, NULL
                // included, becomes false.
                bool tmpSendWOL = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.SendWOL.ToString()].ToString(), out tmpSendWOL);
                item.SendWOL = tmpSendWOL;
                bool tmpAllowMeteredInternetClients = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowMeteredInternetClients.ToString()].ToString(), out tmpAllowMeteredInternetClients);
                item.AllowMeteredInternetClients = tmpAllowMeteredInternetClients;
                // AvailableTo and RerunBehavior are stored as plain integers, and each defaults to
                // 0 when the text does not parse.
                int tmpAvailableTo = 0;
                int.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AvailableTo.ToString()].ToString(), out tmpAvailableTo);
                item.AvailableTo = tmpAvailableTo;
                int tmpRerunBehavior = 0;
                int.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.RerunBehavior.ToString()].ToString(), out tmpRerunBehavior);
                item.RerunBehavior = tmpRerunBehavior;
                bool tmpAllowUserInstallation = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowUserInstallation.ToString()].ToString(), out tmpAllowUserInstallation);
                item.AllowUserInstallation = tmpAllowUserInstallation;
                bool tmpShowTSProgress = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.ShowTSProgress.ToString()].ToString(), out tmpShowTSProgress);
                item.ShowTSProgress = tmpShowTSProgress;
                bool tmpAllowInstallOutsideMW = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowInstallOutsideMW.ToString()].ToString(), out tmpAllowInstallOutsideMW);
                item.AllowInstallOutsideMW = tmpAllowInstallOutsideMW;
                bool tmpAllowRestartOutsideMW = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowRestartOutsideMW.ToString()].ToString(), out tmpAllowRestartOutsideMW);
                item.AllowRestartOutsideMW = tmpAllowRestartOutsideMW;
                bool tmpAllowTSForInternetClients = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowTSForInternetClients.ToString()].ToString(), out tmpAllowTSForInternetClients);
                item.AllowTSForInternetClients = tmpAllowTSForInternetClients;
                // The property name is plural, matching the Field member
                // DeploymentDownloadOptions, which is also the column name.
                int tmpDeploymentDownloadOption = 0;
                int.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.DeploymentDownloadOptions.ToString()].ToString(), out tmpDeploymentDownloadOption);
                item.DeploymentDownloadOptions = tmpDeploymentDownloadOption;
                bool tmpAllowRemoteDP = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowRemoteDP.ToString()].ToString(), out tmpAllowRemoteDP);
                item.AllowRemoteDP = tmpAllowRemoteDP;
                bool tmpAllowBoundaryGroupDP = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowBoundaryGroupDP.ToString()].ToString(), out tmpAllowBoundaryGroupDP);
                item.AllowBoundaryGroupDP = tmpAllowBoundaryGroupDP;
                bool tmpAllowBranchCache = false;
                bool.TryParse(row[TaskSequenceDeploymentTemplateItem.Field.AllowBranchCache.ToString()].ToString(), out tmpAllowBranchCache);
                item.AllowBranchCache = tmpAllowBranchCache;

                templates.Add(item);
            }
            // The DataTable is disposed once all rows have been mapped into items.
            res.Dispose();
            return templates.AsReadOnly();
        }

        public static IList<TaskSequenceDeploymentTemplateItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns null when no row has this ID and also when more than one does.
        /// </summary>
        public static TaskSequenceDeploymentTemplateItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(TaskSequenceDeploymentTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<TaskSequenceDeploymentTemplateItem> Configurations = GetAll(selectStatement);
            if (Configurations.Count == 1)
            {
                return Configurations[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up by TemplateName. If two rows share the name, the result is null.
        /// </summary>
        public static TaskSequenceDeploymentTemplateItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(TaskSequenceDeploymentTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            IList<TaskSequenceDeploymentTemplateItem> Configurations = GetAll(selectStatement);
            if (Configurations.Count == 1)
            {
                return Configurations[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A result of 0 means the name was not found or was not unique. AddNew relies on this
        /// value being above 0 to detect an existing template.
        /// </summary>
        public static int GetItemID(string name)
        {
            TaskSequenceDeploymentTemplateItem item = GetItem(name);
            if (item == null)
                return 0;
            else
                return item.Id;
        }

        /// <summary>
        /// Any Field, operator and value are turned into a single WHERE condition on the column
        /// named after the enum member.
        /// </summary>
        public static IList<TaskSequenceDeploymentTemplateItem> GetByField(TaskSequenceDeploymentTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qBuilder = new SelectQueryBuilder();
            qBuilder.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(qBuilder);
        }

        /// <summary>
        /// Only an exact empty string is rejected by the argument check.
        /// </summary>
        public static TaskSequenceDeploymentTemplateItem AddNew(string name)
        {
            if (name == string.Empty)
                throw (new System.ArgumentException("Missing value for parameter!", "Name"));

            // The name is looked up before inserting so that template names stay unique. A match
            // raises DuplicateNameException, whose message includes the table name.
            if (GetItemID(name) > 0)
                throw (new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name)));

            // Only TemplateName is inserted. RequiredEventSchedules and every other column start
            // at whatever the table supplies, and GetAll then parses them.
            InsertQueryBuilder sqlQ = new InsertQueryBuilder();
            sqlQ.Table = string.Format("[{0}]", TableName);
            sqlQ.SetField(TaskSequenceDeploymentTemplateItem.Field.TemplateName.ToString(), name);

            SqlHelper.ExecuteNonQuery(sqlQ.BuildQuery());

            // The log entry is written only after the insert returns without an exception.
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));

            // The new row is re-read by name to return it with its database-assigned ID. The
            // result is null if the name no longer matches exactly one row.
            return GetItem(name);
        }

        #endregion
    }
}
