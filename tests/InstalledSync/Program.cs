using System;
using System.Reflection;
using GarneRel.Caching.Service;
using GarneRel.Core.DAL;

namespace GarneRel.Tests
{
    /// <summary>
    /// Test helper: runs the Caching Service's syncs, as its forced update does, against the portal whose
    /// Configuration.xml is given. A process of its own, because the product keeps its connections in static fields.
    /// Usage: InstalledSync.exe CONFIGURATION.xml Computer|User|Group|Software|DeploymentScope ...
    /// </summary>
    public static class InstalledSync
    {
        public static void Main(string[] args)
        {
            GarneRel.Core.Settings.SetConfigPath(args[0]);
            CacheService.forceUpdate = true;
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            for (int i = 1; i < args.Length; i++)
            {
                var type = (CachingServiceSyncSchedule.EnumSyncType)Enum.Parse(typeof(CachingServiceSyncSchedule.EnumSyncType), args[i]);
                var task = Activator.CreateInstance(typeof(Tasks), Private, null, new object[] { type }, null);
                typeof(Tasks).GetMethod("StartSync", Private).Invoke(task, new object[] { null, null });
            }
        }
    }
}
