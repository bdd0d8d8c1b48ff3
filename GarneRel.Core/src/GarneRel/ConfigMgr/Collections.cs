/*
 * Reads collection data from the Configuration Manager SQL views and reads and writes the
 * maintenance windows stored on a collection through the WMI provider. Each window kind has its
 * own subclass of MaintainceWindows, which builds one schedule token of its kind and serializes it
 * to a schedule string with SMS_ScheduleMethods. The shared base methods then write that string,
 * with name, description, enabled flag and window type, into the ServiceWindows array of the
 * collection's SMS_CollectionSettings instance. GetMaintainceWindows runs the other way: it parses
 * each stored schedule string back into tokens and picks the subclass from the class of the first
 * token. A caller sets the fields, calls create or UpdateSchedule on a subclass, and each such
 * call opens and closes its own connection.
 */
namespace GarneRel.ConfigMgr
{
    using GarneRel.Core;
    using GarneRel.Core.DAL;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Serves only as a container for the static SQL helper, the two literal-escaping helpers and
    /// the nested classes, which reach those private static members through the enclosing type.
    /// </summary>
    public class Collections
    {

        /// <summary>
        /// Built once, when the type is first used, from Settings.ConfigMgr_DBConnString, and
        /// shared by every static SQL query in the nested classes; the WMI methods do not use it.
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(Settings.ConfigMgr_DBConnString);

        /// <summary>
        /// Makes a value safe to embed inside single quotes in a SQL statement by doubling each
        /// quote, so O'Neil becomes O''Neil; null is treated as an empty string, so the query still
        /// runs and simply matches an empty value.
        /// </summary>
        static string EscapeSqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Escapes a value for a single-quoted WQL string or object path: backslashes are doubled
        /// first and then each quote gets a backslash. The order matters, because escaping quotes
        /// first would have their new backslashes doubled again. For example, a\b'c becomes
        /// a\\b\'c. Null becomes an empty string.
        /// </summary>
        static string EscapeWqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #region Nested Classes

        /// <summary>
        /// A lightweight id and name pair for one collection, filled only from SQL result rows by
        /// the static query methods below.
        /// </summary>
        [Serializable]
        public class collection 
        {
            private string _id;
            public string Id
            {
                get { return _id; }
                set { _id = value; }
            }
            private string _name;
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// Private, so instances come only from GetCollectionFromParent and
            /// GetServiceWindowCollection.
            /// </summary>
            private collection(string newId, string newName)
            {
                Id = newId;
                Name = newName;
            }

            /// <summary>
            /// Returns the direct child collections of the given parent collection, one entry per
            /// row of the join; the list is empty, not null, when the parent has no children or
            /// does not exist.
            /// </summary>
            public static IList<collection> GetCollectionFromParent(string collectionID)
            {
                IList<collection> returnValue = new List<collection>(); 
                // The link view holds parent and child ids only, so it is joined to v_Collection
                // on the child id to get each child's name; the id is escaped before being placed
                // in the quoted literal.
                string sqlStmt = " SELECT CollectionID, Name ,parentCollectionID, subCollectionID from v_CollectToSubCollect" +
                                "  join v_Collection on v_CollectToSubCollect.subCollectionID =v_Collection.CollectionID" +
                                " where parentCollectionID='" + EscapeSqlLiteral(collectionID) + "'";

                // Execute query
                DataTable dtResult = SqlHelper.ExecuteDataTable(sqlStmt);
                // Only CollectionID and Name are kept; the parent and child id columns in the
                // result are read by the query but not stored.
                foreach (DataRow row in dtResult.Rows)
                {
                    returnValue.Add(new collection(row["CollectionID"].ToString(), row["Name"].ToString()));
                }

                return returnValue;
            }

            /// <summary>
            /// //Goes through the v_Collection table and returns the Service Window collection.
            /// </summary>
            public static collection GetServiceWindowCollection()
            {
                collection returnObj = null;

                // The name to look up comes from Settings.ServiceWindowCollection, not from a
                // parameter, and is escaped like any other literal; NOLOCK lets the read go ahead
                // without waiting on locks held by writers.
                string strCmd = "SELECT col.CollectionID, col.Name FROM v_Collection col WITH (NOLOCK) where Name='" + EscapeSqlLiteral(Settings.ServiceWindowCollection) +"'";

                DataTable table = SqlHelper.ExecuteDataTable(strCmd);

                // Each row overwrites the previous result, so when several collections share the
                // name the last row returned wins; with no rows the method returns null.
                foreach (DataRow row in table.Rows)
                {
                    returnObj = new collection(row["CollectionID"].ToString(), row["Name"].ToString());
                }
                return returnObj;
            }
        }

