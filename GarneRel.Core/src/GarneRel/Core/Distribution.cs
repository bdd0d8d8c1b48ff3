/*
 * Drives the Configuration Manager client on a remote computer through WMI. RerunAdvertisement
 * looks up an advertisement ID and finds the client's scheduled message whose ID starts with it.
 * It temporarily sets each matching policy's ADV_RepeatRunBehavior to RerunAlways, triggers the
 * schedule through SMS_Client.TriggerSchedule, waits, and restores the old value.
 * RefreshMachinePolicy asks SMS_Client to request and then evaluate machine policy, and the
 * credential overloads wrap the plain ones in UserContext impersonation. Failures are written with
 * Logging.AddNew under the name set in LogUserName instead of being thrown to callers.
 */
using System;
using System.Linq;
using GarneRel.ConfigMgr;
using System.Management;
using System.Threading;

namespace GarneRel.Core
{
    public class Distribution
    {
        private Deployment advertisement = new Deployment();
        private Log log = new Log();
        private string _logUserName = "";
        private string _logTypeName = "";

        /// <summary>
        /// The value passed as the user name to every log entry this class writes; it stays empty
        /// until set.
        /// </summary>
        public string LogUserName { set { _logUserName = value; } }
        public string LogTypeName { set { _logTypeName = value; } }

        public Distribution()
        {
        }

        /// <summary>
        /// Builds the path as two backslashes, the computer name, then path, so "PC01" with
        /// @"\root\CCM\Policy\Machine\ActualConfig" gives
        /// \\PC01\root\CCM\Policy\Machine\ActualConfig. A failed Connect is logged and the
        /// unconnected scope is still returned, so the caller checks IsConnected.
        /// </summary>
        private ManagementScope connectRemoteMachine(string computerName, string path)
        {
            ManagementScope thisScope = new ManagementScope();
            ManagementPath thisPath = new ManagementPath(@"\\" + computerName + path);

            thisScope.Options.EnablePrivileges = true;
            thisScope.Options.Impersonation = ImpersonationLevel.Impersonate;
            thisScope.Path = thisPath;

            try
            {
                thisScope.Connect();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error connecting to CCM namespace on " + computerName + ". (Description: " + ex.Message + ")", LogLevel.Error, _logUserName);
            }

            return thisScope;
        }        

        /// <summary>
        /// An empty username or password throws at once, and that exception, like any other, is
        /// caught below and logged. The plain overload logs its own errors instead of throwing, so
        /// Undo is reached once it returns.
        /// </summary>
        public void RerunAdvertisement(string clientName, string packageName, string programName, string packageType, string remoteUserName, string remotePassword)
        {
            try
            {
                if(remoteUserName == "" || remotePassword == "")
                {
                    throw new Exception("Remote username or password not specified!");
                }

                UserContext u = new UserContext(remoteUserName, remotePassword);
                u.Impersonate();
                RerunAdvertisement(clientName, packageName, programName, packageType);
                u.Undo();
            }
            catch(Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error rerunning advertisement. " + ex.Message, LogLevel.Error, _logUserName);
            }
        }

