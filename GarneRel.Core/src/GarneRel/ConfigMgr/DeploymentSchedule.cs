/*
 * Models the assigned schedules of a Configuration Manager advertisement and reads and writes them
 * through the provider's WqlConnectionManager. Schedule is the shared base. It holds the start
 * time, GMT flag, target advertisement ID and provider token. It also appends or replaces tokens
 * in the advertisement's AssignedSchedule array and converts tokens to and from their string form
 * via SMS_ScheduleMethods. Each subclass maps its values onto one SMS_ST_* token class, builds
 * that token, and sets a display string in its constructor. GetSchedules runs the reverse path,
 * turning each stored token back into the matching subclass. Callers construct a subclass with its
 * values, then call create or UpdateSchedule, which build the token into the token field before
 * touching the advertisement.
 */
namespace GarneRel.ConfigMgr
{
    using GarneRel.Core;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// describes the SMS_Advertisement class:
    ///     1)  SMS_Advert 
    ///         with colunn : 
    ///             +------------------+------------+---------------+
    ///             | Column_name      | Datatype   | Permitted     |
    ///             |                  |            | content       |
    ///             +------------------+------------+---------------+
    ///             | AdvertFlags      | int        | bitmask 
    ///    &gt;SMSAdvertFlags.IMMEDIATE                          = 0x00000020ul,
    ///     SMSAdvertFlags.ONSYSTEMSTARTUP                    = 0x00000100ul,
    ///     SMSAdvertFlags.ONUSERLOGON                        = 0x00000200ul,
    ///     SMSAdvertFlags.ONUSERLOGOFF                       = 0x00000400ul,
    ///     SMSAdvertFlags.WINDOWS_CE                         = 0x00008000ul,
    ///     SMSAdvertFlags.DONOT_FALLBACK                     = 0x00020000ul,
    ///     SMSAdvertFlags.ENABLE_TS_FROM_CD_AND_PXE          = 0x00040000ul,
    ///     SMSAdvertFlags.OVERRIDE_SERVICE_WINDOWS           = 0x00100000ul,
    ///     SMSAdvertFlags.REBOOT_OUTSIDE_OF_SERVICE_WINDOWS  = 0x00200000ul,
    ///     SMSAdvertFlags.WAKE_ON_LAN_ENABLED                = 0x00400000ul,
    ///     SMSAdvertFlags.SHOW_PROGRESS                      = 0x00800000ul,
    ///     SMSAdvertFlags.NO_DISPLAY                         = 0x02000000ul,
    ///     SMSAdvertFlags.ONSLOWNET                          = 0x04000000ul,
    ///    &lt; |use bitmask
    ///            see DeploymentSchedule.advertflags
    ///             +------------------+------------+---------------+
    ///             | Description      | String 1024| ??            |
    ///             +------------------+------------+---------------+
    ///             | SourceSite       | String 8   | ??            |          
    ///             +------------------+------------+---------------+
    ///             | SourceForest     | String ?   | ??            |
    ///             +------------------+------------+---------------+
    ///             | SoftwareName     | String ?   | ??            |
    ///             +------------------+------------+---------------+             
    ///             | SoftwareVersion  | int        |               |
    ///             +------------------+------------+---------------+
    ///             | ProgramName      | String 255 |               |
    ///             +------------------+------------+---------------+
    ///             | ProgramFlags     | int        |               |
    ///             +------------------+------------+---------------+
    ///             | CollectionID     |            | "??"          |
    ///             +------------------+------------+---------------+
    ///             | IncludeSubCol    | bool       |response Yes/No|
    ///             +------------------+------------+---------------+
    ///             | AdvertisementTime| DateTime   |               |
    ///             +------------------+------------+---------------+
    ///    
    ///     example:
    ///         instance of SMS_Advertisement
    ///        {
    ///            AdvertisementFlags = 573440;
    ///            AdvertisementID = "TST00004";
    ///            AdvertisementTime = "20030627193208.520000+240";
    ///            CollectionID = "TST00006";
    ///            Comment = "";
    ///            Description = "";
    ///            MandatoryCountdown = 1024;
    ///            MandatoryDelay = 0;
    ///            PackageID = "TST00007";
    ///            ProgramFlags = 557056;
    ///            ProgramName = "calc.exe";
    ///            SoftwareName = "";
    ///            SoftwareVersion = 1;
    ///            SourceForest = "";
    ///            SourceID = 309287770;
    ///            SourceSite = "TST";
    ///            SourceVersion = 1;
    ///        };
    /// </summary>
    public class DeploymentSchedule
    {
        #region Advert Flag Constants
        /// <summary>
        /// constant for advertflags.IMMEDIATE = 0x00000020ul);
        /// </summary>
        public const int IMMEDIATE = 0x00000020;
        /// <summary>
        /// constant for advertflags.onsystemstartup = 0x00000100ul
        /// </summary>
        public const int ONSYSTEMSTARTUP = 0x00000100;
        /// <summary>
        /// constant for advertflags.onuserlogon = 0x00000200ul,
        /// </summary>
        public const int ONUSERLOGON = 0x00000200;
        /// <summary>
        /// constant for advertflags.onuserlogoff = 0x00000400ul,
        /// </summary>
        public const int ONUSERLOGOFF = 0x00000400;
        /// <summary>
        /// advertflags.windows_ce = 0x00008000ul
        /// </summary>
        public const int WINDOWS_CE = 0x00008000;
        /// <summary>
        /// advertflags.donot_fallback = 0x00020000ul,
        /// </summary>
        public const int DONOT_FALLBACK = 0x00020000;
        /// <summary>
        /// advertflags.enable_ts_from_cd_and_pxe = 0x00040000ul,
        /// </summary>
        public const int ENABLE_TS_FROM_CD_AND_PXE = 0x00040000;
        /// <summary>
        /// advertflags.override_service_windows = 0x00100000ul,
        /// </summary>
        public const int OVERRIDE_SERVICE_WINDOWS = 0x00100000;
        /// <summary>
        /// advertflags.reboot_outside_of_service_windows = 0x00200000ul,
        /// </summary>
        public const int REBOOT_OUTSIDE_OF_SERVICE_WINDOWS = 0x00200000;
        /// <summary>
        /// advertflags.wake_on_lan_enabled = 0x00400000ul,
        /// </summary>
        public const int WAKE_ON_LAN_ENABLED = 0x00400000;
        /// <summary>
        /// advertflags.show_progress = 0x00800000ul,
        /// </summary>
        public const int SHOW_PROGRESS = 0x00800000;
        /// <summary>
        /// advertflags.no_display = 0x02000000ul,
        /// </summary>
        public const int NO_DISPLAY = 0x02000000;
        /// <summary>
        /// advertflags.onslownet = 0x04000000ul
        /// </summary>
        public const int ONSLOWNET = 0x04000000;
        #endregion

