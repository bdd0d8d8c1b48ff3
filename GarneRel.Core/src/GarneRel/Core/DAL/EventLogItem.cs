/*
 * Holds one EventLog row as read by EventLogs and can delete it. Unlike the other item types it
 * has no Save; rows are inserted by EventLogs.AddNew. Delete builds its SQL text directly by
 * formatting the ID into the statement, and turns a SqlException into a plain Exception carrying
 * the message.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data.SqlClient;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class has methods for manipulating EventLog.
    /// </summary>
    public class EventLogItem
    {
        public void Delete()
        {
            try
            {


                // TableName already contains brackets. Id is an int, so the formatted text is
                // digits only: Id 42 gives "DELETE FROM [EventLog] WHERE ID = 42".
                string qry = "DELETE FROM " + TableName + " WHERE ID = {0}";
                qry = string.Format(qry, Id.ToString());

                SqlHelper.ExecuteNonQuery(qry);
            }
            catch (SqlException ex)
            {
                // The new Exception carries only the message text, so a caller catching
                // SqlException will not catch it.
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }


        /// <summary>
        /// Declared after Delete, but static field initializers run before any member is used, so
        /// the position has no effect.
        /// </summary>
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Brackets are part of the name, which is why EventLogs passes it to builders unchanged.
        /// </summary>
        public static readonly string TableName = "[EventLog]";

        /// <summary>
        /// Each member's ToString() is used as the column name.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            LogType,
            ThreadFunction,
            ThreadID,
            Origin,
            IsService,
            Username,
            Message,
            Level,
            CreatedDate
        };

        // We must pre-initialize our values so that
        // we don't get a null when we add stuff to our EventLogItem
        int _Id = 0;
        string _LogType = "";
        string _Username = "";
        string _Message = "";
        string _Level = "";
        /// <summary>
        /// EventLogs fills this with Boolean.TryParse, so any text that does not parse reads as
        /// false.
        /// </summary>
        bool _IsService = false;
        string _ThreadID = "";
        string _Origin = "";
        string _ThreadFunction = "";
        /// <summary>
        /// DateTime.MinValue only until the constructor assigns the real date.
        /// </summary>
        DateTime _CreatedDate = DateTime.MinValue;

        public static List<EventLogItem.Field> SearchFields()
        {
            List<EventLogItem.Field> oList = new List<EventLogItem.Field>();
            oList.Add(EventLogItem.Field.LogType);
            oList.Add(EventLogItem.Field.Message);
            oList.Add(EventLogItem.Field.Level);
            oList.Add(EventLogItem.Field.Username);

            return oList;
        }

        /// <summary>
        /// Unlike SearchFields, this list includes ID and CreatedDate.
        /// </summary>
        public static List<EventLogItem.Field> SortFields()
        {
            List<EventLogItem.Field> oList = new List<EventLogItem.Field>();
            oList.Add(EventLogItem.Field.ID);
            oList.Add(EventLogItem.Field.LogType);
            oList.Add(EventLogItem.Field.Message);
            oList.Add(EventLogItem.Field.Level);
            oList.Add(EventLogItem.Field.Username);
            oList.Add(EventLogItem.Field.CreatedDate);

            return oList;
        }

        /// <summary>
        /// ID and creation date are fixed at construction and have no setters.
        /// </summary>
        public EventLogItem(int id, DateTime createdDate)
        {
            _Id = id;
            _CreatedDate = createdDate;
        }

        public int Id
        {
            get { return _Id; }
        }

        public string LogType
        {
            get { return _LogType; }
            set { _LogType = value; }
        }

        public string ThreadID
        {
            get { return _ThreadID; }
            set { _ThreadID = value; }
        }

        public string Origin
        {
            get { return _Origin; }
            set { _Origin = value; }
        }

        public string ThreadFunction
        {
            get { return _ThreadFunction; }
            set { _ThreadFunction = value; }
        }
        public bool IsService
        {
            get { return _IsService; }
            set { _IsService = value; }
        }

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public string Level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }
    }
}
