/*
 * Creates ConfigMgr applications through the application management object model and the SMS
 * provider's WMI classes, then records them in the portal's software table. Publish drives the
 * flow: it reuses or creates an Application, builds one deployment type for the chosen
 * installation method, and saves it with SaveApplication. It then looks up the model name and
 * package ID by display name, applies security scopes and a console folder, sends content to
 * distribution point groups and points, stores the software row, and adds supersedence, dependency
 * and requirement rules, which call SaveApplication again. CreateApplication, Store and
 * SaveApplication share the thread-static wrapper and factory, and several static lookups replace
 * that factory as a side effect. The static helpers run WQL queries with values escaped by
 * EscapeWqlValue, and create assignments and alerts or retire and delete applications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.IO;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.AppVInstaller;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using Rule = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.Rule;
using System.ServiceModel;
using System.Xml.Serialization;

namespace GarneRel.ConfigMgr
{
    // The implementation of the ApplicationManagement API class for Script Installers
    // This class is a wrapper library to the AdminUILib to support the creation of
    // Applications and Packages using the Script Installer method.    
    public partial class ApplicationManagement
    {        
        /// <summary>
        /// Chooses the branch of the switch in Publish that builds the deployment type. The
        /// one-argument constructor sets MSI, both detection-list constructors set Script, and the
        /// two-argument constructor accepts any value. A value outside the four cases reaches the
        /// default branch and leaves the deployment type unbuilt.
        /// </summary>
        public enum InstallationMethod
        {
            /// <summary>
            /// The MSI branch needs PackageSourceFolder plus Executable to name an existing file
            /// whose name ends in .msi, compared case-insensitively.
            /// </summary>
            MSI = 0,
            /// <summary>
            /// The Script branch builds its detection rules from the file/folder list or the
            /// registry list handed to the constructor.
            /// </summary>
            Script = 1,
            /// <summary>
            /// The App-V 4 branch uses the first *.xml file that Directory.GetFiles returns from
            /// PackageSourceFolder as the manifest.
            /// </summary>
            Appv4 = 2,
            /// <summary>
            /// The App-V 5 branch uses the first *.appv file that Directory.GetFiles returns from
            /// PackageSourceFolder.
            /// </summary>
            Appv5 = 3
        }

        /// <summary>
        /// Defines whether system restarts are suppressed for workstations or servers.
        /// CM_SUPPRESSREBOOT_WORKSTATION = 0, CM_SUPPRESSREBOOT_SERVER = 1
        /// </summary>
        public enum SuppressReboot : uint
        {
            /// <summary>
            /// ConfigMgr Feature: Suppress system reboot for workstations
            /// </summary>
            SUPPRESS_REBOOT_WORKSTATIONS = 0,
            /// <summary>
            /// ConfigMgr Feature: Suppress system reboot for servers
            /// </summary>
            SUPPRESS_REBOOT_SERVERS = 1,
        }

        /// <summary>
        /// Used to configure the download location of the Deployment
        /// </summary>
        public enum DPLocality : uint
        {
            /// <summary>
            /// ConfigMgr Feature: Download content from a local distribution point each time a program from this package is run
            /// </summary>
            DP_DOWNLOAD_FROM_LOCAL = 4,
            /// <summary>
            /// ConfigMgr Feature: Download content from a remote distribution point
            /// </summary>
            DP_DOWNLOAD_FROM_REMOTE = 6,
            /// <summary>
            /// ConfigMgr Feature: Do not fall back to an unprotected distribution point
            /// </summary>
            DP_NO_FALLBACK_UNPROTECTED = 17
        }

        /// <summary>
        /// Defines whether a User Experience is Required or Not Allowed
        /// </summary>
        public enum DesiredConfigType : int
        {
            /// <summary>
            /// ApplicationAssignment does not read this enum. It writes the template's Action
            /// number straight into DesiredConfigType, and it names the assignment "Install" when
            /// Action is 1 and "Uninstall" for any other value. AssignmentItem uses REQUIRED as its
            /// default.
            /// </summary>
            REQUIRED = 1,
            NOT_ALLOWED = 2
        }

        /// <summary>
        /// Defines whether a app assignment to a collection should run as a Required or Available
        /// </summary>
        public enum AssignmentAction : int
        {
            /// <summary>
            /// ApplicationAssignment always writes APPLY (2) into the assignment's AssignmentAction
            /// property, and AssignmentItem uses the same default.
            /// </summary>
            DETECT = 1,
            APPLY = 2
        }

        /// <summary>
        /// Defines the type of assignment to a collection. 
        /// </summary>
        public enum AssignmentType : int
        {
            CIA_TYPE_DCM_BASELINE = 0,
            CIA_TYPE_UPDATES = 1,
            /// <summary>
            /// ApplicationAssignment writes this value (2) as the AssignmentType of every
            /// application assignment it creates.
            /// </summary>
            CIA_TYPE_APPLICATION = 2,
            CIA_TYPE_UPDATE_GROUP = 5,
            CIA_TYPE_POLICY = 8
        }

        /// <summary>
        /// Valid alert feature areas for creating application deployment alerts
        /// </summary>
        public enum AlertFeatureArea : int
        {
            Administration = 1,
            Resources = 2,
            /// <summary>
            /// AddApplicationAlert sets FeatureArea to this value (3) for both the success-rate and
            /// the failure-rate alert.
            /// </summary>
            Deployment = 3,
            Monitoring = 4,
            Reporting = 5
        }

        /// <summary>
        /// Valid alert severity levels for creating application deployment alerts
        /// </summary>
        public enum AlertSeverity : int
        {
            /// <summary>
            /// AddApplicationAlert uses Error for both alert types. The other two levels are listed
            /// for completeness of the cast.
            /// </summary>
            Error = 1,
            Warning = 2,
            Informational = 3
        }

        /// <summary>
        /// Defines the alerting type
        /// </summary>
        public enum AlertType
        {
            /// <summary>
            /// Chosen by ApplicationAssignment: Success when the low-success threshold is enabled
            /// and Failure when the failed threshold is enabled. AddApplicationAlert switches on it
            /// to pick TypeID, the alert name text and the parameter XML.
            /// </summary>
            Success = 0,
            Failure = 1
        }

        /// <summary>
        /// Shared by every thread, unlike the thread-static fields below. Publish sets it to the
        /// SMS_ApplicationLatest folder type before CreatePackageFolder and MoveConsoleFolderItem
        /// read it.
        /// </summary>
        private static int folderType;

        /// <summary>
        /// Object of the impersonated user.
        /// </summary>
        public WindowsIdentity impersonateUser;
        /// <summary>
        /// String that identifies the user for logging.
        /// </summary>
        public string logUserName;
        /// <summary>
        /// Token to reference the current web session.
        /// </summary>
        public string callerSessionID;
        /// <summary>
        /// List of applications that will be superseded by this app.
        /// </summary>
        public IList<SupersedencePair> supersededApplications;
        /// <summary>
        /// List of applications that will be dependent for this app.
        /// </summary>
        public IList<DependencyPair> dependencyApplications;
        /// <summary>
        /// List of global conditions to be used to define application requirements.
        /// </summary>
        public IList<RequirementPair> applicationRequirements;
        /// <summary>
        /// If true, the application will be able to be added to task sequences.
        /// </summary>
        public bool allowAsTaskSequence = false;
        /// <summary>
        /// List of ConfigMgr Security Scopes to apply to the application.
        /// </summary>
        public List<string> ConfigMgrSecurityScopeList;
        /// <summary>
        /// Publishing settings of the application.
        /// </summary>
        private PackagePublishingItem publishingSettingsItem;
        /// <summary>
        /// Installation method used to create the deployment type.
        /// </summary>
        private InstallationMethod installMethod;
        /// <summary>
        /// File or folder detection methods for script installers.
        /// </summary>
        private IList<AppDetection.FileOrFolder> appFileOrFolderDetectionList;
        /// <summary>
        /// Registry detection methods for script installers.
        /// </summary>
        private IList<AppDetection.Registry> appRegistryDetectionList;
        /// <summary>
        /// Folder that holds the application source content.
        /// </summary>
        public string PackageSourceFolder;
        /// <summary>
        /// Application manufacturer / publisher.
        /// </summary>
        public string ApplicationManufacturer;
        /// <summary>
        /// Name of application to publish.
        /// </summary>
        public string Name;
        /// <summary>
        /// Application title.
        /// </summary>
        public string ApplicationName;
        /// <summary>
        /// Application version.
        /// </summary>
        public string ApplicationVersion;
        /// <summary>
        /// Installer executable
        /// </summary>
        public string Executable;
        /// <summary>
        /// Install Command Line.
        /// </summary>
        public string InstallCommand;
        /// <summary>
        /// Uninstall Command Line.
        /// </summary>
        public string UninstallCommand;
        /// <summary>
        /// If true, Download and execute.
        /// </summary>
        public bool DownloadAndRun;
        /// <summary>
        /// If true,RunFromSource.
        /// </summary>
        public bool RunFromSource;
        /// <summary>
        /// If true, PeerCacheEnabled.
        /// </summary>
        public bool PeerCache;
        /// <summary>
        /// If true, PersistOnWindowsCEClient.
        /// </summary>
        public bool PersistInCache;
        /// <summary>
        /// Estimated install time.
        /// </summary>
        public int EstimatedInstallationTime;
        /// <summary>
        /// Installation behaviour. Install for User / Install for System / Install for system if resource is device, otherwise install for user.
        /// </summary>
        public int InstallBehaviour;
        /// <summary>
        /// Logon requirement.
        /// </summary>
        public int LogonRequirement;

        /// <summary>
        /// Name of the user that started the publishing.
        /// </summary>
        public static string callerUserName = string.Empty;
        /// <summary>
        /// These fields are static and kept per thread. CreateApplication and SaveApplication
        /// replace the wrapper and factory used by later calls on the same thread.
        /// </summary>
        [ThreadStatic]
        private static AppManWrapper wrapper = null;
        /// <summary>
        /// CreateApplication and SaveApplication set this factory. GetApplication,
        /// GetApplicationByName, GetDeploymentType and GetApplicationAsIResultObject also replace
        /// it with a new ApplicationFactory while leaving the thread's wrapper untouched. The next
        /// save on the thread therefore can pair the existing wrapper with a newer factory.
        /// </summary>
        [ThreadStatic]
        private static IAppManFactory appFactory = null;
        /// <summary>
        /// Publish creates a new Folder here on every run. The static CreatePackageFolder reads
        /// this field, so it needs a Publish on the same thread to have set it first, or it finds
        /// null.
        /// </summary>
        [ThreadStatic]
        private static GarneRel.Core.Folder folder = null;
        /// <summary>
        /// The event text is static and kept per thread, and each publish resets it at the start.
        /// </summary>
        [ThreadStatic]
        private static string _eventMsg = "";

        /// <summary>
        /// Default constructor
        /// </summary>
        public ApplicationManagement()
        {
        }

        /// <summary>
        /// Constructor with initialization of the property setting for the MSI installer deployment.
        /// </summary>
        /// <param name="publishingSettings">Object of PackagePublishingItem</param>
        public ApplicationManagement(PackagePublishingItem publishingSettings)
        {
            // The MSI constructor starts both detection lists empty rather than null. The script
            // code paths read their Count, and a null list would throw there.
            publishingSettingsItem = publishingSettings;
            installMethod = InstallationMethod.MSI;
            appFileOrFolderDetectionList = new List<AppDetection.FileOrFolder>();
            appRegistryDetectionList = new List<AppDetection.Registry>();
        }

        /// <summary>
        /// Constructor with initialization of the property setting for the given installation method.
        /// </summary>
        /// <param name="publishingSettings">Object of PackagePublishingItem</param>
        /// <param name="installationMethod">Enum InstallationMethod</param>
        public ApplicationManagement(PackagePublishingItem publishingSettings, InstallationMethod installationMethod)
        {
            // With this constructor the installation method comes from the caller. Both detection
            // lists start empty, so choosing Script here builds an installer with no file or
            // registry rule.
            publishingSettingsItem = publishingSettings;
            installMethod = installationMethod;
            appFileOrFolderDetectionList = new List<AppDetection.FileOrFolder>();
            appRegistryDetectionList = new List<AppDetection.Registry>();
        }

        /// <summary>
        /// Constructor with initialization of the property setting for the script installer deployment.
        /// </summary>
        /// <param name="publishingSettings">Object of PackagePublishingItem</param>
        /// <param name="appFileOrFolderDetections">A list of AppDetection.FileOrFolder objects that define file or folder detection methods.</param>
        public ApplicationManagement(PackagePublishingItem publishingSettings, IList<AppDetection.FileOrFolder> appFileOrFolderDetections)
        {
            // Only the file/folder list can hold entries with this constructor.
            // CreateScriptInstaller then builds file rules, and the empty registry list keeps them
            // from being replaced. The list passed in must not be null, because its Count is read
            // during Publish.
            publishingSettingsItem = publishingSettings;
            installMethod = InstallationMethod.Script;
            appFileOrFolderDetectionList = appFileOrFolderDetections;
            appRegistryDetectionList = new List<AppDetection.Registry>();
        }

        /// <summary>
        /// Constructor with initialization of the property setting for the script installer deployment.
        /// </summary>
        /// <param name="publishingSettings">Object of PackagePublishingItem</param>
        /// <param name="appRegistryDetections">A list of AppDetection.Registry objects that define registry detection methods.</param>
        public ApplicationManagement(PackagePublishingItem publishingSettings, IList<AppDetection.Registry> appRegistryDetections)
        {
            // This is the registry counterpart of the file/folder constructor. The file/folder
            // list is empty, so the registry rules become the installer's detection method. A null
            // list here fails later when Publish reads its Count.
            publishingSettingsItem = publishingSettings;
            installMethod = InstallationMethod.Script;
            appFileOrFolderDetectionList = new List<AppDetection.FileOrFolder>();
            appRegistryDetectionList = appRegistryDetections;
        }
        
        /// <summary>
        /// Publishes an application in ConfigMgr.
        /// </summary>
        public void Publish()
        {
            // callerUserName is static, so concurrent publishes in one process overwrite each
            // other's value. The owner saved below comes from the local copy.
            string publishUserName = System.Threading.Thread.CurrentPrincipal.Identity.Name;
            callerUserName = publishUserName;

            // This connection serves the GetSiteID call below. Each helper that Publish calls
            // opens its own Connection.
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            // The same Guid is passed to every Notification.Add call of this run, from Created
            // through Completed or Failed.
            Guid timestamp = Guid.NewGuid();

            // Any exception thrown between here and the end of the block is caught below and
            // logged, and a Failed notification is added. Publish then returns normally, so a
            // caller cannot tell success from failure by the call itself.
            try
            {
                cn.Connect();

                // _eventMsg is reset at the start of every publish. Helpers such as
                // CreateScriptInstaller append to it while this run is in progress.
                _eventMsg = "*************** Creating Application ***************" + Environment.NewLine;

                //Create a new application
                folder = new GarneRel.Core.Folder();
                // SMS_ApplicationLatest is the console folder type used later by
                // CreatePackageFolder and by the move into that folder.
                folderType = (int)GarneRel.ConfigMgr.Query.FolderType.SMS_ApplicationLatest;

                // Executable is cut down to its file name, and the change stays on this object.
                // For example, "\\server\src\setup.msi" becomes "setup.msi", which the MSI branch
                // then joins back onto PackageSourceFolder.
                if (Executable.Contains("\\")) Executable = Executable.Substring(Executable.LastIndexOf("\\") + 1);

                _eventMsg = _eventMsg + "Name: " + Name + Environment.NewLine;

                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.Created, "Creating application '" + Name + "'", logUserName);

                // The lookup is by localized display name and takes the latest revision. When an
                // application is found, it is reused and the new deployment type is added beside
                // its existing ones. This call also replaces the thread's appFactory.
                Application application = GetApplicationByName(Name);

                if (application != null)
                {
                    _eventMsg = _eventMsg + "Application already exists." + Environment.NewLine;
                }
                else
                {
                    _eventMsg = _eventMsg + "Creating the application instance." + Environment.NewLine;
                    // CreateApplication runs only when no application carries this name. It also
                    // builds the thread's wrapper and factory, which SaveApplication reuses below.
                    application = CreateApplication(Name, ApplicationManufacturer, string.Empty, ApplicationVersion, System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                }

                //get SiteCode in GUID.
                IResultObject siteID = cn.WqlConnection.ExecuteMethod("SMS_Identification", "GetSiteID", null);
                //get Last part of ScopeID GUID
                string id = siteID["SiteID"].StringValue.Substring(1, 36);
                // SiteID is read as a braced GUID string. Substring(1, 36) skips the opening brace
                // and keeps the 36 GUID characters, which gives "ScopeId_" followed by the bare
                // GUID. Only the MSI branch uses this scope, as the scope of the deployment type's
                // ObjectId. A value shorter than 37 characters throws.
                string scopeID = "ScopeId_" + id;

                // The fallback stays off unless the ContentDownload test below turns it on. Only
                // CreateContentFromMSI in the MSI branch receives it.
                bool fallbackToUnprotectedDP = false;

                // ContentDownload is compared by number against DP_DOWNLOAD_FROM_REMOTE (6).
                // Values 4, 6 and 17 (DP_NO_FALLBACK_UNPROTECTED) leave the fallback off, and
                // any other value above 6 turns it on. Reordering or renumbering DPLocality
                // changes this result.
                if (publishingSettingsItem.ContentDownload > (int)DPLocality.DP_DOWNLOAD_FROM_REMOTE && publishingSettingsItem.ContentDownload != (int)DPLocality.DP_NO_FALLBACK_UNPROTECTED) fallbackToUnprotectedDP = true;

                // Instantiate the main components for creating an application: App Content, Installer Method and Deployment Type.
                Content pkgContent = null;
                // dt stays null when an App-V branch finds no matching file in the source folder
                // or when the method matches no case.
                DeploymentType dt = null;

                // Each case fills dt. The MSI case also builds pkgContent. The script case gets
                // its content from CreateScriptInstaller, and the App-V importers build their own.
                switch (installMethod)
                {
                    //Create deployment type
                    case InstallationMethod.MSI:

                        _eventMsg = _eventMsg + "Creating Windows Installer content." + Environment.NewLine;
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Creating MSI based Deployment Type.", logUserName);

                        // The existence check runs before the extension check, so a missing file
                        // is reported as not found even when its name does not end in .msi.
                        if (!File.Exists(PackageSourceFolder + "\\" + Executable))
                        {
                            throw new FileNotFoundException("The file '" + PackageSourceFolder + "\\" + Executable + "' could not be found.");
                        }

                        // The extension test lower-cases the name first, so "Setup.MSI" passes.
                        // Both checks throw FileNotFoundException, which the outer catch turns
                        // into a logged failure.
                        if (!Executable.ToLower().EndsWith(".msi"))
                        {
                            throw new FileNotFoundException("The file '" + PackageSourceFolder + "\\" + Executable + "' is not a msi file.");
                        }

                        // Create the MSI Package Content
                        pkgContent = CreateContentFromMSI(PackageSourceFolder, Executable, fallbackToUnprotectedDP);

                        // Create MSI Installer Deployment Type
                        _eventMsg = _eventMsg + "Creating Windows Installer Deployment Type." + Environment.NewLine;
                        // The deployment type's title comes from the ProductName property read out
                        // of the MSI at this path.
                        dt = CreateMSIInstallerDeploymentType(scopeID, PackageSourceFolder + "\\" + Executable);

                        //check to see if uninstall is empty and try and use the MSI GUID for it.
                        if (String.IsNullOrEmpty(UninstallCommand))
                        {
                            // GetTempFileName creates an empty .tmp file. The replaced name points
                            // to a sibling path ending in .msi, and that path receives the copy of
                            // the package.
                            string tmpFile = Path.GetTempFileName().Replace(".tmp", ".msi");
                            // Any failure in the copy, in reading the product code or in the
                            // delete is swallowed. In that case UninstallCommand stays empty
                            // unless the assignment just before it already ran.
                            try
                            {
                                File.Copy(PackageSourceFolder + "\\" + Executable, tmpFile, true);
                                string productCode = GetMSIPropertyValue(tmpFile, "ProductCode");
                                // Worked example with ProductCode P, MSILoggingOptions "L*v " and
                                // Name "Editor": "msiexec.exe /x P /q /L*v
                                // %SystemRoot%\Logs\Editor_uninstall.log". The options string sits
                                // between "/" and the log path, so it has to carry its own
                                // trailing space.
                                UninstallCommand = "msiexec.exe /x " + productCode + " /q /" + publishingSettingsItem.MSILoggingOptions + "%SystemRoot%\\Logs\\" + Name + "_uninstall.log" ?? "";
                                File.Delete(tmpFile);
                            }
                            catch
                            {

                            }
                        }

                        // A default install command is built only when none was given. It uses
                        // Executable as a bare file name, so it runs relative to the content
                        // location. Example: "msiexec.exe /i setup.msi /q /L*v
                        // %SystemRoot%\Logs\Editor_install.log".
                        if (String.IsNullOrEmpty(InstallCommand)) InstallCommand = "msiexec.exe /i " + Executable + " /q /" + publishingSettingsItem.MSILoggingOptions + "%SystemRoot%\\Logs\\" + Name + "_install.log" ?? "";

                        // Create the required MSI Installer to use in Installation/Uninstallation actions.
                        MsiInstaller msiInstaller = CreateMSIInstaller(PackageSourceFolder + "\\" + Executable, InstallCommand, UninstallCommand);

                        // Defines whether the Deployment Type should be downloaded on a machine ro just locally executed.
                        if (pkgContent != null)
                        {
                            // PersistInCache and PeerCache reach the content object here. The
                            // script and App-V branches do not set these two flags.
                            pkgContent.PinOnClient = PersistInCache;
                            pkgContent.PeerCache = PeerCache;

                            // The content is added to the installer's Contents, and the line below
                            // points InstallContent at that same Content object.
                            msiInstaller.Contents.Add(pkgContent);
                            if (msiInstaller.GetType() == typeof(MsiInstaller)) msiInstaller.InstallContent = new ContentRef(pkgContent);                            
                        }
                        
                        // Set the estimated installation time
                        msiInstaller.ExecuteTime = EstimatedInstallationTime;

                        // Install-Behavior for the Program.
                        switch (InstallBehaviour)
                        {
                            case 1:
                                msiInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.User;
                                break;
                            case 2:
                                msiInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.System;
                                break;
                            default:
                                msiInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.Any;
                                break;
                        }

                        // Logon-Requirement for the Program.
                        switch (LogonRequirement)
                        {
                            case 1:
                                msiInstaller.RequiresLogOn = true;
                                break;
                            case 2:
                                msiInstaller.RequiresLogOn = null;
                                break;
                            default:
                                msiInstaller.RequiresLogOn = false;
                                break;
                        }

                        // Copy all properties from MSI Installer to Deployment Type installer.
                        dt.Installer.CopyFrom(msiInstaller);

                        break;

                    case InstallationMethod.Script:

                        _eventMsg = _eventMsg + "Creating Script Installer content." + Environment.NewLine;
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Creating script based Deployment Type.", logUserName);

                        // Create Script Installer from source folder
                        ScriptInstaller scriptInstaller = CreateScriptInstaller(application, InstallCommand, UninstallCommand, appFileOrFolderDetectionList, appRegistryDetectionList, PackageSourceFolder);

                        // Create Deployment Type and add it to the application
                        _eventMsg = _eventMsg + "Creating Script Installer Deployment Type." + Environment.NewLine;
                        // The deployment type is built from scriptInstaller before the execution
                        // context and logon settings below are applied. The CopyFrom at the end of
                        // this case runs after those settings.
                        dt = CreateNativeDeploymentType(Name, scriptInstaller);

                        // Install-Behavior for the Program.
                        switch (InstallBehaviour)
                        {
                            case 1:
                                scriptInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.User;
                                break;
                            case 2:
                                scriptInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.System;
                                break;
                            default:
                                scriptInstaller.ExecutionContext = Microsoft.ConfigurationManagement.ApplicationManagement.ExecutionContext.Any;
                                break;
                        }

                        // Logon-Requirement for the Program.
                        switch (LogonRequirement)
                        {
                            case 1:
                                scriptInstaller.RequiresLogOn = true;
                                break;
                            case 2:
                                scriptInstaller.RequiresLogOn = null;
                                break;
                            default:
                                scriptInstaller.RequiresLogOn = false;
                                break;
                        }

                        // Copy all properties from Script Installer to Deployment Type installer.
                        dt.Installer.CopyFrom(scriptInstaller);

                        break;

                    case InstallationMethod.Appv4:

                        _eventMsg = _eventMsg + "Creating App-V 4.x content." + Environment.NewLine;
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Creating App-V 4 based Deployment Type.", logUserName);

                        // Parse App-V xml manifest from source folder .
                        string[] manifestFile = Directory.GetFiles(PackageSourceFolder, "*.xml");
                        // When the folder holds several .xml files, the manifest is whichever one
                        // GetFiles lists first. With none, dt stays null and the log text records
                        // no deployment type.
                        if (manifestFile.Length > 0)
                        {
                            // Create Deployment Type for APPV 4.x
                            dt = CreateAppV4DeploymentType(manifestFile[0], Name);
                            _eventMsg = _eventMsg + "Creating App-V 4 Deployment Type." + Environment.NewLine;
                        }
                        break;

                    case InstallationMethod.Appv5:

                        _eventMsg = _eventMsg + "Creating App-V 5 content." + Environment.NewLine;
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Creating App-V 5 based Deployment Type.", logUserName);

                        // Parse App-V xml manifest from source folder .
                        string[] appvFiles = Directory.GetFiles(PackageSourceFolder, "*.appv");
                        // As with App-V 4, the first .appv that GetFiles lists is used, and an
                        // empty match leaves dt null.
                        if (appvFiles.Length > 0)
                        {
                            // Create Deployment Type for APPV 5.x
                            dt = CreateAppV5DeploymentType(appvFiles[0], Name);
                            _eventMsg = _eventMsg + "Creating App-V 5 Deployment Type." + Environment.NewLine;
                        }
                        break;
                    // An InstallationMethod outside the four cases builds no deployment type.
                    default:

                        break;
                }                

                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Storing application content in ConfigMgr", logUserName);

                // Add Deployment Type to Application and store it in SCCM DB.
                application.DeploymentTypes.Add(dt);

                string appInnerXml = SccmSerializer.SerializeToString(application);

                // Store the Application and Script Installer to the database.                
                _eventMsg = _eventMsg + "Storing the application." + Environment.NewLine;
                // SaveApplication logs its own exception and returns false. Publish then stops
                // before the folder, distribution and database steps.
                if (!SaveApplication(application))
                {
                    _eventMsg = _eventMsg + "Application could not be stored" + Environment.NewLine;
                    return;
                }

                _eventMsg = _eventMsg + "Creating application content structure." + Environment.NewLine;
                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Creating application content structure in ConfigMgr", logUserName);
                // Get Application Model Name and Package ID to use when creating folder structure, etc.
                string modelName = GetObjectContentInfoValueByName(Name, "ObjectID");
                string packageID = GetObjectContentInfoValueByName(Name, "PackageID");

                // Update Security Scopes
                if (ConfigMgrSecurityScopeList!=null && ConfigMgrSecurityScopeList.Count > 0)
                {
                    GarneRel.Core.SecurityScope ss = new Core.SecurityScope();
                    ss.LogUser = logUserName;
                    // ApplySecurityScopes reports success or failure as a bool. Either outcome is
                    // logged, and the publish continues.
                    if (ss.ApplySecurityScopes(modelName, 31, ConfigMgrSecurityScopeList))
                    {
                        GarneRel.Core.Logging.AddNew(Core.LogType.Packages, "Assigned " + ConfigMgrSecurityScopeList.Count + " ConfigMgr Security Scopes to application.", logUserName);
                    }
                    else
                    {
                        GarneRel.Core.Logging.AddNew(Core.LogType.Packages, "Unable to assign any ConfigMgr Security Scopes to application.", logUserName);
                    }
                }

                // Create (if needed) and move package to folder
                int nodeID = 0;

                // When categorising by manufacturer is on, a folder named after the manufacturer
                // is looked up or created at the top level, with parent node 0. For example,
                // manufacturer "Vendor" gives a folder "Vendor" under the root.
                if (!string.IsNullOrEmpty(this.ApplicationManufacturer) && GarneRel.Core.Settings.ApplicationCategorizeByManufacturer)
                {
                    nodeID = CreatePackageFolder(this.ApplicationManufacturer, folderType, nodeID);
                }
                else // Use Default Folder designated by Admin Portal settings (if it is not 0)
                {
                    // Without a manufacturer folder, the root folder ID comes from settings. A
                    // value of 0 or less skips the move below.
                    nodeID = GarneRel.Core.Settings.ApplicationRootFolderID;
                }

                if (nodeID > 0)
                {
                    // The item is moved from folder node 0 into nodeID, using the same folderType
                    // as the folder lookup.
                    folder.MoveConsoleFolderItem(modelName, folderType, 0, nodeID);
                }
                                
                // Distribute the package to the DP and GP
                _eventMsg = _eventMsg + "Adding application to distribution points." + Environment.NewLine;
                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Adding application to distribution points/groups", logUserName);

                // i only decides whether the group name in the log text is written with a leading
                // comma.
                int i = 0;
                // Iterate all entries in the Dictionary Item for DistributionPointGroups
                if (publishingSettingsItem.DistributionPointGroups != null)
                {
                    foreach (string dpGroupName in publishingSettingsItem.DistributionPointGroups)
                    {
                        _eventMsg = _eventMsg + "Adding application to Distribution Point Group: ";
                        if (i == 0) _eventMsg = _eventMsg + "'" + dpGroupName + "'";
                        else _eventMsg = _eventMsg + ", '" + dpGroupName + "'";

                        // AddSoftwareToDistributionPointGroup logs and swallows its own errors, so
                        // a failing group does not stop the rest.
                        AddSoftwareToDistributionPointGroup(packageID, dpGroupName);

                        i++;
                    }
                }

                int j = 0;
                // Iterate all entries in the Dictionary Item for DistributionPoints
                if (publishingSettingsItem.DistributionPoints != null)
                {
                    // The distribution point table is fetched once before the loop. Each requested
                    // name is matched by exact, case-sensitive equality with the ServerName
                    // column.
                    DataTable serverTable = GarneRel.ConfigMgr.Query.GetDistributionPointsEx();

                    foreach (string dpName in publishingSettingsItem.DistributionPoints)
                    {
                        string nalUrl = string.Empty;
                        string siteCode = string.Empty;
                        // Find DP Name
                        foreach (DataRow row in serverTable.Rows)
                        {
                            if (row["ServerName"].ToString() == dpName)
                            {
                                nalUrl = row["NALPath"].ToString();
                                siteCode = row["SiteCode"].ToString();
                                break;
                            }
                        }

                        _eventMsg = _eventMsg + "Adding package to Distribution Points: ";
                        // When a row with a NAL path was found, the content goes to that row's
                        // site code and NAL path. j counts every requested name, matched or not.
                        if (!String.IsNullOrEmpty(nalUrl))
                        {
                            if (j == 0) _eventMsg = _eventMsg + "'" + dpName + "'";
                            else _eventMsg = _eventMsg + ", '" + dpName + "'";

                            string siteName = GarneRel.ConfigMgr.Query.GetSiteName(siteCode);

                            // AddDistributionPoint logs and swallows its own errors, so one
                            // failing point does not end the loop.
                            AddDistributionPoint(packageID, siteCode, nalUrl);
                        }
                        else
                        {
                            // When the first lookup gave no NAL path, a fresh table is fetched and
                            // searched by the same ServerName equality. If that search finds no
                            // row either, nothing is distributed for this name.
                            DataTable tbl = GarneRel.ConfigMgr.Query.GetDistributionPointsEx();

                            DataRow row = tbl.AsEnumerable().FirstOrDefault(x => x.Field<string>("ServerName") == dpName);

                            if (row != null)
                            {
                                // Get NAL Path, Site Code and Site Name for DistributePackage method
                                nalUrl = row.Field<string>("NALPath").ToString();
                                string tmpSiteCode = row.Field<string>("SiteCode").ToString();
                                string siteName = GarneRel.ConfigMgr.Query.GetSiteName(tmpSiteCode);

                                AddDistributionPoint(packageID, tmpSiteCode, nalUrl);
                            }
                        }

                        j++;
                    }

                }

                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Registering application in the portal database", logUserName);
                // The portal row is found by package ID first and by name second. A republished
                // application with a new package ID can therefore still update its earlier row.
                GarneRel.Core.DAL.SoftwareItem software = GarneRel.Core.DAL.Software.GetItemByPackageID(packageID);
                if (software == null) software = GarneRel.Core.DAL.Software.GetItem(Name);

                bool add = false;
                // Both the new row and an updated row get the Applications function type, so a row
                // that held another type is switched over.
                int functionTypeId = (int)GarneRel.Core.DAL.Software.SoftwareType.Applications;
                if (software == null)
                {
                    add = true;
                    _eventMsg = _eventMsg + "Creating Software Application in database." + Environment.NewLine;
                    // Create new instance of software object when do not exist
                    software = GarneRel.Core.DAL.Software.AddNew(functionTypeId, packageID, Name, "", 0);
                }
                else
                {
                    add = false;
                    _eventMsg = _eventMsg + "Updating existing Software Application in database." + Environment.NewLine;
                    // Item already exists. Set function type to Application.
                    software.PackageTypeId = functionTypeId;
                    // Item already exists. Just update Package ID to reflect new Package.
                    software.PackageId = packageID;
                    software.Name = Name;
                    software.UpdatedDate = DateTime.Now;
                }
                software.Owner = publishUserName;
                // Owner is set on both the new and the updated row before this single Save.
                software.Save();

                if (add)
                {
                    _eventMsg = _eventMsg + "Software Application has been created." + Environment.NewLine;
                }
                else _eventMsg = _eventMsg + "Software Application has been updated." + Environment.NewLine;


                // Verify if the app has any supersedenced applications
                if (supersededApplications != null)
                {
                    // A pair without a superseding application is filled with the application
                    // published in this run and its first deployment type. That deployment type is
                    // the one added above only when the application had none before.
                    foreach (SupersedencePair pair in supersededApplications)
                    {
                        if (pair.SupersedingApplication == null)
                        {
                            pair.SupersedingApplication = application;
                            if (application.DeploymentTypes.Count > 0) pair.SupersedingDeploymentType = application.DeploymentTypes[0];
                        }
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Superseding application '" + pair.SupersededApplication.Title, logUserName);
                        _eventMsg = _eventMsg + "Superseding application '" + pair.SupersededApplication.Title + "' on Deployment Type '" + pair.SupersededDeploymentType.Title + "'" + Environment.NewLine;
                        // SupersedeApplication matches both deployment types by reference inside
                        // their applications. It adds the rule and then saves the superseding
                        // application again.
                        if (SupersedeApplication(pair.SupersededApplication, pair.SupersededDeploymentType, pair.SupersedingApplication, pair.SupersedingDeploymentType))
                        {
                            _eventMsg = _eventMsg + "'" + pair.SupersededApplication.Title + "' is now superseded." + Environment.NewLine;
                        }
                    }
                }

                // Verify if the app has any dependency applications
                if (dependencyApplications != null)
                {
                    foreach (DependencyPair pair in dependencyApplications)
                    {
                        if (pair.CurrentApplication == null)
                        {
                            pair.CurrentApplication = application;
                            if (application.DeploymentTypes.Count > 0) pair.CurrentDeploymentType = application.DeploymentTypes[0];
                        }
                        // A dependency is skipped when no current deployment type is known. That
                        // happens when the caller set CurrentApplication without a deployment
                        // type, or when the application has none.
                        if (pair.CurrentDeploymentType != null)
                        {
                            _eventMsg = _eventMsg + "Adding dependent application '" + pair.DependentApplication.Title + "' on Deployment Type '" + pair.DependentDeploymentType.Title + "'" + Environment.NewLine;
                            GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Adding dependent application '" + pair.DependentApplication.Title, logUserName);
                            // AddDependency attaches the rule to the matching deployment type by
                            // reference and then calls SaveApplication. Its result is not checked
                            // here.
                            AddDependency(pair.CurrentApplication, pair.CurrentDeploymentType, pair.DependentApplication, pair.DependentDeploymentType);
                        }
                        else _eventMsg = _eventMsg + "Dependent application '" + pair.DependentApplication.Title + "' does not having a matching deployment type, skipping." + Environment.NewLine;
                    }
                }

                // Verify if the app application has a global requirement
                if (applicationRequirements != null)
                {
                    foreach (RequirementPair pair in applicationRequirements)
                    {
                        if (pair.CurrentApplication == null)
                        {
                            pair.CurrentApplication = application;
                            if (application.DeploymentTypes.Count > 0) pair.CurrentDeploymentType = application.DeploymentTypes[0];
                        }
                        // The operator text chosen in the portal overwrites
                        // RequirementItem.OperatorType before AddRequirement reads it. For
                        // example, "One of" gives OneOf. Text that matches no case, including
                        // different casing, falls back to IsEquals.
                        switch (pair.OperatorType)
                        {
                            case "Equals":
                                pair.RequirementItem.OperatorType = ExpressionOperator.IsEquals;
                                break;
                            case "Not equal to":
                                pair.RequirementItem.OperatorType = ExpressionOperator.NotEquals;
                                break;
                            case "Greater than":
                                pair.RequirementItem.OperatorType = ExpressionOperator.GreaterThan;
                                break;
                            case "Less than":
                                pair.RequirementItem.OperatorType = ExpressionOperator.LessThan;
                                break;
                            case "One of":
                                pair.RequirementItem.OperatorType = ExpressionOperator.OneOf;
                                break;
                            case "None of":
                                pair.RequirementItem.OperatorType = ExpressionOperator.NoneOf;
                                break;
                            default:
                                pair.RequirementItem.OperatorType = ExpressionOperator.IsEquals;
                                break;
                        }  
                        GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.InProgress, "Adding Requirements.", logUserName);                      
                        _eventMsg = _eventMsg + "Adding requirement '" + pair.RequirementItem.Name + "' for the application '" + pair.CurrentApplication.Title + "' on Deployment Type '" + pair.CurrentDeploymentType.Title + "'" + Environment.NewLine;
                        // AddRequirement catches and logs its own errors. A failing requirement
                        // therefore does not reach the catch below, and the publish still ends as
                        // completed.
                        AddRequirement(pair.CurrentApplication, pair.CurrentDeploymentType, pair.RequirementItem);
                    }
                }

                // The cached portal software list is removed after the software row changed.
                GarneRel.Core.Caching.Remove(GarneRel.Core.Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString());
                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.Completed, "'" + ApplicationName + "' was published in ConfigMgr.", logUserName);
                // The whole _eventMsg text gathered in this run is logged here as one Information
                // entry.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, _eventMsg, GarneRel.Core.LogLevel.Information, logUserName);
            }
            catch (Exception e)
            {
                // The exception message is appended to the progress text. That text is then logged
                // as an Error, and a Failed notification is added.
                _eventMsg = _eventMsg + "Error adding application. " + e.Message + Environment.NewLine;
                GarneRel.Core.Caching.Notification.Add(timestamp, "Publish", "Application", GarneRel.Core.Caching.Notification.State.Failed, "Application publish failed.", logUserName);
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, _eventMsg, Core.LogLevel.Error, logUserName);
                return;
            }
        }


        /// <summary>
        /// Convert MSI application deployment general information from a given MSI.
        /// </summary>
        /// <param name="msiFile">Local path to the MSI file</param>
        /// <param name="property">Name of the property</param>
        /// <returns>String value of the requested property</returns>
        public static string GetMSIPropertyValue(string msiFile, string property)
        {
            // Returns an empty string when the property is missing or when anything in the Windows
            // Installer automation calls fails, because the catch below is empty.
            string valueString = string.Empty;

            try
            {
                // The Windows Installer automation object is created late-bound from its ProgID,
                // so no type library reference is needed at compile time.
                WindowsInstaller.Installer inst = (WindowsInstaller.Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
                // The database is opened read-only, so reading a property does not change the
                // file.
                WindowsInstaller.Database db = inst.OpenDatabase(msiFile, WindowsInstaller.MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
                // The property name is placed in the SQL text between single quotes. Publish and
                // CreateMSIInstaller pass fixed names such as ProductCode.
                WindowsInstaller.View v = db.OpenView("SELECT Value FROM Property WHERE Property = '" + property + "'");
                v.Execute(null);

                WindowsInstaller.Record r = v.Fetch();
                // Property is keyed by name, so a match gives one record. If several came back,
                // the last one read would win.
                while (r != null)
                {
                    if (r.FieldCount > 0)
                    {
                        // Windows Installer records number their fields from 1, so field 1 is the
                        // Value column selected above.
                        valueString = r[1].ToString();
                    }
                    r = v.Fetch();
                }
                v.Close();

                // The view and the installer object are released explicitly. The collection then
                // finalises what remains, before Publish deletes its temporary copy of the MSI.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(v);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(inst);

                r = null;
                db = null;
                inst = null;
                GC.Collect();
            }
            catch
            {

            }

            return valueString;
        }
        #region "Application Management API"
        /// <summary>
        /// Creates a new 'logical' application object for the ConfigMgr environment with no deployment types.
        /// </summary>
        /// <param name="title">Title of the application to create</param>
        /// <param name="language">Language property to be assigned to the application</param>
        public Application CreateApplication(string title, string manufacturer, string description, string version, string language)
        {
            // Only title and language are checked for null. Manufacturer, description and version
            // can be null.
            Validator.CheckForNull(title, "title");
            Validator.CheckForNull(language, "language");

            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                cn.Connect();
                // A new factory and wrapper replace the thread's pair. Store and later
                // SaveApplication calls on this thread write through them.
                appFactory = new ApplicationFactory();
                wrapper = AppManWrapper.Create(cn.WqlConnection, appFactory) as AppManWrapper;
            }
            catch (Exception)
            {
                // A failure to connect or to create the wrapper is rethrown unchanged, before any
                // application object is built.
                throw;
            }

            // DefaultScope is set through the type, not an instance, before the Application is
            // constructed, so the new object takes "Portal" as its scope.
            NamedObject.DefaultScope = "Portal";

            // Provide Application name, version and type of the application (e.g. MSI, ScriptInstaller, etc.)
            Application application = new Application();
            application.Title = title;
            application.SoftwareVersion = version;
            // Version starts at 1. The detection builders read Version.Value to name the
            // application in setting references, and they need it to be set.
            application.Version = 1;
            application.Description = description;
            application.Publisher = manufacturer;
            // A fixed tag is added to every application this method creates.
            application.Tags.Add("Prirolio Portal");
            // allowAsTaskSequence has to be set before Publish calls this method. An application
            // found by name in Publish keeps its stored AutoInstall value.
            application.AutoInstall = this.allowAsTaskSequence;
            // Provide Application version(used in listings), display name and marketing version
            AppDisplayInfo appDisplayInfoList = new AppDisplayInfo();
            appDisplayInfoList.Title = title;
            appDisplayInfoList.Description = description;
            // The display entry is always en-US, and DefaultLanguage is set to the same value so
            // that this single entry is the default one.
            appDisplayInfoList.Language = "en-US";
            appDisplayInfoList.Publisher = "Prirolio Portal";
            // ReleaseDate is today's date as a short date string in the current thread's culture.
            appDisplayInfoList.ReleaseDate = System.DateTime.Today.ToShortDateString();
            appDisplayInfoList.Version = version;

            application.DisplayInfo.DefaultLanguage = appDisplayInfoList.Language;
            application.DisplayInfo.Add(appDisplayInfoList);

            return application;
        }

        /// <summary>
        /// Create an MSI content object with desired properties, such as: defining network resiliency if the deployment to protected DP fails. 
        /// </summary>
        /// <param name="contentPath">Windows path of the folder where the content resides</param>
        /// <param name="msiFileName">Name of the MSI source file to execute</param>
        /// <param name="fallback">Indicates whether the client should try to execute source from an unprotected DP</param>
        public Content CreateContentFromMSI(string contentPath, string msiFileName, bool fallback)
        {
            // The content lists the MSI file itself as its only file, even when the folder holds
            // other files.
            ContentFile pkgFile = new ContentFile();
            pkgFile.Name = msiFileName;

            Content pkgContent = new Content();
            pkgContent.Location = contentPath;
            pkgContent.Files.Add(pkgFile);
            // Publish passes the fallback flag it derived from ContentDownload. Content downloads
            // on both fast and slow networks.
            pkgContent.FallbackToUnprotectedDP = fallback;
            pkgContent.OnSlowNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
            pkgContent.OnFastNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;

            return pkgContent;
        }

        /// <summary>
        /// Create an Application Content from a given folder containing all the required content
        /// </summary>
        /// <param name="contentFolder">Folder that holds the content files to be converted to an application</param>
        public Content CreateContentFromFolder(string contentFolder)
        {
            // A missing folder returns null. A folder that exists is imported whole by
            // ContentImporter.
            if (System.IO.Directory.Exists(contentFolder))
            {
                Content ctx = ContentImporter.CreateContentFromFolder(contentFolder);

                ctx.OnFastNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                ctx.OnSlowNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                // Content from a folder always downloads on both network speeds and never falls
                // back to unprotected distribution points.
                ctx.FallbackToUnprotectedDP = false;

                return ctx;
            }

            return null;
        }

        /// <summary>
        /// Storing an application into the database
        /// </summary>
        /// <param name="application">Application object to store along with other related objects, such as deployment types</param>
        public bool Store(Application application)
        {
            Validator.CheckForNull(application, "application");
            // A wrapper exists only after CreateApplication or SaveApplication has run on this
            // thread.
            Validator.CheckForNull(wrapper, "wrapper");

            bool storeResult = false;
            Exception finalException = null;
            try
            {
                // The application is attached to the thread's wrapper, and the factory prepares
                // the WMI result object before Put writes it.
                wrapper.InnerAppManObject = application;
                appFactory.PrepareResultObject(wrapper);

                wrapper.InnerResultObject.Put();
                // Both catch blocks log and rethrow. This method therefore returns true after a
                // successful Put and otherwise throws.
                storeResult = true;
            }
            catch (SmsException SmsExc)
            {
                finalException = SmsExc;
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, "Unable to store application in ConfigMgr. " + finalException.Message, Core.LogLevel.Error, logUserName);
                throw;
            }
            catch (Exception e)
            {
                finalException = e;
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, "Unable to store application in ConfigMgr. " + finalException.Message, Core.LogLevel.Error, logUserName);
                throw;
            }

            return storeResult;
        }

        public ScriptInstaller CreateScriptInstaller(Application application, string installCommandLine, string uninstallCommandLine, IList<AppDetection.FileOrFolder> fileOrFolderDetections, IList<AppDetection.Registry> registryDetections, string contentFolder)
        {
            // Only the install command is required. A null uninstall command is passed to the
            // installer as is.
            Validator.CheckForNull(installCommandLine, "installCommandLine");

            ScriptInstaller scriptInstaller = new ScriptInstaller();
            scriptInstaller.InstallCommandLine = installCommandLine;
            scriptInstaller.UninstallCommandLine = uninstallCommandLine;
            // Detection starts as Enhanced with an empty method. One of the builders below
            // replaces it when its list has entries.
            scriptInstaller.DetectionMethod = Microsoft.ConfigurationManagement.ApplicationManagement.DetectionMethod.Enhanced;
            scriptInstaller.EnhancedDetectionMethod = new EnhancedDetectionMethod();

            #region "Scriptbased File/Folder Detection Method"
            // Both lists must be non-null, because their Count is read here. An empty list skips
            // its builder.
            if (fileOrFolderDetections.Count > 0)
            {
                _eventMsg = _eventMsg + "Creating file detection type." + Environment.NewLine;
                scriptInstaller.EnhancedDetectionMethod = this.CreateFileOrFolderDetectionMethod(application, fileOrFolderDetections);
            }
            #endregion

            #region "Registry Detection Method"
            if (registryDetections.Count > 0)
            {
                _eventMsg = _eventMsg + "Creating registry detection type." + Environment.NewLine;
                // When both lists have entries, the registry method replaces the file method. The
                // public constructors fill only one of the two lists.
                scriptInstaller.EnhancedDetectionMethod = this.CreateRegistryDetectionMethod(application, registryDetections);
            }

            #endregion

            // Content is imported only when the folder exists. Without it the installer has no
            // content and no InstallContent.
            if (System.IO.Directory.Exists(contentFolder))
            {
                Content ctx = ContentImporter.CreateContentFromFolder(contentFolder);

                ctx.OnFastNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                ctx.OnSlowNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                ctx.FallbackToUnprotectedDP = false;

                if (ctx != null)
                {
                    // InstallContent refers to the same Content object that was just added to
                    // Contents.
                    scriptInstaller.Contents.Add(ctx);
                    scriptInstaller.InstallContent = new ContentRef(ctx);
                }
            }

            return scriptInstaller;
        }

        public AppvInstaller CreateAppvInstaller(Application application, string contentFolder)
        {
            // contentFolder is only tested for existence. Nothing is imported from it here.
            AppvInstaller appVInstaller = new AppvInstaller();

            appVInstaller.CreateDetectAction();
            appVInstaller.CreateInstallAction();

            if (System.IO.Directory.Exists(contentFolder))
            {
                // The settings go to the first entry of Contents, so Contents must already hold
                // one after the two Create calls above. It streams on fast networks, downloads on
                // slow ones, falls back to unprotected points, uses peer cache and is not pinned.
                appVInstaller.Contents[0].FallbackToUnprotectedDP = true;
                appVInstaller.Contents[0].OnFastNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.DownloadContentForStreaming;
                appVInstaller.Contents[0].OnSlowNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                appVInstaller.Contents[0].PinOnClient = false;
                appVInstaller.Contents[0].PeerCache = true;
            }

            return appVInstaller;
        }

        private EnhancedDetectionMethod CreateFileOrFolderDetectionMethod(Application currentApplication, IList<AppDetection.FileOrFolder> fileOrFolderDetections)
        {
            // Builds one setting and one equality expression per entry. The final rule is that
            // entry's own rule when there is one entry, or an And of every expression when there
            // are several.
            EnhancedDetectionMethod enhancedDetectionMethod = new EnhancedDetectionMethod();
            CustomCollection<ExpressionBase> ruleExpressions = new CustomCollection<ExpressionBase>();

            ConfigurationItem detectionClause = null;

            foreach (AppDetection.FileOrFolder fum in fileOrFolderDetections)
            {
                string path = string.Empty;
                string fileName = string.Empty;
                // The File type reads RequiredFile, and every other type reads RequiredFolder.
                string required = fum.DetectionType == AppDetection.FileOrFolder.eDetectionType.File ? fum.RequiredFile : fum.RequiredFolder;

                // The required file or folder is split at its last backslash into a folder and a name.
                // Example: "C:\App\bin\app.exe" gives path "C:\App\bin" and name "app.exe". A
                // value with no backslash makes LastIndexOf return -1, and Substring(0, -1)
                // throws.
                path = required.Substring(0, required.LastIndexOf(@"\"));
                fileName = required.Substring(required.LastIndexOf(@"\") + 1);

                // The setting starts as a File part with no parent clause. The branch below sets
                // its real type, file or folder, and its display name.
                FileOrFolder fileOrFolderSetting = new FileOrFolder(ConfigurationItemPartType.File, detectionClause);

                fileOrFolderSetting.FileOrFolderName = fileName;
                fileOrFolderSetting.Path = path;

                if (fum.DetectionType == AppDetection.FileOrFolder.eDetectionType.File)
                {
                    fileOrFolderSetting.FileOrFolderType = ConfigurationItemPartType.File;
                    fileOrFolderSetting.Annotation.DisplayName = new LocalizableString("DisplayName") { Text = "Scriptbased File Detection Method" };
                }
                else
                {
                    fileOrFolderSetting.FileOrFolderType = ConfigurationItemPartType.Folder;
                    fileOrFolderSetting.Annotation.DisplayName = new LocalizableString("DisplayName") { Text = "Scriptbased Folder Detection Method" };
                }

                fileOrFolderSetting.Annotation.Description = new LocalizableString("Description") { Text = "Scriptbased Detection Method" };

                enhancedDetectionMethod.Settings.Add(fileOrFolderSetting);

                // The reference names the setting by the application's scope, name and revision.
                // Version.Value throws if the application has no revision, which CreateApplication
                // prevents by setting it to 1.
                SettingReference settingReference = new SettingReference(currentApplication.Scope,
                                                                          currentApplication.Name,
                                                                          currentApplication.Version.Value,
                                                                          fileOrFolderSetting.LogicalName,
                                                                          fileOrFolderSetting.SettingDataType,
                                                                          fileOrFolderSetting.SourceType,
                                                                          false);
                settingReference.MethodType = ConfigurationItemSettingMethodType.Value;

                CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>();

                operands.Add(settingReference);
                // The constant compared against the setting is the file or folder name itself,
                // typed with the setting's own data type.
                ConstantValue constantValue = new ConstantValue(fileOrFolderSetting.FileOrFolderName, fileOrFolderSetting.SettingDataType);

                operands.Add(constantValue);
                Expression expression = new Expression(ExpressionOperator.IsEquals, operands);

                Annotation annotation = new Annotation();
                annotation.DisplayName = fileOrFolderSetting.Annotation.DisplayName;
                annotation.Description = new LocalizableString("Description") { Text = "" };

                // Each rule gets a fresh Guid in its name, so repeated publishes never reuse a
                // rule name.
                Rule rule = new Rule("WebConsole_Controlled_Rule_" + Guid.NewGuid().ToString(), NoncomplianceSeverity.Informational, annotation, expression);
                // Each pass assigns a new Rule. With several entries, the rule is replaced after
                // the loop by one that joins every entry's expression with And.
                enhancedDetectionMethod.Rule = rule;
                ruleExpressions.Add(expression);
            }

            // Example: entries for "app.exe" and a folder "data" give And(app.exe expression, data
            // expression). The annotation comes from the last entry's rule. With one entry that
            // entry's rule stays as it is, and CreateScriptInstaller never calls this with zero
            // entries.
            if (ruleExpressions.Count > 1) enhancedDetectionMethod.Rule = new Rule("WebConsole_Controlled_Rule_" + Guid.NewGuid().ToString(), NoncomplianceSeverity.Informational, enhancedDetectionMethod.Rule.Annotation, new Expression(ExpressionOperator.And, ruleExpressions));

            // The finished method is validated before it is returned to CreateScriptInstaller.
            enhancedDetectionMethod.Validate();
            return enhancedDetectionMethod;
        }

        private EnhancedDetectionMethod CreateRegistryDetectionMethod(Application currentApplication, IList<AppDetection.Registry> registryDetections)
        {
            EnhancedDetectionMethod enhancedDetectionMethod = new EnhancedDetectionMethod();
            CustomCollection<ExpressionBase> ruleExpressions = new CustomCollection<ExpressionBase>();
            foreach (AppDetection.Registry item in registryDetections)
            {
                // The registry setting is built with no parent. Its root key, key, value name and
                // bitness come from the detection item.
                RegistrySetting registrySetting = new RegistrySetting(null);

                // LocalMachine is the default. A hive string outside the five exact uppercase
                // forms, such as "hklm", is treated as HKLM.
                RegistryRootKey hive = RegistryRootKey.LocalMachine;
                switch (item.Hive)
                {
                    case "HKLM":
                        hive = RegistryRootKey.LocalMachine;
                        break;
                    case "HKCU":
                        hive = RegistryRootKey.CurrentUser;
                        break;
                    case "HKU":
                        hive = RegistryRootKey.Users;
                        break;
                    case "HKCC":
                        hive = RegistryRootKey.CurrentConfig;
                        break;
                    case "HKCR":
                        hive = RegistryRootKey.ClassesRoot;
                        break;
                }

                registrySetting.RootKey = hive;
                registrySetting.Key = item.Key;
                registrySetting.ValueName = item.Value;
                registrySetting.Is64Bit = item.Isx64;
                registrySetting.Annotation.DisplayName = new LocalizableString("DisplayName") { Text = "Registry Detection" };
                registrySetting.Annotation.Description = new LocalizableString("Description") { Text = "Registry Detection added by Web Portal" };
                registrySetting.CreateMissingPath = false;

                // The value type sets the setting's data type. A type outside the three cases
                // keeps the setting's initial data type.
                switch (item.ValueType)
                {
                    case AppDetection.Registry.eValueType.Integer:
                        registrySetting.SettingDataType = DataType.Int64;
                        break;
                    case AppDetection.Registry.eValueType.String:
                        registrySetting.SettingDataType = DataType.String;
                        break;
                    case AppDetection.Registry.eValueType.Version:
                        registrySetting.SettingDataType = DataType.Version;
                        break;
                }

                enhancedDetectionMethod.Settings.Add(registrySetting);

                SettingReference settingReference = new SettingReference(currentApplication.Scope,
                                                                          currentApplication.Name,
                                                                          currentApplication.Version.GetValueOrDefault(),
                                                                          registrySetting.LogicalName,
                                                                          registrySetting.SettingDataType,
                                                                          registrySetting.SourceType,
                                                                          false);
                settingReference.MethodType = ConfigurationItemSettingMethodType.Value;

                CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>();
                operands.Add(settingReference);

                // With UseDefaultValue set, the expression gets only the setting reference and no
                // constant to compare against. Otherwise MustEqualValue is compared as the
                // setting's data type.
                if (!item.UseDefaultValue)
                {
                    ConstantValue constantValue = new ConstantValue(item.MustEqualValue, registrySetting.SettingDataType);
                    operands.Add(constantValue);
                }
                Expression expression = new Expression(ExpressionOperator.IsEquals, operands);

                Annotation annotation = new Annotation();
                annotation.DisplayName = new LocalizableString("DisplayName") { Text = "Web Portal Registry Rule" };
                annotation.Description = new LocalizableString("Description") { Text = "" };

                Rule rule = new Rule("WebConsole_Controlled_Rule_" + Guid.NewGuid().ToString(), NoncomplianceSeverity.Informational, annotation, expression);
                // As with file detection, each pass replaces the Rule, and with several entries
                // the rule after the loop joins every entry's expression with And.
                enhancedDetectionMethod.Rule = rule;
                ruleExpressions.Add(expression);
            }

            // As in the file builder, two or more registry entries are joined with And, and the
            // annotation is taken from the last entry's rule.
            if (ruleExpressions.Count > 1) enhancedDetectionMethod.Rule = new Rule("WebConsole_Controlled_Rule_" + Guid.NewGuid().ToString(), NoncomplianceSeverity.Informational, enhancedDetectionMethod.Rule.Annotation, new Expression(ExpressionOperator.And, ruleExpressions));

            return enhancedDetectionMethod;
        }

        /// <summary>
        /// This methods adds a Script Installer (i.e. Native or Custom) to the application.
        /// This type of Script Installer is mostly used when adding raw content with a detection script.
        /// </summary>
        /// <param name="title">Title of the Script Installer</param>
        /// <param name="installCommandLine">Installation command to be executed after content and detection are successfully met</param>
        /// <param name="detectionScriptContent">Script Detection to programatically declare whether the application is installed or not</param>
        /// <param name="contentFolder">Folder path where the application content is stored</param>
        public ScriptInstaller CreateScriptInstaller(string title, string description, string installCommandLine, string detectionScriptContent, string contentFolder)
        {
            // Title, install command and detection script are all required. Here the title is only
            // checked, not stored.
            Validator.CheckForNull(installCommandLine, "installCommandLine");
            Validator.CheckForNull(title, "title");
            Validator.CheckForNull(detectionScriptContent, "detectionScript");

            ScriptInstaller scriptInstaller = new ScriptInstaller();
            scriptInstaller.InstallCommandLine = installCommandLine;

            Script script = new Script();
            script.Text = detectionScriptContent;
            // The detection script is always tagged as VBScript.
            script.Language = ScriptLanguage.VBScript.ToString();
            scriptInstaller.DetectionScript = script;

            if (System.IO.Directory.Exists(contentFolder))
            {
                Content ctx = ContentImporter.CreateContentFromFolder(contentFolder);

                ctx.OnFastNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                ctx.OnSlowNetwork = Microsoft.ConfigurationManagement.ApplicationManagement.ContentHandlingMode.Download;
                ctx.FallbackToUnprotectedDP = false;

                // Content from the folder becomes both an entry in Contents and the InstallContent
                // reference.
                if (ctx != null)
                {
                    scriptInstaller.Contents.Add(ctx);
                    scriptInstaller.InstallContent = new ContentRef(ctx);
                }
            }

            // Detection is switched to the script after the content is attached. This overload
            // therefore never uses enhanced detection.
            scriptInstaller.DetectionMethod = DetectionMethod.Script;

            return scriptInstaller;
        }

        /// <summary>
        /// Creates an MSI installer and defines the appropriate detection based on MSI Product Code.
        /// </summary>
        /// <param name="msiFile">Full UNC path to msi file</param>
        /// <param name="installCommand">Installation command line to install application content</param>
        /// <param name="uninstallCommand">Uninstall command line to uninstall application content</param>
        public MsiInstaller CreateMSIInstaller(string msiFile, string installCommand, string uninstallCommand)
        {
           // MSI - Extract Product Code.
            string productCode = GetMSIPropertyValue(msiFile, "ProductCode");
            // Each property read opens the MSI again. Any that cannot be read comes back as an
            // empty string.
            string productVersion = GetMSIPropertyValue(msiFile, "ProductVersion");
            string productName = GetMSIPropertyValue(msiFile, "ProductName");

            MsiInstaller msiInstaller = new MsiInstaller();
            msiInstaller.ProductCode = productCode;
            // The same product code is used both for detection and as the source update product
            // code.
            msiInstaller.SourceUpdateProductCode = productCode;
            msiInstaller.InstallCommandLine = installCommand;
            msiInstaller.UninstallCommandLine = uninstallCommand;

            // Product-code detection checks installed state by ProductCode alone, with no file or
            // registry rule.
            msiInstaller.DetectionMethod = DetectionMethod.ProductCode;
            
            return msiInstaller;
        }

        private DeploymentType CreateNativeDeploymentType(string title, ScriptInstaller installer)
        {
            // Example title: "Editor - Native Script Installer" for title "Editor".
            string deploymentTypeSuffix = "Native Script Installer";

            // The installer is passed in at construction together with the "Script" and "Native"
            // arguments. Publish later applies its settings through CopyFrom.
            DeploymentType deploymentType = new DeploymentType(installer, "Script", "Native");
            deploymentType.Title = title + " - " + deploymentTypeSuffix;

            return deploymentType;
        }

        private DeploymentType CreateMSIInstallerDeploymentType(string scopeID, string msiFile)
        {
            string deploymentTypeSuffix = "Windows Installer (Native)";
            string productName = GetMSIPropertyValue(msiFile, "ProductName");
            // The ObjectId combines the site's scope with "DeploymentType_" and a new Guid, so
            // each call gets a unique deployment type identity.
            ObjectId dtIndentifier = new ObjectId(scopeID, "DeploymentType_" + Guid.NewGuid().ToString());

            DeploymentType deploymentType = new DeploymentType(dtIndentifier, "MSI");
            // The title is the MSI ProductName plus the suffix. When ProductName could not be
            // read, the title begins with " - ".
            deploymentType.Title = productName + " - " + deploymentTypeSuffix;
            deploymentType.Version = 1;

            return deploymentType;
        }
        
        /// <summary>
        /// Creates an App-V 4.x deployment type which holds App-V 4.x content and related installation and detection
        /// actions initiated by the ConfigMgr client.
        /// </summary>
        /// <param name="manifestFile">UNC Path of the App-V 4.x manifest file</param>
        /// <param name="productName">Name of the application to assign to this deployment type</param>
        private DeploymentType CreateAppV4DeploymentType(string manifestFile, string productName)
        {
            string deploymentTypeSuffix = "App-V 4 installer";

            // The App-V importer builds the whole deployment type from the manifest. Only the
            // title is replaced afterwards.
            AppvContentImporter appvContentImporter = new AppvContentImporter();
            DeploymentType deploymentType = appvContentImporter.CreateDeploymentType(manifestFile);
            deploymentType.Title = productName + " - " + deploymentTypeSuffix;

            return deploymentType;
        }

        private DeploymentType CreateAppV5DeploymentType(string manifestFile, string productName)
        {
            string deploymentTypeSuffix = "App-V 5 installer";

            // This works like the App-V 4 path, but reads the .appv package.
            AppV5xContentImporter appV5xContentImporter = new AppV5xContentImporter();
            DeploymentType deploymentType = appV5xContentImporter.CreateDeploymentType(manifestFile);
            deploymentType.Title = productName + " - " + deploymentTypeSuffix;

            return deploymentType;
        }

        public void AddDistributionPoint(string packageID, string siteCode, string nalPath)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                //DistributionPoints
                cn.Connect();

                //add package on Distribution Point
                IResultObject package = cn.WqlConnection.GetInstance("SMS_ContentPackage.PackageID='" + packageID + "'");
                // AddDistributionPoints receives one-element arrays, one site code and one NAL
                // path, so each call targets a single distribution point.
                Dictionary<string, object> distributeParams = new Dictionary<string, object>();
                distributeParams.Add("SiteCode", new string[] { siteCode });
                distributeParams.Add("NALPath", new string[] { nalPath });
                package.ExecuteMethod("AddDistributionPoints", distributeParams);
            }
            catch (Exception f)
            {
                // Errors are logged and not rethrown, and the connection is disposed in finally.
                // Publish's loop carries on with the next distribution point.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, "Error in ConfigMgr.ApplicationManagement.AddDistributionPoint Error: " + f.Message, Core.LogLevel.Error, logUserName);
            }
            finally
            {
                cn.Dispose();
            }
        }

        public void AddSoftwareToDistributionPointGroup(string packageID, string groupName)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // Add Package to distribution point group
                List<String> allPackageIDs = new List<string>();
                allPackageIDs.Add(packageID);

                // Get DP group by its name.
                string query = string.Format(CultureInfo.InvariantCulture, "Select * From SMS_DistributionPointGroup Where Name = '{0}'", EscapeWqlValue(groupName));

                // Fetch the DP Group to get the group ID
                IResultObject dpGroup = cn.WqlConnection.QueryProcessor.ExecuteQuery(query);
                IResultObject group = null;
                // If several groups share the name, the last one returned is used. If none
                // matches, nothing is added and nothing is logged.
                foreach (IResultObject dpGrp in dpGroup)
                {
                    group = dpGrp;
                }

                // Insert packages into DP group.
                if (group != null)
                {
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param["PackageIDs"] = allPackageIDs.ToArray();

                    // AddPackages receives an array holding just this one package ID.
                    group.ExecuteMethod("AddPackages", param);
                }
            }
            catch (Exception f)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Packages, "Error in ConfigMgr.ApplicationManagement.AddSoftwareToDistributionPointGroup Error: " + f.Message, Core.LogLevel.Error, logUserName);
            }
            finally
            {
                cn.Dispose();
            }
        }

        /// <summary>
        /// Retrieves an application based on a given application package ID
        /// </summary>
        public static Application GetApplication(string packageID)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();
                // The package ID is turned into a model name through SMS_ObjectContentInfo. An
                // unknown ID gives an empty name, and the query below then matches nothing, so
                // null is returned.
                string _modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");

                string wqlQuery = "SELECT * FROM SMS_Application WHERE ModelName = '" + EscapeWqlValue(_modelName) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                // A new ApplicationFactory replaces the thread's appFactory. The local wrapper in
                // the loop hides the thread-static field, which stays unchanged.
                appFactory = new ApplicationFactory();

                foreach (IResultObject app in apps)
                {
                    // IsLatest is checked again on each row, although the query already filters on
                    // it. The first latest row is wrapped and returned.
                    if (app.Properties["IsLatest"].BooleanValue)
                    {
                        AppManWrapper wrapper = AppManWrapper.WrapExisting(app, appFactory) as AppManWrapper;

                        Application application = wrapper.InnerAppManObject as Application;

                        return (application);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing application instance stored in ConfigMgr.
        /// </summary>
        /// <param name="name">Defines the name of the application to retrieve</param>
        /// <returns>Application</returns>
        public static Application GetApplicationByName(string name)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // Applications are matched by exact LocalizedDisplayName, and only the latest
                // revision counts. When names repeat, the first latest row returned wins.
                string wqlQuery = "SELECT * FROM SMS_Application WHERE LocalizedDisplayName='" + EscapeWqlValue(name) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                // This also replaces the thread's factory. Publish calls this method before it
                // calls CreateApplication.
                appFactory = new ApplicationFactory();

                foreach (IResultObject app in apps)
                {
                    if (app.Properties["IsLatest"].BooleanValue)
                    {
                        AppManWrapper wrapper = AppManWrapper.WrapExisting(app, appFactory) as AppManWrapper;
                        Application application = wrapper.InnerAppManObject as Application;
                        return (application);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing application Model Name defined by a given package ID
        /// </summary>
        /// <param name="packageID">SCCM Package ID for the Software</param>
        /// <returns>String</returns>
        public static string GetModelName(string packageID)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                string _modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");

                // The query filters on the model name already found, so a non-null result equals
                // that name. Null means no latest application row has it.
                string wqlQuery = "SELECT * FROM SMS_Application WHERE ModelName = '" + EscapeWqlValue(_modelName) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                foreach (IResultObject app in apps)
                {
                    if (app.Properties["IsLatest"].BooleanValue)
                    {
                        return app.Properties["ModelName"].StringValue;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing application Package ID defined by a given Application ModelName
        /// </summary>
        /// <param name="modelName">ModelName of the software to be retrieved</param>
        /// <returns>String</returns>
        public static string GetPackageID(string modelName)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                string wqlQuery = "SELECT * FROM SMS_Application WHERE ModelName = '" + EscapeWqlValue(modelName) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                // The first row is returned without a second IsLatest check. Null means no latest
                // revision has that model name.
                foreach (IResultObject app in apps)
                {
                    return app.Properties["PackageID"].StringValue;
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing application LocalizedDisplayName defined by its Model Name
        /// </summary>
        /// <param name="modelName">Model Name of the software to be retrieved</param>
        /// <returns>String</returns>
        public static string GetDisplayName(string modelName)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                string wqlQuery = "SELECT * FROM SMS_Application WHERE ModelName = '" + EscapeWqlValue(modelName) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                // This behaves like GetPackageID, but returns the localized display name of the
                // first latest row.
                foreach (IResultObject app in apps)
                {
                    return app.Properties["LocalizedDisplayName"].StringValue;
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing deployment type defined by its CI (ConfigurationItem) ID
        /// </summary>
        /// <param name="CI_ID">ConfigurationItem ID path of the required Deployment Type</param>
        /// <returns>Deployment type</returns>
        public static DeploymentType GetDeploymentType(string CI_ID)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // The CI_ID is compared as a quoted string, and only the latest revision counts.
                string wqlQuery = "SELECT * FROM SMS_DeploymentType WHERE CI_ID = '" + EscapeWqlValue(CI_ID) + "' AND IsLatest = 1";
                IResultObject deploymentTypes = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                appFactory = new ApplicationFactory();

                foreach (IResultObject deploymentType in deploymentTypes)
                {
                    if (deploymentType.Properties["IsLatest"].BooleanValue)
                    {
                        // The deployment type is wrapped with the thread's newly replaced factory.
                        // The local wrapper does not touch the thread's wrapper field.
                        AppManWrapper wrapper = AppManWrapper.WrapExisting(deploymentType, appFactory) as AppManWrapper;
                        DeploymentType dt = wrapper.InnerAppManObject as DeploymentType;
                        return (dt);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an existing application instance defined by a given Package ID
        /// </summary>
        /// <param name="packageID">Package ID of the software to be retrieved</param>
        /// <returns>SMS_Application</returns>
        public static IResultObject GetApplicationAsIResultObject(string packageID)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();
                // Gives the raw WMI object for the latest revision. ApplicationAssignment,
                // AddApplicationAlert and ExistsApplicationAssignment read its PropertyList
                // directly.
                string _modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");

                string wqlQuery = "SELECT * FROM SMS_Application WHERE ModelName = '" + EscapeWqlValue(_modelName) + "' AND IsLatest = 1";
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                appFactory = new ApplicationFactory();

                foreach (IResultObject app in apps)
                {
                    if (app.Properties["IsLatest"].BooleanValue)
                    {
                        return app;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get a dictionary list of a application's deployment types
        /// </summary>
        /// <param name="packageID">Package ID of the application</param>
        public static IDictionary<string, Dictionary<string, object>> GetDeploymentTypes(string packageID)
        {
            string _modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");

            IDictionary<string, Dictionary<string, object>> deploymentTypeItems = new Dictionary<string, Dictionary<string, object>>();
            // An unknown package ID gives an empty model name. The method then returns an empty
            // dictionary without opening a connection.
            if (_modelName != string.Empty)
            {
                GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
                try
                {
                    cn.Connect();

                    string wqlQuery = "SELECT * FROM SMS_DeploymentType WHERE AppModelName = '" + EscapeWqlValue(_modelName) + "' AND IsLatest = 1";
                    IResultObject deploymentTypes = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                    foreach (IResultObject dt in deploymentTypes)
                    {
                        // Each entry holds eleven properties of one deployment type, keyed by
                        // property name. The outer dictionary is keyed by CI_ID as a string.
                        Dictionary<string, object> deploymentType = new Dictionary<string, object>();
                        deploymentType.Add("CI_ID", dt.Properties["CI_ID"].LongValue);
                        deploymentType.Add("CI_UniqueID", dt.Properties["CI_UniqueID"].StringValue);
                        deploymentType.Add("CIType_ID", dt.Properties["CIType_ID"].IntegerValue);
                        deploymentType.Add("CreatedBy", dt.Properties["CreatedBy"].StringValue);
                        deploymentType.Add("ContentID", dt.Properties["ContentID"].StringValue);
                        deploymentType.Add("IsSuperseded", dt.Properties["IsSuperseded"].BooleanValue);
                        deploymentType.Add("LocalizedDescription", dt.Properties["LocalizedDescription"].StringValue);
                        deploymentType.Add("LocalizedDisplayName", dt.Properties["LocalizedDisplayName"].StringValue);
                        deploymentType.Add("ModelID", dt.Properties["ModelID"].LongValue);
                        deploymentType.Add("ModelName", dt.Properties["ModelName"].StringValue);
                        deploymentType.Add("Technology", dt.Properties["Technology"].StringValue);

                        // A repeated CI_ID would make Add throw. The catch logs that error, and
                        // the entries added before it are still returned.
                        deploymentTypeItems.Add(dt.Properties["CI_ID"].StringValue, deploymentType);

                    }
                }
                catch (Exception f)
                {
                    GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.ApplicationManagement.GetDeploymentTypes Error: " + f.Message, Core.LogLevel.Error);
                }
                finally
                {
                    cn.Dispose();
                }
            }

            return deploymentTypeItems;
        }

        private bool SaveApplication(Microsoft.ConfigurationManagement.ApplicationManagement.Application applicationRequest)
        {
            bool returnResult = false;
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                // Both operands are evaluated because of the single |. A new wrapper and factory
                // are created only when one of them is missing on this thread. Otherwise the
                // existing pair, possibly from CreateApplication, is reused.
                if (wrapper == null | appFactory == null)
                {
                    cn.Connect();
                    appFactory = new ApplicationFactory();
                    wrapper = AppManWrapper.Create(cn.WqlConnection, appFactory) as AppManWrapper;
                }

                wrapper.InnerAppManObject = applicationRequest;
                appFactory.PrepareResultObject(wrapper);

                // Put writes the application with all its deployment types and rules, so each call
                // saves the whole object.
                wrapper.InnerResultObject.Put();
                returnResult = true;
            }
            catch (Exception e)
            {
                // Unlike Store, failures are logged and reported as false, not rethrown.
                returnResult = false;
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.ApplicationManagement.SaveApplication. Error: " + e.Message, Core.LogLevel.Error);
            }

            return returnResult;
        }

        private void AddDependency(Application currentApplication, DeploymentType currentDeploymentType, Application dependencyApplication, DeploymentType dependencyDeploymentType)
        {
            CustomCollection<DeploymentTypeIntentExpression> RuleList = new CustomCollection<DeploymentTypeIntentExpression>();

            // The expression requires the dependency's deployment type in the Required state. It
            // identifies the application and the deployment type by scope, name and revision, and
            // Version.Value must be set on both.
            RuleList.Add(new DeploymentTypeIntentExpression(dependencyApplication.Scope, dependencyApplication.Name, dependencyApplication.Version.Value, dependencyDeploymentType.Scope, dependencyDeploymentType.Name, dependencyDeploymentType.Version.Value, DeploymentTypeDesiredState.Required, true));

            DeploymentTypeExpression deploymentTypeExpression = new DeploymentTypeExpression(ExpressionOperator.And, RuleList);

            // The "B" format puts braces around the Guid in the rule name. The display name is set
            // to a fixed group name on the next line.
            DeploymentTypeRule depedencyRule = new DeploymentTypeRule("Dependency_" + Guid.NewGuid().ToString("B"), NoncomplianceSeverity.Critical, null, deploymentTypeExpression);
            depedencyRule.Name = "Web Portal Dependency Group";

            // The rule is attached only to the deployment type that is the same object reference
            // as currentDeploymentType. If none matches, the application is still saved, without
            // the rule.
            foreach (DeploymentType dt in currentApplication.DeploymentTypes)
            {
                if (dt == currentDeploymentType)
                {
                    dt.Dependencies.Add(depedencyRule);
                    break;
                }
            }

            SaveApplication(currentApplication);
        }

        private void AddRequirement(Application application, DeploymentType dt, GlobalCondtionItem conditionItem)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                cn.Connect();

                // Fetch the global condition by its CI ID.
                WqlQueryResultsObject queryResults = cn.WqlConnection.QueryProcessor.ExecuteQuery(string.Format("SELECT * FROM SMS_GlobalCondition Where CI_ID = '{0}'", EscapeWqlValue(conditionItem.CI_ID))) as WqlQueryResultsObject;
                IResultObject requirementObject = null;
                foreach (IResultObject ur in queryResults)
                {
                    requirementObject = ur;
                    break;
                }

                // The requirement is added only when the condition exists, an application was
                // given and it has at least one deployment type. Otherwise nothing is saved.
                if (requirementObject != null && application != null && application.DeploymentTypes.Any())
                {
                    // Refresh the the requirement object
                    requirementObject.Get();

                    // Get the global condition properties
                    string ci_uniqueID = requirementObject.PropertyList["CI_UniqueID"];
                    // CI_UniqueID has the form "scope/object/revision". For example,
                    // "ScopeId_X/GlobalSettings_Y/3" gives scope "ScopeId_X" and object
                    // "GlobalSettings_Y". A value without "/" throws, and the catch below logs it.
                    string[] uniqueIDParts = ci_uniqueID.Split("/".ToCharArray());
                    string originalAuthoringScopeId = uniqueIDParts[0];
                    string DCMObjectId = uniqueIDParts[1];

                    DcmObjectWrapper wrappedRequirementItem = DcmObjectWrapper.WrapExistingConfigurationItem(requirementObject) as DcmObjectWrapper;
                    ComplexSetting cSetting = wrappedRequirementItem.InnerConfigurationItem.Settings;

                    // Get setting data type and logical name of the condition
                    DataType dataType = DataType.Other;
                    string logicalName = conditionItem.Name;
                    ConfigurationItemSettingSourceType sourceType = ConfigurationItemSettingSourceType.None;

                    // The data type, logical name and source type come from the condition's first
                    // simple setting. Without one, the defaults Other, the item name and None are
                    // used.
                    if (cSetting.ChildSimpleSettings.Count > 0)
                    {
                        dataType = cSetting.ChildSimpleSettings[0].SettingDataType;
                        logicalName = cSetting.ChildSimpleSettings[0].LogicalName;
                        sourceType = cSetting.ChildSimpleSettings[0].SourceType;
                    }

                    Rule requirementRule = null;
                    CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>();

                    GlobalSettingReference globalSettingReference = new GlobalSettingReference(originalAuthoringScopeId, DCMObjectId, dataType, logicalName, sourceType);
                    globalSettingReference.MethodType = ConfigurationItemSettingMethodType.Value;

                    operands.Add(globalSettingReference);

                    // A single value for the operating system condition is wrapped in a one-item
                    // list. The next block then handles one value and many values the same way,
                    // with one RuleExpression per string.
                    if (conditionItem.Name == "Operating system" && conditionItem.Value.GetType() != typeof(List<string>)) // For some reason 'Operating System' is a special bird
                    {
                        // Create a new list to contain one item and attach it to the conditionItem
                        List<string> newItem = new List<string>();
                        newItem.Add(conditionItem.Value.ToString());
                        conditionItem.Value = newItem;
                    }

                    if (conditionItem.Name == "Operating system" && conditionItem.Value.GetType() == typeof(List<string>)) // For some reason 'Operating System' is a special bird
                    {
                        CustomCollection<RuleExpression> ruleExpression = new CustomCollection<RuleExpression>();
                        RuleExpression rExp = null;

                        foreach (string xOS in (List<string>)conditionItem.Value)
                        {
                            rExp = new RuleExpression(xOS);
                            ruleExpression.Add(rExp);
                        }

                        // The operating system expression uses the operator that Publish set from
                        // the RequirementPair text, so "One of" gives OneOf over the listed
                        // systems.
                        OperatingSystemExpression osRuleExpression = new OperatingSystemExpression(conditionItem.OperatorType, ruleExpression);

                        // The "B" Guid with its braces stripped gives the plain hyphenated form in
                        // the rule name.
                        requirementRule = new Rule("WebConsole_OS_RequirementRule_" + Guid.NewGuid().ToString("B").Replace("{", string.Empty).Replace("}", string.Empty), NoncomplianceSeverity.None, null, osRuleExpression);
                    }
                    else
                    {
                        ConstantValue dtValue = null;
                        // When the data type is Other, a list is joined with ";". For example,
                        // ["x","y"] becomes "x;y". Any other value is converted with ToString
                        // under the condition's data type.
                        if(dataType == DataType.Other && conditionItem.Value.GetType() == typeof(List<string>)) dtValue = new ConstantValue(string.Join(";", (List<string>)conditionItem.Value), DataType.Other);
                        else dtValue = new ConstantValue(conditionItem.Value.ToString(), dataType);

                        operands.Add(dtValue);

                        // The expression compares the global setting reference with the constant,
                        // using the operator mapped from the portal text.
                        Expression expr = new Expression(conditionItem.OperatorType, operands);

                        requirementRule = new Rule("WebConsole_RequirementRule_" + Guid.NewGuid().ToString("B").Replace("{", string.Empty).Replace("}", string.Empty), NoncomplianceSeverity.None, null, expr);
                    }

                    // Prepare the requirement rule and attach it to the selected deployment type.
                    foreach (DeploymentType dtItem in application.DeploymentTypes)
                    {
                        // As in AddDependency, the rule goes only to the deployment type that is
                        // the same reference as dt, and the whole application is then saved.
                        if (dtItem == dt)
                        {
                            dtItem.Requirements.Add(requirementRule);
                            break;
                        }
                    }

                    SaveApplication(application);
                }
            }
            catch (Exception f)
            {
                // Errors are logged under Distribution and not rethrown, so Publish goes on with
                // its next requirement.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.ApplicationManagement.AddRequirement. Error: " + f.Message, Core.LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns a property value of the content info object that belongs to a given package ID.
        /// </summary>
        /// <param name="packageID">Package ID of the software</param>
        /// <param name="namedObjectProperty">Name of the property to return</param>
        public static string GetObjectContentInfoValueByPackageID(string packageID, string namedObjectProperty)
        {
            string propertyValue = string.Empty;
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                string wqlQuery = "SELECT * FROM SMS_ObjectContentInfo WHERE PackageID='" + EscapeWqlValue(packageID) + "'";
                IResultObject contentInfos = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                if (contentInfos != null)
                {
                    // Only the first row is read, and the break runs even when that row is null.
                    foreach (IResultObject contentInfo in contentInfos)
                    {
                        if (contentInfo != null)
                        {
                            propertyValue = contentInfo[namedObjectProperty].StringValue;
                        }
                        break;
                    }
                }

                // The return inside try still runs the finally block, so the connection is
                // disposed before the value reaches the caller.
                return propertyValue;
            }
            catch (Exception f)
            {
                // After a logged failure, propertyValue is still empty, or holds the value read
                // before the failure, and that value is returned.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.ApplicationManagement.GetObjectContentInfoValue Error: " + f.Message, Core.LogLevel.Error);
            }
            finally
            {
                cn.Dispose();
            }

            return propertyValue;
        }

        /// <summary>
        /// Returns a property value of the content info object that belongs to a given software name.
        /// </summary>
        /// <param name="softwareName">Name of the software</param>
        /// <param name="namedObjectProperty">Name of the property to return</param>
        public static string GetObjectContentInfoValueByName(string softwareName, string namedObjectProperty)
        {
            string propertyValue = string.Empty;
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // The lookup is by exact SoftwareName. When several objects share the name, the
                // first row returned decides the ObjectID and PackageID.
                string wqlQuery = "SELECT * FROM SMS_ObjectContentInfo WHERE SoftwareName='" + EscapeWqlValue(softwareName) + "'";
                IResultObject contentInfos = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                if (contentInfos != null)
                {
                    foreach (IResultObject contentInfo in contentInfos)
                    {
                        if (contentInfo != null)
                        {
                            propertyValue = contentInfo[namedObjectProperty].StringValue;
                        }
                        break;
                    }
                }

                return propertyValue;
            }
            catch (Exception f)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.ApplicationManagement.GetObjectContentInfoValueByName Error: " + f.Message, Core.LogLevel.Error);
            }
            finally
            {
                cn.Dispose();
            }

            return propertyValue;
        }

        /// <summary>
        /// Deploys an application to a collection using the settings of a deployment template.
        /// </summary>
        /// <param name="applicationPackageID">Package ID of the application</param>
        /// <param name="appDeploymentItem">Deployment template settings</param>
        /// <param name="collectionID">ID of the target collection</param>
        /// <returns>ID of the created assignment, 0 if none was created</returns>
        public static int ApplicationAssignment(string applicationPackageID, GarneRel.Core.DAL.ApplicationDeploymentTemplateItem appDeploymentItem, string collectionID)
        {
            int assignmentID = 0;
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // When no application has this package ID, the existence check logs its own
                // failure. The property reads below then throw, the general catch logs it, and 0
                // is returned.
                IResultObject application = GetApplicationAsIResultObject(applicationPackageID);

                // At most one assignment is created per application and collection. An existing
                // one is logged as a warning and 0 is returned.
                if (!ExistsApplicationAssignment(applicationPackageID, collectionID))
                {
                    IResultObject assignment = cn.WqlConnection.CreateInstance("SMS_ApplicationAssignment");
                    if (assignment != null)
                    {
                        DateTime now = DateTime.Now;

                        assignment.Properties["ApplicationName"].StringValue = application.PropertyList["LocalizedDisplayName"];
                        assignment.Properties["ApplyToSubTargets"].BooleanValue = false;
                        assignment.Properties["AssignedCI_UniqueID"].StringValue = application.PropertyList["CI_UniqueID"];
                        // CI_ID is read as text from the property list and parsed to int for the
                        // single-element AssignedCIs array.
                        assignment.Properties["AssignedCIs"].IntegerArrayValue = new int[] { int.Parse(application.PropertyList["CI_ID"]) };
                        assignment.Properties["AssignmentAction"].IntegerValue = (int)AssignmentAction.APPLY;
                        assignment.Properties["AssignmentDescription"].StringValue = "Assigned by True Control Center";
                        // Example: display name "Editor" with Action 1 gives "Editor Install". Any
                        // other Action gives "Editor Uninstall".
                        assignment.Properties["AssignmentName"].StringValue = application.PropertyList["LocalizedDisplayName"] + " " + (appDeploymentItem.Action == 1 ? "Install" : "Uninstall");
                        assignment.Properties["AssignmentType"].IntegerValue = (int)AssignmentType.CIA_TYPE_APPLICATION;
                        assignment.Properties["ContainsExpiredUpdates"].BooleanValue = false;
                        assignment.Properties["CreationTime"].DateTimeValue = now;
                        assignment.Properties["DesiredConfigType"].IntegerValue = appDeploymentItem.Action;
                        // DisableMomAlerts is the inverse of RaiseMomAlertsOnFailure, and both
                        // come from the same template flag.
                        assignment.Properties["DisableMomAlerts"].BooleanValue = !appDeploymentItem.OpsMgrAlertOnFailure;
                        assignment.Properties["Enabled"].BooleanValue = true;

                        // Schedule the deployment
                        if (appDeploymentItem.PresentAfterSchedule > DateTime.MinValue)
                        {
                            if (appDeploymentItem.Purpose == 0) assignment.Properties["EnforcementDeadline"].DateTimeValue = appDeploymentItem.PresentAfterSchedule;
                            assignment.Properties["StartTime"].DateTimeValue = appDeploymentItem.PresentAfterSchedule;
                        }
                        else
                        {
                            if (appDeploymentItem.AsapDeployment && appDeploymentItem.Purpose == 0)
                            {
                                assignment.Properties["EnforcementDeadline"].DateTimeValue = now;
                                assignment.Properties["StartTime"].DateTimeValue = now;
                            }
                        }

                        // An expiration time is written only when the template has one set.
                        if (appDeploymentItem.ExpirationSchedule > DateTime.MinValue) assignment.Properties["ExpirationTime"].DateTimeValue = appDeploymentItem.ExpirationSchedule;

                        assignment.Properties["LastModificationTime"].DateTimeValue = now;
                        assignment.Properties["LocaleID"].LongValue = 1033;
                        assignment.Properties["LogComplianceToWinEvent"].BooleanValue = false;
                        // UserNotification 1 turns on NotifyUser and 2 turns on UserUIExperience.
                        // Any other value, such as 0, leaves both false.
                        assignment.Properties["NotifyUser"].BooleanValue = appDeploymentItem.UserNotification == 1;
                        assignment.Properties["OfferFlags"].IntegerValue = appDeploymentItem.Predeploy ? 1 : 0;
                        // Purpose goes straight into OfferTypeID. The schedule rules above use the
                        // same number.
                        assignment.Properties["OfferTypeID"].IntegerValue = appDeploymentItem.Purpose;
                        assignment.Properties["OverrideServiceWindows"].BooleanValue = appDeploymentItem.AllowInstallOutsideMW;
                        assignment.Properties["RaiseMomAlertsOnFailure"].BooleanValue = appDeploymentItem.OpsMgrAlertOnFailure;
                        assignment.Properties["RebootOutsideOfServiceWindows"].BooleanValue = appDeploymentItem.AllowRestartOutsideMW;
                        assignment.Properties["RequireApproval"].BooleanValue = appDeploymentItem.RequireAdminApproval;
                        assignment.Properties["SendDetailedNonComplianceStatus"].BooleanValue = false;
                        assignment.Properties["StateMessagePriority"].IntegerValue = 5;
                        assignment.Properties["SuppressReboot"].IntegerValue = 0;
                        assignment.Properties["TargetCollectionID"].StringValue = collectionID;
                        assignment.Properties["UpdateSupersedence"].BooleanValue = false;
                        // UseGMTTimes follows the template's flag for the scheduled start. The
                        // same flag covers every time written above, including those taken from
                        // DateTime.Now.
                        assignment.Properties["UseGMTTimes"].BooleanValue = appDeploymentItem.PresentAfterScheduleIsUTC;
                        assignment.Properties["UserUIExperience"].BooleanValue = appDeploymentItem.UserNotification == 2;
                        assignment.Properties["WoLEnabled"].BooleanValue = appDeploymentItem.SendWOL;

                        assignment.Put();
                        // Get reloads the instance after Put, and AssignmentID is read from the
                        // reloaded object.
                        assignment.Get();

                        assignmentID = assignment.Properties["AssignmentID"].IntegerValue;

                        // Create the deployment alerts
                        if (appDeploymentItem.AlertLowSuccessThresholdEnabled | appDeploymentItem.AlertFailedThresholdEnabled)
                        {
                            assignment.Get();
                            string assignmentUniqueID = assignment.Properties["AssignmentUniqueID"].StringValue;

                            if (appDeploymentItem.AlertLowSuccessThresholdEnabled)
                            {
                                // Each alert call opens its own connection, fetches the
                                // application again and looks up the collection name.
                                AddApplicationAlert(applicationPackageID, assignmentUniqueID, appDeploymentItem, GarneRel.ConfigMgr.Query.GetCollectionName(collectionID), AlertType.Success);
                            }

                            if (appDeploymentItem.AlertFailedThresholdEnabled)
                            {
                                AddApplicationAlert(applicationPackageID, assignmentUniqueID, appDeploymentItem, GarneRel.ConfigMgr.Query.GetCollectionName(collectionID), AlertType.Failure);
                            }
                        }

                        // Returning from inside try still runs the finally block, which disposes
                        // the connection.
                        return assignmentID;
                    }
                }
                else
                {
                    GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "An assignment for the application '" + (application != null ? application.PropertyList["LocalizedDisplayName"] : "") + "' already exists on the collection. Skipping.", Core.LogLevel.Warning);
                }
            }
            catch (SmsException smsExc)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.AppAssignment. Error: " + smsExc.Message + Environment.NewLine + smsExc.Details, Core.LogLevel.Error);
            }
            catch (Exception e)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.AppAssignment. Error: " + e.Message, Core.LogLevel.Error);
            }
            finally
            {
                cn.Dispose();
            }

            return assignmentID;
        }

        /// <summary>
        /// Creates a success or failure rate alert for an application deployment.
        /// </summary>
        /// <param name="applicationPackageID">Package ID of the application</param>
        /// <param name="assignmentUniqueID">Unique ID of the application assignment</param>
        /// <param name="appDeploymentItem">Deployment template settings</param>
        /// <param name="targetCollectionName">Name of the target collection</param>
        /// <param name="alertType">Type of the alert to create</param>
        public static void AddApplicationAlert(string applicationPackageID, string assignmentUniqueID, GarneRel.Core.DAL.ApplicationDeploymentTemplateItem appDeploymentItem, string targetCollectionName, AlertType alertType)
        {
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                // The alert instance is created before the application is checked. When the
                // application is not found, nothing is put and nothing is logged.
                IResultObject alert = cn.WqlConnection.CreateInstance("SMS_Alert");
                IResultObject application = GetApplicationAsIResultObject(applicationPackageID);

                if (application != null)
                {
                    alert.Properties["FeatureArea"].IntegerValue = (int)AlertFeatureArea.Deployment;
                    alert.Properties["FeatureGroup"].IntegerValue = 2;
                    alert.Properties["InstanceNameParam1"].StringValue = application.PropertyList["LocalizedDisplayName"];
                    alert.Properties["TypeInstanceID"].StringValue = assignmentUniqueID;
                    alert.Properties["Severity"].IntegerValue = (int)AlertSeverity.Error;

                    switch (alertType)
                    {
                        case AlertType.Failure:
                            alert.Properties["TypeID"].IntegerValue = 10;
                            alert.Properties["Name"].StringValue = string.Format("Application deployment error rate alert for application: {0} - {1}", application.PropertyList["LocalizedDisplayName"], targetCollectionName);
                            // The threshold percent fills parameter 3. For example, 25 gives
                            // "...type=\"int\">25</Parameter>..." in the XML.
                            alert.Properties["ParameterValues"].StringValue = string.Format("<Parameters><Parameter index=\"1\" isUserParameter=\"0\" type=\"int\"/><Parameter index=\"2\" isUserParameter=\"0\" type=\"int\"/><Parameter index=\"3\" isUserParameter=\"1\" type=\"int\">{0}</Parameter><Parameter index=\"4\" isUserParameter=\"0\" type=\"int\"/></Parameters>", appDeploymentItem.AlertFailedThresholdPercent);
                            // This case uses AlertLowSuccessThresholdDate when it is set and
                            // otherwise uses seven days from now.
                            alert.Properties["SkipUntil"].DateTimeValue = appDeploymentItem.AlertLowSuccessThresholdDate > DateTime.MinValue ? appDeploymentItem.AlertLowSuccessThresholdDate : DateTime.Now.AddDays(7);
                            break;
                        case AlertType.Success:
                            alert.Properties["TypeID"].IntegerValue = 9;
                            alert.Properties["Name"].StringValue = string.Format("Application deployment failure rate alert for application: {0} - {1}", application.PropertyList["LocalizedDisplayName"], targetCollectionName);
                            // The low-success percent fills parameter 3, and parameter 4 is
                            // written as 0.
                            alert.Properties["ParameterValues"].StringValue = string.Format("<Parameters><Parameter index=\"1\" isUserParameter=\"0\" type=\"int\"/><Parameter index=\"2\" isUserParameter=\"0\" type=\"int\"/><Parameter index=\"3\" isUserParameter=\"1\" type=\"int\">{0}</Parameter><Parameter index=\"4\" isUserParameter=\"0\" type=\"int\">0</Parameter></Parameters>", appDeploymentItem.AlertLowSuccessThresholdPercent);
                            // This case copies AlertLowSuccessThresholdDate as it is, including
                            // DateTime.MinValue when no date was set.
                            alert.Properties["SkipUntil"].DateTimeValue = appDeploymentItem.AlertLowSuccessThresholdDate;
                            break;
                    }

                    alert.Put();
                }
            }
            catch (SmsException smsExc)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.AddApplicationAlert. Error: " + smsExc.Message + Environment.NewLine + smsExc.Details, Core.LogLevel.Error);
            }
            catch (Exception e)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ConfigMgr.AddApplicationAlert. Error: " + e.Message, Core.LogLevel.Error);
            }
            finally
            {
                cn.Dispose();
            }
        }

        /// <summary>
        /// Checks whether an application is already deployed to a given collection.
        /// </summary>
        /// <param name="applicationPackageID">Package ID of the application</param>
        /// <param name="collectionID">ID of the collection</param>
        public static bool ExistsApplicationAssignment(string applicationPackageID, string collectionID)
        {
            bool exists = false;
            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();

            try
            {
                cn.Connect();

                IResultObject application = GetApplicationAsIResultObject(applicationPackageID);
                // All assignments of the application's CI_UniqueID are fetched, and the collection
                // is then matched in code.
                string wqlQuery = "SELECT * FROM SMS_ApplicationAssignment WHERE AssignedCI_UniqueID = '" + EscapeWqlValue(application.PropertyList["CI_UniqueID"]) + "'";
                IResultObject assignments = cn.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);

                if (assignments != null)
                {
                    foreach (IResultObject assignment in assignments)
                    {
                        // Collection IDs are compared case-insensitively by lower-casing both, so
                        // "abc00012" matches "ABC00012".
                        if (assignment.Properties["TargetCollectionID"].StringValue.ToLower() == collectionID.ToLower())
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }
            catch (SmsException smsExc)
            {
                // Failures are logged and the method reports false. ApplicationAssignment then
                // treats the application as not yet deployed there.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ExistsApplicationAssignment. Error: " + smsExc.Message + Environment.NewLine + smsExc.Details, Core.LogLevel.Error);
            }
            catch (Exception e)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.Distribution, "Error in ExistsApplicationAssignment. Error: " + e.Message, Core.LogLevel.Error);
            }
            finally
            {
                cn.Dispose();
            }

            return exists;
        }

        public class AssignmentItem
        {
            string _ApplicationName = string.Empty;
            bool _ApplyToSubTargets = false;
            int _AssignmentAction = (int)AssignmentAction.APPLY;
            string _AssignmentDescription = "Assigned by Web Portal";
            string _AssignmentName = string.Empty;
            int _AssignmentType = (int)AssignmentType.CIA_TYPE_APPLICATION;
            bool _ContainsExpiredUpdates = false;
            /// <summary>
            /// The creation, deadline, modification and start times are taken in UTC when the
            /// object is constructed, to match the _UseGMTTimes default of true.
            /// </summary>
            DateTime _CreationTime = DateTime.Now.ToUniversalTime();
            int _DesiredConfigType = (int)DesiredConfigType.REQUIRED;
            bool _DisableMomAlerts = false;
            int _DPLocality = (int)DPLocality.DP_DOWNLOAD_FROM_LOCAL;
            bool _Enabled = true;
            DateTime _EnforcementDeadline = DateTime.Now.ToUniversalTime();
            string _EvaluationSchedule = string.Empty;
            DateTime _LastModificationTime = DateTime.Now.ToUniversalTime();
            /// <summary>
            /// LastModifiedBy defaults to the application pool user from the global settings.
            /// </summary>
            string _LastModifiedBy = GarneRel.Core.GlobalSettings.ApplicationPoolUserName;
            long _LocaleID = 1033;
            bool _LogComplianceToWinEvent = false;
            bool _NotifyUser = false;
            int _OfferFlags = 0;
            int _OfferTypeID = 0;
            bool _OverrideServiceWindows = false;
            int _Priority = 1;
            bool _RaiseMomAlertsOnFailure = false;
            bool _RebootOutsideOfServiceWindows = false;
            bool _RequireApproval = false;
            bool _SendDetailedNonComplianceStatus = false;
            string _SourceSite = string.Empty;
            DateTime _StartTime = DateTime.Now.ToUniversalTime();
            int _StateMessagePriority = 5;
            int _SuppressReboot = 0;
            string _TargetCollectionID = string.Empty;
            bool _UpdateSupersedence = false;
            bool _UseGMTTimes = true;
            bool _UserUIExperience = false;
            bool _WoLEnabled = false;

            public AssignmentItem()
            {
            }
        }

        public class PackagePublishingItem
        {
            string _PackageRootFolder;
            /// <summary>
            /// Publish compares ContentDownload numerically with the DPLocality values to decide
            /// the unprotected-DP fallback.
            /// </summary>
            int _ContentDownload;
            int _Priority = 1;
            List<GarneRel.Core.DAL.ReturnCodeItem> _ReturnCodes;
            /// <summary>
            /// Publish inserts this string right after "/q /" and before the log path. For example,
            /// "L*v " gives "/L*v %SystemRoot%\Logs\...". The default empty string leaves "/"
            /// directly before the path.
            /// </summary>
            string _MSILoggingOptions = string.Empty;
            bool _Forcex86 = false;
            /// <summary>
            /// When this list is null, Publish skips the distribution point loop. An empty list
            /// simply runs no iterations.
            /// </summary>
            List<string> _DistributionPoints;
            List<string> _DistributionPointGroups;
            int _InstallBehaviour;
            int _LogonBehaviour;
            bool _HideProgram;
            GarneRel.Core.DAL.PublishingProfileItem _PublishingProfile;

            /// <summary>
            /// Root folder of where the ConfigMgr source content is located.
            /// </summary>
            public string PackageRootFolder { get { return _PackageRootFolder; } set { _PackageRootFolder = value; } }
            /// <summary>
            /// Program Priority.
            /// </summary>
            public int Priority { get { return _Priority; } set { _Priority = value; } }
            /// <summary>
            /// Determines whether to use Transient Cloud or when to use local distribution point to download the application.
            /// </summary>
            public int ContentDownload { get { return _ContentDownload; } set { _ContentDownload = value; } }
            /// <summary>
            /// List of defined Return Codes
            /// </summary>
            public List<GarneRel.Core.DAL.ReturnCodeItem> ReturnCodes { get { return _ReturnCodes; } set { _ReturnCodes = value; } }
            /// <summary>
            /// LIst of Distribution Points to distribute the application.
            /// </summary>
            public List<string> DistributionPoints { get { return _DistributionPoints; } set { _DistributionPoints = value; } }
            /// <summary>
            /// List of Distribution Point Groups to distribute the application.
            /// </summary>
            public List<string> DistributionPointGroups { get { return _DistributionPointGroups; } set { _DistributionPointGroups = value; } }
            /// <summary>
            /// MSI Logging Options.
            /// </summary>
            public string MSILoggingOptions { get { return _MSILoggingOptions; } set { _MSILoggingOptions = value; } }
            /// <summary>
            /// Force 32 Bit on 64 Bit Windows.
            /// </summary>
            public bool Forcex86 { get { return _Forcex86; } set { _Forcex86 = value; } }
            /// <summary>
            /// Install Behaviour.
            /// </summary>
            public int InstallBehaviour { get { return _InstallBehaviour; } set { _InstallBehaviour = value; } }
            /// <summary>
            /// Logon Requirement.
            /// </summary>
            public int LogonBehaviour { get { return _LogonBehaviour; } set { _LogonBehaviour = value; } }
            /// <summary>
            /// Determines if teh program should be hidden from usage counting.
            /// </summary>
            public bool HideProgram { get { return _HideProgram; } set { _HideProgram = value; } }
            /// <summary>
            /// Portal Publishing Prfolile designated with a name and GUID assigned to the published application.
            /// </summary>
            public GarneRel.Core.DAL.PublishingProfileItem PublishingProfile { get { return _PublishingProfile; } set { _PublishingProfile = value; } }

            public PackagePublishingItem() { }
        }

        /// <summary>
        ///  Defines a ConfigMgr application to be superseded by another application in the environment.
        /// </summary>
        public class SupersedencePair
        {
            /// <summary>
            /// When SupersedingApplication is null, Publish fills both superseding members with the
            /// published application and its first deployment type. The superseded members must be
            /// set, because their titles are logged.
            /// </summary>
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application SupersedingApplication { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType SupersedingDeploymentType { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application SupersededApplication { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType SupersededDeploymentType { get; set; }

            public SupersedencePair()
            { }
        }

        /// <summary>
        ///  Defines application(s) to have a dependency to another application or single application.
        /// </summary>
        public class DependencyPair
        {
            /// <summary>
            /// When CurrentApplication is null, Publish fills the current members. The dependent
            /// application and deployment type must be set, because their titles and identities are
            /// read.
            /// </summary>
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application CurrentApplication { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType CurrentDeploymentType { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application DependentApplication { get; set; }
            public Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType DependentDeploymentType { get; set; }

            public DependencyPair()
            { }
        }

        /// <summary>
        /// Defines a globalconditem (i.ie. App requirement item)
        /// </summary>
        [XmlType("GlobalCondtionItem")]
        [Serializable]
        [XmlInclude(typeof(ExpressionOperator))]
        [XmlInclude(typeof(DataType))]
        public class GlobalCondtionItem
        {
            [XmlElement("Category")]
            public string Category { get; set; }
            [XmlElement("Name")]
            public string Name { get; set; }
            [XmlElement("Description")]
            public string Description { get; set; }
            [XmlElement("CI_ID")]
            public string CI_ID { get; set; }
            [XmlElement("DataType")]
            public DataType DataType { get; set; }
            /// <summary>
            /// AddRequirement accepts a plain value or a List&lt;string&gt;. For the operating
            /// system condition a single value is wrapped into a list, and a list with data type
            /// Other is joined with ";".
            /// </summary>
            [XmlElement("Value")]
            public object Value { get; set; }
            /// <summary>
            /// Publish overwrites this value from RequirementPair.OperatorType before
            /// AddRequirement reads it.
            /// </summary>
            [XmlElement("OperatorType")]
            public ExpressionOperator OperatorType { get; set; }
        }

        /// <summary>
        /// Item to define a requirement to be added to an applicaton deployment type.
        /// </summary>
        [XmlRoot("RequirementPair")]
        [Serializable]
        [XmlInclude(typeof(GlobalCondtionItem))]
        public class RequirementPair
        {
            /// <summary>
            /// The application and deployment type are excluded from XML, so only the condition
            /// item and the operator text are serialized.
            /// </summary>
            [XmlIgnore]
            public Microsoft.ConfigurationManagement.ApplicationManagement.Application CurrentApplication { get; set; }
            [XmlIgnore]
            public Microsoft.ConfigurationManagement.ApplicationManagement.DeploymentType CurrentDeploymentType { get; set; }
            public ApplicationManagement.GlobalCondtionItem RequirementItem { get; set; }
            /// <summary>
            /// Publish recognises the texts "Equals", "Not equal to", "Greater than", "Less than",
            /// "One of" and "None of". Any other text becomes IsEquals.
            /// </summary>
            public string OperatorType { get; set; }

            public RequirementPair()
            {
            }
        }

        /// <summary>
        /// Gets a list of global conditions to be selected for the application requirement.
        /// </summary>
        /// <returns>Object of list GlobalCondtionItem</returns>
        public static IList<ApplicationManagement.GlobalCondtionItem> GetGlobalConditions()
        {
            List<ApplicationManagement.GlobalCondtionItem> globalConditionsList = new List<GlobalCondtionItem>();

            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                cn.Connect();

                string query = "SELECT * FROM SMS_GlobalCondition";
                IResultObject requirements = cn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject requirement in requirements)
                {
                    ApplicationManagement.GlobalCondtionItem newGCItem = new GlobalCondtionItem();
                    newGCItem.Name = requirement["LocalizedDisplayName"].StringValue;
                    newGCItem.Description = requirement["LocalizedDescription"].StringValue;

                    // The category is the first localized category name, read only when that
                    // property is a non-empty array.
                    if(requirement["LocalizedCategoryInstanceNames"].IsArray && requirement["LocalizedCategoryInstanceNames"].StringArrayValue.Length > 0) newGCItem.Category = requirement["LocalizedCategoryInstanceNames"].StringArrayValue[0];
                    newGCItem.CI_ID = requirement["CI_ID"].StringValue;
                    newGCItem.DataType = requirement["DataType"] as DataType;
                    // Conditions without a category are not added to the result.
                    if(newGCItem.Category != null) globalConditionsList.Add(newGCItem);

                }
            }
            catch (Exception)
            {
                throw;
            }

            return globalConditionsList;
        }

        #region "Supersedence"
        /// <summary>
        /// Configures an application to supersede a predecessor application/deployment type.
        /// </summary>
        /// <param name="applicationToSupersede">An existing application - would be an old version</param>
        /// <param name="deploymentTypeToSupersede">An existing deployment type - would be an old deployment type (e.g. to replace an MSI with an APPV package)</param>
        /// <param name="currentApplication">The application that will supersede the old application</param>
        /// <param name="currentDeploymentType">The deployment type which will supersede an existing deployment type</param>
        public bool SupersedeApplication(Application applicationToSupersede, DeploymentType deploymentTypeToSupersede, Application currentApplication, DeploymentType currentDeploymentType)
        {
            bool success = false;
            try
            {
                // Both deployment types are matched by reference, and the inner break stops at the
                // first match. The NotPresent rule expresses that the old deployment type is
                // replaced.
                foreach (DeploymentType dt in currentApplication.DeploymentTypes)
                {
                    if (dt == currentDeploymentType)
                    {
                        foreach (DeploymentType oldDT in applicationToSupersede.DeploymentTypes)
                        {
                            if (oldDT == deploymentTypeToSupersede)
                            {
                                DeploymentTypeIntentExpression deplTypeExpression = new DeploymentTypeIntentExpression(applicationToSupersede.Scope, applicationToSupersede.Name,
                                                                                                                applicationToSupersede.Version.Value, oldDT.Scope,
                                                                                                                oldDT.Name, oldDT.Version.Value, DeploymentTypeDesiredState.NotPresent, true);
                                DeploymentTypeRule rule = new DeploymentTypeRule(NoncomplianceSeverity.None, null, deplTypeExpression);

                                // Finally add superseded rule to the deployment type
                                dt.Supersedes.Add(rule);
                                break;
                            }
                        }
                    }
                }
                // The application is saved even when no deployment type matched. The result is
                // SaveApplication's true or false.
                success = SaveApplication(currentApplication);
            }
            catch (Exception)
            {
                throw;
            }

            return success;
        }

        /// <summary>
        /// Enumerates the supersedence rules of the given application
        /// </summary>
        /// <param name="currentApplication">Application to inspect</param>
        public static IList<Application> GetSupersedencedApplications(Application currentApplication)
        {
            List<Application> listApps = new List<Application>();

            try
            {
                foreach (DeploymentType dt in currentApplication.DeploymentTypes)
                {
                    DcmRuleSet<DeploymentTypeRule> depsSup = dt.Supersedes;
                    foreach (DeploymentTypeRule depTypeRule in depsSup)
                    {
                        string appTitle = depTypeRule.Annotation.DisplayName.Text;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return listApps;
        }
        #endregion

        #region "Dependencies"

        /// <summary>
        /// Enumerates the dependency rules of the given application
        /// </summary>
        /// <param name="currentApplication">Application to inspect</param>
        public static IList<Application> GetDependencyApplications(Application currentApplication)
        {
            List<Application> listApps = new List<Application>();

            try
            {
                foreach (DeploymentType dt in currentApplication.DeploymentTypes)
                {
                    DcmRuleSet<DeploymentTypeRule> depDependencies = dt.Dependencies;
                    foreach (DeploymentTypeRule depTypeRule in depDependencies)
                    {
                        string appTitle = depTypeRule.Annotation.DisplayName.Text;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return listApps;
        }
        #endregion


        /// <summary>
        /// Retires an application by its Package ID
        /// </summary>
        /// <param name="packageID">Package ID of the application</param>
        public static bool RetireApplicationByPackageID(string packageID)
        {
            bool returnValue = false;
            try
            {
                string modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");
                // An unknown package ID gives an empty model name, and false is returned without
                // touching ConfigMgr.
                if (modelName != string.Empty)
                {
                    returnValue = RetireApplication(modelName);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes an application by its Package ID
        /// </summary>
        /// <param name="packageID">Package ID of the application</param>
        public static bool DeleteApplicationByPackageID(string packageID)
        {
            bool returnValue = false;
            try
            {
                string modelName = GetObjectContentInfoValueByPackageID(packageID, "ObjectID");
                // Like the retire path, an empty model name returns false with nothing deleted.
                if (modelName != string.Empty)
                {
                    returnValue = DeleteApplication(modelName);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Retires an application defined with a given ObjectID, which basically is the Model Name in CI.
        /// </summary>
        /// <param name="objectID">Model name of the application</param>
        public static bool RetireApplication(string objectID)
        {
            bool returnValue = false;

            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                // Delete any existing deployments prior to retirement
                DeleteApplicationDeployments(objectID);

                cn.Connect();

                string query = string.Format("SELECT * FROM SMS_Application WHERE ModelName = '{0}'", EscapeWqlValue(objectID));

                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(query);
                List<IResultObject> result = new List<IResultObject>();

                foreach (IResultObject app in apps)
                {
                    result.Add(app);
                }

                // Revisions are sorted by ascending CIVersion, and only the one flagged IsLatest
                // is expired.
                result = result.OrderBy(item => item["CIVersion"].LongValue)
                                .ToList();

                foreach (IResultObject lastItem in result)
                {
                    if (lastItem["IsLatest"].BooleanValue)
                    {
                        Dictionary<string, object> retireParams = new Dictionary<string, object>();
                        //set latest version IsExpired = True
                        retireParams["Expired"] = true;

                        // Finally run the method from the found item.
                        lastItem.ExecuteMethod("SetIsExpired", retireParams);

                        // refresh an object
                        lastItem.Get();

                        // True means a latest revision was found and SetIsExpired was run on it.
                        returnValue = true;
                    }
                }


            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes an application defined by a given model name (i.e. CI/ObjectID)
        /// </summary>
        /// <param name="objectID">Model name of the application</param>
        public static bool DeleteApplication(string objectID)
        {
            bool returnValue = false;

            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                // Delete any existing deployments
                DeleteApplicationDeployments(objectID);

                cn.Connect();

                string query = string.Format("SELECT * FROM SMS_Application WHERE ModelName = '{0}'", EscapeWqlValue(objectID));

                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(query);
                List<IResultObject> result = new List<IResultObject>();

                foreach (IResultObject app in apps)
                {
                    result.Add(app);
                }

                // Every revision is deleted in ascending CIVersion order. Example: revisions 1, 2
                // and 3, with 3 latest, are deleted as 1, then 2, then 3 after it is expired.
                result = result.OrderBy(item => item["CIVersion"].LongValue)
                                .ToList();

                foreach (IResultObject lastItem in result)
                {
                    if (lastItem["IsLatest"].BooleanValue)
                    {
                        Dictionary<string, object> retireParams = new Dictionary<string, object>();
                        //set latest version IsExpired = True
                        retireParams["Expired"] = true;

                        // Expire the latest revision before deleting it.
                        lastItem.ExecuteMethod("SetIsExpired", retireParams);

                        // refresh an object
                        lastItem.Get();
                    }

                    // Delete the revision
                    lastItem.Delete();

                    // True means at least one revision was deleted. A model name with no revisions
                    // returns false.
                    returnValue = true;
                }


            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes existing deployments for a given app ObjectId
        /// </summary>
        /// <param name="objectID">Unique ID of the application</param>
        public static bool DeleteApplicationDeployments(string objectID)
        {
            bool returnValue = false;

            GarneRel.Core.Connection cn = new GarneRel.Core.Connection();
            try
            {
                cn.Connect();
                // The match covers assignments for the model name itself and for any revision
                // below it. For example, "ScopeId_A/Application_B" also matches
                // "ScopeId_A/Application_B/4".
                string query = String.Format(CultureInfo.InvariantCulture, "SELECT * FROM SMS_ApplicationAssignment WHERE AssignedCI_UniqueID='{0}' OR AssignedCI_UniqueID LIKE '{0}/%'", EscapeWqlValue(objectID));
                IResultObject apps = cn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject app in apps)
                {
                    // Every matching assignment is deleted, and the first failure is rethrown to
                    // the caller.
                    app.Delete();
                }

            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        private static int CreatePackageFolder(string Name, int ObjectType, int ParentNodeID)
        {
            //get console Folder ID from the Folder Path
            int nodeID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);

            // -1 means no folder with that name exists under the parent. A new one is then created
            // and its node ID returned.
            if (nodeID == -1)
            {
                //Create a new folder
                nodeID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
                GarneRel.Core.Logging.Trace(GarneRel.Core.LogLevel.Debug, "Creating Package Folder '" + Name + "' below folder with ID " + ParentNodeID);
            }
            else GarneRel.Core.Logging.Trace(GarneRel.Core.LogLevel.Debug, "Package Folder '" + Name + "' already exists.");

            return nodeID;
        }

        private static string CreateCollection(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites, int parentFolderID)
        {
            // Initialize collection functions
            GarneRel.Core.Collection col = new GarneRel.Core.Collection();
            // The object type is taken from the parent folder, so the collection check uses that
            // folder's type.
            int objectType = GarneRel.ConfigMgr.Query.GetFolderType(parentFolderID);
            string collID = string.Empty;

            // Check to see if collection with the same name already exists
            GarneRel.Core.Folder folder = new GarneRel.Core.Folder();
            if (!folder.ExistsConsoleFolder(Name, objectType, parentFolderID))
                collID = col.CreateCollection(Name, Comment, OwnedByThisSite, RefreshType, ReplicateToSubSites, parentFolderID.ToString());
            else collID = Name;

            return collID;
        }

        /// <summary>
        /// Escapes a value to be used inside a quoted WQL string literal.
        /// </summary>
        /// <param name="value">Value to escape</param>
        private static string EscapeWqlValue(string value)
        {
            // Null passes through unchanged.
            if (value == null) return value;
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again. Example: O'Neil\x becomes O\'Neil\\x.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        #endregion
    }
}
