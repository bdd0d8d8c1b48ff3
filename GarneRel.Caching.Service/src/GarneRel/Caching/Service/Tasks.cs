/*
 * Runs the periodic synchronization of computers, users, groups, software and deployment-scope
 * counts, with one timer per value of CachingServiceSyncSchedule.EnumSyncType. BeginSync checks
 * marker files in the application folder to decide whether the first pass is a forced full update.
 * It then creates a Tasks object per sync type and calls Run, which starts that object's timer
 * with a short fixed delay and attaches StartSync to its Elapsed event. On each tick StartSync
 * reloads the type's schedule, sets the timer interval to it and calls the matching sync routine.
 * ForceSync searches the static _tasks list, so BeginSync must have run first.
 */
namespace GarneRel.Caching.Service
{
    using GarneRel.Core.DAL;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Timers;

    public class Tasks
    {
        #region Public Properties and Methods
        /// <summary>
        /// Filled by BeginSync, which replaces it with a new list on every call; it is null until
        /// the first call.
        /// </summary>
        public static List<Tasks> _tasks;
        #endregion Public Properties and Methods

        #region Private variables
        /// <summary>
        /// Sync type handled by this instance; it selects both the start delay in Run and the
        /// routine StartSync calls.
        /// </summary>
        private CachingServiceSyncSchedule.EnumSyncType _enumType;
        #endregion Private variables

        #region Public Methods
        /// <summary>
        /// Signals only the computer and group syncs to stop; the timers are not touched, so later
        /// ticks still start new runs.
        /// </summary>
        public static void CancelAllSync()
        {
            Computers.CancelSyncComputers();
            Department.CancelSyncGroups();
        }
        public static void BeginSync()
        {
            try
            {
                service.classes.Log.WriteProgress("Initializing WCF Service '" + Assembly.GetExecutingAssembly().GetName().Name + " version " + Assembly.GetExecutingAssembly().GetName().Version.ToString());
                Tasks._tasks = new List<Tasks>();

                // Either marker file sets the shared CacheService.forceUpdate flag, which the sync
                // routines read.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.mrk") | File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.txt"))
                {
                    service.classes.Log.WriteProgress("Force update file exists, force one-time full update.");
                    CacheService.forceUpdate = true;
                    // The markers are deleted so the forced update happens once; a failed delete
                    // is ignored, leaving the file to force a full update again on the next
                    // BeginSync.
                    try
                    {
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.mrk"))
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.mrk");
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.txt"))
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\forceupdate.txt");
                    }
                    catch (Exception) { }
                }
                else
                {
                    service.classes.Log.WriteProgress("No 'forceupdate.txt' file exists, doing normal update.");
                    CacheService.forceUpdate = false;
                }

                // Every declared enum value gets its own timer, so a new EnumSyncType value also
                // needs a case in Run, or its timer keeps the Timer default interval.
                Array syncTypes = Enum.GetValues(typeof(CachingServiceSyncSchedule.EnumSyncType));
                foreach (CachingServiceSyncSchedule.EnumSyncType ty in syncTypes)
                {
                    service.classes.Log.WriteProgress("BeginSync : Processing type '" + ty.ToString() + "'");
                    Tasks t = new Tasks(ty);
                    if (!Tasks._tasks.Contains(t))
                    {
                        // The constructor has just set the shared _firstTimeRun back to true, so
                        // each task started here takes Run's fixed-delay branch whatever the force
                        // flag is.
                        t.Run(CacheService.forceUpdate);
                        Tasks._tasks.Add(t);
                    }
                }
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "Error in 'Tasks.BeginSync'");
            }
        }

