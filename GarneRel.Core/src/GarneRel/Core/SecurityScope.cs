/*
 * Reads and assigns Configuration Manager security scopes through WMI on a chosen server,
 * defaulting to the configured site server. GetSecurityScopes finds the admin IDs under which a
 * principal is authenticated and returns the distinct scope category IDs granted to them, leaving
 * out built-in and excluded scopes. ApplySecurityScopes attaches a list of scope IDs to one
 * object. Each method opens and disposes its own connection, catches only SmsException, and logs
 * it with the LogUser name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace GarneRel.Core
{
    public class SecurityScope
    {
        /// <summary>
        /// The field initializer runs before either constructor body, so the string constructor
        /// replaces this default.
        /// </summary>
        private string _serverName = Settings.ConfigMgr_Server;
        /// <summary>
        /// Passed as the user name on every error log entry; empty unless the caller sets it.
        /// </summary>
        public string LogUser = "";

        public SecurityScope()
        {
        }

        public SecurityScope(string serverName)
        {
            _serverName = serverName;
        }

        public List<string> GetSecurityScopes(System.Security.Principal.IPrincipal userPrincipal)
        {
            Connection conn = new Connection(_serverName);
            List<string> userSecurityScopeList = new List<string>();

            try
            {
                conn.Connect();

                //Get admin ids with which the user is authenticated at this moment
                IList<int> adminIDs  = Admin.GetAllAdminIDs(userPrincipal, Settings.ConfigMgr_CustomAccount);
                // With no admin IDs the query is skipped and an empty list is returned; null comes
                // back only after an SmsException, so callers must handle both.
                if (adminIDs.Count > 0)
                {
                    // Admin IDs are joined into the IN list, e.g. 3 and 7 give AdminID IN (3,7);
                    // DISTINCT keeps a scope granted through several admin IDs from appearing
                    // twice.
                    string query = string.Format("SELECT DISTINCT CategoryID FROM SMS_Permission WHERE CategoryTypeID = 29 AND AdminID IN ({0})", string.Join(",", adminIDs));

                    IResultObject securityScopesOfUser = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                    //Loop through security scopes and store in a list
                    foreach (IResultObject adminUser in securityScopesOfUser)
                    {
                        if (!adminUser["CategoryID"].StringValue.StartsWith("SMS00")) //inbuilt security scopes have IDs SMS00000001 through SMS00000011
                            if(!Settings.ConfigMgr_ExcludedSecurityScopes.Contains(adminUser["CategoryID"].StringValue))
                                userSecurityScopeList.Add(adminUser["CategoryID"].StringValue);
                    }
                }
                return userSecurityScopeList;
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.RBAC.GetSecurityScopes. Error: " + ex.Message, LogLevel.Error, LogUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Each scope is assigned through its own AddMemberships call. An empty list makes no call
        /// and returns true, while an SmsException returns false with the scopes before it already
        /// assigned.
        /// </summary>
        public Boolean ApplySecurityScopes(string objectIdToAssignTo, Int32 objectType, List<string> securityScopeIdList)
        {
            Connection conn = new Connection(_serverName);
            try
            {
                conn.Connect();

                //loop trough all provided securityScopeId's and assign them to the object
                foreach (var securityScopeId in securityScopeIdList)
                {
                    List<String> objectIDs = new List<string>() { objectIdToAssignTo }; //Package
                    List<Int32> types = new List<int>() { objectType }; //Collection = 5000, Package = 2
                    List<String> securityScopeIDs = new List<string>() { securityScopeId };

                    Dictionary<String, object> methodParams = new Dictionary<string, object>()
                    {
                        {"ObjectIDs", objectIDs.ToArray()},    
                        {"ObjectTypeIDs", types.ToArray()},    
                        {"CategoryIDs", securityScopeIDs.ToArray()}   
                    };

                    IResultObject outParams = conn.WqlConnection.ExecuteMethod("SMS_SecuredCategoryMembership", "AddMemberships", methodParams);
                }

                return true;
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.RBAC.ApplySecurityScopes. Error: " + ex.Details, LogLevel.Error, LogUser);
                return false;
            }
            finally
            {
                conn.Dispose();
            }
        }

    }
}
