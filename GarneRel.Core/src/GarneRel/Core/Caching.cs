using System;
using System.Collections;
using System.Web;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace GarneRel.Core
{
	/// <summary>
	/// Keys are "user:type", always lower-cased. Notifications are kept in their own MemoryCache
	/// instance, apart from ordinary and custom items.
	/// </summary>
	public class Caching
	{
        private static readonly MemoryCache MemCache = MemoryCache.Default;
        private static readonly MemoryCache MemCacheNotification = new MemoryCache("Notifications");
        /// <summary>
        /// Ordinary items slide for 5 seconds after their last access; custom items slide for 1
        /// hour.
        /// </summary>
        private static readonly TimeSpan SlidingExpirationSpan = new TimeSpan(0, 0, 5);
        private static readonly TimeSpan CustomCachingSlidingExpirationSpan = new TimeSpan(1, 0, 0);
		/// <summary>
		/// Specifies the types of content currently available in our cache object
		/// </summary>
		public enum OBJECT_TYPE
		{
			ClassPermissions,
			DistributionModes,
			DistributionScopeCollections,
			MDTRoles,
			Programs,
			Resources,
			Computers,
            PortalComputers,
            PortalComputerObjects,
			SecurityGroups,
			Packages,
			Username,
			UnmanagedResources,
            RemoteTools,
			NamingTemplate,
			NumberSerie,
			OrganizationalUnit,
			Settings,
			Systemclass,
            GlobalConditions,
            PortalUserObjects,
            PortalSoftwareObjects,
            Reports,
            Collections,
            CollectionIds,
			OSImages,
            BootImages,
            CMPDomains,
			SpecificPermissions,
		}

        public class Notification
        {
            public Guid ID { get; set; }
            public string Area { get; set; }
            public string ItemName { get; set; }
            public State StateEntry { get; set; }
            public string Message { get; set; }
            public string UserName { get; set; }
            public DateTime TimeStamp { get; set; }
            public enum State
            {
                Created, InProgress, Completed, Failed
            }
            /// <summary>
            /// Each call stores a new entry under a fresh GUID key for 480 minutes, so state
            /// changes for the same Id add entries instead of replacing them. The global counter is
            /// process-wide, is not synchronised, and can go negative if Completed or Failed arrive
            /// without a prior Created.
            /// </summary>
            public static void Add(Guid Id, string area, string itemName, State state, string message, string userName)
            {
                Notification notif = new Notification();
                notif.ID = Id;
                notif.Area = area;
                notif.ItemName = itemName;
                notif.Message = message;
                notif.StateEntry = state;
                notif.TimeStamp = DateTime.Now;
                notif.UserName = userName;

                Caching.AddNotification("Notification_" + Guid.NewGuid().ToString(), userName, notif, 480);
                if (state == State.Created)
                    GlobalActiveNotifications++;
                else if (state == State.Failed || state == State.Completed)
                    GlobalActiveNotifications--;
            }
        }

        public static int GlobalActiveNotifications { get; set; }
		/// <summary>
		/// Stores an object reference identified by it's identifier
		/// </summary>
		/// <param name="type">OBJECT_TYPE that identifies this object</param>
		/// <param name="value">The content we want to store</param>
		public static void Add(OBJECT_TYPE type, object value)
		{
			try
			{
				// AddOrGetExisting keeps any entry already stored under this key, so this overload
				// never overwrites a value; an error such as a missing HttpContext is swallowed.
				string cacheItem = HttpContext.Current.User.Identity.Name + @":" + type;
                CacheItemPolicy policy = GetItemCacheSlidingPolicy(SlidingExpirationSpan);
                MemCache.AddOrGetExisting(cacheItem.ToLower(), value, policy);
			}
            catch { }

		}

        public static void Add(OBJECT_TYPE type, string userName, object value)
        {
            try
            {
                string cacheItem = userName + @":" + type;
                object existing = MemCache.Get(cacheItem.ToLower());
                if (existing != null)
                {
                    // Remove is given the key before lower-casing, so it misses whenever userName
                    // holds capitals; the Set that follows replaces the value anyway.
                    MemCache.Remove(cacheItem);
                }
                CacheItemPolicy policy = GetItemCacheSlidingPolicy(SlidingExpirationSpan);
                MemCache.Set(cacheItem.ToLower(), value, policy);
            }
            catch { }
        }

        public static void AddCustom(string type, string userName, object value)
        {
            try
            {

                string cacheItem = userName + @":" + type;
                object existing = MemCache.Get(cacheItem.ToLower());
                if (existing != null)
                {
                    MemCache.Remove(cacheItem);
                }
                CacheItemPolicy policy = GetItemCacheSlidingPolicy(CustomCachingSlidingExpirationSpan);
                MemCache.Set(cacheItem.ToLower(), value, policy);
            }
            catch { }
        }

        public static void AddNotification(string type, string userName, object value, int minutesToLive)
        {
            try
            {
                string cacheItem = userName + @":" + type;
                // This is an absolute expiry, not a sliding one, so notifications expire
                // minutesToLive minutes after they were added, whether read or not.
                MemCacheNotification.AddOrGetExisting(cacheItem.ToLower(), value, (DateTimeOffset)DateTime.Now.AddMinutes(minutesToLive));
            }
            catch { }
        }

		public static void UpdateCustom(string type, string userName, object value)
		{
			try
			{

				string cacheItem = userName + @":" + type;
				object existing = MemCache.Get(cacheItem.ToLower());
				if (existing != null)
				{
                    MemCache.Remove(cacheItem);
				}
                CacheItemPolicy policy = GetItemCacheSlidingPolicy(CustomCachingSlidingExpirationSpan);
                MemCache.Set(cacheItem.ToLower(), value, policy);
			}
			catch { }
		}

		/// <summary>
		/// Get an object with a specific identifier from the cache object
		/// </summary>
		/// <param name="type">OBJECT_TYPE</param>
		/// <returns>The reference for this object, if not found return null</returns>
		public static object Get(OBJECT_TYPE type)
		{
			return Get(type, HttpContext.Current.User.Identity.Name);
		}
		public static object GetFromService(OBJECT_TYPE type, string userName)
		{
			return Get(type, userName);
		}

		public static object Get(OBJECT_TYPE type, string userName)
		{
			try
			{
				string cacheItem = userName + @":" + type.ToString();
                CacheItem cachedObject = MemCache.GetCacheItem(cacheItem.ToLower());
                return cachedObject != null ? cachedObject.Value : null;
			}
			catch
			{
				//Get() can return NULL 
				return null;
			}
		}
        public static object GetCustom(string type, string userName)
        {
            try
            {
                string cacheItem = userName + @":" + type.ToString();
                CacheItem cachedObject = MemCache.GetCacheItem(cacheItem.ToLower());
                return cachedObject != null ? cachedObject.Value : null;
            }
            catch
            {
                //Get() can return NULL 
                return null;
            }
        }
        /// <summary>
        /// Get a notification with a specific identifier from the cache object
        /// </summary>
        /// <param name="type">notification key</param>
        /// <param name="userName">the user the notification belongs to</param>
        /// <returns>The reference for this object, if not found return null</returns>
        public static object GetNotification(string type, string userName)
        {
            try
            {
                string cacheItem = userName + @":" + type.ToString();
                CacheItem cachedObject = MemCacheNotification.GetCacheItem(cacheItem.ToLower());
                return cachedObject != null ? cachedObject.Value : null;
            }
            catch
            {
                //Get() can return NULL 
                return null;
            }
        }
		public static IList<string> GetCustomKeys(string userName)
		{
			IList<string> items = new List<string>();
			try
			{
                // MemoryCache has no key list; the entries are walked through its IEnumerable
                // enumerator. The user part of each key is the text before the first colon.
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
                while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					if (key.Contains(":"))
					{
						//check whether the user (cacheitemtext) matches the cache item we're iterating
						string CacheItem = key.Substring(0, key.IndexOf(":"));
						string cachedObjectName = key.Substring(key.IndexOf(":") + 1);
						if (CacheItem.ToLower() == userName.ToLower()) items.Add(cachedObjectName);
					}
				}
			}
			catch { }


			return items;
		}

		public static System.Collections.Generic.Dictionary<string,string> GetAllCacheEntries()
		{
			System.Collections.Generic.Dictionary<string,string> t = new System.Collections.Generic.Dictionary<string, string>();
			try
			{
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
                while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					// Notification entries are kept in a separate cache and are not
					// listed here.
					if (key.Contains(":"))
					{
						t.Add(key, enumerator.Value.GetType().ToString());
					}
				}

            }
			catch { }
			return t;

		}
        public static IList<string> GetNotificationKeys(string userName)
        {
            IList<string> items = new List<string>();
            try
            {
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCacheNotification).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    //check if it's a 'custom' cache item
                    string key = enumerator.Key.ToString();
                    if (key.Contains(":"))
                    {
                        //check whether the user (cacheitemtext) matches the cache item we're iterating
                        string CacheItem = key.Substring(0, key.IndexOf(":"));
                        string cachedObjectName = key.Substring(key.IndexOf(":") + 1);
                        if (CacheItem.ToLower() == userName.ToLower()) items.Add(cachedObjectName);
                    }
                }
            }
            catch { }

            return items;
        }
		/// <summary>
		/// Clears our internal cache of our items, but not custom started cache items
		/// </summary>
		public static void Clear()
		{
			try
			{
				IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
				while (enumerator.MoveNext())
				{
                    //check if it's a 'custom' cache item
                    string key = enumerator.Key.ToString();
                    // Every key the class writes contains a colon, so this removes all users'
                    // ordinary and custom entries, not only the current user's.
                    if (key.Contains(":"))
                    {
                        MemCache.Remove(key);
                    }
				}
			}
			catch{}
		}

        /// <summary>
		/// Clears our internal cache of our items
		/// </summary>
		public static void RemoveAll()
        {
            try
            {
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
				while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					if (key.ToLower().StartsWith(HttpContext.Current.User.Identity.Name.ToLower() + ":"))
					{
						MemCache.Remove(key);
					}
				}
			}
			catch{}
        }
		/// <summary>
		/// Clears our internal cache of our items for a specific user
		/// </summary>
		public static void RemoveAll( string userName)
		{
			try
			{
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
                while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					if (key.ToLower().StartsWith(userName.ToLower() + ":"))
					{
                        MemCache.Remove(key);
					}
				}
			}
			catch{}
		}

		public static void RemoveAll(OBJECT_TYPE type)
		{
			try
			{
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
				while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					if (key.ToLower().EndsWith(":" + type.ToString().ToLower()))
					{
                        MemCache.Remove(key);
					}
				}
			}
			catch{}
		}

		/// <summary>
		/// Remove an object with a specific key from our cache system
		/// </summary>
		/// <param name="type">type</param>
		/// <param name="userName">the user the object belongs to</param>
		public static void Remove(OBJECT_TYPE type, string userName)
		{
			string cacheItem = userName + @":" + type;
			Remove(cacheItem);
		}
		public static void RemoveCustom(string type, string userName)
		{
			string cacheItem = userName + @":" + type;
			Remove(cacheItem);
		}
		public static void RemoveAllCustomStartingWith(string startsWith)
		{
			try
			{
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)((IEnumerable)MemCache).GetEnumerator();
                while (enumerator.MoveNext())
				{
					//check if it's a 'custom' cache item
					string key = enumerator.Key.ToString();
					// This matches the text anywhere after any colon, so "allowedComputer" also
					// matches keys belonging to every user.
					if (key.ToLower().Contains(":" + startsWith.ToLower()))
					{
						Remove(key);
					}
				}
			}
			catch{}		
		}

		public static void Remove(string key)
        {
            try
            {
                MemCache.Remove(key.ToLower());
			}
			catch {}
		}

		/// <summary>
		/// Helper method to work with computers if an upgrade rule is changed, the cache needs to be flushed.
		/// </summary>
		/// <param name="userName"></param>
		public static void FlushComputerCache(string userName)
		{
			RemoveCustom("allowedComputer", userName);
			RemoveCustom("skipget_computerview", userName);
			// Besides the cache entries, the per-session copies are cleared so the next request
			// reloads them.
			HttpContext.Current.Session[OBJECT_TYPE.Resources.ToString()] = null;
			HttpContext.Current.Session[OBJECT_TYPE.Computers.ToString()] = null;
            HttpContext.Current.Session[OBJECT_TYPE.PortalComputers.ToString()] = null;
            HttpContext.Current.Session[OBJECT_TYPE.PortalComputerObjects.ToString()] = null;

		}
		public static void FlushComputerCache()
		{
            RemoveAllCustomStartingWith("allowedComputer");
            RemoveAllCustomStartingWith("skipget_computerview");
			HttpContext.Current.Session[OBJECT_TYPE.Resources.ToString()] = null;
			HttpContext.Current.Session[OBJECT_TYPE.Computers.ToString()] = null;
            HttpContext.Current.Session[OBJECT_TYPE.PortalComputers.ToString()] = null;
            HttpContext.Current.Session[OBJECT_TYPE.PortalComputerObjects.ToString()] = null;

		}

		public static void FlushUserCache(string userName)
		{
			RemoveCustom("allowedUser", userName);
            HttpContext.Current.Session[OBJECT_TYPE.PortalUserObjects.ToString()] = null;
		}

		public static void FlushSoftwareCache()
		{
            HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] = null;
		}
        private static CacheItemPolicy GetItemCacheSlidingPolicy(TimeSpan expiration)
        {
            return new CacheItemPolicy()
            {
                SlidingExpiration = expiration
            };
        }
	}
}
