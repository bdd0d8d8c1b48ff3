/*
 * Reads deployment status rows from the ConfigMgr site database through one SQLHelper and turns
 * them into the nested result classes. Every per-resource query goes through Read. Read joins the
 * given select to v_Collection on d.CollectionID, keeps only collections of the chosen resource
 * type and adds one parameter for each filter that has a value. Because of this, each select must
 * alias its main view as d and must have no WHERE of its own. Text, Number, IntentName and
 * FeatureTypeName turn nullable columns and codes into strings and numbers, and Targeted reduces a
 * result to distinct IDs or user names. GetDeploymentSummaries runs its own query and filters only
 * by deployment time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    /// <summary>
    /// Reads the status of application and classic deployments, per deployment and per resource, from the ConfigMgr site database
    /// </summary>
    public class DeploymentStatus
    {
        /// <summary>
        /// Sets both the collection type that Read filters on and whether a resource is matched by
        /// numeric ID or by d.UserName.
        /// </summary>
        public enum ResourceType { System, User }

        /// <summary>
        /// Created with each instance from Settings.ConfigMgr_DBConnString; Read and
        /// GetDeploymentSummaries both run their SQL through it.
        /// </summary>
        private readonly SQLHelper sqlHelper = new SQLHelper(Settings.ConfigMgr_DBConnString);

        /// <summary>
        /// Ends without a WHERE because Read appends the collection join and the conditions. The
        /// LEFT JOIN on the error view leaves ErrorCode null when no error row matches the
        /// assignment, CI, machine and user.
        /// </summary>
        private const string AppSelect = "SELECT d.AppName, d.DTName, d.AssignmentUniqueID, d.CollectionID, d.CollectionName, d.DeploymentIntent, d.MachineID, d.MachineName, d.UserName, d.StatusType, a.AssignmentName, a.DesiredConfigType, e.ErrorCode FROM v_AppDeploymentAssetDetails d INNER JOIN v_ApplicationAssignment a ON a.AssignmentID = d.AssignmentID LEFT JOIN v_AppDeploymentErrorAssetDetails e ON e.AssignmentID = d.AssignmentID AND e.DTCI = d.DTCI AND e.MachineID = d.MachineID AND e.UserName = d.UserName";
        /// <summary>
        /// The summary columns come from a LEFT JOIN, so FeatureType and DeploymentIntent can be
        /// null; Number then gives 0 and the name helpers give an empty string.
        /// </summary>
        private const string ClassicSelect = "SELECT d.DeploymentID, d.PackageName, d.ProgramName, d.CollectionID, d.CollectionName, d.DeviceID, d.DeviceName, d.UserName, d.StatusType, d.StatusDescription, s.FeatureType, s.DeploymentIntent FROM v_ClassicDeploymentAssetDetails d LEFT JOIN v_DeploymentSummary s ON s.DeploymentID = d.DeploymentID";

        /// <summary>
        /// Resource IDs (System) or unique user names (User) that have the given status for an application deployment
        /// </summary>
        public List<string> GetTargetedAppDeployments(string deploymentId, int? status, string policyModelId, string collectionId, ResourceType type)
        {
            int modelId;
            // A policyModelId that is not a number becomes null, which drops that filter;
            // ResourceFilter instead turns a bad ID into -1. A null status likewise keeps every
            // status. The SQL DISTINCT works on the ID and user pair, so the same machine can come
            // back once per user until Targeted collapses the duplicates.
            return Targeted(Read("SELECT DISTINCT d.MachineID, d.UserName FROM v_AppDeploymentAssetDetails d", type,
                Filter("d.AssignmentUniqueID", deploymentId), Filter("d.StatusType", status), Filter("d.PolicyModelID", int.TryParse(policyModelId, out modelId) ? (object)modelId : null), Filter("d.CollectionID", collectionId)),
                type == ResourceType.System ? "MachineID" : "UserName");
        }

        /// <summary>
        /// Resource IDs (System) or unique user names (User) that have the given status (all when null) for a package/program or task sequence deployment
        /// </summary>
        public List<string> GetTargetedClassicDeployments(string deploymentId, int? status, string collectionId, ResourceType type)
        {
            // Same flow as GetTargetedAppDeployments, but over the classic view, where the
            // computer column is DeviceID and there is no policy model filter.
            return Targeted(Read("SELECT DISTINCT d.DeviceID, d.UserName FROM v_ClassicDeploymentAssetDetails d", type,
                Filter("d.DeploymentID", deploymentId), Filter("d.StatusType", status), Filter("d.CollectionID", collectionId)),
                type == ResourceType.System ? "DeviceID" : "UserName");
        }

        /// <summary>
        /// Application deployment status of a computer (resource ID) or user (unique user name), for one deployment or all when deploymentId is null
        /// </summary>
        public List<CombinedAppDeploymentStatus> GetAppDeployments(string resource, ResourceType type, string deploymentId)
        {
            // For System the resource is parsed to an int and matched on d.MachineID; for User it
            // is matched on d.UserName. A null deploymentId adds no condition.
            DataTable dt = Read(AppSelect, type, ResourceFilter(type, "d.MachineID", resource), Filter("d.AssignmentUniqueID", deploymentId));
            // ErrorCode is masked to its low 32 bits before formatting, so a stored -1 becomes
            // 4294967295 and prints as 0xFFFFFFFF. A DesiredConfigType of 2 reads Uninstall; any
            // other value, including a null read as 0, reads Install.
            return dt.Rows.Cast<DataRow>().Select(r => new CombinedAppDeploymentStatus
            {
                ApplicationName = Text(r["AppName"]),
                AssignmentName = Text(r["AssignmentName"]),
                DeploymentTypeName = Text(r["DTName"]),
                CollectionID = Text(r["CollectionID"]),
                CollectionName = Text(r["CollectionName"]),
                AssignmentUniqueID = Text(r["AssignmentUniqueID"]),
                DeploymentIntentString = IntentName(Number(r["DeploymentIntent"])),
                DesiredConfigTypeString = Number(r["DesiredConfigType"]) == 2 ? "Uninstall" : "Install",
                ResourceID = Text(r["MachineID"]),
                ResourceName = Text(r["MachineName"]),
                ErrorCode = r["ErrorCode"] == DBNull.Value ? null : string.Format("0x{0:X8}", Convert.ToInt64(r["ErrorCode"]) & 0xFFFFFFFF),
                StatusType = Number(r["StatusType"]),
                UserName = Text(r["UserName"])
            }).ToList();
        }

        /// <summary>
        /// Classic deployment status of a computer (resource ID) or user (unique user name), for one deployment or all when deploymentId is null
        /// </summary>
        public List<ClassicDeploymentAssetDetail> GetClassicDeploymentDetails(string resource, ResourceType type, string deploymentId)
        {
            // Mirrors GetAppDeployments against ClassicSelect, matching computers on d.DeviceID.
            DataTable dt = Read(ClassicSelect, type, ResourceFilter(type, "d.DeviceID", resource), Filter("d.DeploymentID", deploymentId));
            // DesiredConfigTypeString is fixed to Install because the classic select has no
            // desired config column.
            return dt.Rows.Cast<DataRow>().Select(r => new ClassicDeploymentAssetDetail
            {
                FeatureTypeString = FeatureTypeName(Number(r["FeatureType"])),
                PackageName = Text(r["PackageName"]),
                ProgramName = Text(r["ProgramName"]),
                CollectionId = Text(r["CollectionID"]),
                CollectionName = Text(r["CollectionName"]),
                DeploymentId = Text(r["DeploymentID"]),
                DeploymentIntentString = IntentName(Number(r["DeploymentIntent"])),
                DesiredConfigTypeString = "Install",
                ResourceId = Text(r["DeviceID"]),
                ResourceName = Text(r["DeviceName"]),
                StatusDescription = Text(r["StatusDescription"]),
                StatusType = Number(r["StatusType"]),
                UserName = Text(r["UserName"])
            }).ToList();
        }

        /// <summary>
        /// Summaries of the deployments made since the given time, newest first
        /// </summary>
        public IList<DeploymentSummary> GetDeploymentSummaries(DateTime newerThan)
        {
            // Unlike the other queries this one does not go through Read, so it covers collections
            // of both resource types. The LEFT JOIN keeps deployments that have no matching
            // application CI.
            DataTable dt = sqlHelper.ExecuteDataTable("SELECT ds.DeploymentID, ds.CollectionID, ds.CollectionName, ds.SoftwareName, ds.PackageID, ds.CI_ID, ds.FeatureType, ds.SummarizationTime, ds.NumberSuccess, ds.NumberInProgress, ds.NumberUnknown, ds.NumberErrors, ds.NumberOther, app.ModelID AS PolicyModelID FROM v_DeploymentSummary ds LEFT JOIN fn_ListApplicationCIs(1033) app ON app.CI_ID = ds.CI_ID WHERE ds.DeploymentTime >= @NewerThan ORDER BY ds.DeploymentTime DESC",
                new SqlParameter("@NewerThan", newerThan));
            // PolicyModelID and SummarizationTime stay null when their column is null, while the
            // counts and CI_ID fall back to 0 through Number.
            return dt.Rows.Cast<DataRow>().Select(r => new DeploymentSummary
            {
                DeploymentID = Text(r["DeploymentID"]),
                CollectionID = Text(r["CollectionID"]),
                CollectionName = Text(r["CollectionName"]),
                SoftwareName = Text(r["SoftwareName"]),
                PackageID = Text(r["PackageID"]),
                CI_ID = Number(r["CI_ID"]),
                PolicyModelID = r["PolicyModelID"] == DBNull.Value ? (int?)null : Number(r["PolicyModelID"]),
                FeatureTypeString = FeatureTypeName(Number(r["FeatureType"])),
                SummarizationTime = r["SummarizationTime"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["SummarizationTime"]),
                NumberSuccess = Number(r["NumberSuccess"]),
                NumberInProgress = Number(r["NumberInProgress"]),
                NumberUnknown = Number(r["NumberUnknown"]),
                NumberErrors = Number(r["NumberErrors"]),
                NumberOther = Number(r["NumberOther"])
            }).ToList();
        }

        /// <summary>
        /// Runs select joined to the target collection of the resource type (1 user, 2 device), adding one parameterised equality per filter that has a value
        /// </summary>
        private DataTable Read(string select, ResourceType type, params KeyValuePair<string, object>[] filters)
        {
            // The select must already alias its view as d, since the join refers to
            // d.CollectionID.
            string sql = select + " INNER JOIN v_Collection c ON c.CollectionID = d.CollectionID WHERE c.CollectionType = @CollectionType";
            // The collection type parameter is added first, so the filter parameters are numbered
            // from @p1.
            List<SqlParameter> param = new List<SqlParameter> { new SqlParameter("@CollectionType", type == ResourceType.User ? 1 : 2) };
            // Null values and values whose text is empty are skipped, so passing null or an empty
            // string for a filter means no condition on that column.
            foreach (KeyValuePair<string, object> filter in filters.Where(f => f.Value != null && f.Value.ToString() != string.Empty))
            {
                // Example: with deploymentId and status set and collectionId null, the SQL ends "=
                // @CollectionType AND d.AssignmentUniqueID = @p1 AND d.StatusType = @p2".
                string name = "@p" + param.Count;
                // Column names go into the SQL text exactly as the calling methods give them; only
                // the values are sent as parameters.
                sql += " AND " + filter.Key + " = " + name;
                param.Add(new SqlParameter(name, filter.Value));
            }
            return sqlHelper.ExecuteDataTable(sql, param.ToArray());
        }

        /// <summary>
        /// Pairs a column with a value for Read; a null value makes Read leave that column out.
        /// </summary>
        private static KeyValuePair<string, object> Filter(string column, object value)
        {
            return new KeyValuePair<string, object>(column, value);
        }

        /// <summary>
        /// idColumn is used only for System; for User the match is always on d.UserName.
        /// </summary>
        private static KeyValuePair<string, object> ResourceFilter(ResourceType type, string idColumn, string resource)
        {
            int id;
            if (type == ResourceType.User)
                return Filter("d.UserName", resource);
            // A resource ID that is not a number matches no computer.
            return Filter(idColumn, int.TryParse(resource, out id) ? id : -1);
        }

        /// <summary>
        /// Drops rows whose column is null, turns the rest into strings and removes duplicates.
        /// </summary>
        private static List<string> Targeted(DataTable dt, string column)
        {
            return dt.Rows.Cast<DataRow>().Where(r => r[column] != DBNull.Value).Select(r => r[column].ToString()).Distinct().ToList();
        }

        /// <summary>
        /// DBNull becomes null; any other value becomes its ToString text.
        /// </summary>
        private static string Text(object value)
        {
            return value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>
        /// DBNull becomes 0, so a missing count or code reads as zero; other values go through
        /// Convert.ToInt32.
        /// </summary>
        private static int Number(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Codes outside 1 to 3, including the 0 that Number gives for null, map to an empty
        /// string.
        /// </summary>
        private static string IntentName(int intent)
        {
            switch (intent)
            {
                case 1: return "Required";
                case 2: return "Available";
                case 3: return "Simulate";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Only 1, 2, 5, 6 and 7 have names; 0, 3, 4 and any other code give an empty string.
        /// </summary>
        private static string FeatureTypeName(int featureType)
        {
            switch (featureType)
            {
                case 1: return "Application";
                case 2: return "Program";
                case 5: return "Software Update";
                case 6: return "Baseline";
                case 7: return "Task Sequence";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// One row of the deployments grid: an application or a classic deployment on one resource
        /// </summary>
        public class CombinedDeploymentAssetDetail
        {
            public string FeatureType { get; set; }
            public string SoftwareName { get; set; }
            public string AssignmentName { get; set; }
            public string ProgramOrDtName { get; set; }
            public string CollectionId { get; set; }
            public string CollectionName { get; set; }
            public string DeploymentId { get; set; }
            public string DeploymentName { get; set; }
            public string Intent { get; set; }
            public string DesiredConfig { get; set; }
            public string ResourceId { get; set; }
            public string ResourceName { get; set; }
            public string StatusDescription { get; set; }
            public int StatusType { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// Status of an application deployment type on one resource, with its assignment and last error code
        /// </summary>
        public class CombinedAppDeploymentStatus
        {
            public string ApplicationName { get; set; }
            public string AssignmentName { get; set; }
            public string DeploymentTypeName { get; set; }
            public string CollectionID { get; set; }
            public string CollectionName { get; set; }
            public string AssignmentUniqueID { get; set; }
            /// <summary>
            /// Holds Required, Available, Simulate or an empty string, as set by IntentName.
            /// </summary>
            public string DeploymentIntentString { get; set; }
            public string DesiredConfigTypeString { get; set; }
            public string ResourceID { get; set; }
            public string ResourceName { get; set; }
            /// <summary>
            /// "0x" followed by eight uppercase hex digits, or null when no error row was joined.
            /// </summary>
            public string ErrorCode { get; set; }
            /// <summary>
            /// The raw StatusType from the view; 0 when the column is null.
            /// </summary>
            public int StatusType { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// Status of a package/program or task sequence deployment on one resource
        /// </summary>
        public class ClassicDeploymentAssetDetail
        {
            public string FeatureTypeString { get; set; }
            public string PackageName { get; set; }
            public string ProgramName { get; set; }
            public string CollectionId { get; set; }
            public string CollectionName { get; set; }
            public string DeploymentId { get; set; }
            public string DeploymentIntentString { get; set; }
            /// <summary>
            /// Always Install when filled by GetClassicDeploymentDetails.
            /// </summary>
            public string DesiredConfigTypeString { get; set; }
            public string ResourceId { get; set; }
            public string ResourceName { get; set; }
            /// <summary>
            /// Taken as stored in the classic view; null when the column is null.
            /// </summary>
            public string StatusDescription { get; set; }
            public int StatusType { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// Status counts of one deployment
        /// </summary>
        public class DeploymentSummary
        {
            public string DeploymentID { get; set; }
            public string CollectionID { get; set; }
            public string CollectionName { get; set; }
            public string SoftwareName { get; set; }
            public string PackageID { get; set; }
            public int CI_ID { get; set; }
            /// <summary>
            /// Null when the deployment has no matching application CI.
            /// </summary>
            public int? PolicyModelID { get; set; }
            public string FeatureTypeString { get; set; }
            /// <summary>
            /// Null when the database column is null.
            /// </summary>
            public DateTime? SummarizationTime { get; set; }
            public int NumberSuccess { get; set; }
            public int NumberInProgress { get; set; }
            public int NumberUnknown { get; set; }
            public int NumberErrors { get; set; }
            public int NumberOther { get; set; }
        }
    }
}
