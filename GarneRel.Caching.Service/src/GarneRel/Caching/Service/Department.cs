/*
 * Rebuilds the computer-to-department links for all departments, one department at a time.
 * SyncGroups loads every department and sends each one to LinkFilters or LinkFromResource
 * according to its query type. Both of those first clear the department's existing links. They
 * then link the computers found either by evaluating the department's filter expression or by
 * resolving resource IDs from one or more ConfigMgr collections. A static cancel flag, set by
 * CancelSyncGroups, is checked between steps, so a run can stop with a department's links cleared
 * but only partly rebuilt. Errors are logged rather than thrown, so callers get no failure signal.
 */
using System;
using System.Collections.Generic;
using GarneRel.Core.Utilities;
using CodeEngine.Framework.Extensions;
using service.classes;

namespace GarneRel.Caching.Service
{
    public class Department
    {
        private static GarneRel.Core.DAL.SQLHelper SqlHelper = new GarneRel.Core.DAL.SQLHelper(Core.GlobalSettings.DBConnString);
        /// <summary>
        /// When true, LinkFromResource writes extra progress lines for the clear step, the linked
        /// collection value and each computer it links.
        /// </summary>
        public static bool _debug;
        /// <summary>
        /// Shared by every caller; it is reset at the start of each SyncGroups run and only read at
        /// fixed checkpoints, so cancellation takes effect at the next check.
        /// </summary>
        static bool _isCancelled = false;

        /// <summary>
        /// Synchronizes groups (Departments)
        /// </summary>
        public static void SyncGroups()
        {
            try
            {
                // Resetting here discards any cancel request made before this run started.
                _isCancelled = false;
                service.classes.Log.WriteProgress("GroupTask : Processing ComputerGroup membership.");

                var departments = GarneRel.Core.DAL.Department.GetAll();

                foreach (GarneRel.Core.DAL.DepartmentItem dep in departments)
                {
                    if (_isCancelled)
                        return;

                    // Departments of any other type are skipped without a log entry.
                    if (dep.Type == GarneRel.Core.DAL.DepartmentItem.QueryType.Filter)
                        LinkFilters(dep);
                    else if (dep.Type == GarneRel.Core.DAL.DepartmentItem.QueryType.Collection)
                        LinkFromResource(dep);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions outside the per-department methods end the loop here;
                // LinkFilters and LinkFromResource catch their own errors, so the loop moves on to
                // the next department.
                service.classes.Log.WriteError(ex, "GroupTask : Error in 'Department.SyncGroups");
            }
        }

        public static void CancelSyncGroups()
        {
            // Only sets the flag; the running loop sees it at its next check and returns, and the
            // department in progress keeps only the links made so far.
            _isCancelled = true;
        }

        /// <summary>
        /// Links computers from filters to departments (groups)
        /// </summary>
        /// <param name="dep"></param>
        private static void LinkFilters(GarneRel.Core.DAL.DepartmentItem dep)
        {
            if (_isCancelled)
                return;

            try
            {
                service.classes.Log.WriteProgress("GroupTask : Group '" + dep.Name + "' is being processed.");

                // Clear department computer links ...
                GarneRel.Core.DAL.ComputerToDepartment.ClearDepartmentLinks(dep.Id);

                // Get filter
                GarneRel.Core.DAL.FilterItem filter = GarneRel.Core.DAL.Filter.GetItem(dep.FK_FilterID);

                // The department's links are already cleared at this point, so a department whose
                // filter is missing ends with no computers linked.
                if (filter != null)
                {
                    service.classes.Log.WriteProgress("GroupTask : Processing group filter to get computers.");

                    // Break if cancelled
                    if (_isCancelled)
                        return;

                    // Get items from filter
                    var depComputers = GarneRel.Core.DAL.Computer.GetFilteredResources2(filter.Expression, null, GarneRel.Core.DAL.Computer.FilterReturnType.PortalObject); // Passing null indicates we don't have any cached lists to use

                    int linkedCount = 0;
                    // The cast assumes that GetFilteredResources2 with PortalObject returns an
                    // IList of ComputerItem; any other result throws here and is caught below.
                    foreach (GarneRel.Core.DAL.ComputerItem tmpComputer in (IList<GarneRel.Core.DAL.ComputerItem>)depComputers)
                    {
                        // Returning mid-loop leaves this department with only the computers linked
                        // before the cancel, since its old links were cleared first.
                        if (_isCancelled)
                            return;

                        GarneRel.Core.DAL.ComputerToDepartment.Link(tmpComputer.Id, dep.Id);
                        linkedCount += 1;
                    }

                    service.classes.Log.WriteProgress("GroupTask : " + linkedCount.ToString() + " computers is linked to group '" + dep.Name + "'.");
                }
                else
                    service.classes.Log.WriteProgress("GroupTask : Group '" + dep.Name + "' has no filter specified.");
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "GroupTask : Error in 'Department.LinkFilters");
            }
        }

