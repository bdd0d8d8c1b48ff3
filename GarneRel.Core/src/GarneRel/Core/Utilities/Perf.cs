/*
 * Builds synthetic computers, users, applications, packages and task sequences for performance
 * testing, appends them to a copy of an already loaded list and returns that copy so the caller
 * can cache it. Each Add method reads the real rows through the DAL, takes the highest Id (and for
 * computers and users also a ResourceID), adds 1000, and numbers new items upward from there so
 * they sit above existing keys. Computers get random MAC addresses and operating systems from two
 * static Random fields that AddComputers creates, so RandomMACAddress and RandomOS depend on
 * AddComputers having run first.
 */
using GarneRel.Core.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneRel.Core.Utilities
{
    public class Perf
    {
        /// <summary>
        /// Both generators are null until AddComputers assigns them, and each AddComputers call
        /// replaces them with fresh instances; calling RandomMACAddress or RandomOS before that
        /// dereferences null.
        /// </summary>
        private static Random randomMAC;
        private static Random randomOS;

        /// <summary>
        /// Needs DAL.Computer.GetAll to return at least one row with a numeric ResourceID: on an
        /// empty source FirstOrDefault gives null and reading .Id throws, and Int64.Parse throws on
        /// non-numeric text.
        /// </summary>
        public static IList<ComputerItem> AddComputers(IList<ComputerItem> currentList, int itemsToAdd)
        {
            Logging.AddNew(LogType.System, "Adding " + itemsToAdd + " performance testing computers to the already existing list of " + currentList.Count + " computers.", LogLevel.Debug, Environment.UserName);
            // ToList copies the cached list, so the caller's list is left unchanged and the
            // additions exist only in the returned one.
            List<ComputerItem> list = currentList.ToList<ComputerItem>();
            // Get the real data source
            IList<ComputerItem> dataSourceList = DAL.Computer.GetAll();
            // The following variables have to be greater than the real data source
            int stringIdGreaterThan = dataSourceList.OrderByDescending(x => x.Id).FirstOrDefault().Id; // Get greater Computer ID in order to avoid primary key violation
            long resourceIdGreaterThan = Int64.Parse(dataSourceList.OrderByDescending(x => x.ResourceID).FirstOrDefault().ResourceID);
            int mdtIdGreaterThan = dataSourceList.OrderByDescending(x => x.MdtID).FirstOrDefault().MdtID;
            // Example: a highest Id of 250 gives new Ids 1250, 1251 and so on, one per loop pass,
            // since the constructor receives c plus this value.
            stringIdGreaterThan += 1000; // Just to be sure
            resourceIdGreaterThan += 1000;
            // Takes the SiteCode of the first real computer whose SiteCode is not the empty string
            // and gives it to every generated computer; if no row qualifies, FirstOrDefault
            // returns null and this line throws.
            string siteCode = dataSourceList.FirstOrDefault(x => x.SiteCode != string.Empty).SiteCode; // Hack, as not all generated computers has a sitecode

            randomMAC = new Random();
            randomOS = new Random();

            for (int c = 0; c < itemsToAdd; c++)
            {
                // One MAC value feeds both MACAddress and MDTMacaddress, so the two stay equal on
                // each generated computer.
                string mac = RandomMACAddress();
                string os = RandomOS();

                // Names count from 1 with six-digit zero padding, so c = 0 gives PERF000001 and
                // Number 1, while ResourceID and MdtID grow by c from their bases.
                ComputerItem item = new ComputerItem((c + stringIdGreaterThan))
                {
                    Name = "PERF" + (c + 1).ToString("D6"),
                    MACAddress = mac,
                    OperatingSystem = os,
                    ResourceID = (c + resourceIdGreaterThan).ToString(),
                    MdtID = c + mdtIdGreaterThan,
                    Client = true,
                    Active = true,
                    CMPresent = true,
                    Domain = "PERF",
                    SiteCode = siteCode,
                    State = "Active",
                    IsVirtualMachine = false,
                    ClientHealthy = true,
                    CMDecommissioned = 0,
                    InConfigMgr = true,
                    InMDT = true,
                    MDTMacaddress = mac,
                    Number = c + 1
                };
                list.Add(item);
            }
            Logging.AddNew(LogType.System, itemsToAdd + " performance testing computers was added, returning list to cache.", LogLevel.Debug, Environment.UserName);
            return list;
        }

        /// <summary>
        /// Uses the same scheme as AddComputers, without MAC, OS, MdtID or site code; it also needs
        /// a non-empty user source whose chosen ResourceID is numeric.
        /// </summary>
        public static IList<UserItem> AddUsers(IList<UserItem> currentList, int itemsToAdd)
        {
            Logging.AddNew(LogType.System, "Adding " + itemsToAdd + " performance testing users to the already existing list of " + currentList.Count + " users.", LogLevel.Debug, Environment.UserName);
            List<UserItem> list = currentList.ToList<UserItem>();
            // Get the real data source
            IList<UserItem> dataSourceList = DAL.User.GetAll();
            // The following variables have to be greater than the real data source
            int stringIdGreaterThan = dataSourceList.OrderByDescending(x => x.Id).FirstOrDefault().Id; // Get greater User ID in order to avoid primary key violation
            long resourceIdGreaterThan = Int64.Parse(dataSourceList.OrderByDescending(x => x.ResourceID).FirstOrDefault().ResourceID);
            stringIdGreaterThan += 1000; // Just to be sure
            // With a chosen ResourceID of 5000, the users get ResourceIDs 6000, 6001 and upward,
            // stored as text.
            resourceIdGreaterThan += 1000;

            for (int c = 0; c < itemsToAdd; c++)
            {
                // Each user gets a new random GUID as SID, so SIDs differ on every call even for
                // the same Name.
                UserItem item = new UserItem((c + stringIdGreaterThan))
                {
                    Name = "PERFU" + (c + 1).ToString("D6"),
                    ResourceID = (c + resourceIdGreaterThan).ToString(),
                    Domain = "PERF",
                    FullName = "Performance User " + (c + 1).ToString("D6"),
                    SID = Guid.NewGuid().ToString()
                };
                item.Mail = item.Name + "@perf.com";
                item.DistinguishedName = item.Domain + "\\" + item.Name;
                list.Add(item);
            }
            Logging.AddNew(LogType.System, itemsToAdd + " performance testing users was added, returning list to cache.", LogLevel.Debug, Environment.UserName);
            return list;
        }

        /// <summary>
        /// Unlike the computer and user methods, this reads only the highest software Id from the
        /// DAL; there is no ResourceID to offset.
        /// </summary>
        public static IList<SoftwareItem> AddApplications(IList<SoftwareItem> currentList, int itemsToAdd)
        {
            Logging.AddNew(LogType.System, "Adding " + itemsToAdd + " performance testing applications to the already existing list of " + currentList.Count + " software.", LogLevel.Debug, Environment.UserName);
            List<SoftwareItem> list = currentList.ToList<SoftwareItem>();
            // Get the real data source
            IList<SoftwareItem> dataSourceList = DAL.Software.GetAll();
            // The following variables have to be greater than the real data source
            int stringIdGreaterThan = dataSourceList.OrderByDescending(x => x.Id).FirstOrDefault().Id; // Get greater Software ID in order to avoid primary key violation
            // The package number comes from the size of the cached list before any additions, plus
            // 30000; with 100 cached items it is 30100, which X5 writes as hex 07594, giving
            // PackageId PRF07594.
            long packageIdGreaterThan = (list.Count + 30000);
            stringIdGreaterThan += 1000; // Just to be sure

            for (int c = 0; c < itemsToAdd; c++)
            {
                SoftwareItem item = new SoftwareItem((c + stringIdGreaterThan), DateTime.Now)
                {
                    Name = "Prirolio Performance Test Application " + (c + 1).ToString("D6"),
                    DPCount = 1,
                    DPCountFormatted = "1/1",
                    IsExpired = false,
                    IsOSDTaskSequence = false,
                    IsSuperseded = false,
                    IsSuperseding = false,
                    LogonRequirement = false,
                    Manufacturer = "Prirolio",
                    Owner = Environment.UserName,
                    PackageId = "PRF" + packageIdGreaterThan.ToString("X5"),
                    PackageTypeId = (int)Software.SoftwareType.Applications,
                    PackageTypeIdFormatted = "Application",
                    Price = 0,
                    PriceFormatted = "$0",
                    ShortName = "Performance Test Application " + (c + 1).ToString("D6"),
                    SoftwareOrder = false,
                    Version = "1.0.0." + (c + 1).ToString()
                };
                list.Add(item);
            }
            Logging.AddNew(LogType.System, itemsToAdd + " performance testing applications was added, returning list to cache.", LogLevel.Debug, Environment.UserName);
            return list;
        }

        /// <summary>
        /// Identical to AddApplications except for the names, the Packages type id and the Package
        /// label.
        /// </summary>
        public static IList<SoftwareItem> AddPackages(IList<SoftwareItem> currentList, int itemsToAdd)
        {
            Logging.AddNew(LogType.System, "Adding " + itemsToAdd + " performance testing packages to the already existing list of " + currentList.Count + " software.", LogLevel.Debug, Environment.UserName);
            List<SoftwareItem> list = currentList.ToList<SoftwareItem>();
            // Get the real data source
            IList<SoftwareItem> dataSourceList = DAL.Software.GetAll();
            // The following variables have to be greater than the real data source
            int stringIdGreaterThan = dataSourceList.OrderByDescending(x => x.Id).FirstOrDefault().Id; // Get greater Software ID in order to avoid primary key violation
            long packageIdGreaterThan = (list.Count + 30000);
            stringIdGreaterThan += 1000; // Just to be sure

            for (int c = 0; c < itemsToAdd; c++)
            {
                SoftwareItem item = new SoftwareItem((c + stringIdGreaterThan), DateTime.Now)
                {
                    Name = "Prirolio Performance Test Package " + (c + 1).ToString("D6"),
                    DPCount = 1,
                    DPCountFormatted = "1/1",
                    IsExpired = false,
                    IsOSDTaskSequence = false,
                    IsSuperseded = false,
                    IsSuperseding = false,
                    LogonRequirement = false,
                    Manufacturer = "Prirolio",
                    Owner = Environment.UserName,
                    PackageId = "PRF" + packageIdGreaterThan.ToString("X5"),
                    PackageTypeId = (int)Software.SoftwareType.Packages,
                    PackageTypeIdFormatted = "Package",
                    Price = 0,
                    PriceFormatted = "$0",
                    ShortName = "Performance Test Package " + (c + 1).ToString("D6"),
                    SoftwareOrder = false,
                    Version = "1.0.0." + (c + 1).ToString()
                };
                list.Add(item);
            }
            Logging.AddNew(LogType.System, itemsToAdd + " performance testing packages was added, returning list to cache.", LogLevel.Debug, Environment.UserName);
            return list;
        }

        /// <summary>
        /// Follows AddApplications but sets the TaskSequence type id and also fills
        /// TaskSequenceCategory and a TaskSequenceType of 1; IsOSDTaskSequence stays false.
        /// </summary>
        public static IList<SoftwareItem> AddSoftwareTaskSequences(IList<SoftwareItem> currentList, int itemsToAdd)
        {
            Logging.AddNew(LogType.System, "Adding " + itemsToAdd + " performance testing software Task Sequences to the already existing list of " + currentList.Count + " software.", LogLevel.Debug, Environment.UserName);
            List<SoftwareItem> list = currentList.ToList<SoftwareItem>();
            // Get the real data source
            IList<SoftwareItem> dataSourceList = DAL.Software.GetAll();
            // The following variables have to be greater than the real data source
            int stringIdGreaterThan = dataSourceList.OrderByDescending(x => x.Id).FirstOrDefault().Id; // Get greater Software ID in order to avoid primary key violation
            long packageIdGreaterThan = (list.Count + 30000);
            stringIdGreaterThan += 1000; // Just to be sure

            for (int c = 0; c < itemsToAdd; c++)
            {
                SoftwareItem item = new SoftwareItem((c + stringIdGreaterThan), DateTime.Now)
                {
                    Name = "Prirolio Performance Test Software Task Sequence " + (c + 1).ToString("D6"),
                    DPCount = 1,
                    DPCountFormatted = "1/1",
                    IsExpired = false,
                    IsOSDTaskSequence = false,
                    IsSuperseded = false,
                    IsSuperseding = false,
                    LogonRequirement = false,
                    Manufacturer = "Prirolio",
                    Owner = Environment.UserName,
                    PackageId = "PRF" + packageIdGreaterThan.ToString("X5"),
                    PackageTypeId = (int)Software.SoftwareType.TaskSequence,
                    PackageTypeIdFormatted = "Task Sequence",
                    Price = 0,
                    PriceFormatted = "$0",
                    ShortName = "Performance Test Software Task Sequence " + (c + 1).ToString("D6"),
                    SoftwareOrder = false,
                    Version = "1.0.0." + (c + 1).ToString(),
                    TaskSequenceCategory = "Software Task Sequences",
                    TaskSequenceType = 1
                };
                list.Add(item);
            }
            Logging.AddNew(LogType.System, itemsToAdd + " performance testing software Task Sequences was added, returning list to cache.", LogLevel.Debug, Environment.UserName);
            return list;
        }


        /// <summary>
        /// Fills six bytes from randomMAC, writes each as two uppercase hex digits followed by a
        /// colon, then trims the last colon: bytes 10, 255, 0, 1, 2, 3 become 0A:FF:00:01:02:03.
        /// </summary>
        public static string RandomMACAddress()
        {

            byte[] buffer = new byte[6];

            randomMAC.NextBytes(buffer);

            string result = string.Concat(buffer.Select(x => string.Format("{0}:", x.ToString("X2"))).ToArray());

            return result.TrimEnd(':');
        }

        public static string RandomOS()
        {
            List<string> osList = new List<string>();

            osList.Add("Microsoft Windows Server 2016 R2 Standard");
            osList.Add("Microsoft Windows Server 2012 R2 Standard");
            osList.Add("Microsoft Windows Server 2008 R2 Standard");
            osList.Add("Microsoft Windows 7 Professional");
            osList.Add("Microsoft Windows 8.1 Enterprise");
            osList.Add("Microsoft Windows 8.1 Professional");
            osList.Add("Microsoft Windows 8 Professional");
            osList.Add("Microsoft Windows 8 Enterprise");
            osList.Add("Microsoft Windows 10 Enterprise");
            osList.Add("Microsoft Windows 10 Professional");

            // The list is rebuilt on each call; Next(Count) yields 0 to 9 here, so any of the ten
            // names can be picked.
            return osList[randomOS.Next(osList.Count)];
        }
    }
}
