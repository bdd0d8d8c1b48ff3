/*
 * Removes a list of software items from ConfigMgr and from the portal database, choosing a removal
 * path for each item by its type ID. For packages and applications, the deployment rows fetched
 * for the item's package ID drive the deletion of deployments and targeted collections before the
 * item itself is removed. Progress text builds up in one shared message field and is written as a
 * single log entry per item. Errors in a package or application are caught and logged, so later
 * items in the list are still processed, and the cached software view for the logging user is
 * cleared after each such attempt.
 */
using System;
using System.Data;
using GarneRel.ConfigMgr;
using System.Collections.Generic;
using GarneRel.Core.DAL;
using System.Linq;

namespace GarneRel.Core.Threads
{
    using Query = GarneRel.ConfigMgr.Query;
    /// <summary>
    /// Provides methods to unpublish packages.
    /// </summary>
    public class UnpublishPackageThread
    {

        /// <summary>
        /// Shared by both removal methods, and each resets it at its start, so one log entry holds
        /// only one item's steps.
        /// </summary>
        private string _eventMsg = "";
        /// <summary>
        /// These helpers are created once per instance and reused for every item in the list; the
        /// deployment helper is bound to the packages log type.
        /// </summary>
        private Deployment advertisement = new Deployment(LogType.Packages);
        private Collection collection = new Collection();
        private Folder folder = new Folder();
        private Package package = new Package();
        private Program program = new Program();
        private DataTable _packageDT;
        private List<SoftwareItem> _softwareList;
        /// <summary>
        /// Should be set before calling Unpublish: it tags every log entry, is handed to task
        /// sequence removal, and picks which user's cached software view is cleared.
        /// </summary>
        public string logUserName;



        /// <summary>
        /// Leaves both item sources null, so Unpublish does nothing on an instance built this way.
        /// </summary>
        public UnpublishPackageThread()
        {
        }

        public UnpublishPackageThread(DataTable packageDT)
        {
            _packageDT = packageDT;
        }

        /// <summary>
        /// Keeps the caller's list reference; items are processed in list order.
        /// </summary>
        public UnpublishPackageThread(List<SoftwareItem> software)
        {
            _softwareList = software;
        }

