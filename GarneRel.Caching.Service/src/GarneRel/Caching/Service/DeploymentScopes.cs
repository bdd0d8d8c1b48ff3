/*
 * Recomputes how many users or computers each deployment scope contains and writes that count,
 * with the current time, back to the scope's database row. Filter scopes are counted by evaluating
 * the scope's filter against all users or all computers. Collection scopes are counted by fetching
 * ConfigMgr collection members and keeping those whose resource ID matches a known portal user or
 * computer. Scopes are processed in order, and the first scope that fails stops the run, so later
 * scopes keep their previous counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.Interfaces;
using GarneRel.Core.Utilities;
using service.classes;
using Log = service.classes.Log;
using Computer = GarneRel.Core.DAL.Computer;
using Query = GarneRel.ConfigMgr.Query;

namespace GarneRel.Caching.Service
{
    public class DeploymentScopes
    {
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// When true, the generated UPDATE statement is logged before it is executed.
        /// </summary>
        public static bool _debug;

        /// <summary>
        /// Summarizes membercount per Deployment Scope
        /// Also, stores information about when this summary is calculated.
        /// </summary>
        /// <returns></returns>
        public static bool SummarizeMemberCount()
        {
            Log.WriteProgress("DeploymentScopeTask : Summarizing membership count on Deployment Scopes.");

            var depScopes = DistributionScope.GetAll();
            foreach (var deploymentScope in depScopes)
            {
                try
                {
                    Log.WriteProgress(string.Format("DeploymentScopeTask : Processing Deployment Scope '{0}'. Type: {1}, ResourceType: {2}", deploymentScope.Name, deploymentScope.Type, deploymentScope.ResourceType));

                    // Stays 0 for scope types other than filter or collection and for resource
                    // types other than users or computers, and that 0 is still written to the
                    // database.
                    int scopeCount = 0;

                    var updateQueryBuilder = new UpdateQueryBuilder { Table = string.Format("[{0}]", DistributionScopeItem.TableName) };

                    // ToLower makes the match case-insensitive, so "Filter" and "FILTER" both take
                    // the filter branch; a null Type throws and is caught below, which ends the
                    // run.
                    switch(deploymentScope.Type.ToLower())
                    {
                        case "filter":
                            // Special case, if we have a filter
                            // Just return users/computers based on this filter
                            if (deploymentScope.ResourceType == (int)PortalResourceType.TargetUsers)
                            {
                                IList<UserItem> returnList = (IList<UserItem>)User.GetFilteredUsers(deploymentScope.Filter, User.GetAll());
                                scopeCount = returnList.Count;
                            }
                            if (deploymentScope.ResourceType == (int)PortalResourceType.TargetComputers)
                            {
                                var returnList = (IList<GarneRel.Core.DAL.ComputerItem>)Computer.GetFilteredResources3(deploymentScope.Filter, Computer.GetAll());
                                scopeCount = returnList.Count;
                            }
                            break;
                        case "collection":
                            if (deploymentScope.ResourceType == (int) PortalResourceType.TargetUsers)
                            {
                                // Users and computers are cast to IDbObject so that
                                // GetCollectionCount can compare ResourceID for either kind.
                                scopeCount = GetCollectionCount(deploymentScope, User.GetAll().Cast<IDbObject>().ToList());
                            }
                            if (deploymentScope.ResourceType == (int)PortalResourceType.TargetComputers)
                            {
                                scopeCount = GetCollectionCount(deploymentScope, Computer.GetAll().Cast<IDbObject>().ToList());
                            }
                            break;
                    }

                    // Update database
                    Log.WriteProgress(string.Format("DeploymentScopeTask : Deployment Scope '{0}' contains {1} objects.",deploymentScope.Name, scopeCount));

                    updateQueryBuilder.SetField(DistributionScopeItem.Field.MemberCount.ToString(), scopeCount);
                    // The LastSummarized value uses local time from DateTime.Now, converted to the
                    // database string format.
                    updateQueryBuilder.SetField(DistributionScopeItem.Field.LastSummarized.ToString(), DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));

                    updateQueryBuilder.AddWhere(DistributionScopeItem.Field.ID, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, deploymentScope.Id);
                    if (_debug) Log.WriteProgress("DeploymentScopeTask : SQL : " + updateQueryBuilder.BuildQuery());

                    SqlHelper.ExecuteNonQuery(updateQueryBuilder.BuildQuery());
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex, string.Format("DeploymentScopeTask : Error in 'DeploymentScopes.SummarizeMemberCount. Unable to process {0}.", deploymentScope.Name));

                    // Returning here skips every remaining scope; false means the scopes before
                    // this one were updated and this one and the rest were not.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts the members of the scope's collection that also appear in the given user or
        /// computer list; members with no match are not counted.
        /// </summary>
        private static int GetCollectionCount(DistributionScopeItem deploymentScope, IList<GarneRel.Core.DAL.Interfaces.IDbObject> computerOrUserCollection)
        {
            // Only a single collection ID is queried here; unlike Department.LinkFromResource, the
            // value is not split on semicolons.
            string[] collections = new[] { deploymentScope.CollectionID };
            var members = Query.GetResourcesFromCollections(collections);

            // Filter in correct resource type. We might have collection containing both users and computer ID's
            var filteredResults = new System.Data.DataView(members) { RowFilter = string.Format("ResourceType = {0}", deploymentScope.ResourceType) };

            // The DataView above keeps only rows whose ResourceType equals the scope's
            // ResourceType, so for example a users scope ignores computer rows in a mixed
            // collection.
            var matchedMembers = new List<object>();
            foreach (DataRow tmpRow in filteredResults.ToTable().Rows)
            {
                if (tmpRow["ResourceID"] == null)
                    continue;

                // A linear scan is made for every member, so the cost grows with members times
                // known objects; the break after the first match counts each member at most once.
                foreach (var computerOrUser in computerOrUserCollection)
                {
                    if (string.IsNullOrEmpty(computerOrUser.ResourceID))
                        continue;

                    // ResourceIDs are compared as strings, so the DataRow value is converted with
                    // ToString before matching.
                    if (computerOrUser.ResourceID != tmpRow["ResourceID"].ToString())
                        continue;

                    matchedMembers.Add(computerOrUser);
                    break;
                }
            }
            return matchedMembers.Count;
        }
    }
}
