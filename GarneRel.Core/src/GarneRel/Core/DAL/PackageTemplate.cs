/*
 * Reads, looks up and creates package template rows in the PackageTemplate table, following the
 * same pattern as the deployment template reader but producing PackageTemplateItem objects. GetAll
 * is the one place rows become objects: it sets the table on an optional query builder, runs the
 * query through the class's SQL helper, and maps each row column by column. Text is copied as
 * strings, flags and numbers are parsed leniently to false or 0, and comma lists are split into
 * lists. GetItem, GetByField and GetItemID only add a WHERE clause or build on each other, and
 * AddNew uses GetItemID to refuse a name already in use.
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
    /// Class to get collection of 'PackageTemplate'
    /// </summary>
    public class PackageTemplate
    {
        /// <summary>
        /// Retrieve all 'PackageTemplate' records.
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns></returns>
        public static IList<PackageTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            //Check for query parameter
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            //Set table name
            selectStatement.SelectFromTable("[" + TableName + "]");

            // Rows go into a private list that is returned wrapped read-only, so callers cannot
            // add or remove templates through it.
            List<PackageTemplateItem> items = new List<PackageTemplateItem>();

            //Read from MS SQL DB
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            // Columns are looked up by the names of PackageTemplateItem.Field members, so each
            // name read here has to exist as a column in the result, or the row indexer throws.
            foreach (DataRow dr in dt.Rows)
            {
                // ID is parsed strictly: a NULL or malformed ID throws and stops the whole read,
                // unlike the lenient parsing used for every other column.
                int itemID = int.Parse(dr[PackageTemplateItem.Field.ID.ToString()].ToString());

                PackageTemplateItem item = new PackageTemplateItem(itemID);
                item.TemplateName = dr[PackageTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = dr[PackageTemplateItem.Field.TemplateDescription.ToString()].ToString();
                // Copying via ToString turns a NULL column into an empty string, so text
                // properties filled here are never null after a read.
                item.PackageDescription = dr[PackageTemplateItem.Field.PackageDescription.ToString()].ToString();

                bool packageUpdateDP = false;
                // bool.TryParse accepts the "True"/"False" text that a bit column produces; an
                // empty (NULL) or any other value leaves false.
                bool.TryParse(dr[PackageTemplateItem.Field.PackageUpdateDPOnSchedule.ToString()].ToString(), out packageUpdateDP);
                item.PackageUpdateDPOnSchedule = packageUpdateDP;

                bool packagePersistContent = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackagePersistContent.ToString()].ToString(), out packagePersistContent);
                item.PackagePersistContent = packagePersistContent;

                bool packageBinaryReplication = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageBinaryReplication.ToString()].ToString(), out packageBinaryReplication);
                item.PackageBinaryReplication = packageBinaryReplication;

                bool packageCopyToShare = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageCopyToShare.ToString()].ToString(), out packageCopyToShare);
                item.PackageCopyToShare = packageCopyToShare;

                bool packageCustomShareNameEnabled = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageCustomShareNameEnabled.ToString()].ToString(), out packageCustomShareNameEnabled);
                item.PackageCustomShareNameEnabled = packageCustomShareNameEnabled;

                // The custom share name is read whether or not PackageCustomShareNameEnabled is
                // set; the two are stored independently.
                item.PackageCustomShareName = dr[PackageTemplateItem.Field.PackageCustomShareName.ToString()].ToString();

                bool disconnectUsers = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageDisconnectUsers.ToString()].ToString(), out disconnectUsers);
                item.PackageDisconnectUsers = disconnectUsers;

                int disconnectRetries = 0;
                // Numeric columns fall back to 0 on NULL or unparsable text, because TryParse sets
                // its out value to 0 whenever it fails.
                int.TryParse(dr[PackageTemplateItem.Field.PackageDisconnectRetries.ToString()].ToString(), out disconnectRetries);
                item.PackageDisconnectRetries = disconnectRetries;

                int disconnectInterval = 0;
                int.TryParse(dr[PackageTemplateItem.Field.PackageDisconnectInterval.ToString()].ToString(), out disconnectInterval);
                item.PackageDisconnectInterval = disconnectInterval;

                int packagePriority = 0;
                int.TryParse(dr[PackageTemplateItem.Field.PackagePriority.ToString()].ToString(), out packagePriority);
                item.PackagePriority = packagePriority;

                bool packageDistributeToPreferredDPEnabled = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageDistributeToPreferredDPEnabled.ToString()].ToString(), out packageDistributeToPreferredDPEnabled);
                item.PackageDistributeToPreferredDPEnabled = packageDistributeToPreferredDPEnabled;

                int packagePrestagedContent = 0;
                int.TryParse(dr[PackageTemplateItem.Field.PackagePrestagedContent.ToString()].ToString(), out packagePrestagedContent);
                item.PackagePrestagedContent = packagePrestagedContent;

                bool packageWinPEMulticast = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageWinPEMulticast.ToString()].ToString(), out packageWinPEMulticast);
                item.PackageWinPEMulticast = packageWinPEMulticast;

                bool packageWinPEEncrypt = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageWinPEEncrypt.ToString()].ToString(), out packageWinPEEncrypt);
                item.PackageWinPEEncrypt = packageWinPEEncrypt;

                bool packageWinPETranferMulticastOnly = false;
                bool.TryParse(dr[PackageTemplateItem.Field.PackageWinPETranferMulticastOnly.ToString()].ToString(), out packageWinPETranferMulticastOnly);
                item.PackageWinPETranferMulticastOnly = packageWinPETranferMulticastOnly;

                item.LimitingCollection = dr[PackageTemplateItem.Field.LimitingCollection.ToString()].ToString();
                // These lists are split without checking the pieces: "A,B" gives ["A", "B"], while
                // an empty or NULL column gives a list holding one empty string rather than an
                // empty list.
                item.DistributionGroups = dr[PackageTemplateItem.Field.DistributionGroups.ToString()].ToString().Split(',').ToList(); 
                item.DistributionPoints = dr[PackageTemplateItem.Field.DistributionPoints.ToString()].ToString().Split(',').ToList(); 

                item.ProgramName = dr[PackageTemplateItem.Field.ProgramName.ToString()].ToString();
                item.ProgramDescription = dr[PackageTemplateItem.Field.ProgramDescription.ToString()].ToString();
                item.ProgramCommandLine = dr[PackageTemplateItem.Field.ProgramCommandLine.ToString()].ToString();
                item.ProgramStartIn = dr[PackageTemplateItem.Field.ProgramStartIn.ToString()].ToString();

                int programRunType = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramRunType.ToString()].ToString(), out programRunType);
                item.ProgramRunType = programRunType;

                int programAfterRunAction = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramAfterRunAction.ToString()].ToString(), out programAfterRunAction);
                item.ProgramAfterRunAction = programAfterRunAction;

                // The category stays a single string; unlike the group, point and platform
                // columns, it is not split on commas.
                item.ProgramCategory = dr[PackageTemplateItem.Field.ProgramCategory.ToString()].ToString();

                long programEstDiskSpace = 0;
                // Disk space is read as a long, so values beyond the int range still parse;
                // anything unparsable becomes 0.
                long.TryParse(dr[PackageTemplateItem.Field.ProgramEstimatedDiskSpace.ToString()].ToString(), out programEstDiskSpace);
                item.ProgramEstimatedDiskSpace = programEstDiskSpace;

                int programEstRunTimeMinutes = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramEstimatedRunTimeMinutes.ToString()].ToString(), out programEstRunTimeMinutes);
                item.ProgramEstimatedRunTimeMinutes = programEstRunTimeMinutes;

                //validate this string is an array of ints
                var isInt = true;
                // ProgramPlatforms is checked piece by piece before Select(int.Parse) runs, so
                // that call cannot throw. For example, "1,2" gives [1, 2], while "1,,2" or an
                // empty column gives an empty list, because one piece fails to parse.
                foreach (var splitString in dr[PackageTemplateItem.Field.ProgramPlatforms.ToString()].ToString().Split(','))
                {
                    int i = 0;
                    if (!int.TryParse(splitString, out i))
                    {
                        isInt = false;
                        break;
                    }
                }
                if (isInt)
                    item.ProgramPlatforms = dr[PackageTemplateItem.Field.ProgramPlatforms.ToString()].ToString().Split(',').Select(int.Parse).ToList();
                else
                    item.ProgramPlatforms = new List<int>();

                int logonReq = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramLogonRequirement.ToString()].ToString(), out logonReq);
                item.ProgramLogonRequirement = logonReq;

                int runMode = 0;
                // Run mode, drive mode and logon requirement are kept as the integer codes the
                // table holds; no range is checked here.
                int.TryParse(dr[PackageTemplateItem.Field.ProgramRunMode.ToString()].ToString(), out runMode);
                item.ProgramRunMode = runMode;

                int driveMode = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramDriveMode.ToString()].ToString(), out driveMode);
                item.ProgramDriveMode = driveMode;

                item.ProgramDriveLetter = dr[PackageTemplateItem.Field.ProgramDriveLetter.ToString()].ToString();

                bool programPreRun = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramPreRun.ToString()].ToString(), out programPreRun);
                item.ProgramPreRun = programPreRun;

                item.ProgramPreRunPackageID = dr[PackageTemplateItem.Field.ProgramPreRunPackageID.ToString()].ToString();
                item.ProgramPreRunProgramName = dr[PackageTemplateItem.Field.ProgramPreRunProgramName.ToString()].ToString();
                
                // The pre-run package ID and program name above are copied as text; this flag is
                // parsed separately and does not depend on them.
                bool alwaysRunPreRun = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramAlwaysRunPreRun.ToString()].ToString(), out alwaysRunPreRun);
                item.ProgramAlwaysRunPreRun = alwaysRunPreRun;

                int runBehavior = 0;
                int.TryParse(dr[PackageTemplateItem.Field.ProgramRunBehavior.ToString()].ToString(), out runBehavior);
                item.ProgramRunBehavior = runBehavior;

                bool progSuppNotif = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramSuppressNotifications.ToString()].ToString(), out progSuppNotif);
                item.ProgramSuppressNotifications = progSuppNotif;

                bool allowProgAAD = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramAllowAsTS.ToString()].ToString(), out allowProgAAD);
                item.ProgramAllowAsTS = allowProgAAD;

                bool progDisableOpsMgrAlerts = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramDisableOpsMgrAlerts.ToString()].ToString(), out progDisableOpsMgrAlerts);
                item.ProgramDisableOpsMgrAlerts = progDisableOpsMgrAlerts;

                bool progOpsMgrAlertOnFailure = false;
                bool.TryParse(dr[PackageTemplateItem.Field.ProgramOpsMgrAlertOnFailure.ToString()].ToString(), out progOpsMgrAlertOnFailure);
                item.ProgramOpsMgrAlertOnFailure = progOpsMgrAlertOnFailure;

                //Add record
                items.Add(item);
            }
            // The DataTable is disposed only after every row has been copied into items, which
            // hold no reference to it.
            dt.Dispose();

            return items.AsReadOnly();
        }

        /// <summary>
        /// Retrieve all package templates
        /// </summary>
        /// <returns></returns>
        public static IList<PackageTemplateItem> GetAll()
        {
            // A null builder makes GetAll create a new one, so no filter is applied and all rows
            // are returned.
            return GetAll(null);
        }

        /// <summary>
        /// Retrieve a single 'PackageTemplate' record by ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static PackageTemplateItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(PackageTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<PackageTemplateItem> items = GetAll(selectStatement);
            // Any count other than one returns null, so a missing ID and an ambiguous match look
            // the same to callers.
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
        /// Retrieve a single 'PackageTemplate' record by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PackageTemplateItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(PackageTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            IList<PackageTemplateItem> items = GetAll(selectStatement);
            // This is an exact-name match; no matching rows and several matching rows both give
            // null.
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
        /// Retrieve a single 'PackageTemplate' item ID by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetItemID(string name)
        {
            PackageTemplateItem pkgTemplate = GetItem(name);

            // 0 means no single template has this name; AddNew checks for a value above 0 to
            // detect a name already in use.
            if (pkgTemplate == null)
                return 0;
            else
                return pkgTemplate.Id;
        }

        /// <summary>
        /// Retrieve 'PackageTemplateItem' record(s) by field values
        /// </summary>
        /// <param name="field">Field to search, e.g. 'PERSON_ID'</param>
        /// <param name="operator">Operator to utilize for comparison</param>
        /// <param name="compareValue">Value to compare against</param>
        /// <returns>Collection of 'PackageTemplate'</returns>
        public static IList<PackageTemplateItem> GetByField(PackageTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The field's member name becomes the column in the WHERE clause, and the operator and
            // value are passed to the builder unchanged.
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Add a new 'PackageTemplate' record
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PackageTemplateItem AddNew(string name)
        {
            // Only the empty string is refused before the duplicate lookup runs against the table.
            if (name == string.Empty) throw new ArgumentException("Missing value for parameter!", "Name");

            //Check if item already exists
            if (GetItemID(name) > 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, name));

            // The insert sets only TemplateName; the Id and every other column come from the
            // table.
            InsertQueryBuilder iqb = new InsertQueryBuilder();

            //SQL table
            iqb.Table = String.Format("[{0}]", TableName);

            //SQL fields
            iqb.SetField(PackageTemplateItem.Field.TemplateName.ToString(), name);

            //Execute
            SqlHelper.ExecuteNonQuery(iqb.BuildQuery());

            //Write log entry
            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1})", TableName, name));

            // Reading back by name yields the new row with its Id, because the name was confirmed
            // unused just before the insert; if no single row matches by then, null is returned.
            return GetItem(name);
        }

        /// <summary>
        /// Built once from GlobalSettings.DBConnString when the type is first used, and shared by
        /// all queries in this class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        //Table name in the dal is always defined by convention. PackageTemplateItem.TableName,
        private static string TableName = PackageTemplateItem.TableName;
    }
}
