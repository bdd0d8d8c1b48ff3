// ===============================================================================================
// DistributePackageThread
// ===============================================================================================
// DistributePackageThread is a distribution class that is running in a seperate thread
// this class handles the distribution of software packages
// ===============================================================================================


using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SMSResourceType = GarneRel.ConfigMgr.Query.FolderType;

namespace GarneRel.Core.Threads
{
    /// <summary>
    /// Holds one deployment job: public fields carry the caller's inputs, and private fields act as
    /// scratch state shared by the entry points (Distribute, DistributeSO, Clone, Clean) and their
    /// helpers. The helpers read packageID, packageName, programName and _createdDeploymentId from
    /// fields rather than parameters, so the entry points reassign these per package row before
    /// calling them. Nothing locks these fields, so two entry points running at once on one
    /// instance would overwrite each other's values.
    /// </summary>
    public class DistributePackageThread
    {
        /// <summary>
        /// Log text built up step by step. Most steps append to it, but ADGroupDistribution, the
        /// policy-refresh loop in DistributeSO and the header lines of Clone and Clean replace it,
        /// so what a later log call writes depends on which steps ran before it.
        /// </summary>
        private string _eventMsg = "";

        /// <summary>
        /// Set only by the collection/client constructor. Clone uses it to resolve clientName to a
        /// resource ID; for every other constructor it stays null.
        /// </summary>
        private Computer computer;
        /// <summary>
        /// Shared by every helper that creates a deployment. Its mandatory property is read when
        /// deployment flags are copied for rerun and user collections.
        /// </summary>
        private Deployment advertisement = new Deployment(LogType.Distribution);
        /// <summary>
        /// Shared instance for membership rules, policy downloads and collection lookups. Clean
        /// creates a separate instance per entry instead.
        /// </summary>
        private Collection collection = new Collection();
        /// <summary>
        /// Used by ScheduleDeployment and CreateAdvertisementFolder; the other folder helpers
        /// create their own Folder.
        /// </summary>
        private Folder folder = new Folder();
        private Package package = new Package();
        /// <summary>
        /// Used only by CreateRerunCollectionStructure to copy a program under a rerun name.
        /// </summary>
        private Program program = new Program();
        /// <summary>
        /// Used only for the per-device rerun when the configured rerun method is "WMI".
        /// </summary>
        private Distribution distribution = new Distribution();

        /// <summary>
        /// When non-empty, Distribute deploys system packages straight to this collection instead
        /// of a per-package one. When there are no client rows, the collection's type decides
        /// whether the system or user branch runs.
        /// </summary>
        private string targetCollectionID;

        private string packageID;
        private string packageName;
        /// <summary>
        /// ID of the most recent deployment. It is set by Distribute's targeted path, by
        /// SetupDeployment on an existing collection and by CreateOnDemandCollectionStructure. The
        /// scheduled path never writes it, so it keeps any earlier value. Distribute's policy
        /// refresh waits on this deployment when the value is non-empty and not "0".
        /// </summary>
        private string _createdDeploymentId;
        private string programName;
        /// <summary>
        /// Parsed from each package row's Rerun column. With rerun method "Collection",
        /// SetupDeployment sends members to a new rerun collection; with "WMI", Distribute reruns
        /// the deployment on each device afterwards.
        /// </summary>
        private bool rerunAdvertisement = false;

        /// <summary>
        /// Filled by Clone from a WMI lookup and used for its direct rules and policy downloads.
        /// ScheduleDeployment only writes it into a log line.
        /// </summary>
        private uint resourceID;
        public string clientName;
        /// <summary>
        /// Scratch value for the current client row while clients are sorted into devices and
        /// users.
        /// </summary>
        private string resourceType;
        /// <summary>
        /// A fresh Guid from every constructor except the parameterless one. Distribute's start
        /// notification and Clone's start and end notifications are filed under it, so they belong
        /// to one job.
        /// </summary>
        private Guid notifyThreadId;

        /// <summary>
        /// Each DataTable constructor sets exactly one of these three templates. Whichever is
        /// non-null selects the package or task-sequence CreateDeployment overload, or
        /// ApplicationAssignment for applications; if none is set, no deployment is created on
        /// those paths.
        /// </summary>
        private Core.DAL.PackageDeploymentTemplateItem packageDeploymentProperties;
        private Core.DAL.ApplicationDeploymentTemplateItem applicationDeploymentProperties;
        private Core.DAL.TaskSequenceDeploymentTemplateItem tasksequenceDeploymentProperties;


        /// <summary>
        /// One row per package, with PackageID, PackageName, InstallType and Rerun columns.
        /// Distribute, DistributeSO and ADGroupDistribution read it.
        /// </summary>
        public DataTable packageDT;
        /// <summary>
        /// Target rows with ResourceType, Name and ResourceID. A ResourceType of "computer" or
        /// "system", in any letter case, counts as a device; any other value counts as a user.
        /// </summary>
        public DataTable clientDT;
        /// <summary>
        /// Clone's input: one row per collection, read through its CollectionID and CollectionName
        /// columns.
        /// </summary>
        public DataTable collectionDT;
        /// <summary>
        /// When true, Distribute, DistributeSO and Clone ask clients to download policy after
        /// membership changes.
        /// </summary>
        public bool refreshMachinePolicy;
        /// <summary>
        /// Any value later than DateTime.MinValue switches SetupDeployment to the scheduled path
        /// and makes Distribute's notification say "Scheduling" instead of "Starting". Left at its
        /// default, deployments start immediately.
        /// </summary>
        public DateTime scheduleStartDateTime;
        /// <summary>
        /// Only a value later than MinValue adds a "_Mandatory_" part to the schedule name and the
        /// log. It is passed to RequiredAssignment whether set or not.
        /// </summary>
        public DateTime scheduleMandatoryDateTime;
        /// <summary>
        /// When it holds any entries, Distribute adds AD group queries to the collection instead of
        /// rules for the client rows. Distribute reads Count without a null check, so the
        /// parameterless and collection constructors need it assigned before Distribute runs.
        /// </summary>
        public List<string> ADGroups;
        /// <summary>
        /// Clean's input, mapping collection ID to collection name. The caller must assign it
        /// before Clean, which throws into its own catch when it is null.
        /// </summary>
        public Dictionary<string, string> collectionIDNames;
        /// <summary>
        /// Passed to notifications and to most log entries. ScheduleDeployment and the Create...
        /// helpers log without it.
        /// </summary>
        public string logUserName = string.Empty;

        /// <summary>
        /// Every field is left to the caller. ADGroups, packageDT and clientDT stay null and
        /// notifyThreadId is not generated.
        /// </summary>
        public DistributePackageThread()
        {
        }

        /// <summary>
        /// The six DataTable constructors differ only in which deployment template they store and
        /// whether AD groups are supplied. Without groups, ADGroups becomes an empty list, so
        /// Distribute targets the client rows or targetCollectionID.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.PackageDeploymentTemplateItem packageDeploymentOptions, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = new List<string>();

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.packageDeploymentProperties = packageDeploymentOptions;
        }