        /// <summary>
        /// Restarts matching tasks with the short fixed delay so the sync runs soon, not at the
        /// next scheduled tick; a task whose StartSync is in progress is left alone.
        /// </summary>
        public static void ForceSync(CachingServiceSyncSchedule.EnumSyncType ty)
        {
            try
            {
                foreach (Tasks t in Tasks._tasks)
                {
                    if (t._enumType == ty)
                    {
                        if (!t._isRunning)
                        {
                            service.classes.Log.WriteProgress("ForceSync : Forcing task requested for " + ty.ToString());
                            t.Run(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "Error in 'Tasks.ForceSync'");
            }
        }
        #endregion Public Methods

        #region Instance
        /// <summary>
        /// From Run on, its Elapsed event calls StartSync and repeats at whatever Interval is
        /// current.
        /// </summary>
        private Timer _timer = null;
        /// <summary>
        /// True while StartSync executes for this instance; it turns overlapping ticks into no-ops
        /// and stops ForceSync restarting a running sync.
        /// </summary>
        private bool _isRunning = false;
        /// <summary>
        /// Static, so one flag is shared by every task; each constructor sets it to true and only
        /// Run's schedule branch clears it.
        /// </summary>
        private static bool _firstTimeRun = true;
        private Tasks(CachingServiceSyncSchedule.EnumSyncType t)
        {
            this._enumType = t;
            this._timer = new Timer();
            _firstTimeRun = true;
        }

        private void Run(bool force)
        {
            try
            {
                this._timer.Enabled = true;

                if (force | _firstTimeRun)
                {
                    service.classes.Log.WriteProgress("Run : Forcing task " + this._enumType.ToString());

                    // Fixed start delays stagger the types: computers after 2 s, users 20 s,
                    // groups 30 s, software 40 s, deployment scopes 60 s. StartSync later switches
                    // each timer to its configured schedule.
                    switch (this._enumType)
                    {
                        case CachingServiceSyncSchedule.EnumSyncType.Software:
                            this._timer.Interval = 40000;
                            break;
                        case CachingServiceSyncSchedule.EnumSyncType.User:
                            this._timer.Interval = 20000;
                            break;
                        case CachingServiceSyncSchedule.EnumSyncType.Group:
                            this._timer.Interval = 30000;
                            break;
                        case CachingServiceSyncSchedule.EnumSyncType.Computer:
                            this._timer.Interval = 2000;
                            break;
                        case CachingServiceSyncSchedule.EnumSyncType.DeploymentScope:
                            this._timer.Interval = 60000;
                            break;
                    }
                }
                else
                {
                    service.classes.Log.WriteProgress("Run : Getting task schedule " + this._enumType.ToString());

                    CachingServiceSyncSchedule s = CachingServiceSyncSchedule.GetSchedule(this._enumType);
                    this._timer.Interval = s.IntervalMileseconds;
                    _firstTimeRun = false;
                    service.classes.Log.WriteProgress("Run : Running task " + this._enumType.ToString() + " every " + s.Interval.ToString() + " " + s.IntervalType.ToString());
                }

                // Removing before adding keeps exactly one StartSync subscription when Run is
                // called again for the same task, as ForceSync does; without it one tick would
                // start the sync several times.
                this._timer.Elapsed -= StartSync;
                this._timer.Elapsed += StartSync;
                this._isRunning = false;
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "Error in 'Tasks.Run'");
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default, so a
        /// long sync can still be running when the next tick arrives.
        /// </summary>
        private void StartSync(object sender, ElapsedEventArgs e)
        {
            if (!this._isRunning)
            {
                try
                {
                    try
                    {
                        this._isRunning = true;
                        // Reloading the schedule on each tick applies interval changes at the next
                        // tick and replaces Run's start delay. Example: a computer task started at
                        // 2000 ms fires after 2 s; with IntervalMileseconds 3600000 the next tick
                        // comes an hour later. A null schedule syncs nothing and leaves the
                        // interval unchanged.
                        CachingServiceSyncSchedule s = CachingServiceSyncSchedule.GetSchedule(this._enumType);
                        if (s != null)
                        {
                            this._timer.Interval = s.IntervalMileseconds;

                            service.classes.Log.WriteProgress("StartSync : Synchronizing " + this._enumType.ToString() + " every " + s.Interval.ToString() + " " + s.IntervalType.ToString() + " -> 'Caching.Service'");

                            switch (this._enumType)
                            {
                                case CachingServiceSyncSchedule.EnumSyncType.Computer:
                                    service.classes.Log.WriteProgress("StartSync : *** Start Synchronizing computers. ***");
                                    Computers.SyncComputers();
                                    service.classes.Log.WriteProgress("StartSync : *** Synchronizing computers completed. ***");
                                    break;
                                case CachingServiceSyncSchedule.EnumSyncType.User:
                                    service.classes.Log.WriteProgress("StartSync : *** Start Synchronizing users. ***");
                                    Users.SyncConfigMgrUsers();
                                    service.classes.Log.WriteProgress("StartSync : *** Synchronizing users completed. ***");
                                    break;
                                case CachingServiceSyncSchedule.EnumSyncType.Group:
                                    service.classes.Log.WriteProgress("StartSync : *** Start Synchronizing groups. ***");
                                    Department.SyncGroups();
                                    service.classes.Log.WriteProgress("StartSync : *** Synchronizing groups completed. ***");
                                    break;
                                case CachingServiceSyncSchedule.EnumSyncType.Software:
                                    service.classes.Log.WriteProgress("StartSync : *** Start Synchronizing software. ***");
                                    Software.SyncSoftware();
                                    service.classes.Log.WriteProgress("StartSync : *** Synchronizing software completed. ***");
                                    break;
                                case CachingServiceSyncSchedule.EnumSyncType.DeploymentScope:
                                    service.classes.Log.WriteProgress("StartSync : *** Start summarizing deployment scope membership count. ***");
                                    DeploymentScopes.SummarizeMemberCount();
                                    service.classes.Log.WriteProgress("StartSync : *** Deployment scope membership count summarization completed. ***");
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        service.classes.Log.WriteError(ex, "Error in 'Tasks.StartSync'");
                        // The error is logged and rethrown; the finally still clears _isRunning so
                        // the next tick can run.
                        throw;
                    }
                }
                finally
                {
                    this._isRunning = false;
                }
            }
        }
        #endregion Instance
    }
}
