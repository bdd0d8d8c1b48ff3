/*
 * Distributes, refreshes or removes content for every package row across every distribution point
 * row, using one shared DistributionPoint helper. Replicate copies each package's ID and name into
 * fields that ReplicatePackage and UpdateDistributionPoint then read, so those methods depend on
 * Replicate having set them first. For each distribution point row a new _eventMsg block is
 * started, extended with the outcome and written to the log. Group rows go to the group methods,
 * and single rows go through UpdateDistributionPoint.
 */
using System;
using System.Data;
using System.Linq;

namespace GarneRel.Core.Threads
{
    public class ReplicatePackageThread
    {
        /// <summary>
        /// Both tables and replicateType must be set, by the constructor or directly, before
        /// Replicate runs; packageDT needs PackageID and PackageName columns.
        /// </summary>
        public DataTable packageDT;
        public DataTable distributionPointDT;
        public string replicateType;
        public string logUserName;

        private string _eventMsg = "";
        /// <summary>
        /// One instance serves every package and row; UpdateDistributionPoint sets its LogUser
        /// before use.
        /// </summary>
        private DistributionPoint distributionPoint = new DistributionPoint();

        private string packageID = "";
        private string packageName = "";

        public ReplicatePackageThread()
        {
        }

        public ReplicatePackageThread(DataTable PackageDT, DataTable DistributionPointDT, string ReplicateType)
        {
            this.packageDT = PackageDT;
            this.distributionPointDT = DistributionPointDT;
            this.replicateType = ReplicateType;
        }

        public void Replicate()
        {
            try
            {
                foreach (DataRow packageRow in packageDT.Rows)
                {
                    packageID = packageRow["PackageID"].ToString();
                    packageName = packageRow["PackageName"].ToString();
                    ReplicatePackage();
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes ReplicatePackage, e.g. from a null
                // distributionPointDT, stops the loop for all remaining packages. The message is
                // appended to whatever block _eventMsg last held.
                _eventMsg += "Replicating package failed! Error: " + ex.Message;
                Logging.AddNew(Core.LogType.Packages, _eventMsg, LogLevel.Error, logUserName);
            }
        }

        private void ReplicatePackage()
        {
            int i = 0;
            while (i < distributionPointDT.Rows.Count)
            {
                // Each row has its own try, so one failing distribution point is logged and the
                // remaining rows still run.
                try
                {
                    if (replicateType == "remove") _eventMsg = "*************** Removing Content ***************" + Environment.NewLine;
                    else _eventMsg = "*************** Distributing Content ***************" + Environment.NewLine;
                    _eventMsg += "Name: " + packageName + Environment.NewLine;
                    _eventMsg += "Method: " + replicateType + Environment.NewLine;

                    // IsGroup must parse as a boolean, True or False in any case; other text
                    // throws and is logged as a failed distribution for that row.
                    if (Boolean.Parse(distributionPointDT.Rows[i]["IsGroup"].ToString()))
                    {
                        string distributionPointGroupName = distributionPointDT.Rows[i]["GroupName"].ToString();
                        _eventMsg += "Distribution Point Group: " + distributionPointGroupName + " " + Environment.NewLine;
                        // replicateType is lowercased for matching; a value other than add,
                        // refresh or remove matches no case, so a group row does nothing and logs
                        // nothing.
                        switch (replicateType.ToLower())
                        {
                            case "add": distributionPoint.AssignPackageToDistributionPointGroup(packageID, distributionPointGroupName); break;
                            case "refresh": distributionPoint.UpdateDistributionPointGroup(packageID, distributionPointGroupName); break;
                            case "remove": distributionPoint.DeleteFromDistributionPointGroup(packageID, distributionPointGroupName); break;
                        }
                    }
                    else
                    {
                        string siteCode = distributionPointDT.Rows[i]["SiteCode"].ToString();
                        string nalPath = distributionPointDT.Rows[i]["NalPath"].ToString();
                        string distributionShare = distributionPointDT.Rows[i]["DistributionShare"].ToString();
                        _eventMsg += "Distribution Point: " + distributionShare + " " + Environment.NewLine;
                        switch (replicateType.ToLower())
                        {
                            case "add": UpdateDistributionPoint(siteCode, nalPath, distributionShare, "Creating"); break;
                            case "refresh": UpdateDistributionPoint(siteCode, nalPath, distributionShare, "Refreshing"); break;
                            case "remove": UpdateDistributionPoint(siteCode, nalPath, distributionShare, "Deleting"); break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _eventMsg += "Content distribution failed! Error: " + ex.Message + Environment.NewLine;
                    Logging.AddNew(Core.LogType.Packages, _eventMsg, LogLevel.Error, logUserName);
                }
                i++;
            }
        }

        private void UpdateDistributionPoint(string siteCode, string nalPath, string distributionShare, string ActionText)
        {
            try
            {
                    // Looked up for every action, though only the create call uses the site name.
                    string siteName = ConfigMgr.Query.GetSiteName(siteCode);
                    distributionPoint.LogUser = this.logUserName;
                    // Each action is guarded by an existence check: refresh and delete run only if
                    // the package is already on the point, and create runs only if it is not. When
                    // a guard skips the action, success is still logged.
                    if ((ActionText == "Refreshing") && (distributionPoint.DistributionPointExists(packageID, nalPath)))
                    {
                        // Refresh the package to the distribution point
                        distributionPoint.UpdateDistributionPoint(packageID);
                    }
                    if ((ActionText == "Deleting") && (distributionPoint.DistributionPointExists(packageID, nalPath)))
                    {
                        distributionPoint.DeleteDistributionPoint(packageID, nalPath, siteCode);
                    }
                    if ((ActionText == "Creating") && (!distributionPoint.DistributionPointExists(packageID, nalPath)))
                    {
                        distributionPoint.AssignPackageToDistributionPoint(packageID, nalPath, siteCode, siteName);
                    }
                    _eventMsg += ActionText + " software item succeeded!" + Environment.NewLine;
                    Logging.AddNew(Core.LogType.Packages, _eventMsg, LogLevel.Information, logUserName);
            }
            catch (Exception ex)
            {
                _eventMsg += ActionText + " software item failed! Error: " + ex.Message + Environment.NewLine;
                Logging.AddNew(Core.LogType.Packages, _eventMsg, LogLevel.Error, logUserName);
            }
        }
    }
}
