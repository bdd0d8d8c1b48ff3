/*
 * Loads, creates, updates and deletes rows of the deployment type template table, using the query
 * builder classes and a shared SQL helper. Every lookup in the static
 * ApplicationDeploymentTypeTemplate class builds a filtered select and passes it to GetAll, which
 * turns each result row into an ApplicationDeploymentTypeTemplateItem. AddNew inserts only a name
 * and an application template id, then reads the new row back to return it with its database id.
 * The item class holds the column values: Save writes them all back to the row with its Id, and
 * Delete removes that row. List values are stored as delimited text that Save writes and GetAll
 * parses in the same order, and the pair of name and application template id is kept unique by
 * checks in both AddNew and Save.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using static GarneRel.ConfigMgr.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data access entry point for the table; the rows it returns can be changed through the
    /// item's Save and Delete.
    /// </summary>
    public class ApplicationDeploymentTypeTemplate
    {
        /// <summary>
        /// One helper built from the global connection string at type initialisation and shared by
        /// every static query in this class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Copied from the item class when this type initialises, so both classes use the same
        /// table name.
        /// </summary>
        private static string TableName = ApplicationDeploymentTypeTemplateItem.TableName;

        /// <summary>
        /// Returns a typed List of ApplicationDeploymentTypeTemplateItem instances based on the passed selectStatement
        /// </summary>
        public static IList<ApplicationDeploymentTypeTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder is replaced by an empty one, which is how the parameterless GetAll
            // reads the whole table.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // The table name is wrapped in square brackets so it is taken as a single identifier
            // in the generated SQL.
            selectStatement.SelectFromTable(string.Concat("[", TableName, "]"));

            List<ApplicationDeploymentTypeTemplateItem> objList = new List<ApplicationDeploymentTypeTemplateItem>();
            // Column values are looked up by the Field enum member name, so each enum name must
            // match a column returned by this select.
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());


            foreach (DataRow dr in dt.Rows)
            {
                // Only the id uses int.Parse, so a row whose ID does not parse throws and stops
                // the whole load; every other numeric or boolean column falls back to its default
                // instead.
                int thisId = int.Parse((dr[ApplicationDeploymentTypeTemplateItem.Field.ID.ToString()].ToString()));
                var objItem = new ApplicationDeploymentTypeTemplateItem(thisId);

                // A database null converts to an empty string through ToString, so text properties
                // read an empty string rather than null.
                objItem.DeploymentTypeAdminComments = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAdminComments.ToString()].ToString();

                int applicationTemplateId = 0;
                // int.TryParse leaves 0 in the out value when the text is empty or not numeric, so
                // a null template id reads as 0, which Save later rejects.
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.ApplicationTemplateId.ToString()].ToString(), out applicationTemplateId);
                objItem.ApplicationTemplateId = applicationTemplateId;

                bool allowBranchCache = false;
                // bool.TryParse accepts only "True" or "False" in any letter case; text such as
                // "1" or an empty value gives false.
                bool.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowBranchCache.ToString()].ToString(), out allowBranchCache);
                objItem.DeploymentTypeAllowBranchCache = allowBranchCache;

                bool allowFallabck = false;
                bool.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowFallback.ToString()].ToString(), out allowFallabck);
                objItem.DeploymentTypeAllowFallback = allowFallabck;

                bool allowUserInteract = false;
                bool.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowUserInteract.ToString()].ToString(), out allowUserInteract);
                objItem.DeploymentTypeAllowUserInteract = allowUserInteract;

                bool alwaysRun32bit = false;
                bool.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAlwaysRun32bit.ToString()].ToString(), out alwaysRun32bit);
                objItem.DeploymentTypeAlwaysRun32bit = alwaysRun32bit;

                int enforcementBehavior = 0;
                // The enforcement, install, logon, visibility and slow network values are kept as
                // plain integers, and no range check is made when they are read.
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeEnforcementBehavior.ToString()].ToString(), out enforcementBehavior);
                objItem.DeploymentTypeEnforcementBehavior = enforcementBehavior;

                int estimatedRunTime = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeEstimatedRunTimeMinutes.ToString()].ToString(), out estimatedRunTime);
                objItem.DeploymentTypeEstimatedRunTimeMinutes = estimatedRunTime;

                int installationBehavior = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallationBehavior.ToString()].ToString(), out installationBehavior);
                objItem.DeploymentTypeInstallationBehavior = installationBehavior;

                objItem.DeploymentTypeInstallProgram = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallProgram.ToString()].ToString();
                objItem.DeploymentTypeInstallStartIn = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallStartIn.ToString()].ToString();
                // Languages are stored comma separated: "en,de" becomes ["en", "de"], and an empty
                // column becomes a list holding one empty string, not an empty list.
                objItem.DeploymentTypeLanguages = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeLanguages.ToString()].ToString().Split(',').ToList();

                int logonRequirment = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeLogonRequirement.ToString()].ToString(), out logonRequirment);
                objItem.DeploymentTypeLogonRequirement = logonRequirment;

                int maxRunTime = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeMaxRunTimeMinutes.ToString()].ToString(), out maxRunTime);
                objItem.DeploymentTypeMaxRunTimeMinutes = maxRunTime;

                objItem.DeploymentTypeMSIProductGUID = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeMSIProductGUID.ToString()].ToString();
                objItem.DeploymentTypeName = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeName.ToString()].ToString();

                bool persistContent = false;
                bool.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypePersistContent.ToString()].ToString(), out persistContent);
                objItem.DeploymentTypePersistContent = persistContent;

                int programVisibility = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeProgramVisibility.ToString()].ToString(), out programVisibility);
                objItem.DeploymentTypeProgramVisibility = programVisibility;

                // Return codes use the same comma format, so "0,3010" becomes ["0", "3010"].
                objItem.DeploymentTypeReturnCodes = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeReturnCodes.ToString()].ToString().Split(',').ToList();

                int slowNetworkOption = 0;
                int.TryParse(dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeSlowNetworkOption.ToString()].ToString(), out slowNetworkOption);
                objItem.DeploymentTypeSlowNetworkOption = slowNetworkOption;

                objItem.DeploymentTypeTechnology = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeTechnology.ToString()].ToString();
                objItem.DeploymentTypeUninstallProgram = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeUninstallProgram.ToString()].ToString();
                objItem.DeploymentTypeUninstallStartIn = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeUninstallStartIn.ToString()].ToString();

                // Requirements are stored as records separated by "|"; each record has five fields
                // separated by "$$$" in this order: category, name, CI id, operator text, value.
                string requirementString = dr[ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeRequirements.ToString()].ToString();
                // When the column is empty, DeploymentTypeRequirements is left unset and stays
                // null on the new item.
                if (!string.IsNullOrEmpty(requirementString))
                {
                    List<RequirementPair> dtReqs = new List<RequirementPair>();
                    // StringSplitOptions.None keeps empty entries, so a trailing "|" yields an
                    // empty record that then has too few parts.
                    List<string> reqs = requirementString.Split(new string[] { "|" }, StringSplitOptions.None).ToList();
                    foreach (string req in reqs)
                    {
                        RequirementPair dtReq = new RequirementPair();
                        GlobalCondtionItem dtPlatform = new GlobalCondtionItem();

                        // A record with fewer than five "$$$" parts makes the indexing below throw
                        // ArgumentOutOfRangeException, which aborts the whole GetAll call.
                        List<string> reqParts = req.Split(new string[] { "$$$" }, StringSplitOptions.None).ToList();
                        dtPlatform.Category = reqParts[0];
                        dtPlatform.Name = reqParts[1];
                        dtPlatform.CI_ID = reqParts[2];
                        // The operator is kept twice: as its raw text on the pair, which Save
                        // writes back, and as an ExpressionOperator on the condition item.
                        dtReq.OperatorType = reqParts[3];
                        dtPlatform.OperatorType = GetRequirementOperator(dtReq.OperatorType);

                        // A value holding "+++" becomes a List<string>; for example "a+++b" gives
                        // ["a", "b"], while "a" stays a string. A list with one element is saved
                        // without "+++", so it reads back as a plain string.
                        if (reqParts[4].Contains("+++"))
                        {
                            List<string> otherdtReq = reqParts[4].Split(new string[] { "+++" }, StringSplitOptions.None).ToList();
                            dtPlatform.Value = otherdtReq;
                        }
                        else dtPlatform.Value = reqParts[4];

                        dtReq.RequirementItem = dtPlatform;
                        dtReqs.Add(dtReq);
                    }

                    objItem.DeploymentTypeRequirements = dtReqs;
                }

                objList.Add(objItem);
            }

            // The rows have already been copied into items, so the table can be released before
            // returning.
            dt.Dispose();
            // Callers get a read-only wrapper and cannot add items to or remove items from the
            // result list.
            return objList.AsReadOnly();
        }

        /// <summary>
        /// Turns the operator text stored in a requirement record into an ExpressionOperator. The
        /// six known labels must match exactly, including case, so "equals" or an unknown or null
        /// label falls to the default and gives IsEquals.
        /// </summary>
        private static ExpressionOperator GetRequirementOperator(string stringOperator)
        {
            ExpressionOperator op;
            op = op = ExpressionOperator.IsEquals;
            switch (stringOperator)
            {
                case "One of":
                    op = ExpressionOperator.OneOf;
                    break;
                case "Equals":
                    op = ExpressionOperator.IsEquals;
                    break;
                case "Not equal to":
                    op = ExpressionOperator.NotEquals;
                    break;
                case "Greater than":
                    op = ExpressionOperator.GreaterThan;
                    break;
                case "Less than":
                    op = ExpressionOperator.LessThan;
                    break;
                case "None of":
                    op = ExpressionOperator.NoneOf;
                    break;
                default:
                    op = ExpressionOperator.IsEquals;
                    break;
            }
            return op;
        }

        /// <summary>
        /// Despite its parameter name, the argument is compared with the ApplicationTemplateId
        /// column, giving every deployment type template that belongs to that application template.
        /// </summary>
        public static IList<ApplicationDeploymentTypeTemplateItem> GetDeploymentTypesForApplication(int deploymentId)
        {
            var sbQry = new SelectQueryBuilder();
            sbQry.AddWhere(ApplicationDeploymentTypeTemplateItem.Field.ApplicationTemplateId, Comparison.Equals, deploymentId);
            return GetAll(sbQry);
        }

        /// <summary>
        /// Reads the whole table, with no filter, by passing null to the builder overload.
        /// </summary>
        public static IList<ApplicationDeploymentTypeTemplateItem> GetAll()
        {
            return GetAll(null);
        }
        /// <summary>
        /// Looks up one row by primary key and returns the item only when exactly one row matches;
        /// no match gives null.
        /// </summary>
        public static ApplicationDeploymentTypeTemplateItem GetItem(int id)
        {
            var sbQry = new SelectQueryBuilder();
            sbQry.AddWhere(ApplicationDeploymentTypeTemplateItem.Field.ID.ToString(), Comparison.Equals, id);
            var thisItem = GetAll(sbQry);
            if (thisItem.Count == 1)
            {
                return thisItem[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up a deployment type by its name within one application template. Any result count
        /// other than one gives null, so a caller cannot tell a missing row from duplicates.
        /// </summary>
        public static ApplicationDeploymentTypeTemplateItem GetItem(string name, int applicationTemplateID)
        {

            var sbQry = new SelectQueryBuilder();
            // Both conditions are added to the same builder, so the name and the application
            // template id are matched in a single query.
            sbQry.AddWhere(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeName.ToString(), Comparison.Equals, name);
            sbQry.AddWhere(ApplicationDeploymentTypeTemplateItem.Field.ApplicationTemplateId.ToString(), Comparison.Equals, applicationTemplateID);


            var objItem = GetAll(sbQry);
            if (objItem.Count == 1)
            {
                return objItem[0];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Wraps the name lookup for the duplicate checks in AddNew and Save. It returns 0 when no
        /// single match exists, which callers treat as "not present", since real ids are compared
        /// against 0.
        /// </summary>
        public static int GetItemID(string name, int applicationTemplateID)
        {
            var item = GetItem(name, applicationTemplateID);
            if (item == null) return 0;
            return item.Id;

        }
        /// <summary>
        /// Generic single-condition query: the enum name becomes the column and the caller chooses
        /// the comparison and value, for example Field.DeploymentTypeTechnology, Comparison.Equals,
        /// "MSI".
        /// </summary>
        public static IList<ApplicationDeploymentTypeTemplateItem> GetByField(ApplicationDeploymentTypeTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            var sbQry = new SelectQueryBuilder();
            sbQry.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(sbQry);
        }


        /// <summary>
        /// Creates a row holding only the name and the application template id; every other column
        /// gets whatever the table supplies, until Save is called on the returned item.
        /// </summary>
        public static ApplicationDeploymentTypeTemplateItem AddNew(string name, int applicationTemplateId)
        {
            // Only an exact empty string is rejected here; a null name passes this check.
            if (name == string.Empty)
                throw new ArgumentException("Missing value for parameter!", "Name");

            // Refuses a second deployment type with the same name under the same application
            // template, keeping the lookup in GetItem(name, id) unique.
            if (GetItemID(name, applicationTemplateId) > 0)
                throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            var insertQry = new InsertQueryBuilder();
            insertQry.Table = string.Format("[{0}]", TableName);
            insertQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeName.ToString(), name);
            insertQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.ApplicationTemplateId.ToString(), applicationTemplateId);
            SqlHelper.ExecuteNonQuery(insertQry.BuildQuery());

            // A system log entry is written only after the insert has run without throwing.
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));

            // Reads the row back by name and template id to get the id the database assigned. If
            // that lookup does not find exactly one row, null is returned.
            return GetItem(name, applicationTemplateId);
        }
    }

    /// <summary>
    /// Marked serializable so whole items, including their lists, can be serialized with the
    /// standard .NET serializers.
    /// </summary>
    [Serializable]
    public class ApplicationDeploymentTypeTemplateItem
    {
        private int _ApplicationTemplateId;
        private string _DeploymentTypeName;
        private string _DeploymentTypeTechnology;
        private string _DeploymentTypeAdminComments;
        /// <summary>
        /// Starts as null and is set only by GetAll or a caller; Save joins it, so it must be
        /// non-null before saving.
        /// </summary>
        private List<string> _DeploymentTypeLanguages;
        private bool _DeploymentTypePersistContent;
        private bool _DeploymentTypeAllowBranchCache;
        private bool _DeploymentTypeAllowFallback;
        private int _DeploymentTypeSlowNetworkOption;
        private string _DeploymentTypeInstallProgram;
        private string _DeploymentTypeInstallStartIn;
        private string _DeploymentTypeUninstallProgram;
        private string _DeploymentTypeUninstallStartIn;
        private bool _DeploymentTypeAlwaysRun32bit;
        private int _DeploymentTypeInstallationBehavior;
        private int _DeploymentTypeLogonRequirement;
        private int _DeploymentTypeProgramVisibility;
        private bool _DeploymentTypeAllowUserInteract;
        private int _DeploymentTypeMaxRunTimeMinutes;
        private int _DeploymentTypeEstimatedRunTimeMinutes;
        private int _DeploymentTypeEnforcementBehavior;
        /// <summary>
        /// Stays null when the stored requirement text is empty; Save treats null as an empty list
        /// and writes an empty string.
        /// </summary>
        private List<RequirementPair> _DeploymentTypeRequirements;
        /// <summary>
        /// The only list field with an initial value, so a new item saves an empty return code
        /// column instead of failing.
        /// </summary>
        private List<string> _DeploymentTypeReturnCodes = new List<string>();
        private string _DeploymentTypeMSIProductGUID;

        /// <summary>
        /// Read-only here: the id is set only through the int constructor, so the update and delete
        /// queries below always target the id the item was built with.
        /// </summary>
        public int Id
        {
            get { return _Id; }
        }
        public string DeploymentTypeName
        {
            get { return _DeploymentTypeName; }
            set { _DeploymentTypeName = value; }
        }

        public string DeploymentTypeTechnology
        {
            get { return _DeploymentTypeTechnology; }
            set { _DeploymentTypeTechnology = value; }
        }

        public string DeploymentTypeAdminComments
        {
            get { return _DeploymentTypeAdminComments; }
            set { _DeploymentTypeAdminComments = value; }
        }

        public List<string> DeploymentTypeLanguages
        {
            get { return _DeploymentTypeLanguages; }
            set { _DeploymentTypeLanguages = value; }
        }

        public bool DeploymentTypePersistContent
        {
            get { return _DeploymentTypePersistContent; }
            set { _DeploymentTypePersistContent = value; }
        }

        public bool DeploymentTypeAllowBranchCache
        {
            get { return _DeploymentTypeAllowBranchCache; }
            set { _DeploymentTypeAllowBranchCache = value; }
        }

        public bool DeploymentTypeAllowFallback
        {
            get { return _DeploymentTypeAllowFallback; }
            set { _DeploymentTypeAllowFallback = value; }
        }

        public int DeploymentTypeSlowNetworkOption
        {
            get { return _DeploymentTypeSlowNetworkOption; }
            set { _DeploymentTypeSlowNetworkOption = value; }
        }

        public string DeploymentTypeInstallProgram
        {
            get { return _DeploymentTypeInstallProgram; }
            set { _DeploymentTypeInstallProgram = value; }
        }

        public string DeploymentTypeInstallStartIn
        {
            get { return _DeploymentTypeInstallStartIn; }
            set { _DeploymentTypeInstallStartIn = value; }
        }

        public string DeploymentTypeUninstallProgram
        {
            get { return _DeploymentTypeUninstallProgram; }
            set { _DeploymentTypeUninstallProgram = value; }
        }

        public string DeploymentTypeUninstallStartIn
        {
            get { return _DeploymentTypeUninstallStartIn; }
            set { _DeploymentTypeUninstallStartIn = value; }
        }

        public bool DeploymentTypeAlwaysRun32bit
        {
            get { return _DeploymentTypeAlwaysRun32bit; }
            set { _DeploymentTypeAlwaysRun32bit = value; }
        }

        public int DeploymentTypeInstallationBehavior
        {
            get { return _DeploymentTypeInstallationBehavior; }
            set { _DeploymentTypeInstallationBehavior = value; }
        }

        public int DeploymentTypeLogonRequirement
        {
            get { return _DeploymentTypeLogonRequirement; }
            set { _DeploymentTypeLogonRequirement = value; }
        }

        public int DeploymentTypeProgramVisibility
        {
            get { return _DeploymentTypeProgramVisibility; }
            set { _DeploymentTypeProgramVisibility = value; }
        }

        public bool DeploymentTypeAllowUserInteract
        {
            get { return _DeploymentTypeAllowUserInteract; }
            set { _DeploymentTypeAllowUserInteract = value; }
        }

        public int DeploymentTypeMaxRunTimeMinutes
        {
            get { return _DeploymentTypeMaxRunTimeMinutes; }
            set { _DeploymentTypeMaxRunTimeMinutes = value; }
        }

        public int DeploymentTypeEstimatedRunTimeMinutes
        {
            get { return _DeploymentTypeEstimatedRunTimeMinutes; }
            set { _DeploymentTypeEstimatedRunTimeMinutes = value; }
        }

        public int DeploymentTypeEnforcementBehavior
        {
            get { return _DeploymentTypeEnforcementBehavior; }
            set { _DeploymentTypeEnforcementBehavior = value; }
        }

        /// <summary>
        /// Each pair's RequirementItem must be non-null and have a non-null Value, because Save
        /// reads Value.GetType() when writing.
        /// </summary>
        public List<RequirementPair> DeploymentTypeRequirements
        {
            get { return _DeploymentTypeRequirements; }
            set { _DeploymentTypeRequirements = value; }
        }

        public List<string> DeploymentTypeReturnCodes
        {
            get { return _DeploymentTypeReturnCodes; }
            set { _DeploymentTypeReturnCodes = value; }
        }

        public string DeploymentTypeMSIProductGUID
        {
            get { return _DeploymentTypeMSIProductGUID; }
            set { _DeploymentTypeMSIProductGUID = value; }
        }


        public int ApplicationTemplateId
        {
            get { return _ApplicationTemplateId; }
            set { _ApplicationTemplateId = value; }
        }

        /// <summary>
        /// A separate helper instance with the same connection string, used by Save and Delete.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// The one source of the table name; the DAL class copies it, and every query here wraps it
        /// in brackets.
        /// </summary>
        public static readonly string TableName = "ApplicationDeploymentTypeTemplate";

        /// <summary>
        /// Each member's name, taken through ToString, is used as the column name in every select,
        /// insert and update, so renaming a member changes the column being read or written.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            ApplicationTemplateId = 1,
            DeploymentTypeName = 2,
            DeploymentTypeTechnology = 3,
            DeploymentTypeAdminComments = 4,
            DeploymentTypeLanguages = 5,
            DeploymentTypePersistContent = 6,
            DeploymentTypeAllowBranchCache = 7,
            DeploymentTypeAllowFallback = 8,
            DeploymentTypeSlowNetworkOption = 9,
            DeploymentTypeInstallProgram = 10,
            DeploymentTypeInstallStartIn = 11,
            DeploymentTypeUninstallProgram = 12,
            DeploymentTypeUninstallStartIn = 13,
            DeploymentTypeAlwaysRun32bit = 14,
            DeploymentTypeInstallationBehavior = 15,
            DeploymentTypeLogonRequirement = 16,
            DeploymentTypeProgramVisibility = 17,
            DeploymentTypeAllowUserInteract = 18,
            DeploymentTypeMaxRunTimeMinutes = 19,
            DeploymentTypeEstimatedRunTimeMinutes = 20,
            DeploymentTypeEnforcementBehavior = 21,
            DeploymentTypeRequirements = 22,
            DeploymentTypeReturnCodes = 23,
            DeploymentTypeMSIProductGUID = 24,
        };

        /// <summary>
        /// Defaults to 0 for items made with the parameterless constructor; real rows get their id
        /// from the int constructor used in GetAll.
        /// </summary>
        private int _Id = 0;


        /// <summary>
        /// Leaves Id at 0, so Save and Delete on such an item match only a row whose ID is 0.
        /// </summary>
        public ApplicationDeploymentTypeTemplateItem()
        {

        }

        /// <summary>
        /// Used by GetAll to bind the item to an existing row's primary key.
        /// </summary>
        public ApplicationDeploymentTypeTemplateItem(int id)
        {
            this._Id = id;
        }

        /// <summary>
        /// Writes every property back to the row with this item's Id after checking the name, the
        /// template link and that the name is unique within the template. Nothing is inserted here,
        /// so new rows must first come from AddNew.
        /// </summary>
        public void Save()
        {

            if (DeploymentTypeName == string.Empty)
            {
                throw new ArgumentException("Missing value for property!", "Name");
            }
            // A template id of 0, which is also what GetAll reads from an empty or invalid column,
            // counts as "not linked" and blocks the save.
            if (ApplicationTemplateId == 0)
            {
                throw new Exception("This deployment type has not been related to an application.  Deployment type has not been saved.");
            }
            int existingId = ApplicationDeploymentTypeTemplate.GetItemID(DeploymentTypeName, ApplicationTemplateId);

            // Finding this same row is allowed. For example, item 5 named "X" in template 3 saves,
            // but if row 7 already holds "X" in template 3, GetItemID returns 7 and the save
            // throws.
            if ((existingId != _Id) && (existingId != 0))
            {
                throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", ApplicationDeploymentTypeTemplateItem.TableName, DeploymentTypeName));
            }

            var updateQry = new UpdateQueryBuilder();
            updateQry.Table = string.Format("[{0}]", ApplicationDeploymentTypeTemplateItem.TableName);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeName.ToString(), DeploymentTypeName);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.ApplicationTemplateId.ToString(), ApplicationTemplateId);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeTechnology.ToString(), this.DeploymentTypeTechnology);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAdminComments.ToString(), this.DeploymentTypeAdminComments);
            // Joins the languages back into the comma form GetAll splits, so ["en", "de"] is
            // stored as "en,de".
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeLanguages.ToString(), String.Join(",", DeploymentTypeLanguages));
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypePersistContent.ToString(), this.DeploymentTypePersistContent);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowBranchCache.ToString(), this.DeploymentTypeAllowBranchCache);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowFallback.ToString(), this.DeploymentTypeAllowFallback);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeSlowNetworkOption.ToString(), this.DeploymentTypeSlowNetworkOption);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallProgram.ToString(), this.DeploymentTypeInstallProgram);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallStartIn.ToString(), this.DeploymentTypeInstallStartIn);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeUninstallProgram.ToString(), this.DeploymentTypeUninstallProgram);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeUninstallStartIn.ToString(), this.DeploymentTypeUninstallStartIn);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAlwaysRun32bit.ToString(), this.DeploymentTypeAlwaysRun32bit);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeInstallationBehavior.ToString(), this.DeploymentTypeInstallationBehavior);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeLogonRequirement.ToString(), this.DeploymentTypeLogonRequirement);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeProgramVisibility.ToString(), this.DeploymentTypeProgramVisibility);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeAllowUserInteract.ToString(), this.DeploymentTypeAllowUserInteract);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeMaxRunTimeMinutes.ToString(), this.DeploymentTypeMaxRunTimeMinutes);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeEstimatedRunTimeMinutes.ToString(), this.DeploymentTypeEstimatedRunTimeMinutes);
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeEnforcementBehavior.ToString(), this.DeploymentTypeEnforcementBehavior);

            List<string> dtReqString = new List<string>();
            // Rebuilds the requirement text in the same "$$$" field order that GetAll reads:
            // category, name, CI id, operator text, value.
            foreach (RequirementPair dtReq in DeploymentTypeRequirements ?? new List<RequirementPair>())
            {
                string dtReqCat = dtReq.RequirementItem.Category;
                string dtReqName = dtReq.RequirementItem.Name;
                string dtReqOp = dtReq.OperatorType;
                string dtReqCI = dtReq.RequirementItem.CI_ID;
                string dtReqVal = string.Empty;
                // Only a value whose exact runtime type is List<string> is joined with "+++"; any
                // other type is stored through its ToString.
                if (dtReq.RequirementItem.Value.GetType() == typeof(List<string>))
                {
                    dtReqVal = string.Join("+++", (List<string>)dtReq.RequirementItem.Value);
                }
                else
                {
                    dtReqVal = dtReq.RequirementItem.Value.ToString();
                }
                // For example, category "Device", name "OS", CI id "C1", operator "One of" and
                // value ["a", "b"] give "Device$$$OS$$$C1$$$One of$$$a+++b".
                dtReqString.Add(dtReqCat + "$$$" + dtReqName + "$$$" + dtReqCI + "$$$" + dtReqOp + "$$$" + dtReqVal);
            }
            // Records are joined with "|", the separator GetAll splits on, and no requirements
            // give an empty string.
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeRequirements.ToString(), String.Join("|", dtReqString));
            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeReturnCodes.ToString(), String.Join(",", DeploymentTypeReturnCodes));

            updateQry.SetField(ApplicationDeploymentTypeTemplateItem.Field.DeploymentTypeMSIProductGUID.ToString(), this.DeploymentTypeMSIProductGUID);


            // The update is limited to the row with this item's id, so only that row is changed.
            updateQry.AddWhere(new WhereClause(ApplicationDeploymentTypeTemplateItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(updateQry.BuildQuery());

            // The log entry is written after the update query has run without throwing.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", ApplicationDeploymentTypeTemplateItem.TableName, _Id.ToString(), DeploymentTypeName));
        }

        /// <summary>
        /// Removes the row with this item's id. The in-memory item is not changed, so its name can
        /// still be used in the log message.
        /// </summary>
        public void Delete()
        {
            var deleteQry = new DeleteQueryBuilder();
            deleteQry.Table = string.Format("[{0}]", ApplicationDeploymentTypeTemplateItem.TableName);
            deleteQry.AddWhere(new WhereClause(ApplicationDeploymentTypeTemplateItem.Field.ID.ToString(), Comparison.Equals, this.Id));

            // Runs as a single delete query keyed on Id; with Id 0 it matches only a row whose ID
            // is 0.
            SqlHelper.ExecuteNonQuery(deleteQry.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", ApplicationDeploymentTypeTemplateItem.TableName, Id.ToString(), DeploymentTypeName));
        }

    }

}
