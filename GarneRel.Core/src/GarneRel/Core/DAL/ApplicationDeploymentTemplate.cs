/*
 * Reads and creates rows of a single deployment-template table, turning each row into an
 * ApplicationDeploymentTemplateItem. Every read goes through GetAll, which takes an optional
 * SelectQueryBuilder carrying WHERE conditions, points it at the table, runs it through the shared
 * static SQLHelper and maps each row. GetItem, GetItemID and GetByField only build a condition and
 * interpret the list that comes back. AddNew checks the name through GetItemID, inserts, logs, and
 * then reads the new row back by name, so it depends on a name lookup finding exactly one row.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class ApplicationDeploymentTemplate
    {
        /// <summary>
        /// Shared by every call; the connection string is read once, when the static field is first
        /// initialised.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = ApplicationDeploymentTemplateItem.TableName;

        #region ApplicationDeploymentTemplate

        /// <summary>
        /// A null builder means no conditions, so every row of the table is returned. A builder
        /// passed in is changed in place, because its source table is set here. The result is a
        /// read-only wrapper, so callers cannot add or remove items.
        /// </summary>
        public static IList<ApplicationDeploymentTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The table name is wrapped in square brackets, which SQL Server uses to quote
            // identifiers.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<ApplicationDeploymentTemplateItem> templates = new List<ApplicationDeploymentTemplateItem>();
            System.Data.DataTable res = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (System.Data.DataRow row in res.Rows)
            {
                // Columns are looked up by the names of the Field enum members, so those names
                // must match the column names exactly. Only ID uses int.Parse. A NULL ID becomes
                // "" through DBNull.ToString() and throws FormatException, which aborts the whole
                // call. Every other column falls back to a default.
                int id = int.Parse(row[ApplicationDeploymentTemplateItem.Field.ID.ToString()].ToString());
                var item = new ApplicationDeploymentTemplateItem(id);
                item.TemplateName = row[ApplicationDeploymentTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = row[ApplicationDeploymentTemplateItem.Field.TemplateDescription.ToString()].ToString();
                // When parsing fails, TryParse leaves the type default. For example, a NULL Action
                // column gives "" and Action ends up as 0.
                int tmpAction = 0;
                int.TryParse(row[ApplicationDeploymentTemplateItem.Field.Action.ToString()].ToString(), out tmpAction);
                item.Action = tmpAction;
                int tmpPurpose = 0;
                int.TryParse(row[ApplicationDeploymentTemplateItem.Field.Purpose.ToString()].ToString(), out tmpPurpose);
                item.Purpose = tmpPurpose;
                // bool.TryParse accepts only "True" or "False", ignoring case and surrounding
                // whitespace. A bit column read as bool prints as one of those, but text such as
                // "1" ends up false.
                bool tmpRequireAdminApproval = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.RequireAdminApproval.ToString()].ToString(), out tmpRequireAdminApproval);
                item.RequireAdminApproval = tmpRequireAdminApproval;
                bool tmpPredeploy = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.Predeploy.ToString()].ToString(), out tmpPredeploy);
                item.Predeploy = tmpPredeploy;
                bool tmpSendWOL = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.SendWOL.ToString()].ToString(), out tmpSendWOL);
                item.SendWOL = tmpSendWOL;
                bool tmpAllowMeteredInternetClients = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AllowMeteredInternetClients.ToString()].ToString(), out tmpAllowMeteredInternetClients);
                item.AllowMeteredInternetClients = tmpAllowMeteredInternetClients;
                bool tmpAllowInstallOutsideMW = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AllowInstallOutsideMW.ToString()].ToString(), out tmpAllowInstallOutsideMW);
                item.AllowInstallOutsideMW = tmpAllowInstallOutsideMW;
                bool tmpAllowRestartOutsideMW = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AllowRestartOutsideMW.ToString()].ToString(), out tmpAllowRestartOutsideMW);
                item.AllowRestartOutsideMW = tmpAllowRestartOutsideMW;
                int tmpUserNotification = 0;
                int.TryParse(row[ApplicationDeploymentTemplateItem.Field.UserNotification.ToString()].ToString(), out tmpUserNotification);
                item.UserNotification = tmpUserNotification;
                bool tmpAlertLowSuccessThresholdEnabled = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdEnabled.ToString()].ToString(), out tmpAlertLowSuccessThresholdEnabled);
                item.AlertLowSuccessThresholdEnabled = tmpAlertLowSuccessThresholdEnabled;
                // A NULL or unparsable date becomes DateTime.MinValue. Both the ToString text and
                // TryParse use the current culture.
                DateTime tmpAlertLowSuccessThresholdDate = new DateTime();
                DateTime.TryParse(row[ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdDate.ToString()].ToString(), out tmpAlertLowSuccessThresholdDate);
                item.AlertLowSuccessThresholdDate = tmpAlertLowSuccessThresholdDate;
                int tmpAlertLowSuccessThresholdPercent = 0;
                int.TryParse(row[ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdPercent.ToString()].ToString(), out tmpAlertLowSuccessThresholdPercent);
                item.AlertLowSuccessThresholdPercent = tmpAlertLowSuccessThresholdPercent;
                bool tmpAlertFailedThresholdEnabled = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AlertFailedThresholdEnabled.ToString()].ToString(), out tmpAlertFailedThresholdEnabled);
                item.AlertFailedThresholdEnabled = tmpAlertFailedThresholdEnabled;
                int tmpAlertFailedThresholdPercent = 0;
                int.TryParse(row[ApplicationDeploymentTemplateItem.Field.AlertFailedThresholdPercent.ToString()].ToString(), out tmpAlertFailedThresholdPercent);
                item.AlertFailedThresholdPercent = tmpAlertFailedThresholdPercent;
                bool tmpEnableOpsMgrMaintMode = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.EnableOpsMgrMaintMode.ToString()].ToString(), out tmpEnableOpsMgrMaintMode);
                item.EnableOpsMgrMaintMode = tmpEnableOpsMgrMaintMode;
                bool tmpOpsMgrAlertOnFailure = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.OpsMgrAlertOnFailure.ToString()].ToString(), out tmpOpsMgrAlertOnFailure);
                item.OpsMgrAlertOnFailure = tmpOpsMgrAlertOnFailure;
                bool tmpAsapDeployment = false;
                bool.TryParse(row[ApplicationDeploymentTemplateItem.Field.AsapDeployment.ToString()].ToString(), out tmpAsapDeployment);
                item.AsapDeployment = tmpAsapDeployment;
                templates.Add(item);
            }
            res.Dispose();
            return templates.AsReadOnly();
        }

        public static IList<ApplicationDeploymentTemplateItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns null both when no row matches and when several do, so callers cannot tell a
        /// missing ID from a duplicate one.
        /// </summary>
        public static ApplicationDeploymentTemplateItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ApplicationDeploymentTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ApplicationDeploymentTemplateItem> Configurations = GetAll(selectStatement);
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
        /// The same single-match rule applies to TemplateName: if two rows share a name, the result
        /// is null.
        /// </summary>
        public static ApplicationDeploymentTemplateItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ApplicationDeploymentTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            IList<ApplicationDeploymentTemplateItem> Configurations = GetAll(selectStatement);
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
        /// Returns 0 for "not found or not unique". AddNew treats any value above 0 as an existing
        /// template, so a name already held by two rows returns 0 here and passes that check.
        /// </summary>
        public static int GetItemID(string name)
        {
            ApplicationDeploymentTemplateItem item = GetItem(name);
            if (item == null)
                return 0;
            else
                return item.Id;
        }

        /// <summary>
        /// The field, operator and value go straight into one WHERE condition. The column name is
        /// the enum member's name.
        /// </summary>
        public static IList<ApplicationDeploymentTemplateItem> GetByField(ApplicationDeploymentTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qBuilder = new SelectQueryBuilder();
            qBuilder.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(qBuilder);
        }

        /// <summary>
        /// The argument check compares against string.Empty only, so a name of spaces is accepted.
        /// </summary>
        public static ApplicationDeploymentTemplateItem AddNew(string name)
        {
            if (name == string.Empty)
                throw (new System.ArgumentException("Missing value for parameter!", "Name"));

            // Names are kept unique by looking the name up before inserting. A duplicate raises
            // DuplicateNameException, whose message includes the table name.
            if (GetItemID(name) > 0)
                throw (new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name)));

            // Only TemplateName is written. Every other column takes whatever the table supplies
            // for a missing value, and the returned item shows those values after GetAll's
            // parsing.
            InsertQueryBuilder sqlQ = new InsertQueryBuilder();
            sqlQ.Table = string.Format("[{0}]", TableName);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.TemplateName.ToString(), name);

            SqlHelper.ExecuteNonQuery(sqlQ.BuildQuery());

            // The log entry is written only after the insert statement returns without throwing.
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));

            // Reads the row back by name to obtain its generated ID together with the stored
            // column values. The result is null if that read finds zero rows or more than one.
            return GetItem(name);
        }

        #endregion
    }
}
