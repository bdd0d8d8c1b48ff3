using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// SQLHelper class is a wrapper for .Net Data Access Library (ADO.Net) and is used by Data Object Layer application to work with SQL Server databases 
    /// </summary>
    public class SQLHelper
    {
        private string _DBConnString;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Connection string is null</exception>
        public SQLHelper(string connectionString)
        {
            // Only null is rejected; an empty string is accepted here and fails later, when a
            // connection is opened.
            if (connectionString == null) throw new ArgumentNullException("connectionString");
            _DBConnString = connectionString;
        }

        /// <summary>
        /// Builds a SELECT that filters columnName to the same year as dateValue and then to the
        /// same week, or the same datepart unit. Only the WHERE part is set; the caller supplies
        /// the table and columns.
        /// </summary>
        public SelectQueryBuilder DatePartCommand(string datepart, string columnName, DateTime dateValue)
        {
            // Gives the ISO week number, with weeks starting Monday and week 1 being the first
            // week with four or more days, to match DATEPART(isowk) on the server. Only used in
            // the "wk" branch.
            int isoWeek = Microsoft.VisualBasic.DateAndTime.DatePart(
                Microsoft.VisualBasic.DateInterval.WeekOfYear,
                dateValue,
                Microsoft.VisualBasic.FirstDayOfWeek.Monday,
                Microsoft.VisualBasic.FirstWeekOfYear.FirstFourDays);

            SelectQueryBuilder query = new SelectQueryBuilder();

            string wcField = "YEAR(" + columnName + ")";
            string wcValue = dateValue.Year.ToString();
            if (datepart.ToLower() == "wk")
            {
                wcField = "YEAR(DATEADD(day, 26 - DATEPART(isowk, " + columnName + "), " + columnName + "))";
                wcValue = dateValue.AddDays(3 - ((int)dateValue.DayOfWeek + 6) % 7).Year.ToString();
            }
            query.AddWhere(wcField, Comparison.Equals, wcValue);
            // The year is also fixed; for "wk" it is the ISO week-numbering year on both sides, so
            // a late-December date in ISO week 1 is compared with the following year.
            if (datepart.ToLower() == "wk")
            {
                wcField = "DATEPART(isowk, " + columnName + ")";
                query.AddWhere(wcField, Comparison.Equals, isoWeek);
            }
            else
            {
                // DATEDIFF equal to zero means the column value and dateValue fall in the same
                // unit. Example: datepart "mm" with 2021-03-15 matches any date in March 2021.
                wcField = "DATEDIFF(" + datepart + ", " + columnName + ", '" + dateValue.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                query.AddWhere(wcField, Comparison.Equals, 0);
            }
            return query;
        }

        /// <summary>
        /// Executes statements that do not return any rows such as INSERT, UPDATE, DELETE, etc.
        /// </summary>
        /// <param name="cmdText">T-SQL or Stored Procedure to execute</param>
        /// <returns>Number of rows affected</returns>
        public int ExecuteNonQuery(string cmdText)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                  // Every command runs with Monday as the first day of the week, so weekday-based
                  // SQL behaves the same on any server language setting.
                  cmdText = "SET DATEFIRST 1;" + cmdText;
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Connection.Open();
                  int rows = cmd.ExecuteNonQuery();
                  return rows;
                }
            }
            catch (System.Exception exSql)
            {
              // A missing EventLog table is quietly treated as a failure and returns -1 without
              // logging, which also avoids logging about the log table itself.
              if (exSql.Message.StartsWith("Invalid object name 'EventLog'."))
              {
                return -1;
              }
              else
              {
                string message = "An exception occurred communicating with the data source. ";
                // The SQL text is added to the message only for permission errors.
                if (exSql.Message.Contains("The user does not have permission"))
                  message += cmdText;

                Logging.WriteToEventLog(EventLogEntryType.Error, message, exSql, cmdText);
              }
            }
            // Every failure returns -1 instead of throwing, so callers have to check the result.
            return -1;
        }
  
        /// <summary>
        /// Like ExecuteScalar but without the SET DATEFIRST 1 prefix. Errors are logged and
        /// default(T) is returned.
        /// </summary>
        public T ExecuteScalar2<T>(string cmdText)
        {
          try
          {
              using (SqlConnection cn = new SqlConnection(_DBConnString))
              {
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Connection.Open();
                  return ConvertScalar<T>(cmd.ExecuteScalar());
              }
          }
          catch (System.Exception exSql)
          {
              string message = "An exception occurred communicating with the data source!";
              Logging.WriteToEventLog(EventLogEntryType.Error, message, exSql, cmdText);
          }
          return default(T);
      }

        /// <summary>
        /// Executes statements that do not return any rows such as INSERT, UPDATE, DELETE, etc.
        /// </summary>
        /// <param name="cmdText">T-SQL or Stored Procedure to execute</param>
        /// <param name="param">Parameters to be associated with command</param>
        /// <returns>Number of rows affected</returns>
        public int ExecuteNonQuery(string cmdText, params SqlParameter[] param)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                  cmdText = "SET DATEFIRST 1;" + cmdText;
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Connection.Open();
                  // Parameters are attached after the connection opens; they only need to be
                  // present before the command runs.
                  cmd.Parameters.AddRange(param);
                  return cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception exSql)
            {
                string message = "An exception occurred communicating with the data source!";
                Logging.WriteToEventLog(EventLogEntryType.Error, message, exSql, cmdText);
            }
            // Exceptions are logged and not rethrown; -1 signals failure to the caller.
            return -1; 
        }

        /// <summary>
        /// Execute query text and return the result in a dataset
        /// </summary>
        /// <param name="cmdText">Query text</param>
        /// <returns>Dataset containing result of query text</returns>
        public DataSet ExecuteDataset(string cmdText)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                    cmdText = "SET DATEFIRST 1;" + cmdText;
                    SqlCommand cmd = new SqlCommand(cmdText, cn);
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cmd;
                    cn.Open();
                    DataSet result = new DataSet();
                    da.Fill(result);
                    cn.Close();
                    return result;
                }
            }
            catch (Exception e)
            {
              // A missing DatabaseHistory table gives an empty DataSet with no tables.
              // ExecuteDataTable then fails on Tables[0].
              if (e.Message.StartsWith("Invalid object name 'dbo.DatabaseHistory'."))
              {
                return new DataSet();
              }
              else
              {
                string message = "An exception occurred communicating with the data source!";
                Logging.WriteToEventLog(EventLogEntryType.Error, message, e, cmdText);
                // Rethrows with the message only, so the original exception type and stack trace
                // are lost.
                throw new Exception(e.Message);
              }
            }
        }

        /// <summary>
        /// Execute query text and return the result in a dataset
        /// </summary>
        /// <param name="cmdText">Query text</param>
        /// <param name="param">Parameters to be associated with query text</param>
        /// <returns>Dataset containing result of query text</returns>
        public DataSet ExecuteDataset(string cmdText, params SqlParameter[] param)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                  cmdText = "SET DATEFIRST 1;" + cmdText;
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Parameters.AddRange(param);
                  SqlDataAdapter da = new SqlDataAdapter();                  
                  da.SelectCommand = cmd;
                  cn.Open();
                  DataSet result = new DataSet();
                  da.Fill(result);
                  cn.Close();
                  return result;
                }
            }
            catch (Exception e)
            {
                string message = "An exception occurred communicating with the data source!";
                Logging.WriteToEventLog(EventLogEntryType.Error, message, e, cmdText);
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Executes the query and returns the first table of the result.
        /// </summary>
        /// <param name="cmdText">Query text</param>
        /// <returns>First table of the result set</returns>
        public DataTable ExecuteDataTable(string cmdText)
        {
            // Throws when the query returns no result set at all.
            return ExecuteDataset(cmdText).Tables[0];
        }

        /// <summary>
        /// Executes the query and returns the first table of the result.
        /// </summary>
        /// <param name="cmdText">Query text</param>
        /// <param name="param">Parameters to be associated with query text</param>
        /// <returns>First table of the result set</returns>
        public DataTable ExecuteDataTable(string cmdText, params SqlParameter[] param)
        {
            return ExecuteDataset(cmdText, param).Tables[0];
        }

        /// <summary>
        /// Executes the query and returns the first column of the first row in the result set returned by the query. All other columns and rows are ignored.
        /// </summary>
        public T ExecuteScalar<T>(string cmdText)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                  cmdText = "SET DATEFIRST 1;" + cmdText;
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Connection.Open();
                  return ConvertScalar<T>(cmd.ExecuteScalar());
                }
            }
            catch (System.Exception exSql)
            {
                string message = "An exception occurred communicating with the data source!";
                Logging.WriteToEventLog(EventLogEntryType.Error, message, exSql, cmdText);
            }
            return default(T);
        }

        /// <summary>
        /// Executes the query and returns the first column of the first row in the result set returned by the query. All other columns and rows are ignored.
        /// </summary>
        public T ExecuteScalar<T>(string cmdText, params SqlParameter[] param)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(_DBConnString))
                {
                  cmdText = "SET DATEFIRST 1;" + cmdText;
                  SqlCommand cmd = new SqlCommand(cmdText, cn);
                  cmd.Connection.Open();
                  cmd.Parameters.AddRange(param);
                  return ConvertScalar<T>(cmd.ExecuteScalar());
                }
            }
            catch (System.Exception exSql)
            {
                string message = "An exception occurred communicating with the data source!";
                Logging.WriteToEventLog(EventLogEntryType.Error, message, exSql, cmdText);
            }
            return default(T);
        }
        
        /// <summary>
        /// Returns a new SqlParameter object.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to map</param>
        /// <param name="value">An Object that is the value of the System.Data.SqlClient.SqlParameter</param>
        public SqlParameter CreateParameter(string parameterName, object value)
        {
            return new SqlParameter(parameterName, value);
        }

        /// <summary>
        /// Null and DBNull give default(T) unless T can hold DBNull. Int32, Int64 and Decimal are
        /// parsed from the text form, so for example a SQL bigint 5 becomes int 5. Any other type
        /// is a direct cast and throws when the types do not match.
        /// </summary>
        protected virtual T ConvertScalar<T>(object scalar)
        {
            if (scalar == null || ((scalar == DBNull.Value) && (!typeof(T).IsAssignableFrom(typeof(DBNull)))))
                return default(T);

            switch (typeof(T).FullName)
            {
                case "System.Int32":
                    return (T)(object)Int32.Parse(scalar.ToString());
                case "System.Int64":
                    return (T)(object)Int64.Parse(scalar.ToString());
                case "System.Decimal":
                  return (T)(object)Decimal.Parse(scalar.ToString());
                default:
                    return (T)scalar;
            }
        }

        public virtual void Dispose()
        {
            
        }

      /// <summary>
      /// Splits a script into batches at lines that contain only GO, ignoring case. Example:
      /// "A\nGO\nB" runs "A" and then "B". The returned value is the sum of rows affected by all
      /// batches.
      /// </summary>
      public int ExecuteBatchNonQuery(string cmdText)
     {
       string statement = string.Empty;
       try
       {
         using (SqlConnection cn = new SqlConnection(_DBConnString))
         {
           int result = 0;
           cn.Open();

           // The extra GO makes sure the last batch runs even when the script does not end with
           // GO.
           cmdText = cmdText + "\nGO";
           SqlCommand cmd = new SqlCommand("", cn);

           try
           {
             // The prefix joins the first line, so it runs as part of the first batch only.
             cmdText = "SET DATEFIRST 1;" + cmdText;
             // Empty lines are dropped and line breaks are rebuilt as "\n". There is no
             // transaction, so batches that ran before an error are kept.
             foreach (string line in cmdText.Split(new[] { "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries))
             {
               if (line.ToUpperInvariant().Trim() == "GO")
               {
                 if (statement.Trim().Length > 0)
                 {
                   cmd.CommandText = statement;
                   result += cmd.ExecuteNonQuery();
                 }
                 statement = string.Empty;
               }
               else
               {
                 statement += line + "\n";
               }
             }
             return result;
           }
           catch (System.Exception ex)
           {
             string message = "Error executing the command! Rolling back the transaction.";
             Logging.AddNew(LogType.System, message + " - " + ex);
             // -2 means a batch failed. -3 means the connection itself failed.
             return -2;
           }
         }
       }
       catch (System.Exception exSql)
       {
         string message = "An exception occurred communicating with the data source!";
         Logging.AddNew(LogType.System, message + " - " + exSql);
         return -3;
       }
     }

      /// <summary>
      /// Runs the whole text as one command inside a transaction: it commits on success and rolls
      /// back on any error. GO separators are not supported here.
      /// </summary>
      public int ExecuteTransaction(string cmdText)
     {
       try
       {
         using (SqlConnection cn = new SqlConnection(_DBConnString))
         {
           cn.Open();
           SqlTransaction transaction = cn.BeginTransaction();
           try
           {
             cmdText = "SET DATEFIRST 1;" + cmdText;
             SqlCommand cmd = new SqlCommand(cmdText, cn, transaction);
             int retval = cmd.ExecuteNonQuery();
             transaction.Commit();
             return retval;
           }
           catch (System.Exception ex)
           {
             transaction.Rollback();
             string message = "Error executing the command! Rolling back the transaction.";
             Logging.AddNew(LogType.System, message + " - " + ex);
             return -2;
           }
         }
       }
       catch (System.Exception exSql)
       {
         string message = "An exception occurred communicating with the data source!";
         Logging.AddNew(LogType.System, message + " - " + exSql);
         return -3;
       }
     }

    }
    

}