        /// <summary>
        /// Base type for one maintenance window on one collection. It holds the values written into
        /// an SMS_ServiceWindow entry and the shared logic to add or change that entry in the
        /// collection's settings. Subclasses supply the schedule string through their own
        /// GetScheduleToken before calling the base write methods.
        /// </summary>
        public class MaintainceWindows
        {
            /// <summary>
            /// Identifies the existing entry that ChangeMaintenanceWindowProperties should edit; it
            /// is filled when windows are read back and by UpdateSchedule, and is not written by
            /// CreateMaintenanceWindow.
            /// </summary>
            public string ServiceWindowID;

            /// <summary>
            /// The serialized schedule produced by GetTokenAsString; it must be set before
            /// CreateMaintenanceWindow or ChangeMaintenanceWindowProperties, which copy it as is.
            /// </summary>
            public string ServiceWindowSchedules;

            /// <summary>
            /// Set to true by the protected constructor and copied into the IsEnabled property of
            /// the window on every create or change; nothing in this type sets it to false.
            /// </summary>
            bool IsEnabled;

            public string Name;

            public bool isGMT;

            public string Description;

            /// <summary>
            /// Length of the window; the subclasses split it into DayDuration, HourDuration and
            /// MinuteDuration token fields, so any seconds are dropped.
            /// </summary>
            public TimeSpan Duration;

            public DateTime StartTime;

            /// <summary>
            /// Holds a ReccurenceType value as a uint; it is stored here but not written to the
            /// site by the methods in this type.
            /// </summary>
            public uint EnumReccurenceType;

            /// <summary>
            /// Holds a ServiceWindowType value as an integer and is written to the window's
            /// ServiceWindowType property.
            /// </summary>
            public Int32 EnumServiceWindowType;
            /// <summary>
            /// Id of the collection whose SMS_CollectionSettings instance is read and updated; set
            /// only through the constructor.
            /// </summary>
            string collectionId;

            /// <summary>
            /// Integer codes written to ServiceWindowType. GENERAL is 1, SoftwareUpdates is 4 and
            /// OSD is 5; values read back from the site are cast to this enum without a range
            /// check.
            /// </summary>
            public enum ServiceWindowType : int
            {
                GENERAL = 1,
                OSD = 5,
                SoftwareUpdates = 4,
            }

            /// <summary>
            /// Recurrence kinds numbered 1 to 5; the value is kept in EnumReccurenceType.
            /// </summary>
            public enum ReccurenceType : uint
            {
                None = 1,
                DAILY = 2,
                WEEKLY = 3,
                MONTHLYBYWEEKDAY = 4,
                MONTHLYBYDATE = 5,
            }
            /// <summary>
            /// Private and empty, so a window can only be built through the protected constructor
            /// of a subclass.
            /// </summary>
            MaintainceWindows()
            { }

            /// <summary>
            /// Stores the caller's values, forces IsEnabled to true and converts both enums to
            /// their numeric fields; ServiceWindowID and ServiceWindowSchedules are left unset for
            /// the caller or subclass to fill.
            /// </summary>
            protected MaintainceWindows(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ReccurenceType newReccurenceType,
                ServiceWindowType newServiceWindowType,
                string newCollectionId)
            {
                Name = newName;
                Description = newDescription;
                Duration = newDuration;
                isGMT = newIsGMT;
                IsEnabled = true;
                StartTime = newStarTime;
                EnumReccurenceType = (uint)newReccurenceType;
                EnumServiceWindowType = (Int32)newServiceWindowType;
                collectionId = newCollectionId;
            }

            /// <summary>
            /// Appends a new window to the collection by read-modify-write: load the settings
            /// instance, copy out its current ServiceWindows array, add one embedded
            /// SMS_ServiceWindow, write the whole array back and commit with Put. An SmsException
            /// is logged and rethrown, so on the success path the result is always true.
            /// </summary>
            public bool CreateMaintenanceWindow(WqlConnectionManager connection)
            {
                try
                {
                    List<IResultObject> newServiceWindows = new List<IResultObject>();
                    // The settings instance is addressed by its key path with the escaped
                    // collection id; a collection with no settings instance fails here.
                    IResultObject collectionRO = connection.GetInstance("SMS_CollectionSettings.CollectionID='" + EscapeWqlLiteral(collectionId) + "'");
                    // The returned list replaces the empty list created above, so existing windows
                    // are kept and the new one is added after them.
                    newServiceWindows = collectionRO.GetArrayItems("ServiceWindows");

                    // An embedded instance is created because a service window lives only inside
                    // the settings array, not as a standalone object.
                    IResultObject serviceWindow = connection.CreateEmbeddedObjectInstance("SMS_ServiceWindow");
                    serviceWindow["Name"].StringValue = Name;
                    serviceWindow["Description"].StringValue = Description;
                    serviceWindow["ServiceWindowSchedules"].StringValue = ServiceWindowSchedules;
                    serviceWindow["IsEnabled"].BooleanValue = IsEnabled;
                    serviceWindow["ServiceWindowType"].IntegerValue = EnumServiceWindowType;
                    
                    newServiceWindows.Add(serviceWindow);
                    // Editing the local list alone changes nothing on the site; the array must be
                    // written back onto the instance and then committed with Put.
                    collectionRO.SetArrayItems("ServiceWindows", newServiceWindows);
                    collectionRO.Put();
                    return true; //Sucess
                }
                catch (SmsException e)
                {
                    // Prints the inner exception's message before the exception goes on to the
                    // caller unchanged.
                    Console.Out.WriteLine("Failed. Error: " + e.InnerException.Message);
                    throw; //not success
                }
            }