        public void RerunAdvertisement(string clientName, string packageName, string programName, string packageType)
        {
            /*
             * Search for deployment using package and program. Get the advertisement ID
             * Connect to policy actual config on remote machine
             * Get list of schedule IDs
             * Compare each ID to the advertisement ID
             * If scheduled ID matches advertisement ID, get the ManagementObject
             * Modify properties of ManagementObject to force rerun. (ADV_RepeatRunBehavior = "RerunAlways")
             * Trigger rerun.
             * Sleep 10 seconds
             * Restore the saved ADV_RepeatRunBehavior of the ManagementObject
             */

            try
            {
                // The trimmed package and program names are joined by one space, so " Pkg " and
                // "Prog" give "Pkg Prog". This string is the key GetAdvertisementID resolves.
                string fullName = packageName.Trim() + " " + programName.Trim();
                string advertisementID = ConfigMgr.Query.GetAdvertisementID(fullName);

                string scheduledMessageID;
                ManagementObject scheduledMessage = null;                
                ManagementScope scope = connectRemoteMachine(clientName, @"\root\CCM\Policy\Machine\ActualConfig");

                // If the connect failed, the method does nothing more, since connectRemoteMachine
                // has already logged the failure.
                if(scope.IsConnected)
                {
                    scheduledMessageID = "";

                    try
                    {
                        // Get all scheduled message ID's by looking in CCM_Scheduler_ScheduledMessage
                        ObjectQuery messageQuery = new ObjectQuery("SELECT ScheduledMessageID from CCM_Scheduler_ScheduledMessage");
                        ManagementObjectSearcher messageSearcher = new ManagementObjectSearcher(scope, messageQuery);
                        ManagementObjectCollection messageCollection = messageSearcher.Get();

                        // Compare each scheduled message ID to the current advertisement ID. If we get a match, terminate the for loop.
                        foreach (ManagementObject message in messageCollection)
                        {
                            // A message matches when its first advertisementID.Length characters
                            // equal the advertisement ID, and the first match ends the loop. A
                            // message ID shorter than the advertisement ID makes Substring throw,
                            // and the catch below wraps that exception.
                            if (message["ScheduledMessageID"].ToString().Substring(0, advertisementID.Length) == advertisementID)
                            {
                                //match
                                scheduledMessageID = message["ScheduledMessageID"].ToString();
                                scheduledMessage = message;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error while searching for Scheduled Message ID!", ex);
                    }

                    // With no match the ID stays empty. The throw is caught by the outer handler
                    // and logged, so nothing on the client is changed.
                    if (scheduledMessageID == "")
                    {
                        throw new Exception("Advertisement has not previously been run on this computer!");
                    }

                    // Backslashes are escaped before single quotes, so the backslashes added for
                    // quotes are not doubled. A ' becomes \' and a \ becomes \\, which keeps the
                    // ID inside the WQL string literal.
                    string escapedAdvertisementID = advertisementID.Replace("\\", "\\\\").Replace("'", "\\'");

                    ObjectQuery policyQuery = new ObjectQuery();

                    // Only "Package" and "TaskSequence" choose a class; any other packageType
                    // leaves the empty query created above.
                    if (packageType == "Package")
                        policyQuery = new ObjectQuery("SELECT * FROM CCM_SoftwareDistribution WHERE ADV_AdvertisementID = '" + escapedAdvertisementID + "'");
                    if (packageType == "TaskSequence")
                        policyQuery = new ObjectQuery("SELECT * FROM CCM_TaskSequence WHERE ADV_AdvertisementID = '" + escapedAdvertisementID + "'");

                    // Get list of available packages that match the specified advertisement
                    ManagementObjectSearcher policySearcher = new ManagementObjectSearcher(scope, policyQuery);
                    ManagementObjectCollection policyCollection = policySearcher.Get();

                    // Each matching policy is switched to RerunAlways and committed with Put
                    // before the trigger, then restored and committed again after the wait, and
                    // every matched policy adds another 10 seconds. TriggerRerun logs its own
                    // failures, so the restore still runs when the trigger fails.
                    foreach (ManagementObject policy in policyCollection)
                    {
                        // Save the current ADV_RepeatRunBehavior so we can restore it later.
                        string getRepeatRun = policy["ADV_RepeatRunBehavior"].ToString();
                            
                        policy["ADV_RepeatRunBehavior"] = "RerunAlways";

                        policy.Put();

                        // Every policy in the loop triggers the same schedule found above.
                        TriggerRerun(clientName, scheduledMessage);

                        // wait 10 seconds
                        Thread.Sleep(10000);

                        policy["ADV_RepeatRunBehavior"] = getRepeatRun;

                        policy.Put();

                    }
                }
            }
            catch(Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error rerunning advertisement. " + ex.Message, LogLevel.Error, _logUserName);
            }
        }

        /// <summary>
        /// Returns false when either credential is empty or when an exception escapes the
        /// impersonated block. The plain overload logs and swallows its own errors, so true only
        /// means that the call returned.
        /// </summary>
        public bool RefreshMachinePolicy(string clientName, string userName, string password)
        {
            if (userName != "" && password != "")
            {
                try
                {
                    UserContext u = new UserContext(userName, password);
                    u.Impersonate();
                    RefreshMachinePolicy(clientName);
                    u.Undo();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
                return false;
        }

        public void RefreshMachinePolicy(string clientName, int waitInSeconds)
        {
            Logging.AddNew(LogType.SoftwareOrder, "Sleeping " + waitInSeconds + " seconds to fix timing issue.", LogLevel.Debug, _logUserName);

            // Waits waitInSeconds times 1000 milliseconds, so 30 sleeps 30000 ms. A negative value
            // makes Thread.Sleep throw, and this method does not catch that exception.
            Thread.Sleep(waitInSeconds * 1000);
            RefreshMachinePolicy(clientName);
        }

        public void RefreshMachinePolicy(string clientName)
        {
            // Request and evaluate machine policy on the client

            try
            {
                ConnectionOptions options = new ConnectionOptions();
                options.EnablePrivileges = true;
                options.Impersonation = ImpersonationLevel.Impersonate;                       

                // Opens the client's root\ccm namespace, where the SMS_Client class used below is
                // bound, with privileges enabled and impersonation.
                ManagementScope scope = new ManagementScope(@"\\" + clientName + @"\root\ccm", options);

                try
                {
                    scope.Connect();
                }
                catch (Exception ex)
                {                    
                    throw new Exception("Error connecting to CCM namespace on " + clientName, ex);
                }

                // A thrown Connect and a scope that reports not connected both end as exceptions,
                // which the outer handler catches and logs.
                if (!scope.IsConnected)
                {
                    throw new Exception("Not connected to CCM namespace on " + clientName);
                }
                else
                {
                    ManagementClass ccmClient = new ManagementClass("SMS_Client");
                    ccmClient.Scope = scope;

                    // Machine policy is requested first, with uFlags set to 1, and evaluated
                    // second.
                    ManagementBaseObject inParams = ccmClient.GetMethodParameters("RequestMachinePolicy");
                    inParams.SetPropertyValue("uFlags", 1);

                    ccmClient.InvokeMethod("RequestMachinePolicy", inParams, null);

                    ManagementBaseObject evaluateParams = ccmClient.GetMethodParameters("EvaluateMachinePolicy");                    
                    
                    ccmClient.InvokeMethod("EvaluateMachinePolicy", evaluateParams, null);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in RefreshMachinePolicy. " + ex.Message, LogLevel.Error, _logUserName);
            }
        }

        /// <summary>
        /// Connects to root\ccm the same way RefreshMachinePolicy does. It then calls
        /// SMS_Client.TriggerSchedule with the ScheduledMessageID read from the object found in
        /// ActualConfig, and logs errors without rethrowing them.
        /// </summary>
        private void TriggerRerun(string clientName, ManagementObject ScheduledMessage)
        {
            try
            {
                ConnectionOptions options = new ConnectionOptions();
                options.EnablePrivileges = true;
                options.Impersonation = ImpersonationLevel.Impersonate;

                ManagementScope scope = new ManagementScope(@"\\" + clientName + @"\root\ccm", options);                
                
                try
                {
                    scope.Connect();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error connecting to CCM namespace on " + clientName, ex);
                }

                if (!scope.IsConnected)
                {
                    throw new Exception("Not connected to CCM namespace on " + clientName);
                }
                else
                {
                    ManagementClass ccmClient = new ManagementClass("SMS_Client");
                    ccmClient.Scope = scope;

                    ManagementBaseObject inParams = ccmClient.GetMethodParameters("TriggerSchedule");
                    inParams.SetPropertyValue("sScheduleID", ScheduledMessage["ScheduledMessageID"].ToString());

                    ccmClient.InvokeMethod("TriggerSchedule", inParams, null);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in TriggerRerun. " + ex.Message, LogLevel.Error, _logUserName);
            }
        }        
    }

    /// <summary>
    /// Serializable holder of an Id, a Name and a Type. DistributionSoftwareItem below has the same
    /// members plus Action, but without the Serializable attribute.
    /// </summary>
    [Serializable]
    public class DistributionResourceItem
    {
        private int _ID;
        private string _Name;
        private string _Type;

        public int Id { get { return _ID; } set { _ID = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }        
        public string Type { get { return _Type; } set { _Type = value; } }
    }

    public class DistributionSoftwareItem
    {
        private int _ID;
        private string _Name;
        private string _Type;
        private string _Action;

        public int Id { get { return _ID; } set { _ID = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public string Type { get { return _Type; } set { _Type = value; } }
        public string Action { get { return _Action; } set { _Action = value; } }
    }

    /// <summary>
    /// Serializable holder of three integers: a ClassID, an InstanceKey and a Permissions value.
    /// </summary>
    [Serializable]
    public class InstancePermissionItem
    {
        private int _ClassID;
        private int _Permissions;
        private int _InstanceKey;        

        public int ClassID { get { return _ClassID; } set { _ClassID = value; } }
        public int InstanceKey { get { return _InstanceKey; } set { _InstanceKey = value; } }
        public int Permissions { get { return _Permissions; } set { _Permissions = value; } }
    }    
}