        /// <summary>
        /// contains all Schedule Token the xyz.Schedule.create() allows to place.
        /// also fetches already existing once.
        /// </summary>
        public class Schedule
        {
            /// <summary>
            /// The provider token this object writes to the advertisement. create and
            /// UpdateSchedule assign it from the subclass's GetScheduleToken before calling
            /// CreateDeploymentAssignment or ChangeDeploymentAssignment, which append whatever it
            /// holds to AssignedSchedule, so it must be set before either of those runs. In
            /// GetSchedules only the non-recurring branch stores the read token here.
            /// </summary>
            public IResultObject token;
            /// <summary>
            /// String form of the token as produced by the WriteToString call in GetTokenAsString.
            /// GetSchedules fills it for each schedule it reads, and it is the kind of value
            /// UpdateSchedule and ChangeDeploymentAssignment expect when naming the schedule to
            /// replace.
            /// </summary>
            public string tokenString;
            /// <summary>
            /// Copied into the token's IsGMT property by every subclass's GetScheduleToken, and
            /// read back from it by GetSchedules.
            /// </summary>
            public bool isGMT;
            /// <summary>
            /// Human-readable summary set once in each subclass constructor from that constructor's
            /// values; it is not refreshed when properties are changed through their setters
            /// afterwards.
            /// </summary>
            public string DisplayString;

            /// <summary>
            /// Written unchanged into the token's StartTime property; GetSchedules fills it with
            /// DateTime.Parse applied to the token's StartTime text.
            /// </summary>
            public DateTime StartTime;
            /// <summary>
            /// Holds the ReccurenceType passed to the base constructor as its unsigned integer
            /// value.
            /// </summary>
            public uint EnumReccurenceType;
            /// <summary>
            /// Advertisement ID used as the key in the SMS_Advertisement object path that
            /// CreateDeploymentAssignment and ChangeDeploymentAssignment load and update; it is set
            /// only through the constructor.
            /// </summary>
            private string DeploymentId;


            /// <summary>
            /// Private parameterless constructor keeps every instance going through the protected
            /// constructor, so each schedule always carries a start time, GMT flag, recurrence type
            /// and advertisement ID.
            /// </summary>
            private Schedule() { }
            /// <summary>
            /// Called by each subclass through base(...); the subclass then sets its own recurrence
            /// values and its display string.
            /// </summary>
            protected Schedule(DateTime newStarTime, bool newIsGMT, ReccurenceType newReccurenceType, string newDeploymentId)
            {
                isGMT = newIsGMT;
                StartTime = newStarTime;
                EnumReccurenceType = (uint)newReccurenceType;
                DeploymentId = newDeploymentId;
            }

            /// <summary>
            /// escapes a key value for use inside a quoted WMI object path.
            /// </summary>
            private static string EscapeKeyValue(string value)
            {
                // Null passes through unchanged; concatenated into the object path it contributes
                // no text, leaving an empty key value between the quotes.
                if (value == null)
                {
                    return value;
                }
                // Backslashes are doubled before quotes are escaped, because the other order would
                // double the backslash just placed in front of each quote. For example the input
                // a'b\c becomes a\'b\\c.
                return value.Replace("\\", "\\\\").Replace("'", "\\'");
            }

