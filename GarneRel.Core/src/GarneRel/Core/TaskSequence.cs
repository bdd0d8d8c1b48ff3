/*
 * Creates, extends, reads and deletes Configuration Manager task sequence packages through the SMS
 * provider, and keeps a matching record for each created package in the portal database. Creating
 * a package starts with an SQL lookup by name against vSMS_TaskSequencePackage; only when nothing
 * is found is an empty sequence saved with SetSequence, after which the package may be moved into
 * a console folder. The public step methods turn a settings object into an embedded
 * SMS_TaskSequence_* object, attach optional variable conditions, and hand it to
 * AddTaskSequenceStep, which reads the whole sequence, puts the step under a group found by name
 * or at the root, and writes the sequence back. CreateOSDTaskSequencePackage drives these calls in
 * a fixed order from a template and uses a fresh TaskSequence for each step, because the steps
 * list an instance collects during lookups only grows. The read methods return the root-level
 * steps either as a DataTable or as portal step objects.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using GarneRel.Core.DAL;
using System.DirectoryServices.AccountManagement;
using System.Linq.Dynamic;


namespace GarneRel.Core
{
    /// <summary>
    /// An instance works on one package ID at a time, held in _ID, and also carries the logging
    /// user and the optional security scope list used by the create flows. Reusing one instance for
    /// several step additions keeps old entries in its steps cache, because every read of the
    /// sequence appends to that cache and nothing empties it. That is why the OSD builder below
    /// creates a new instance before each step.
    /// </summary>
    public class TaskSequence
    {
        #region Global Constants...
        #endregion

        #region Local variables...
        /// <summary>
        /// Helper objects used for folder moves, deployment and collection deletion.
        /// </summary>
        private Folder         folder      = new Folder();
        /// <summary>
        /// In this class it is used only by DeleteTaskSequence, which removes each deployment of
        /// the package by its offer ID before the package itself is deleted.
        /// </summary>
        private Deployment     advertisement = new Deployment(LogType.TaskSequence);
        /// <summary>
        /// Used by DeleteTaskSequence to remove collections named after a deployment, and by
        /// CreateCollection to create a collection when no console folder of that name exists.
        /// </summary>
        private Collection     collection  = new Collection();
        private Program        program     = new Program();
        private Log log = new Log();
        
        /// <summary>
        /// Empty until a create method, Save or the ID constructor sets it. The create methods
        /// overwrite it with either the found or the new package ID, and DeleteTaskSequence removes
        /// nothing while it is still empty.
        /// </summary>
        private string _ID = "";
        /// <summary>
        /// Read by Save, which puts the configured prefix in front of it, and by
        /// CreateSoftwareTaskSequencePackage through CreateBasicTaskSequencePackage. It can only be
        /// set through the constructors or the write-only Name property.
        /// </summary>
        private string _Name = "";
        /// <summary>
        /// Becomes the package description in Save and in the software flow, and the software flow
        /// also stores it with the portal record. The OSD flow takes its description from the
        /// template instead.
        /// </summary>
        private string _Description = "";
        /// <summary>
        /// Becomes the package category and the portal record's TaskSequenceCategory in the
        /// software flow; the OSD flow ignores it and uses the fixed category "OSD Task Sequences".
        /// </summary>
        private string _Category = "";
        /// <summary>
        /// Optional boot image used by Save and CreateBasicTaskSequencePackage. When it is empty,
        /// the new package gets no BootImageID at all. CreateTaskSequencePackage ignores this field
        /// and reads the boot image from the template it is given.
        /// </summary>
        private string _BootImageID = string.Empty;

        /// <summary>
        /// Name of the acting user. It is passed to most log entries and stored as LogUser and
        /// Owner on the portal records, so callers set it before calling the create or delete
        /// methods. Entries logged before it is set carry an empty user.
        /// </summary>
        public string logUser = "";

        /// <summary>
        /// Filled by GetAllTaskSequenceSteps and never cleared during the instance's life.
        /// </summary>
        private List<Step> steps = new List<Step>();
        private string groupName = string.Empty;

        #endregion

        #region Public Properties...

        /// <summary>
        /// Read-only view of _ID. Save returns nothing, so after Save this property is how a caller
        /// learns the ID of the new or existing package.
        /// </summary>
        public string ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// Write-only; the value is read back only by Save and by the software flow, which both use
        /// _Name as the package name.
        /// </summary>
        public string Name
        {
            set { _Name = value; }
        }

        /// <summary>
        /// Write-only like Name and Category; the value takes effect on the next Save or
        /// CreateSoftwareTaskSequencePackage call, not on packages created earlier.
        /// </summary>
        public string Description
        {
            set { _Description = value; }
        }

        /// <summary>
        /// Used as the package category by Save and CreateSoftwareTaskSequencePackage, but not by
        /// CreateOSDTaskSequencePackage, which always passes its own fixed category.
        /// </summary>
        public string Category 
        {
            set { _Category = value; }
        }
        
        /// <summary>
        /// Sets the boot image read by Save and CreateBasicTaskSequencePackage.
        /// CreateTaskSequencePackage does not look at it, because it reads BootImageID from the
        /// template object.
        /// </summary>
        public string BootImageID
        {
            set { _BootImageID = value; }
        }

        /// <summary>
        /// Template read by CreateOSDTaskSequencePackage; when null, nothing is created.
        /// </summary>
        public DAL.TaskSequenceTemplateItem TaskSequenceTemplateProperties;

        /// <summary>
        /// Portal view of one root-level step. GetTaskSequence fills it with Step numbered from 1,
        /// and AddTaskSequenceSoftwareItem reads a list of them back to rebuild the root list,
        /// matching existing steps by Name and using Deployment as the program name of package
        /// steps.
        /// </summary>
        [Serializable]
        public class PortalTSStepProperties
        {
            /// <summary>
            /// Position among the root steps, starting at 1; steps inside groups are never
            /// numbered.
            /// </summary>
            public int Step { get; set; }
            public string ObjectClass {get; set;}
            public string Name { get; set; }
            public DAL.SoftwareItem SoftwareItem { get; set; }
            /// <summary>
            /// Program name of an install-package step, trimmed when read. Application steps get an
            /// empty string, and other classes leave it null.
            /// </summary>
            public string Deployment { get; set; }
            /// <summary>
            /// Class name with the SMS_TaskSequence_ prefix and every "Action" removed, produced by
            /// GetFriendlyTypeName.
            /// </summary>
            public string friendlyTypeName { get; set; }
        }

        /// <summary>
        /// One entry of the flattened step tree built by GetAllTaskSequenceSteps. Group membership
        /// is kept through ParentStep and ParentUniqueIdentifier, and ResultObject points at the
        /// provider object itself, so AddTaskSequenceStep can change a group's children in place
        /// and have the change carried into the saved sequence.
        /// </summary>
        [Serializable]
        public class Step
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string ParentGroupName { get; set; }
            public string ObjectClass { get; set; }
            /// <summary>
            /// Set on a parent entry when at least one child was linked to it during the walk;
            /// entries whose parent could not be found leave their parent's flag untouched.
            /// </summary>
            public bool HasSubSteps { get; set; }
            /// <summary>
            /// The field: target puts NonSerialized on the property's backing field, so the
            /// provider object is left out when a Step is serialized and is null after the Step is
            /// deserialized.
            /// </summary>
            [field: NonSerialized]
            public IResultObject ResultObject { get; set; }
            /// <summary>
            /// Reference to the parent entry in the same flattened list. AddTaskSequenceStep uses
            /// its UniqueIdentifier to find the parent group again and rewrite that parent's
            /// children.
            /// </summary>
            public Step ParentStep { get; set; }
            /// <summary>
            /// Copied from the provider object's UniqueIdentifier. It keeps root entries from being
            /// recorded twice and is the key used to find a parent entry.
            /// </summary>
            public Guid UniqueIdentifier { get; set; }
            public Guid ParentUniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Input item for CreateSoftwareTaskSequencePackage; the software item decides whether an
        /// application or a package step is built.
        /// </summary>
        public class TSSoftwareItem
        {
            public DAL.SoftwareItem Software { get; set; }
            /// <summary>
            /// Program name written as ProgramName for package items; it is not read for
            /// application items.
            /// </summary>
            public string Action { get; set; }
        }

        /// <summary>
        /// Items for CreateSoftwareTaskSequencePackage, added as root steps in list order. When the
        /// field is null that method does nothing at all and logs nothing.
        /// </summary>
        public List<TSSoftwareItem> TaskSequenceSoftware;
        /// <summary>
        /// Optional scope names. After the steps are added, both create flows hand a non-empty list
        /// to SecurityScope.ApplySecurityScopes for the package; a null or empty list skips that
        /// call.
        /// </summary>
        public List<string> ConfigMgrSecurityScopeList;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public TaskSequence()
        {
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        public TaskSequence(string name, string description, string category)
        {
            _Name = name;
            _Description = description;
            _Category = category;
        }

        /// <summary>
        /// The boot image passed here is used by Save and CreateBasicTaskSequencePackage. The other
        /// constructors leave _BootImageID empty, so packages they create have no BootImageID
        /// unless the BootImageID setter is used first.
        /// </summary>
        public TaskSequence(string name, string description, string category, string bootImageID)
        {
            _Name = name;
            _Description = description;
            _Category = category;
            _BootImageID = bootImageID;
        }

        /// <summary>
        /// Binds the instance to an existing package, for example before DeleteTaskSequence, which
        /// acts only on _ID and removes nothing without it.
        /// </summary>
        public TaskSequence(string taskSequenceID)
        {
            _ID = taskSequenceID;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the flattened step tree, or an empty list if a non-SMS error was logged. SMS
        /// errors are rethrown.
        /// </summary>
        public IList<Step> GetTaskSequencePackageSteps(string TaskSequencePackageID)
        {
            // Starts empty so that the general catch below still returns a list instead of null.
            List<Step> tsSteps = new List<Step>();
            // Each call opens its own connection; the finally block disposes it on every path,
            // including the rethrow.
            Connection dalconn = new Connection();

            try 
            {
                // Must run before any WqlConnection use below.
                dalconn.Connect();

                //Get the TaskSequencePackageObject
                IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + TaskSequencePackageID + "'");
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // GetSequence needs the package instance to return its step tree.
                parameters.Add("TaskSequencePackage", packageObject);

                // GetSequence is called on the class name with the package passed as a parameter;
                // the returned object wraps the sequence under the name "TaskSequence".
                IResultObject getSequence = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);

                // The sequence object holds only the root steps in its Steps array; nested steps
                // live inside the Steps array of their group objects.
                IResultObject ts = getSequence.GetSingleItem("TaskSequence");
                
                // Only when a package instance came back are the steps read; otherwise tsSteps
                // stays the empty list.
                if (packageObject != null)
                {
                    //Go get all steps or packages
                    List<IResultObject> rootTaskSequenceSteps = ts.GetArrayItems("Steps");
                    // The returned list is the instance's steps field itself, so repeated calls on
                    // one instance also return entries from earlier reads, and any change the
                    // caller makes to it affects later lookups on this instance.
                    tsSteps = GetAllTaskSequenceSteps(rootTaskSequenceSteps);
                }
            }
            catch (SmsException se)
            {
                // Details carries the provider's extra error text. It is logged here but is not
                // carried into the exception thrown next.
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequencePackageSteps. Error: " + se.Details, LogLevel.Error);
                // The new exception keeps only the message; the original stack and the Details
                // text are not passed on to the caller.
                throw new SmsException(se.Message);
            }
            catch (Exception e)
            {
                // Other failures are logged and swallowed. The method then returns tsSteps as it
                // stands: empty if the failure came before the walk, or the filled list if it came
                // after.
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequencePackageSteps. Error: " + e.Message, LogLevel.Error);
            }
            finally
            {
                dalconn.Dispose();
            }

            return tsSteps;
        }      

        /// <summary>
        /// Creates an empty sequence package unless one with the same name already exists, and
        /// returns its ID. Errors are logged and not rethrown, so the caller gets an empty or stale
        /// ID on failure.
        /// </summary>
        public string CreateTaskSequencePackage(DAL.TaskSequenceTemplateItem tsProperties, string category)
        {
            // Created before the name check, but connected only when a new package actually has to
            // be made; the finally block disposes it either way.
            Connection dalconn = new Connection();

            try
            {
                // Lookup by exact name; an empty result means no package exists.
                _ID = GetTaskSequenceID(tsProperties.TaskSequenceName);
                // Example: a template whose name already exists yields that package's ID here, so
                // nothing is created and the same ID is returned unchanged at the end.
                if (String.IsNullOrEmpty(_ID))
                {
                    Logging.AddNew(LogType.TaskSequence, "**************** Creating Task Sequence Package ****************", LogLevel.Information, logUser);

                    // The provider is contacted only from here on; the name lookup above runs over
                    // SQL and does not need this connection.
                    dalconn.Connect();

                    // Holds the two inputs of SetSequence, the sequence object and the package
                    // object.
                    Dictionary<string, Object> parameters = new Dictionary<string, Object>();
                    //Create TaskSequence instance object
                    IResultObject newTaskSequence = dalconn.WqlConnection.CreateInstance("SMS_TaskSequence");

                    //Create TaskSequencePackage instance object
                    IResultObject newTaskSequencePackage = dalconn.WqlConnection.CreateInstance("SMS_TaskSequencePackage");
                    // Marks the new package as a task sequence package through the
                    // Package.TASK_SEQUENCE_PACKAGE constant. Save does not set this property.
                    newTaskSequencePackage["PackageType"].LongValue = Package.TASK_SEQUENCE_PACKAGE;
                    // This is the same name searched above, so a second call with the same
                    // template finds this package and creates nothing.
                    newTaskSequencePackage["Name"].StringValue = tsProperties.TaskSequenceName;
                    newTaskSequencePackage["Description"].StringValue = tsProperties.TaskSequenceDescription;
                    // The category comes from the parameter, not from the template;
                    // CreateOSDTaskSequencePackage always passes "OSD Task Sequences".
                    newTaskSequencePackage["Category"].StringValue = category;
                    // An empty or null template boot image leaves BootImageID unwritten, so the
                    // package is saved without one.
                    if (!String.IsNullOrEmpty(tsProperties.BootImageID))
                        newTaskSequencePackage["BootImageID"].StringValue = tsProperties.BootImageID;

                    // SetSequence stores the sequence and package together; an empty
                    // SMS_TaskSequence gives a package with no steps.
                    parameters.Add("TaskSequence", newTaskSequence);
                    parameters.Add("TaskSequencePackage", newTaskSequencePackage);

                    //Save TS Package
                    IResultObject setSequenceMethod = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);

                    //Save the package ID before it is gone
                    newTaskSequencePackage = dalconn.WqlConnection.GetInstance(setSequenceMethod["SavedTaskSequencePackagePath"].StringValue);
                    // SetSequence returns only the saved package's path; reading that instance
                    // back is how the server-assigned PackageID is obtained. The folder move that
                    // follows runs only when Settings.TSRootFolderID is positive, and it moves the
                    // package from folder 0 into that folder.
                    _ID = newTaskSequencePackage["PackageID"].StringValue;

                    //Move the package into the Portal folder
                    if (Settings.TSRootFolderID > 0)
                        folder.MoveConsoleFolderItem(this._ID, Folder.SMS_TASKSEQUENCEPACKAGE, 0, Settings.TSRootFolderID);

                    Logging.AddNew(LogType.TaskSequence, "TaskSequence successfully created", LogLevel.Information, logUser);
                }
                else
                {
                    // Here _ID holds the existing package's ID and is returned exactly as a new
                    // one would be. Callers that need to know which case happened must look the
                    // name up themselves first, as CreateOSDTaskSequencePackage does.
                    Logging.AddNew(LogType.TaskSequence, "TaskSequence already exits", LogLevel.Warning, logUser);
                }

            }
            catch (SmsException e)
            {
                // SMS errors add the provider's Details text to the log entry. Nothing is
                // rethrown, so the caller only sees the returned ID.
                Logging.AddNew(LogType.TaskSequence, e.Message + " " + e.Details, LogLevel.Error, logUser); 
            }
            catch (Exception e)
            {
                // A failing name lookup also lands here, since GetTaskSequenceID rethrows. _ID
                // then keeps whatever value it had before the call.
                Logging.AddNew(LogType.TaskSequence, e.Message, LogLevel.Error, logUser);
            }
            finally
            {
                dalconn.Dispose();
            }

            // Empty if creation failed before an ID was read on a fresh instance, the new ID after
            // success, or the existing ID when the name was already taken.
            return _ID;
        }

        /// <summary>
        /// Builds a full deployment sequence from TaskSequenceTemplateProperties. Steps are added
        /// only when no package with the template name existed before the call. Order: optional
        /// capture group with its steps; the Install Operating System group with restart, BIOS and
        /// UEFI partition steps, optional BitLocker pre-provisioning, image, Windows, network and
        /// driver steps; then the Setup Operating System group with client setup, optional
        /// BitLocker, updates, applications, packages and optional restore group. The portal record
        /// is written and scopes are applied last. Errors are logged, not thrown.
        /// </summary>
        public void CreateOSDTaskSequencePackage()
        {
            // Stays empty unless CreateTaskSequencePackage returns an ID.
            string TaskSequenceID = string.Empty;

            // The template is a public field and must be assigned before the call; without it only
            // an error line is logged.
            if (TaskSequenceTemplateProperties != null)
            {
                DAL.TaskSequenceTemplateItem myTS = TaskSequenceTemplateProperties;

                // Returns empty when creation failed, because errors are logged there and not
                // rethrown.
                string existingID = string.Empty;
                // Read before creation so that the steps below only go into a package this call
                // created. A failed lookup is swallowed and counts as "did not exist".
                try { existingID = GetTaskSequenceID(myTS.TaskSequenceName); } catch (Exception) { }
                // For an existing name this returns that package's ID; the existingID test below
                // then skips all steps and the portal registration.
                TaskSequenceID = CreateTaskSequencePackage(myTS, "OSD Task Sequences");

                ///
                /// Only add steps if the TaskSequencePackage is created
                /// 
                if (TaskSequenceID != string.Empty && String.IsNullOrEmpty(existingID))
                {
                    // Reached only when both tests hold: an ID came back and none existed before.
                    // Example: existingID "" and a returned ID means steps are added; a non-empty
                    // existingID means nothing more happens, not even registration.
                    Logging.AddNew(LogType.TaskSequence, "Base Task Sequence Package '" + myTS.TaskSequenceName + "' with PackageID " + TaskSequenceID + " was created, now adding steps.", LogLevel.Information, logUser);

                    // Any exception inside stops the remaining steps and also the portal
                    // registration. Steps already saved by earlier calls stay in the package,
                    // because each one was written to the server on its own.
                    try
                    {
                        // Each step uses a new instance so that the step list read inside
                        // AddTaskSequenceStep reflects only the current server state.
                        TaskSequence ts = new TaskSequence();
                        #region OSD Task Sequence Steps
                        // The same flag later adds the restore group near the end, so capture and
                        // restore steps come as a pair or not at all.
                        if (myTS.CaptureUSMT)
                        {
                            //1.a - Group: Capture Files and Settings
                            //This only exists for Simple backups now
                            ts = new TaskSequence();
                            // Root group holding the capture steps. Its settings go to
                            // AddTaskSequenceGroup, which writes them onto an
                            // SMS_TaskSequence_Group object.
                            GroupSettings group_CaptureFilesAndSettings = new GroupSettings();
                            group_CaptureFilesAndSettings.Name = "Capture Files and Settings";
                            group_CaptureFilesAndSettings.ContinueOnError = false;
                            group_CaptureFilesAndSettings.Description = "Actions to capture files and settings in the original operating system";
                            group_CaptureFilesAndSettings.Enabled = true;
                            // The capture group runs only in the full OS, not in Windows PE.
                            group_CaptureFilesAndSettings.ContitionItems = new List<IResultObject>(new IResultObject[] { ts.AddTSVariableCondition("_SMSTSInWinPE", ConditionOperator.equals, "false") });
                            // An empty parent name puts the group at the root. Because it is added
                            // first, it comes before "Install Operating System".
                            ts.AddTaskSequenceGroup(TaskSequenceID, group_CaptureFilesAndSettings, "");

                            // The Windows, network and user-files steps all go inside the capture
                            // group added just above; that group now exists, so the name match in
                            // AddTaskSequenceStep finds it.
                            if (myTS.CaptureWindowsSettings)
                            {
                                //2.a - Group: Windows Settings
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Capture Windows Settings' step. MigrateComputerName = true, MigrateRegistrationInfo = false, MigrateTimeZone = false.", LogLevel.Debug, logUser);
                                CaptureWindowsSettings group_CaptureWindowsSetting = new CaptureWindowsSettings();
                                group_CaptureWindowsSetting.Name = "Capture Windows Settings";
                                group_CaptureWindowsSetting.ContinueOnError = false;
                                group_CaptureWindowsSetting.Description = "Windows Capture Settings";
                                group_CaptureWindowsSetting.Enabled = true;
                                // These three flags match the debug log line above: only
                                // MigrateComputerName is true, while registration info and time
                                // zone stay false.
                                group_CaptureWindowsSetting.MigrateComputerName = true;
                                group_CaptureWindowsSetting.MigrateRegistrationInfo = false;
                                group_CaptureWindowsSetting.MigrateTimeZone = false;
                                // Stored on the step as the enum name, through ToString in the
                                // writer.
                                group_CaptureWindowsSetting.SupportedEnvironment = SupportedEnvironment.WinPEandFullOS;

                                // The argument's type selects the CaptureWindowsSettings overload,
                                // which writes an SMS_TaskSequence_CaptureWindowsSettingsAction
                                // object.
                                ts.AddTaskSequenceWindowsSettings(TaskSequenceID, group_CaptureWindowsSetting, "Capture Files and Settings");
                            }

                            // Optional like the Windows capture step; both land before the user
                            // files group, in the order of these calls.
                            if (myTS.CaptureNetwork)
                            {
                                //3.a - Group: Network Settings
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Capture Network Settings' step. MigrateAdapterSettings = false, MigrateNetworkMembership = true.", LogLevel.Debug, logUser);
                                CaptureNetworkSettings group_CaptureNetworkSetting = new CaptureNetworkSettings();
                                group_CaptureNetworkSetting.Name = "Capture Network Settings";
                                group_CaptureNetworkSetting.ContinueOnError = false;
                                group_CaptureNetworkSetting.Description = "Network Capture Settings";
                                group_CaptureNetworkSetting.Enabled = true;
                                group_CaptureNetworkSetting.MigrateAdapterSettings = false;
                                // Only MigrateNetworkMembership is true; MigrateAdapterSettings
                                // stays false, as logged above.
                                group_CaptureNetworkSetting.MigrateNetworkMembership = true;
                                group_CaptureNetworkSetting.SupportedEnvironment = SupportedEnvironment.WinPEandFullOS;

                                // The CaptureNetworkSettings overload is chosen by the argument
                                // type; besides the two flags it also writes the Timeout held by
                                // the settings object.
                                ts.AddTaskSequenceNetworkSettings(TaskSequenceID, group_CaptureNetworkSetting, "Capture Files and Settings");
                            }

                            //4.a - Group: Capture User Files and Settings
                            ts = new TaskSequence();
                            // Second-level group. Adding it into "Capture Files and Settings"
                            // makes AddTaskSequenceStep change that root group in place before
                            // saving.
                            GroupSettings group_CaptureUserFilesAndSettings = new GroupSettings();
                            group_CaptureUserFilesAndSettings.Name = "Capture User Files and Settings";
                            group_CaptureUserFilesAndSettings.ContinueOnError = false;
                            group_CaptureUserFilesAndSettings.Description = "Capture User Files and Settings";
                            group_CaptureUserFilesAndSettings.Enabled = true;

                            // Later steps added into this nested group make AddTaskSequenceStep
                            // remove it from its parent and append it again; since it is already
                            // the last child of the capture group at that point, its position does
                            // not change.
                            ts.AddTaskSequenceGroup(TaskSequenceID, group_CaptureUserFilesAndSettings, "Capture Files and Settings");

                            // A value of 1 selects a state migration point with request and
                            // release steps. Any other value stores the state locally through
                            // OSDStateStorePath.
                            if (myTS.CaptureSavePointType == 1)
                            {
                                //5.a - Request user state storage
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Request User State Storage' step. FallbackToNAA = false, RequestType = Capture, SMPRetryCount = 3, SMPRetryTime = 60.", LogLevel.Debug, logUser);
                                RequestStateStoreSettings group_RequestStateStore = new RequestStateStoreSettings();
                                group_RequestStateStore.Name = "Request User State Storage";
                                group_RequestStateStore.ContinueOnError = false;
                                group_RequestStateStore.Description = "Capture or Restore User State";
                                group_RequestStateStore.Enabled = true;
                                group_RequestStateStore.FallbackToNAA = false;
                                // Tells the request step to reserve storage for a capture; the
                                // restore branch later uses StateRequestType.restore with the same
                                // retry values.
                                group_RequestStateStore.RequestType = StateRequestType.capture;
                                // Non-zero values pass straight through; AddTaskSequenceUserState
                                // replaces only zeros, with 3 and 60.
                                group_RequestStateStore.SMPRetryCount = 3;
                                group_RequestStateStore.SMPRetryTime = 60;
                                group_RequestStateStore.SupportedEnvironment = SupportedEnvironment.WinPEandFullOS;

                                // Placed first in the nested user files group, ahead of the
                                // capture step added next.
                                ts.AddTaskSequenceUserState(TaskSequenceID, group_RequestStateStore, "Capture User Files and Settings");
                            }
                            else
                            {
                                //5.a - Set Local State Location (OSDStateStorePath=%_SMSTSUserStatePath%)
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Set Local State Location' step. Variable 'OSDStateStorePath=%_SMSTSUserStatePath%'.", LogLevel.Debug, logUser);
                                SetVariableSettings group_Variable = new SetVariableSettings();
                                group_Variable.Name = "Set Local State Location";
                                // Continues on error so that a failure to set the path does not
                                // stop the capture.
                                group_Variable.ContinueOnError = true;
                                group_Variable.Description = "";
                                group_Variable.Enabled = true;
                                // The value is stored as the literal text shown; nothing in this
                                // method expands the %…% reference.
                                group_Variable.VariableName = "OSDStateStorePath";
                                group_Variable.VariableValue = "%_SMSTSUserStatePath%";

                                // Uses the set-variable action. Like the request step of the other
                                // branch, it lands before the capture step in the same group.
                                ts.AddTaskSequenceVariable(TaskSequenceID, group_Variable, "Capture User Files and Settings");
                            }

                            //6.a - Capture User
                            ts = new TaskSequence();
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Capture User Files and Settings' step. ContinueOnLockedFiles = true, EnableVerboseLogging = false, FileAccess = Normal, Mode = Simple, OfflineUserState = false, SkipEncryptedFiles = false, UsmtPackageID = " + myTS.USMTPackageID + ".", LogLevel.Debug, logUser);
                            CaptureUserStateSettings group_CaptureUserFiles = new CaptureUserStateSettings();
                            // This step has the same name as its group. Later placeholders with
                            // this name still reach the group, because AddTaskSequenceStep only
                            // matches entries whose class is SMS_TaskSequence_Group.
                            group_CaptureUserFiles.Name = "Capture User Files and Settings";
                            // Unlike the request step, ContinueOnError is true here, so a failed
                            // capture does not end the sequence.
                            group_CaptureUserFiles.ContinueOnError = true;
                            group_CaptureUserFiles.Description = "";
                            group_CaptureUserFiles.Enabled = true;
                            // An empty array rather than null, because
                            // AddTaskSequenceCaptureUserFiles writes ConfigFiles without checking
                            // for null.
                            group_CaptureUserFiles.ConfigFiles = new string[0];
                            group_CaptureUserFiles.ContinueOnLockedFiles = true;
                            group_CaptureUserFiles.EnableVerboseLogging = false;
                            group_CaptureUserFiles.FileAccess = UserStateFileAccessType.Normal;
                            // Simple mode with Normal file access, both written as enum names and
                            // matching the debug log above.
                            group_CaptureUserFiles.Mode = UserStateMode.Simple;
                            group_CaptureUserFiles.OfflineUserState = false;
                            group_CaptureUserFiles.SkipEncryptedFiles = false;
                            // Hard links follow the template. The partition steps below are
                            // skipped when _OSDMigrateUseHardlinks is "true", so a hard-link
                            // capture is not wiped by repartitioning.
                            group_CaptureUserFiles.UseHardlinks = myTS.CaptureLinks;
                            // The restore step near the end uses the same package ID from the
                            // template.
                            group_CaptureUserFiles.UsmtPackageID = myTS.USMTPackageID;
                            // FullOS only, while the request and Windows or network capture steps
                            // around it use WinPEandFullOS.
                            group_CaptureUserFiles.SupportedEnvironment = SupportedEnvironment.FullOS;

                            ts.AddTaskSequenceCaptureUserFiles(TaskSequenceID, group_CaptureUserFiles, "Capture User Files and Settings");

                            if (myTS.CaptureSavePointType == 1)
                            {
                                //7.a - Release User State Storage
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Release User State Storage' step.", LogLevel.Debug, logUser);
                                ReleaseStateStoreSettings group_ReleaseStateStorage = new ReleaseStateStoreSettings();
                                group_ReleaseStateStorage.Name = "Release User State Storage";
                                group_ReleaseStateStorage.ContinueOnError = false;
                                group_ReleaseStateStorage.Description = "";
                                group_ReleaseStateStorage.Enabled = true;

                                // Goes after the capture step, so within the group the storage is
                                // requested, filled and then released in that order.
                                ts.AddTaskSequenceReleaseUserState(TaskSequenceID, group_ReleaseStateStorage, "Capture User Files and Settings");
                            }

                            // The same flag later adds the Pre-provision BitLocker and Enable
                            // BitLocker steps in the install and setup groups.
                            if (myTS.UseBitLocker)
                            {
                                //8.a - Disable BitLocker
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Disable BitLocker' step.", LogLevel.Debug, logUser);
                                DisableBitlockerSettings group_DisableBitlocker = new DisableBitlockerSettings();
                                group_DisableBitlocker.Name = "Disable BitLocker";
                                group_DisableBitlocker.ContinueOnError = false;
                                group_DisableBitlocker.Description = "";
                                group_DisableBitlocker.Enabled = true;

                                // Placed last in the user files group, after the capture and
                                // release steps.
                                ts.AddTaskSequenceDisableBitLocker(TaskSequenceID, group_DisableBitlocker, "Capture User Files and Settings");
                            }
                        }

                        //1.b - Group: Install Operating System
                        ts = new TaskSequence();
                        // Built for every template, whether or not capture was requested.
                        GroupSettings group = new GroupSettings();
                        group.Name = "Install Operating System";
                        group.ContinueOnError = false;
                        group.Description = "Actions to run in Windows PE to install and configure the image";
                        group.Enabled = true;

                        // No group called "Setup Operating System" exists yet at this point, so
                        // this group lands at the root after the capture group.
                        ts.AddTaskSequenceGroup(TaskSequenceID, group, "Setup Operating System");

                        //2.b - Restart Computer 
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Restart in Windows PE' step. MessageTimeout = 10, Target = WinPE. Conditions: _SMSTSInWinPE equals 'false'.", LogLevel.Debug, logUser);
                        RebootSettings restart_RebootToWinPE = new RebootSettings();
                        restart_RebootToWinPE.Name = "Restart in Windows PE";
                        restart_RebootToWinPE.ContinueOnError = false;
                        restart_RebootToWinPE.Description = "";
                        restart_RebootToWinPE.Enabled = true;
                        restart_RebootToWinPE.Message = "A new Microsoft Windows operating system is being installed.  The computer must reboot to continue.";
                        restart_RebootToWinPE.MessageTimeout = 10;
                        // Reboots into Windows PE; the writer stores the target as the enum name
                        // "WinPE".
                        restart_RebootToWinPE.Target = RebootTarget.WinPE;
                        // The restart runs only from the full OS. When the sequence already runs
                        // in Windows PE, it is skipped.
                        restart_RebootToWinPE.ContitionItems = new List<IResultObject>(new IResultObject[] { ts.AddTSVariableCondition("_SMSTSInWinPE", ConditionOperator.equals, "false") });

                        // First child of the Install Operating System group, which the previous
                        // call added at the root.
                        ts.AddTaskSequenceRestart(TaskSequenceID, restart_RebootToWinPE, "Install Operating System");

                        //3.b - Partition Disk 0 - Step A
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Partition Disk 0 - BIOS' step. DiskIndex = 0, DiskType = Basic, GPTBootDisk = false, PartitionStyle = MBR.", LogLevel.Debug, logUser);
                        PartitionDiskSettings partition_Disk0StepA = new PartitionDiskSettings();
                        partition_Disk0StepA.Name = "Partition Disk 0 - BIOS";
                        partition_Disk0StepA.ContinueOnError = false;
                        partition_Disk0StepA.Description = "This action partitions and formats the disk for new deployments of BIOS-based " +
                                                                       "computers. This step will not run for Unified Extensible Firmware Interface (UEFI)-based computers.";
                        partition_Disk0StepA.Enabled = true;
                        // Disk 0 for both the BIOS and the UEFI layouts.
                        partition_Disk0StepA.DiskIndex = 0;
                        partition_Disk0StepA.DiskType = PartitionDiskType.BASIC;
                        partition_Disk0StepA.GPTBootDisk = false;
                        // MBR style for the BIOS layout; the UEFI step below uses GPT with
                        // GPTBootDisk set to true.
                        partition_Disk0StepA.PartitionStyle = PartitionDiskStyle.MBR;
                        // A new list is needed because AddTaskSequencePartitionDisk only writes
                        // partitions when this property is not null.
                        partition_Disk0StepA.Partitions = new List<PartitionSettings>();

                        Logging.AddNew(LogType.TaskSequence, "Adding 'System Reserved Partition'. Type = Primary, Bootable = true, Size = 350 MB, AssignDriveLetter = false, FileSystem = NTFS, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_SystemReserved = new PartitionSettings();
                        partition_Disk0StepA_SystemReserved.VolumeName = "System Reserved";
                        partition_Disk0StepA_SystemReserved.Bootable = true;
                        partition_Disk0StepA_SystemReserved.Type = PartitionType.Primary;
                        // Size is read together with SizeUnits: 350 with MB here, and 99 with
                        // Percent for the Windows partition that follows.
                        partition_Disk0StepA_SystemReserved.Size = 350;
                        partition_Disk0StepA_SystemReserved.SizeUnits = FileSystemSizeUnit.MB;
                        partition_Disk0StepA_SystemReserved.AssignVolumeLetter = false;
                        partition_Disk0StepA_SystemReserved.FileSystem = FileSystemType.NTFS;
                        partition_Disk0StepA_SystemReserved.QuickFormat = true;

                        // Partitions are written to the step in the order they are added: system
                        // reserved first, then Windows, then recovery.
                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_SystemReserved);

                        Logging.AddNew(LogType.TaskSequence, "Adding 'Windows Partition'. Type = Primary, Bootable = false, Size = 99%, AssignDriveLetter = true, FileSystem = NTFS, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_Windows = new PartitionSettings();
                        partition_Disk0StepA_Windows.VolumeName = "Windows";
                        partition_Disk0StepA_Windows.Bootable = false;
                        partition_Disk0StepA_Windows.Type = PartitionType.Primary;
                        // A percent size, while the partitions before and after it use MB.
                        partition_Disk0StepA_Windows.Size = 99;
                        partition_Disk0StepA_Windows.SizeUnits = FileSystemSizeUnit.Percent;
                        partition_Disk0StepA_Windows.AssignVolumeLetter = true;
                        partition_Disk0StepA_Windows.FileSystem = FileSystemType.NTFS;
                        partition_Disk0StepA_Windows.QuickFormat = true;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_Windows);

                        Logging.AddNew(LogType.TaskSequence, "Adding 'Recovery Partition'. Type = Primary, Bootable = false, Size = 100 MB, AssignDriveLetter = false, FileSystem = NTFS, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_Recovery = new PartitionSettings();
                        partition_Disk0StepA_Recovery.VolumeName = "Recovery";
                        partition_Disk0StepA_Recovery.Bootable = false;
                        partition_Disk0StepA_Recovery.Type = PartitionType.Recovery;
                        partition_Disk0StepA_Recovery.Size = 100;
                        partition_Disk0StepA_Recovery.SizeUnits = FileSystemSizeUnit.MB;
                        partition_Disk0StepA_Recovery.AssignVolumeLetter = false;
                        partition_Disk0StepA_Recovery.FileSystem = FileSystemType.NTFS;
                        partition_Disk0StepA_Recovery.QuickFormat = true;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_Recovery);

                        // Besides the boot-mode test, the step is also skipped with a client cache
                        // (the variable exists), OEM media, or hard-link migration.
                        partition_Disk0StepA.ContitionItems = new List<IResultObject>(new IResultObject[]{  ts.AddTSVariableCondition("_SMSTSClientCache", ConditionOperator.notExists, "true"),
                                                                                                            ts.AddTSVariableCondition("_SMSTSMediaType", ConditionOperator.notEquals, "OEMMedia"),
                                                                                                            ts.AddTSVariableCondition("_OSDMigrateUseHardlinks", ConditionOperator.notEquals, "true"),
                                                                                                            ts.AddTSVariableCondition("_SMSTSBootUEFI", ConditionOperator.notEquals, "true")
                                                                                                        });
                        // Second child of Install Operating System, directly after the restart
                        // step.
                        ts.AddTaskSequencePartitionDisk(TaskSequenceID, partition_Disk0StepA, "Install Operating System");

                        //4.b - Partition Disk 0 - Step B
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Partition Disk 0 - UEFI' step. DiskIndex = 0, DiskType = Basic, GPTBootDisk = true, PartitionStyle = GPT.", LogLevel.Debug, logUser);
                        // The same variable is reused for the UEFI step; the BIOS settings were
                        // already sent to the server.
                        partition_Disk0StepA = new PartitionDiskSettings();
                        partition_Disk0StepA.Name = "Partition Disk 0 - UEFI";
                        partition_Disk0StepA.ContinueOnError = false;
                        partition_Disk0StepA.Description = "This action partitions and formats the disk for new deployments of " +
                                                                           "Unified Extensible Firmware Interface (UEFI)-based computers. This step will not run for BIOS-based computers.";
                        partition_Disk0StepA.Enabled = true;
                        partition_Disk0StepA.DiskIndex = 0;
                        partition_Disk0StepA.DiskType = PartitionDiskType.BASIC;
                        // GPTBootDisk true and GPT style are the counterparts of the BIOS step's
                        // false and MBR.
                        partition_Disk0StepA.GPTBootDisk = true;
                        partition_Disk0StepA.PartitionStyle = PartitionDiskStyle.GPT;
                        // Again a new list, so none of the BIOS partitions are carried over into
                        // the UEFI step.
                        partition_Disk0StepA.Partitions = new List<PartitionSettings>();

                        Logging.AddNew(LogType.TaskSequence, "Adding 'EFI Partition'. Type = EFI, Bootable = false, Size = 500 MB, AssignDriveLetter = true, FileSystem = FAT32, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_EFI = new PartitionSettings();
                        partition_Disk0StepA_EFI.VolumeName = "";
                        partition_Disk0StepA_EFI.Bootable = false;
                        // EFI type, 500 MB, FAT32, with a drive letter assigned, as logged above.
                        partition_Disk0StepA_EFI.Type = PartitionType.EFI;
                        partition_Disk0StepA_EFI.Size = 500;
                        partition_Disk0StepA_EFI.SizeUnits = FileSystemSizeUnit.MB;
                        partition_Disk0StepA_EFI.AssignVolumeLetter = true;
                        partition_Disk0StepA_EFI.FileSystem = FileSystemType.FAT32;
                        partition_Disk0StepA_EFI.QuickFormat = true;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_EFI);

                        Logging.AddNew(LogType.TaskSequence, "Adding 'MSR Partition'. Type = MSR, Bootable = false, Size = 128 MB.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_MSR = new PartitionSettings();
                        partition_Disk0StepA_MSR.VolumeName = "";
                        // Only the type and size are set for MSR. The remaining partition fields
                        // keep the defaults of PartitionSettings and are still written by
                        // AddTaskSequencePartitionDisk.
                        partition_Disk0StepA_MSR.Type = PartitionType.MSR;
                        partition_Disk0StepA_MSR.Size = 128;
                        partition_Disk0StepA_MSR.SizeUnits = FileSystemSizeUnit.MB;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_MSR);

                        Logging.AddNew(LogType.TaskSequence, "Adding 'Windows Partition'. Type = Primary, Bootable = false, Size = 99%, AssignDriveLetter = true, FileSystem = NTFS, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_Windows2 = new PartitionSettings();
                        partition_Disk0StepA_Windows2.VolumeName = "Windows";
                        partition_Disk0StepA_Windows2.Bootable = false;
                        partition_Disk0StepA_Windows2.Type = PartitionType.Primary;
                        partition_Disk0StepA_Windows2.Size = 99;
                        partition_Disk0StepA_Windows2.SizeUnits = FileSystemSizeUnit.Percent;
                        partition_Disk0StepA_Windows2.AssignVolumeLetter = true;
                        partition_Disk0StepA_Windows2.FileSystem = FileSystemType.NTFS;
                        partition_Disk0StepA_Windows2.QuickFormat = true;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_Windows2);

                        // The log text says Primary and 100%, matching the values set below, with
                        // Type set to Recovery.
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Recovery Partition'. Type = Primary, Bootable = false, Size = 100%, AssignDriveLetter = false, FileSystem = NTFS, QuickFormat = true.", LogLevel.Debug, logUser);
                        PartitionSettings partition_Disk0StepA_Recovery2 = new PartitionSettings();
                        partition_Disk0StepA_Recovery2.VolumeName = "Recovery";
                        partition_Disk0StepA_Recovery2.Bootable = false;
                        partition_Disk0StepA_Recovery2.Type = PartitionType.Recovery;
                        partition_Disk0StepA_Recovery2.Size = 100;
                        // At 100% this partition takes what is left after the 99% Windows
                        // partition.
                        partition_Disk0StepA_Recovery2.SizeUnits = FileSystemSizeUnit.Percent;
                        partition_Disk0StepA_Recovery2.AssignVolumeLetter = false;
                        partition_Disk0StepA_Recovery2.FileSystem = FileSystemType.NTFS;
                        partition_Disk0StepA_Recovery2.QuickFormat = true;

                        partition_Disk0StepA.Partitions.Add(partition_Disk0StepA_Recovery2);

                        // The first three tests are the same as on the BIOS step; only the last
                        // one uses equals instead of notEquals, so for any one value of
                        // _SMSTSBootUEFI exactly one of the two partition steps passes that test.
                        // Example: "true" fails the BIOS step's notEquals and passes this step's
                        // equals.
                        Logging.AddNew(LogType.TaskSequence, "Conditions: _SMSTSClientCache not equal true, _SMSTSMediaType not equal OEMMedia, _OSDMigrateUseHardlinks not equal true, _SMSTSBootUEFI equal true.", LogLevel.Debug, logUser);
                        partition_Disk0StepA.ContitionItems = new List<IResultObject>(new IResultObject[]{  ts.AddTSVariableCondition("_SMSTSClientCache", ConditionOperator.notExists, "true"),
                                                                                                            ts.AddTSVariableCondition("_SMSTSMediaType", ConditionOperator.notEquals, "OEMMedia"),
                                                                                                            ts.AddTSVariableCondition("_OSDMigrateUseHardlinks", ConditionOperator.notEquals, "true"),
                                                                                                            ts.AddTSVariableCondition("_SMSTSBootUEFI", ConditionOperator.equals, "true")
                                                                                                        });
                        // Lands after the BIOS partition step in the same group.
                        ts.AddTaskSequencePartitionDisk(TaskSequenceID, partition_Disk0StepA, "Install Operating System");

                        //5.b - Pre-provision BitLocker
                        if (myTS.UseBitLocker)
                        {
                            ts = new TaskSequence();
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Pre-provision BitLocker' step. DestinationType = NextPartition, DestinationDisk = 0, DestinationPartition = 0, SkipWhenTPMInvalid = true.", LogLevel.Debug, logUser);
                            PreprovisionBitLockerSettings group_PreprovisionBitLocker = new PreprovisionBitLockerSettings();
                            group_PreprovisionBitLocker.Name = "Pre-provision BitLocker";
                            group_PreprovisionBitLocker.ContinueOnError = false;
                            group_PreprovisionBitLocker.Description = "";
                            group_PreprovisionBitLocker.Enabled = true;
                            // With NextPartition, none of the destination fields below are sent,
                            // because the switch in AddTaskSequencePreProvisionBitLocker writes
                            // only Disk, Drive or Variable fields.
                            group_PreprovisionBitLocker.DestinationType = OSDestination.NextPartition;
                            group_PreprovisionBitLocker.DestinationDisk = 0;
                            group_PreprovisionBitLocker.DestinationLogicalDrive = string.Empty;
                            group_PreprovisionBitLocker.DestinationPartition = 0;
                            group_PreprovisionBitLocker.DestinationVariable = string.Empty;
                            group_PreprovisionBitLocker.SkipWhenTPMInvalid = true;

                            // Added only when UseBitLocker is set; it then sits between the
                            // partition steps and Apply Operating System.
                            ts.AddTaskSequencePreProvisionBitLocker(TaskSequenceID, group_PreprovisionBitLocker, "Install Operating System");
                        }

                        //6.b -  Apply Operating System
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Apply Operating System' step. ApplySourceType = Image, ImagePackageID = " + myTS.OSImageID + ", ImageIndex = " + myTS.OSImageIndex + ", DestinationType = NextPartition.", LogLevel.Debug, logUser);
                        ApplyOperatingSystemSettings group_ApplyOperatingSystem = new ApplyOperatingSystemSettings();
                        group_ApplyOperatingSystem.Name = "Apply Operating System";
                        group_ApplyOperatingSystem.ContinueOnError = false;
                        group_ApplyOperatingSystem.Description = "Actions to apply operating system";
                        group_ApplyOperatingSystem.Enabled = true;
                        // Image source, so AddTaskSequenceApplyOS writes ImageIndex and
                        // ImagePackageID and leaves the install package fields out.
                        group_ApplyOperatingSystem.ApplySourceType = OSApplySource.Image;
                        group_ApplyOperatingSystem.ImagePackageID = myTS.OSImageID;
                        group_ApplyOperatingSystem.ImageIndex = myTS.OSImageIndex;
                        // NextPartition writes no destination fields in AddTaskSequenceApplyOS,
                        // because its switch only covers Disk, Drive and Variable.
                        group_ApplyOperatingSystem.DestinationType = OSDestination.NextPartition;

                        ts.AddTaskSequenceApplyOS(TaskSequenceID, group_ApplyOperatingSystem, "Install Operating System");

                        //7.b - Apply Windows Settings
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Apply Windows Settings' step. RegisteredUserName = " + myTS.OrganizationUserName + ", RegisteredOrgName = " + myTS.Organization + ", ProductKey = " + myTS.WindowsProductKey + ", RandomAdminPassword = " + myTS.RandomizeLocalAdmin.ToString() + ".", LogLevel.Debug, logUser);
                        ApplyWindowsSettings group_ApplyWindowsSettings = new ApplyWindowsSettings();
                        group_ApplyWindowsSettings.Name = "Apply Windows Settings";
                        group_ApplyWindowsSettings.ContinueOnError = false;
                        group_ApplyWindowsSettings.Description = "Actions to apply Windows settings";
                        group_ApplyWindowsSettings.Enabled = true;
                        // The computer name is left empty so the device supplies its own; the
                        // time zone comes from the server running this portal.
                        group_ApplyWindowsSettings.ComputerName = string.Empty;
                        group_ApplyWindowsSettings.RegisteredUserName = myTS.OrganizationUserName;
                        group_ApplyWindowsSettings.RegisteredOrgName = myTS.Organization;
                        group_ApplyWindowsSettings.ProductKey = myTS.WindowsProductKey;
                        group_ApplyWindowsSettings.AdminPassword = myTS.LocalAdminPassword;
                        group_ApplyWindowsSettings.RandomAdminPassword = myTS.RandomizeLocalAdmin;
                        // Uses the standard-time name of the server's current zone.
                        group_ApplyWindowsSettings.TimeZone = TimeZone.CurrentTimeZone.StandardName;

                        // The ApplyWindowsSettings overload, selected by the argument type, writes
                        // an SMS_TaskSequence_ApplyWindowsSettingsAction. ServerLicenseMode is not
                        // set here, so whether the licensing fields are written depends on that
                        // setting's value compared with None.
                        ts.AddTaskSequenceWindowsSettings(TaskSequenceID, group_ApplyWindowsSettings, "Install Operating System");

                        //8.b - Apply Network Settings
                        ts = new TaskSequence();
                        ApplyNetworkSettings group_ApplyNetworkSettings = new ApplyNetworkSettings();
                        group_ApplyNetworkSettings.Name = "Apply Network Settings";
                        group_ApplyNetworkSettings.ContinueOnError = false;
                        group_ApplyNetworkSettings.Description = "Actions to configure network settings";
                        group_ApplyNetworkSettings.Enabled = true;
                        // A domain join sets the domain fields; otherwise only the workgroup name
                        // is set. The writer's switch sends only the fields of the chosen join
                        // type, so the unused ones do not matter.
                        if (myTS.JoinDomain)
                        {
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Apply Network Settings' step. NetworkJoinType = Domain, DomainName = " + myTS.DomainName + ", DomainOUName = " + myTS.DomainOU + ", DomainUsername = " + myTS.DomainJoinUserName + ".", LogLevel.Debug, logUser);
                            group_ApplyNetworkSettings.NetworkJoinType = JoinType.Domain;
                            group_ApplyNetworkSettings.DomainName = myTS.DomainName;
                            group_ApplyNetworkSettings.DomainOUName = myTS.DomainOU;
                            group_ApplyNetworkSettings.DomainUsername = myTS.DomainJoinUserName;
                            group_ApplyNetworkSettings.DomainPassword = myTS.DomainJoinUserPassword;
                        }
                        else
                        {
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Apply Network Settings' step. NetworkJoinType = Workgroup, WorkgroupName = " + myTS.WorkgroupName + ".", LogLevel.Debug, logUser);
                            group_ApplyNetworkSettings.NetworkJoinType = JoinType.Workgroup;
                            group_ApplyNetworkSettings.WorkgroupName = myTS.WorkgroupName;
                        }

                        // The ApplyNetworkSettings overload, chosen by the argument type, builds
                        // an SMS_TaskSequence_ApplyNetworkSettingsAction.
                        ts.AddTaskSequenceNetworkSettings(TaskSequenceID, group_ApplyNetworkSettings, "Install Operating System");

                        //9.b - Apply Device Drivers
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Apply Device Drivers' step. BestMatch = true, UnsignedDriver = false. Conditions: _SMSTSMediaType notequal FullMedia.", LogLevel.Debug, logUser);
                        AutoApplyDriverSettings group_AutoApplyDrivers = new AutoApplyDriverSettings();
                        group_AutoApplyDrivers.Name = "Apply Device Drivers";
                        group_AutoApplyDrivers.ContinueOnError = false;
                        group_AutoApplyDrivers.Description = "Actions to apply device drivers";
                        group_AutoApplyDrivers.Enabled = true;
                        // Best match on and unsigned drivers off, as in the debug log above.
                        group_AutoApplyDrivers.BestMatch = true;
                        group_AutoApplyDrivers.UnsignedDriver = false;
                        // Automatic driver matching is skipped on full media.
                        group_AutoApplyDrivers.ContitionItems = new List<IResultObject>(new IResultObject[]{ ts.AddTSVariableCondition("_SMSTSMediaType", ConditionOperator.notEquals, "FullMedia") });

                        // Last step of the Install Operating System group.
                        ts.AddTaskSequenceDrivers(TaskSequenceID, group_AutoApplyDrivers, "Install Operating System");

                        //1.c - Group: Setup Operating System
                        ts = new TaskSequence();
                        // The group variable is reused; the Install Operating System settings were
                        // already sent to the server by the earlier call.
                        group = new GroupSettings();
                        group.Name = "Setup Operating System";
                        group.ContinueOnError = false;
                        group.Description = "Setup Operating System";
                        group.Enabled = true;

                        // The placeholder names this group itself, which does not exist yet, so it
                        // is added at the root after "Install Operating System".
                        ts.AddTaskSequenceGroup(TaskSequenceID, group, "Setup Operating System");

                        //2.c - ConfigMgr Client Step
                        ts = new TaskSequence();
                        Logging.AddNew(LogType.TaskSequence, "Adding 'Setup Windows and Configuration Manager' step. ClientPackageID = " + myTS.ConfigMgrClientPackageID + ", ClientInstallProperties = " + myTS.ConfigMgrClientPackageProperties + ".", LogLevel.Debug, logUser);
                        SetupWindowsAndConfigMgrSettings windowsConfigMgrItem = new SetupWindowsAndConfigMgrSettings();
                        windowsConfigMgrItem.Name = "Setup Windows and Configuration Manager";
                        windowsConfigMgrItem.ContinueOnError = false;
                        windowsConfigMgrItem.Description = "Actions to setup Windows and Configuration Manager client";
                        windowsConfigMgrItem.Enabled = true;
                        windowsConfigMgrItem.ClientPackageID = myTS.ConfigMgrClientPackageID;
                        windowsConfigMgrItem.ClientInstallProperties = myTS.ConfigMgrClientPackageProperties;

                        // First child of Setup Operating System, which now exists at the root.
                        ts.AddTaskSequenceConfigMgr(TaskSequenceID, windowsConfigMgrItem, "Setup Operating System");

                        //3.c - Enable Bitlocker
                        if (myTS.UseBitLocker)
                        {
                            ts = new TaskSequence();
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Enable BitLocker' step. TargetDrive = Current OS Drive, Mode = TPM, CreateRecoveryPassword = AD, WaitForEncryption = false. Conditions: _SMSTSWTG notequal true.", LogLevel.Debug, logUser);
                            EnableBitLockerSettings group_EnableBitlocker = new EnableBitLockerSettings();
                            group_EnableBitlocker.Name = "Enable BitLocker";
                            group_EnableBitlocker.ContinueOnError = false;
                            group_EnableBitlocker.Description = "Enable BitLocker";
                            group_EnableBitlocker.Enabled = true;
                            group_EnableBitlocker.TargetDrive = null;
                            // TPM key protector mode and a recovery password stored in AD, both
                            // written as enum names.
                            group_EnableBitlocker.Mode = KeyProtectorMode.TPM;
                            group_EnableBitlocker.CreateRecoveryPassword = RecoveryPasswordType.AD;
                            group_EnableBitlocker.WaitForEncryption = false;
                            // The step is skipped when _SMSTSWTG is "true".
                            group_EnableBitlocker.ContitionItems = new List<IResultObject>(new IResultObject[] { ts.AddTSVariableCondition("_SMSTSWTG", ConditionOperator.notEquals, "true") });

                            ts.AddTaskSequenceEnableBitLocker(TaskSequenceID, group_EnableBitlocker, "Setup Operating System");
                        }

                        // 0 adds no update step, 1 installs mandatory updates only, and any other
                        // value installs all updates.
                        if (myTS.UpdateInstallMode != 0)
                        {
                            ts = new TaskSequence();
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Install Updates' step. RetryCount = 2, Target = " + 
                                (myTS.UpdateInstallMode == 1 ? "Mandatory" : "All") + ". Conditions: _SMSTSMediaType notequal FullMedia.", LogLevel.Debug, logUser);
                            InstallUpdateSettings group_InstallUpdates = new InstallUpdateSettings();
                            group_InstallUpdates.Name = "Install Updates";
                            // Continues on error so that update failures do not stop the
                            // deployment.
                            group_InstallUpdates.ContinueOnError = true;
                            group_InstallUpdates.Description = "";
                            group_InstallUpdates.Enabled = true;
                            // Kept as a string because the writer stores RetryCount through
                            // StringValue.
                            group_InstallUpdates.RetryCount = "2";
                            // Example: mode 1 gives Mandatory; mode 2, or any other non-zero
                            // value, gives All.
                            if (myTS.UpdateInstallMode == 1)
                                group_InstallUpdates.Target = UpdateTarget.Mandatory;
                            else
                                group_InstallUpdates.Target = UpdateTarget.All;
                            group_InstallUpdates.ContitionItems = new List<IResultObject>(new IResultObject[] { ts.AddTSVariableCondition("_SMSTSMediaType", ConditionOperator.notEquals, "FullMedia") });

                            ts.AddTaskSequenceInstallUpdates(TaskSequenceID, group_InstallUpdates, "Setup Operating System");
                        }

                        //If the myTS.applications list != null, we add a Install Application Step
                        if (myTS.ApplicationList != null)
                        {
                            // highLevelCount counts the applications seen; lowLevelCount is the
                            // index of the next Install Applications step and supplies its
                            // two-digit suffix.
                            int highLevelCount = 0;
                            int lowLevelCount = 0;
                            // Current batch of up to nine applications, replaced by a new list
                            // after each full step.
                            List<DAL.SoftwareItem> installApplicationItems = new List<DAL.SoftwareItem>();

                            foreach (DAL.SoftwareItem sw in myTS.ApplicationList)
                            {
                                highLevelCount++;

                                installApplicationItems.Add(sw);

                                // Applications are batched nine per Install Applications step. For
                                // 20 apps, the steps are " 00" (apps 1–9), " 01" (apps 10–18), and
                                // then the leftover step " 02" (apps 19–20) after the loop.
                                if (highLevelCount > 1 && (highLevelCount % 9) == 0)
                                {
                                    ts = new TaskSequence();
                                    InstallApplicationSettings installAppItem = new InstallApplicationSettings();
                                    // The two-digit suffix appears only when the list holds more
                                    // than 9 apps. With exactly 9 there is a single step, plainly
                                    // named "Install Applications".
                                    installAppItem.Name = "Install Applications" + ((myTS.ApplicationList.Count > 9) ? " " + lowLevelCount.ToString("00") : string.Empty);
                                    installAppItem.ContinueOnError = false;
                                    installAppItem.Description = "";
                                    installAppItem.Enabled = true;
                                    installAppItem.RetryCount = "2";

                                    List<string> appNames = new List<string>();
                                    foreach (DAL.SoftwareItem app in installApplicationItems)
                                    {
                                        //For Applications, we need to get the ModelName not just the application name
                                        string ModelName = GarneRel.ConfigMgr.ApplicationManagement.GetModelName(app.PackageId);
                                        // One model name per application, looked up from its
                                        // package ID; the step lists them comma-separated in batch
                                        // order.
                                        appNames.Add(ModelName);
                                    }

                                    installAppItem.ApplicationName = string.Join(",", appNames);

                                    Logging.AddNew(LogType.TaskSequence, "Adding 'Install Applications" + ((myTS.ApplicationList.Count > 9) ? " " + lowLevelCount.ToString("00") : string.Empty) + "' step. ApplicationName = " + string.Join(",", appNames) + ".", LogLevel.Debug, logUser);
                                    // Each batch becomes a separate step at the end of Setup
                                    // Operating System, in list order.
                                    ts.AddTaskSequenceInstallApplications(TaskSequenceID, installAppItem, "Setup Operating System");

                                    // Starts a fresh batch; lowLevelCount numbers the next step.
                                    installApplicationItems = new List<DAL.SoftwareItem>();
                                    // Example: after apps 1–9 the step is named " 00", and
                                    // lowLevelCount becomes 1 for the next batch.
                                    lowLevelCount++;
                                }
                                
                            }

                            // Adds the last partial batch. When the count is an exact multiple of
                            // 9, including an empty list, no extra step is created.
                            if ((highLevelCount % 9) != 0)
                            {
                                // Example with 10 apps: the loop adds step " 00" for apps 1–9,
                                // then this block adds step " 01" for app 10.
                                ts = new TaskSequence();
                                InstallApplicationSettings installAppItem = new InstallApplicationSettings();
                                // Same suffix rule as in the loop: with 4 apps in all, the single
                                // step is plainly named "Install Applications".
                                installAppItem.Name = "Install Applications" + ((myTS.ApplicationList.Count > 9) ? " " + lowLevelCount.ToString("00") : string.Empty);
                                installAppItem.ContinueOnError = false;
                                installAppItem.Description = "";
                                installAppItem.Enabled = true;
                                installAppItem.RetryCount = "2";

                                List<string> appNames = new List<string>();

                                foreach (DAL.SoftwareItem app in installApplicationItems)
                                {
                                    //For Applications, we need to get the ModelName not just the application name
                                    string ModelName = GarneRel.ConfigMgr.ApplicationManagement.GetModelName(app.PackageId);
                                    appNames.Add(ModelName);
                                }

                                installAppItem.ApplicationName = string.Join(",", appNames);

                                Logging.AddNew(LogType.TaskSequence, "Adding 'Install Applications" + ((myTS.ApplicationList.Count > 9) ? " " + lowLevelCount.ToString("00") : string.Empty) + "' step. ApplicationName = " + string.Join(",", appNames) + ".", LogLevel.Debug, logUser);
                                ts.AddTaskSequenceInstallApplications(TaskSequenceID, installAppItem, "Setup Operating System");
                            }
                        }
                        
                        //If the myTS.packages list != null, we add a Install Software Step
                        if (myTS.PackageList != null && myTS.PackageList.Count > 0)
                        {
                            // One Install Software step per dictionary entry; the key gives the
                            // package and the display name, and the value gives the program to
                            // run.
                            foreach (KeyValuePair<DAL.SoftwareItem, string> myPackage in myTS.PackageList)
                            {
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Install " + myPackage.Key.Name + "' step. RetryCount = 2, PackageID = " + myPackage.Key.PackageId + ", Program = " + myPackage.Value + ".", LogLevel.Debug, logUser);
                                InstallSoftwareSettings installPackageItem = new InstallSoftwareSettings();
                                // The step name is "Install " plus the package name, so two
                                // packages with the same name give two steps with the same name.
                                installPackageItem.Name = "Install " + myPackage.Key.Name;
                                installPackageItem.ContinueOnError = false;
                                installPackageItem.Description = "";
                                installPackageItem.Enabled = true;
                                installPackageItem.RetryCount = "2";
                                installPackageItem.PackageID = myPackage.Key.PackageId;
                                installPackageItem.ProgramName = myPackage.Value;

                                // Placed in Setup Operating System after the application steps.
                                ts.AddTaskSequenceInstallPackage(TaskSequenceID, installPackageItem, "Setup Operating System");
                            }
                        }

                        // The restore steps mirror the capture branch and use the same USMT
                        // package and save point type.
                        if (myTS.CaptureUSMT)
                        {
                            //2.c - Group: Restore User Files and Settings
                            ts = new TaskSequence();
                            group = new GroupSettings();
                            group.Name = "Restore User Files and Settings";
                            // Restore failures are allowed so the newly installed OS remains
                            // usable.
                            group.ContinueOnError = true;
                            group.Description = "Restore User Files and Settings";
                            group.Enabled = true;

                            // Setup Operating System exists by now, so the restore group is nested
                            // there after the software steps. Its own children later make the
                            // parent re-append it; since it is the last child, its position stays
                            // the same.
                            ts.AddTaskSequenceGroup(TaskSequenceID, group, "Setup Operating System");

                            if (myTS.CaptureSavePointType == 1)
                            {
                                //3.c - Request user state storage
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Request User State Storage' step. FallbackToNAA = false, RequestType = Restore, SMPRetryCount = 3, SMPRetryTime = 60.", LogLevel.Debug, logUser);
                                RequestStateStoreSettings RestoreUserState_RequestStateStore = new RequestStateStoreSettings();
                                RestoreUserState_RequestStateStore.Name = "Request User State Storage";
                                RestoreUserState_RequestStateStore.ContinueOnError = false;
                                RestoreUserState_RequestStateStore.Description = "";
                                RestoreUserState_RequestStateStore.Enabled = true;
                                RestoreUserState_RequestStateStore.FallbackToNAA = false;
                                // Restore request, mirroring the capture request with the same
                                // retry values.
                                RestoreUserState_RequestStateStore.RequestType = StateRequestType.restore;
                                RestoreUserState_RequestStateStore.SMPRetryCount = 3;
                                RestoreUserState_RequestStateStore.SMPRetryTime = 60;
                                RestoreUserState_RequestStateStore.SupportedEnvironment = SupportedEnvironment.WinPEandFullOS;

                                ts.AddTaskSequenceUserState(TaskSequenceID, RestoreUserState_RequestStateStore, "Restore User Files and Settings");
                            }

                            //4.c - Restore User State
                            ts = new TaskSequence();
                            Logging.AddNew(LogType.TaskSequence, "Adding 'Restore User Files and Settings' step. UsmtRestorePackageID = " + myTS.USMTPackageID + ".", LogLevel.Debug, logUser);
                            RestoreUserStateSettings group_RestoreUserState = new RestoreUserStateSettings();
                            group_RestoreUserState.Name = "Restore User Files and Settings";
                            group_RestoreUserState.ContinueOnError = true;
                            group_RestoreUserState.Description = "";
                            group_RestoreUserState.Enabled = true;
                            group_RestoreUserState.UsmtRestorePackageID = myTS.USMTPackageID;
                            // ContinueOnRestore is passed through as true, and ContinueOnError
                            // above is true as well.
                            group_RestoreUserState.ContinueOnRestore = true;

                            ts.AddTaskSequenceRestoreUserState(TaskSequenceID, group_RestoreUserState, "Restore User Files and Settings");

                            if (myTS.CaptureSavePointType == 1)
                            {
                                //5.c - Release User State Storage
                                ts = new TaskSequence();
                                Logging.AddNew(LogType.TaskSequence, "Adding 'Release User State Storage' step.", LogLevel.Debug, logUser);
                                ReleaseStateStoreSettings group_ReleaseStateStorage = new ReleaseStateStoreSettings();
                                group_ReleaseStateStorage.Name = "Release User State Storage";
                                group_ReleaseStateStorage.ContinueOnError = false;
                                group_ReleaseStateStorage.Description = "";
                                group_ReleaseStateStorage.Enabled = true;
                                // Last step of the restore group, after the restore step itself.
                                ts.AddTaskSequenceReleaseUserState(TaskSequenceID, group_ReleaseStateStorage, "Restore User Files and Settings");
                            }
                        }
                        #endregion

                        #region Register Task Sequence in Portal Database
                        Logging.AddNew(LogType.TaskSequence, "All steps added. Registering Task Sequence in portal database.", LogLevel.Debug, logUser);

                        // Registration in the portal database happens only after every step was
                        // added; any exception above skips it.
                        SoftwareItem item = GarneRel.Core.DAL.Software.GetItemByPackageID(TaskSequenceID);
                        // This package type value is passed to the portal database as is.
                        byte packageType = 2;
                        // A record may already exist for this package ID. It is then reused, and
                        // only a warning is logged.
                        if (item == null)
                        {
                            Logging.AddNew(LogType.TaskSequence, "Registering Task Sequence in portal database. PackageID = " + TaskSequenceID + ", PackageType = " + packageType + ", Name = " + myTS.TaskSequenceName + ", BootImageID = " + myTS.BootImageID + ", Owner = " + logUser, LogLevel.Debug, logUser);
                            // New record with package type 2, the template name, an empty
                            // description and 0 as the last argument.
                            item = GarneRel.Core.DAL.Software.AddNew(packageType, TaskSequenceID, myTS.TaskSequenceName, string.Empty, 0);
                        }
                        else
                        {
                            Logging.AddNew(LogType.TaskSequence, "A Package with PackageID " + TaskSequenceID + " is already registered in the portal database!", LogLevel.Warning, logUser);
                        }
                        // The existing record is reused and updated rather than duplicated.
                        item.LogUser = logUser;

                        //Update Task Sequence properties from Portal Task Sequence Template
                        DataTable bootImages = GarneRel.ConfigMgr.Query.GetBootImages();

                        // Scans from the last row, so when IDs repeat, the last matching row wins.
                        // With no match, BootImage and IsOSDTaskSequence stay unchanged.
                        for (int i = bootImages.Rows.Count - 1; i >= 0; i--)
                        {
                            DataRow row = bootImages.Rows[i];
                            // Exact, case-sensitive string comparison of the PackageID column with
                            // the template's boot image ID.
                            if (row["PackageID"].ToString() == myTS.BootImageID)
                            {
                                // The record stores the boot image's display name, not its ID.
                                item.BootImage = row["Name"].ToString();
                                // The record is marked as OSD only when a matching boot image row
                                // was found.
                                item.IsOSDTaskSequence = true;
                                break;
                            }
                        }

                        item.Owner = logUser;
                        // Matches the category given to the package when it was created.
                        item.TaskSequenceCategory = "OSD Task Sequences";
                        // Written once, after every property change above.
                        item.Save();

                        // Security scopes are applied only when a non-empty list is set, after the
                        // record is saved.
                        if (ConfigMgrSecurityScopeList != null && ConfigMgrSecurityScopeList.Count > 0)
                        {
                            SecurityScope ss = new SecurityScope();
                            ss.LogUser = logUser;
                            // Returns a boolean that picks the log line below. The value 20 is
                            // passed through to ApplySecurityScopes as it is.
                            if (ss.ApplySecurityScopes(TaskSequenceID, 20, ConfigMgrSecurityScopeList))
                            {
                                // The count logged is the size of the requested list, not a count
                                // returned by ApplySecurityScopes.
                                Logging.AddNew(LogType.TaskSequence, "Assigned " + ConfigMgrSecurityScopeList.Count + " ConfigMgr Security Scopes to OSD Task Sequence.", logUser);
                            }
                            else
                            {
                                Logging.AddNew(LogType.TaskSequence, "Unable to assign any ConfigMgr Security Scopes to OSD Task Sequence.", logUser);
                            }
                        }
                        #endregion

                        Logging.AddNew(LogType.TaskSequence, "***** OSD Task Sequences was created *****", LogLevel.Debug, logUser);
                    }
                    catch (SmsException e)
                    {
                        // Includes the provider's Details. When this catch runs, the portal record
                        // has not been written.
                        Logging.AddNew(LogType.TaskSequence, e.Message + " " + e.Details, LogLevel.Error, logUser);
                    }
                    catch (Exception e)
                    {
                        Logging.AddNew(LogType.TaskSequence, e.Message, LogLevel.Error, logUser);
                    }
                }
            }
            else
            {
                // Reached only when the template field is null; nothing is created or registered.
                Logging.AddNew(LogType.TaskSequence, "Required TaskSequenceTemplateItem object is set not set.", LogLevel.Error, logUser);
            }
        }

        /// <summary>
        /// Builds a sequence with one root-level step per software item, in list order. Items whose
        /// PackageTypeId is neither 6000 nor 1 are skipped.
        /// </summary>
        public void CreateSoftwareTaskSequencePackage()
        {
            string TaskSequenceID = string.Empty;

            if (TaskSequenceSoftware != null)
            {
                // Uses the name, description and category given to the constructor or to the
                // setters.
                TaskSequenceID = CreateBasicTaskSequencePackage(_Name, _Description, _Category);
                
                ///
                /// Only add steps if the TaskSequencePackage is created
                /// 
                if (TaskSequenceID != string.Empty)
                {
                    // One try covers all steps and the scopes. The first failure skips the
                    // remaining items and the scopes, but the registration below runs anyway.
                    try
                    {
                        #region Create Software Steps
                        // Steps are appended at the root in list order. If the package already
                        // existed, they go after its current root steps.
                        foreach (TSSoftwareItem TSsoftware in TaskSequenceSoftware)
                        {
                            TaskSequence ts = new TaskSequence();

                            // The adds below go through this instance, so its steps list grows
                            // with each round trip, unlike the OSD flow, which uses a new instance
                            // per step.
                            if (TSsoftware.Software.PackageTypeId == (int)Software.SoftwareType.Applications) //This is an Application
                            {
                                InstallApplicationSettings installAppItem = new InstallApplicationSettings();
                                installAppItem.Name = TSsoftware.Software.Name;
                                installAppItem.ContinueOnError = false;
                                // Fixed descriptions tell application steps and package steps
                                // apart.
                                installAppItem.Description = "Install Application";
                                installAppItem.Enabled = true;
                                List<string> appNames = new List<string>();

                                // The step needs the application's model name, looked up from its
                                // package ID; the display name is only used as the step name.
                                string ModelName = GarneRel.ConfigMgr.ApplicationManagement.GetModelName(TSsoftware.Software.PackageId);
                                appNames.Add(ModelName);

                                // There is exactly one name here, so the join yields that name
                                // alone.
                                installAppItem.ApplicationName = string.Join(",", appNames);

                                // An empty parent name adds the step at the root.
                                this.AddTaskSequenceInstallApplications(TaskSequenceID, installAppItem, string.Empty);
                            }
                            else if (TSsoftware.Software.PackageTypeId == (int)Software.SoftwareType.Packages) //This is a package
                            {
                                InstallSoftwareSettings swItem = new InstallSoftwareSettings();
                                swItem.Name = TSsoftware.Software.Name;
                                swItem.ContinueOnError = false;
                                swItem.Description = "Install Package";
                                swItem.Enabled = true;
                                swItem.PackageID = TSsoftware.Software.PackageId;
                                // The item's Action supplies the program to run.
                                swItem.ProgramName = TSsoftware.Action;

                                this.AddTaskSequenceInstallPackage(TaskSequenceID, swItem, string.Empty);
                            }
                        }

                        if (ConfigMgrSecurityScopeList != null && ConfigMgrSecurityScopeList.Count > 0)
                        {
                            SecurityScope ss = new SecurityScope();
                            ss.LogUser = logUser;
                            if (ss.ApplySecurityScopes(TaskSequenceID, 20, ConfigMgrSecurityScopeList))
                            {
                                Logging.AddNew(LogType.TaskSequence, "Assigned " + ConfigMgrSecurityScopeList.Count + " ConfigMgr Security Scopes to Task Sequence.", logUser);
                            }
                            else
                            {
                                Logging.AddNew(LogType.TaskSequence, "Unable to assign any ConfigMgr Security Scopes to Task Sequence.", logUser);
                            }
                        }
                        #endregion
                    }
                    catch (SmsException e)
                    {
                        Logging.AddNew(LogType.TaskSequence, e.Message + " " + e.Details, LogLevel.Error, logUser);
                    }
                    catch (Exception e)
                    {
                        Logging.AddNew(LogType.TaskSequence, e.Message, LogLevel.Error, logUser);
                    }
                    #region Register Task Sequence in Portal Database
                    // Runs even if adding the steps threw, so the record is written whenever the
                    // package ID is non-empty.
                    SoftwareItem item = GarneRel.Core.DAL.Software.GetItemByPackageID(TaskSequenceID);
                    byte packageType = 2;
                    if (item == null)
                    {
                        // Unlike the OSD flow, the instance's description is stored with the
                        // record.
                        item = GarneRel.Core.DAL.Software.AddNew(packageType, TaskSequenceID, _Name, _Description, 0);
                    }

                    item.LogUser = logUser;

                    //Update Task Sequence properties from Portal Task Sequence Template
                    item.BootImage = string.Empty;
                    // Software sequences are stored as non-OSD with no boot image, even when
                    // _BootImageID was used for the package.
                    item.IsOSDTaskSequence = false;
                    item.TaskSequenceCategory = _Category;
                    item.Owner = logUser;
                    item.Save();
                    #endregion
                }
            }
        }

        /// <summary>
        /// Same as CreateTaskSequencePackage, but takes the boot image from the instance and the
        /// fields from its parameters.
        /// </summary>
        public string CreateBasicTaskSequencePackage(string name, string description, string category)
        {
            Connection dalconn = new Connection();

            try
            {
                // The name lookup uses the parameter as given, with no prefix, unlike Save.
                _ID = GetTaskSequenceID(name);
                if (String.IsNullOrEmpty(_ID))
                {
                    Logging.AddNew(LogType.TaskSequence, "**************** Creating Task Sequence Package ****************", LogLevel.Information, logUser);

                    dalconn.Connect();

                    Dictionary<string, Object> parameters = new Dictionary<string, Object>();
                    //Create TaskSequence instance object
                    IResultObject newTaskSequence = dalconn.WqlConnection.CreateInstance("SMS_TaskSequence");

                    //Create TaskSequencePackage instance object
                    IResultObject newTaskSequencePackage = dalconn.WqlConnection.CreateInstance("SMS_TaskSequencePackage");
                    newTaskSequencePackage["PackageType"].LongValue = Package.TASK_SEQUENCE_PACKAGE;
                    newTaskSequencePackage["Name"].StringValue = name;
                    newTaskSequencePackage["Description"].StringValue = description;
                    newTaskSequencePackage["Category"].StringValue = category;
                    // The boot image comes from the instance field, so it must be set through the
                    // constructor or BootImageID before the call.
                    if (!String.IsNullOrEmpty(this._BootImageID))
                        newTaskSequencePackage["BootImageID"].StringValue = this._BootImageID;

                    parameters.Add("TaskSequence", newTaskSequence);
                    parameters.Add("TaskSequencePackage", newTaskSequencePackage);

                    //Save TS Package
                    IResultObject setSequenceMethod = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);

                    //Save the package ID before it is gone
                    newTaskSequencePackage = dalconn.WqlConnection.GetInstance(setSequenceMethod["SavedTaskSequencePackagePath"].StringValue);
                    // The new ID is stored in _ID and returned. The folder move follows only when
                    // a positive root folder ID is configured.
                    _ID = newTaskSequencePackage["PackageID"].StringValue;

                    //Move the package into the Portal folder
                    if (Settings.TSRootFolderID > 0)
                        folder.MoveConsoleFolderItem(this._ID, Folder.SMS_TASKSEQUENCEPACKAGE, 0, Settings.TSRootFolderID);

                    Logging.AddNew(LogType.TaskSequence, "Task Sequence Package successfully created", LogLevel.Information, logUser);
                }
                else
                {
                    // The existing ID is returned; CreateSoftwareTaskSequencePackage then adds its
                    // steps to that package.
                    Logging.AddNew(LogType.TaskSequence, "Task Sequence Package already exits", LogLevel.Warning, logUser);
                }

            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, e.Message + " " + e.Details, LogLevel.Error, logUser);
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.TaskSequence, e.Message, LogLevel.Error, logUser);
            }
            finally
            {
                dalconn.Dispose();
            }

            return _ID;
        }

        /// <summary>
        /// Creates the package under the configured prefix plus _Name. Unlike the create methods,
        /// it sets no PackageType.
        /// </summary>
        public void Save()
        {
            Connection dalconn = new Connection();

            try
            {
                //Name of Task Sequence should be prefixed with value from database.
                string tsName = Settings.TaskSequencePrefix + _Name;

                // The lookup uses the prefixed name, so a package named without the prefix is not
                // detected.
                _ID = GetTaskSequenceID(tsName);
                // Only an empty result creates the package; an existing one is left untouched, and
                // its ID stays in _ID.
                if (_ID == "")
                {
                    Logging.AddNew(LogType.TaskSequence, "**************** Creating TaskSequence ****************", LogLevel.Information, logUser);
                    Logging.AddNew(LogType.TaskSequence, "Name: " + tsName, LogLevel.Information, logUser);

                    dalconn.Connect();

                    Dictionary<string, Object> parameters = new Dictionary<string, Object>();
                    //Create TaskSequence instance object
                    IResultObject newTaskSequence = dalconn.WqlConnection.CreateInstance("SMS_TaskSequence");

                    //Create TaskSequencePackage instance object
                    IResultObject newTaskSequencePackage = dalconn.WqlConnection.CreateInstance("SMS_TaskSequencePackage");
                    // Example: prefix "PRT-" and _Name "Office" give the package name
                    // "PRT-Office", which is also the name looked up above.
                    newTaskSequencePackage["Name"].StringValue = tsName;
                    newTaskSequencePackage["Description"].StringValue = this._Description;
                    newTaskSequencePackage["Category"].StringValue = this._Category;
                    if (!String.IsNullOrEmpty(this._BootImageID))
                        newTaskSequencePackage["BootImageID"].StringValue = this._BootImageID;

                    parameters.Add("TaskSequence", newTaskSequence);
                    parameters.Add("TaskSequencePackage", newTaskSequencePackage);

                    //Save TS Package
                    IResultObject setSequenceMethod = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);

                    //Save the package ID before it is gone
                    newTaskSequencePackage = dalconn.WqlConnection.GetInstance(setSequenceMethod["SavedTaskSequencePackagePath"].StringValue);
                    // Readable afterwards through the ID property, since Save returns nothing.
                    _ID = newTaskSequencePackage["PackageID"].StringValue;

                    //Move the package into the Portal folder
                    if (Settings.TSRootFolderID > 0)
                        folder.MoveConsoleFolderItem(this._ID, Folder.SMS_TASKSEQUENCEPACKAGE, 0, Settings.TSRootFolderID);

                    Logging.AddNew(LogType.TaskSequence, "TaskSequence successfully created", LogLevel.Information, logUser);
                }
                else
                {
                    Logging.AddNew(LogType.TaskSequence, "TaskSequence already exits", LogLevel.Warning, logUser);
                }
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, e.Message + " " + e.Details, LogLevel.Error, logUser);
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.TaskSequence, e.Message, LogLevel.Error, logUser);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Deletes the portal record, then every deployment of the package, any collection named
        /// after a deployment, and finally the package. Without an ID, nothing is removed.
        /// </summary>
        public void DeleteTaskSequence()
        {
            Connection dalconn = new Connection();
            try
            {
                // Connects before the ID check, so even a call without an ID opens a connection.
                dalconn.Connect();

                Logging.AddNew(LogType.TaskSequence, "**************** Deleting TaskSequence *****************", LogLevel.Information, logUser);
                // An empty ID skips every removal; only the two banner lines are logged.
                if (_ID != "")
                {
                    //Delete Package in Database
                    SoftwareItem item = GarneRel.Core.DAL.Software.GetItemByPackageID(_ID);
                    // A missing portal record is not treated as an error; removal of the server
                    // objects goes on.
                    if (item != null)
                    {
                        // The portal record is deleted before the server objects, so a later
                        // failure leaves the package without a portal entry.
                        item.Delete();
                    }

                    // Get the Task Sequence Package
                    IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + _ID + "'");
                    // If the package instance cannot be read, the failure reaches the catch below
                    // before any deployment or the package is removed.
                    string TSName = packageObject["Name"].StringValue;
                    
                    Logging.AddNew(LogType.TaskSequence, "Name: " + TSName, LogLevel.Information, logUser);

                    // Get all ConfigMgr Advertisments (Deployments) for the Task Sequence Package
                    DataTable advertisements = GarneRel.ConfigMgr.Query.GetPackageAdvertisementPrograms(_ID);
                    // One row per deployment of the package: OfferID identifies it for deletion,
                    // and OfferName is used for the log text and the collection name.
                    foreach (DataRow row in advertisements.Rows)
                    {
                        // Delete each advertisment
                        Logging.AddNew(LogType.TaskSequence, "Deleting Deployment '" + row["OfferName"].ToString() + "'.", LogLevel.Information, logUser);
                        advertisement.DeleteDeployment(row["OfferID"].ToString());

                        //TS Advertisements to On Demand Machine Collections might lead to left over collections, so lets delete them
                        //We need to lookup the Portal Deployment and get the collection ID
                        string collectionID = GarneRel.ConfigMgr.Query.GetCollectionID(TSName + " " + row["OfferName"].ToString());
                        // Example: package "Win11" with deployment "Pilot" looks up a collection
                        // named "Win11 Pilot"; when none is found, nothing more is done for that
                        // row.
                        if (!string.IsNullOrEmpty(collectionID))
                        {
                            Logging.AddNew(LogType.TaskSequence, "Deleting on-demand created collection '" + TSName + " " + row["OfferName"].ToString() + "'.", LogLevel.Information, logUser);
                            collection.DeleteCollection(collectionID);
                        }
                    }

                    //Finally delete the Task Sequence Package
                    Logging.AddNew(LogType.TaskSequence, "Deleting Task Sequence package.", LogLevel.Information, logUser);
                    // The package is deleted last, after its deployments.
                    packageObject.Delete();

                    Logging.AddNew(LogType.TaskSequence, "Task Sequence package '" + TSName + "' was deleted.", LogLevel.Information, logUser);

                }
                else
                {
                }
            }
            catch (Exception me)
            {
                // Any failure, from the provider or elsewhere, stops the removal at that point and
                // is logged, not thrown.
                Logging.AddNew(LogType.TaskSequence, "Failed to delete TaskSequence! Error: " + me.Message, LogLevel.Error, logUser);
            }
            finally
            {
                dalconn.Dispose();
                // The closing banner is logged on every path.
                Logging.AddNew(LogType.TaskSequence, "************************************************", LogLevel.Information, logUser);
            }
        }

        /// <summary>
        /// Adds a group container. Its children are added later by passing this group's name as the
        /// placeholder.
        /// </summary>
        public void AddTaskSequenceGroup(string TaskSequencePackageID, GroupSettings groupSettings, string groupNamePlaceholder)
        {
            // This connection is used only to create the embedded group object;
            // AddTaskSequenceStep opens its own connection for the read and the write.
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Task Sequence group '" + groupSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                // An embedded object; it reaches the server only inside the sequence that
                // AddTaskSequenceStep saves.
                IResultObject group = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");
                group["Name"].StringValue = groupSettings.Name;
                group["Description"].StringValue = groupSettings.Description;
                group["Enabled"].BooleanValue = groupSettings.Enabled;
                group["ContinueOnError"].BooleanValue = groupSettings.ContinueOnError;
                // Conditions are optional; null leaves the group unconditional.
                if (groupSettings.ContitionItems != null)
                    group.SetSingleItem("Condition", AddTSConditions(groupSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, group, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceFolder. Error: " + e.Message, LogLevel.Error);
                // Only SMS errors are caught and rethrown, with the message alone. Other
                // exceptions leave the method without being logged, after the finally block
                // disposes the connection.
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Every step is added by a full read-modify-write of the sequence: GetSequence, change the
        /// step tree, then SetSequence. Each call is one round trip, and the steps land in the
        /// order of the calls. A parent group must therefore be added before any step placed in it.
        /// </summary>
        private void AddTaskSequenceStep(string TaskSequencePackageID, IResultObject tsObject, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {

                dalconn.Connect();

                // Path lookup by PackageID; the same object is later passed to SetSequence
                // together with the changed sequence.
                IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + TaskSequencePackageID + "'");
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequencePackage", packageObject);

                //Get TaskSequencePackage object
                IResultObject getSequence = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);

                //Get Task Sequence object
                IResultObject ts = getSequence.GetSingleItem("TaskSequence");

                // If packageObject is null, nothing is changed or saved.
                if (packageObject != null)
                {
                    //Get all steps, for the ParentStepObject has to be set as well
                    //If we do not have the Parent Step Object set, we get a reference not set error
                    bool addedStepToExistingGroup = false;
                    // Only these root steps are written back at the end. Changes to nested groups
                    // reach the server only because the group objects inside this list are changed
                    // in place.
                    List<IResultObject> rootTaskSequenceSteps = ts.GetArrayItems("Steps");
                    // This list also holds the steps collected by earlier calls on the same
                    // instance, because the steps field only grows. That is why callers create a
                    // new TaskSequence before each add.
                    List<Step> tsSteps = GetAllTaskSequenceSteps(rootTaskSequenceSteps);

                    //Check if the step needs to be added to a group
                    foreach (Step stepItem in tsSteps)
                    {
                        // Groups are matched by display name, and the first match wins. With two
                        // groups of the same name, the step always goes into the first one listed.
                        // A name that matches no group yet, including an empty one, sends the step
                        // to the root.
                        if (stepItem.Name == groupNamePlaceholder && stepItem.ObjectClass == "SMS_TaskSequence_Group")
                        {
                            //Found parent group, lets add the step
                            addedStepToExistingGroup = true;

                            // The step is appended, so it becomes the last child of the group.
                            List<Microsoft.ConfigurationManagement.ManagementProvider.IResultObject> steps = stepItem.ResultObject.GetArrayItems("Steps");
                            // tsObject is added to the copy of the group's Steps list; the next
                            // line stores that list back on the group object.
                            steps.Add(tsObject);
                            // This changes the group's ResultObject in place. For a root group
                            // that is the same object held in rootTaskSequenceSteps, so the root
                            // list written below carries the change.
                            stepItem.ResultObject.SetArrayItems("Steps", steps);

                            //If the group has a parent, we need to pass that back up to the parent
                            if (stepItem.ParentStep != null)
                            {
                                // Finds the parent entry by UniqueIdentifier. If none matches, the
                                // next line throws, the general catch logs it, and the sequence is
                                // not saved.
                                Step parentStepGroup = tsSteps.FirstOrDefault(x => x.UniqueIdentifier == stepItem.ParentStep.UniqueIdentifier);
                                List<IResultObject> parentSteps = parentStepGroup.ResultObject.GetArrayItems("Steps");

                                //Let's find the original - now modified - group and remove it
                                bool foundProcessedGroup = false;
                                // The search runs over the parent's own children only.
                                foreach (IResultObject s in parentSteps)
                                {
                                    // The entry in the parent is also found by name, so the first
                                    // same-named sibling is the one replaced.
                                    if (s["Name"].StringValue == stepItem.Name)
                                    {
                                        // The loop breaks right after Remove, so the list is not
                                        // enumerated again once it has been changed.
                                        parentSteps.Remove(s);
                                        foundProcessedGroup = true;
                                        break;
                                    }
                                }

                                //Once we found the step and removed it, lets add the modified version with the group back to the collection
                                if (foundProcessedGroup)
                                {
                                    // Stores the list without the group first, then reads it back
                                    // before the changed copy is appended.
                                    parentStepGroup.ResultObject.SetArrayItems("Steps", parentSteps);

                                    //Now add the modified version back to the collection
                                    parentSteps = parentStepGroup.ResultObject.GetArrayItems("Steps");
                                    // The group is appended after removal, so it moves to the end
                                    // of its parent's children instead of keeping its position.
                                    parentSteps.Add(stepItem.ResultObject);

                                    parentStepGroup.ResultObject.SetArrayItems("Steps", parentSteps);
                                }
                            }

                            // Stops at the first matching group, so a step is never placed in two
                            // groups.
                            break;
                        }
                    }
                    //If we did not add the step to any existing group, add it to the root
                    if (!addedStepToExistingGroup)
                    {
                        //Add new Step to the collection
                        rootTaskSequenceSteps.Add(tsObject);
                    }

                    //Save the Steps
                    ts.SetArrayItems("Steps", rootTaskSequenceSteps);

                    // A new dictionary, because the first one held only the package for
                    // GetSequence.
                    parameters = new Dictionary<string, object>();
                    parameters.Add("TaskSequence", ts);
                    parameters.Add("TaskSequencePackage", packageObject);

                    //Save TaskSequencePackage
                    IResultObject setSequenceMethod = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);

                    //Get TaskSequence - we need the path to make changes
                    packageObject = dalconn.WqlConnection.GetInstance(setSequenceMethod["SavedTaskSequencePackagePath"].StringValue);
                }

            }
            catch (SmsException e)
            {
                // SMS errors are rethrown with the message alone; the public Add methods log them
                // again and rethrow them once more.
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceStep. Error: " + e.Details, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            catch (Exception e)
            {
                // Other failures are logged and swallowed, so the caller carries on as if the step
                // had been added.
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceStep. Error: " + e.Message, LogLevel.Error);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds an SMS_TaskSequence_CaptureWindowsSettingsAction from the settings and adds it
        /// under the named group. It shares its name with the ApplyWindowsSettings overload; the
        /// argument type decides which one runs.
        /// </summary>
        public void AddTaskSequenceWindowsSettings(string TaskSequencePackageID, CaptureWindowsSettings windowsSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Capture Windows Setting step '" + windowsSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject windows = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_CaptureWindowsSettingsAction");
                windows["Name"].StringValue = windowsSettings.Name;
                windows["Description"].StringValue = windowsSettings.Description;
                windows["Enabled"].BooleanValue = windowsSettings.Enabled;
                windows["ContinueOnError"].BooleanValue = windowsSettings.ContinueOnError;
                windows["MigrateComputerName"].BooleanValue = windowsSettings.MigrateComputerName;
                windows["MigrateRegistrationInfo"].BooleanValue = windowsSettings.MigrateRegistrationInfo;
                windows["MigrateTimeZone"].BooleanValue = windowsSettings.MigrateTimeZone;
                // SupportedEnvironment is written as the enum name, for example "WinPEandFullOS".
                windows["SupportedEnvironment"].StringValue = windowsSettings.SupportedEnvironment.ToString();
                // Conditions are optional; a null list leaves the step unconditional.
                if (windowsSettings.ContitionItems != null)
                    windows.SetSingleItem("Condition", AddTSConditions(windowsSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, windows, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceWindowsSettings. Error: " + e.Message, LogLevel.Error);
                // Rethrows with the message only; the original exception's stack and Details are
                // not kept.
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Capture counterpart of the ApplyNetworkSettings overload; it writes the two Migrate
        /// flags and the Timeout.
        /// </summary>
        public void AddTaskSequenceNetworkSettings(string TaskSequencePackageID, CaptureNetworkSettings networkSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Capture Network Setting step '" + networkSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject network = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_CaptureNetworkSettingsAction");
                network["Name"].StringValue = networkSettings.Name;
                network["Description"].StringValue = networkSettings.Description;
                network["Enabled"].BooleanValue = networkSettings.Enabled;
                network["ContinueOnError"].BooleanValue = networkSettings.ContinueOnError;
                network["SupportedEnvironment"].StringValue = networkSettings.SupportedEnvironment.ToString();
                // Timeout comes from the settings object as an integer; this method gives it no
                // default.
                network["Timeout"].IntegerValue = networkSettings.Timeout;
                network["MigrateAdapterSettings"].BooleanValue = networkSettings.MigrateAdapterSettings;
                network["MigrateNetworkMembership"].BooleanValue = networkSettings.MigrateNetworkMembership;
                if (networkSettings.ContitionItems != null)
                    network.SetSingleItem("Condition", AddTSConditions(networkSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, network, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceNetworkSettings. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the request-storage action used for both capture and restore; RequestType picks
        /// which one.
        /// </summary>
        public void AddTaskSequenceUserState(string TaskSequencePackageID, RequestStateStoreSettings stateStoreSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Capture User State step '" + stateStoreSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject stateStore = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RequestStateStoreAction");
                stateStore["Name"].StringValue = stateStoreSettings.Name;
                stateStore["Description"].StringValue = stateStoreSettings.Description;
                stateStore["Enabled"].BooleanValue = stateStoreSettings.Enabled;
                stateStore["ContinueOnError"].BooleanValue = stateStoreSettings.ContinueOnError;
                stateStore["SupportedEnvironment"].StringValue = stateStoreSettings.SupportedEnvironment.ToString();
                stateStore["Timeout"].IntegerValue = stateStoreSettings.Timeout;
                stateStore["FallbackToNAA"].BooleanValue = stateStoreSettings.FallbackToNAA;
                // Written as the enum name, "capture" or "restore" as the builders above use them.
                stateStore["RequestType"].StringValue = stateStoreSettings.RequestType.ToString();
                // Zero means unset and falls back to 3 retries and a 60-second wait.
                stateStore["SMPRetryCount"].IntegerValue = (stateStoreSettings.SMPRetryCount != 0 ? stateStoreSettings.SMPRetryCount : 3);
                // Example: SMPRetryTime 0 becomes 60, while SMPRetryTime 30 stays 30.
                stateStore["SMPRetryTime"].IntegerValue = (stateStoreSettings.SMPRetryTime != 0 ? stateStoreSettings.SMPRetryTime : 60);
                if (stateStoreSettings.ContitionItems != null)
                    stateStore.SetSingleItem("Condition", AddTSConditions(stateStoreSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, stateStore, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceUserState. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the capture action that points at the package in UsmtPackageID.
        /// </summary>
        public void AddTaskSequenceCaptureUserFiles(string TaskSequencePackageID, CaptureUserStateSettings userStateSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Capture User Files step '" + userStateSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject captureUserFiles = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_CaptureUserStateAction");
                captureUserFiles["Name"].StringValue = userStateSettings.Name;
                captureUserFiles["Description"].StringValue = userStateSettings.Description;
                captureUserFiles["Enabled"].BooleanValue = userStateSettings.Enabled;
                captureUserFiles["ContinueOnError"].BooleanValue = userStateSettings.ContinueOnError;
                captureUserFiles["SupportedEnvironment"].StringValue = userStateSettings.SupportedEnvironment.ToString();
                captureUserFiles["Timeout"].IntegerValue = userStateSettings.Timeout;
                // Written without a null check; the OSD builder passes an empty array.
                captureUserFiles["ConfigFiles"].StringArrayValue = userStateSettings.ConfigFiles;
                captureUserFiles["ContinueOnLockedFiles"].BooleanValue = userStateSettings.ContinueOnLockedFiles;
                captureUserFiles["EnableVerboseLogging"].BooleanValue = userStateSettings.EnableVerboseLogging;
                captureUserFiles["OfflineUserState"].BooleanValue = userStateSettings.OfflineUserState;
                captureUserFiles["SkipEncryptedFiles"].BooleanValue = userStateSettings.SkipEncryptedFiles;
                captureUserFiles["UseHardlinks"].BooleanValue = userStateSettings.UseHardlinks;
                captureUserFiles["FileAccess"].StringValue = userStateSettings.FileAccess.ToString();
                // Mode and FileAccess are stored as enum names.
                captureUserFiles["Mode"].StringValue = userStateSettings.Mode.ToString();
                captureUserFiles["UsmtPackageID"].StringValue = userStateSettings.UsmtPackageID;
                if (userStateSettings.ContitionItems != null)
                    captureUserFiles.SetSingleItem("Condition", AddTSConditions(userStateSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, captureUserFiles, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceCaptureUserFiles. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the restore action. Unlike capture, it writes local account settings and
        /// ContinueOnRestore.
        /// </summary>
        public void AddTaskSequenceRestoreUserState(string TaskSequencePackageID, RestoreUserStateSettings restoreUserStateSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Restore User State step '" + restoreUserStateSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject restoreState = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RestoreUserStateAction");
                restoreState["Name"].StringValue = restoreUserStateSettings.Name;
                restoreState["Description"].StringValue = restoreUserStateSettings.Description;
                restoreState["Enabled"].BooleanValue = restoreUserStateSettings.Enabled;
                restoreState["ContinueOnError"].BooleanValue = restoreUserStateSettings.ContinueOnError;
                restoreState["SupportedEnvironment"].StringValue = restoreUserStateSettings.SupportedEnvironment.ToString();
                restoreState["Timeout"].IntegerValue = restoreUserStateSettings.Timeout;
                // ConfigFiles is optional here, while the capture step always writes its array.
                if( restoreUserStateSettings.ConfigFiles != null )
                    restoreState["ConfigFiles"].StringArrayValue = restoreUserStateSettings.ConfigFiles.ToArray();
                restoreState["ContinueOnRestore"].BooleanValue = restoreUserStateSettings.ContinueOnRestore;
                restoreState["EnableVerboseLogging"].BooleanValue = restoreUserStateSettings.EnableVerboseLogging;
                restoreState["LocalAccounts"].BooleanValue = restoreUserStateSettings.LocalAccounts;
                restoreState["LocalAccountPassword"].StringValue = restoreUserStateSettings.LocalAccountPassword;
                // Uses the property name UsmtRestorePackageID, not the UsmtPackageID of the
                // capture action.
                restoreState["UsmtRestorePackageID"].StringValue = restoreUserStateSettings.UsmtRestorePackageID;
                restoreState["Mode"].StringValue = restoreUserStateSettings.Mode.ToString();
                if (restoreUserStateSettings.ContitionItems != null)
                    restoreState.SetSingleItem("Condition", AddTSConditions(restoreUserStateSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, restoreState, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceRestoreUserState. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the release action; beyond the common fields it writes nothing else.
        /// </summary>
        public void AddTaskSequenceReleaseUserState(string TaskSequencePackageID, ReleaseStateStoreSettings releaseStateSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Release User State step '" + releaseStateSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject releaseState = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ReleaseStateStoreAction");
                releaseState["Name"].StringValue = releaseStateSettings.Name;
                releaseState["Description"].StringValue = releaseStateSettings.Description;
                releaseState["Enabled"].BooleanValue = releaseStateSettings.Enabled;
                releaseState["ContinueOnError"].BooleanValue = releaseStateSettings.ContinueOnError;
                releaseState["SupportedEnvironment"].StringValue = releaseStateSettings.SupportedEnvironment.ToString();
                releaseState["Timeout"].IntegerValue = releaseStateSettings.Timeout;
                if (releaseStateSettings.ContitionItems != null)
                    releaseState.SetSingleItem("Condition", AddTSConditions(releaseStateSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, releaseState, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceReleaseUserState. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds a set-variable action that stores VariableValue under VariableName.
        /// </summary>
        public void AddTaskSequenceVariable(string TaskSequencePackageID, SetVariableSettings variableSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Task Sequence Variable step '" + variableSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject variable = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetVariableAction");
                variable["Name"].StringValue = variableSettings.Name;
                variable["Description"].StringValue = variableSettings.Description;
                variable["Enabled"].BooleanValue = variableSettings.Enabled;
                variable["ContinueOnError"].BooleanValue = variableSettings.ContinueOnError;
                variable["SupportedEnvironment"].StringValue = variableSettings.SupportedEnvironment.ToString();
                variable["Timeout"].IntegerValue = variableSettings.Timeout;
                variable["VariableName"].StringValue = variableSettings.VariableName;
                variable["VariableValue"].StringValue = variableSettings.VariableValue;
                if (variableSettings.ContitionItems != null)
                    variable.SetSingleItem("Condition", AddTSConditions(variableSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, variable, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceVariable. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the offline BitLocker action; which destination fields are written depends on
        /// DestinationType.
        /// </summary>
        public void AddTaskSequencePreProvisionBitLocker(string TaskSequencePackageID, PreprovisionBitLockerSettings preprovisonBitLockerSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding BitLocker preprovision step '" + preprovisonBitLockerSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject preProvision = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_OfflineEnableBitLockerAction");
                preProvision["Name"].StringValue = preprovisonBitLockerSettings.Name;
                preProvision["Description"].StringValue = preprovisonBitLockerSettings.Description;
                preProvision["Enabled"].BooleanValue = preprovisonBitLockerSettings.Enabled;
                preProvision["ContinueOnError"].BooleanValue = preprovisonBitLockerSettings.ContinueOnError;
                preProvision["SupportedEnvironment"].StringValue = preprovisonBitLockerSettings.SupportedEnvironment.ToString();
                preProvision["Timeout"].IntegerValue = preprovisonBitLockerSettings.Timeout;

                // Only the fields for the chosen destination are written. NextPartition, or any
                // other value, writes none.
                switch (preprovisonBitLockerSettings.DestinationType)
                {
                    case OSDestination.Disk:
                        // Disk destinations need both the disk number and the partition number.
                        preProvision["DestinationDisk"].IntegerValue = preprovisonBitLockerSettings.DestinationDisk;
                        preProvision["DestinationPartition"].IntegerValue = preprovisonBitLockerSettings.DestinationPartition;
                        break;
                    case OSDestination.Drive:
                        preProvision["DestinationLogicalDrive"].StringValue = preprovisonBitLockerSettings.DestinationLogicalDrive;
                        break;
                    case OSDestination.Variable:
                        preProvision["DestinationVariable"].StringValue = preprovisonBitLockerSettings.DestinationVariable;
                        break;
                }
                preProvision["SkipWhenTPMInvalid"].BooleanValue = preprovisonBitLockerSettings.SkipWhenTPMInvalid;
                if (preprovisonBitLockerSettings.ContitionItems != null)
                    preProvision.SetSingleItem("Condition", AddTSConditions(preprovisonBitLockerSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, preProvision, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequencePreProvisionBitLocker. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the enable-BitLocker action; all of its BitLocker fields are written
        /// unconditionally.
        /// </summary>
        public void AddTaskSequenceEnableBitLocker(string TaskSequencePackageID, EnableBitLockerSettings bitLockerSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding BitLocker enabling step '" + bitLockerSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject enableBitlocker = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_EnableBitLockerAction");
                enableBitlocker["Name"].StringValue = bitLockerSettings.Name;
                enableBitlocker["Description"].StringValue = bitLockerSettings.Description;
                enableBitlocker["Enabled"].BooleanValue = bitLockerSettings.Enabled;
                enableBitlocker["ContinueOnError"].BooleanValue = bitLockerSettings.ContinueOnError;
                enableBitlocker["SupportedEnvironment"].StringValue = bitLockerSettings.SupportedEnvironment.ToString();
                enableBitlocker["Timeout"].IntegerValue = bitLockerSettings.Timeout;
                // Enum names for the recovery password type and the key protector mode.
                enableBitlocker["CreateRecoveryPassword"].StringValue = bitLockerSettings.CreateRecoveryPassword.ToString();
                enableBitlocker["Mode"].StringValue = bitLockerSettings.Mode.ToString();
                enableBitlocker["PIN"].StringValue = bitLockerSettings.PIN;
                enableBitlocker["StartupKeyDrive"].StringValue = bitLockerSettings.StartupKeyDrive;
                enableBitlocker["TargetDrive"].StringValue = bitLockerSettings.TargetDrive;
                enableBitlocker["WaitForEncryption"].BooleanValue = bitLockerSettings.WaitForEncryption;
                if (bitLockerSettings.ContitionItems != null)
                    enableBitlocker.SetSingleItem("Condition", AddTSConditions(bitLockerSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, enableBitlocker, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceEnableBitLocker. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the disable-BitLocker action; TargetDrive is its only optional field.
        /// </summary>
        public void AddTaskSequenceDisableBitLocker(string TaskSequencePackageID, DisableBitlockerSettings disableBitlockerSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding BitLocker disable step '" + disableBitlockerSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject disableBitlocker = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_DisableBitLockerAction");
                disableBitlocker["Name"].StringValue = disableBitlockerSettings.Name;
                disableBitlocker["Description"].StringValue = disableBitlockerSettings.Description;
                disableBitlocker["Enabled"].BooleanValue = disableBitlockerSettings.Enabled;
                disableBitlocker["ContinueOnError"].BooleanValue = disableBitlockerSettings.ContinueOnError;
                disableBitlocker["SupportedEnvironment"].StringValue = disableBitlockerSettings.SupportedEnvironment.ToString();
                disableBitlocker["Timeout"].IntegerValue = disableBitlockerSettings.Timeout;
                // An empty target drive is left unset on the step.
                if (!String.IsNullOrEmpty(disableBitlockerSettings.TargetDrive))
                    disableBitlocker["TargetDrive"].StringValue = disableBitlockerSettings.TargetDrive;
                if (disableBitlockerSettings.ContitionItems != null)
                    disableBitlocker.SetSingleItem("Condition", AddTSConditions(disableBitlockerSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, disableBitlocker, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceDisableBitLocker. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the reboot action with its target, message text and message timeout.
        /// </summary>
        public void AddTaskSequenceRestart(string TaskSequencePackageID, RebootSettings restartSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding restart step '" + restartSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject restart = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RebootAction");
                restart["Name"].StringValue = restartSettings.Name;
                restart["Description"].StringValue = restartSettings.Description;
                restart["Enabled"].BooleanValue = restartSettings.Enabled;
                restart["ContinueOnError"].BooleanValue = restartSettings.ContinueOnError; 
                restart["SupportedEnvironment"].StringValue = restartSettings.SupportedEnvironment.ToString();
                restart["Timeout"].IntegerValue = restartSettings.Timeout;
                // Written as the enum name, which is "WinPE" in the OSD builder.
                restart["Target"].StringValue = restartSettings.Target.ToString();
                restart["Message"].StringValue = restartSettings.Message;
                restart["MessageTimeout"].IntegerValue = restartSettings.MessageTimeout;
                if (restartSettings.ContitionItems != null)
                    restart.SetSingleItem("Condition", AddTSConditions(restartSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, restart, groupNamePlaceholder);

            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceRestart. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the partition action and one SMS_TaskSequence_PartitionSettings object for each
        /// requested partition.
        /// </summary>
        public void AddTaskSequencePartitionDisk(string TaskSequencePackageID, PartitionDiskSettings partitionSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding partition disk step '" + partitionSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject partitionDisk = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionDiskAction");
                partitionDisk["Name"].StringValue = partitionSettings.Name;
                partitionDisk["Description"].StringValue = partitionSettings.Description;
                partitionDisk["Enabled"].BooleanValue = partitionSettings.Enabled;
                partitionDisk["ContinueOnError"].BooleanValue = partitionSettings.ContinueOnError;
                partitionDisk["SupportedEnvironment"].StringValue = partitionSettings.SupportedEnvironment.ToString();
                partitionDisk["Timeout"].IntegerValue = partitionSettings.Timeout;
                // Disk number as an integer; the OSD builder passes 0 for both layouts.
                partitionDisk["DiskIndex"].IntegerValue = partitionSettings.DiskIndex;
                partitionDisk["DiskType"].StringValue = partitionSettings.DiskType.ToString();
                partitionDisk["PartitionStyle"].StringValue = partitionSettings.PartitionStyle.ToString();
                partitionDisk["PartitionStyle"].StringValue = partitionSettings.PartitionStyle.ToString();
                partitionDisk["DiskpartBiosCompatibilityMode"].BooleanValue = partitionSettings.DiskpartBiosCompatibilityMode;
                partitionDisk["GPTBootDisk"].BooleanValue = partitionSettings.GPTBootDisk;

                // Partition objects are created in list order, and that order is the order they
                // are written to the disk.
                if (partitionSettings.Partitions != null)
                {
                    // New partitions are appended to whatever array the new action already holds.
                    List<IResultObject> partitions = partitionDisk.GetArrayItems("Partitions");

                    foreach (PartitionSettings partition in partitionSettings.Partitions)
                    {
                        // Each partition gets its own embedded object, created on this method's
                        // connection.
                        IResultObject part = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionSettings");
                        part["AssignVolumeLetter"].BooleanValue = partition.AssignVolumeLetter;
                        part["Bootable"].BooleanValue = partition.Bootable;
                        part["FileSystem"].StringValue = partition.FileSystem.ToString();
                        part["QuickFormat"].BooleanValue = partition.QuickFormat;
                        // Size means something only together with SizeUnits, for example 500 with
                        // MB or 99 with Percent.
                        part["Size"].IntegerValue = partition.Size;
                        part["SizeUnits"].StringValue = partition.SizeUnits.ToString();
                        part["Type"].StringValue = partition.Type.ToString();
                        // Written even when the settings hold null; the OSD builder does not set
                        // it.
                        part["VolumeLetterVariable"].StringValue = partition.VolumeLetterVariable;
                        part["VolumeName"].StringValue = partition.VolumeName;
                        partitions.Add(part);
                    }

                    // Stores the filled list back on the action.
                    partitionDisk.SetArrayItems("Partitions", partitions);
                }
                if (partitionSettings.ContitionItems != null)
                    partitionDisk.SetSingleItem("Condition", AddTSConditions(partitionSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, partitionDisk, groupNamePlaceholder);

            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceRestart. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the apply-OS action; the destination and source fields are written by two
        /// separate switches.
        /// </summary>
        public void AddTaskSequenceApplyOS(string TaskSequencePackageID, ApplyOperatingSystemSettings applyOSSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding apply Operating System step '" + applyOSSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject applyOS = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyOperatingSystemAction");
                applyOS["Name"].StringValue = applyOSSettings.Name;
                applyOS["Description"].StringValue = applyOSSettings.Description;
                applyOS["Enabled"].BooleanValue = applyOSSettings.Enabled;
                applyOS["ContinueOnError"].BooleanValue = applyOSSettings.ContinueOnError;
                applyOS["SupportedEnvironment"].StringValue = applyOSSettings.SupportedEnvironment.ToString();
                applyOS["Timeout"].IntegerValue = applyOSSettings.Timeout;
                applyOS["ConfigFileName"].StringValue = applyOSSettings.ConfigFileName;
                applyOS["ConfigFilePackage"].StringValue = applyOSSettings.ConfigFilePackage;
                applyOS["RunFromNet"].BooleanValue = applyOSSettings.RunFromNet;

                // Same destination switch as the pre-provision method: NextPartition, or any value
                // not listed, writes nothing.
                switch (applyOSSettings.DestinationType)
                {
                    case OSDestination.Disk:
                        applyOS["DestinationDisk"].IntegerValue = applyOSSettings.DestinationDisk;
                        applyOS["DestinationPartition"].IntegerValue = applyOSSettings.DestinationPartition;
                        break;
                    case OSDestination.Drive:
                        applyOS["DestinationLogicalDrive"].StringValue = applyOSSettings.DestinationLogicalDrive;
                        break;
                    case OSDestination.Variable:
                        applyOS["DestinationVariable"].StringValue = applyOSSettings.DestinationVariable;
                        break;
                }
                // Image sources send the image package and index; installation sources send the
                // install package and edition index.
                switch (applyOSSettings.ApplySourceType)
                {
                    case OSApplySource.Image:
                        applyOS["ImageIndex"].IntegerValue = applyOSSettings.ImageIndex;
                        applyOS["ImagePackageID"].StringValue = applyOSSettings.ImagePackageID;
                        break;
                    case OSApplySource.Installation:
                        applyOS["InstallPackageID"].StringValue = applyOSSettings.InstallPackageID;
                        applyOS["InstallEditionIndex"].IntegerValue = applyOSSettings.InstallEditionIndex;
                        break;
                }
                if (applyOSSettings.ContitionItems != null)
                    applyOS.SetSingleItem("Condition", AddTSConditions(applyOSSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, applyOS, groupNamePlaceholder);

            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceApplyOS. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// The ApplyWindowsSettings overload writes registration, product key, password and time
        /// zone fields.
        /// </summary>
        public void AddTaskSequenceWindowsSettings(string TaskSequencePackageID, ApplyWindowsSettings applyWindowsSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding apply Windows step '" + applyWindowsSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject settings = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyWindowsSettingsAction");
                settings["Name"].StringValue = applyWindowsSettings.Name;
                settings["Description"].StringValue = applyWindowsSettings.Description;
                settings["Enabled"].BooleanValue = applyWindowsSettings.Enabled;
                settings["ContinueOnError"].BooleanValue = applyWindowsSettings.ContinueOnError;
                settings["SupportedEnvironment"].StringValue = applyWindowsSettings.SupportedEnvironment.ToString();
                settings["Timeout"].IntegerValue = applyWindowsSettings.Timeout;
                settings["AdminPassword"].StringValue = applyWindowsSettings.AdminPassword;
                settings["ComputerName"].StringValue = applyWindowsSettings.ComputerName;
                settings["ProductKey"].StringValue = applyWindowsSettings.ProductKey;
                settings["RandomAdminPassword"].BooleanValue = applyWindowsSettings.RandomAdminPassword;
                settings["RegisteredOrgName"].StringValue = applyWindowsSettings.RegisteredOrgName;
                settings["RegisteredUserName"].StringValue = applyWindowsSettings.RegisteredUserName;
                // Server licensing fields are sent only when a mode is specified.
                if (applyWindowsSettings.ServerLicenseMode != ServerLicenseMode.None)
                {
                    // Example: ServerLicenseMode None skips both fields; any other value writes
                    // the limit and the mode name.
                    settings["ServerLicenseConnectionLimit"].IntegerValue = applyWindowsSettings.ServerLicenseConnectionLimit;
                    settings["ServerLicenseMode"].StringValue = applyWindowsSettings.ServerLicenseMode.ToString();
                }
                // Written as given; the OSD builder passes the server's standard time zone name.
                settings["TimeZone"].StringValue = applyWindowsSettings.TimeZone;
                if (applyWindowsSettings.ContitionItems != null)
                    settings.SetSingleItem("Condition", AddTSConditions(applyWindowsSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, settings, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceWindowsSettings. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// The ApplyNetworkSettings overload writes the join settings, optional DNS suffixes and
        /// one embedded object per adapter.
        /// </summary>
        public void AddTaskSequenceNetworkSettings(string TaskSequencePackageID, ApplyNetworkSettings applyNetworkSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Network step '" + applyNetworkSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject network = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyNetworkSettingsAction");
                network["Name"].StringValue = applyNetworkSettings.Name;
                network["Description"].StringValue = applyNetworkSettings.Description;
                network["Enabled"].BooleanValue = applyNetworkSettings.Enabled;
                network["ContinueOnError"].BooleanValue = applyNetworkSettings.ContinueOnError;
                network["SupportedEnvironment"].StringValue = applyNetworkSettings.SupportedEnvironment.ToString();
                network["Timeout"].IntegerValue = applyNetworkSettings.Timeout;
                // DNS suffixes are written only when a list is given.
                if (applyNetworkSettings.DNSSuffixSearchOrder != null)
                    network["DNSSuffixSearchOrder"].StringArrayValue = applyNetworkSettings.DNSSuffixSearchOrder.ToArray();
                network["EnableTCPIPFiltering"].BooleanValue = applyNetworkSettings.EnableTCPIPFiltering;
                // The join type is stored as its integer value, unlike the other enums in this
                // file, which are stored as names.
                network["NetworkJoinType"].IntegerValue = (int)applyNetworkSettings.NetworkJoinType;

                // Only the fields for the chosen join type are written.
                switch (applyNetworkSettings.NetworkJoinType) 
	            {
                    // A domain join writes the domain name, OU, account and password.
                    case JoinType.Domain:
                        network["DomainName"].StringValue = applyNetworkSettings.DomainName;
                        network["DomainOUName"].StringValue = applyNetworkSettings.DomainOUName;
                        network["DomainPassword"].StringValue = applyNetworkSettings.DomainPassword;
                        network["DomainUsername"].StringValue = applyNetworkSettings.DomainUsername;
                        break;
                    case JoinType.Workgroup:
                        network["WorkgroupName"].StringValue = applyNetworkSettings.WorkgroupName;
                        break;
                }
                // Adapters are optional; when given, each becomes an
                // SMS_TaskSequence_NetworkAdapterSettings object, appended in list order.
                if (applyNetworkSettings.Adapters != null)
                {
                    List<IResultObject> networkAdapters = network.GetArrayItems("Adapters");
                    foreach (NetworkAdapterSettings networkAdapterSetting in applyNetworkSettings.Adapters)
                    {
                        IResultObject adapter = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_NetworkAdapterSettings");
                        adapter["DNSServerList"].StringArrayValue = networkAdapterSetting.DNSServerList;
                        adapter["EnableDHCP"].BooleanValue = networkAdapterSetting.EnableDHCP;
                        adapter["EnableDNSRegistration"].BooleanValue = networkAdapterSetting.EnableDNSRegistration;
                        adapter["EnableFullDNSRegistration"].BooleanValue = networkAdapterSetting.EnableFullDNSRegistration;
                        adapter["EnableIPProtocolFiltering"].BooleanValue = networkAdapterSetting.EnableIPProtocolFiltering;
                        adapter["EnableLMHOSTS"].BooleanValue = networkAdapterSetting.EnableLMHOSTS;
                        adapter["EnableTCPFiltering"].BooleanValue = networkAdapterSetting.EnableTCPFiltering;
                        adapter["EnableUDPFiltering"].BooleanValue = networkAdapterSetting.EnableUDPFiltering;
                        adapter["EnableWINS"].BooleanValue = networkAdapterSetting.EnableWINS;
                        adapter["GatewayCostMetric"].IntegerValue = networkAdapterSetting.GatewayCostMetric;
                        adapter["Gateways"].StringArrayValue = networkAdapterSetting.Gateways;
                        adapter["Index"].IntegerValue = networkAdapterSetting.Index;
                        adapter["IPAddressList"].StringArrayValue = networkAdapterSetting.IPAddressList;
                        adapter["IPProtocolFilterList"].StringArrayValue = networkAdapterSetting.IPProtocolFilterList;
                        adapter["MACAddress"].StringValue = networkAdapterSetting.MACAddress;
                        adapter["Name"].StringValue = networkAdapterSetting.Name;
                        adapter["SubnetMask"].StringArrayValue = networkAdapterSetting.SubnetMask;
                        // The port lists use IntegerArrayValue; the other list fields are string
                        // arrays.
                        adapter["TCPFilterPortList"].IntegerArrayValue = networkAdapterSetting.TCPFilterPortList;
                        adapter["TcpipNetbiosOptions"].IntegerValue = networkAdapterSetting.TcpipNetbiosOptions;
                        adapter["UDPFilterPortList"].IntegerArrayValue = networkAdapterSetting.UDPFilterPortList;
                        adapter["WINSServerList"].StringArrayValue = networkAdapterSetting.WINSServerList;
                        networkAdapters.Add(adapter);
                    }
                    network.SetArrayItems("Adapters", networkAdapters);
                }
                if (applyNetworkSettings.ContitionItems != null)
                    network.SetSingleItem("Condition", AddTSConditions(applyNetworkSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, network, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceNetworkSettings. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the automatic driver action; CategoryList is its only optional field.
        /// </summary>
        public void AddTaskSequenceDrivers(string TaskSequencePackageID, AutoApplyDriverSettings applyDriverSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Auto Apply Drivers step '" + applyDriverSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject autoDrivers = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_AutoApplyAction");
                autoDrivers["Name"].StringValue = applyDriverSettings.Name;
                autoDrivers["Description"].StringValue = applyDriverSettings.Description;
                autoDrivers["Enabled"].BooleanValue = applyDriverSettings.Enabled;
                autoDrivers["ContinueOnError"].BooleanValue = applyDriverSettings.ContinueOnError;
                autoDrivers["SupportedEnvironment"].StringValue = applyDriverSettings.SupportedEnvironment.ToString();
                autoDrivers["Timeout"].IntegerValue = applyDriverSettings.Timeout;
                if (applyDriverSettings.CategoryList != null)
                    autoDrivers["CategoryList"].StringArrayValue = applyDriverSettings.CategoryList.ToArray();
                autoDrivers["BestMatch"].BooleanValue = applyDriverSettings.BestMatch;
                autoDrivers["UnsignedDriver"].BooleanValue = applyDriverSettings.UnsignedDriver;
                if (applyDriverSettings.ContitionItems != null)
                    autoDrivers.SetSingleItem("Condition", AddTSConditions(applyDriverSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, autoDrivers, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceDrivers. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the SMS_TaskSequence_SetupWindowsAndSMSAction step with the client package and
        /// its install properties.
        /// </summary>
        public void AddTaskSequenceConfigMgr(string TaskSequencePackageID, SetupWindowsAndConfigMgrSettings configMgrSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding ConfigMgr step '" + configMgrSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject autoDrivers = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetupWindowsAndSMSAction");
                autoDrivers["Name"].StringValue = configMgrSettings.Name;
                autoDrivers["Description"].StringValue = configMgrSettings.Description;
                autoDrivers["Enabled"].BooleanValue = configMgrSettings.Enabled;
                autoDrivers["ContinueOnError"].BooleanValue = configMgrSettings.ContinueOnError;
                autoDrivers["SupportedEnvironment"].StringValue = configMgrSettings.SupportedEnvironment.ToString();
                autoDrivers["Timeout"].IntegerValue = configMgrSettings.Timeout;
                autoDrivers["ClientInstallProperties"].StringValue = configMgrSettings.ClientInstallProperties;
                autoDrivers["ClientPackageID"].StringValue = configMgrSettings.ClientPackageID;
                // The property is written only if the class exposes it.
                if (autoDrivers["ClientPreProductionPackageID"] != null)
                    autoDrivers["ClientPreProductionPackageID"].StringValue = configMgrSettings.ClientPreProductionPackageID;
                if (configMgrSettings.ContitionItems != null)
                    autoDrivers.SetSingleItem("Condition", AddTSConditions(configMgrSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, autoDrivers, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceConfigMgr. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the update action; RetryCount is sent as a string and Target as the enum name.
        /// </summary>
        public void AddTaskSequenceInstallUpdates(string TaskSequencePackageID, InstallUpdateSettings installUpdatesSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Install Updates step '" + installUpdatesSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject installUpdates = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallUpdateAction");
                installUpdates["Name"].StringValue = installUpdatesSettings.Name;
                installUpdates["Description"].StringValue = installUpdatesSettings.Description;
                installUpdates["Enabled"].BooleanValue = installUpdatesSettings.Enabled;
                installUpdates["ContinueOnError"].BooleanValue = installUpdatesSettings.ContinueOnError;
                installUpdates["SupportedEnvironment"].StringValue = installUpdatesSettings.SupportedEnvironment.ToString();
                installUpdates["Timeout"].IntegerValue = installUpdatesSettings.Timeout;
                installUpdates["RetryCount"].StringValue = installUpdatesSettings.RetryCount;
                // UseCache is passed through from the settings; the OSD builder does not set it.
                installUpdates["UseCache"].BooleanValue = installUpdatesSettings.UseCache;
                installUpdates["Target"].StringValue = installUpdatesSettings.Target.ToString();
                if (installUpdatesSettings.ContitionItems != null)
                    installUpdates.SetSingleItem("Condition", AddTSConditions(installUpdatesSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, installUpdates, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceInstallUpdates. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the application action; ApplicationName may hold several comma-separated model
        /// names.
        /// </summary>
        public void AddTaskSequenceInstallApplications(string TaskSequencePackageID, InstallApplicationSettings installApplicationSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Install Applications step '" + installApplicationSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject installApp = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallApplicationAction");
                installApp["Name"].StringValue = installApplicationSettings.Name;
                installApp["Description"].StringValue = installApplicationSettings.Description;
                installApp["Enabled"].BooleanValue = installApplicationSettings.Enabled;
                installApp["ContinueOnError"].BooleanValue = installApplicationSettings.ContinueOnError;
                installApp["SupportedEnvironment"].StringValue = installApplicationSettings.SupportedEnvironment.ToString();
                installApp["Timeout"].IntegerValue = installApplicationSettings.Timeout;
                installApp["ApplicationName"].StringValue = installApplicationSettings.ApplicationName;
                installApp["BaseVariableName"].StringValue = installApplicationSettings.BaseVariableName;
                installApp["ContinueOnInstallError"].BooleanValue = installApplicationSettings.ContinueOnInstallError;
                // NumApps is written as given; the builders in this class do not set it.
                installApp["NumApps"].IntegerValue = installApplicationSettings.NumApps;

                // Optional per-application details, each added as an
                // SMS_TaskSequence_ApplicationInfo object.
                if (installApplicationSettings.AppInfo != null)
                {
                    List<IResultObject> appInfoItems = installApp.GetArrayItems("AppInfo");
                    foreach (ApplicationInfo appInfo in installApplicationSettings.AppInfo)
                    {
                        IResultObject appInfoItem = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplicationInfo");
                        appInfoItem["Name"].StringValue = appInfo.Name;
                        appInfoItem["DisplayName"].StringValue = appInfo.DisplayName;
                        appInfoItem["Description"].StringValue = appInfo.Description;
                        appInfoItems.Add(appInfoItem);
                    }
                    installApp.SetArrayItems("AppInfo", appInfoItems);
                }

                if (installApplicationSettings.ContitionItems != null)
                    installApp.SetSingleItem("Condition", AddTSConditions(installApplicationSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, installApp, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceInstallApplications. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Builds the install-package action that runs ProgramName from PackageID.
        /// </summary>
        public void AddTaskSequenceInstallPackage(string TaskSequencePackageID, InstallSoftwareSettings installSoftwareSettings, string groupNamePlaceholder)
        {
            Connection dalconn = new Connection();

            try
            {
                Logging.AddNew(LogType.TaskSequence, "Adding Install Software step '" + installSoftwareSettings.Name + "'. Parent group: '" + groupNamePlaceholder + "'.", LogLevel.Information, logUser);

                dalconn.Connect();

                IResultObject installSW = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");
                installSW["Name"].StringValue = installSoftwareSettings.Name;
                installSW["Description"].StringValue = installSoftwareSettings.Description;
                installSW["Enabled"].BooleanValue = installSoftwareSettings.Enabled;
                installSW["ContinueOnError"].BooleanValue = installSoftwareSettings.ContinueOnError;
                installSW["SupportedEnvironment"].StringValue = installSoftwareSettings.SupportedEnvironment.ToString();
                installSW["Timeout"].IntegerValue = installSoftwareSettings.Timeout;
                installSW["PackageID"].StringValue = installSoftwareSettings.PackageID;
                installSW["ProgramName"].StringValue = installSoftwareSettings.ProgramName;
                installSW["BaseVariableName"].StringValue = installSoftwareSettings.BaseVariableName;
                installSW["ContinueOnInstallError"].BooleanValue = installSoftwareSettings.ContinueOnInstallError;
                if (installSoftwareSettings.ContitionItems != null)
                    installSW.SetSingleItem("Condition", AddTSConditions(installSoftwareSettings.ContitionItems));

                AddTaskSequenceStep(TaskSequencePackageID, installSW, groupNamePlaceholder);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTaskSequenceInstallPackage. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Wraps the given expressions as operands of one SMS_TaskSequence_Condition. Returns null
        /// for a null or empty list.
        /// </summary>
        public IResultObject AddTSConditions(List<IResultObject> conditions)
        {
            IResultObject conditionList = null;

            // A non-null empty list also makes this method return null, which callers then pass to
            // SetSingleItem.
            if (conditions != null && conditions.Count > 0)
            {
                Connection dalconn = new Connection();

                try
                {
                    dalconn.Connect();

                    // One condition object wraps all the given expressions as its operands.
                    IResultObject myCondition = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
                    List<IResultObject> operands = myCondition.GetArrayItems("Operands");

                    foreach (IResultObject condition in conditions)
                    {
                        // Operands keep the order of the input list.
                        operands.Add(condition);
                    }

                    myCondition.SetArrayItems("Operands", operands);

                    conditionList = myCondition;
                }
                catch (SmsException e)
                {
                    Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTSConditions. Error: " + e.Message, LogLevel.Error);
                    throw new SmsException(e.Message);
                }
                finally
                {
                    dalconn.Dispose();
                }
            }

            return conditionList;
        }

        /// <summary>
        /// Builds one variable test. The operator name is sent as text, so the enum names must
        /// match what the server expects.
        /// </summary>
        public IResultObject AddTSVariableCondition(string tsVariableName, ConditionOperator tsOperator, string tsValue)
        {
            IResultObject variableCondition = null;

            Connection dalconn = new Connection();

            try
            {
                // Logged for every expression built, so a step with several tests logs one line
                // per test.
                Logging.AddNew(LogType.TaskSequence, "Adding Variable condistion. Variable '" + tsVariableName + "' " + tsOperator.ToString() + " '" + tsValue + "'.", LogLevel.Information, logUser);

                // Each expression opens and disposes its own connection; building the four
                // partition tests connects four times.
                dalconn.Connect();

                IResultObject myVariable = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");
                // Example: ConditionOperator.notEquals is stored as "notEquals".
                myVariable["Operator"].StringValue = tsOperator.ToString();
                myVariable["Value"].StringValue = tsValue;
                myVariable["Variable"].StringValue = tsVariableName;

                variableCondition = myVariable;
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTSVariableCondition. Error: " + e.Message, LogLevel.Error);
                throw new SmsException(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }

            // Non-null whenever the method returns normally; failures leave by exception.
            return variableCondition;
        }

        /// <summary>
        /// Wraps partition settings as operands of a partition object. Returns null for a null or
        /// empty list.
        /// </summary>
        public IResultObject AddTSPartitions(List<PartitionSettings> partitions)
        {
            IResultObject partitionList = null;

            if (partitions != null && partitions.Count > 0)
            {
                Connection dalconn = new Connection();

                try
                {
                    dalconn.Connect();

                    IResultObject myPartition = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionSettings");
                    List<IResultObject> partionsObject = myPartition.GetArrayItems("Partitions");

                    foreach (PartitionSettings partition in partitions)
                    {
                        IResultObject partitionObject = partition as IResultObject;
                        partionsObject.Add(partitionObject);
                    }

                    myPartition.SetArrayItems("Partitions", partionsObject);

                    partitionList = myPartition;
                }
                catch (SmsException e)
                {
                    Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.AddTSPartitions. Error: " + e.Message, LogLevel.Error);
                    throw new SmsException(e.Message);
                }
                finally
                {
                    dalconn.Dispose();
                }
            }

            return partitionList;
        }

        /// <summary>
        /// Rebuilds the root step list from the given steps alone. Root steps missing from the list
        /// are dropped, and the order follows the list.
        /// </summary>
        public void AddTaskSequenceSoftwareItem(string TaskSequencePackageID, List<PortalTSStepProperties> steps)
        {
            Connection dalconn = new Connection();

            try
            {
                dalconn.Connect();

                IResultObject ts = null;

                IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + TaskSequencePackageID + "'");
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequencePackage", packageObject);

                IResultObject getSequence = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);

                ts = getSequence.GetSingleItem("TaskSequence");

                // Only root steps are matched; steps inside groups are not looked at.
                List<IResultObject> myTS = ts.GetArrayItems("Steps");

                // The new root list, filled in the order of the given steps.
                List<IResultObject> newTS = new List<IResultObject>();

                foreach (PortalTSStepProperties step in steps)
                {
                    //We remove all steps any way and add all steps of the given list - this should avoid duplicates
                    var tsStep = myTS.Where(x => x.Properties["Name"].StringValue == step.Name).FirstOrDefault();

                    // Set only in the package branch; it decides between reusing the found step
                    // and building a new one.
                    bool foundStep = false;
                    switch (step.ObjectClass)
                    {
                        // Example: an existing step with this name whose ProgramName is "Install",
                        // while step.Deployment is "Silent", does not match, so a new package step
                        // replaces it.
                        case "SMS_TaskSequence_InstallSoftwareAction":
                            if (tsStep != null)
                                foundStep = (tsStep.Properties["ProgramName"].StringValue == step.Deployment);
                            break;
                        case "SMS_TaskSequence_InstallApplicationAction":
                            // When no step of that name exists, a new application step is created
                            // from the software item.
                            if (tsStep == null)
                            {
                                //Deal with Package to Application transitions
                                IResultObject appTsStepItem = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallApplicationAction");

                                // The new step takes the software item's name rather than
                                // step.Name.
                                appTsStepItem["Name"].StringValue = step.SoftwareItem.Name;
                                appTsStepItem["ApplicationName"].StringValue = GarneRel.ConfigMgr.ApplicationManagement.GetModelName(step.SoftwareItem.PackageId);
                                appTsStepItem["Enabled"].BooleanValue = true;
                                appTsStepItem["ContinueOnError"].BooleanValue = false;

                                //Add application to the Task Sequence
                                newTS.Add(appTsStepItem);
                            }
                            else
                            {
                                // A found application step is reused unchanged.
                                newTS.Add(tsStep);
                            }
                            // continue skips the package handling after the switch.
                            continue;
                        default:
                            // Any other class is copied as found by name; an unmatched name adds
                            // null.
                            newTS.Add(tsStep);
                            continue;
                    }

                    // Package steps only: the found step is reused when both the name and the
                    // program match.
                    if (foundStep)
                    {
                        newTS.Add(tsStep);
                    }
                    else
                    {
                        //Create the step instance object
                        IResultObject tsStepItem = dalconn.WqlConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");

                        //Set the step object properties
                        tsStepItem["Name"].StringValue = step.SoftwareItem.Name;
                        tsStepItem["PackageID"].StringValue = step.SoftwareItem.PackageId;
                        tsStepItem["ProgramName"].StringValue = step.Deployment;
                        tsStepItem["Enabled"].BooleanValue = true;
                        tsStepItem["ContinueOnError"].BooleanValue = false;

                        //Add application to the Task Sequence
                        newTS.Add(tsStepItem);
                    }                                        
                }

                // Replaces the whole root list.
                ts.SetArrayItems("Steps", newTS);

                parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequence", ts);
                parameters.Add("TaskSequencePackage", packageObject);

                //Save TS Package
                IResultObject setSequenceMethod = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);
            }
            catch (SmsException e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.UpdateTaskSequence. Error: " + e.Details, LogLevel.Error);
                // Rethrown as a plain Exception carrying Details, so callers cannot catch
                // SmsException from this method.
                throw new Exception(e.Details);
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.UpdateTaskSequence. Error: " + e.Message, LogLevel.Error);
                // Other errors are rewrapped with the message only; the original exception is not
                // attached.
                throw new Exception(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Lists root-level steps only, numbered from 1. Steps inside groups are not listed.
        /// </summary>
        public DataTable GetTaskSequenceSteps(string TaskSequencePackageID)
        {
            Connection dalconn = new Connection();

            try
            {
                dalconn.Connect();

                DataTable dt = new DataTable();

                DataRow dr;

                // Row number, starting at 1 and counting every root step, including those of
                // classes not listed below.
                int iLine = 1;

                // Step is typed int; the other columns are strings.
                dt.Columns.Add("Step", typeof(int));
                dt.Columns.Add("Type");
                dt.Columns.Add("PackageID");
                dt.Columns.Add("PackageName");
                dt.Columns.Add("ProgramName");

                IResultObject ts = null;

                IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + TaskSequencePackageID + "'");
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequencePackage", packageObject);

                IResultObject getSequence = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);

                ts = getSequence.GetSingleItem("TaskSequence");

                List<IResultObject> myTS = ts.GetArrayItems("Steps");

                foreach (IResultObject item in myTS)
                {
                    dr = dt.NewRow();

                    dr["Step"] = iLine;

                    iLine++;

                    // Classes not listed keep only the step number, with empty fields.
                    switch (item.ObjectClass)
                    {
                        case "SMS_TaskSequence_InstallSoftwareAction":
                            {
                                dr["Type"] = "Install Software";

                                //Trim the package ID because of security scope changes
                                string packageID = item["PackageID"].StringValue.Trim();
                                dr["PackageID"] = packageID;

                                dr["ProgramName"] = item["ProgramName"].StringValue.Trim();
                                try
                                {
                                    IResultObject packageDetailsObject = dalconn.WqlConnection.GetInstance("SMS_Package.PackageID='" + packageID + "'");
                                    dr["PackageName"] = packageDetailsObject["Name"].StringValue;
                                    // The step name overwrites the package name; the lookup above
                                    // only decides whether the "does not exist" text is shown.
                                    dr["PackageName"] = item["Name"].StringValue.Trim();
                                }
                                catch (Exception)
                                {
                                    // Any exception from the lookup lands here, not only a missing
                                    // package.
                                    dr["PackageName"] = "Package does not exist";
                                }
                                break;
                            }
                        case "SMS_TaskSequence_InstallApplicationAction":
                            {
                                dr["Type"] = "Install Application";

                                string appName = item["ApplicationName"].StringValue.Trim();
                                // The display name and package ID come from lookups on the trimmed
                                // application model name.
                                dr["PackageName"] = GarneRel.ConfigMgr.ApplicationManagement.GetDisplayName(appName);
                                dr["PackageID"] = GarneRel.ConfigMgr.ApplicationManagement.GetPackageID(appName);
                                // Application steps have no program, so a fixed "Install" is
                                // shown.
                                dr["ProgramName"] = "Install";
                                break;
                            }
                        case "SMS_TaskSequence_RunCommandLineAction":
                            {
                                dr["Type"] = "Run Command Line";
                                dr["PackageID"] = "";
                                // The command line itself is shown in the name column.
                                dr["PackageName"] = item["CommandLine"].StringValue.Trim();
                                dr["ProgramName"] = "";
                                break;
                            }
                        case "SMS_TaskSequence_RebootAction":
                            {
                                dr["Type"] = "Restart Computer";
                                dr["PackageID"] = "";
                                dr["PackageName"] = "";
                                dr["ProgramName"] = "";
                                break;
                            }
                    }


                    // Every root step adds a row, whether its class was matched or not.
                    dt.Rows.Add(dr);
                }

                // Returned from inside try; the finally block still disposes the connection.
                return dt;
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequenceSteps. Error: " + e.Message, LogLevel.Error);
                // Rewrapped with the message only.
                throw new Exception(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Returns root-level steps numbered from 1, each with its class and a short type name.
        /// </summary>
        public IList<PortalTSStepProperties> GetTaskSequence(string TaskSequencePackageID)
        {
            Connection dalconn = new Connection();

            try
            {
                dalconn.Connect();

                List<PortalTSStepProperties> tsSteps = new List<PortalTSStepProperties>();

                IResultObject ts = null;

                IResultObject packageObject = dalconn.WqlConnection.GetInstance("SMS_TaskSequencePackage.PackageID='" + TaskSequencePackageID + "'");
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequencePackage", packageObject);

                IResultObject getSequence = dalconn.WqlConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);

                ts = getSequence.GetSingleItem("TaskSequence");

                List<IResultObject> myTS = ts.GetArrayItems("Steps");

                // Incremented before use, so the first step is numbered 1.
                int iLine = 0;

                foreach (IResultObject item in myTS)
                {
                    iLine++;

                    PortalTSStepProperties step = new PortalTSStepProperties();
                    step.ObjectClass = item.ObjectClass;
                    step.friendlyTypeName = GetFriendlyTypeName(item.ObjectClass);

                    switch (item.ObjectClass)
                    {
                        case "SMS_TaskSequence_InstallSoftwareAction":
                            {
                                step.Name = item["Name"].StringValue;
                                step.Deployment = item["ProgramName"].StringValue.Trim();
                                // The package ID is not trimmed here, unlike the program name
                                // above.
                                step.SoftwareItem = DAL.Software.GetItemByPackageID(item["PackageID"].StringValue);
                                step.Step = iLine;
                                break;
                            }
                        case "SMS_TaskSequence_InstallApplicationAction":
                            {
                                step.Name = item["Name"].StringValue;
                                step.Deployment = string.Empty;
                                string appName = item["ApplicationName"].StringValue.Trim();
                                string packageID = GarneRel.ConfigMgr.ApplicationManagement.GetPackageID(appName);
                                // If the application has no package ID, the portal item is looked
                                // up by step name.
                                if (packageID != string.Empty)
                                {
                                    step.SoftwareItem = DAL.Software.GetItemByPackageID(packageID);
                                } else
                                {
                                    // Falls back to a portal lookup by the step's name.
                                    step.SoftwareItem = DAL.Software.GetItem(item["Name"].StringValue);
                                }
                                step.Step = iLine;
                                break;
                            }
                        default:
                            {
                                // Other classes, including groups, keep only the name and number;
                                // SoftwareItem and Deployment stay null.
                                step.Name = item["Name"].StringValue;
                                step.Step = iLine;
                                break;
                            }
                    }

                    tsSteps.Add(step);
                }

                return tsSteps;
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequence. Error: " + e.Message, LogLevel.Error);
                throw new Exception(e.Message);
            }
            finally
            {
                dalconn.Dispose();
            }
        }

        /// <summary>
        /// Returns the name only when exactly one row is found, and an empty string otherwise.
        /// </summary>
        public string GetTaskSequenceName(string PackageID)
        {
            try
            {
                // DISTINCT collapses repeated rows with the same name; two different names for one
                // ID give two rows and therefore an empty result.
                var sql = @"SELECT DISTINCT Name FROM vSMS_TaskSequencePackage ";
                sql = sql + " WHERE PkgID=@PackageID";

                // The connection is handed over closed, so the adapter opens and closes it itself
                // during Fill.
                SqlConnection conn = new SqlConnection(Settings.ConfigMgr_DBConnString);
                // The ID goes in as a parameter, not as concatenated text.
                SqlDataAdapter da = new SqlDataAdapter(sql, conn);
                // A null ID is sent as an empty string.
                da.SelectCommand.Parameters.AddWithValue("@PackageID", PackageID ?? string.Empty);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 1)
                    return (string)dt.Rows[0]["Name"];
                else
                    return "";
            }
            catch (Exception sqle)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequenceName. Error: " + sqle.Message, LogLevel.Error);
                // Any failure is logged first and then rewrapped with a fixed prefix.
                throw new Exception("Failed to execute query. Error: " + sqle.Message);
            }
        }

        /// <summary>
        /// TOP 1 makes at most one row come back, so an existing name always yields its ID. A
        /// missing name yields an empty string.
        /// </summary>
        public string GetTaskSequenceID(string PackageName)
        {
            try
            {
                // There is no ORDER BY, so with several packages of the same name the query does
                // not fix which ID comes back.
                var sql = @"SELECT TOP 1 PkgID FROM vSMS_TaskSequencePackage ";
                // Equality follows the database column's collation, so how letter case is treated
                // depends on the server.
                sql = sql + " WHERE Name=@PackageName";

                SqlConnection conn = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter da = new SqlDataAdapter(sql, conn);
                da.SelectCommand.Parameters.AddWithValue("@PackageName", PackageName ?? string.Empty);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 1)
                    return (string)dt.Rows[0]["PkgID"];
                else
                    return "";
            }
            catch (Exception sqle)
            {
                Logging.AddNew(LogType.TaskSequence, "Error in TaskSequence.GetTaskSequenceID. Error: " + sqle.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + sqle.Message);
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the existing folder's ID, or creates the folder when the lookup returns -1.
        /// </summary>
        private int CreatePackageFolder(string Name, int ObjectType, int ParentNodeID)
        {
            // -1 from the lookup means there is no such folder under that parent.
            int FolderID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);

            if (FolderID == -1)
            {
                FolderID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
            }

            // Either the found folder's ID or the new one.
            return FolderID;
        }

        /// <summary>
        /// Same find-or-create steps as CreatePackageFolder.
        /// </summary>
        private int CreateAdvertisementFolder(string Name, int ObjectType, int ParentNodeID)
        {
            int FolderID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);

            if (FolderID == -1)
            {
                FolderID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
            }

            return FolderID;
        }

        /// <summary>
        /// When a console folder with that name exists, the name is returned instead of a new
        /// collection ID.
        /// </summary>
        private string CreateCollection(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, int parentFolderID)
        {
            // The folder type is read from the parent folder, so the existence check uses that
            // folder's type.
            int folderType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);
            string newCollection = string.Empty;
            Folder f = new Folder();
            if (!f.ExistsConsoleFolder(Name, folderType, parentFolderID))
                newCollection = collection.CreateCollection(Name, Comment, OwnedByThisSite, RefreshType, ReplicateToSubSites, parentFolderID.ToString());
            else
                newCollection = Name;

            // Either a new collection ID or, when the folder existed, the name itself; callers
            // cannot tell which from the returned string.
            return newCollection;
        }

        private string CreateCollectionFolder(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, string ParentCollectionID)
        {
            bool existsAlready = false;
            string newFolder = string.Empty;
            int parentType = 0;

            /// Test to see if Collection already exists ... may have been created for another advertisement
            /// 
            int parentFolderID = GarneRel.ConfigMgr.Query.GetFolderID(ParentCollectionID);
            // Type of the folder holding the parent collection; it is reused for the new folder.
            parentType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);

            DataTable folderCollections = GarneRel.ConfigMgr.Query.GetFolderCollections(parentFolderID);
            foreach (DataRow test in folderCollections.Rows)
            {
                // Holds each row's name in turn. When no row matches, the create branch below
                // overwrites it, so the last row's name is never returned. On a match, the row's
                // own spelling is returned, which may differ in case from Name.
                newFolder = test["Folder"].ToString();
                // Names are compared without regard to case.
                if (newFolder.ToLower() == Name.ToLower())
                {
                    existsAlready = true;
                    break;
                }
            }

            /// Collection doesn't exist ... create it!
            /// 
            if (!existsAlready)
            {
                Folder f = new Folder();
                // A second existence check, through the Folder class, before the folder is
                // created.
                if (!f.ExistsConsoleFolderParent(Name, parentType, parentFolderID))
                {
                    int newFolderID = f.CreateConsoleFolder(Name, parentType, parentFolderID);
                    // Reads the name back from the new folder ID, so the returned value is a name
                    // in every branch.
                    newFolder = f.GetConsoleFolderName(newFolderID, parentType, parentFolderID);
                }
                else
                    newFolder = Name;
            }

            return newFolder;
        }

        /// <summary>
        /// Strips the class prefix and every "Action" in the name. For example,
        /// "SMS_TaskSequence_InstallSoftwareAction" becomes "InstallSoftware".
        /// </summary>
        private string GetFriendlyTypeName(string ObjectClass)
        {
            string friendlyName = string.Empty;

            try
            {
                // Replace removes every occurrence, not only the prefix.
                if (ObjectClass.StartsWith("SMS_TaskSequence_"))
                    ObjectClass = ObjectClass.Replace("SMS_TaskSequence_", "");
                // Example: "SMS_TaskSequence_Group" has no Action suffix and becomes "Group".
                if (ObjectClass.EndsWith("Action"))
                    ObjectClass = ObjectClass.Replace("Action", "");

                friendlyName = ObjectClass;
            }
            catch (Exception)
            {
                // Rethrows with the original stack; a null ObjectClass fails at StartsWith.
                throw;
            }

            return friendlyName;
        }

        /// <summary>
        /// Walks the step tree and appends to the instance-level steps list, which is never
        /// cleared, so entries from earlier calls on the same instance stay in it. Root steps
        /// already present (by UniqueIdentifier) are not added twice. Children of a group are added
        /// with a link to their parent entry, then the method recurses into them.
        /// </summary>
        private List<Step> GetAllTaskSequenceSteps(List<IResultObject> rootTaskSequenceSteps)
        {
            try
            {
                foreach (IResultObject rootStep in rootTaskSequenceSteps)
                {
                    // The entry is skipped if any earlier walk on this instance already recorded
                    // this UniqueIdentifier.
                    if (!steps.Any(x => x.UniqueIdentifier == rootStep.UniqueIdentifier))
                    {
                        Logging.Trace(LogLevel.Debug, " --- " + rootStep["Name"].StringValue);
                        Step step = new Step();
                        step.Name = rootStep["Name"].StringValue;
                        step.Description = rootStep["Description"].StringValue;
                        step.ObjectClass = rootStep.ObjectClass;
                        // Keeps the provider object so that AddTaskSequenceStep can change this
                        // step's children in place.
                        step.ResultObject = rootStep;
                        step.UniqueIdentifier = rootStep.UniqueIdentifier;
                        steps.Add(step);
                    }

                    // Only groups have a Steps array to descend into.
                    if (rootStep.ObjectClass == "SMS_TaskSequence_Group")
                    {
                        List<IResultObject> childSteps = rootStep.GetArrayItems("Steps");

                        foreach (IResultObject childStep in childSteps)
                        {
                            // The trace shows the group name and the child name joined with a
                            // backslash.
                            Logging.Trace(LogLevel.Debug, " --- " + rootStep["Name"].StringValue + "\\" + childStep["Name"].StringValue);
                            Step step = new Step();
                            step.Name = childStep["Name"].StringValue;
                            step.Description = childStep["Description"].StringValue;
                            step.ObjectClass = childStep.ObjectClass;
                            step.ResultObject = childStep;
                            step.UniqueIdentifier = childStep.UniqueIdentifier;

                            Step parentStepItem = null;
                            // The parent is looked up in the accumulated list, so it is found only
                            // if the group was recorded as a root step or as a child earlier in
                            // the walk.
                            parentStepItem = steps.FirstOrDefault(x => x.UniqueIdentifier == rootStep.UniqueIdentifier);
                            // If no parent entry was found, the child is still added, only without
                            // parent links.
                            if (parentStepItem != null)
                            {
                                parentStepItem.HasSubSteps = true;

                                step.ParentGroupName = parentStepItem.Name;
                                step.ParentStep = parentStepItem;
                                step.ParentUniqueIdentifier = parentStepItem.UniqueIdentifier;
                            }
                            // Children are added without the UniqueIdentifier check that applies
                            // to root entries.
                            steps.Add(step);
                        }

                        // The children were already added just above. The recursive call adds them
                        // again as root entries unless their UniqueIdentifier is present, and then
                        // descends into nested groups.
                        GetAllTaskSequenceSteps(childSteps);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack.
                throw;
            }

            // The field itself is returned, so callers share it and can change it.
            return steps;
        }

        #endregion
    }
}
