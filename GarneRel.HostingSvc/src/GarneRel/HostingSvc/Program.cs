using System;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;
using System.ServiceProcess;
using System.Management;
using System.IO;
using service.classes;
using Log = service.classes.Log;
using System.Timers;
using GarneRel.HostingSvc.CMPDeploymentService;
using System.ServiceModel;
using GarneRel.Core;

namespace GarneRel.HostingSvc
{
    /// <summary>
    /// The HostingService host a couple of WCF services. To register both the HostingServices and the WCF service 
    /// hosted a couple of tables are used. 
    /// 
    /// HostingServices + HostedServices
    /// 1. Caching Service (which can be simultaneous hosted on o multi HostingService services)
    /// 2. Deployment Service (which can only be hosted on one HostingService service)
    /// </summary>
    public class HostingService : ServiceBase
    {
        /// <summary>
        /// The ProductVersion of the executable. It is registered in the HostingService table, allowing the consumer to ask about the ProductVersion.
        /// 
        /// During startup the Product Version of the service is compared with the Product Version registered in the HostingService table.
        /// If they differ, a mark file is created in the host bin folder to force an update.
        /// </summary>
        private string _productVersion;

        /// <summary>
        /// Main execution point.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new HostingService() 
			};
            ServiceBase.Run(ServicesToRun);
        }

        /// <summary>
        /// Path of log folder (in host bin folder)
        /// </summary>
        public static string BaseApplicationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs\\");

        /// <summary>
        /// Information stored about the Cahching Service in WindowsServices
        /// </summary>
        public static GarneRel.Core.DAL.HostedServices _hostedcacheservice = null;

        /// <summary>
        /// Information stored about the Deployment Service in WindowsServices
        /// </summary>
        public static GarneRel.Core.DAL.HostedServices _hosteddeploymentservice = null;

        /// <summary>
        /// Information stored about the HostingService this service is running in
        /// </summary>
        public static GarneRel.Core.DAL.HostingService host = null;
        
        /// <summary>
        /// HostingTimer Timer
        /// </summary>
        private System.Timers.Timer _timer = null;

        /// <summary>
        /// ServiceName
        /// </summary>
        public string _servicename = "";

        /// <summary>
        /// ComputerName where service is executing
        /// </summary>
        public string _servername = "";

        /// <summary>
        /// Version of where service is executing
        /// </summary>
        public string _version = "";

        /// <summary>
        /// Configration Path set
        /// </summary>
        public string _configPath = "";

        /// <summary>
        /// WCF Object Cache Service
        /// </summary>
        public CacheService _cacheService = null;

        /// <summary>
        /// WCF Object Deployment Service
        /// </summary>
        public DeploymentService _deploymentService = null;

        public int occurrences = 0;

        private System.ComponentModel.IContainer components = null;

        public HostingService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Start sequence:
        /// 
        /// 1. The Hosting Service registers itself in its Database table.
        /// 2. In case of succes, the Hosting Service hosts the WCF Cache Service and registers it in it's Database table.
        /// 3. The Hosting Service starts Hosting the Deployment Service
        /// 4. In case of succes, the Hosting Service registers the Deployment Service in it's Database table.
        /// 
        /// System.threading.thread added, because large Databases can case the service to time-out on startup.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Run the start sequence on its own thread so OnStart returns at once. Everything in
            // StartUp runs after the service is reported as started, so a failure there only shows
            // in the log and the service stays running.
            System.Threading.Thread T = new System.Threading.Thread(new System.Threading.ThreadStart(StartUp));
            T.Start();
        }

        private void StartUp()
        {
            // Sleep ten seconds before touching the database. OnStart has already returned, so
            // this delay does not count against the service start timeout; it holds back
            // registration, hosting and logging until it has passed.
            System.Threading.Thread.Sleep(10000); 

            try
            {
                //Informate hosted service about the info about of this service like service name, path of executable, server part of specific run
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                _servicename = this.ServiceName;
                _servername = System.Environment.MachineName;
                _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (path != null)
                    _productVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(path).ProductVersion;

                //Set Configuration Path that should be used based on this service executable path  (look in windows services or in appdomain.currentdomain.friendleyname)
                this._configPath = Settings.SetConfigPath(null);
                // The timer is created here but only enabled in RegistrerHeartBeat, so without a
                // successful registration no heartbeat is ever sent.
                this._timer = new System.Timers.Timer();  
                
                //Preparation - All messages which from this point on are written to the logscence
                Log.FlushLog();

                //Write information about this service to the log
                WriteServiceInfoToLog();

                //Setting of selected configuration path
                Log.WriteProgress("Using settings from '" + this._configPath + "'");

                //1.(a) Get Information about this service needed to register this service
                host = GarneRel.Core.DAL.HostingService.GetFromServicename(_servicename);
                // host is null when this service has no row yet, as on a first install; then no
                // version comparison is made and no mark file is written.
                if (host != null)
                {
                    //Host information found in DataBase

                    string registeredVersion = host.ProductVersion;

                    //If DataBase version is different from the version of the executable file (has been upgrade) 
                    if (registeredVersion != this._productVersion)
                    {
                        //Mark file is created in the service folder, to flag that the services are to be upgraded to the newest version
                        Log.WriteProgress("The version of the service (" + this._productVersion + ") is different from the one registered in the database (" + registeredVersion + "). Forcing update");
                        try
                        {
                            // The mark file is created empty and only its presence matters.
                            // BaseDirectory already ends with a backslash, so the path holds a
                            // doubled separator, which Windows accepts. If the file already
                            // exists, CreateText truncates it, so repeated starts leave one empty
                            // file.
                            StreamWriter sw = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + @"\forceupdate.mrk");
                            sw.Close();
                        }
                        catch (Exception ex)
                        {
                            // A failed mark file is logged and startup goes on; the database row
                            // is still updated with the new version below, so the version
                            // difference is not seen again on the next start.
                            Log.WriteError(ex, "Unable to create mark file '" + AppDomain.CurrentDomain.BaseDirectory + @"\forceupdate.mrk" + "'.");
                        }
                    }
                }

                //2. Register the service in database
                if (RegistrerWindowsServiceDatabase())
                {
                    // The heartbeat starts only after the host row exists, because UpdateHeartbeat
                    // addresses the row by service name. If registration fails, neither the
                    // heartbeat nor any WCF service is started.
                    RegistrerHeartBeat();                        

                    /* ---------------------------------------------------------------------------------------------------------------------------------- */
                    /* 3 CachingService --------------------------------------------------------------------------------------------------------- */
                    /* ---------------------------------------------------------------------------------------------------------------------------------- */

                    //Host WCFCachwCachingService
                    _cacheService = new CacheService();
                    _cacheService.StartHostCachingService();

                    GarneRel.Core.DAL.HostingService.Exist(CacheService._name);

                    //If Chching WCF service has been hosted
                    if (_cacheService.IsWCFHosted)
                    {
                        //.. registrer it in database
                        Log.WriteProgress("Caching Service is succesfully being hosted.");
                        Log.WriteProgress("Initializing Synchronization on Caching Service.");
                        Log.WriteProgress("See CachingService.log for further log.");
                        // Registration must come before BeginSynchronization, and it needs
                        // host.Id, which RegistrerWindowsServiceDatabase has just loaded.
                        RegistrerCacheServiceInDatabase();

                        //.. and begin Synchronization
                        _cacheService.BeginSynchronization();
                    }
                    else
                    {
                        //.. otherwise register failure
                        Log.WriteProgress("Caching Service could not be hosted.");
                    }

                    /* ---------------------------------------------------------------------------------------------------------------------------------- */
                    /* 4 DeploymentService ------------------------------------------------------------------------------------------------------- */
                    /* ---------------------------------------------------------------------------------------------------------------------------------- */
                    //Host WCF Deployment Service
                    _deploymentService = new DeploymentService();
                    // The deployment service is hosted even when the caching service failed; the
                    // two are independent after the host row exists.
                    _deploymentService.StartHostDeploymentService();

                    GarneRel.Core.DAL.HostingService.Exist(DeploymentService._name);

                    //If Deloyment Service WCF has been hosted
                    if (_deploymentService.IsWCFHosted)
                    {
                        //.. registrer it in database
                        Log.WriteProgress("Deployment Service is succesfully being hosted.");
                        RegistrerDeploymentServiceInDatabase();
                    }
                    else
                    {
                        //.. otherwise register failure
                        Log.WriteProgress("Deployment Service could not be hosted.");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'HostingService.OnStart'");
            }
        }

        /// <summary>
        /// End sequence:
        /// 
        /// 1. Cancel Synchronization on the Cache Service.
        /// 2. Stop Host WCF Cache Service.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.WriteProgress("");
                Log.WriteProgress("Hosting Service is stopping.");
                Log.WriteProgress("Canceling synchronization cycle on Caching Service");
                // _cacheService stays null when startup failed or has not yet passed the ten
                // second delay; the resulting exception is caught and logged here. The deployment
                // service is not stopped in this method.
                _cacheService.CancelSynchronization();
                Log.WriteProgress("Hosting of Caching Service is stopping.");
                _cacheService.StopHostCashingService();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'HostingService.OnStop'");
            }
        }

        /// <summary>
        /// Information about this Hosting Service running
        /// </summary>
        private void WriteServiceInfoToLog()
        {
            try
            {
                Log.WriteProgress("-----------------------------------" + _servicename + " info-----------------------------------");
                Log.WriteProgress("");
                Log.WriteProgress("Name:\t" + _servicename);
                Log.WriteProgress("Version:\t" + _version);
                Log.WriteProgress("Server:\t" + _servername);

                // Three WMI queries on Win32_OperatingSystem each take the first instance; if a
                // query returns nothing, FirstOrDefault gives null and the log line shows an empty
                // part instead of failing.
                object osCaption = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
                object osArchitecture = new ManagementObjectSearcher("SELECT OSArchitecture FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("OSArchitecture")).FirstOrDefault();
                object osVersion = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Version")).FirstOrDefault();

                Log.WriteProgress("System:\t" + osCaption + " - " + osArchitecture + " - " + osVersion);
                Log.WriteProgress("");
                Log.WriteProgress("------------------------------------------------------------");
                Log.WriteProgress("");
                Log.WriteProgress("");
            }
            catch (Exception ex)
            {
                // A WMI failure only loses the system line in the log; startup continues.
                Log.WriteError(ex, "Error in 'HostingService.WriteServiceInfoToLog'");
            }
        }

        /// <summary>
        /// This method locates the HostingService and retrieves its HostingServicesId. This is nessesary if services are to be hosted
        /// </summary>
        /// <returns></returns>
        private bool RegistrerWindowsServiceDatabase()
        {
            try
            {
                Log.WriteProgress("Connecting to database. Getting setting from configuration.xml.");
                Log.WriteProgress("Server: " + Settings.Portal_DBServer + ", Database: " + Settings.Portal_DBName + ", " + Settings.Portal_DBAuthenticationMode);

                // FileVersionInfo.ProductVersion can be null or empty when the file carries no
                // version resource, or when the assembly location was null; the assembly version
                // is then registered instead. Otherwise the value compared at startup against the
                // database would stay empty.
                if (string.IsNullOrEmpty(_productVersion))
                    _productVersion = _version;

                //Return true if the DataBase HostingService table already contains an entry.
                if (!GarneRel.Core.DAL.HostingService.Exist(_servicename))
                {
                    //Create the entry if it does not exist. With all the information gathered ServiceName,  computername, assembly version, path used
                    GarneRel.Core.DAL.HostingService.Create(_servicename, _servername, _version, _productVersion, _configPath);
                }
                else
                {
                    Log.WriteProgress("Updating " + _servername + " in the database.");
                    //Otherwise update the entry in the database to the newest configuration
                    GarneRel.Core.DAL.HostingService.Update(_servicename, _servername, _version, _productVersion, _configPath);
                }

                //Retrieve information stored about this very service. The HostrvicesId is used when registering subsequent services
                host = GarneRel.Core.DAL.HostingService.GetFromServicename(_servicename);

                //1.(b) Check if Caching Service is already registered in Database (to load Id information)
                _hostedcacheservice = GarneRel.Core.DAL.HostedServices.GetFromNameHostingServiceId(CacheService._name, host.Id);

                _hosteddeploymentservice = GarneRel.Core.DAL.HostedServices.GetFromNameHostingServiceId(DeploymentService._name, host.Id);

                return true;
            }
            catch (Exception ex)
            {
                //show information failure of creating entry in table
                Log.WriteError(ex, "Error in 'HostingService.RegistrerInWindowsServiceDatabase'");
            }

            //return false, if some connectivity problem (database)
            return false;
        }

        /// <summary>
        /// Register the Hosted WCF Caching Service + Update Database registration if the version of the service is new.
        /// </summary>
        /// <returns></returns>
        private bool RegistrerCacheServiceInDatabase()
        {
            try
            {
                string version = _cacheService.GetVersion();
                string name = CacheService._name;

                // Same fallback as in RegistrerWindowsServiceDatabase, so the caching row never
                // gets an empty product version. The caching row reuses the host's product
                // version, while the deployment row takes its product version from the deployment
                // service itself.
                if (string.IsNullOrEmpty(_productVersion))
                    _productVersion = _version;

                //Look for an entry of this service for this host in the DataBase HostedServices table.
                if (GarneRel.Core.DAL.HostedServices.GetFromNameHostingServiceId(name, host.Id) == null)
                {
                    //Create the entry if it does not exist
                    GarneRel.Core.DAL.HostedServices.Create(name, version, _productVersion, _cacheService._endpoint, host.Id);
                }
                else
                {
                    //Otherwise update the entry in the database
                    GarneRel.Core.DAL.HostedServices.Update(name, version, _productVersion, _cacheService._endpoint, host.Id);
                }
                return true;
            }
            catch (Exception ex)
            {
                //show information failure of creating entry in table
                Log.WriteError(ex, "Error in 'HostingService.RegistrerCacheServiceInDatabase'");
            }

            //return false, if some connectivity problem (database or permission)
            return false;
        }

        /// <summary>
        /// Register the Hosted WCF Deployment Service + Update Database registration if the version of the service is new.
        /// </summary>
        /// <returns></returns>
        private bool RegistrerDeploymentServiceInDatabase()
        {
            // These three calls stand outside the try, so an exception from them is not caught
            // here; it reaches the catch in StartUp, which logs it and ends startup.
            string version = _deploymentService.GetVersion();
            string name = DeploymentService._name;
            string prodversion = _deploymentService.GetProductVersion();

            try
            {

                //Look for an entry of this service for this host in the DataBase HostedServices table.
                if (GarneRel.Core.DAL.HostedServices.GetFromNameHostingServiceId(name, host.Id) == null)
                {
                    //Create the entry if it does not exist
                    GarneRel.Core.DAL.HostedServices.Create(name, version, prodversion, _deploymentService._endpoint, host.Id);
                }
                else
                {
                    //Otherwise update the entry in the database
                    GarneRel.Core.DAL.HostedServices.Update(name, version, prodversion, _deploymentService._endpoint, host.Id);
                }
                return true;
            }
            catch (Exception ex)
            {
                //show information failure of creating entry in table
                Log.WriteError(ex, "Error in 'HostingService.RegistrerDeploymentServiceInDatabase'");
            }

            //return false, if some connectivity problem (database or permission)
            return false;
        }

        private void RegistrerHeartBeat()
        {
            // The timer is enabled before Interval and Elapsed are set; Timer.Interval defaults to
            // 100 ms, and setting Interval while enabled restarts the count, so the first tick
            // comes ten seconds after this method.
            _timer.Enabled = true;
            //Interval in milisec (10 * 1000 = 10 seconds)
            _timer.Interval = 10 * 1000;
            //Add event handler to be fired on 
            _timer.Elapsed += new ElapsedEventHandler(this.StartHeartBeat);
        }

        private void StartHeartBeat(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // occurrences counts elapsed ticks, including ticks whose database update failed.
                // System.Timers.Timer raises Elapsed on pool threads, so ticks can overlap when an
                // update takes longer than ten seconds.
                this.occurrences++;
                // A failed heartbeat is only logged; the timer keeps running and tries again on
                // the next tick.
                GarneRel.Core.DAL.HostingService.UpdateHeartbeat(_servicename);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in 'HostingService.StartHeartBeat'");
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes resources used by the service.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // HostingService
            // 
            this.ServiceName = "Hosting Service";
        }

        #endregion

    }

    /// <summary>
    /// Picked up by installutil because of RunInstaller(true). The service runs as LocalSystem with
    /// delayed automatic start. Its ServiceName must equal the one set in
    /// HostingService.InitializeComponent, since that name keys the host row in the database.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DelayedAutoStart = true;
            this.serviceInstaller1.Description = "The service responsible for making users and PCs available to the Software Order " +
"system.";
            this.serviceInstaller1.DisplayName = "Prirolio Portal Hosting Service";
            this.serviceInstaller1.ServiceName = "Hosting Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
        this.serviceProcessInstaller1,
        this.serviceInstaller1});

        }
        #endregion
    }
}
