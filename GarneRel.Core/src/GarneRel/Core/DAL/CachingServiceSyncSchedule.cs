/*
 * Stores how often each kind of cached data is synchronised, one row per EnumSyncType in the
 * CachingServiceSyncSchedule table. Enum values are written as their names and read back through
 * the case-insensitive parsers, which fall back to Computer or seconds. SetSchedule is the write
 * entry point: it looks the sync type up with GeFromSyncType and then calls the private Create or
 * Update, both of which turn any exception into a false result. GetAll rebuilds objects from rows
 * and fills IntervalMileseconds through SetMiliseconds, which needs IntervalType to be assigned
 * first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    public class CachingServiceSyncSchedule
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = "CachingServiceSyncSchedule";

        public enum Field
        {
            Id,
            Enabled,
            SyncType,
            IntervalType,
            Interval
        }

        public enum EnumIntervalType
        {
            seconds,
            minutes,
            hours
        }

        public enum EnumSyncType
        {
            Group,
            User,
            Computer,
            Software,
            DeploymentScope
        }

        /// <summary>
        /// Compares lower-cased text with each member name, so "user" and "USER" both give User.
        /// Text that matches no member gives Computer.
        /// </summary>
        public static EnumSyncType GetEnumSyncType(string syncTy)
        {
            if (syncTy.ToLower() == EnumSyncType.Computer.ToString().ToLower()) return EnumSyncType.Computer;
            else if (syncTy.ToLower() == EnumSyncType.User.ToString().ToLower()) return EnumSyncType.User;
            else if (syncTy.ToLower() == EnumSyncType.Group.ToString().ToLower()) return EnumSyncType.Group;
            else if (syncTy.ToLower() == EnumSyncType.Software.ToString().ToLower()) return EnumSyncType.Software;
            else if (syncTy.ToLower() == EnumSyncType.DeploymentScope.ToString().ToLower()) return EnumSyncType.DeploymentScope;
            else return EnumSyncType.Computer;
        }

        /// <summary>
        /// Uses the same matching as GetEnumSyncType; unrecognised text yields seconds.
        /// </summary>
        public static EnumIntervalType GetEnumIntervalType(string syncTy)
        {
            if (syncTy.ToLower() == EnumIntervalType.hours.ToString().ToLower()) return EnumIntervalType.hours;
            else if (syncTy.ToLower() == EnumIntervalType.minutes.ToString().ToLower()) return EnumIntervalType.minutes;
            else if (syncTy.ToLower() == EnumIntervalType.seconds.ToString().ToLower()) return EnumIntervalType.seconds;
            else return EnumIntervalType.seconds;
        }

        private int _id;
        private EnumSyncType _enumSyncType;
        private EnumIntervalType _enumIntervalType;
        /// <summary>
        /// Interval is in the unit named by IntervalType. _intervalMiliseconds holds the same span
        /// in milliseconds and is kept in step only when SetMiliseconds is called.
        /// </summary>
        private long _interval;
        private long _intervalMiliseconds;


        public int Id
        {
            get { return _id; } set { _id = value; }
        }

        public EnumSyncType SyncType
        {
            get { return _enumSyncType; }
            set { _enumSyncType = value; }
        }

        public EnumIntervalType IntervalType
        {
            get { return _enumIntervalType; }
            set { _enumIntervalType = value; }
        }

        public long Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public long IntervalMileseconds
        {
            get { return _intervalMiliseconds; }
            set { _intervalMiliseconds = value; }
        }

        /// <summary>
        /// Inserts a new schedule row with the enum values stored as their names. Any exception
        /// from building or running the query is swallowed and reported as false.
        /// </summary>
        private static bool Create(EnumSyncType newSyncType, EnumIntervalType newIntervalType, int newInterval, bool enabled)
        {
            InsertQueryBuilder qb;
            
            try
            {
                qb = new InsertQueryBuilder();
                qb.Table = string.Format("[{0}]", TableName);
                qb.SetField(Field.SyncType.ToString(), newSyncType.ToString());
                qb.SetField(Field.IntervalType.ToString(), newIntervalType.ToString());
                qb.SetField(Field.Interval.ToString(), newInterval);
                qb.SetField(Field.Enabled.ToString(), enabled);
                SqlHelper.ExecuteNonQuery(qb.BuildQuery());  return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Overwrites every stored column, including SyncType, of the row whose Id equals newId.
        /// Failures are swallowed and reported as false.
        /// </summary>
        private static bool Update(EnumSyncType newSyncType, EnumIntervalType newIntervalType, int newInterval, bool newEnabled, int newId)
        {
            UpdateQueryBuilder qb;

            try
            {
                qb = new UpdateQueryBuilder();
                qb.Table = string.Format("[{0}]", TableName);
                qb.SetField(Field.SyncType.ToString(), newSyncType.ToString());
                qb.SetField(Field.IntervalType.ToString(), newIntervalType.ToString());
                qb.SetField(Field.Interval.ToString(), newInterval);
                qb.SetField(Field.Enabled.ToString(), newEnabled);
                qb.AddWhere(new WhereClause(Field.Id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newId));
                SqlHelper.ExecuteNonQuery(qb.BuildQuery());
                return true;
            }
            catch (Exception) { }
            return false;
        }

        public static IList<CachingServiceSyncSchedule> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means no filter, so every schedule row is read.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<CachingServiceSyncSchedule> list = new List<CachingServiceSyncSchedule>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dr in dt.Rows)
            {
                // Each row is converted inside its own try, so a row that fails to convert is left
                // out while the remaining rows are still returned.
                try
                {
                    int id = (int)dr[Field.Id.ToString()];
                    CachingServiceSyncSchedule x = new CachingServiceSyncSchedule();
                    x.Id = id;
                    x.SyncType = GetEnumSyncType(dr[Field.SyncType.ToString()].ToString());
                    // IntervalType must be set before SetMiliseconds runs below, because the
                    // conversion factor comes from it.
                    x.IntervalType = GetEnumIntervalType(dr[Field.IntervalType.ToString()].ToString());
                    x.Interval = (long)dr[Field.Interval.ToString()];
                    x.SetMiliseconds((long)dr[Field.Interval.ToString()]);
                    list.Add(x);
                }
                catch (Exception) { }
            }
            dt.Dispose();

            return list;
        }


        /// <summary>
        /// Returns null both when no row matches and when more than one does.
        /// </summary>
        public static CachingServiceSyncSchedule GeFromSyncType(EnumSyncType newSyncType)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(Field.SyncType.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newSyncType.ToString());
            IList<CachingServiceSyncSchedule> list = GetAll(qb);
            if (list.Count == 1) return list[0];
            else return null;
        }

        /// <summary>
        /// Upsert keyed on the sync type: without a single matching row a new row is inserted,
        /// otherwise the found row's Id is updated. Because GeFromSyncType also returns null when
        /// rows are duplicated, a sync type that already has several rows gets one more.
        /// </summary>
        public static bool SetSchedule(EnumSyncType newSyncType, EnumIntervalType newIntervalType, int newInterval, bool newEnabled)
        {
            CachingServiceSyncSchedule existing = GeFromSyncType(newSyncType);
            if (existing == null)
            {
                return Create(newSyncType, newIntervalType, newInterval, newEnabled);
            }
            else
            {
                return Update(newSyncType, newIntervalType, newInterval, newEnabled,existing.Id);
            }
        }

        /// <summary>
        /// Multiplies by the factor for the current IntervalType: seconds × 1000, minutes × 60000,
        /// hours × 3600000. For example, 5 with minutes gives 300000. An IntervalType value outside
        /// these three cases leaves the field unchanged.
        /// </summary>
        public void SetMiliseconds(long value)
        {
            switch (IntervalType)
            {
                case EnumIntervalType.seconds: _intervalMiliseconds = value * 1000; break;
                case EnumIntervalType.minutes: _intervalMiliseconds = value * 1000 * 60; break;
                case EnumIntervalType.hours: _intervalMiliseconds = value * 1000 * 60 * 60; break;
            }
        }

        /// <summary>
        /// Performs the same lookup as GeFromSyncType and returns null when zero or several rows
        /// match.
        /// </summary>
        public static CachingServiceSyncSchedule GetSchedule(EnumSyncType ty)
        {
            return GeFromSyncType(ty);
        }
    }
}