        /// <summary>
        /// Task-sequence template, no AD groups; ADGroups starts empty.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.TaskSequenceDeploymentTemplateItem tasksequenceDeploymentOptions, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = new List<string>();

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.tasksequenceDeploymentProperties = tasksequenceDeploymentOptions;
        }

        /// <summary>
        /// Task-sequence template with AD groups. The caller's list reference is kept, not copied,
        /// so later changes the caller makes to that list are seen by Distribute.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.TaskSequenceDeploymentTemplateItem tasksequenceDeploymentOptions, List<string> AdGroups, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = AdGroups;

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.tasksequenceDeploymentProperties = tasksequenceDeploymentOptions;
        }

        /// <summary>
        /// Application template, no AD groups. Deployments made from this instance go through
        /// ApplicationAssignment.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.ApplicationDeploymentTemplateItem applicationDeploymentOptions, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = new List<string>();

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.applicationDeploymentProperties= applicationDeploymentOptions;
        }

        /// <summary>
        /// Package template with AD groups; the list reference is stored as given.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.PackageDeploymentTemplateItem deploymentOptions, List<string> AdGroups, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = AdGroups;

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.packageDeploymentProperties = deploymentOptions;
        }

        /// <summary>
        /// Application template with AD groups; the list reference is stored as given.
        /// </summary>
        public DistributePackageThread(DataTable PackageDT, DataTable ClientDT, Core.DAL.ApplicationDeploymentTemplateItem applicationDeploymentOptions, List<string> AdGroups, string targetCollection, bool RefreshMachinePolicy)
        {
            targetCollectionID = targetCollection;
            ADGroups = AdGroups;

            this.packageDT = PackageDT;
            this.clientDT = ClientDT;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            this.notifyThreadId = Guid.NewGuid();
            this.applicationDeploymentProperties = applicationDeploymentOptions;
        }

        /// <summary>
        /// Constructor for Clone and Clean. It creates a Computer bound to the configured ConfigMgr
        /// server; packageDT, clientDT and ADGroups stay null, so Distribute and DistributeSO
        /// cannot run on this instance.
        /// </summary>
        public DistributePackageThread(DataTable CollectionDT, string Client, bool RefreshMachinePolicy)
        {
            this.collectionDT = CollectionDT;
            this.clientName = Client;
            this.refreshMachinePolicy = RefreshMachinePolicy;
            computer = new Computer(Core.Settings.ConfigMgr_Server);
            this.notifyThreadId = Guid.NewGuid();
        }

        /// <summary>
        /// Posts a start notification, sorts the clients into devices and users, writes a summary,
        /// then handles each package row: system deployment and membership, optional policy
        /// refresh, user deployment and an optional WMI rerun. Everything sits in one try, so the
        /// first exception not caught further down skips the remaining packages and logs the text
        /// gathered so far as an error.
        /// </summary>
        public void Distribute()
        {
            try
            {
                // Example: with scheduleStartDateTime set, 3 packages and 2 client rows, the
                // notification reads "Scheduling deployment of 3 packages to 2 resources."
                string preStr = "Starting deployment of";

                // Scheduled
                if (this.scheduleStartDateTime > DateTime.MinValue)
                    preStr = "Scheduling deployment of";

                // Update user state
                if (packageDT.Rows.Count > 1)
                {
                    // AD groups take precedence over client rows in the wording. With any groups
                    // present, the message counts or names the groups even when clientDT also has
                    // rows.
                    if ((ADGroups.Count) > 0)
                    {
                        if ((ADGroups.Count) > 1)
                        {
                            // The notification is cached under notifyThreadId in state Created,
                            // and the same sentence becomes the first line of _eventMsg. The
                            // sibling branches follow the same pattern.
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages to " + (ADGroups.Count) + " AD Groups.", logUserName);
                            _eventMsg = preStr + " " + packageDT.Rows.Count + " packages to " + (ADGroups.Count) + " AD Groups." + Environment.NewLine;
                        }
                        else
                        {
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages to AD Group '" + ADGroups[0] + "'.", logUserName);
                            _eventMsg = preStr + " " + packageDT.Rows.Count + " packages to AD Group '" + ADGroups[0] + "'." + Environment.NewLine;
                        }
                    }
                    else
                    {
                        // Without AD groups, a single client is named by the Name of the first
                        // clientDT row; two or more are counted.
                        if (clientDT.Rows.Count > 0)
                        {
                            if (clientDT.Rows.Count > 1)
                            {
                                Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages to " + clientDT.Rows.Count + " resources.", logUserName);
                                _eventMsg = preStr + " " + packageDT.Rows.Count + " packages to " + clientDT.Rows.Count + " resources." + Environment.NewLine;
                            }
                            else
                            {
                                Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages to '" + clientDT.Rows[0]["Name"].ToString() + "'.", logUserName);
                                _eventMsg = preStr + " " + packageDT.Rows.Count + " packages to '" + clientDT.Rows[0]["Name"].ToString() + "'." + Environment.NewLine;
                            }
                        }
                        else
                        {
                            // No client rows: the targetCollectionID case, where only the package
                            // count can be reported.
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages.", logUserName);
                            _eventMsg = preStr + " " + packageDT.Rows.Count + " packages." + Environment.NewLine;
                        }
                    }
                }
                else
                {
                    // Reached with zero or one package row. The sub-branches that name the package
                    // read Rows[0] and show it as "PackageName InstallType"; with an empty
                    // packageDT they throw into the outer catch.
                    if ((ADGroups.Count) > 0)
                    {
                        if ((ADGroups.Count) > 1)
                        {
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + (ADGroups.Count) + " AD Groups.", logUserName);
                            _eventMsg = preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + (ADGroups.Count) + " AD Groups." + Environment.NewLine;
                        }
                        else
                        {
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to AD Group '" + ADGroups[0] + "'.", logUserName);
                            _eventMsg = preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to AD Group '" + ADGroups[0] + "'." + Environment.NewLine;
                        }
                    }
                    else
                    {
                        if (clientDT.Rows.Count > 0)
                        {
                            if (clientDT.Rows.Count > 1)
                            {
                                Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + clientDT.Rows.Count + " resources.", logUserName);
                                _eventMsg = preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + clientDT.Rows.Count + " resources." + Environment.NewLine;
                            }
                            else
                            {
                                Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + clientDT.Rows[0]["Name"].ToString() + "'.", logUserName);
                                _eventMsg = preStr + " '" + packageDT.Rows[0]["PackageName"].ToString() + " " + packageDT.Rows[0]["InstallType"].ToString() + "' to '" + clientDT.Rows[0]["Name"].ToString() + "'." + Environment.NewLine;
                            }
                        }
                        else
                        {
                            Caching.Notification.Add(this.notifyThreadId, "Deploy", "Software", Caching.Notification.State.Created, preStr + " " + packageDT.Rows.Count + " packages.", logUserName);
                            _eventMsg = preStr + " " + packageDT.Rows.Count + " packages." + Environment.NewLine;
                        }
                    }
                }

                // Enumerate clients     
			    List<string> assignmentDevices = new List<string>();
			    // Names and ResourceIDs are kept in parallel lists per class. The name lists feed
			    // the list-of-WQL rules and the summary lines.
			    List<string> assignmentDeviceIds = new List<string>();

			    List<string> assignmentUsers = new List<string>();
			    List<string> assignmentUserIds = new List<string>();

                // ResourceID-to-name maps for the direct-rule path, passed whole to
                // CreateDirectRuleMultiple.
                IDictionary<uint, string> assignmentDeviceIdNames = new Dictionary<uint, string>();
                IDictionary<uint, string> assignmentUserIdNames = new Dictionary<uint, string>();

                // Both flags can be true at once, in which case each package is deployed twice:
                // once to a device collection and once to a user collection.
                bool containsSystem = false;
                bool containsUser = false;

                if (clientDT.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in clientDT.Rows)
                    {
                        // A non-numeric or duplicate ResourceID throws at the dictionary add,
                        // after the two list adds have run. The empty catch skips only the rest of
                        // that row, so the name and ID lists can then hold entries the dictionary
                        // lacks.
                        try
                        {
                            resourceType = dataRow["ResourceType"].ToString();
                            // The non-short-circuit | evaluates both comparisons; the result is
                            // the same as with ||.
                            if (resourceType.ToLower() == "computer" | resourceType.ToLower() == "system")
                            {
                                containsSystem = true;
                                assignmentDevices.Add(dataRow["Name"].ToString());
                                assignmentDeviceIds.Add(dataRow["ResourceID"].ToString());
                                assignmentDeviceIdNames.Add(Convert.ToUInt32(dataRow["ResourceID"].ToString()), dataRow["Name"].ToString());
                            }
                            else
                            {
                                containsUser = true;
                                assignmentUsers.Add(dataRow["Name"].ToString());
                                assignmentUserIds.Add(dataRow["ResourceID"].ToString());
                                assignmentUserIdNames.Add(Convert.ToUInt32(dataRow["ResourceID"].ToString()), dataRow["Name"].ToString());
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // With no client rows, the target collection's type decides the branch: 1
                    // selects users and 2 selects systems. Any other value leaves both flags
                    // false, so the package loop deploys nothing.
                    if (targetCollectionID != string.Empty)
                    {
                        int collectionType = ConfigMgr.Query.GetCollectionType(targetCollectionID);
                        switch (collectionType)
                        {
                            case 1:
                            containsUser = true;
                            break;
                            case 2:
                            containsSystem = true;
                            break;
                        }
                    }
                }

		        // Create distribution items
                List<string> packageDistInfo = new List<string>();
                // Builds "PackageName InstallType" labels for the summary. It also leaves the
                // packageName and programName fields holding the last row until the next loop
                // resets them.
                foreach (DataRow dataRow in packageDT.Rows)
		        {
			        packageName = dataRow["PackageName"].ToString();
			        programName = dataRow["InstallType"].ToString();
			        packageDistInfo.Add(packageName + " " + programName);
		        }

                // Summary lines name up to 24 entries in full. From 25 on, only the first 25 are
                // shown plus the remainder. Example: 30 devices give "30 Devices targeted."
                // followed by 25 names and " + 5 more."
                _eventMsg +=
                    string.Format(
                        "{0} Device{1} targeted. {2}\r\n", 
                        assignmentDevices.Count, assignmentDevices.Count != 1 ? "s" : "", 
                        assignmentDevices.Count < 25 ? string.Join(",", assignmentDevices.ToArray()) : string.Format("{0} + {1} more.", string.Join(",", assignmentDevices.Take(25).ToArray()), assignmentDevices.Count - 25)
                    );

                _eventMsg +=
                    string.Format(
                        "{0} User{1} targeted. {2}\r\n",
                        assignmentUsers.Count, assignmentUsers.Count != 1 ? "s" : "",
                        assignmentUsers.Count < 25 ? string.Join(",", assignmentUsers.ToArray()) : string.Format("{0} + {1} more.", string.Join(",", assignmentUsers.Take(25).ToArray()), assignmentUsers.Count - 25)
                    );

                // The same 25-entry cutoff applies to AD groups. An empty list yields "0 AD Groups
                // targeted." with nothing after it.
                _eventMsg += string.Format(
                        "{0} AD Group{1} targeted. {2}\r\n",
                        ADGroups.Count, ADGroups.Count != 1 ? "s" : "",
                        ADGroups.Count < 25 ? string.Join(",", ADGroups.ToArray()) : string.Format("{0} + {1} more.", string.Join(",", ADGroups.Take(25).ToArray()), ADGroups.Count - 25)
                    );

                // Lists the package labels gathered above, with the same cutoff.
                _eventMsg += string.Format(
                    "{0} Software package{1} selected. {2}" + Environment.NewLine,
                    packageDistInfo.Count, packageDistInfo.Count != 1 ? "s" : "",
                    packageDistInfo.Count < 25 ? string.Join(",", packageDistInfo.ToArray()) : string.Format("{0} + {1} more.", string.Join(",", packageDistInfo.Take(25).ToArray()), packageDistInfo.Count - 25)
                );

                // Iterate the supplied packages               
			    foreach (System.Data.DataRow packageRow in packageDT.Rows)
			    {
				    // These fields must be set here because SetupDeployment, ScheduleDeployment
				    // and ADGroupDistribution read them directly rather than taking them as
				    // arguments.
				    packageID = packageRow["PackageID"].ToString();
				    packageName = packageRow["PackageName"].ToString();
				    programName = packageRow["InstallType"].ToString();                    

				    // bool.Parse accepts "True" or "False" in any case; any other value throws and
				    // ends the whole package loop through the outer catch.
				    rerunAdvertisement = bool.Parse(packageRow["Rerun"].ToString());
				    string collectionID = string.Empty;

                    // Lower time bound for the policy-refresh waits. In the targeted path it is
                    // reset once the deployment exists; otherwise it stays at the time the loop
                    // iteration began.
                    DateTimeOffset advertisementStartDateTime = DateTimeOffset.UtcNow;

				    // System
                    if (containsSystem)
				    {
                        // Targeted path: the deployment is created directly on the given
                        // collection and no per-package collection is set up. Checked in the order
                        // package, application, task sequence; only the first non-null template is
                        // used.
                        if (targetCollectionID != string.Empty)
                        {
                            collectionID = targetCollectionID;

                            if (packageDeploymentProperties != null)
                            {
                                _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, packageDeploymentProperties, logUserName);
                            }
                            else if (applicationDeploymentProperties != null)
                            {
                                _createdDeploymentId = ConfigMgr.ApplicationManagement.ApplicationAssignment(packageID, applicationDeploymentProperties, collectionID).ToString();
                            }
                            else if (tasksequenceDeploymentProperties != null)
                            {
                                _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, tasksequenceDeploymentProperties, logUserName);
                            }

                            // Taken after the deployment call, so WaitForDeploymentAssignment
                            // looks only for an assignment at or after this moment.
                            advertisementStartDateTime = DateTimeOffset.UtcNow;
                        }
                        else
                            collectionID = SetupDeployment(packageID, packageName, programName, "SMS_R_System", rerunAdvertisement, logUserName);
                
						// An empty ID means SetupDeployment failed and already logged the error,
						// so membership changes and policy refresh are skipped for this package.
						if (collectionID != string.Empty)
						{
                            // The collection name is used only in the refresh log lines.
                            string targetCollectionName = ConfigMgr.Query.GetCollectionName(collectionID);

							// Client rows are added to the collection only when no AD groups were
							// given; with groups, the collection is bound to group queries
							// instead.
							if ((ADGroups.Count) == 0)
							{
								// Add Systems to list of WQL
                                if (assignmentDevices.Count > 0)
								{
									
									// The UseWQLQueries setting chooses between one list-of-WQL
									// rule holding names and per-ID direct rules from the
									// ResourceID map.
									if (Settings.UseWQLQueries)
									{
										_eventMsg += "Adding " + assignmentDevices.Count + " device" + ((assignmentDevices.Count > 0) ? "s" : "") + " to ListOf WQL rule for collection: " + packageName.Trim() + " " + programName + Environment.NewLine;
										collection.AddComputersToListOfWQL(collectionID, assignmentDevices);
									}
									else
									{
										_eventMsg += "Adding " + assignmentDeviceIds.Count + " direct rule" + ((assignmentDevices.Count > 0) ? "s" : "") + "  to collection: " + packageName.Trim() + " " + programName + Environment.NewLine;

                                        // Uses the ID-to-name dictionary, so rows that failed the
                                        // uint conversion above are absent here.
                                        collection.CreateDirectRuleMultiple(collectionID, "SMS_R_System", assignmentDeviceIdNames);
									}
								}
							}
							else
							{
								// ADGroupDistribution works through every package row for each
								// group, not only the current one. It reassigns the packageID,
								// packageName and programName fields, leaving them set to the last
								// row when it returns.
								ADGroupDistribution(collectionID, "SMS_R_System");
							}

							// _eventMsg is not reset between packages, so each package's log entry
							// repeats all earlier text in full.
							_eventMsg += "Deployment was initiated.";
							Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information, logUserName);

                            // Two refresh strategies. If a deployment ID was recorded, the code
                            // waits for its assignment; otherwise it waits for the collection
                            // membership to update. Either way the client policy download is
                            // requested afterwards, except when the assignment wait fails.
                            if (refreshMachinePolicy)
                            {
                                // A value of "0" is treated like no deployment ID and falls
                                // through to the membership wait.
                                if (!string.IsNullOrEmpty(_createdDeploymentId) && _createdDeploymentId != "0")
                                {
                                    // Wait one minute for host to receive the policy assignment; waiting only for new device assignment this time
                                    try
                                    {
                                        Logging.AddNew(LogType.Distribution, "Client Policy download requested, waiting for deployment to commence.", LogLevel.Information, logUserName);

                                        // Waits with a limit of 60 for an assignment of this
                                        // deployment newer than advertisementStartDateTime. The
                                        // last argument tells the wait whether the deployment is
                                        // an application assignment.
                                        if (advertisement.WaitForDeploymentAssignment(_createdDeploymentId, advertisementStartDateTime, 60, this.applicationDeploymentProperties != null))
                                        {
                                            Logging.AddNew(LogType.Distribution, string.Format("Initiating Client Policy download for resources in collection '{0}' ({1})", targetCollectionName, collectionID), LogLevel.Information, logUserName);
                                            // The download is requested only when the wait
                                            // returned true. A false result logs a warning and
                                            // skips the download.
                                            collection.InitiatePolicyDownload(collectionID);
                                        }
                                        else
                                        {
                                            Logging.AddNew(LogType.Distribution, string.Format("Unable to initiate Client Policy download for resources in collection '{0}' ({1})", targetCollectionName, collectionID), LogLevel.Warning, logUserName);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Failures here are logged as warnings only; the loop
                                        // continues with the user branch and the next package.
                                        Logging.AddNew(LogType.Distribution, "Failed to initiate Client Policy download. Error: " + ex.Message, LogLevel.Warning, logUserName);
                                    }
                                }
                                else
                                {
                                    // Wait a maximum of three minutes for host to receive the updated collection membership; only if we have added systems to collection.
                                    if (assignmentDevices.Count > 0)
                                    {
                                        Logging.AddNew(LogType.Distribution, "Client Policy download requested, waiting for collection membership update to commence.", LogLevel.Information, logUserName);

                                        // Waits with a limit of 180 for a membership update newer
                                        // than advertisementStartDateTime. The result only changes
                                        // the log level, because the download at the end of this
                                        // branch runs either way.
                                        if (collection.WaitForCollectionMembershipUpdate(collectionID, advertisementStartDateTime, 180))
                                        {
                                            Logging.AddNew(LogType.Distribution, string.Format(
                                                    "Collection Membership evaluation completed, initiating Client Policy download for resources in collection '{0}' ({1})",
                                                    targetCollectionName, collectionID), LogLevel.Information, logUserName);
                                        }
                                        else
                                        {
                                            Logging.AddNew(LogType.Distribution, string.Format(
                                                    "Collection Membership evaluation was not completed within 3 minutes. If the device is already member of the collection this can be a likely cause. Initiating Client Policy download for resources in collection '{0}' ({1})",
                                                    targetCollectionName, collectionID), LogLevel.Warning, logUserName);
                                        }
                                    }
                                    else
                                    {
                                        Logging.AddNew(LogType.Distribution, string.Format(
                                                    "No new devices added to collection, initiating Client Policy download for resources in collection '{0}' ({1})",
                                                    targetCollectionName, collectionID), LogLevel.Information, logUserName);
                                    }
                                    // Requested whatever the wait outcome, and also when no
                                    // devices were added.
                                    collection.InitiatePolicyDownload(collectionID);
                                }
                            }
						}						
				    }

				    // User
				    if (containsUser)
				    {
					    // Users always go through SetupDeployment, even when targetCollectionID is
					    // set, so user targets get a per-package user collection rather than the
					    // target collection. No policy refresh follows for users.
					    collectionID = SetupDeployment(packageID, packageName, programName, "SMS_R_User", rerunAdvertisement, logUserName);
    					
					    if (collectionID != string.Empty)
					    {
						    // As for devices, user names or ID rules are added only when no AD
						    // groups were given.
						    if ((ADGroups.Count) == 0)
						    {
							    // Add Users to list of WQL
							    if (Settings.UseWQLQueries)
							    {
								    _eventMsg += "Adding " + assignmentUsers.Count + " user" + ((assignmentUsers.Count > 0) ? "s" : "") + " to ListOf WQL rule for collection: " + packageName.Trim() + " " + programName + Environment.NewLine;
								    collection.AddComputersToListOfWQL(collectionID, assignmentUsers);
							    }
							    else
							    {
								    _eventMsg += "Adding " + assignmentUserIds.Count + " direct rule" + ((assignmentUsers.Count > 0) ? "s" : "") + "  to collection: " + packageName.Trim() + " " + programName + Environment.NewLine;

                                    collection.CreateDirectRuleMultiple(collectionID, "SMS_R_User", assignmentUserIdNames);
							    }
						    }
						    else
						    {
							    ADGroupDistribution(collectionID, "SMS_R_User");
						    }

						    // Logged once per package for the user branch, carrying all text
						    // gathered so far.
						    _eventMsg += "User targeted deployment was initiated.";
						    Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information, logUserName);
					    }
				    }

				    // A WMI rerun runs once for each targeted device, and each call passes
				    // the device in the loop.
				    if (rerunAdvertisement && Settings.ConfigMgr_RerunMethod == "WMI")
				    {
					    // The package type is "TaskSequence" when the trimmed name starts with the
					    // task-sequence prefix, compared case-insensitively; with an empty prefix
					    // it stays "Package".
					    string packageType = "Package";
					    if (Settings.TaskSequencePrefix != "" && packageName.Trim().ToLower().StartsWith(Settings.TaskSequencePrefix.ToLower()))
						    packageType = "TaskSequence";
    					
					    // Only devices are rerun; user targets are skipped. Each failure is
					    // appended to _eventMsg and the loop moves on to the next device.
					    foreach (string assignmentDevice in assignmentDevices)
					    {
						    _eventMsg += "Rerunning deployment on local computer" + Environment.NewLine;
						    try
						    {
							    // Reruns by package and program name on the named device, not by
							    // deployment ID.
							    distribution.RerunAdvertisement(assignmentDevice, packageName, programName, packageType);
						    }
						    catch (Exception ex)
						    {
							    // This text is not logged in this iteration; it appears in the
							    // next log call that writes _eventMsg.
							    _eventMsg += "Failed to rerun deployment on system. Error: " + ex.Message + Environment.NewLine;
						    }
					    }
				    }
			    }
            }
            catch (Exception ex)
            {
                // Reached by any exception not caught inside the loop, including a bad Rerun value
                // or a failed notification; remaining packages are skipped.
                _eventMsg += "Error deploying software. " + ex.Message;
                Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
            }
        }

        /// <summary>
        /// For each AD group, adds a group-membership WQL query to the given collection and logs
        /// one entry per package row. The query depends only on collectionID and the group, so the
        /// first row adds it, and the existence check turns the rows after it into log entries
        /// only.
        /// </summary>
        public void ADGroupDistribution(string collectionID, string resourceClass)
        {
            // Iterates the ADGroups list directly, so it must be non-null here.
            foreach (string ADGroup in ADGroups)
            {
                try
                {
                    // Reassigns the shared packageID, packageName and programName fields from each
                    // row; after the loop they hold the last row's values.
                    foreach (DataRow packageRow in packageDT.Rows)
                    {
                        // init
                        packageID = packageRow["PackageID"].ToString();
                        packageName = packageRow["PackageName"].ToString();
                        programName = packageRow["InstallType"].ToString();

                        // Replaces _eventMsg instead of appending, so text gathered earlier by
                        // Distribute is gone from later log calls.
                        _eventMsg = "*************** Deploy Package (AD Group) ***************" + Environment.NewLine;
                        _eventMsg += "Package: " + packageName + Environment.NewLine;
                        _eventMsg += "Program: " + programName + Environment.NewLine;
                        _eventMsg += "AD group: " + ADGroup + Environment.NewLine;

                        _eventMsg += "CollectionID: " + collectionID + ", AD Group: " + ADGroup + Environment.NewLine;

                        // Empty or null group names are logged as deployed but add no query.
                        if (!string.IsNullOrEmpty(ADGroup))
                        {
                            // The existence check keeps repeated calls, for the same group across
                            // package rows or across calls from Distribute, from adding duplicate
                            // queries.
                            if (!collection.ExistsADGroupWQLQuery(collectionID, ADGroup))
                            {
                                // The last argument is false for device collections and true for
                                // any other resource class, which callers pass as "SMS_R_User".
                                if (resourceClass == "SMS_R_System")
                                    collection.AddADGroupWQLQuery(collectionID, ADGroup, false);
                                else
                                    collection.AddADGroupWQLQuery(collectionID, ADGroup, true);
                            }
                        }

                        _eventMsg += "Software successfully deployed to AD Group enabled collection." + Environment.NewLine;
                        Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information,logUserName);
                    }
                }
                catch (Exception ex)
                {
                    // The try wraps one group: an error skips that group's remaining package rows,
                    // but the loop continues with the next group.
                    _eventMsg = "Error initializing packages for deployment! Details: " + ex.Message + Environment.NewLine;
                    Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
                }
            }
        }

        /// <summary>
        /// Deploys every package in packageDT to the clients in clientDT through SetupDeployment,
        /// adding members one direct rule at a time or through list-of-WQL. It ignores AD groups
        /// and targetCollectionID. Only device members get a policy refresh, and the method has no
        /// outer try, so exceptions other than the per-row ones reach the caller.
        /// </summary>
        public void DistributeSO()
        {
            List<string> onlyClientNames = new List<string>();
            List<string> onlyClientResourceIDs = new List<string>();
            List<string> onlyUserNames = new List<string>();
            List<string> onlyUserResourceIDs = new List<string>();
            bool containsSystem = false;
            bool containsUser = false;

            // Same device/user sort as Distribute, but without ID-to-name maps. Only a missing
            // column can throw here, because no number conversion happens in this loop.
            foreach (DataRow dataRow in clientDT.Rows)
            {
                try
                {
                    resourceType = dataRow["ResourceType"].ToString();
                    // "computer" and "system" both count as devices here, as in Distribute.
                    if (resourceType.ToLower() == "computer" | resourceType.ToLower() == "system")
                    {
                        containsSystem = true;
                        onlyClientNames.Add(dataRow["Name"].ToString());
                        onlyClientResourceIDs.Add(dataRow["ResourceID"].ToString());
                    }
                    else
                    {
                        containsUser = true;
                        onlyUserNames.Add(dataRow["Name"].ToString());
                        onlyUserResourceIDs.Add(dataRow["ResourceID"].ToString());
                    }
                }
                catch (Exception)
                {
                }
            }

            // As in Distribute, the fields are set before SetupDeployment because it reads them. A
            // Rerun value other than true or false makes bool.Parse throw out of this method.
            foreach (DataRow packageRow in packageDT.Rows)
            {
                packageID = packageRow["PackageID"].ToString();
                packageName = packageRow["PackageName"].ToString();
                programName = packageRow["InstallType"].ToString();
                rerunAdvertisement = bool.Parse(packageRow["Rerun"].ToString());

                string collectionID = string.Empty;

                if (containsSystem)
                {
                    // Scheduling, rerun collections and deployment creation are all decided inside
                    // SetupDeployment.
                    collectionID = SetupDeployment(packageID, packageName, programName, "SMS_R_System", rerunAdvertisement, logUserName);

                    if (collectionID != string.Empty)
                    {
                        // The UseWQLQueries setting chooses between one list-of-WQL rule and one
                        // direct rule per device.
                        if (Settings.UseWQLQueries)
                        {
                            _eventMsg += "Adding " + onlyClientNames.Count + " device" + ((onlyClientNames.Count > 0) ? "s" : "") + " to ListOf WQL rule for collection: " + packageName.Trim() + " " + programName + Environment.NewLine;
                            collection.AddComputersToListOfWQL(collectionID, onlyClientNames);
                        }
                        else
                        {
                            _eventMsg += "Adding " + onlyClientResourceIDs.Count + " direct rule" + ((onlyClientNames.Count > 0) ? "s" : "") + "  to collection: " + packageName.Trim() + " " + programName + Environment.NewLine;

                            // uint.Parse throws on a non-numeric ResourceID. Nothing here catches
                            // it, so it ends DistributeSO for all remaining packages.
                            foreach (string client in onlyClientResourceIDs)
                            {
                                collection.CreateDirectRule(collectionID, "SMS_R_System", uint.Parse(client));
                            }
                        }

                        // The non-short-circuit & evaluates both sides; the result equals &&.
                        // Refresh runs only when devices were targeted.
                        if (refreshMachinePolicy & onlyClientNames.Count > 0)
                        {
                            bool waitLonger = false;

                            // Inside this package loop packageDT has at least one row, so the
                            // 5-second pause before the download request always happens here.
                            if (packageDT != null)
                            {
                                if (packageDT.Rows.Count > 0)
                                    waitLonger = true;
                            }

                            if (waitLonger)
                                System.Threading.Thread.Sleep(5000);

                            // Create unique resource ID list
                            var clientResourceIDList = new HashSet<string>();
                            // The HashSet removes duplicate IDs so each resource appears once in
                            // the download request.
                            foreach (string client in onlyClientResourceIDs)
                            {
                                // _eventMsg is replaced on each pass, so the log keeps only the
                                // last resource ID line plus any error text.
                                _eventMsg = "Initiating Policy download for resourceID " + client + Environment.NewLine;
                                if (!clientResourceIDList.Contains(client))
                                    clientResourceIDList.Add(client);
                            }

                            try
                            {
                                // Asks for a policy download limited to these resource IDs in the
                                // collection, not the whole collection.
                                collection.InitiatePolicyDownload(collectionID, clientResourceIDList);
                            }
                            catch (Exception ex)
                            {
                                _eventMsg = _eventMsg + "Failed to initiate client policy download. Error: " + ex.Message + Environment.NewLine;
                                Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
                            }

                            // Runs after the catch as well, so a failed download is logged twice:
                            // once as an error and once as information.
                            Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information, logUserName);
                        }
                    }
                }
                // Users get membership only; there is no policy refresh for them.
                if (containsUser)
                {
                    collectionID = SetupDeployment(packageID, packageName, programName, "SMS_R_User", rerunAdvertisement, logUserName);

                    if (collectionID != string.Empty)
                    {
                        if (Settings.UseWQLQueries)
                        {
                            _eventMsg += "Adding " + onlyUserNames.Count + " user" + ((onlyUserNames.Count > 0) ? "s" : "") + " to ListOf WQL rule for collection: " + packageName.Trim() + " " + programName + Environment.NewLine;
                            collection.AddComputersToListOfWQL(collectionID, onlyUserNames);
                        }
                        else
                        {
                            _eventMsg += "Adding " + onlyUserResourceIDs.Count + " direct rule" + ((onlyUserNames.Count > 0) ? "s" : "") + "  to collection: " + packageName.Trim() + " " + programName + Environment.NewLine;

                            foreach (string user in onlyUserResourceIDs)
                            {
                                collection.CreateDirectRule(collectionID, "SMS_R_User", uint.Parse(user));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one computer, clientName, to every collection listed in collectionDT, optionally
        /// refreshing its policy per collection. Start and end are posted as notifications under
        /// notifyThreadId, and both success and failure end in state Completed with different text.
        /// Any exception, for example from the resource ID lookup or a rule, skips the remaining
        /// collections.
        /// </summary>
        public void Clone()
        {
            try
            {
                Caching.Notification.Add(this.notifyThreadId, "Clone", "Computer", Caching.Notification.State.Created, string.Concat("Cloning computer '", clientName, "'"), logUserName);

                _eventMsg = "*************** Clone Computer ***************" + Environment.NewLine;
                _eventMsg += "Name: " + this.clientName + Environment.NewLine;
                _eventMsg += "Type: System" + Environment.NewLine;

                // Resolves the computer name to its resource ID, needed for direct rules and the
                // targeted policy download.
                resourceID = computer.WMIComputerID(this.clientName);

                // With no collection rows, only the success message is logged.
                foreach (System.Data.DataRow collRow in collectionDT.Rows)
                {
                    if (Settings.UseWQLQueries)
                    {
                        // The collection name is read from the collection row.
                        _eventMsg += "Updating ListOf WQL rule for collection: " + collRow["CollectionName"].ToString() + Environment.NewLine;
                        // Adds the single computer by name to the collection's list-of-WQL rule.
                        collection.AddComputerToListOfWQL(collRow["CollectionID"].ToString(), clientName);
                    }
                    else
                    {
                        _eventMsg += "Adding direct rule to collection: " + collRow["CollectionName"].ToString() + Environment.NewLine;
                        // Direct rule for the resolved resource ID in a device collection.
                        collection.CreateDirectRule(collRow["CollectionID"].ToString(), "SMS_R_System", resourceID);
                    }

                    if (refreshMachinePolicy)
                    {
                        try
                        {
                            // Download request limited to this one resource in this collection. A
                            // failure is logged and the loop goes on to the next collection.
                            collection.InitiatePolicyDownload(collRow["CollectionID"].ToString(), this.resourceID.ToString());
                        }
                        catch (Exception ex)
                        {
                            _eventMsg = _eventMsg + "Failed to initiate client policy download. Error: " + ex.Message + Environment.NewLine;
                            Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
                        }

                        // Logs the accumulated text for each collection, so later entries repeat
                        // earlier lines.
                        Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information, logUserName);
                    }
                }

                // Reached only if every collection was processed without an uncaught exception.
                _eventMsg += "Cloning computer succeeded!" + Environment.NewLine;
                Caching.Notification.Add(notifyThreadId, "Clone", "Computer", Caching.Notification.State.Completed, "Computer Cloning completed", logUserName);

                Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information, logUserName);
            }
            catch (Exception ex)
            {
                // The failure text is appended to whatever was gathered, so the log shows how far
                // cloning got.
                _eventMsg += "Cloning computer failed! Error: " + ex.Message;
                Caching.Notification.Add(notifyThreadId, "Clone", "Computer", Caching.Notification.State.Completed, "Computer Cloning failed", logUserName);
                Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
            }
        }

        /// <summary>
        /// Removes clientName from each collection in collectionIDNames by deleting its direct rule
        /// and its list-of-WQL entry, and logs the elapsed time. Missing inputs throw into the
        /// method's own catch, so Clean never throws to the caller; errors end up in the computer
        /// log.
        /// </summary>
        public void Clean()
        {
            try
            {
                _eventMsg = "*************** Clear Collection Membership ***************" + Environment.NewLine;
                _eventMsg += "Name: " + this.clientName + Environment.NewLine;

                // Checked first: an empty clientName fails before collectionIDNames is looked at.
                if (!string.IsNullOrEmpty(this.clientName))
                {
                    if (this.collectionIDNames != null)
                    {
                        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                        sw.Start();

                        // Entries are processed in dictionary order, and an exception from any
                        // removal stops the rest.
                        foreach (KeyValuePair<string, string> kvp in this.collectionIDNames)
                        {
                            // Entries with an empty ID or an empty name are skipped silently.
                            if (!string.IsNullOrEmpty(kvp.Key) && !string.IsNullOrEmpty(kvp.Value))
                            {
                                _eventMsg += "Removing '" + this.clientName + "' from collection '" + kvp.Value + "'." + Environment.NewLine;

                                // Create a new instance
                                Collection coll2 = new Collection();
                                // Remove direct rule
                                coll2.DeleteDirectRule(kvp.Key, this.clientName);
                                // Remove list of WQL
                                coll2.RemoveComputerFromListOfWQL(kvp.Key, this.clientName);
                            }
                        }
                        
                        sw.Stop();
                        // Elapsed time as hours, minutes and seconds; 75 seconds prints
                        // "00:01:15".
                        _eventMsg = _eventMsg + "Cleaning computer completed in " + sw.Elapsed.ToString(@"hh\:mm\:ss") + Environment.NewLine;
                        Logging.AddNew(LogType.Computer, _eventMsg, LogLevel.Information, logUserName);
                    }
                    else
                    {
                        // Thrown only to reach the catch below, which logs it.
                        throw new Exception("The required collection set 'collectionIDNames' has not been initialized.");
                    }
                }
                else
                {
                    throw new Exception("Computer to clean has not been specified.");
                }
            }
            catch (Exception ex)
            {
                // The error is appended to the header lines, so the log names the computer that
                // failed.
                _eventMsg = _eventMsg + "Cleaning computer failed! Error: " + ex.Message;
                Logging.AddNew(LogType.Computer, _eventMsg, LogLevel.Error, logUserName);
            }
        }

		/// <summary>
		/// Returns the collection that members should be added to for this package and resource
		/// class, or an empty string on failure, which callers treat as "skip this package". It
		/// chooses between a scheduled structure, an existing collection or an on-demand one, then
		/// optionally switches to a rerun collection. Exceptions from the helpers are caught and
		/// logged here.
		/// </summary>
		private string SetupDeployment(string packageID, string package, string program, string resourceClass, bool rerun, string logUserName)
		{
			try
			{
				string collectionID = string.Empty;

				// Logs the packageName field, not the package parameter; every caller in this
				// class passes that same field, so the two match.
				_eventMsg = _eventMsg + "Setting up deployment structure for package: " + packageName + Environment.NewLine;

				// Check if scheduling is enabled
				if (this.scheduleStartDateTime > DateTime.MinValue)
				{
					// Scheduled deployments bypass the existing-collection lookup and rerun
					// handling entirely.
					collectionID = ScheduleDeployment(package, program, resourceClass);
				}
				else
				{

					// Create collection structure
					string collectionName;
					// Example: package " Foo " with program "Install" gives "Foo UserInstall" for
					// users and "Foo Install" for devices. CreateOnDemandCollectionStructure
					// builds the same names from the untrimmed package name, so a later call finds
					// the created collection when the name has no surrounding spaces.
					if (resourceClass == "SMS_R_User")
						collectionName = package.Trim() + " User" + program;
					else
						collectionName = package.Trim() + " " + program;


					// An empty result means no collection by that name exists.
					collectionID = ConfigMgr.Query.GetCollectionIDForDistribution(collectionName);

					// Determine collection type
					Collection.CollectionType collType = (resourceClass == "SMS_R_User" ? Collection.CollectionType.User : Collection.CollectionType.Device);

					// The on-demand helper also creates the deployment, so no separate deployment
					// call is needed on this path.
					if (collectionID == string.Empty)
					{
						// Collection doesn't exist yet, create on-demand collection structure
						_eventMsg = _eventMsg + "Collection does not exist, creating on-demand collection." + Environment.NewLine;
						collectionID = CreateOnDemandCollectionStructure(collType, packageID, package, program, logUserName);
					}
					else
					{
                        // Collection already exists, create new deployment
                        if (packageDeploymentProperties != null)
                        {
                            // A new deployment is created on each call, even when the collection
                            // already exists. Templates are tried in the order package, task
                            // sequence, application.
                            _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, packageDeploymentProperties, logUserName);
                        }
                        else if (tasksequenceDeploymentProperties != null)
                        {
                            _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, tasksequenceDeploymentProperties, logUserName);
                        } 
                        else if (applicationDeploymentProperties != null)
                        {
                            _createdDeploymentId = ConfigMgr.ApplicationManagement.ApplicationAssignment(packageID, applicationDeploymentProperties, collectionID).ToString();
                        }
					}

					// Check if rerun is requested
					if (rerun && Settings.ConfigMgr_RerunMethod == "Collection")
					{
						// Replaces the returned ID, so members go to the new rerun collection
						// instead of the base one. A "WMI" rerun method skips this and is handled
						// later by Distribute.
						collectionID = CreateRerunCollectionStructure(collectionID, packageID, package, program, logUserName);
					}
				}

				// Appended even when ScheduleDeployment returned an empty ID after logging its own
				// failure; the empty return still tells the caller to skip.
				_eventMsg = _eventMsg + "Pre-deployment check succeeded" + Environment.NewLine;

				return collectionID;
			}
			catch (Exception ex)
			{
				_eventMsg = _eventMsg + "Pre-deployment check failed! Error: " + ex.Message;
				Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error, logUserName);
				// Helper exceptions, which are rethrown after logging, end up here as an empty ID.
				return string.Empty;
			}
		}

		/// <summary>
		/// Creates the structure and content necessary for scheduling advertisements
		/// </summary>
		/// <param name="package"></param>
		/// <param name="program"></param>
		/// <param name="recourceClass"></param>
		/// <returns>Returns the CollectionID of the collection to target with the advertisement</returns>
		private string ScheduleDeployment(string package, string program, string recourceClass)
		{
			// Builds a dated collection under a "Scheduled Deployments" folder and a matching
			// deployment carrying the start schedule. It reads the packageID, packageName and
			// programName fields alongside its parameters, so callers must have set those fields
			// for the same package.
			try
			{
				_eventMsg = _eventMsg + "Creating scheduled deployment structure.." + Environment.NewLine;

				// Always true when called from SetupDeployment, which already checked the start
				// date.
				if (this.scheduleStartDateTime > DateTime.MinValue)
				{
					_eventMsg = _eventMsg + "Scheduled Deployment enabled:" + Environment.NewLine;
					_eventMsg = _eventMsg + "\t StartDate : " + this.scheduleStartDateTime.ToString() + Environment.NewLine;

					if (this.scheduleMandatoryDateTime > DateTime.MinValue)
					{
						_eventMsg = _eventMsg + "\t Mandatory Date  : " + this.scheduleMandatoryDateTime.ToString() + Environment.NewLine;
					}
				}

				// init vars
				string manufacturer = string.Empty;
				string title = string.Empty;
				string version = string.Empty;
				string language = string.Empty;


				// If several property rows come back, the last one wins; with none, all four
				// strings stay empty.
				DataTable dt = GarneRel.ConfigMgr.Query.GetPackageProperties(packageID);
				foreach (DataRow dataRow in dt.Rows)
				{
					manufacturer = dataRow["Manufacturer"].ToString();
					title = dataRow["Name"].ToString();
					version = dataRow["Version"].ToString();
					language = dataRow["Language"].ToString();
				}

				string packageDisplayName = string.Empty;
				string parentCollectionID = string.Empty;

				// This prefix test is case-sensitive, and an empty prefix matches no name.
				if (Settings.TaskSequencePrefix != "" && package.StartsWith(Settings.TaskSequencePrefix))
				{
					// Task sequences are named by the package name itself; other packages by
					// "Manufacturer Name Version Language". Either name plus the program is used
					// to find the parent collection.
					packageDisplayName = package;
					parentCollectionID = collection.GetCollectionID(packageDisplayName + " " + program);
				}
				else
				{
					// With no property row this becomes three spaces, so the lookups below search
					// for a name made of spaces and the program.
					packageDisplayName = manufacturer + " " + title + " " + version + " " + language;
					parentCollectionID = collection.GetCollectionID(packageDisplayName + " " + program);
				}

				// Encodes the start as "Start_" plus an 8-digit date, a dash and a 6-digit 24-hour
				// time. A set mandatory date adds "_Mandatory_" in the same format. Distinct times
				// therefore give distinct collection and deployment names.
				string scheduleTime = "Start_" + this.scheduleStartDateTime.ToString("yyyyMMdd-HHmmss");

				if (this.scheduleMandatoryDateTime > DateTime.MinValue)
					scheduleTime = scheduleTime + "_Mandatory_" + this.scheduleMandatoryDateTime.ToString("yyyyMMdd-HHmmss");

				// Create collection folder
				string nameScheduledDeployments = string.Empty;
				// Ensures a "Scheduled Deployments" folder exists next to the parent collection;
				// the returned name is not needed below.
				nameScheduledDeployments = CreateCollectionFolder("Scheduled Deployments", "Placeholder for scheduled deployment collections", true, Collection.MANUAL_REFRESH, Settings.ReplicateToSubSites, parentCollectionID);

				// Create collection
				string scheduledCollectionID = string.Empty;

				int folderType;
				// Looks up the console folder named after the display name for device collections,
				// then the "Scheduled Deployments" folder beneath it, where the dated collection
				// is placed.
				folderType = folder.GetConsoleFolderID(packageDisplayName, Convert.ToInt32(SMSResourceType.SMS_Collection_Device));
				int scheduledFolderType = folder.GetConsoleFolderID("Scheduled Deployments", Convert.ToInt32(SMSResourceType.SMS_Collection_Device), folderType);

				// Example name: display name "M T V L", program "P" and a start with no mandatory
				// date give "M T V L P_Start_" plus the timestamp. If that name already exists the
				// helper returns the name instead of creating it.
				scheduledCollectionID = CreateCollection(packageDisplayName + " " + program + "_" + scheduleTime, "", true, Collection.MANUAL_REFRESH, Settings.ReplicateToSubSites, scheduledFolderType);

				// Create Advertisement structure
				int colFolder = Convert.ToInt32(SMSResourceType.SMS_Collection_Device);

				// Advertisement folders are found or created top-down: the configured root, then
				// either "TaskSequence" or the manufacturer, then the display name, then
				// "Scheduled Deployments".
				int rootAdvFolderID = CreateAdvertisementFolder(Settings.AdvertisementRootFolder, colFolder, 0);
				int manAdvFolderID = 0;
				int packAdvFolderID = 0;
                uint deploymentType = Settings.AdvertisementFlags;
                uint userRemoteClientType = Settings.AdvertisementRemoteClientFlags;

				// Task sequences use their own advertisement and remote-client flag settings
				// instead of the general ones.
				if (Settings.TaskSequencePrefix != "" && package.StartsWith(Settings.TaskSequencePrefix))
				{
					deploymentType = Settings.TSAdvertisementFlags;
					userRemoteClientType = Settings.TSAdvertisementRemoteClientFlags;
					int taskAdvFolderID = CreateAdvertisementFolder("TaskSequence", colFolder, rootAdvFolderID);
					packAdvFolderID = CreateAdvertisementFolder(packageDisplayName, colFolder, taskAdvFolderID);
				}
				else
				{
					manAdvFolderID = CreateAdvertisementFolder(manufacturer, colFolder, rootAdvFolderID);
					packAdvFolderID = CreateAdvertisementFolder(packageDisplayName, colFolder, manAdvFolderID);
				}

				int scheduledDeployFolderID = CreateAdvertisementFolder("Scheduled Deployments", colFolder, packAdvFolderID);

				// Deployment names use "_Scheduled_" where the collection name uses "_", so an
				// existing deployment with the same time is reused rather than duplicated.
				if (!advertisement.ExistsDeployment(packageDisplayName + " " + program + "_Scheduled_" + scheduleTime))
				{
					string strAdvID = string.Empty;
					if (Settings.TaskSequencePrefix != "" && packageName.StartsWith(Settings.TaskSequencePrefix))
					{
						_eventMsg = _eventMsg + "Creating Task Sequence deployment." + Environment.NewLine;
						// Task sequences are deployed with "*" as the program; regular packages
						// use the program name.
						strAdvID = advertisement.CreateDeployment(scheduledCollectionID, packageID, "*", packageDisplayName + " " + programName + "_Scheduled_" + scheduleTime, "Scheduled deployment created by Web Portal", deploymentType, userRemoteClientType);
					}
					else
					{
						_eventMsg = _eventMsg + "Creating deployment." + Environment.NewLine;
						strAdvID = advertisement.CreateDeployment(scheduledCollectionID, packageID, programName, packageDisplayName + " " + programName + "_Scheduled_" + scheduleTime, "Scheduled deployment created by Web Portal", deploymentType, userRemoteClientType);
					}

					_eventMsg = _eventMsg + "Modifying deployment to add schedule." + Environment.NewLine;
					// Adds the start time to the new deployment, passing DateTime.MinValue as the
					// second time.
					advertisement.AddSchedule(strAdvID, this.scheduleStartDateTime, DateTime.MinValue);

					_eventMsg = _eventMsg + "Modifying deployment to force required assignment." + Environment.NewLine;
					// Receives scheduleMandatoryDateTime whether or not a mandatory date was set.
					advertisement.RequiredAssignment(strAdvID, this.scheduleMandatoryDateTime);
				}
				else
				{
					// A reused deployment keeps its existing schedule; no schedule or assignment
					// is added.
					_eventMsg = _eventMsg + "Deployment with the name '" + packageDisplayName + " " + program + "_Scheduled_" + scheduleTime + "' already exists, using this." + Environment.NewLine;
				}

				_eventMsg = _eventMsg + "CollectionID: " + scheduledCollectionID + ", ResourceID: " + this.resourceID + " (" + this.clientName + ")" + Environment.NewLine;
				_eventMsg = _eventMsg + "Schedule structure for deployment was succesfully created." + Environment.NewLine;
				// Logged without a user name, unlike most entries in Distribute.
				Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Information);

				return scheduledCollectionID;
			}
			catch (Exception ex)
			{
				_eventMsg = _eventMsg + "Schedule structure creation failed! Error: " + ex.Message;
				Logging.AddNew(LogType.Distribution, _eventMsg, LogLevel.Error);
				// SetupDeployment passes this empty ID on, and callers then skip membership for
				// the package.
				return string.Empty;
			}
		}

		/// <summary>
		/// Create collection folder
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="Comment"></param>
		/// <param name="OwnedByThisSite"></param>
		/// <param name="RefreshType"></param>
		/// <param name="ReplicateToSubSites"></param>
		/// <param name="ParentCollectionID"></param>
		/// <returns></returns>
		private string CreateCollectionFolder(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, string ParentCollectionID)
		{
			// Returns the folder name: a case-insensitive match from the parent's folder list
			// keeps that row's spelling, an existing console folder returns Name, and a new folder
			// returns the name read back after creation.
			bool exists = false;
			string folderName = string.Empty;
			int folderType = 0;
			// The folder holding ParentCollectionID becomes the parent, and its type becomes the
			// type of the new folder.
			int parentFolderID = GarneRel.ConfigMgr.Query.GetFolderID(ParentCollectionID);
			folderType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);

			DataTable dt = GarneRel.ConfigMgr.Query.GetFolderCollections(parentFolderID);
			// Example: a row "scheduled deployments" matches Name "Scheduled Deployments", so
			// nothing is created and the lower-case spelling is returned.
			foreach (DataRow dataRow in dt.Rows)
			{
				folderName = dataRow["Folder"].ToString();
				if (folderName.ToLower() == Name.ToLower())
				{
					exists = true;
					break;
				}
			}

			// When no row matched, folderName still holds the last row scanned; both branches
			// below overwrite it.
			if (!exists)
			{
				Folder folder = new Folder();

				// A second check against the console folders, so a folder missed by the scan is
				// not created twice.
				if (!folder.ExistsConsoleFolderParent(Name, folderType, parentFolderID))
				{
					int nodeID = folder.CreateConsoleFolder(Name, folderType, parentFolderID);
					folderName = folder.GetConsoleFolderName(nodeID, folderType, parentFolderID);
				}
				else
					folderName = Name;
			}
			return folderName;
		}

		/// <summary>
		/// Create collection
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="collectionType"></param>
		/// <param name="Comment"></param>
		/// <param name="OwnedByThisSite"></param>
		/// <param name="RefreshType"></param>
		/// <param name="ReplicateToSubSites"></param>
		/// <param name="parentFolderID"></param>
		/// <param name="limitingCollectionID"></param>
		/// <param name="objecttype"></param>
		/// <returns></returns>
		private string CreateCollection(string Name, Collection.CollectionType collectionType, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, int parentFolderID, string limitingCollectionID, int objecttype)
		{
			// Skips creation when folder.ExistsConsoleFolder finds Name under parentFolderID,
			// using the folder type of the parent. The result is then Name itself rather than what
			// collection.CreateCollection returns, so callers can receive either.
			int folderType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);
			string collectionName = string.Empty;
			Folder folder = new Folder();
			// Only in the create branch are the collection type, limiting collection and object
			// type passed on.
			if (!folder.ExistsConsoleFolder(Name, folderType, parentFolderID))
				collectionName = collection.CreateCollection(Name, collectionType, Comment, OwnedByThisSite, RefreshType, ReplicateToSubSites, parentFolderID.ToString(), limitingCollectionID, objecttype);
			else
				collectionName = Name;
			return collectionName;
		}

		/// <summary>
		/// Create collection
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="Comment"></param>
		/// <param name="OwnedByThisSite"></param>
		/// <param name="RefreshType"></param>
		/// <param name="ReplicateToSubSites"></param>
		/// <param name="parentFolderID"></param>
		/// <returns></returns>
		private string CreateCollection(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, int parentFolderID)
		{
			// Same existence check as the overload above, but creates the collection without a
			// type or limiting collection; ScheduleDeployment uses this one.
			int folderType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);

			string collectionName = string.Empty;
			Folder folder = new Folder();
			if (!folder.ExistsConsoleFolder(Name, folderType, parentFolderID))
				collectionName = collection.CreateCollection(Name, Comment, OwnedByThisSite, RefreshType, ReplicateToSubSites, parentFolderID.ToString());
			else
				collectionName = Name;
			return collectionName;
		}

		/// <summary>
		/// Create node in Advertisement root tree
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="ObjectType"></param>
		/// <param name="ParentNodeID"></param>
		/// <returns></returns>
		private int CreateAdvertisementFolder(string Name, int ObjectType, int ParentNodeID)
		{
			// -1 from the lookup means no folder with this name exists under ParentNodeID, so one
			// is created; otherwise the existing ID is reused.
			int folderID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);
			if (folderID == -1)
			{
				folderID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
			}

			return folderID;
		}

        /// <summary>
        /// Create user collection structure from (already) created system collection
        /// </summary>
        /// <param name="systemCollectionID"></param>
        /// <param name="packageID"></param>
        /// <param name="packageName"></param>
        /// <param name="programName"></param>
        /// <returns>Returns created user collectionID</returns>
        private string CreateUserCollectionStructureFromSystemCollection(string systemCollectionID, string packageID, string packageName, string programName, string logUserName)
        {
            // Builds a user collection, and a deployment copied from the system deployment, for a
            // package already deployed to a system collection. Errors are logged and rethrown.
            string userCollectionID = string.Empty;

            try
            {
                // Get package properties
                string manufacturer = string.Empty;
                string title = string.Empty;
                string version = string.Empty;
                string language = string.Empty;
                DataTable dt = GarneRel.ConfigMgr.Query.GetPackageProperties(packageID);

                foreach (DataRow dataRow in dt.Rows)
                {
                    manufacturer = dataRow["Manufacturer"].ToString();
                    title = dataRow["Name"].ToString();
                    version = dataRow["Version"].ToString();
                    language = dataRow["Language"].ToString();
                }

                // Create collection
                string limitingCollectionID = string.Empty;

                // An empty setting falls back to the fixed ID "SMS00004" as the limiting
                // collection.
                limitingCollectionID = Settings.LimitingUserCollectionID;
                if (string.IsNullOrEmpty(limitingCollectionID))
                    limitingCollectionID = "SMS00004";


                int parentID = 0;
                // With manufacturer naming on, the collection goes into a manufacturer folder at
                // the top level; otherwise into folder 0. An empty manufacturer is still passed
                // through.
                if (Settings.PackageNamingIncludeManufacturer)
                {
                    parentID = CreatePackageFolder(manufacturer, Convert.ToInt32(SMSResourceType.SMS_Collection_User), parentID);
                }

                // Named packageName + " User" + programName, the same pattern SetupDeployment
                // searches for user collections.
                userCollectionID = CreateCollection(packageName + " User" + programName, Collection.CollectionType.User, "", true, Collection.MANUAL_REFRESH, Settings.ReplicateToSubSites, parentID, limitingCollectionID, Convert.ToInt32(SMSResourceType.SMS_Collection_User));

                // Create advertisement
                uint flags = (uint)(advertisement.GetDeploymentFlags(packageName + " " + programName, systemCollectionID));
                // Flags are copied from the deployment named "packageName programName" on the
                // system collection, so the user deployment mirrors it. When the shared
                // advertisement's mandatory property is true, bit 0x20 is ORed in on top.
                if (advertisement.mandatory)
                    flags = flags | (uint)0x20;
                uint userRemoteClientFlags = (uint)(advertisement.GetDeploymentRemoteClientFlags(packageName + " " + programName, systemCollectionID));

                // Created with an empty comment, with the deployment name "packageName
                // programName" also used by the flag lookups.
                advertisement.CreateDeployment(userCollectionID, packageID, programName, packageName + " " + programName, "", flags, userRemoteClientFlags);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Unable to create user collection structure from system collection. " + ex.Message, LogLevel.Error);
                // Rethrown after logging so the caller's catch can report the failure too.
                throw;
            }
            return userCollectionID;
        }

		/// <summary>
		/// Create collection structure for on-demand distribution
		/// </summary>
		/// <param name="collectionType"></param>
		/// <param name="packageID"></param>
		/// <param name="packageName"></param>
		/// <param name="programName"></param>
		/// <returns>Returns created collectionID</returns>
		private string CreateOnDemandCollectionStructure(Collection.CollectionType collectionType, string packageID, string packageName, string programName, string logUserName)
		{
			// Creates a collection named after the package and program, limited to a configured or
			// default collection, in a configured root folder or optional manufacturer folder,
			// then deploys the package to it. Errors are logged and rethrown, so SetupDeployment
			// returns an empty ID.
			string collectionID = string.Empty;
			try
			{
				// Get package properties
				string manufacturer = string.Empty;
				string title = string.Empty;
				string version = string.Empty;
				string language = string.Empty;
				DataTable dt = GarneRel.ConfigMgr.Query.GetPackageProperties(packageID);

				foreach (DataRow dataRow in dt.Rows)
				{
					manufacturer = dataRow["Manufacturer"].ToString();
					title = dataRow["Name"].ToString();
					version = dataRow["Version"].ToString();
					language = dataRow["Language"].ToString();
				}

				// Create collection
				// Get limiting root Collection and Object Type for new Collection
				int objectType = 0;
				string limitingCollectionID = string.Empty;
				// Device collections fall back to "SMS00001" and user collections to "SMS00004"
				// when the setting is empty; the object type follows the same split.
				if (collectionType == Collection.CollectionType.Device)
				{
					objectType = Convert.ToInt32(SMSResourceType.SMS_Collection_Device);
					limitingCollectionID = Settings.LimitingDeviceCollectionID;
					if (string.IsNullOrEmpty(limitingCollectionID))
						limitingCollectionID = "SMS00001";
				}
				else
				{
					objectType = Convert.ToInt32(SMSResourceType.SMS_Collection_User);
					limitingCollectionID = Settings.LimitingUserCollectionID;
					if (string.IsNullOrEmpty(limitingCollectionID))
						limitingCollectionID = "SMS00004";
				}

				// prepare for folder creation
				int parentID = 0;

                // A root folder setting of 0 keeps folder 0 as the parent.
                if (collectionType == Collection.CollectionType.Device)
                {
                    if (Settings.OnDemandDeviceCollectionRootFolderID != 0)
                        parentID = Settings.OnDemandDeviceCollectionRootFolderID;
                }
                else
                {
                    if (Settings.OnDemandUserCollectionRootFolderID != 0)
                        parentID = Settings.OnDemandUserCollectionRootFolderID;
                }

				// A manufacturer folder is created or reused below the chosen root only when the
				// setting is on and the package has a manufacturer.
				if (Settings.CreateOnDemandCollectionsInManufacturerFolder && !string.IsNullOrEmpty(manufacturer))
				{
					parentID = CreatePackageFolder(manufacturer, objectType, parentID);
				}

				// create the collection		        
				string collectionName = packageName + " " + (collectionType == Collection.CollectionType.User ? "User" : "") + programName;
				// Example: packageName "Foo", programName "Install" gives "Foo UserInstall" for
				// users and "Foo Install" for devices.
				collectionID = CreateCollection(collectionName, collectionType, "", true, Collection.MANUAL_REFRESH, Settings.ReplicateToSubSites, parentID, limitingCollectionID, objectType);

				// Create advertisement
                if (packageDeploymentProperties != null)
                {
                    // Records the deployment ID in _createdDeploymentId, which Distribute's policy
                    // refresh waits on.
                    _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, packageDeploymentProperties, logUserName);
                }
                else if (tasksequenceDeploymentProperties != null)
                {
                    _createdDeploymentId = advertisement.CreateDeployment(collectionID, packageID, programName, tasksequenceDeploymentProperties, logUserName);
                }
                else if (applicationDeploymentProperties != null)
                {
                    _createdDeploymentId = ConfigMgr.ApplicationManagement.ApplicationAssignment(packageID, applicationDeploymentProperties, collectionID).ToString();
                }
			}
			catch (Exception ex)
			{
				Logging.AddNew(LogType.Distribution, "Unable to create on-demand collection structure. " + ex.Message, LogLevel.Error);
				// Rethrown so SetupDeployment logs it and returns an empty ID.
				throw;
			}
			return collectionID;
		}

        /// <summary>
        /// Create rerun collection structure
        /// </summary>
        /// <param name="parentCollectionID"></param>
        /// <param name="packageID"></param>
        /// <param name="packageName"></param>
        /// <param name="programName"></param>
        /// <returns>Returns created collectionID</returns>
        private string CreateRerunCollectionStructure(string parentCollectionID, string packageID, string packageName, string programName, string logUserName)
        {
            // Copies the program under a numbered rerun name, creates a collection for it in a
            // "Reruns" folder and deploys the copy, taking flags from the original deployment.
            // Errors are logged and rethrown.
            string collectionID = string.Empty;

            try
            {
                // Get package properties
                string manufacturer = string.Empty;
                string title = string.Empty;
                string version = string.Empty;
                string language = string.Empty;
                DataTable dt = GarneRel.ConfigMgr.Query.GetPackageProperties(packageID);

                foreach (DataRow dataRow in dt.Rows)
                {
                    manufacturer = dataRow["Manufacturer"].ToString();
                    title = dataRow["Name"].ToString();
                    version = dataRow["Version"].ToString();
                    language = dataRow["Language"].ToString();
                }

                // Create program
                int reruns = 0;
                // Counts every program of the package whose name contains "_Rerun_", whatever
                // program it was copied from, then adds one.
                DataTable pkgPrograms = GarneRel.ConfigMgr.Query.GetPackagePrograms(packageID);
                foreach (DataRow prgRow in pkgPrograms.Rows)
                {
                    if (prgRow["Name"].ToString().Contains("_Rerun_"))
                        reruns++;
                }
                reruns++;

                // Example: programs "Install", "Install_Rerun_001" and "Uninstall_Rerun_001" give
                // reruns = 3, so the new name is "Install_Rerun_003". "D3" pads to three digits;
                // past 999 the number simply grows longer.
                string rerunProgram = programName + "_Rerun_" + reruns.ToString("D3");

                // The copy must exist before the deployment below refers to it by name.
                program.CopyProgram(packageID, programName, rerunProgram);

                // Create collection
                // Get limiting root Collection and Object Type for new Collection
                int collType = collection.GetCollectionType(parentCollectionID);
                int objectType = 0;
                string limitingCollectionID = string.Empty;
                Collection.CollectionType collectionType;
                // Only type 2 gives a device collection; every other value, including 1, gives a
                // user collection. The limiting collections here are fixed and ignore the
                // settings.
                if (collType == 2)
                {
                    collectionType = Collection.CollectionType.Device;
                    objectType = Convert.ToInt32(SMSResourceType.SMS_Collection_Device);
                    limitingCollectionID = "SMS00001";
                }
                else
                {
                    collectionType = Collection.CollectionType.User;
                    objectType = Convert.ToInt32(SMSResourceType.SMS_Collection_User);
                    limitingCollectionID = "SMS00004";
                }

                // prepare for folder creation
                int parentID = 0;
                // Application packages use the application root folder and others the package root
                // folder; below it come manufacturer, package name and "Reruns", each created if
                // missing.
                if ((GarneRel.ConfigMgr.Query.GetPackageType(packageID)) == (int)SMSPackageType.SMS_PackageType_Application)
                    parentID = CreatePackageFolder(Settings.ApplicationRootFolder, objectType, 0);
                else
                    parentID = CreatePackageFolder(Settings.PackageRootFolder, objectType, 0);

                int manID = CreatePackageFolder(manufacturer, objectType, parentID);
                int folderID = CreatePackageFolder(packageName, objectType, manID);
                int rerunFolderID = CreatePackageFolder("Reruns", objectType, folderID);

                // create the collection		        
                string collectionName = packageName + " " + rerunProgram;
                // Named packageName + " " + rerunProgram; for example "Foo Install_Rerun_003".
                collectionID = CreateCollection(collectionName, collectionType, "Rerun collection created by Web Portal", true, Collection.MANUAL_REFRESH, Settings.ReplicateToSubSites, rerunFolderID, limitingCollectionID, objectType);

                // Create advertisement
                uint flags = (uint)(advertisement.GetDeploymentFlags(packageName + " " + programName, parentCollectionID));
                // Flags come from the original "packageName programName" deployment on the parent
                // collection, with 0x20 added when advertisement.mandatory is true.
                if (advertisement.mandatory)
                    flags = flags | (uint)0x20;
                uint userRemoteClientFlags = (uint)(advertisement.GetDeploymentRemoteClientFlags(packageName + " " + programName, parentCollectionID));

                // Deploys the rerun program, not the original, under the name "packageName
                // rerunProgram".
                advertisement.CreateDeployment(collectionID, packageID, rerunProgram, packageName + " " + rerunProgram, "", flags, userRemoteClientFlags);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Unable to create rerun collection structure. " + ex.Message, LogLevel.Error);
                throw;
            }
            return collectionID;
        }

		/// <summary>
		/// Creates the package folder structure
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="ObjectType"></param>
		/// <param name="ParentNodeID"></param>
		/// <returns></returns>
		private static int CreatePackageFolder(string Name, int ObjectType, int ParentNodeID)
		{
			// Static, so it uses its own Folder instead of the shared field. -1 from the lookup
			// means the folder is missing and is created; an existing ID is returned unchanged,
			// with a debug trace either way.
			Folder folder = new Folder();
			int folderID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);
			if (folderID == -1)
			{
				folderID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
				Logging.Trace(LogLevel.Debug, "Creating Package Folder '" + Name + "' below folder with ID " + ParentNodeID);
			}
			else
				Logging.Trace(LogLevel.Debug, "Package Folder '" + Name + "' already exists.");

			return folderID;
		}
    }
}
