/*
 * Exposes the ICacheService operations. Each operation writes a progress line to the service log,
 * then hands off to the static Tasks class to start, force or cancel synchronization, or answers a
 * query directly. StartSynchronizationThread is the startup path: it moves the previous run's log
 * content aside, switches on debug logging in the data-access classes when a marker file is
 * present, and then begins syncing. The debug flags it sets are static, so they stay on for the
 * rest of the process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using GarneRel.Core.DAL;

namespace GarneRel.Caching.Service
{
    public class CacheService : ICacheService
    {
        public static bool forceUpdate = false;

        public void SynchronizeComputers()
        {            
            service.classes.Log.WriteProgress("SynchronizeComputers : SynchronizeComputers was initialized from host.");
            // Forces a sync of the computer type only; groups are forced through
            // SynchronizeGroups.
            Tasks.ForceSync(CachingServiceSyncSchedule.EnumSyncType.Computer);
        }

        public void SynchronizeGroups()
        {
            service.classes.Log.WriteProgress("SynchronizeGroups : SynchronizeGroups was initialized from a client.");
            Tasks.ForceSync(CachingServiceSyncSchedule.EnumSyncType.Group);
        }

        public void StartSynchronizationThread()
        {
            EventLogs.TestTrace();
            // Runs before the startup banner so the new instance's log starts empty and the
            // previous run's text is appended to the _last log.
            service.classes.Log.MoveOldContent();
            service.classes.Log.WriteProgress("********* New instance of Caching Service started. *********");

            // Either marker file in the application base directory turns on debug output for the
            // five DAL classes. Only the files' existence is checked, not their contents.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\debug.mrk") | File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\debug.txt"))
            {
                service.classes.Log.WriteProgress("Debug file exists, enabling debug logging");
                Computers._debug = true;
                Users._debug = true;
                Software._debug = true;
                DeploymentScopes._debug = true;
                Department._debug = true;
            }
            else { service.classes.Log.WriteProgress("Debug = false"); }
            service.classes.Log.WriteProgress("StartSynchronizationThread : StartSynchronizationThread was initialized from a client.");
            service.classes.Log.WriteProgress("StartSynchronizationThread : Calling Tasks.BeginSync");
            // Synchronization begins only after logging and debug flags are set up, so the sync
            // code sees the final debug settings.
            Tasks.BeginSync();          
        }

        public void CancelAllSynchronization()
        {
            service.classes.Log.WriteProgress("CancelAllSynchronization : CancelAllSynchronization was initialized from a client.");
            Tasks.CancelAllSync();            
        }

        public int GetSoftwareCount()
        {
            // Log a progress message specifying the start of this method.
            service.classes.Log.WriteProgress("GetSoftwareCount : GetSoftwareCount was initialized from a client.");

            // Gets the count from the full list that GetAll returns.
            return Core.DAL.Software.GetAll().Count;
        }

        public string GetVersion()
        {
            // Reads ProductVersion from the executing assembly's file. Any failure yields the
            // string "-1" instead of an exception reaching the client.
            try
            {
                string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                return FileVersionInfo.GetVersionInfo(fileName).ProductVersion.ToString();
            }
            catch (Exception)
            { return "-1"; }
        }
    }
}