            /// <summary>
            /// Appends this.token to the advertisement's existing AssignedSchedule array and saves
            /// it. It loads the SMS_Advertisement instance keyed by DeploymentId over a Connection
            /// it opens itself, refreshes it with Get, adds the token at the end of the list, turns
            /// AssignedScheduleEnabled on and calls Put. Existing schedules are kept, and nothing
            /// here checks for an equal token already present. Returns true on success and false if
            /// any step throws.
            /// </summary>
            public bool CreateDeploymentAssignment(WqlConnectionManager connection)
            {
                try
                {
                    Connection c = new Connection();

                    c.Connect();
                    // The key is escaped so that a quote or backslash in the ID stays part of the
                    // quoted value.
                    IResultObject deployment = c.WqlConnection.GetInstance(@"SMS_Advertisement.AdvertisementID='" + EscapeKeyValue(this.DeploymentId) + "'");
                    deployment.Get();

                    List<IResultObject> ListSchedule = new List<IResultObject>();
                    // The list from GetArrayItems replaces the empty list created above; the new
                    // token is appended after the existing entries.
                    ListSchedule = deployment.GetArrayItems("AssignedSchedule");
                    ListSchedule.Add(this.token);

                    // Assigned schedules are switched on together with the new entry.
                    deployment["AssignedScheduleEnabled"].BooleanValue = true;
                    deployment.SetArrayItems("AssignedSchedule", ListSchedule);
                    // Put saves the changed array to the site; the following Get reloads the
                    // instance from the site.
                    deployment.Put();
                    deployment.Get();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Replaces one existing schedule of the advertisement with this.token. Each entry of
            /// AssignedSchedule is converted with GetTokenAsString and compared with tokenString;
            /// the first equal entry is removed and this.token is appended at the end, so the
            /// replacement moves to the last position. If no entry matches, Remove(null) removes
            /// nothing and the call only adds the token. Only SmsException is caught here and
            /// reported as false; other exceptions reach the caller, where each subclass's
            /// UpdateSchedule turns them into false.
            /// </summary>
            public bool ChangeDeploymentAssignment(string tokenString, WqlConnectionManager connection)
            {
                try
                {
                    IResultObject foundedSchedule = null;
                    bool found = false;

                    // Unlike CreateDeploymentAssignment this uses the connection passed in, which
                    // the calling UpdateSchedule opened.
                    IResultObject deployment = connection.GetInstance(@"SMS_Advertisement.AdvertisementID='" + EscapeKeyValue(this.DeploymentId) + "'");
                    deployment.Get();

                    List<IResultObject> ListSchedule = new List<IResultObject>();
                    ListSchedule = deployment.GetArrayItems("AssignedSchedule");
                    // Each entry costs one WriteToString call on the site. The found flag keeps
                    // the first match: with entries A, B, A and tokenString equal to A,
                    // foundedSchedule stays the first A and the later A remains in the list.
                    foreach (IResultObject tmp in ListSchedule)
                    {
                        List<IResultObject> tmpList = new List<IResultObject>();
                        tmpList.Add(tmp);
                        // The one-element list makes GetTokenAsString encode just this entry,
                        // giving text of the same form as tokenString.
                        string t = GetTokenAsString(tmpList, connection);
                        if (t == tokenString && found == false)
                        {
                            foundedSchedule = tmp;
                            found = true;
                        }
                        
                    }

                    // Removing the object taken from this same list drops that entry; a null
                    // foundedSchedule removes nothing.
                    ListSchedule.Remove(foundedSchedule);
                    ListSchedule.Add(this.token);

                    deployment.SetArrayItems("AssignedSchedule", ListSchedule);
                    deployment.Put();
                    deployment.Get();
                    return true;
                }
                catch (SmsException se)
                {
                    Console.WriteLine("Failed. Error: " + se.InnerException.Message);
                    return false;
                }
            }

           


            /// <summary>
            /// converts a list of scheduletokens which are IResultObjects to their presentation as string for database storing.
            /// </summary>
            public static string GetTokenAsString(List<IResultObject> scheduleTokens, WqlConnectionManager connection)
            {
                // Calls the static SMS_ScheduleMethods.WriteToString method with the whole list as
                // TokenData, so all given tokens come back as one string.
                Dictionary<string, object> inputParms = new Dictionary<string, object>();
                inputParms["TokenData"] = scheduleTokens;
                IResultObject outputParms = null;   // receive out parmeters here  
                outputParms = connection.ExecuteMethod("SMS_ScheduleMethods", "WriteToString", inputParms);
                // A ReturnValue of 0 means success; any other value yields an empty string rather
                // than an exception, while exceptions thrown by ExecuteMethod itself propagate to
                // the caller.
                if (outputParms["ReturnValue"].IntegerValue == 0)
                {
                    // success...  
                    return outputParms["StringData"].StringValue;
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// converts an scheduletoken which is an IResultObject to a its presentation as string for database storing.
            /// </summary>
            public static string GetTokenAsString(IResultObject scheduleToken, WqlConnectionManager connection)
            {
                // Wraps the single token in a one-element list because TokenData is passed as a
                // list; from here on it works like the list overload.
                List<IResultObject> tokenList = new List<IResultObject>();
                tokenList.Add(scheduleToken);

                Dictionary<string, object> inputParms = new Dictionary<string, object>();
                inputParms["TokenData"] = tokenList;

                IResultObject outputParms = null;   // receive out parmeters here  
                outputParms = connection.ExecuteMethod("SMS_ScheduleMethods", "WriteToString", inputParms);
                if (outputParms["ReturnValue"].IntegerValue == 0)
                {
                    // success...  
                    return outputParms["StringData"].StringValue;
                }
                else
                {
                    return "";
                }
            }


            /// <summary>
            /// creates a timespan from recurInterval ( which is an already existing schedule token of type SMS_ST_RecurInterval )
            /// </summary> 
            public static TimeSpan GetTimespan(IResultObject recurInterval)
            {
                // The interval fields DayDuration, HourDuration and MinuteDuration become days,
                // hours and minutes with zero seconds; DayDuration 1, HourDuration 2 and
                // MinuteDuration 30 give 1.02:30:00.
                return new TimeSpan(recurInterval["DayDuration"].IntegerValue, recurInterval["HourDuration"].IntegerValue, recurInterval["MinuteDuration"].IntegerValue, 0);
            }

          

            /// <summary>
            /// Reverse of GetTokenAsString: SMS_ScheduleMethods.ReadFromString parses the stored
            /// string, and its TokenData array is returned as a list of token objects. Exceptions
            /// from the call propagate to the caller.
            /// </summary>
            public static List<IResultObject> GetTokenFromString(string scheduleTokenString, WqlConnectionManager connection)
            {
                Dictionary<string, object> inputParms = new Dictionary<string, object>();
                inputParms["StringData"] = scheduleTokenString;

                IResultObject outputParms = null;   // receive out parmeters here  
                outputParms = connection.ExecuteMethod("SMS_ScheduleMethods", "ReadFromString", inputParms);

                return outputParms.GetArrayItems("TokenData");
            }

            /// <summary>
            /// Reads every token in the advertisement's AssignedSchedule array and rebuilds the
            /// matching Schedule subclass for each, with tokenString filled through
            /// GetTokenAsString. Every exception is swallowed and the list built so far is
            /// returned, so a failing connection yields an empty list and a failure on the third
            /// token yields the first two.
            /// </summary>
            public static List<DeploymentSchedule.Schedule> GetSchedules(string deploymentId)
            {
                List<DeploymentSchedule.Schedule> listSchedules = new List<DeploymentSchedule.Schedule>();

                try
                {

                    Connection c = new Connection();
                    c.Connect();

                    // The key is escaped the same way as in CreateDeploymentAssignment.
                    IResultObject deployment = c.WqlConnection.GetInstance(@"SMS_Advertisement.AdvertisementID='" + EscapeKeyValue(deploymentId) + "'");
                    List<IResultObject> assignedSchedules = deployment.GetArrayItems("AssignedSchedule");


                    foreach (IResultObject io in assignedSchedules)
                    {
                        // ds stays null for a token class not listed below, and for an interval
                        // token whose three spans are all zero; the tokenString assignment after
                        // the branches then throws and the catch ends the whole loop.
                        DeploymentSchedule.Schedule ds = null;
                        if (io.ObjectClass == "SMS_ST_NonRecurring")
                        {
                            // Each branch parses PropertyList text with DateTime.Parse,
                            // Boolean.Parse or Int32.Parse, so a value that does not parse throws
                            // and ends the loop through the catch below.
                            DateTime token_StartTime = DateTime.Parse(io.PropertyList["StartTime"]);
                            bool token_IsGMT = Boolean.Parse(io.PropertyList["IsGMT"]);
                            ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleNone(token_StartTime, token_IsGMT,deploymentId);
                            ds.token = io;
                        }
                        else if (io.ObjectClass == "SMS_ST_RecurWeekly")
                        {
                            DateTime token_StartTime = DateTime.Parse(io.PropertyList["StartTime"]);
                            bool token_IsGMT = Boolean.Parse(io.PropertyList["IsGMT"]);
                            // The Day integer is cast straight to weekDays, whose values run from
                            // sunday = 1 to Saturday = 7.
                            GarneRel.ConfigMgr.DeploymentSchedule.ScheduleWeekly.weekDays token_Day =
                                (GarneRel.ConfigMgr.DeploymentSchedule.ScheduleWeekly.weekDays)(Int32.Parse(io.PropertyList["Day"]));
                            int token_ForNumberOfWeeks = Int32.Parse(io.PropertyList["ForNumberOfWeeks"]);
                            ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleWeekly(token_StartTime, token_IsGMT, deploymentId, token_ForNumberOfWeeks, token_Day);
                        }
                        else if (io.ObjectClass == "SMS_ST_RecurMonthlyByDate")
                        {
                            DateTime token_StartTime = DateTime.Parse(io.PropertyList["StartTime"]);
                            bool token_IsGMT = Boolean.Parse(io.PropertyList["IsGMT"]);
                            int token_MonthDay = Int32.Parse(io.PropertyList["MonthDay"]);
                            int token_ForNumberOfMonths = Int32.Parse(io.PropertyList["ForNumberOfMonths"]);
                            // MonthDay 0 marks the last day of the month and selects
                            // ScheduleMonthlyLastDayOfTheMonth; any other value, such as 15,
                            // becomes a ScheduleMonthlyByDate on that day.
                            if (token_MonthDay == 0)
                            {
                                ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyLastDayOfTheMonth(token_StartTime, token_IsGMT, deploymentId, token_ForNumberOfMonths);
                            }
                            else
                            {
                                ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByDate(token_StartTime, token_IsGMT, deploymentId, token_ForNumberOfMonths, token_MonthDay);
                            }
                        }
                        else if (io.ObjectClass == "SMS_ST_RecurMonthlyByWeekday")
                        {
                            DateTime token_StartTime = DateTime.Parse(io.PropertyList["StartTime"]);
                            bool token_IsGMT = Boolean.Parse(io.PropertyList["IsGMT"]);
                            GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByWeedorder.EnumWeekDay token_EnumWeekDay =
                                (GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByWeedorder.EnumWeekDay)(Int32.Parse(io.PropertyList["Day"]));
                            int token_ForNumberOfMonths = Int32.Parse(io.PropertyList["ForNumberOfMonths"]);
                            // Inverse of the shift in ScheduleMonthlyByWeedorder.GetScheduleToken:
                            // adding 4 modulo 5 maps the site's 0 to 4 = Last, its 1 to 0 = First,
                            // and its 4 to 3 = Fourth.
                            GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByWeedorder.WeekOrder token_WeekOrder =
                                (GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByWeedorder.WeekOrder)((Int32.Parse(io.PropertyList["WeekOrder"]) + 4) % 5);

                            ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleMonthlyByWeedorder(token_StartTime, token_IsGMT, deploymentId, token_WeekOrder, token_EnumWeekDay, token_ForNumberOfMonths);
                        }
                        else if (io.ObjectClass == "SMS_ST_RecurInterval")
                        {
                            DateTime token_PropList_StartTime = DateTime.Parse(io.PropertyList["StartTime"]);
                            bool token_PropList_IsGMT = Boolean.Parse(io.PropertyList["IsGMT"]);
                            int token_PropList_MinuteSpan = Int32.Parse(io.PropertyList["MinuteSpan"]);
                            int token_PropList_HourSpan = Int32.Parse(io.PropertyList["HourSpan"]);
                            int token_PropList_DaySpan = Int32.Parse(io.PropertyList["DaySpan"]);
                            // The first non-zero span decides the unit, checked as minutes, then
                            // hours, then days; MinuteSpan 0, HourSpan 6 and DaySpan 0 give a
                            // ScheduleCustom of 6 Hours. ScheduleCustom.GetScheduleToken writes
                            // only one span as non-zero, so its tokens read back with the unit
                            // they were built with.
                            if (token_PropList_MinuteSpan != 0)
                            {
                                ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom(token_PropList_StartTime, token_PropList_IsGMT, deploymentId, token_PropList_MinuteSpan, GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom.EnumCustom.Minuts);
                            }
                            else if (token_PropList_HourSpan != 0)
                            {
                                ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom(token_PropList_StartTime, token_PropList_IsGMT, deploymentId, token_PropList_HourSpan, GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom.EnumCustom.Hours);
                            }
                            else if (token_PropList_DaySpan != 0)
                            {
                                ds = new GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom(token_PropList_StartTime, token_PropList_IsGMT, deploymentId, token_PropList_DaySpan, GarneRel.ConfigMgr.DeploymentSchedule.ScheduleCustom.EnumCustom.Days);
                            }
                        }
                        // The token is converted with WriteToString on the same connection, so the
                        // stored text has the form ChangeDeploymentAssignment compares against.
                        ds.tokenString = DeploymentSchedule.Schedule.GetTokenAsString(io, c.WqlConnection);
                        listSchedules.Add(ds);
                    } // foreach (IResultObject io in assignedSchedules)
                }
                catch (Exception)
                {
                }

                return listSchedules;
            }







            /// <summary>
            /// the type of reccurence which is displayed in this schedule.
            /// </summary>
            public enum ReccurenceType : uint
            {
                /// <summary>
                /// instant deployment.
                /// </summary>
                None = 0x01,
                /// <summary>
                /// reccurence defined by interval. 1 day , or 1h, or 45 minutes.
                /// </summary>
                Custom = 0x02,
                /// <summary>
                /// reccurence every week xy.
                /// </summary>
                WEEKLY = 0x03,
                /// <summary>
                /// every second tuesday of every second month
                /// </summary>
                MONTHLYBYWEEKDAY = 0x04,
                /// <summary>
                /// day xy of every xy month.
                /// </summary>
                MONTHLYBYDATE = 0x05,
            }
        }


        /// <summary>
        /// predefined reccurence one time schedule
        /// </summary>
        public class ScheduleNone : DeploymentSchedule.Schedule
        {
            /// <param name="newStarTime">DateTime.Now or DateTime.MinValue for ASAP</param>
            /// <param name="newIsGMT">no use for now set in false</param>
            public ScheduleNone(DateTime newStarTime, bool newIsGMT, string newDeploymentId)
                : base(newStarTime, newIsGMT, ReccurenceType.None, newDeploymentId)
            {
                // Runs after the base constructor, so StartTime is already set; the text is
                // "Occurs on " followed by the start time as formatted by DateTime.ToString under
                // the current culture.
                this.DisplayString = this.GetDisplayString();
            }

            #region not so connection save methods
            
            /// <summary>
            /// adds the actual generated schedule to the existing scheduling assigned to the given deployment.
            /// </summary>
            public bool create()
            {
                // Builds the non-recurring token into this.token and appends it to the
                // advertisement. The token must be assigned first because
                // CreateDeploymentAssignment appends whatever this.token holds. Returns false on
                // any exception; the finally block closes the connection opened here.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    // The private overload returns null instead of throwing when the token cannot
                    // be created, so this.token can be null at this point.
                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds this.token from the current values and swaps it for the existing schedule
            /// whose WriteToString text equals tokenString, such as a tokenString taken from
            /// GetSchedules. Returns false on any exception.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {

                try
                {
                    Connection c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString, c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    // Returns the token object's ToString text rather than calling WriteToString
                    // as GetTokenAsString does; a null token makes ToString throw, which yields
                    // the empty string.
                    return GetScheduleToken(c.WqlConnection).ToString();
                }

                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Builds a token on a connection opened here and closed in finally before the caller
            /// receives it; returns null on failure, including when the private overload returns
            /// null.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }
            #endregion


            /// <summary>
            /// Creates an embedded SMS_ST_NonRecurring instance holding only StartTime and IsGMT,
            /// since a one-time schedule has no recurrence fields. Returns null rather than
            /// throwing if creation or any property assignment fails.
            /// </summary>
            private IResultObject GetScheduleToken(WqlConnectionManager conn)
            {
                try
                {
                    IResultObject newInstance = conn.CreateEmbeddedObjectInstance("SMS_ST_NonRecurring");
                    newInstance["StartTime"].DateTimeValue = this.StartTime;
                    newInstance["IsGMT"].BooleanValue = this.isGMT;

                    return newInstance;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            private string GetDisplayString()
            {
                return "Occurs on " + this.StartTime.ToString();
            }
        }

        /// <summary>
        /// Weekly recurrence stored as an SMS_ST_RecurWeekly token: every ForNumberOfWeeks weeks on
        /// the chosen day, starting at StartTime.
        /// </summary>
        public class ScheduleWeekly : DeploymentSchedule.Schedule
        {
            /// <summary>
            /// Written to the token's ForNumberOfWeeks; the constructor takes it as newRecurEvery.
            /// </summary>
            public int ForNumberOfWeeks { get; set; }

            /// <summary>
            /// Written to the token's Day as the enum's integer value.
            /// </summary>
            public weekDays day { get; set; }

            /// <summary>
            /// 1 = sunday, 2 = monday, 3 = tuesday
            /// </summary>
            public enum weekDays
            {
                
                sunday = 1,
                /// <summary>
                /// Values after sunday = 1 are implicit, so monday is 2 and Saturday is 7, the
                /// numbering GetSchedules casts back from the Day property.
                /// </summary>
                monday,
                Tuesday,
                Wednsday,
                Thursday,
                Friday,
                Saturday
            }
            /// <summary>
            /// Sets the weekly values and then the display string; 2 weeks on Tuesday gives "Occurs
            /// every 2 weeks on Tuesday effective " followed by the start time.
            /// </summary>
            public ScheduleWeekly(DateTime newStarTime, bool newIsGMT, string newDeploymentId, int newRecurEvery, weekDays newweekDays)
                : base(newStarTime, newIsGMT, DeploymentSchedule.Schedule.ReccurenceType.None, newDeploymentId)
            {
                this.ForNumberOfWeeks = newRecurEvery;
                this.day = newweekDays;
                this.DisplayString = this.GetDisplayString();
            }
            /// <summary>
            /// Same sequence as ScheduleNone.create: build the weekly token into this.token, append
            /// it with CreateDeploymentAssignment, close the connection in finally, and return
            /// false on any exception.
            /// </summary>
            public bool create()
            {

                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds the weekly token and replaces the schedule whose string form equals
            /// tokenString; the connection is closed in finally whether or not the swap succeeds.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString, c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                // Returns the ToString text of a freshly built weekly token, or an empty string on
                // any exception.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection).ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Builds a weekly token on its own connection and returns it, or null on failure; the
            /// connection is closed before the caller receives the token.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Unlike the ScheduleNone version this has no try block, so a failure here propagates
            /// to the public caller's catch.
            /// </summary>
            private IResultObject GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject newInstance = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurWeekly");
                newInstance["ForNumberOfWeeks"].IntegerValue = this.ForNumberOfWeeks;
                newInstance["Day"].IntegerValue = (int)this.day;
                newInstance["StartTime"].DateTimeValue = this.StartTime;
                newInstance["IsGMT"].BooleanValue = this.isGMT;

                return newInstance;
            }
            private string GetDisplayString()
            {
                return "Occurs every " + this.ForNumberOfWeeks.ToString() + " weeks on " + this.day.ToString() + " effective " + this.StartTime.ToString();
            }
        }

        /// <summary>
        /// Monthly recurrence on a fixed day number, stored as an SMS_ST_RecurMonthlyByDate token
        /// with MonthDay and ForNumberOfMonths.
        /// </summary>
        public class ScheduleMonthlyByDate : DeploymentSchedule.Schedule
        {
            /// <summary>
            /// "Has to be between 1 and 3 (read every x month)"
            /// </summary>
            public int ForNumberOfMonths { get; set; }
            /// <summary>
            /// Day of the month written to the token's MonthDay; GetSchedules treats a read-back
            /// MonthDay of 0 as the last day and builds ScheduleMonthlyLastDayOfTheMonth instead,
            /// so a 0 here does not come back as this class.
            /// </summary>
            public int MonthDay { get; set; }

            /// <summary>
            /// MonthDay 15 and ForNumberOfMonths 2 give "Occurs day 15 of every 2 months effective
            /// " followed by the start time.
            /// </summary>
            public ScheduleMonthlyByDate(DateTime newStarTime, bool newIsGMT, string newDeploymentId, int newForNumberOfMonths, int newMonthDay)
                : base(newStarTime, newIsGMT, ReccurenceType.None, newDeploymentId)
            {
                this.ForNumberOfMonths = newForNumberOfMonths;
                this.MonthDay = newMonthDay;
                this.DisplayString = this.GetDisplayString();
            }

            /// <summary>
            /// Builds the by-date token into this.token, appends it to the advertisement, and
            /// closes the connection in finally; false on any exception.
            /// </summary>
            public bool create()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds the by-date token and swaps it for the schedule whose string form equals
            /// tokenString; false on any exception.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString, c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                // ToString text of a new by-date token, or empty on any exception, as in the other
                // subclasses.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection).ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Returns a new by-date token built on a connection that is closed before returning,
            /// or null on failure.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Sets MonthDay, ForNumberOfMonths, StartTime and IsGMT on a new token; exceptions
            /// propagate to the public caller.
            /// </summary>
            private IResultObject GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject newInstance = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByDate");
                newInstance["MonthDay"].IntegerValue = this.MonthDay;
                newInstance["ForNumberOfMonths"].IntegerValue = this.ForNumberOfMonths;
                newInstance["StartTime"].DateTimeValue = this.StartTime;
                newInstance["IsGMT"].BooleanValue = this.isGMT;

                return newInstance;
            }
            private string GetDisplayString()
            {
                return "Occurs day " + this.MonthDay.ToString() + " of every " + this.ForNumberOfMonths.ToString() + " months effective " + this.StartTime.ToString();
            }
        }

        /// <summary>
        /// Last-day-of-month recurrence; it uses the same SMS_ST_RecurMonthlyByDate class as
        /// ScheduleMonthlyByDate and differs only in leaving MonthDay unset.
        /// </summary>
        public class ScheduleMonthlyLastDayOfTheMonth : DeploymentSchedule.Schedule
        {
            /// <summary>
            /// "Has to be between 1 and 3 (read every x month)"
            /// </summary>
            public int ForNumberOfMonths { get; set; }

            /// <summary>
            /// ForNumberOfMonths 3 gives "Occurs the last day of every 3 months effective "
            /// followed by the start time.
            /// </summary>
            public ScheduleMonthlyLastDayOfTheMonth(DateTime newStarTime, bool newIsGMT, string newDeploymentId, int newForNumberOfMonths)
                : base(newStarTime, newIsGMT, ReccurenceType.None, newDeploymentId)
            {
                this.ForNumberOfMonths = newForNumberOfMonths;
                this.DisplayString = this.GetDisplayString();
            }
            /// <summary>
            /// Builds the last-day token into this.token, appends it to the advertisement, and
            /// closes the connection in finally; false on any exception.
            /// </summary>
            public bool create()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds the last-day token and swaps it for the schedule whose string form equals
            /// tokenString.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString, c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                // ToString text of a new last-day token, or empty on any exception.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection).ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Returns a new last-day token, or null on failure; the connection is closed in
            /// finally.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Sets only ForNumberOfMonths, StartTime and IsGMT; exceptions propagate to the public
            /// caller.
            /// </summary>
            private IResultObject GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject newInstance = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByDate");
                //the presence of MonthDay is dedicating a specific day og month but 0 stands for last day of month
                newInstance["ForNumberOfMonths"].IntegerValue = this.ForNumberOfMonths;
                newInstance["StartTime"].DateTimeValue = this.StartTime;
                newInstance["IsGMT"].BooleanValue = this.isGMT;

                return newInstance;
            }
            private string GetDisplayString()
            {
                return "Occurs the last day of every " + this.ForNumberOfMonths.ToString() + " months effective " + this.StartTime.ToString();
            }
        }
        ///    SMS_ST_RecurMonthlyByWeekday
        ///    Mode - monthly by weekday
        ///    StartTime - start time;
        ///    Day - day of week (1 - Sunday, ... 7 - Saturday)
        ///    ForNumberOfMonths - recurrence range in months (1, 2, 3)
        ///    IsGMT - specifies if time should be interpreted as GMT;
        ///    WeekOrder - (0 - Last, 1 - First, 2 - Second, 3 - Third, 4 - Fourth)
        public class ScheduleMonthlyByWeedorder : DeploymentSchedule.Schedule
        {
            /// <summary>
            /// Stores week order, weekday and month interval, then builds the display text: Third,
            /// Tuesday and 1 give "Occurs the Third Tuesday of every 1 months effective " followed
            /// by the start time.
            /// </summary>
            public ScheduleMonthlyByWeedorder(DateTime newStarTime, bool newIsGMT, string newDeploymentId, WeekOrder newEnumWeekOrder, EnumWeekDay newEnumWeekDays,  int newForNumberOfMonths)
                : base(newStarTime, newIsGMT, ReccurenceType.None,newDeploymentId)
            {
                this.EnumWeekOrder = newEnumWeekOrder;
                this.EnumEnumWeekDays = newEnumWeekDays;
                this.ForNumberOfMonths = newForNumberOfMonths;
                this.DisplayString = this.GetDisplayString();
            }

            /// <summary>
            /// Kept in this class's numbering with First = 0; GetScheduleToken shifts it when
            /// writing.
            /// </summary>
            public WeekOrder EnumWeekOrder { get; set; }
            /// <summary>
            /// Written unchanged to the token's Day.
            /// </summary>
            public EnumWeekDay EnumEnumWeekDays { get; set; }
            /// <summary>
            /// "Has to be between 1 and 3 (read every x month)"
            /// </summary>
            public int ForNumberOfMonths { get; set; }

            /// <summary>
            /// The site numbers WeekOrder with Last = 0 and First = 1, so these values are shifted
            /// by one when written into the WeekOrder field and when read back.
            /// </summary>
            public enum WeekOrder
            {
                /// <summary>
                /// First at 0 and Last at 4 let one modulo-5 step convert both ways: writing (value
                /// + 1) % 5 turns First 0 into 1 and Last 4 into 0, and reading (value + 4) % 5
                /// undoes it.
                /// </summary>
                First = 0,
                Second = 1,
                Third = 2,
                Fourth = 3,
                Last = 4,
            }

            public enum EnumWeekDay
            {
                /// <summary>
                /// Explicit values 1 to 7 match the Day numbering in the class's header comment, so
                /// no conversion is needed in either direction.
                /// </summary>
                Sunday = 1,
                Monday = 2,
                Tuesday = 3,
                Wednsday = 4,
                Thursday = 5,
                Friday = 6,
                Saturday = 7,
            }
            /// <summary>
            /// Builds the by-weekday token into this.token, appends it to the advertisement, and
            /// closes the connection in finally; false on any exception.
            /// </summary>
            public bool create()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds the by-weekday token and swaps it for the schedule whose string form equals
            /// tokenString.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString ,c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                // ToString text of a new by-weekday token, or empty on any exception.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection).ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Returns a new by-weekday token, or null on failure; the connection is closed in
            /// finally.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            private IResultObject GetScheduleToken(WqlConnectionManager connection)
            {
                IResultObject newInstance = connection.CreateEmbeddedObjectInstance("SMS_ST_RecurMonthlyByWeekday");
                // Day takes the enum integer unchanged; WeekOrder is shifted to the site's numbering.
                newInstance["Day"].IntegerValue = (int)this.EnumEnumWeekDays;
                newInstance["ForNumberOfMonths"].IntegerValue = this.ForNumberOfMonths;
                newInstance["StartTime"].DateTimeValue = this.StartTime;
                // Second (1) is written as 2 and Fourth (3) as 4; only Last wraps around, from 4
                // to 0.
                newInstance["WeekOrder"].IntegerValue = ((int)this.EnumWeekOrder + 1) % 5;
                newInstance["IsGMT"].BooleanValue = this.isGMT;

                return newInstance;
            }
            private string GetDisplayString()
            {
                return "Occurs the " + this.EnumWeekOrder.ToString() + " " + this.EnumEnumWeekDays.ToString() + " of every " + this.ForNumberOfMonths.ToString() + " months effective " + this.StartTime.ToString();
            }
        }

        /// <summary>
        /// Interval recurrence stored as an SMS_ST_RecurInterval token: every RecurEvery minutes,
        /// hours or days starting at StartTime, with the unit chosen by Custom.
        /// </summary>
        public class ScheduleCustom : DeploymentSchedule.Schedule
        {
            public enum EnumCustom
            {
                /// <summary>
                /// Only compared and printed with ToString; its numeric values are never written to
                /// the site.
                /// </summary>
                Minuts,
                Hours,
                Days
            }
            /// <summary>
            /// RecurEvery 45 with Minuts gives "Occurs every 45 Minuts effective " followed by the
            /// start time.
            /// </summary>
            public ScheduleCustom(DateTime newStarTime, bool newIsGMT,string newDeploymentId, int newRecurEvery, EnumCustom newEnumCustom)
                : base(newStarTime, newIsGMT, ReccurenceType.None, newDeploymentId)
            {
                this.RecurEvery = newRecurEvery;
                this.Custom = newEnumCustom;
                this.DisplayString = this.GetDisplayString();
            }

            /// <summary>
            /// Count of units between runs; GetScheduleToken writes it into one of MinuteSpan,
            /// HourSpan or DaySpan.
            /// </summary>
            public int RecurEvery { get; set; }
            
            /// <summary>
            /// Selects which span field gets RecurEvery; a value outside the three members leaves
            /// all spans unset and DisplayString empty.
            /// </summary>
            public EnumCustom Custom { get; set; }

            /// <summary>
            /// Builds the interval token into this.token, appends it to the advertisement, and
            /// closes the connection in finally; false on any exception.
            /// </summary>
            public bool create()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.CreateDeploymentAssignment(c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Rebuilds the interval token and swaps it for the schedule whose string form equals
            /// tokenString; false on any exception.
            /// </summary>
            public bool UpdateSchedule(string tokenString)
            {
                try
                {
                    Connection c = new Connection();

                    c.Connect();

                    this.token = GetScheduleToken(c.WqlConnection);
                    return this.ChangeDeploymentAssignment(tokenString , c.WqlConnection);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// converts an scheduletoken that way created to its presentation as string for database storing.
            /// </summary>
            /// <returns>empty string if fails</returns>
            public string GetScheduleTokenString()
            {
                // ToString text of a new interval token, or empty on any exception, including a
                // null token.
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection).ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Returns a new interval token, or null on failure; the connection is closed in
            /// finally.
            /// </summary>
            public IResultObject GetScheduleToken()
            {
                Connection c = null;
                try
                {
                    c = new Connection();

                    c.Connect();
                    return GetScheduleToken(c.WqlConnection);
                }

                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    c.WqlConnection.Close();
                }
            }

            /// <summary>
            /// Zeroes the two unused spans, so RecurEvery 45 with Minuts gives MinuteSpan 45,
            /// HourSpan 0 and DaySpan 0, and GetSchedules reads it back as 45 minutes. Returns null
            /// instead of throwing on failure.
            /// </summary>
            private IResultObject GetScheduleToken(WqlConnectionManager conn)
            {
                try
                {
                    IResultObject newInstance = conn.CreateEmbeddedObjectInstance("SMS_ST_RecurInterval");
                    if (this.Custom == EnumCustom.Days)
                    {
                        newInstance["StartTime"].DateTimeValue = this.StartTime;
                        newInstance["IsGMT"].BooleanValue = this.isGMT;
                        newInstance["MinuteSpan"].IntegerValue = 0;
                        newInstance["HourSpan"].IntegerValue = 0;
                        newInstance["DaySpan"].IntegerValue = this.RecurEvery;
                    }
                    else if (this.Custom == EnumCustom.Hours)
                    {
                        newInstance["StartTime"].DateTimeValue = this.StartTime;
                        newInstance["IsGMT"].BooleanValue = this.isGMT;
                        newInstance["MinuteSpan"].IntegerValue = 0;
                        newInstance["HourSpan"].IntegerValue = this.RecurEvery;
                        newInstance["DaySpan"].IntegerValue = 0;
                        
                    }
                    else if (this.Custom == EnumCustom.Minuts)
                    {
                        newInstance["StartTime"].DateTimeValue = this.StartTime;
                        newInstance["IsGMT"].BooleanValue = this.isGMT;
                        newInstance["MinuteSpan"].IntegerValue = this.RecurEvery;
                        newInstance["HourSpan"].IntegerValue = 0;
                        newInstance["DaySpan"].IntegerValue = 0;
                    }

                    return newInstance;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            private string GetDisplayString()
            {
                string ret = "";
                if (this.Custom == EnumCustom.Minuts)
                {
                    ret = "Occurs every " + this.RecurEvery.ToString() + " " + EnumCustom.Minuts.ToString() + " effective " + this.StartTime.ToString();
                }
                else if (this.Custom == EnumCustom.Hours)
                {
                    ret = "Occurs every " + this.RecurEvery.ToString() + " " + EnumCustom.Hours.ToString() + " effective " + this.StartTime.ToString();
                }
                else if (this.Custom == EnumCustom.Days)
                {
                    ret = "Occurs every " + this.RecurEvery.ToString() + " " + EnumCustom.Days.ToString() + " effective " + this.StartTime.ToString();
                }
                return ret;
            }
        }

        /// <summary>
        /// bitmask values of the advertisement flags.
        /// </summary>
        [Flags]
        public enum advertflags
        {
            /// <summary>
            /// Flags values combine with |: IMMEDIATE together with onuserlogon is 0x20 | 0x200 =
            /// 0x220. The values match the constants declared at the top of the class.
            /// </summary>
            IMMEDIATE = 0x00000020,
            onsystemstartup = 0x00000100,
            onuserlogon = 0x00000200,
            onuserlogoff = 0x00000400,
            windows_ce = 0x00008000,
            donot_fallback = 0x00020000,
            enable_ts_from_cd_and_pxe = 0x00040000,
            override_service_windows = 0x00100000,
            reboot_outside_of_service_windows0x00200000 = 0x00200000,
            wake_on_lan_enabled = 0x00400000,
            show_progress = 0x00800000,
            no_display = 0x02000000,
            onslownet = 0x04000000,
        }
    } // class
} // namespace
