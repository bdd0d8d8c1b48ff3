/*
 * Records portal events in a SQL event table and reads them back, with the Windows event log and
 * the trace listeners as other outputs. Log is a wrapper marked obsolete that turns an action name
 * and an importance flag into a LogType and LogLevel, then hands off to Logging.AddNew. Each
 * AddNew overload ends in EventLogs.AddNew with a message cut to 3995 characters. The user,
 * template and origin can come from the current thread's name. WriteToEventLog writes to the
 * database when it can be reached and to the Application event log when it cannot.
 */
using GarneRel.Core.DAL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GarneRel.Core {
    public class Log {
        /// <summary>
        /// Set to 1 by the constructor and not changed anywhere in this class, so the
        /// three-argument Write always counts as important.
        /// </summary>
        private int importantValue;
        public bool details = false;
        public string action = "";
        public string searchLines = "100";
        public string searchString = "";
        public string logUser = "";

        public Log() {
            importantValue = 1;
        }

        [Obsolete("Use GarneRel.Core.Logging.AddNew() instead")]
        public void Write(string Description, string Action, string Username) {
            // An important entry starts at Warning and any other starts at Information.
            bool IsImportantBool = (importantValue == 1) ? true : false;
            WriteToNewEventLog(Action, Description, IsImportantBool, Username);
        }

        [Obsolete("Use GarneRel.Core.Logging.AddNew() instead")]
        public void Write(string Description, string Action, string Username, bool IsImportant) {
            WriteToNewEventLog(Action, Description, IsImportant, Username);
        }

        private void WriteToNewEventLog(string action, string message, bool isimportant, string username) {
            LogType type;
            LogLevel level = isimportant ? LogLevel.Warning : LogLevel.Information;

            // Either word, in any case, raises the level to Error. For example, "Failed to copy"
            // becomes Error even when isimportant is false.
            if (message.ToLower().Contains("fail")) level = LogLevel.Error;
            if (message.ToLower().Contains("error")) level = LogLevel.Error;

            // The action is matched in lower case, and any action not listed falls to
            // LogType.System.
            switch (action.ToLower()) {
                case "folders":
                    type = LogType.Folder;
                    break;

                case "import package":
                case "delete package":
                case "replicate":
                    type = LogType.Packages;
                    break;

                case "tasksequence":
                    type = LogType.TaskSequence;
                    break;

                case "distribute":
                case "clean resource":
                    type = LogType.Distribution;
                    break;

                case "create computer":
                case "delete computer":
                    type = LogType.Computer;
                    break;

                case "distribute os":
                    type = LogType.OSD;
                    break;

                case "software order":
                    type = LogType.SoftwareOrder;
                    break;

                default:
                    type = LogType.System;
                    break;
            }

            // The username passed here can still be replaced in AddNew by a user taken from the
            // thread name.
            Logging.AddNew(type, message, level, username);
        }
    }

    public class Logging {
        private string _userName = GetUser();

        /// <summary>
        /// Built once, when the type is initialized, from GlobalSettings.DBConnString, and shared
        /// by every GetAll call.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string _eventSource = "Portal";
        private static string _eventLog = "Application";
        private static string _traceCategory = string.Empty;

        /// <summary>
        /// Any exception while reading the current web user, such as having no HTTP context outside
        /// a request, gives "System", and so does an empty name.
        /// </summary>
        private static string GetUser() {
            string userName = string.Empty;
            try {
                userName = System.Web.HttpContext.Current.User.Identity.Name;
            } catch (Exception ex) {
                string s = ex.Message;
                userName = "System";
            }

            if (string.IsNullOrEmpty(userName)) userName = "System";

            return userName;
        }

        /// <summary>
        /// A null builder is replaced by a new one, so GetAll() reads from [EventLog] with the
        /// builder's defaults.
        /// </summary>
        public static DataTable GetAll(SelectQueryBuilder selectStatement) {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[EventLog]");

            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            // Blank Origin and ThreadFunction values and a null IsService are filled with display
            // defaults on the returned rows only.
            foreach (DataRow curRow in dt.Rows) {
                if (string.IsNullOrEmpty(curRow["Origin"].ToString())) curRow["Origin"] = "Portal";
                if (curRow.IsNull("IsService")) curRow["IsService"] = 0;
                if (string.IsNullOrEmpty(curRow["ThreadFunction"].ToString())) curRow["ThreadFunction"] = "Non-Thread";
            }
            // Marks the filled defaults as unchanged, so the table shows no pending edits.
            dt.AcceptChanges();

            return dt;
        }

        public static DataTable GetAll() {
            return GetAll(null);
        }

        public static void AddNew(LogType type, string message) {
            AddNew(type, message, LogLevel.Information);
        }

        public static void AddNew(LogType type, string message, string userName) {
            AddNew(type, message, LogLevel.Information, userName);
        }

        public static void AddNew(LogType type, string message, LogLevel level) {
            AddNew(type, message, level, GetUser());
        }

        /// <summary>
        /// Only an empty string is replaced by the current user; null is passed through. This
        /// overload writes no template name or id and always sets the service flag.
        /// </summary>
        public static void AddNew(LogType type, string message, LogLevel level, string user, string origin) {
            if (user == string.Empty)
                user = GetUser();

            // Strings.Left keeps the first 3995 characters, or the whole message when it is
            // shorter.
            EventLogs.AddNew(type.ToString(), user, Microsoft.VisualBasic.Strings.Left(message, 3995), level.ToString(), "", true, origin, "");
        }

        /// <summary>
        /// Before the user is chosen, a thread name holding '|' is read as
        /// id|user|template|origin|isService.
        /// </summary>
        public static void AddNew(LogType type, string message, LogLevel level, string user) {
            string templateId = "";
            string templateName = "";
            string origin = "Portal";
            bool isService = false;

            var currentThread = System.Threading.Thread.CurrentThread;
            if (!string.IsNullOrEmpty(currentThread.Name)) {
                if (currentThread.Name.Contains("|")) {
                    // For example, "T01|svc|Base|Scheduler|true" gives template id T01, user svc,
                    // template Base, origin Scheduler and service true. A thread name of "T01|"
                    // gives an empty user, which then falls back to GetUser.
                    string[] parts = currentThread.Name.Split('|');
                    if (parts.Length > 0) templateId = parts[0];
                    if (parts.Length > 1) user = parts[1];
                    if (parts.Length > 2) templateName = parts[2].ToString();
                    if (parts.Length > 3) origin = parts[3].ToString();
                    // When the fifth part does not parse, TryParse leaves isService false.
                    if (parts.Length > 4) bool.TryParse(parts[4].ToString(), out isService);
                }
            }

            if (user == string.Empty)
                user = GetUser();

            EventLogs.AddNew(type.ToString(), user, Microsoft.VisualBasic.Strings.Left(message, 3995), level.ToString(), templateName, isService, origin, templateId);
        }

        /// <summary>
        /// Every exception inside is swallowed, so writing this log never throws to the caller.
        /// </summary>
        public static void WriteToEventLog(System.Diagnostics.EventLogEntryType type, string description, Exception e) {
            try {
                if (Query.TestDatabaseConnection(Settings.Portal_DBConnString)) {
                    // When the database is reachable, messages that begin with "Timeout expired"
                    // are dropped and nothing is recorded.
                    if (!e.Message.StartsWith("Timeout expired")) {
                        AddNew(LogType.System, (description + (" Exception: " + e.Message)), LogLevel.Error);
                    }
                } else {
                    // Creates the "Portal" source in the Application log on first use.
                    if (!(System.Diagnostics.EventLog.SourceExists(_eventSource, System.Environment.MachineName))) {
                        System.Diagnostics.EventLog.CreateEventSource(new System.Diagnostics.EventSourceCreationData(_eventSource, _eventLog));
                    }

                    System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog(_eventLog, System.Environment.MachineName, _eventSource);
                    // MaximumKilobytes sets the size limit of the Application log itself, not of
                    // this entry.
                    eventLog.MaximumKilobytes = 64000;

                    string eventText = description + "\n\n";
                    if( e != null )
                        eventText = eventText + "Exception: " + e.ToString();
                    eventLog.WriteEntry(eventText, type);
                    eventLog.Close();
                }
            } catch { }
        }

        /// <summary>
        /// Same path as the overload above. Only the database message includes the T-SQL text; the
        /// event log entry has the description and the exception.
        /// </summary>
        public static void WriteToEventLog(System.Diagnostics.EventLogEntryType type, string description, Exception e, string originalQuery) {
            try {
                if (Query.TestDatabaseConnection(Settings.Portal_DBConnString)) {
                    if (!e.Message.StartsWith("Timeout expired")) {
                        AddNew(LogType.System, ("Error executing T-SQL '" + originalQuery + "', " + description + (" Exception: " + e.Message)), LogLevel.Error);
                    }
                } else {
                    if (!(System.Diagnostics.EventLog.SourceExists(_eventSource, System.Environment.MachineName))) {
                        System.Diagnostics.EventLog.CreateEventSource(new System.Diagnostics.EventSourceCreationData(_eventSource, _eventLog));
                    }

                    System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog(_eventLog, System.Environment.MachineName, _eventSource);
                    eventLog.MaximumKilobytes = 64000;

                    string eventText = description + "\n\n";
                    if( e != null )
                        eventText = eventText + "Exception: " + e.ToString();
                    eventLog.WriteEntry(eventText, type);
                    eventLog.Close();
                }
            } catch { }
        }

        /// <summary>Writes a message to the trace listener</summary> <param name="level">The log level</param> <param name="category">The log category</param> <param name="message">The message to output</param>
        public static void Trace(LogLevel level, string category, string message) {
            // _traceCategory is static, so the category set here stays in place for later
            // Trace(level, message) calls from any caller.
            _traceCategory = category;
            Trace(level, message);
        }

        /// <summary>Writes a message to the trace listener</summary> <param name="level">The log level</param> <param name="message">The message to output</param>
        public static void Trace(LogLevel level, string message) {
            try {
                System.Web.HttpContext HttpCtx = System.Web.HttpContext.Current;

                // When no category has been set yet, the level name becomes the category, and it
                // stays set for later calls.
                if (_traceCategory == string.Empty) _traceCategory = level.ToString();
                if (_traceCategory == string.Empty) _traceCategory = "Portal";

                System.Diagnostics.Trace.WriteLine(message, _traceCategory);
                if (HttpCtx != null)
                    HttpCtx.Trace.Write(_traceCategory, message);
            } catch (Exception ex) {
                string errMessage = @"Error writing to the Trace Listener!" + System.Environment.NewLine + @"Description: {0}" + System.Environment.NewLine + @"Source: {1}";
                // Unlike the other methods here, a failure is thrown again, wrapped with the
                // original error message and the trace text.
                throw new Exception(string.Format(errMessage, ex.Message, message));
            }
        }
    }
}