        /// <summary>
        /// Links computers from ConfigMgr resources (collectionID)
        /// </summary>
        /// <param name="dep"></param>
        private static void LinkFromResource(GarneRel.Core.DAL.DepartmentItem dep)
        {
            try
            {
                service.classes.Log.WriteProgress("GroupTask : Group '" + dep.Name + "' is being processed.");

                // Clear department computer links ...
                if (_debug) service.classes.Log.WriteProgress("(Debug)GroupTask : LinkFromResource : Clearing link for group '" + dep.Name + " (" + dep.Id + ")");
                // Clearing happens before the CollectionID checks, so a department with a null or
                // empty collection value is left with no links.
                GarneRel.Core.DAL.ComputerToDepartment.ClearDepartmentLinks(dep.Id);

                // Get ConfigMgr resources
                if (dep.CollectionID != null)
                {
                    if (_debug) service.classes.Log.WriteProgress("(Debug)GroupTask : LinkFromResource : Linked collection is " + dep.CollectionID);

                    var collections = dep.CollectionID.ToString();
                    // CollectionID may hold several IDs separated by semicolons; for example,
                    // "A;;B;" gives ["A","B"] because empty entries are dropped, and a value of
                    // only semicolons gives an empty array and the no-collection message.
                    var collectionArray = collections.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    // Break if cancelled
                    if (_isCancelled)
                        return;

                    if (collectionArray.Length > 0)
                    {
                        // Get items
                        service.classes.Log.WriteProgress("GroupTask : Processing ConfigMgr collection membership to get computers (Collection: " + collections + ").");
                        var resources = GarneRel.ConfigMgr.Query.GetResourcesFromCollections(collectionArray);

                        int linkedCount = 0;
                        // This loop does not check the cancel flag, so once the members are
                        // fetched the whole list is processed. int.Parse throws on a non-numeric
                        // resourceID, which aborts this department through the catch below.
                        foreach (System.Data.DataRow tmpRow in resources.Rows)
                        {
                            // See if computer is synchronized with boost
                            var tmpComputer = GarneRel.Core.DAL.Computer.GetFromResourceId(int.Parse(tmpRow["resourceID"].ToString()));

                            // Resources with no matching portal computer are logged and skipped,
                            // and are not counted in linkedCount.
                            if (tmpComputer != null)
                            {
                                if (_debug) service.classes.Log.WriteProgress("(Debug)GroupTask : LinkFromResource : Linking computer '" + tmpComputer.Name + "' (ResourceID " + tmpComputer.ResourceID + ") to department '" + dep.Name + "'");
                                GarneRel.Core.DAL.ComputerToDepartment.Link(tmpComputer.Id, dep.Id);
                                linkedCount += 1;
                            }
                            else
                                service.classes.Log.WriteProgress("GroupTask : Computer '" + tmpRow["Name"].ToString() + "' having resourceid " + tmpRow["resourceID"].ToString() + " is not synchronized to Boost, skipping.");
                        }
                        service.classes.Log.WriteProgress("GroupTask : " + linkedCount.ToString() + " computers is linked to group '" + dep.Name + "'.");
                    }
                    else
                        service.classes.Log.WriteProgress("GroupTask : Group '" + dep.Name + "' has no ConfigMgr Collection specified.");
                }
                else
                    service.classes.Log.WriteProgress("GroupTask : Group '" + dep.Name + "' has no ConfigMgr Collection specified (is null).");
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "GroupTask : Error in 'Department.LinkFromResource");
            }
            
        }
    }
}