            /// <summary>
            /// Rewrites the stored window whose ServiceWindowID equals this object's
            /// ServiceWindowID with the current field values, then writes the whole array back and
            /// commits. If no entry matches, the unchanged array is written and the method still
            /// returns true. Unlike CreateMaintenanceWindow, an SmsException here yields false
            /// rather than being rethrown.
            /// </summary>
            public bool ChangeMaintenanceWindowProperties(WqlConnectionManager connection)
            {
                try
                {
                    List<IResultObject> newServiceWindows = new List<IResultObject>();
                    IResultObject collectionRO = connection.GetInstance("SMS_CollectionSettings.CollectionID='" + EscapeWqlLiteral(collectionId) + "'");
                    newServiceWindows = collectionRO.GetArrayItems("ServiceWindows");
                    foreach (IResultObject serviceWindow in newServiceWindows)
                    {
                        // The match is an exact, case-sensitive string comparison; the loop stops
                        // at the first match, so at most one entry is changed.
                        if (serviceWindow["ServiceWindowID"].StringValue == this.ServiceWindowID)
                        {
                            serviceWindow["Name"].StringValue = Name;
                            serviceWindow["Description"].StringValue = Description;
                            serviceWindow["ServiceWindowSchedules"].StringValue = ServiceWindowSchedules;
                            serviceWindow["IsEnabled"].BooleanValue = IsEnabled;
                            serviceWindow["ServiceWindowType"].IntegerValue = EnumServiceWindowType;
                            break;
                        }
                    }
                    
                    // The entries were changed in place inside the list, so setting the same list
                    // back onto the instance and calling Put is what makes the edit persist.
                    collectionRO.SetArrayItems("ServiceWindows", newServiceWindows);
                    collectionRO.Put();
                    return true; //Sucess
                }
                catch (SmsException e)
                {
                    Console.Out.WriteLine("Failed. Error: " + e.InnerException.Message);
                    // The error is printed first, so the caller gets only false with no exception
                    // detail.
                    return false; //not success
                }
            }

            /// <summary>
            /// Asks the site's SMS_ScheduleMethods.WriteToString to serialize the token list into
            /// one schedule string. A ReturnValue of 0 means success and yields StringData; any
            /// other value yields an empty string, which callers then store as the schedule.
            /// </summary>
            public string GetTokenAsString(List<IResultObject> scheduleTokens, WqlConnectionManager connection)
            {
                // Create the Parameter list
                Dictionary<string, Object> scheduleTokenParams = new Dictionary<string, Object>();
                scheduleTokenParams["TokenData"] = scheduleTokens;

                // Convert the schedule tokens to their string form
                IResultObject methodOutput = null;
                methodOutput = connection.ExecuteMethod
                    ("SMS_ScheduleMethods", "WriteToString", scheduleTokenParams);

                // Only the return code is checked; the method does not throw on a nonzero code.
                if (methodOutput["ReturnValue"].IntegerValue == 0)
                {
                    return methodOutput["StringData"].StringValue;
                }
                else
                    return "";
            }

            /// <summary>
            /// Rebuilds a window length from a schedule token's day, hour and minute fields, with
            /// seconds set to zero; for example DayDuration 0, HourDuration 2 and MinuteDuration 30
            /// give 02:30:00. It reverses the split made by the subclasses' GetScheduleToken.
            /// </summary>
            public static TimeSpan GetTimespan(IResultObject recurInterval)
            {
                TimeSpan tempTimeSpan = new TimeSpan(
                        recurInterval["DayDuration"].IntegerValue,
                        recurInterval["HourDuration"].IntegerValue,
                        recurInterval["MinuteDuration"].IntegerValue,
                        0
                        );
                return tempTimeSpan;
            }

            /// <summary>
            /// Reverses GetTokenAsString: SMS_ScheduleMethods.ReadFromString parses a stored
            /// schedule string and its TokenData array is returned. The return code is not checked
            /// here.
            /// </summary>
            public static IList<IResultObject> GetTokenFromString(string scheduleTokenString, WqlConnectionManager connection)
            {
                Dictionary<string, Object> scheduleTokenStringParam = new Dictionary<string, Object>();
                scheduleTokenStringParam["StringData"] = scheduleTokenString;

                // Convert the schedule string back to schedule tokens
                IResultObject methodOutput = null;
                methodOutput = connection.ExecuteMethod("SMS_ScheduleMethods", "ReadFromString", scheduleTokenStringParam);
                return methodOutput.GetArrayItems("TokenData");
            }

