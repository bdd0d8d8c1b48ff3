/*
 * A script-enabled ASMX web service that records progress notifications and lets clients poll for
 * them per user, keeping all storage in the static Caching class. AddNotification turns a state
 * string into a Caching.Notification.State and stores the entry. The three read methods share one
 * pattern: fetch the user's key list with Caching.GetNotificationKeys, look up each key with
 * Caching.GetNotification, and skip null results and values that are not Caching.Notification.
 * HasActiveNotifications first checks Caching.GlobalActiveNotifications so it can return false
 * without scanning any keys.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.Script.Services;
using System.Collections.Generic;
using System.Linq;

using GarneRel.Core;

namespace GarneRel.UI.Webservice
{
    [Serializable]
    [WebService(Namespace = "http://services.example/boost/notifications/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.Xml.Serialization.XmlInclude(typeof(List<Caching.Notification>))]
    public class Notification : System.Web.Services.WebService
    {
        public Notification()
        {

        }

        [WebMethod(EnableSession = true)]
        public void AddNotification(Guid Id, string Area, string ItemName, string State, string Message, string UserName)
        {
            // Any state string that matches no case, such as "pending", keeps this InProgress
            // default. Matching ignores case, so "Completed" and "COMPLETED" both map to
            // Completed. A null State throws on ToLower before anything is stored.
            Caching.Notification.State notifyState = Caching.Notification.State.InProgress;
            switch (State.ToLower())
            {
                case "created":
                    notifyState = Caching.Notification.State.Created;
                    break;
                case "inprogress":
                    notifyState = Caching.Notification.State.InProgress;
                    break;
                case "failed":
                    notifyState = Caching.Notification.State.Failed;
                    break;
                case "completed":
                    notifyState = Caching.Notification.State.Completed;
                    break;
            }
            // The stored user name comes from the request's authenticated identity, not from the
            // UserName argument.
            Caching.Notification.Add(Id, Area, ItemName, notifyState, Message, User.Identity.Name);
        }

        /// <summary>
        /// Get all cached notifications for the user.
        /// </summary>
        /// <param name="userName">Users name</param>
        /// <returns>List of Caching.Notification items</returns>
        [WebMethod(EnableSession = true)]
        public IList<Caching.Notification> GetNotifications(string userName)
        {
            List<Caching.Notification> notifications = new List<Caching.Notification>();
            IList<string> notificationKeys = Caching.GetNotificationKeys(userName);

            foreach (string key in notificationKeys)
            {
                // A key can return null or a non-notification value, so both checks are needed
                // before the cast.
                object item = Caching.GetNotification(key, userName);
                if (item != null)
                {
                    if (item is Caching.Notification)
                    {
                        notifications.Add((Caching.Notification)item);
                    }
                }
            }
            return notifications;
        }


        [WebMethod(EnableSession = true)]
        public bool HasActiveNotifications(string userName)
        {
            bool active = false;
            // When the global counter is zero or less, the method returns false without reading
            // any per-user keys.
            if (Caching.GlobalActiveNotifications > 0)
            {
                IList<string> notificationKeys = Caching.GetNotificationKeys(userName);

                // Compile a list of all nitifications for this user
                Dictionary<Guid, string> uniqueNotifications = new Dictionary<Guid, string>();
                foreach (string key in notificationKeys)
                {
                    object item = Caching.GetNotification(key, userName);
                    if (item != null)
                    {
                        if (item is Caching.Notification)
                        {
                            // The same ID can appear under several keys, so entries are merged by
                            // ID before any state is judged.
                            Caching.Notification notification = item as Caching.Notification;
                            Guid tmpKey = notification.ID;
                            string value = notification.StateEntry.ToString();

                            // Only use notification if it doesn't already exist in the dictionary list
                            // For notifications added to the list already, only update if 
                            // State is not "complete" or "failed"
                            if (uniqueNotifications.Keys.Contains(tmpKey))
                            {
                                // A value already at Completed or Failed is never replaced, so a
                                // finished ID stays finished. Otherwise the later key's state
                                // wins. For ID X seen as InProgress and then Completed, the result
                                // is Completed. Seen as Completed and then InProgress, it stays
                                // Completed.
                                if (uniqueNotifications[tmpKey] != Caching.Notification.State.Completed.ToString() &&
                                    uniqueNotifications[tmpKey] != Caching.Notification.State.Failed.ToString())
                                {
                                    uniqueNotifications[tmpKey] = value;
                                    uniqueNotifications.Remove(tmpKey);
                                    uniqueNotifications.Add(tmpKey, value);
                                }
                            }
                            else
                            {
                                uniqueNotifications.Add(tmpKey, value);
                            }
                        }
                    }
                }

                // The user is active if any merged ID ends in a state other than Completed or
                // Failed, such as Created or InProgress.
                foreach (KeyValuePair<Guid, string> entry in uniqueNotifications)
                {
                    if (entry.Value != Caching.Notification.State.Completed.ToString() && entry.Value != Caching.Notification.State.Failed.ToString())
                    {
                        active = true;
                        break;
                    }
                }

            }

            return active;
        }

        /// <summary>
        /// Get Text Notifications as "state|time message" strings.
        /// </summary>
        /// <param name="userName">Users name</param>
        /// <param name="dateTimeLaterThan">Only get messages later than the timestamp given as input</param>
        /// <returns>Array of notification texts</returns>
        [WebMethod(EnableSession = true)]
        public string[] GetTextNotifications(string userName, DateTime dateTimeLaterThan)
        {
            List<string> notifications = new List<string>();
            
            IList<string> notificationKeys = Caching.GetNotificationKeys(userName);
            foreach (string key in notificationKeys)
            {
                object item = Caching.GetNotification(key, userName);
                if (item != null)
                {
                    if (item is Caching.Notification)
                    {
                        Caching.Notification notification = item as Caching.Notification;
                        // The comparison is strict, so a notification stamped exactly at
                        // dateTimeLaterThan is left out. A client can pass back the last time it
                        // saw and get only newer entries.
                        if (notification.TimeStamp > dateTimeLaterThan)
                        {
                            // Builds strings like "Completed|14:05:10 Import done". The time comes
                            // from ToLongTimeString, so its format follows the server's current
                            // culture.
                            notifications.Add(notification.StateEntry.ToString() + "|" + notification.TimeStamp.ToLongTimeString() + " " + notification.Message);
                        }
                    }
                }
            }
            
            // The list is copied into an array of exactly Count items to match the string[] return
            // type.
            string[] items = new string[notifications.Count];
            notifications.CopyTo(items, 0);

            return items;
        }
    }
}