        /// <summary>
        /// Handles only the software list; an instance built from a DataTable does nothing here.
        /// The type ID chooses the removal path: 6000 is an application, 2 is a task sequence, and
        /// any other value is a package.
        /// </summary>
        public void Unpublish()
        {
            // A null list means no removals and no log entries at all.
            if (_softwareList != null)
            {
                foreach (SoftwareItem swItem in _softwareList)
                {
                    // The enum value is cast to int because the item stores its type as a plain
                    // number.
                    if (swItem.PackageTypeId == (int)Software.SoftwareType.Applications)
                    {
                        UnpublishApplication(swItem);
                    }
                    else if (swItem.PackageTypeId == (int)Software.SoftwareType.TaskSequence)
                    {
                        // Task sequences are removed through TaskSequence without any deployment
                        // or collection cleanup or portal record removal here.
                        TaskSequence ts = new TaskSequence(swItem.PackageId);
                        ts.logUser = logUserName;
                        ts.DeleteTaskSequence();
                    }
                    else
                    {
                        UnpublishPackage(swItem);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes deployments before collections, then the ConfigMgr package, then the portal
        /// record; the first exception stops the remaining steps and is only logged.
        /// </summary>
        private void UnpublishPackage(SoftwareItem swItem)
        {
            try
            {
                _eventMsg = "*************** Delete Package ***************" + Environment.NewLine;


                _eventMsg = _eventMsg + "Name: " + swItem.Name + " (PackageID: " + swItem.PackageId + ")" + Environment.NewLine;

                // Each row describes one deployment of the package; its offer ID, offer name,
                // collection ID and program name are read in the loops below.
                DataTable dtDeployment = Query.GetPackageAdvertisementPrograms(swItem.PackageId);
                _eventMsg = _eventMsg + "Deleting Package Deployments..." + Environment.NewLine;
                // For example, three rows where two carry an offer ID give two deployment
                // deletions and one warning entry.
                foreach (DataRow row in dtDeployment.Rows)
                {
                    string OfferID = row["OfferID"].ToString();

                    // ToString on a DBNull cell yields an empty string, so a missing offer ID
                    // falls into the warning branch instead of reaching DeleteDeployment.
                    if (OfferID != string.Empty)
                    {
                        _eventMsg = _eventMsg + "Deleting deployment '" + row["OfferName"].ToString() + " (" + OfferID + ")" + Environment.NewLine;
                        advertisement.DeleteDeployment(OfferID);
                    }
                    else
                        Logging.AddNew(LogType.Packages, "Package deployment for '" + row["OfferName"].ToString() + "' could not be found.", LogLevel.Warning, logUserName);
                }

                _eventMsg = _eventMsg + "Deleting Package Collections..." + Environment.NewLine;
                // The same deployment rows supply the collection IDs, so only collections targeted
                // by this package's deployments are deleted.
                foreach (DataRow row in dtDeployment.Rows)
                {

                    string CollectionID = row["CollectionID"].ToString();

                    if (CollectionID != string.Empty)
                    {
                        string CollectionName = Query.GetCollectionName(CollectionID);
                        // A collection ID without a resolvable name is skipped without any log
                        // entry.
                        if (!String.IsNullOrEmpty(CollectionName))
                        {
                            _eventMsg = _eventMsg + "Deleting collection '" + CollectionName + " (" + CollectionID + ")" + Environment.NewLine;
                            collection.DeleteCollection(CollectionID);
                        }
                    }
                    else
                        Logging.AddNew(LogType.Packages, "Package collection for '" + swItem.Name + " " + row["PkgProgram"].ToString() + "' does not exists.", LogLevel.Information, logUserName);
                }

                _eventMsg = _eventMsg + "Deleting Software Package from ConfigMgr..." + Environment.NewLine;
                package.DeletePackage(swItem.PackageId);

                // The first lookup matches on package ID.
                SoftwareItem swPackage = Software.GetItemByPackageID(swItem.PackageId);

                // This fallback looks the package ID up as a name.
                if (swPackage == null)
                    swPackage = Software.GetItem(swItem.PackageId);

                if (swPackage != null)
                {
                    _eventMsg = _eventMsg + "Deleting Software Package from the portal database..." + Environment.NewLine;
                    // Delete returns text that becomes part of the log entry.
                    _eventMsg += swPackage.Delete(true);
                    _eventMsg = _eventMsg + "Package successfully deleted." + Environment.NewLine;
                }
                else
                {
                    // A missing portal record is reported in the same Information entry rather
                    // than treated as an error.
                    _eventMsg = _eventMsg + "Software Package could not be found in the database." + Environment.NewLine;
                }

                // The whole accumulated step text is written as one entry only when every step
                // succeeded.
                Logging.AddNew(LogType.Packages, _eventMsg, LogLevel.Information, logUserName);
            }
            catch (Exception ex)
            {
                // On failure the accumulated step text is discarded and only the exception message
                // is logged; steps already done are not undone.
                Logging.AddNew(LogType.Packages, "Error deleting package. " + ex.Message, LogLevel.Error, logUserName);
            }
            finally
            {
                // Runs on success and on failure, so the next read of the software view for this
                // user is not served from cache.
                Caching.RemoveCustom("SoftwareView", logUserName);
            }
        }


        /// <summary>
        /// Unlike packages, deployments are not deleted one by one here: collections are removed
        /// first, then the application itself, and the portal record is taken from the passed item
        /// rather than looked up again.
        /// </summary>
        private void UnpublishApplication(SoftwareItem swItem)
        {

            // Reset before the try block, so the text starts fresh even if an early step throws.
            _eventMsg = "*************** Delete Application ***************" + Environment.NewLine;
            try
            {
                _eventMsg = _eventMsg + "Name: " + swItem.Name + " (PackageID: " + swItem.PackageId + ")" + Environment.NewLine;

                // The same deployment query as for packages is used, but only the collection IDs
                // and program names from its rows are read here.
                DataTable dtDeployment = Query.GetPackageAdvertisementPrograms(swItem.PackageId);

                _eventMsg = _eventMsg + "Deleting Application Collections..." + Environment.NewLine;
                foreach (DataRow row in dtDeployment.Rows)
                {

                    string CollectionID = row["CollectionID"].ToString();

                    if (CollectionID != string.Empty)
                    {
                        string CollectionName = Query.GetCollectionName(CollectionID);
                        if (!String.IsNullOrEmpty(CollectionName))
                        {
                            _eventMsg = _eventMsg + "Deleting collection '" + CollectionName + " (" + CollectionID + ")" + Environment.NewLine;
                            collection.DeleteCollection(CollectionID);
                        }
                    }
                    else
                        Logging.AddNew(LogType.Packages, "Application collection '" + swItem.Name + " " + row["PkgProgram"].ToString() + "' does not exist.", LogLevel.Information, logUserName);
                }

                _eventMsg = _eventMsg + "Deleting Application..." + Environment.NewLine;
                // The application is removed by its package ID after its collections are gone.
                ApplicationManagement.DeleteApplicationByPackageID(swItem.PackageId);

                _eventMsg = _eventMsg + "Deleting Application from the portal database..." + Environment.NewLine;
                // The item passed in is deleted directly; if that throws, the application has
                // already been removed from ConfigMgr and only the error is logged.
                _eventMsg += swItem.Delete(true);
                _eventMsg = _eventMsg + "Application successfully deleted" + Environment.NewLine;

                Logging.AddNew(LogType.Packages, _eventMsg, LogLevel.Information, logUserName);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error deleting application. " + ex.Message, LogLevel.Error, logUserName);
            }
            finally
            {
                // Cleared here for the same reason as for packages, whatever the outcome.
                Caching.RemoveCustom("SoftwareView", logUserName);
            }
        }



    }
}