            /// <summary>
            /// Loads every maintenance window of a collection and turns each one into the matching
            /// subclass. It opens its own connection and closes it in the finally block. A missing
            /// settings instance gives an empty list after a console message, and an SmsException
            /// is logged and rethrown.
            /// </summary>
            public static IList<MaintainceWindows> GetMaintainceWindows(string collectionId) 
            {
                Connection conn = null;
                IList<MaintainceWindows> listMaintainceWindows = new List<MaintainceWindows>();
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    IResultObject exists = null;
                    // This query only tests whether a settings instance exists; the last result
                    // seen is kept, and the instance is loaded again by key below.
                    IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery("Select * from SMS_CollectionSettings where CollectionID='" + EscapeWqlLiteral(collectionId) + "'");
                    foreach (IResultObject result in results)
                    {
                        exists = result;
                    }

                    // With no settings instance there is nothing to read, so the empty list is
                    // returned.
                    if (exists == null)
                    {
                        System.Console.WriteLine("There are no maintenance windows for collection: " + collectionId);
                    }
                    else
                    {
                        IList<IResultObject> newServiceWindows = new List<IResultObject>();
                        // Loading the instance by key gives the full ServiceWindows array, which
                        // the query result is not relied on to hold.
                        IResultObject collectionRO = conn.WqlConnection.GetInstance("SMS_CollectionSettings.CollectionID='" + EscapeWqlLiteral(collectionId) + "'");
                        newServiceWindows = collectionRO.GetArrayItems("ServiceWindows");
                        foreach (IResultObject serviceWindow in newServiceWindows)
                        {
                            string newWindowName = serviceWindow["Name"].StringValue;
                            string newDescription = serviceWindow["Description"].StringValue;
                            string newServiceWindowID = serviceWindow["ServiceWindowID"].StringValue;
                            string newServiceWindowSchedules = serviceWindow["ServiceWindowSchedules"].StringValue;
                            bool isEnabled = serviceWindow["IsEnabled"].BooleanValue;
                            // The stored type code is cast straight to the enum, so an unlisted
                            // code stays as its raw number.
                            MaintainceWindows.ServiceWindowType serviceWindowType = (MaintainceWindows.ServiceWindowType)serviceWindow["ServiceWindowType"].IntegerValue;

                            //Performs the Reverse from Schedulestring as String to IList<IResultObject> schedule tokens to MaintainceWindows List
                            IList<IResultObject> scheduleTokens = GetTokenFromString(serviceWindow["ServiceWindowSchedules"].StringValue, conn.WqlConnection);
                            // Only the first token of each schedule decides the subclass and
                            // supplies start time, GMT flag and duration; a schedule with no
                            // tokens fails here, and any further tokens are ignored.
                            IResultObject scheduleToken = scheduleTokens[0];
                            DateTime startTime = scheduleToken["StartTime"].DateTimeValue;
                            bool isGMT = scheduleToken["IsGMT"].BooleanValue;
                                
                            //cast to right maintaincewindow
                            if (scheduleToken.ObjectClass.ToLower() == "SMS_ST_NonRecurring".ToLower())
                            {
                                //MaintainceWindowsNone
                                MaintainceWindowsNone calledWindow = new MaintainceWindowsNone(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId);
                                // The id and the original schedule string are copied after
                                // construction, because no subclass constructor takes them; the id
                                // is what UpdateSchedule later uses to find this entry again.
                                calledWindow.ServiceWindowID = newServiceWindowID;
                                calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                listMaintainceWindows.Add(calledWindow);
                            }
                            else if (scheduleToken.ObjectClass.ToLower() == "SMS_ST_RecurInterval".ToLower())
                            {
                                //MaintainceWindowsDaily
                                Int32 daySpan = scheduleToken["DaySpan"].IntegerValue;
                                // A SMS_ST_RecurInterval token maps to the daily window, with
                                // DaySpan as the number of days between occurrences.
                                MaintainceWindowsDaily calledWindow = new MaintainceWindowsDaily(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, daySpan);
                                calledWindow.ServiceWindowID = newServiceWindowID;
                                calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                listMaintainceWindows.Add(calledWindow);
                            }
                            else if (scheduleToken.ObjectClass.ToLower() == "SMS_ST_RecurWeekly".ToLower())
                            {
                                //MaintainceWindowsWeekly
                                MaintainceWindowsWeekly.weekDays weekday = (MaintainceWindowsWeekly.weekDays)scheduleToken["Day"].IntegerValue;
                                // ForNumberOfWeeks becomes RecurEvery, and Day, numbered Sunday 1
                                // to Saturday 7, becomes Weekday.
                                Int32 forNumberOfWeeks = scheduleToken["ForNumberOfWeeks"].IntegerValue;
                                MaintainceWindowsWeekly calledWindow = new MaintainceWindowsWeekly(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, forNumberOfWeeks, weekday);
                                calledWindow.ServiceWindowID = newServiceWindowID;
                                calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                listMaintainceWindows.Add(calledWindow);
                            }
                            else if (scheduleToken.ObjectClass.ToLower() == "SMS_ST_RecurMonthlyByWeekday".ToLower())
                            {
                                // A by-weekday token whose Day is 0 is read as a last-day-of-month
                                // window; any other Day gives the week-order window.
                                if (scheduleToken["Day"].IntegerValue == 0)
                                {
                                    //MaintainceWindowsMonthlyLastDayOfTheMonth
                                    Int32 forNumberOfMonths = scheduleToken["ForNumberOfMonths"].IntegerValue;
                                    MaintainceWindowsMonthlyLastDayOfTheMonth calledWindow = new MaintainceWindowsMonthlyLastDayOfTheMonth(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, forNumberOfMonths);
                                    calledWindow.ServiceWindowID = newServiceWindowID;
                                    calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                    listMaintainceWindows.Add(calledWindow);
                                }
                                else
                                {
                                    //MaintainceWindowsMonthlyByWeedorder
                                    Int32 forNumberOfMonths = scheduleToken["ForNumberOfMonths"].IntegerValue;
                                    MaintainceWindowsMonthlyByWeedorder.EnumWeekDays weekDays = (MaintainceWindowsMonthlyByWeedorder.EnumWeekDays)scheduleToken["Day"].IntegerValue;
                                    // The site numbers WeekOrder with Last = 0 and First = 1, so
                                    // it is shifted by one onto WeekIndex.
                                    MaintainceWindowsMonthlyByWeedorder.WeekIndex weekOrder = (MaintainceWindowsMonthlyByWeedorder.WeekIndex)((scheduleToken["WeekOrder"].IntegerValue + 4) % 5);
                                    // With the shift above, a stored WeekOrder of 1 gives (1 + 4)
                                    // % 5 = 0, First, and a stored 0 gives 4, Last; the token's
                                    // Day becomes the week-day value.
                                    MaintainceWindowsMonthlyByWeedorder calledWindow = new MaintainceWindowsMonthlyByWeedorder(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, weekOrder, weekDays, forNumberOfMonths);
                                    calledWindow.ServiceWindowID = newServiceWindowID;
                                    calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                    listMaintainceWindows.Add(calledWindow);
                                }
                            }
                            else if (scheduleToken.ObjectClass.ToLower() == "SMS_ST_RecurMonthlyByDate".ToLower())
                            {
                                Int32 monthDay = scheduleToken["MonthDay"].IntegerValue;
                                Int32 forNumberOfMonths = scheduleToken["ForNumberOfMonths"].IntegerValue;
                                // A MonthDay of 0 is the form
                                // MaintainceWindowsMonthlyLastDayOfTheMonth writes, since it
                                // leaves MonthDay unassigned, so it maps back to that class; any
                                // other day gives the by-date window.
                                if (monthDay == 0)
                                {
                                    MaintainceWindowsMonthlyLastDayOfTheMonth calledWindow = new MaintainceWindowsMonthlyLastDayOfTheMonth(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, forNumberOfMonths);
                                    calledWindow.ServiceWindowID = newServiceWindowID;
                                    calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                    listMaintainceWindows.Add(calledWindow);
                                }
                                else
                                {
                                    MaintainceWindowsMonthlyByDate calledWindow = new MaintainceWindowsMonthlyByDate(newWindowName, newDescription, GetTimespan(scheduleToken), startTime, isGMT, serviceWindowType, collectionId, forNumberOfMonths, monthDay);
                                    calledWindow.ServiceWindowID = newServiceWindowID;
                                    calledWindow.ServiceWindowSchedules = newServiceWindowSchedules;
                                    listMaintainceWindows.Add(calledWindow);
                                }
                            }
                        }
                    }

                }
                catch (SmsException e)
                {
                    // Prints the inner exception's message and then rethrows, so the caller gets
                    // no partial list.
                    Console.Out.WriteLine("Failed. Error: " + e.InnerException.Message);
                    throw; //not success
                }
                finally
                {
                    // Runs on every path so the connection opened in this method is closed even
                    // when the read fails.
                    conn.WqlConnection.Close();
                }

