/*
 * Reads, counts, inserts and purges EventLog rows. Reads go through GetAll(SelectQueryBuilder),
 * which turns rows into EventLogItem objects and fills in defaults for missing thread data. The
 * internal AddNew replaces empty arguments with defaults before inserting. CleanUp is an instance
 * method: set Time, and DebugOnly if wanted, on an EventLogs object, then call it to delete rows
 * created before Time.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data.SqlClient;
namespace GarneRel.Core.DAL
{
    public class EventLogs
    {
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        static private string TableName = GarneRel.Core.DAL.EventLogItem.TableName;

        /// <summary>
        /// When true, CleanUp deletes only rows whose Level is "Debug".
        /// </summary>
        public bool DebugOnly = false;
        /// <summary>
        /// Defaults to the moment the object is created, so CleanUp on a new object targets every
        /// row created before then.
        /// </summary>
        public DateTime Time = DateTime.Now;

        /// <summary>
        /// Writes one Debug trace through Logging and touches no table.
        /// </summary>
        public static void TestTrace()
        {

            Logging.Trace(LogLevel.Debug, "Test");

        }

        public static IList<EventLogItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // No brackets are added because TableName already contains them.
            selectStatement.SelectFromTable(TableName);

            List<EventLogItem> returnValue = new List<EventLogItem>();

            System.Data.DataTable data;

            // Create statement
            data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            // Process each row in the results
            foreach (System.Data.DataRow dr in data.Rows)
            {
                // Get each EventLogItem for this row
                int id = int.Parse(dr[EventLogItem.Field.ID.ToString()].ToString());
                // DateTime.Parse throws on an empty or unparsable CreatedDate, which aborts the
                // whole read.
                DateTime createdDate = DateTime.Parse(dr[EventLogItem.Field.CreatedDate.ToString()].ToString());

                EventLogItem newItem = new EventLogItem(id, createdDate);
                newItem.LogType = dr[EventLogItem.Field.LogType.ToString()].ToString();
                newItem.Username = dr[EventLogItem.Field.Username.ToString()].ToString();
                newItem.Message = dr[EventLogItem.Field.Message.ToString()].ToString();
                newItem.Level = dr[EventLogItem.Field.Level.ToString()].ToString();

                newItem.ThreadID = dr[EventLogItem.Field.ThreadID.ToString()].ToString();
                // Falls back to the row's own ID: a row with ID 57 and an empty ThreadID reads as
                // "57".
                if (string.IsNullOrEmpty(newItem.ThreadID))
                    newItem.ThreadID = newItem.Id + "";

                newItem.ThreadFunction = dr[EventLogItem.Field.ThreadFunction.ToString()].ToString();
                // Rows without a thread function are labelled "Non-Thread".
                if (string.IsNullOrEmpty(newItem.ThreadFunction))
                    newItem.ThreadFunction = "Non-Thread";

                Boolean tryIsService;
                // Only "True" or "False" text (any case) parses; other text, including "1", leaves
                // false.
                Boolean.TryParse(dr[EventLogItem.Field.IsService.ToString()].ToString(), out tryIsService);
                newItem.IsService = tryIsService;

                newItem.Origin = dr[EventLogItem.Field.Origin.ToString()].ToString();

                // Add to the list
                returnValue.Add(newItem);
            }

            data.Dispose();

            return returnValue.AsReadOnly();
        }

        /// <summary>
        /// Sorts ascending on the given column; GetAll sets the same table again.
        /// </summary>
        public static IList<EventLogItem> GetAll(EventLogItem.Field orderByField)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.SelectFromTable(TableName);
            qry.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return EventLogs.GetAll(qry);
        }

        public static IList<EventLogItem> GetAll()
        {
            return EventLogs.GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Requires exactly one match and returns null otherwise.
        /// </summary>
        public static EventLogItem GetItem(int id)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(EventLogItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<EventLogItem> collection = GetAll(qry);

            if (collection.Count == 1)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one WHERE clause with any comparison; the value goes to the builder as given.
        /// </summary>
        public static IList<EventLogItem> GetByField(EventLogItem.Field field, Comparison @operator, Object compareValue)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(qry);
        }

        /// <summary>
        /// Builds a COUNT query and returns the row count it reads back.
        /// </summary>
        public static int Count()
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.SelectFromTable(TableName);
            qry.SelectCount();

            return SqlHelper.ExecuteScalar<int>(qry.BuildQuery());

        }

        /// <summary>
        /// Empty logType becomes "System", empty username becomes "N/A" and empty level becomes
        /// "Error"; an empty message throws. Null arguments pass these checks unchanged. threadID,
        /// origin and function are written as given.
        /// </summary>
        internal static void AddNew(string logType, string username, string message, string level, string threadID, bool isService, string origin, string function)
        {
            if (logType == "")
                logType = "System";
            if (username == "")
                username = "N/A";
            if (message == "")
                throw new ArgumentException("Missing value for parameter!", "Message");
            if (level == "")
                level = "Error";
            // The flag is stored as 1 or 0.
            int service = 0;
            if (isService)
                service = 1;
            InsertQueryBuilder qry = new InsertQueryBuilder();
            qry.Table = TableName;

            qry.SetField(EventLogItem.Field.LogType.ToString(), logType);
            qry.SetField(EventLogItem.Field.Username.ToString(), username);
            qry.SetField(EventLogItem.Field.Message.ToString(), message);
            qry.SetField(EventLogItem.Field.Level.ToString(), level);
            qry.SetField(EventLogItem.Field.ThreadID.ToString(), threadID);
            qry.SetField(EventLogItem.Field.ThreadFunction.ToString(), function);
            qry.SetField(EventLogItem.Field.IsService.ToString(), service);
            qry.SetField(EventLogItem.Field.Origin.ToString(), origin);

            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

        }
        /// <summary>
        /// Deletes rows with CreatedDate earlier than Time. For example, set Time to seven days
        /// before now to keep the last week.
        /// </summary>
        public void CleanUp()
        {
            DeleteQueryBuilder qry = new DeleteQueryBuilder();
            qry.Table = TableName;
            qry.AddWhere(EventLogItem.Field.CreatedDate, Comparison.LessThan, Time);
            // Adds a second WHERE clause on Level equal to "Debug".
            if (this.DebugOnly)
                qry.AddWhere(EventLogItem.Field.Level, Comparison.Equals, "Debug");


            SqlHelper.ExecuteNonQuery(qry.BuildQuery());
        }

    }
}
