/*
 * Creates, finds, schedules and deletes Configuration Manager advertisements (SMS_Advertisement
 * objects) through the ConfigMgr management provider, building WQL queries and object paths from
 * values passed through EscapeWql. Most public methods open their own Connection to the server
 * chosen at construction, connect inside a try and dispose it in finally, so no connection is
 * shared between calls. Creation first checks for an existing deployment, then fills a new
 * instance, calls Put and then Get, and may append a required schedule through RequiredAssignment.
 * Template-based creation takes both flag words from private bit calculators. Most failures become
 * an empty string, false, zero or a partial result, while delete and schedule-changing methods
 * rethrow them wrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GarneRel.ConfigMgr;
using GarneRel.Core.DAL;
using Microsoft.ConfigurationManagement.ManagementProvider;
using GarneRel.Core;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace GarneRel.Core
{
    /// <summary>
    /// This component is to create, edit, delete and manage deployments
    /// </summary>
    public class Deployment
    {
        /// <summary>
        /// Leaves both fields at their initializers: the server from Settings.ConfigMgr_Server and
        /// Distribution logging. Field initializers run before any constructor body, so each of the
        /// other two constructors changes only one of the two values and keeps the default for the
        /// other.
        /// </summary>
        public Deployment()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Deployment"/> class.
        /// </summary>
        /// <param name="server">The server.</param>
        public Deployment(string server)
        {
            // Replaces the Settings server for every Connection this instance opens; the log type
            // stays Distribution. No constructor sets both the server and the log type.
            servername = server;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Deployment"/> class.
        /// </summary>
        /// <param name="logging">The logging.</param>
        public Deployment(LogType logging)
        {
            // Changes only where error entries and some warnings go; the server stays at the
            // Settings default.
            CurrentLogging = logging;
        }

        /// <summary>
        /// Read by every Connection created in this class, so all calls made on one instance go to
        /// the same server.
        /// </summary>
        private string servername = Settings.ConfigMgr_Server;
        /// <summary>
        /// Target for error entries and some warnings. Debug traces in the create and
        /// linked-collection methods are written to LogType.Distribution directly and ignore this
        /// value, and GetRequiredDeployments and GetTaskSequenceByDeploymentID log to OSD and
        /// TaskSequence instead.
        /// </summary>
        private LogType CurrentLogging = LogType.Distribution;

        /// <summary>
        /// Determines if the deployment should be mandatory or optional
        /// </summary>
        public bool mandatory = false;

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string or object path
        /// </summary>
        /// <param name="value">The value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeWql(string value)
        {
            // Null passes straight through; concatenating a null string in C# adds nothing, so a
            // null value ends up as an empty segment between the quotes.
            if (value == null)
                return null;
            // Backslashes are doubled before quotes are escaped; in the reverse order the
            // backslash just added in front of each quote would itself be doubled. Example:
            // O'Brien\x becomes O\'Brien\\x, which stays inside the single quotes of a WQL literal
            // or object path.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Create a new Advertisement (deployment) for a collection
        /// </summary>
        /// <param name="collectionId">Targetted collection ID</param>
        /// <param name="packageId">Package ID of the package to use for advertisement</param>
        /// <param name="programName">The name of the program to use in the package</param>
        /// <param name="deploymentName">The deployment/advertisement name</param>
        /// <param name="deploymentComment">The deployment/advertisement comment</param>
        /// <param name="deploymentFlags">Advertisement flags</param>
        /// <param name="remoteClientFlags">Remote client flags</param>
        /// <returns>ID of the deployment/advertisement</returns>
        public string CreateDeployment(string collectionId, string packageId, string programName, string deploymentName, string deploymentComment, UInt32 deploymentFlags, UInt32 remoteClientFlags)
        {
            // Returns the new AdvertisementID, the ID of an existing deployment with the same name
            // in the collection when one is found, or an empty string when creation fails. Flags
            // are taken as given by the caller rather than computed from a template.
            Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating deployment. Name: " + deploymentName + ", CollectionID: " + collectionId + ", PackageID: " + packageId + ", ProgramName: " + programName, LogLevel.Debug);

            Logging.AddNew(LogType.Distribution, "CreateDeployment: Checking if deployment with name name: " + deploymentName + " in collection with CollectionID: " + collectionId + " exists.", LogLevel.Debug);
            // The check requires name, collection and package to match together, so a deployment
            // with the same name in the same collection but for another package does not count as
            // existing. The check opens and closes its own connection before the one below is
            // made, and a failed check query reports false, so creation is still attempted.
            if (!ExistsDeployment(deploymentName, collectionId, packageId))
            {
                Logging.AddNew(LogType.Distribution, "CreateDeployment: Deployment does not exist, creating.", LogLevel.Debug);

                // Created before the try so the finally block can dispose it on every path,
                // including when Connect throws.
                Connection connection = new Connection(this.servername);
                try
                {
                    connection.Connect();

                    // CreateInstance only builds the object on the client side; nothing is stored
                    // until Put runs.
                    IResultObject deployment = connection.WqlConnection.CreateInstance("SMS_Advertisement");
                    deployment["CollectionID"].StringValue = collectionId;
                    deployment["PackageID"].StringValue = packageId;
                    deployment["ProgramName"].StringValue = programName;
                    deployment["AdvertisementName"].StringValue = deploymentName;
                    deployment["Comment"].StringValue = deploymentComment;
                    // The unsigned flag words are widened to Int64 because the properties are set
                    // through LongValue; every UInt32 value fits, so no bit is lost.
                    deployment["AdvertFlags"].LongValue = Convert.ToInt64(deploymentFlags);
                    deployment["RemoteClientFlags"].LongValue = Convert.ToInt64(remoteClientFlags);
                    // Put stores the new advertisement and Get reloads it, so the AdvertisementID
                    // read below for the required assignment, the log and the return value comes
                    // from the stored object.
                    deployment.Put();
                    deployment.Get();

                    // The mandatory field is read only here and in CreateVirtualAdvertisement.
                    // RequiredAssignment opens a second connection while this one is still open,
                    // appends a non-recurring schedule and writes the advertisement again. It
                    // rethrows an SmsException as Exception, which the catch below turns into an
                    // empty return even though the advertisement has already been stored.
                    if (mandatory)
                    {
                        Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating required deployment.", LogLevel.Debug);
                        RequiredAssignment(deployment["AdvertisementID"].StringValue);
                    }

                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Deployment created, returned deploymentID " + deployment["AdvertisementID"].StringValue, LogLevel.Debug);

                    return deployment["AdvertisementID"].StringValue;
                }
                catch (Exception ex)
                {
                    // Every exception, from connecting through the required assignment, ends here.
                    // It is logged twice, once as a debug line to Distribution and once as an
                    // error to CurrentLogging, and the caller receives an empty string.
                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating deployment failed with error " + ex.Message, LogLevel.Debug);
                    Logging.AddNew(CurrentLogging, "Error in Deployment.CreateDeployment. Error: " + ex.Message, LogLevel.Error);
                    return "";
                }
                finally
                {
                    // Runs on the success, failure and return paths alike, so the connection is
                    // released before the caller gets the ID or the empty string.
                    connection.Dispose();
                }
            }
            else
            {
                // The warning is written twice when CurrentLogging is Distribution, once by each
                // of these two calls.
                Logging.AddNew(LogType.Distribution, "Deployment with the name '" + deploymentName + "' already exists in the collection having ID " + collectionId + ".", LogLevel.Warning);
                Logging.AddNew(CurrentLogging, "Deployment with the name '" + deploymentName + "' already exists in the collection having ID " + collectionId + ".", LogLevel.Warning);
                // The lookup filters by name and collection only, not by package; when several
                // rows match, GetDeploymentID returns the ID of the last row the query yields, and
                // an empty string if its own query fails.
                return GetDeploymentID(deploymentName, collectionId);
            }
        }

        /// <summary>
        /// Creates a package deployment whose schedules, expiration, offer type and both flag words
        /// come from a template item instead of parameters. Unlike the raw-flags overload, an
        /// existing deployment yields an empty string rather than its ID, so an empty return means
        /// either a duplicate or a failure and only the log tells them apart. The mandatory field
        /// is not read here.
        /// </summary>
        public string CreateDeployment(string collectionId, string packageId, string deploymentName, PackageDeploymentTemplateItem deploymentProperties, string logUser)
        {
            Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating Package deployment. Name: " + deploymentName + ", CollectionID: " + collectionId + ", PackageID: " + packageId + ", Program Name: " + deploymentProperties.ProgramName, LogLevel.Debug);

            if (!ExistsDeployment(deploymentName, collectionId, packageId))
            {
                Connection connection = new Connection(this.servername);
                try
                {
                    connection.Connect();

                    IResultObject deployment = connection.WqlConnection.CreateInstance("SMS_Advertisement");
                    deployment["CollectionID"].StringValue = collectionId;
                    deployment["PackageID"].StringValue = packageId;
                    deployment["ProgramName"].StringValue = deploymentName;
                    deployment["AdvertisementName"].StringValue = deploymentName;
                    deployment["Comment"].StringValue = string.Empty;

                    // Schedule
                    deployment["PresentTimeEnabled"].BooleanValue = deploymentProperties.PresentAfterScheduleEnabled;
                    // The present time and its GMT flag are written even when
                    // PresentAfterScheduleEnabled is false.
                    deployment["PresentTime"].DateTimeValue = deploymentProperties.PresentAfterSchedule;
                    deployment["PresentTimeIsGMT"].BooleanValue = deploymentProperties.PresentAfterScheduleIsUTC;

                    // Assignment schedules are attached only when the present-after schedule is
                    // enabled; otherwise AssignmentSchedules is ignored and
                    // AssignedScheduleEnabled keeps the new instance's default. When enabled,
                    // AssignedScheduleEnabled is set to true even if the template lists no
                    // schedules.
                    if (deploymentProperties.PresentAfterScheduleEnabled)
                    {
                        deployment["AssignedScheduleEnabled"].BooleanValue = true;
                        if (deploymentProperties.AssignmentSchedules.Count > 0)
                        {
                            List<IResultObject> assignmentSchedule = new List<IResultObject>();
                            // The cache entry is fetched per user name. A missing entry, or one of
                            // another type, becomes null through the 'as' cast, and then no
                            // schedule is attached. Tokens without an entry in the dictionary are
                            // skipped without a log line. Example: tokens A and B with only A
                            // cached attach one schedule.
                            Dictionary<string, IResultObject> availableSchedules = Caching.GetCustom("ScheduleTokens", logUser) as Dictionary<string, IResultObject>;
                            foreach (var s in deploymentProperties.AssignmentSchedules)
                            {
                                if (availableSchedules != null)
                                {
                                    IResultObject schedule;
                                    if (availableSchedules.TryGetValue(s, out schedule))
                                    {
                                        assignmentSchedule.Add(schedule);
                                    }
                                }
                            }
                            // The list is written even when no token matched, which leaves
                            // AssignedSchedule empty on the new instance.
                            deployment.SetArrayItems("AssignedSchedule", assignmentSchedule);
                        }
                    }

                    // Expiration
                    if (deploymentProperties.ExpirationScheduleEnabled)
                    {
                        // With expiration disabled, none of the three expiration properties is
                        // touched and they keep the new instance's defaults, so
                        // ExpirationTimeEnabled is only ever set to true here.
                        deployment["ExpirationTimeEnabled"].BooleanValue = deploymentProperties.ExpirationScheduleEnabled;
                        deployment["ExpirationTime"].DateTimeValue = deploymentProperties.ExpirationSchedule;
                        deployment["ExpirationTimeIsGMT"].BooleanValue = deploymentProperties.ExpirationScheduleIsUTC;
                    }
                    
                    // Purpose 2 maps to OfferType 2, and every other value, including 0, 1 or any
                    // out-of-range number, maps to 0. The offer-type comments further down read 0
                    // as required and 2 as available.
                    deployment["OfferType"].LongValue = (long)(deploymentProperties.Purpose == 2 ? 2 : 0);

                    // Both flag words come from the package calculators below;
                    // CalculatePackageAdvertFlags carries a worked value.
                    deployment["AdvertFlags"].LongValue = CalculatePackageAdvertFlags(deploymentProperties);
                    deployment["RemoteClientFlags"].LongValue = CalculatePackageRemoteFlags(deploymentProperties);
                    // Same Put then Get order as the raw-flags overload, so the AdvertisementID
                    // read below comes from the reloaded instance.
                    deployment.Put();
                    deployment.Get();

                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Deployment created, returned ID " + deployment["AdvertisementID"].StringValue, LogLevel.Debug);

                    return deployment["AdvertisementID"].StringValue;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating deployment failed with error " + ex.Message, LogLevel.Debug);
                    Logging.AddNew(CurrentLogging, "Error in Deployment.CreateDeployment. Error: " + ex.Message, LogLevel.Error);
                    // This failure return is the same empty string as the duplicate return, so
                    // callers cannot tell the two apart from the value alone.
                    return "";
                }
                finally
                {
                    connection.Dispose();
                }
            }
            else
            {
                Logging.AddNew(LogType.Distribution, "CreateDeployment. Deployment already exists, skipping", LogLevel.Warning);
                // A duplicate logs only a Distribution warning and returns an empty string, unlike
                // the raw-flags overload, which also warns to CurrentLogging and returns the
                // existing ID.
                return "";
            }
        }

        /// <summary>
        /// Creates a task sequence deployment from a template item. It follows the package overload
        /// step for step, but advertises the fixed program name '*' and takes its flag words from
        /// the task sequence calculators, which read different template fields. Duplicates and
        /// failures both return an empty string, and the mandatory field is not read.
        /// </summary>
        public string CreateDeployment(string collectionId, string packageId, string deploymentName, TaskSequenceDeploymentTemplateItem deploymentProperties, string logUser)
        {
            Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating Task Sequence deployment. Name: " + deploymentName + ", CollectionID: " + collectionId + ", PackageID: " + packageId + ", Program Name: *", LogLevel.Debug);

            // The existence check matches on name, collection and package, so the fixed program
            // name plays no part in detecting a duplicate.
            if (!ExistsDeployment(deploymentName, collectionId, packageId))
            {
                Connection connection = new Connection(this.servername);
                try
                {
                    connection.Connect();

                    IResultObject deployment = connection.WqlConnection.CreateInstance("SMS_Advertisement");
                    deployment["CollectionID"].StringValue = collectionId;
                    deployment["PackageID"].StringValue = packageId;
                    // The program name is fixed at '*', the same value shown in the log line
                    // above; nothing from the template is used for it.
                    deployment["ProgramName"].StringValue = "*";
                    deployment["AdvertisementName"].StringValue = deploymentName;
                    deployment["Comment"].StringValue = string.Empty;

                    // Schedule
                    deployment["PresentTimeEnabled"].BooleanValue = deploymentProperties.PresentAfterScheduleEnabled;
                    deployment["PresentTime"].DateTimeValue = deploymentProperties.PresentAfterSchedule;
                    deployment["PresentTimeIsGMT"].BooleanValue = deploymentProperties.PresentAfterScheduleIsUTC;

                    // Same schedule handling as the package overload: tokens are resolved through
                    // the per-user ScheduleTokens cache, unknown tokens are dropped, and
                    // AssignedScheduleEnabled becomes true whenever the present-after schedule is
                    // enabled.
                    if (deploymentProperties.PresentAfterScheduleEnabled)
                    {
                        deployment["AssignedScheduleEnabled"].BooleanValue = true;
                        if (deploymentProperties.AssignmentSchedules.Count > 0)
                        {
                            List<IResultObject> assignmentSchedule = new List<IResultObject>();
                            Dictionary<string, IResultObject> availableSchedules = Caching.GetCustom("ScheduleTokens", logUser) as Dictionary<string, IResultObject>;
                            foreach (var s in deploymentProperties.AssignmentSchedules)
                            {
                                if (availableSchedules != null)
                                {
                                    IResultObject schedule;
                                    if (availableSchedules.TryGetValue(s, out schedule))
                                    {
                                        assignmentSchedule.Add(schedule);
                                    }
                                }
                            }
                            deployment.SetArrayItems("AssignedSchedule", assignmentSchedule);
                        }
                    }

                    // Expiration
                    if (deploymentProperties.ExpirationScheduleEnabled)
                    {
                        // As in the package overload, the expiration properties are written only
                        // when the template enables expiration.
                        deployment["ExpirationTimeEnabled"].BooleanValue = deploymentProperties.ExpirationScheduleEnabled;
                        deployment["ExpirationTime"].DateTimeValue = deploymentProperties.ExpirationSchedule;
                        deployment["ExpirationTimeIsGMT"].BooleanValue = deploymentProperties.ExpirationScheduleIsUTC;
                    }

                    // Same Purpose-to-OfferType mapping as the package overload: 2 stays 2,
                    // everything else becomes 0.
                    deployment["OfferType"].LongValue = (long)(deploymentProperties.Purpose == 2 ? 2 : 0);

                    // The task sequence calculators add the availability and progress bits to
                    // AdvertFlags, and their RemoteClientFlags cover download options and a
                    // remote-DP bit instead of boundary groups.
                    deployment["AdvertFlags"].LongValue = CalculateTSAdvertFlags(deploymentProperties);
                    deployment["RemoteClientFlags"].LongValue = CalculateTSRemoteFlags(deploymentProperties);
                    // Put stores the instance and Get reloads it before the AdvertisementID is
                    // read for the log and the return value.
                    deployment.Put();
                    deployment.Get();

                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Deployment created, returned ID " + deployment["AdvertisementID"].StringValue, LogLevel.Debug);

                    return deployment["AdvertisementID"].StringValue;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Distribution, "CreateDeployment: Creating deployment failed with error " + ex.Message, LogLevel.Debug);
                    Logging.AddNew(CurrentLogging, "Error in Deployment.CreateDeployment. Error: " + ex.Message, LogLevel.Error);
                    return "";
                }
                finally
                {
                    connection.Dispose();
                }
            }
            else
            {
                Logging.AddNew(LogType.Distribution, "CreateDeployment. Deployment already exists, skipping", LogLevel.Warning);
                // As in the package overload, the duplicate path returns the same empty string as
                // the failure path.
                return "";
            }
        }


        /// <summary>
        /// Sums one bit per enabled option into the AdvertFlags word. Each constant is added at
        /// most once and no two share a bit, so adding equals OR-ing and no carry occurs. Example:
        /// RequiredEventSchedules {1, 2}, AllowFallback false, AllowUserInstallation true and the
        /// other booleans false give 0x20 + 0x200 + 0x20000 = 0x20220, which is 131616. The UInt32
        /// is widened to Int64 on return.
        /// </summary>
        private Int64 CalculatePackageAdvertFlags(PackageDeploymentTemplateItem deploymentProperties)
        {
            UInt32 flags = 0;
            // Event codes 1 to 4 each map to one bit; other codes in the list are ignored, and a
            // code listed twice still adds its bit once because each code is tested with a single
            // Contains call.
            if (deploymentProperties.RequiredEventSchedules.Contains(1))
            {
                flags += 0x00000020; // On user logon
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(2))
            {
                flags += 0x00000200; // On client startup
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(3))
            {
                flags += 0x00000400; // On client name logon
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(4))
            {
                flags += 0x00000100; // On user logon (after operating system upgrade)
            }
            // This bit and the notification bit below are set when their property is false, so a
            // template that leaves AllowFallback and AllowUserInstallation false always carries
            // both bits.
            if (!deploymentProperties.AllowFallback)
            {
                flags += 0x00020000; // Do not fallback to unprotected distribution point
            }
            if (deploymentProperties.AllowInstallOutsideMW)
            {
                flags += 0x00100000; // Allow Install outside MW
            }
            if (deploymentProperties.AllowRestartOutsideMW)
            {
                flags += 0x00200000; // Allow restart outside MW
            }
            if (!deploymentProperties.AllowUserInstallation)
            {
                flags += 0x02000000; // Suppress program notification
            }
            if (deploymentProperties.SendWOL)
            {
                flags += 0x00400000; // Enable wake-on-LAN
            }
            // The largest possible sum stays well below the UInt32 limit, so the return value is
            // never negative after widening.
            return flags;
        }

        /// <summary>
        /// Builds the RemoteClientFlags word from three numbered options and two booleans.
        /// CurrentBoundaryOption and NeighborBoundaryOption each add one bit for 1 or 2 and nothing
        /// for other values; RerunBehavior adds one of four bits for 1 to 4. Each option is
        /// compared against distinct values, so it adds at most one bit. Example:
        /// CurrentBoundaryOption 1, NeighborBoundaryOption 2, RerunBehavior 4 and AllowBranchCache
        /// true give 0x8 + 0x40 + 0x4000 + 0x10000 = 0x14048, which is 81992.
        /// </summary>
        private Int64 CalculatePackageRemoteFlags(PackageDeploymentTemplateItem deploymentProperties)
        {
            UInt32 flags = 0;
            // A CurrentBoundaryOption of 0 or above 2 sets neither boundary-group bit.
            if (deploymentProperties.CurrentBoundaryOption == 1)
            {
                flags += 0x00000008; // Run Locally from Current Boundary Group
            }
            if (deploymentProperties.CurrentBoundaryOption == 2)
            {
                flags += 0x00000010; // Always run from current boundary group
            }
            if (deploymentProperties.NeighborBoundaryOption == 1)
            {
                flags += 0x00000080; // allow from neighbor 
            }
            if (deploymentProperties.NeighborBoundaryOption == 2)
            {
                flags += 0x00000040; // prohibit from neighbor
            }
            // A RerunBehavior of 0, a negative value or anything above 4 sets no rerun bit at all.
            if (deploymentProperties.RerunBehavior == 1)
            {
                flags += 0x00000800; // never
            }
            if (deploymentProperties.RerunBehavior == 2)
            {
                flags += 0x00001000; // always
            }
            if (deploymentProperties.RerunBehavior == 3)
            {
                flags += 0x00002000; // if succeeded prior
            }
            if (deploymentProperties.RerunBehavior == 4)
            {
                flags += 0x00004000; // if failed or not ran
            }
            // The two booleans below are independent of the numbered options, so they combine with
            // any of them.
            if (deploymentProperties.AllowBranchCache)
            {
                flags += 0x00010000; // Allow Branch Cache
            }
            if (deploymentProperties.AllowMeteredInternetClients)
            {
                flags += 0x00040000; // Allow metered internet connections
            }
            return flags;
        }

        /// <summary>
        /// Task sequence counterpart of the package advert calculator: the same event,
        /// maintenance-window, notification and wake-on-LAN bits, no fallback bit, plus 0x40000 for
        /// AvailableTo and 0x800000 for showing progress. Example: RequiredEventSchedules {2},
        /// AvailableTo 1, ShowTSProgress true, AllowUserInstallation true and the other booleans
        /// false give 0x200 + 0x40000 + 0x800000 = 0x840200, which is 8651264.
        /// </summary>
        private Int64 CalculateTSAdvertFlags(TaskSequenceDeploymentTemplateItem deploymentProperties)
        {
            UInt32 flags = 0;
            if (deploymentProperties.RequiredEventSchedules.Contains(1))
            {
                flags += 0x00000020; // On user logon
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(2))
            {
                flags += 0x00000200; // On client startup
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(3))
            {
                flags += 0x00000400; // On client name logon
            }
            if (deploymentProperties.RequiredEventSchedules.Contains(4))
            {
                flags += 0x00000100; // On user logon (after operating system upgrade)
            }
            // Any AvailableTo of 1 or more sets this bit; 0 and negative values leave it clear.
            if (deploymentProperties.AvailableTo >= 1)
            {
                flags += 0x00040000; // Disable this program on computers where it is not advertised
            }
            if (deploymentProperties.AllowInstallOutsideMW)
            {
                flags += 0x00100000; // Allow Install outside MW
            }
            if (deploymentProperties.AllowRestartOutsideMW)
            {
                flags += 0x00200000; // Allow restart outside MW
            }
            if (!deploymentProperties.AllowUserInstallation)
            {
                flags += 0x02000000; // Suppress program notification
            }
            if (deploymentProperties.SendWOL)
            {
                flags += 0x00400000; // Enable wake-on-LAN
            }
            // This bit exists only in the task sequence calculator; the package calculator never
            // sets it.
            if (deploymentProperties.ShowTSProgress)
            {
                flags += 0x00800000; // Show Task Sequence Progress
            }
            return flags;
        }

        /// <summary>
        /// Task sequence RemoteClientFlags: one bit for DeploymentDownloadOptions equal to 1, one
        /// for AllowRemoteDP, the same four rerun bits and the same BranchCache and
        /// metered-connection bits as for packages. A DeploymentDownloadOptions other than 1 adds
        /// nothing. Example: DeploymentDownloadOptions 1, RerunBehavior 2 and every boolean false
        /// give 0x100 + 0x1000 = 0x1100, which is 4352.
        /// </summary>
        private Int64 CalculateTSRemoteFlags(TaskSequenceDeploymentTemplateItem deploymentProperties)
        {
            UInt32 flags = 0;
            if (deploymentProperties.DeploymentDownloadOptions == 1)
            {
                flags += 0x00000100; // Run from distribution point
            }
            // AllowRemoteDP is tested independently of DeploymentDownloadOptions, so both bits can
            // be set together.
            if (deploymentProperties.AllowRemoteDP)
            {
                flags += 0x00000200; // Allow fallback to source location for content
            }
            if (deploymentProperties.RerunBehavior == 1)
            {
                flags += 0x00000800; // never
            }
            if (deploymentProperties.RerunBehavior == 2)
            {
                flags += 0x00001000; // always
            }
            if (deploymentProperties.RerunBehavior == 3)
            {
                flags += 0x00002000; // if succeeded prior
            }
            if (deploymentProperties.RerunBehavior == 4)
            {
                flags += 0x00004000; // if failed or not ran
            }
            if (deploymentProperties.AllowBranchCache)
            {
                flags += 0x00010000; // Allow Branch Cache
            }
            if (deploymentProperties.AllowMeteredInternetClients)
            {
                flags += 0x00040000; // Allow metered internet connections
            }
            return flags;
        }

        /// <summary>
        /// Create a new Virtual Advertisement (deployment) for a collection containing an executable
        /// </summary>
        /// <remarks>
        /// This CANNOT be used for advertising TaskSequences
        /// </remarks>
        /// <param name="existingCollectionID">Targetted collection ID</param>
        /// <param name="existingPackageID">Package ID of the package holding the Virtual Advertisement executable</param>
        /// <param name="newAdvertisementName">The name of the deployment</param>
        /// <param name="newAdvertisementComment">The comment of the deployment</param>
        /// <param name="newAdvertisementFlags">Advertisement flags</param>
        /// <param name="newRemoteClientFlags">Remote client flags</param>
        /// <returns>ID of the deployment/advertisement</returns>
        public string CreateVirtualAdvertisement(string existingCollectionID, string existingPackageID, string newAdvertisementName, string newAdvertisementComment, UInt32 newAdvertisementFlags, UInt32 newRemoteClientFlags)
        {
            // Unlike the CreateDeployment overloads, no existence check is made, so each
            // successful call stores another advertisement even when one with the same name
            // already targets the collection. Returns the new AdvertisementID or an empty string
            // on any exception.
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                //  create Advertisemeents for the selected package and property information
                IResultObject advertisement = connection.WqlConnection.CreateInstance("SMS_Advertisement");
                // set the appropriate program properties
                advertisement["CollectionID"].StringValue = existingCollectionID;
                advertisement["PackageID"].StringValue = existingPackageID;
                // The advertisement name is also written as the program name, so the package must
                // hold a program of that name.
                advertisement["ProgramName"].StringValue = newAdvertisementName;
                advertisement["AdvertisementName"].StringValue = newAdvertisementName;
                advertisement["Comment"].StringValue = newAdvertisementComment;

                // The unsigned flag words are widened to Int64 for LongValue, so no value of
                // either word is lost.
                advertisement["AdvertFlags"].LongValue = Convert.ToInt64(newAdvertisementFlags);
                advertisement["RemoteClientFlags"].LongValue = Convert.ToInt64(newRemoteClientFlags);
                // Put stores the advertisement; Get reloads it before AdvertisementID is read for
                // the required assignment and the return value.
                advertisement.Put();
                advertisement.Get();

                // With mandatory set, the required schedule is added through a second connection.
                // An SmsException there is rethrown and lands in the catch below, so the call
                // returns an empty string although the advertisement already exists on the server.
                if (mandatory)
                    RequiredAssignment(advertisement["AdvertisementID"].StringValue);

                return advertisement["AdvertisementID"].StringValue;
            }
            catch (Exception ex)
            {
                // Only CurrentLogging receives this error; unlike CreateDeployment, there is no
                // separate Distribution debug entry.
                Logging.AddNew(CurrentLogging, "Error in Deployment.CreateVirtualAdvertisement. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Deletes a deployment based on deployment ID
        /// </summary>
        /// <param name="deploymentID">ID of deployment</param>
        public void DeleteDeployment(string deploymentID)
        {
            // Deletes one advertisement by its object path. An empty ID is a no-op that returns
            // without connecting. Only SmsException is caught, logged and rethrown as a plain
            // Exception carrying its message; other exceptions propagate as they are, and the
            // connection is disposed in every case.
            Connection connection = new Connection(this.servername);
            try
            {
                if (deploymentID != "")
                {
                    connection.Connect();
                    // The escaped ID sits inside single quotes to form an object path such as
                    // SMS_Advertisement.AdvertisementID='ABC00001', which GetInstance resolves to
                    // a single object.
                    IResultObject deployments = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(deploymentID) + "'");
                    deployments.Delete();
                }
            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.DeleteDeployment. Error: " + smsEx.Message, LogLevel.Error);
                throw new Exception("Failed to delete deployment. Error: " + smsEx.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Deletes the assigned schedules of a deployment based on deployment ID
        /// </summary>
        /// <param name="deploymentID">ID of deployment</param>
        public void DeleteDeploymentSchedules(string deploymentID)
        {
            // Fetches the advertisement by path, reads its AssignedSchedule array and calls Delete
            // on each embedded schedule in order. Empty-ID handling and exception handling are the
            // same as in DeleteDeployment.
            Connection connection = new Connection(this.servername);
            try
            {
                if (deploymentID != "")
                {
                    connection.Connect();
                    IResultObject deployments = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(deploymentID) + "'");
                    // GetArrayItems yields the embedded schedule objects; an advertisement without
                    // assigned schedules gives a list with no items and the loop does nothing.
                    List<IResultObject> deploymentSchedules = deployments.GetArrayItems("AssignedSchedule");
                    for (int i = 0; i < deploymentSchedules.Count; i++)
                    {
                        deploymentSchedules[i].Delete();
                    }
                }
            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.DeleteAssignedSchedules. Error: " + smsEx.Message, LogLevel.Error);
                // The wrapped message is the same one DeleteDeployment uses, so only the log entry
                // tells the two methods apart.
                throw new Exception("Failed to delete deployment. Error: " + smsEx.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Check if a given advertisement name exists or not
        /// </summary>
        /// <param name="name">Name of the package to check existence for</param>
        /// <returns>True if exists, false of not</returns>
        public bool ExistsDeployment(string name)
        {
            // Matches on name alone across all collections. The query yields only AdvertisementID
            // because the presence of a row is all that is checked.
            bool returnValue = false;

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = "SELECT AdvertisementID from SMS_Advertisement WHERE AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    // The loop stops at the first row; a null result, an empty result and a failed
                    // query all leave false, so a caller cannot tell a connection error from
                    // absence.
                    foreach (IResultObject result in results)
                    {
                        returnValue = true;
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsAvertisement. Error: " + ex.Message, LogLevel.Error);
                return returnValue;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Check if a given advertisement ID exists or not
        /// </summary>
        /// <param name="advertID">ID of the advertisement to check existence for</param>
        /// <returns>True if exists, false of not</returns>
        public bool ExistsDeploymentByID(string advertID)
        {
            // Same pattern as the name check, keyed by AdvertisementID instead; true as soon as
            // one row is returned, false on no row or any exception.
            bool returnValue = false;

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = "SELECT AdvertisementName from SMS_Advertisement WHERE AdvertisementID = '" + EscapeWql(advertID) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    foreach (IResultObject result in results)
                    {
                        returnValue = true;
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsAvertisement. Error: " + ex.Message, LogLevel.Error);
                return returnValue;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Determine if an advertisement/deployment for a give package and collection exists
        /// </summary>
        /// <param name="name">Package name</param>
        /// <param name="collectionID">Collection ID</param>
        /// <param name="packageID">Package ID</param>
        /// <returns>TRUE if exists, else FALSE</returns>
        public bool ExistsDeployment(string name, string collectionID, string packageID)
        {
            // Used by every CreateDeployment overload before creating. Name, collection and
            // package must all match for true; the selected column does not matter, only whether a
            // row comes back, and a failed query returns false.
            bool returnValue = false;

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = "SELECT AdvertisementID from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "' AND PackageID ='" + EscapeWql(packageID) + "' AND AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (results != null)
                {
                    foreach (IResultObject result in results)
                    {
                        returnValue = true;
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsAvertisement. Error: " + ex.Message, LogLevel.Error);
                return returnValue;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Get the Deployment ID of a deployment based on name
        /// </summary>
        /// <param name="name">Name of the deployment</param>
        /// <returns>ID of the deployment, else ""</returns>
        public string GetDeploymentID(string name)
        {
            // Searches every collection by name. Each row overwrites the ID, so when several
            // deployments share the name the last row the provider yields wins; no rows gives an
            // empty string. The result is not tested for null before the loop, so a null result
            // ends in the catch and also returns an empty string.
            Connection connection = new Connection(this.servername);
            try
            {
                string deploymentID = "";

                connection.Connect();

                string query = "SELECT AdvertisementID from SMS_Advertisement WHERE AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    deploymentID = result["AdvertisementID"].StringValue;
                }

                return deploymentID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementID. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Get the Deployment ID of a deployment based on name
        /// </summary>
        /// <param name="name">Name of the deployment</param>
        /// <returns>ID of the deployment, else ""</returns>
        public string GetDeploymentID(string name, string collectionID)
        {
            // Narrows the name lookup to one collection, with the same last-row-wins and
            // empty-string rules as the name-only overload. The raw-flags CreateDeployment uses it
            // to return the ID of an existing deployment.
            Connection connection = new Connection(this.servername);
            try
            {
                string deploymentID = "";

                connection.Connect();

                string query = "SELECT AdvertisementID from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "' AND AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    deploymentID = result["AdvertisementID"].StringValue;
                }

                return deploymentID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementID. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Gets the deployment flags of a deployment for a given deployment name
        /// </summary>
        /// <param name="deploymentName">Name of the deployment</param>
        /// <returns>The AdvertFlags of the deployment, 0 if no deployment found for the given name</returns>
        public Int64 GetDeploymentFlags(string deploymentName)
        {
            // Returns AdvertFlags of the last row that matches the name, or 0 when nothing matches
            // or the query fails, so a 0 result cannot be told apart from a deployment whose flags
            // really are zero.
            Connection connection = new Connection(this.servername);
            try
            {
                Int64 advertFlags = 0;

                connection.Connect();

                string query = "SELECT * from SMS_Advertisement WHERE AdvertisementName = '" + EscapeWql(deploymentName) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    // Each row overwrites the previous value, so with several deployments of one
                    // name the last row's flags are returned.
                    advertFlags = result["AdvertFlags"].LongValue;
                }

                return advertFlags;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementFlags. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Gets the deployment flags of a deployment for a given deployment name
        /// </summary>
        /// <param name="deploymentName">Name of the deployment</param>
        /// <returns>The AdvertFlags of the deployment, 0 if no deployment found for the given name</returns>
        public Int64 GetDeploymentFlags(string name, string collectionID)
        {
            // Same as the name-only overload, restricted to one collection; 0 stands for no match
            // and for any exception alike.
            Connection connection = new Connection(this.servername);
            try
            {
                Int64 advertFlags = 0;

                connection.Connect();

                string query = "SELECT * from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "' AND AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    advertFlags = result["AdvertFlags"].LongValue;
                }

                return advertFlags;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementFlags. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the remote client flags of a deployment for a given deployment name
        /// </summary>
        /// <param name="deploymentName">Name of the deployment</param>
        /// <returns>The RemoteClientsFlags of the deployment, 0 if no deployment found for the given name</returns>
        public Int64 GetDeploymentRemoteClientFlags(string deploymentName)
        {
            // Returns RemoteClientFlags of the last row that matches the name, or 0 when nothing
            // matches or the query fails; every collection is searched.
            Connection connection = new Connection(this.servername);
            try
            {
                Int64 remoteClientFlags = 0;

                connection.Connect();

                string query = "SELECT * from SMS_Advertisement WHERE AdvertisementName = '" + EscapeWql(deploymentName) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    remoteClientFlags = result["RemoteClientFlags"].LongValue;
                }

                return remoteClientFlags;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementRemoteClientFlags. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the remote client flags of a deployment for a given deployment name
        /// </summary>
        /// <param name="deploymentName">Name of the deployment</param>
        /// <returns>The RemoteClientsFlags of the deployment, 0 if no deployment found for the given name</returns>
        public Int64 GetDeploymentRemoteClientFlags(string name, string collectionID)
        {
            // Same as the name-only overload, restricted to one collection; the last matching row
            // wins and 0 covers both no match and errors.
            Connection connection = new Connection(this.servername);
            try
            {
                Int64 remoteClientFlags = 0;

                connection.Connect();

                string query = "SELECT * from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "' AND AdvertisementName = '" + EscapeWql(name) + "'";
                IResultObject results = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject result in results)
                {
                    remoteClientFlags = result["RemoteClientFlags"].LongValue;
                }

                return remoteClientFlags;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetAvertisementRemoteClientFlags. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Updates the present and expiration times of an existing advertisement and enables its
        /// assigned schedules, then stores it with Put. DateTime.MinValue means leave unchanged:
        /// only dates later than it are written, each together with its enabled flag. Any exception
        /// is logged and rethrown wrapped in a new Exception.
        /// </summary>
        public void AddSchedule(string DeploymentID, DateTime startDate, DateTime expireDate)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");
                List<IResultObject> schedules = advertisement.GetArrayItems("AssignedSchedule");

                // A DateTime of MinValue, the default for the type, skips the present time
                // entirely, so callers pass it to leave the existing value in place.
                if (startDate > DateTime.MinValue)
                {
                    // The fourteen digits come from the value exactly as given, with no conversion
                    // to UTC; the microseconds are always zero and the offset field is filled with
                    // asterisks, the same string form used by the schedule methods further down.
                    advertisement["PresentTime"].StringValue = startDate.ToString("yyyyMMddHHmmss") + ".000000+***";
                    advertisement["PresentTimeEnabled"].BooleanValue = true;
                }
                if (expireDate > DateTime.MinValue)
                {
                    advertisement["ExpirationTime"].StringValue = expireDate.ToString("yyyyMMddHHmmss") + ".000000+***";
                    advertisement["ExpirationTimeEnabled"].BooleanValue = true;
                }

                // AssignedScheduleEnabled is turned on even when neither date was written; the
                // AssignedSchedule array itself is not changed here.
                advertisement["AssignedScheduleEnabled"].BooleanValue = true;
                advertisement.Put();
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.AddSchedule. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the deployments of a collection
        /// </summary>
        /// <param name="collectionID">Current collection ID</param>
        /// <param name="packageType">Type of package</param>
        /// <returns>Deployment IDs with their names</returns>
        public Dictionary<string, string> GetCollectionDeployments(string collectionID, int packageType)
        {
            // Returns AdvertisementID mapped to AdvertisementName for every deployment targeting
            // the collection. On an exception the method returns whatever was collected before it,
            // possibly a partial dictionary, rather than throwing.
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = "SELECT AdvertisementID, AdvertisementName from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                IResultObject advertisements = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (advertisements != null)
                {
                    foreach (IResultObject advertisement in advertisements)
                    {
                        // Every row is added, so all deployments of the collection are returned.
                        // packageType is not used.
                        returnDictionary.Add(advertisement["AdvertisementID"].StringValue, advertisement["AdvertisementName"].StringValue);
                    }
                }

                // A null query result leaves the dictionary empty, the same value as a collection
                // without deployments.
                return returnDictionary;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetCollectionDeployments. Error: " + ex.Message, LogLevel.Error);
                return returnDictionary;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the deployments of a collection that apply to a resource
        /// </summary>
        /// <param name="resourceID">Resource ID</param>
        /// <param name="collectionID">Current collection ID</param>
        /// <returns>IDs of the deployments found</returns>
        public IList<string> GetResourceDeployments(string resourceID, string collectionID)
        {
            // Intersects two sets: the IDs of all deployments targeting the collection, and the
            // IDs found in the objects returned by the SMS_Advertisement GetAdvertisements method
            // for the resource. On an exception the IDs matched so far are returned.
            List<string> deploymentFound = new List<string>();
            List<string> managerDeployments = new List<string>();
            Dictionary<string, string> collectionDeploymentAndName = new Dictionary<string, string>();

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                // Collected first so that values returned for the resource can be tested against
                // this collection's deployment IDs.
                string query = "SELECT AdvertisementID, AdvertisementName from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                IResultObject advertisements = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (advertisements != null)
                {
                    // Every deployment of the collection is kept, so this overload can match any
                    // of its deployment IDs for the resource.
                    foreach (IResultObject advertisement in advertisements)
                    {
                        managerDeployments.Add(advertisement["AdvertisementID"].StringValue);
                        collectionDeploymentAndName.Add(advertisement["AdvertisementID"].StringValue, advertisement["AdvertisementName"].StringValue);
                    }
                }

                // GetAdvertisements is executed on the SMS_Advertisement class with ResourceID as
                // its only input parameter, using the same connection as the collection query.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("ResourceID", resourceID);
                IResultObject deploymentResults = connection.WqlConnection.ExecuteMethod("SMS_Advertisement", "GetAdvertisements", parameters);
                if (deploymentResults != null)
                {
                    foreach (IResultObject deployment in deploymentResults)
                    {
                        // Every property value of every returned object is scanned, not one named
                        // property: each value is split on commas and semicolons, braces are
                        // stripped, and a piece is kept when it is one of the collection's IDs.
                        // Example: '{ABC00001};{ABC00002}' yields ABC00001 and ABC00002. An ID
                        // that appears in several values is added once per appearance, so the list
                        // can hold duplicates.
                        Dictionary<string, string> properties = new Dictionary<string, string>(deployment.PropertyList);
                        foreach (KeyValuePair<string, string> pair in properties)
                        {
                            string arrayitems = pair.Value;
                            char[] delimiter = new char[] { ',', ';' };
                            string[] split = arrayitems.Split(delimiter);
                            foreach (string s in split)
                            {
                                // Only the braces are removed; surrounding spaces stay, so a piece
                                // with a leading space after a comma does not match an ID in the
                                // list.
                                string val = s.Replace("{", string.Empty).Replace("}", string.Empty);
                                if (managerDeployments.Contains(val))
                                    deploymentFound.Add(val);
                            }
                        }
                    }
                }

                return deploymentFound;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetCollectionDeployments. Error: " + ex.Message, LogLevel.Error);
                // The IDs matched before the failure are returned, so a partial list is possible.
                return deploymentFound;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Returns the collection rows of a folder (ConfigMgr 2012 and later) or of the OSD root
        /// collection (2007) that have at least one deployment of a task sequence package, deleting
        /// the others from the table. On 2012 and later only deployments with OfferType 0 are
        /// considered. When folderID is 0 or negative on that branch, the table stays null, the
        /// loop throws and the catch returns null.
        /// </summary>
        public DataTable GetRequiredDeployments(int folderID)
        {
            DataTable deployments = null;
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string collectionID = String.Empty;
                List<int> removedRows = new List<int>();
                // The version check decides where the rows come from and, in the loop, which
                // column and query are used; both branches must stay in step.
                if (GlobalSettings.IsConfigMgr2012Plus())
                {
                    if (folderID > 0)
                    {
                        deployments = GarneRel.ConfigMgr.Query.GetFolderCollections(folderID);
                    }
                }
                else
                {
                    // If ConfigMgr 2007, but collections to blank table
                    deployments = GarneRel.ConfigMgr.Query.GetChildCollections(Settings.OSDRootCollection);
                }

                // The 2012-and-later table carries the collection ID in a SiteID column, the 2007
                // table in CollectionID; the version check is repeated for every row to pick the
                // column and the query.
                for (int i = 0; i < deployments.Rows.Count; i++)
                {
                    string query = String.Empty;
                    if (GlobalSettings.IsConfigMgr2012Plus())
                    {
                        collectionID = deployments.Rows[i]["SiteID"].ToString();
                        query = "SELECT AdvertisementID, AdvertisementName, PackageID from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "' AND OfferType = 0";
                    }
                    else
                    {
                        collectionID = deployments.Rows[i]["CollectionID"].ToString();
                        query = "SELECT AdvertisementID, AdvertisementName, PackageID from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                    }

                    IResultObject advertisements = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                    if (advertisements != null)
                    {
                        // count is the number of task sequence packages found across all the
                        // collection's deployments, with one package query per deployment.
                        // Example: three deployments of which one targets a task sequence give
                        // count 1 and the row stays; deployments that all point to other package
                        // kinds leave count at 0 and the row is marked for removal.
                        int count = 0;
                        foreach (IResultObject advertisement in advertisements)
                        {
                            // Querying SMS_TaskSequencePackage by PackageID returns a row only
                            // when the deployed package is a task sequence, which is how other
                            // package kinds drop out.
                            string packageQuery = "SELECT * from SMS_TaskSequencePackage WHERE PackageID = '" + EscapeWql(advertisement["PackageID"].StringValue) + "'";
                            IResultObject packages = connection.WqlConnection.QueryProcessor.ExecuteQuery(packageQuery);
                            foreach (IResultObject package in packages)
                            {
                                count++;
                            }
                        }
                        // A collection whose deployment query returned rows but none for a task
                        // sequence package is removed the same way as one with no deployments at
                        // all.
                        if (count == 0)
                        {
                            Logging.AddNew(LogType.OSD, "No mandatory deployments found for ID: '" + collectionID + "'.", LogLevel.Debug);
                            removedRows.Add(i);
                        }
                        else
                        {
                            Logging.AddNew(LogType.OSD, count + " mandatory deployments found for ID: '" + collectionID + "'.", LogLevel.Debug);
                        }
                    }
                    else
                    {
                        // A null query result is treated exactly like zero task sequence
                        // deployments.
                        Logging.AddNew(LogType.OSD, "No mandatory deployments found for ID: '" + collectionID + "'.", LogLevel.Debug);
                        removedRows.Add(i);
                    }
                }

                foreach (int rowIndex in removedRows)
                {
                    deployments.Rows[rowIndex].Delete();
                }
                // AcceptChanges commits the row deletions, so the table is returned without the
                // rows marked above.
                deployments.AcceptChanges();

                return deployments;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.OSD, "Error in Deployment.GetMandatoryDeployments. Error: " + ex.Message, LogLevel.Error);
                // The table is returned in whatever state it had reached, or null if it was never
                // assigned, so some row deletions may not have been applied.
                return deployments;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Maps PackageID to task sequence name for the package behind one deployment. A deployment
        /// of a package that is not a task sequence, or an unknown ID, gives an empty dictionary.
        /// Errors are logged under TaskSequence and rethrown wrapped.
        /// </summary>
        public Dictionary<string, string> GetTaskSequenceByDeploymentID(string deploymentID)
        {
            Dictionary<string, string> taskSequences = new Dictionary<string, string>();
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = string.Empty;
                query = "SELECT PackageID from SMS_Advertisement WHERE AdvertisementID = '" + EscapeWql(deploymentID) + "'";
                IResultObject advertisements = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (advertisements != null)
                {
                    foreach (IResultObject advertisement in advertisements)
                    {
                        // The task sequence table is queried with the PackageID of each
                        // advertisement row, so only task sequence packages contribute entries.
                        string packageQuery = "SELECT * from SMS_TaskSequencePackage WHERE PackageID = '" + EscapeWql(advertisement["PackageID"].StringValue) + "'";
                        IResultObject packages = connection.WqlConnection.QueryProcessor.ExecuteQuery(packageQuery);
                        foreach (IResultObject package in packages)
                        {
                            string key = package["PackageID"].StringValue;
                            string value = package["Name"].StringValue;
                            taskSequences.Add(key, value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequenceName. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }

            // The return sits after the finally block, so the connection is already disposed when
            // the dictionary is handed back.
            return taskSequences;
        }

        /// <summary>
        /// Gets the deployments of a collection for a package type that apply to a resource
        /// </summary>
        /// <param name="resourceID">Resource ID</param>
        /// <param name="collectionID">Current collection ID</param>
        /// <param name="packageType">Type of package</param>
        /// <returns>IDs of the deployments found</returns>
        public IList<string> GetResourceDeployments(string resourceID, string collectionID, int packageType)
        {
            // Same intersection as the two-argument overload, but the collection's deployments are
            // first filtered by package type, and only those whose type equals packageType become
            // candidates for the resource match. On an exception the IDs matched so far are
            // returned.
            List<string> deploymentFound = new List<string>();
            List<string> managerDeployments = new List<string>();
            Dictionary<string, string> collectionDeploymentAndName = new Dictionary<string, string>();

            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                string query = "SELECT AdvertisementID, AdvertisementName, PackageID from SMS_Advertisement WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                IResultObject advertisements = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);
                if (advertisements != null)
                {
                    foreach (IResultObject advertisement in advertisements)
                    {
                        // Query.GetPackageType is called once per deployment with its PackageID,
                        // so a collection with many deployments causes one lookup for each.
                        int pkgType = GarneRel.ConfigMgr.Query.GetPackageType(advertisement["PackageID"].StringValue);
                        if (pkgType == packageType)
                        {
                            managerDeployments.Add(advertisement["AdvertisementID"].StringValue);
                            collectionDeploymentAndName.Add(advertisement["AdvertisementID"].StringValue, advertisement["AdvertisementName"].StringValue);
                        }
                    }
                }

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("ResourceID", resourceID);
                IResultObject deploymentResults = connection.WqlConnection.ExecuteMethod("SMS_Advertisement", "GetAdvertisements", parameters);
                if (deploymentResults != null)
                {
                    foreach (IResultObject deployment in deploymentResults)
                    {
                        Dictionary<string, string> properties = new Dictionary<string, string>(deployment.PropertyList);
                        foreach (KeyValuePair<string, string> pair in properties)
                        {
                            string arrayitems = pair.Value;
                            char[] delimiter = new char[] { ',', ';' };
                            string[] split = arrayitems.Split(delimiter);
                            foreach (string s in split)
                            {
                                string val = s.Replace("{", string.Empty).Replace("}", string.Empty);
                                if (managerDeployments.Contains(val))
                                    deploymentFound.Add(val);
                            }
                        }
                    }
                }

                // Same splitting and brace stripping as the two-argument overload, so this list
                // can also contain duplicates.
                return deploymentFound;
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.GetCollectionDeployments. Error: " + ex.Message, LogLevel.Error);
                return deploymentFound;
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// True as soon as one of the resource's deployments of the given package type in the
        /// collection has OfferType 2. Each candidate is checked with its own connection through
        /// ExistsAvailableDeployment. GetResourceDeployments catches its own errors, so a failure
        /// there arrives here as an empty or partial list rather than an exception.
        /// </summary>
        public bool ExistsAvailableAssignmentInLinkedCollection(string resourceID, string collectionID, int packageType)
        {
            bool status = false;
            try
            {
                IList<string> deployments = GetResourceDeployments(resourceID, collectionID, packageType);
                foreach (string deployment in deployments)
                {
                    Logging.AddNew(LogType.Distribution, "Checking if deployment '" + deployment + "' has an available assignment.", LogLevel.Debug);
                    // ExistsAvailableDeployment reports false on an SmsException, so a failed
                    // lookup moves on to the next candidate instead of stopping the loop.
                    if (ExistsAvailableDeployment(deployment))
                    {
                        Logging.AddNew(LogType.Distribution, "'" + deployment + "' has an available assignment.", LogLevel.Debug);
                        status = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsAvailableAssignmentInLinkedCollection. Error: " + ex.Message, LogLevel.Error);
                // Any exception that does reach this catch reports false, the same value as
                // finding no available deployment.
                return false;
            }
            return status;
        }

        /// <summary>
        /// Required counterpart of the check above: true as soon as one candidate deployment has
        /// OfferType 0, using ExistsRequiredAssignment, which opens its own connection for each
        /// candidate.
        /// </summary>
        public bool ExistsRequiredAssignmentInLinkedCollection(string resourceID, string collectionID, int packageType)
        {
            bool status = false;
            try
            {
                IList<string> deployments = GetResourceDeployments(resourceID, collectionID, packageType);
                foreach (string deployment in deployments)
                {
                    Logging.AddNew(LogType.Distribution, "Checking if deployment '" + deployment + "' has a mandatory assignment.", LogLevel.Debug);
                    // The loop stops at the first required deployment, so later candidates are
                    // neither queried nor logged.
                    if (ExistsRequiredAssignment(deployment))
                    {
                        Logging.AddNew(LogType.Distribution, "'" + deployment + "' has a mandatory assignment.", LogLevel.Debug);
                        status = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsMandatoryAssignmentInLinkedCollection. Error: " + ex.Message, LogLevel.Error);
                return false;
            }
            return status;
        }

        /// <summary>
        /// Appends one non-recurring schedule with a fixed start time to the advertisement's
        /// AssignedSchedule array and enables assigned schedules. Earlier schedules are kept, so
        /// each call adds another entry. Only SmsException is caught, logged and rethrown wrapped;
        /// other exceptions propagate directly.
        /// </summary>
        public void RequiredAssignment(string DeploymentID)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");
                // The existing array is read first so the new schedule is appended to it rather
                // than replacing it.
                List<IResultObject> schedules = advertisement.GetArrayItems("AssignedSchedule");

                // CreateEmbeddedObjectInstance makes an SMS_ST_NonRecurring object that lives only
                // inside the advertisement; it is stored when the array is set and Put runs.
                IResultObject schedule = connection.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_NonRecurring");
                // The start time is a literal string in the same fixed-microsecond,
                // asterisk-offset form used elsewhere in this class, independent of the current
                // time.
                schedule["StartTime"].StringValue = "20100101000000.000000+***";
                schedules.Add(schedule);

                // The whole list, old entries plus the new one, is written back; Put then stores
                // the advertisement with schedules enabled.
                advertisement.SetArrayItems("AssignedSchedule", schedules);
                advertisement["AssignedScheduleEnabled"].BooleanValue = true;
                advertisement.Put();
            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.MandatoryAssignment. Error: " + smsEx.Message, LogLevel.Error);
                // The wrapped exception carries only the message text; CreateDeployment and
                // CreateVirtualAdvertisement catch it and return an empty string.
                throw new Exception("Failed to execute query. Error: " + smsEx.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Same append as the parameterless overload, but the start time comes from mandatoryAfter.
        /// </summary>
        public void RequiredAssignment(string DeploymentID, DateTime mandatoryAfter)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");
                List<IResultObject> schedules = advertisement.GetArrayItems("AssignedSchedule");

                IResultObject schedule = connection.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_NonRecurring");
                // mandatoryAfter is formatted as given and its DateTimeKind is ignored, so a UTC
                // value and a local value with the same clock reading produce the same string.
                schedule["StartTime"].StringValue = mandatoryAfter.ToString("yyyyMMddHHmmss") + ".000000+***";
                schedules.Add(schedule);

                advertisement.SetArrayItems("AssignedSchedule", schedules);
                advertisement["AssignedScheduleEnabled"].BooleanValue = true;
                advertisement.Put();
            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.MandatoryAssignment. Error: " + smsEx.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + smsEx.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Reads OfferType of one advertisement through its object path and returns true only for
        /// 0. An SmsException logs and returns false; other exceptions propagate to the caller.
        /// </summary>
        public bool ExistsRequiredAssignment(string DeploymentID)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");

                int deploymentType = advertisement["OfferType"].IntegerValue;

                // Any OfferType other than 0, including 2, gives false.
                return (deploymentType == 0) ? true : false; //Offer types - OfferType, Required = 0, Available = 2

            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsMandatoryAssignment. Error: " + smsEx.Message, LogLevel.Error);
                // A failed lookup is reported as false, the same as an advertisement that is not
                // required.
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Available counterpart of ExistsRequiredAssignment: true only when OfferType is 2, false
        /// for any other value or on an SmsException.
        /// </summary>
        public bool ExistsAvailableDeployment(string DeploymentID)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");

                int deploymentType = advertisement["OfferType"].IntegerValue;

                // Any OfferType other than 2, including 0, gives false.
                return (deploymentType == 2) ? true : false; //Offer types - OfferType, Required = 0, Available = 2

            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.ExistsAvailableDeployment. Error: " + smsEx.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Replaces every existing assigned schedule with a single non-recurring one starting now
        /// and enables assigned schedules. Any exception is logged and rethrown wrapped.
        /// </summary>
        public void DeleteOldAssignment(string DeploymentID)
        {
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                IResultObject advertisement = connection.WqlConnection.GetInstance("SMS_Advertisement.AdvertisementID='" + EscapeWql(DeploymentID) + "'");
                List<IResultObject> schedules = advertisement.GetArrayItems("AssignedSchedule");
                // Emptying the list from the back keeps each index valid while items are removed;
                // the result is the same as clearing the list.
                for (int i = schedules.Count - 1; i >= 0; i--)
                {
                    schedules.RemoveAt(i);
                }

                // The new schedule becomes the only entry, so after Put the advertisement carries
                // exactly one assigned schedule.
                IResultObject schedule = connection.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_NonRecurring");
                // DateTime.Now gives the local clock time, which is formatted without conversion
                // to UTC.
                schedule["StartTime"].StringValue = DateTime.Now.ToString("yyyyMMddHHmmss") + ".000000+***";
                schedules.Add(schedule);

                advertisement.SetArrayItems("AssignedSchedule", schedules);
                advertisement["AssignedScheduleEnabled"].BooleanValue = true;
                advertisement.Put();
            }
            catch (Exception ex)
            {
                Logging.AddNew(CurrentLogging, "Error in Deployment.DeleteOldAssignment. Error: " + ex.Message, LogLevel.Error);
                // The original exception type is lost; only its message survives in the new
                // Exception.
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Wait for an advertisement / deployment to be processed by the advertisement manager component of Configuration Manager.
        /// </summary>
        /// <remarks>
        /// Enables a queueing operation to wait until the configuration manager polling cycle has seen the new deployment or program, or will throw an error.
        /// <param name="isApplication">When True this is an application deployment, if false, this is an advertisement.</param>
        /// Note: This could take up to 3 or 4 minutes to process when the ConfigMgr database is enabled and WMI requests to the CAS server are issued.
        /// </remarks>
        /// <param name="deploymentId">The ID of the deployment to wait for.</param>
        /// <param name="monitorAfter">The deployment must be after this time. This is the later of the deployment startime and queuedon time</param>
        /// <param name="timeOutSeconds">Seconds after monitorAfter to stop waiting.</param>
        /// <returns>True if the deployment was processed, else false</returns>
        public bool WaitForDeploymentAssignment(string deploymentId, DateTimeOffset monitorAfter, int timeOutSeconds, bool isApplication)
        {
            // Polls status messages until one newer than the deployment's creation or present time
            // appears, or until the deadline passes. Returns true on the first row with a positive
            // RecordID, and false on timeout or any exception. monitorAfter sets only the
            // deadline; the time filter for the status query comes from the lookup below.
            Connection connection = new Connection(this.servername);
            try
            {
                connection.Connect();

                // Fallback used when the lookup below returns no row, for example for an unknown
                // ID; the status query then only accepts messages newer than the call itself.
                DateTime monitorDateTime = DateTime.UtcNow;

                // First retrieve the creationtime for the assignment.
                string timeQuery;
                if (isApplication)
                {
                    long assignmentId;
                    // TryParse's result is not checked, so a non-numeric ID leaves assignmentId at
                    // 0 and the query looks for AssignmentID 0.
                    long.TryParse(deploymentId, out assignmentId);
                    timeQuery = string.Format("select CreationTime from SMS_ApplicationAssignment where AssignmentID = {0}", assignmentId);
                    IResultObject times = connection.WqlConnection.QueryProcessor.ExecuteQuery(timeQuery);

                    if (times != null)
                    {
                        foreach (IResultObject time in times)
                        {
                            monitorDateTime = time["CreationTime"].DateTimeValue;
                        }
                    }
                }
                else
                {
                    // Advertisements are timed from PresentTime rather than from a creation time.
                    timeQuery = string.Format("select PresentTime from SMS_Advertisement where AdvertisementID = '{0}'", EscapeWql(deploymentId));
                    IResultObject times = connection.WqlConnection.QueryProcessor.ExecuteQuery(timeQuery);

                    if (times != null)
                    {
                        // When several rows are returned, the last one sets the time used in the
                        // filter.
                        foreach (IResultObject time in times)
                        {
                            monitorDateTime = time["PresentTime"].DateTimeValue;
                        }
                    }
                }

                // Build the WMI to ConfigMgr status query date for the later of queuedon or starttime.
                string monitorAfterString = monitorDateTime.ToUniversalTime().ToString("yyyyMMddHHmmss") + ".000000+***";

                // Monitor either application manager or advertisement manager used to create the deployment.
                string processedQuery = isApplication ?
                    string.Format("select * from SMS_StatusMessage where Component = 'SMS_OBJECT_REPLICATION_MANAGER' AND MessageID = 5800 AND Time > '{0}'", monitorAfterString) :
                    string.Format("select * from SMS_StatusMessage where Component = 'SMS_OFFER_MANAGER' AND MessageID = 3900 AND Time > '{0}'", monitorAfterString);

                // Wait for the query to return a value.
                do
                {
                    // Retrieve status messages.
                    IResultObject queryResults = connection.WqlConnection.QueryProcessor.ExecuteQuery(processedQuery);

                    // The do loop always runs the query at least once, even when the deadline,
                    // monitorAfter in UTC plus timeOutSeconds, has already passed, and repeats it
                    // with no pause in between. Example: monitorAfter at 10:00:00 UTC with 300
                    // seconds keeps querying until 10:05:00 UTC, measured from monitorAfter and
                    // not from the call.
                    if (queryResults != null)
                    {
                        foreach (IResultObject result in queryResults)
                        {
                            // Only a positive RecordID counts; the first such row ends the wait
                            // with true, and rows with RecordID 0 or less are skipped.
                            if (result["RecordID"].LongValue > 0)
                            {
                                Logging.AddNew(CurrentLogging, (isApplication ? "SMS_OBJECT_REPLICATION_MANAGER" : "SMS_OFFER_MANAGER") + " component has processed the deployment.", LogLevel.Information);
                                return true;
                            }
                        }
                    }
                }
                while (DateTimeOffset.UtcNow < monitorAfter.ToUniversalTime().AddSeconds(timeOutSeconds));

                // Configuration Manager has not yet picked up the new deployment and processed it.
                Logging.AddNew(CurrentLogging, string.Format("Timed out waiting for deployment ({0}) to be processed. UTC time is now {1}, timeout after {2}. Deployment creationtime UTC is {3}.", deploymentId, DateTimeOffset.UtcNow, timeOutSeconds, monitorAfter.ToUniversalTime()), LogLevel.Error);

                return false;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed connect or query, reports false, the same value
                // as a timeout; only the log entry tells them apart.
                Logging.AddNew(CurrentLogging, "Error in Deployment.WaitForDeploymentAssignment. Error: " + ex.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