                // Windows whose first token has a class not handled above are left out without any
                // message.
                return listMaintainceWindows;
            }
        }

        /// <summary>
        /// A window that happens once, at StartTime, for Duration, written as one
        /// SMS_ST_NonRecurring token.
        /// </summary>
        public class MaintainceWindowsNone : MaintainceWindows
        {
            public MaintainceWindowsNone(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
            }

            /// <summary>
            /// Opens its own connection, builds and serializes the schedule, sets a generated
            /// description and then appends the window. The schedule must be built before
            /// CreateMaintenanceWindow, which copies ServiceWindowSchedules. Any exception,
            /// including one rethrown by CreateMaintenanceWindow, becomes false.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    // The description passed to the constructor is replaced by generated text on
                    // the next line, so it is never written.
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs on " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Rewrites an existing window: the given id selects which entry of the collection's
            /// array is replaced, then the schedule is rebuilt from the current fields. Any
            /// exception gives false, and the connection is closed in the finally block.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    Description = "Occurs on " + StartTime.ToString();
                    // Must be set before ChangeMaintenanceWindowProperties runs, because that
                    // method finds the entry to edit by this id.
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Builds the single one-off token from the current fields and returns its serialized
            /// string, or an empty string if the site reports a failure.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleToken = connection.CreateEmbeddedObjectInstance("SMS_ST_NonRecurring");
                scheduleToken["IsGMT"].BooleanValue = isGMT;
                scheduleToken["StartTime"].DateTimeValue = StartTime;
                // Duration is split into its parts; for example 1 day 3 hours 15 minutes gives
                // DayDuration 1, HourDuration 3 and MinuteDuration 15.
                scheduleToken["DayDuration"].IntegerValue = Duration.Days;
                scheduleToken["HourDuration"].IntegerValue = Duration.Hours;
                scheduleToken["MinuteDuration"].IntegerValue = Duration.Minutes;
                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleToken);
                return GetTokenAsString(scheduleTokens, connection);
            }
        }
        /// <summary>
        /// A window that repeats every DaySpan days from StartTime, written as one
        /// SMS_ST_RecurInterval token.
        /// </summary>
        public class MaintainceWindowsDaily : MaintainceWindows
        {
            /// <summary>
            /// Number of days between occurrences; written to the token's DaySpan field and shown
            /// in the description.
            /// </summary>
            public Int32 DaySpan { get; set; }

            public MaintainceWindowsDaily(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId,
                Int32 newDayspan)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
                DaySpan = newDayspan;
            }

            /// <summary>
            /// Same steps as the other create methods: schedule string first, then description,
            /// then append through CreateMaintenanceWindow, with any exception turned into false
            /// and the connection closed in finally.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs every " + DaySpan.ToString() + " day(s) effective " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Replaces the entry whose ServiceWindowID is given with this window's current
            /// schedule and description; the id must be set before the base change method runs.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs every " + DaySpan.ToString() + " day(s) effective " + StartTime.ToString();
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Builds one SMS_ST_RecurInterval token and serializes it through GetTokenAsString.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleToken = null;
                scheduleToken = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurInterval");
                // Only the hour and minute parts of Duration are written into this token, along
                // with DaySpan, StartTime and the GMT flag.
                scheduleToken["HourDuration"].IntegerValue = Duration.Hours;
                scheduleToken["MinuteDuration"].IntegerValue = Duration.Minutes;
                scheduleToken["DaySpan"].IntegerValue = DaySpan;
                scheduleToken["StartTime"].DateTimeValue = StartTime;
                scheduleToken["IsGMT"].BooleanValue = isGMT;
                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleToken);

                return GetTokenAsString(scheduleTokens, connection);
            }
        }

        /// <summary>
        /// A window that repeats on one weekday every RecurEvery weeks, written as one
        /// SMS_ST_RecurWeekly token.
        /// </summary>
        public class MaintainceWindowsWeekly : MaintainceWindows
        {
            /// <summary>
            /// Numbered Sunday 1 to Saturday 7, the values written to and read from the token's Day
            /// field.
            /// </summary>
            public enum weekDays : int
            {
                Sunday = 1,
                Monday = 2,
                Tuesday = 3,
                Wednesday = 4,
                Thursday = 5,
                Friday = 6,
                Saturday = 7
            }
            /// <summary>
            /// Number of weeks between occurrences, written to ForNumberOfWeeks.
            /// </summary>
            public Int32 RecurEvery { get; set; }

            public weekDays Weekday { get; set; }

            public MaintainceWindowsWeekly(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId,
                Int32 newRecurEvery,
                weekDays newweekDays)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
                RecurEvery = newRecurEvery;
                Weekday = newweekDays;
            }

            /// <summary>
            /// Builds the weekly schedule, sets the generated description, and appends the window;
            /// any exception gives false and the connection is closed in finally.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs every " + RecurEvery.ToString() + " weeks(s) on " + Weekday.ToString() + " effective " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Points ServiceWindowID at the entry to replace, rebuilds the weekly schedule and
            /// description, and rewrites that entry; any exception gives false.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs every " + RecurEvery.ToString() + " weeks(s) on " + Weekday.ToString() + " effective " + StartTime.ToString();
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Builds one SMS_ST_RecurWeekly token from the current fields and returns its
            /// serialized string.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleTokenMonthlyDateBased = null;
                scheduleTokenMonthlyDateBased = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurWeekly");
                scheduleTokenMonthlyDateBased["DayDuration"].IntegerValue = Duration.Days;
                scheduleTokenMonthlyDateBased["HourDuration"].IntegerValue = Duration.Hours;
                scheduleTokenMonthlyDateBased["MinuteDuration"].IntegerValue = Duration.Minutes;
                // The enum's numeric value goes into Day unchanged, so Monday is written as 2.
                scheduleTokenMonthlyDateBased["Day"].IntegerValue = (Int32)Weekday;
                scheduleTokenMonthlyDateBased["ForNumberOfWeeks"].IntegerValue = RecurEvery;
                scheduleTokenMonthlyDateBased["StartTime"].DateTimeValue = StartTime;
                scheduleTokenMonthlyDateBased["IsGMT"].BooleanValue = isGMT;
                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleTokenMonthlyDateBased);

                return GetTokenAsString(scheduleTokens, connection);
            }
        }
        /// <summary>
        /// A window on a fixed day number of the month every ForNumberOfMonths months, written as
        /// one SMS_ST_RecurMonthlyByDate token.
        /// </summary>
        public class MaintainceWindowsMonthlyByDate : MaintainceWindows
        {
            public Int32 ForNumberOfMonths { get; set; }

            /// <summary>
            /// Day of the month written to MonthDay; a value of 0 is read back by
            /// GetMaintainceWindows as a last-day-of-month window instead of this class.
            /// </summary>
            public Int32 MonthDay { get; set; }

            public MaintainceWindowsMonthlyByDate(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId,
                Int32 newForNumberOfMonths,
                Int32 newMonthDay)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
                ForNumberOfMonths = newForNumberOfMonths;
                MonthDay = newMonthDay;
            }

            /// <summary>
            /// Builds the by-date schedule, sets the generated description, and appends the window;
            /// any exception gives false and the connection is closed in finally.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs day " + MonthDay.ToString() + " of every " + ForNumberOfMonths.ToString() + " month(s) effective " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Sets the id of the entry to replace, rebuilds the by-date schedule and description,
            /// and rewrites that entry; any exception gives false.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs day " + MonthDay.ToString() + " of every " + ForNumberOfMonths.ToString() + " month(s) effective " + StartTime.ToString();
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Builds one SMS_ST_RecurMonthlyByDate token with day, interval, start and duration,
            /// and returns its serialized string.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleTokenMonthlyDateBased = null;
                scheduleTokenMonthlyDateBased = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByDate");
                scheduleTokenMonthlyDateBased["DayDuration"].IntegerValue = Duration.Days;
                scheduleTokenMonthlyDateBased["HourDuration"].IntegerValue = Duration.Hours;
                scheduleTokenMonthlyDateBased["MinuteDuration"].IntegerValue = Duration.Minutes;
                scheduleTokenMonthlyDateBased["MonthDay"].IntegerValue = MonthDay;
                scheduleTokenMonthlyDateBased["ForNumberOfMonths"].IntegerValue = ForNumberOfMonths;
                scheduleTokenMonthlyDateBased["StartTime"].DateTimeValue = StartTime;
                scheduleTokenMonthlyDateBased["IsGMT"].BooleanValue = isGMT;

                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleTokenMonthlyDateBased);

                return GetTokenAsString(scheduleTokens, connection);
            }
        }
        /// <summary>
        /// A window on the last day of the month every ForNumberOfMonths months, stored as a
        /// SMS_ST_RecurMonthlyByDate token without a MonthDay.
        /// </summary>
        public class MaintainceWindowsMonthlyLastDayOfTheMonth : MaintainceWindows
        {
            /// <summary>
            /// Number of months between occurrences, written to ForNumberOfMonths.
            /// </summary>
            public Int32 ForNumberOfMonths { get; set; }
            public MaintainceWindowsMonthlyLastDayOfTheMonth(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId,
                Int32 newForNumberOfMonths)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
                ForNumberOfMonths = newForNumberOfMonths;
            }

            /// <summary>
            /// Builds the last-day schedule, sets the generated description, and appends the
            /// window; any exception gives false and the connection is closed in finally.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs the last day of every " + ForNumberOfMonths.ToString() + " months effective " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Sets the id of the entry to replace, rebuilds the last-day schedule and description,
            /// and rewrites that entry; any exception gives false.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs the last day of every " + ForNumberOfMonths.ToString() + " months effective " + StartTime.ToString();
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Same token class as the by-date window, but MonthDay is not assigned;
            /// GetMaintainceWindows maps a by-date token with MonthDay 0 back to this class.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleTokenMonthlyDateBased = null;
                scheduleTokenMonthlyDateBased = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByDate");
                scheduleTokenMonthlyDateBased["DayDuration"].IntegerValue = Duration.Days;
                scheduleTokenMonthlyDateBased["HourDuration"].IntegerValue = Duration.Hours;
                scheduleTokenMonthlyDateBased["MinuteDuration"].IntegerValue = Duration.Minutes;
                scheduleTokenMonthlyDateBased["ForNumberOfMonths"].IntegerValue = ForNumberOfMonths;
                scheduleTokenMonthlyDateBased["StartTime"].DateTimeValue = StartTime;
                scheduleTokenMonthlyDateBased["IsGMT"].BooleanValue = isGMT;
                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleTokenMonthlyDateBased);

                return GetTokenAsString(scheduleTokens, connection);
            }
        }
        /// <summary>
        /// A window on one weekday in a given week of the month, such as the second Tuesday, every
        /// ForNumberOfMonths months, written as one SMS_ST_RecurMonthlyByWeekday token.
        /// </summary>
        public class MaintainceWindowsMonthlyByWeedorder : MaintainceWindows
        {
            /// <summary>
            /// Starts at First = 0. The site numbers WeekOrder with Last = 0 and First = 1, so the
            /// value is shifted by one when written and when read back.
            /// </summary>
            public enum WeekIndex : int
            {
                First = 0,
                Second = 1,
                Third = 2,
                Fourth = 3,
                Last = 4
            }
            /// <summary>
            /// Numbered Sunday 1 to Saturday 7, written to the token's Day field unchanged.
            /// </summary>
            public enum EnumWeekDays : int
            {
                Sunday = 1,
                Monday = 2,
                Tuesday = 3,
                Wednesday = 4,
                Thursday = 5,
                Friday = 6,
                Saturday = 7
            }
            /// <summary>
            /// Which week of the month is meant; converted to the site's WeekOrder numbering when
            /// the token is built.
            /// </summary>
            public WeekIndex EnumWeekIndex { get; set; }

            public EnumWeekDays EnumEnumWeekDays { get; set; }

            public Int32 ForNumberOfMonths { get; set; }

            public MaintainceWindowsMonthlyByWeedorder(
                string newName,
                string newDescription,
                TimeSpan newDuration,
                DateTime newStarTime,
                bool newIsGMT,
                ServiceWindowType newServiceWindowType,
                string newCollectionId,
                WeekIndex newEnumWeekIndex,
                EnumWeekDays newEnumWeekDays,
                Int32 newForNumberOfMonths)
                : base(newName, newDescription, newDuration, newStarTime, newIsGMT, MaintainceWindows.ReccurenceType.None, newServiceWindowType, newCollectionId)
            {
                EnumWeekIndex = newEnumWeekIndex;
                EnumEnumWeekDays = newEnumWeekDays;
                ForNumberOfMonths = newForNumberOfMonths;
            }

            /// <summary>
            /// Builds the week-order schedule, sets a description such as "Occurs the Second
            /// Tuesday of every 1 month(s)", and appends the window; any exception gives false.
            /// </summary>
            public bool create()
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs the " + EnumWeekIndex.ToString() + " " + EnumEnumWeekDays.ToString() + " of every " + ForNumberOfMonths.ToString() + " month(s) effective " + StartTime.ToString();
                    return CreateMaintenanceWindow(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Sets the id of the entry to replace, rebuilds the week-order schedule and
            /// description, and rewrites that entry; any exception gives false.
            /// </summary>
            public bool UpdateSchedule(string newServiceWindowID)
            {
                Connection conn = null;
                try
                {
                    conn = new Connection();
                    conn.Connect();
                    ServiceWindowID = newServiceWindowID;
                    ServiceWindowSchedules = GetScheduleToken(conn.WqlConnection);
                    Description = "Occurs the " + EnumWeekIndex.ToString() + " " + EnumEnumWeekDays.ToString() + " of every " + ForNumberOfMonths.ToString() + " month(s) effective " + StartTime.ToString();
                    return ChangeMaintenanceWindowProperties(conn.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    conn.WqlConnection.Close();
                }
            }
            /// <summary>
            /// Builds one SMS_ST_RecurMonthlyByWeekday token from the current fields and returns
            /// its serialized string.
            /// </summary>
            string GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject scheduleTokenMonthlyDateBased = null;
                scheduleTokenMonthlyDateBased = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByWeekday");
                scheduleTokenMonthlyDateBased["DayDuration"].IntegerValue = Duration.Days;
                scheduleTokenMonthlyDateBased["HourDuration"].IntegerValue = Duration.Hours;
                scheduleTokenMonthlyDateBased["MinuteDuration"].IntegerValue = Duration.Minutes;
                scheduleTokenMonthlyDateBased["ForNumberOfMonths"].IntegerValue = ForNumberOfMonths;
                scheduleTokenMonthlyDateBased["Day"].IntegerValue = (Int32)EnumEnumWeekDays;
                // Adding one and taking the remainder maps First 0 to 1, Fourth 3 to 4 and Last 4
                // to 0, matching the decoding in GetMaintainceWindows.
                scheduleTokenMonthlyDateBased["WeekOrder"].IntegerValue = ((Int32)EnumWeekIndex + 1) % 5;
                scheduleTokenMonthlyDateBased["StartTime"].DateTimeValue = StartTime;
                scheduleTokenMonthlyDateBased["IsGMT"].BooleanValue = isGMT;
                List<IResultObject> scheduleTokens = new List<IResultObject>();
                scheduleTokens.Add(scheduleTokenMonthlyDateBased);

                return GetTokenAsString(scheduleTokens, connection);
            }
        }

        #endregion
    }
}
