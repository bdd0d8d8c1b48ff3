/*
 * Creates, refreshes, removes and checks Configuration Manager distribution point assignments for
 * packages through the SMS Provider WQL connection. Each public method opens its own Connection,
 * does its work and disposes it in a finally block, so calls share no connection state and can run
 * in any order. The only shared state is LogUser, which tags log entries. Group operations look up
 * an SMS_DistributionPointGroup by name and invoke a method on it. Single-point operations query
 * SMS_DistributionPoint rows by package ID and then filter them in code by NAL path and site code.
 * Provider failures are logged and rethrown as plain exceptions carrying only the message, except
 * in DistributionPointExists, which reports false.
 */
using System;

using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace GarneRel.Core
{
    /// <summary>
    /// CRUD Functions related to Distribution Points..
    /// </summary>
    public class DistributionPoint
    {
        /// <summary>
        /// User name passed to every Logging.AddNew call made by this instance; it stays empty
        /// unless a caller sets it before invoking a method.
        /// </summary>
        public string LogUser = "";
        /// <summary>
        /// Initializes a new instance of the <see cref="DistributionPoint"/> class.
        /// </summary>
        public DistributionPoint()
        {
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string EscapeWql(string value)
        {
            // Backslashes are doubled before apostrophes are escaped; in the other order the
            // backslash added for each apostrophe would itself be doubled. For example a\b'c
            // becomes a\\b\'c. A null value comes back as null, which string concatenation and
            // string.Format both render as an empty string.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Assignes the package to distribution point.
        /// </summary>
        /// <param name="existingPackageID">The existing package unique id.</param>
        /// <param name="serverNALPath">The NAL Path.</param>
        /// <param name="siteCode">The site code.</param>
        /// <param name="siteName">The site name.</param>
        public void AssignPackageToDistributionPoint(string existingPackageID, string serverNALPath, string siteCode, string siteName)
        {
            // Created per call and disposed in the finally block, so the connection is released
            // whether the method returns or throws.
            var connection = new Connection();

            try
            {
                connection.Connect();
                // The new instance exists only locally until Put sends it to the provider, so all
                // four properties must be set before that call.
                var resultObject = connection.WqlConnection.CreateInstance("SMS_DistributionPoint");
                resultObject["PackageID"].StringValue = existingPackageID;
                resultObject["ServerNALPath"].StringValue = serverNALPath;
                resultObject["SiteCode"].StringValue = siteCode;
                resultObject["SiteName"].StringValue = siteName;
                resultObject.Put();
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.AssignPackageToDistributionPoint. Error: " + ex.Message, LogLevel.Error, LogUser);
                // Only SmsException is caught here. The rethrown exception keeps the provider's
                // message text but not the original exception object, so callers see a plain
                // Exception.
                throw new Exception("Failed to assign distribution point. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Assignes the package to distribution point group.
        /// </summary>
        /// <param name="packageID">The package unique id.</param>
        /// <param name="distributionPointGroupName">Name of the distribution point group.</param>
        public void AssignPackageToDistributionPointGroup(string packageID, string distributionPointGroupName)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                var packages = new System.Collections.Generic.List<string>();
                packages.Add(packageID);

                // The group name is escaped before being placed between the single quotes of the
                // WQL string literal.
                var dpQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Select * From SMS_DistributionPointGroup Where Name = '{0}'", EscapeWql(distributionPointGroupName));
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(dpQuery);

                IResultObject iresultObject = null;
                // When several groups share the name, the loop keeps the last one returned; with
                // no match iresultObject stays null.
                foreach (var obj in resultObject)
                {
                    iresultObject = obj;
                }

                // A missing group is not treated as an error: the method returns without assigning
                // anything and without logging.
                if (iresultObject != null)
                {
                    var paramaters = new System.Collections.Generic.Dictionary<string, object>();
                    // AddPackages takes an array of package IDs, so the single ID is wrapped in a
                    // one-element array.
                    paramaters["PackageIDs"] = packages.ToArray();
                    iresultObject.ExecuteMethod("AddPackages", paramaters);
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.AssignPackageToDistributionPointGroup. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to assign distribution point group. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Updates the distribution point.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        public void UpdateDistributionPoint(string packageId)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                // Package type 0 maps to SMS_Package, 4 to SMS_TaskSequencePackage and 8 to
                // SMS_ContentPackage; any other value is logged and reported as an error.
                var packageType = ConfigMgr.Query.GetPackageType(packageId);
                IResultObject package = null;
                // The numeric type selects which provider class is loaded by key path. For ID
                // ABC00012 and type 4 the path is SMS_TaskSequencePackage.PackageID='ABC00012'.
                switch (packageType)
                {
                    case 0:
                        package = connection.WqlConnection.GetInstance("SMS_Package.PackageID='" + EscapeWql(packageId) + "'");
                        break;
                    case 4:
                        package = connection.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + EscapeWql(packageId) + "'");
                        break;
                    case 8:
                        package = connection.WqlConnection.GetInstance("SMS_ContentPackage.PackageID='" + EscapeWql(packageId) + "'");
                        break;
                    default:
                        // The exception thrown here is a plain Exception, so the SmsException
                        // handler below does not catch it. The error is therefore logged only once
                        // before it reaches the caller.
                        Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.UpdateDistributionPoint. Error: Unsupported package type " + packageType, LogLevel.Error, LogUser);
                        throw new Exception("Failed to update distribution point. Error: Unsupported package type " + packageType);
                }
                package.ExecuteMethod("RefreshPkgSource", null);
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.UpdateDistributionPoint. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to update distribution point. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Updates the distribution point group.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="distributionPointGroupName">Name of the distribution point group.</param>
        public void UpdateDistributionPointGroup(string packageId, string distributionPointGroupName)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();

                // Same name lookup as AssignPackageToDistributionPointGroup: the last matching
                // group wins, and an unknown name does nothing.
                var dpQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Select * From SMS_DistributionPointGroup Where Name = '{0}'", EscapeWql(distributionPointGroupName));
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(dpQuery);

                IResultObject iresultObject = null;
                foreach (var obj in resultObject)
                {
                    iresultObject = obj;
                }

                if (iresultObject != null)
                {
                    var paramaters = new System.Collections.Generic.Dictionary<string, object>();
                    // ReDistributePackage is given one package ID as a scalar, unlike AddPackages
                    // and RemoveTargetedPackages, which receive arrays.
                    paramaters["PackageID"] = packageId;
                    iresultObject.ExecuteMethod("ReDistributePackage", paramaters);
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.UpdateDistributionPointGroup. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to update distribution point group. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Updates the distribution point.
        /// </summary>
        /// <param name="existingPackageID">The existing package unique id.</param>
        /// <param name="serverNALPath">The NAL Path.</param>
        /// <param name="siteCode">The site code.</param>
        public void UpdateDistributionPoint(string existingPackageID, string serverNALPath, string siteCode)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                // The query filters only by package ID; the server and site are matched in the
                // loop below, so every distribution point holding the package is fetched first.
                var selectQuery = "SELECT * FROM SMS_DistributionPoint WHERE PackageID = '" + EscapeWql(existingPackageID) + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(selectQuery);

                foreach (var dp in resultObject)
                {
                    // String == is an ordinal, case-sensitive comparison, so the NAL path and site
                    // code must match the stored values exactly, including letter case. Each
                    // matching row is updated, not just the first.
                    if (dp["ServerNALPath"].StringValue == serverNALPath && dp["SiteCode"].StringValue == siteCode)
                    {
                        // Setting RefreshNow and saving with Put asks the provider to refresh the
                        // package on this one distribution point.
                        dp["RefreshNow"].BooleanValue = true;
                        dp.Put();
                    }
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.UpdateDistributionPoint. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to update distribution point. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Deletes the distribution point.
        /// </summary>
        /// <param name="existingPackageID">The existing package unique id.</param>
        /// <param name="serverNALPath">The NAL Path.</param>
        /// <param name="siteCode">The site code.</param>
        public void DeleteDistributionPoint(string existingPackageID, string serverNALPath, string siteCode)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                var selectQuery = "SELECT * FROM SMS_DistributionPoint WHERE PackageID = '" + EscapeWql(existingPackageID) + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(selectQuery);

                foreach (var dp in resultObject)
                {
                    // Every row whose NAL path and site code match exactly is deleted; if none
                    // match, the method finishes without error.
                    if (dp["ServerNALPath"].StringValue == serverNALPath && dp["SiteCode"].StringValue == siteCode)
                        dp.Delete();
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.DeleteDistributionPoint. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to delete distribution point. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Deletes from distribution point group.
        /// </summary>
        /// <param name="packageID">The package unique id.</param>
        /// <param name="distributionPointGroupName">Name of the distribution point group.</param>
        public void DeleteFromDistributionPointGroup(string packageID, string distributionPointGroupName)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                var packages = new System.Collections.Generic.List<string>();
                packages.Add(packageID);

                var dpQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Select * From SMS_DistributionPointGroup Where Name = '{0}'", EscapeWql(distributionPointGroupName));
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(dpQuery);

                IResultObject iresultObject = null;
                foreach (var obj in resultObject)
                {
                    iresultObject = obj;
                }

                if (iresultObject != null)
                {
                    var paramaters = new System.Collections.Generic.Dictionary<string, object>();
                    paramaters["PackageIDs"] = packages.ToArray();
                    // RemoveTargetedPackages removes the package from the group found above. As
                    // with the other group methods, an unknown group name leaves everything
                    // unchanged.
                    iresultObject.ExecuteMethod("RemoveTargetedPackages", paramaters);
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.DeleteFromDistributionPointGroup. Error: " + ex.Message, LogLevel.Error, LogUser);
                throw new Exception("Failed to delete package from distribution point group. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Returns true when at least one SMS_DistributionPoint row for the package has exactly the
        /// given NAL path; the site code is not checked here.
        /// </summary>
        public bool DistributionPointExists(string existingPackageID, string serverNALPath)
        {
            var connection = new Connection();

            try
            {
                connection.Connect();
                var selectQuery = "SELECT * FROM SMS_DistributionPoint WHERE PackageID = '" + EscapeWql(existingPackageID) + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(selectQuery);
                int count = 0;

                foreach (var dp in resultObject)
                {
                    // Counting continues through all rows even after a match; only whether the
                    // count is zero affects the result.
                    if (dp["ServerNALPath"].StringValue == serverNALPath) count = count + 1;
                }

                if (count == 0) return false;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, not only SmsException, is logged and turned into false. A false
                // result can therefore mean either no match or a failed connection or query.
                Logging.AddNew(LogType.Distribution, "Error in DistributionPoint.DistributionPointExists. Error: " + ex.Message, LogLevel.Error, LogUser);
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
