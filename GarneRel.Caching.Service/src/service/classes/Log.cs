/*
 * Keeps a plain-text service log, CachingService.log, in a logs folder under the application base
 * directory. WriteError and WriteProgress create the folder and file on first use. On later calls
 * they run CheckLogFileSize, which acts at most once every ten minutes: it backs up and empties
 * any log over 10 MB and deletes backup files older than seven days. MoveOldContent is meant for
 * startup and moves the current log text into a _last file. The writers swallow every exception,
 * so logging never throws to callers. The static _lastSizeCheck timestamp is shared by all calls.
 */
using System;
using System.IO;
using CodeEngine.Framework.QueryBuilder.Enums;



namespace service.classes
{
    class Log
    {
        /// <summary>
        /// Ends with a backslash, and every log and backup path is built from it.
        /// </summary>
        public static string BaseApplicationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"logs\");
        static string logfilename = "CachingService.log";
        /// <summary>
        /// MinValue makes the first CheckLogFileSize call do its work immediately.
        /// </summary>
        static DateTime _lastSizeCheck = DateTime.MinValue;
        /// <summary>
        /// Method for writing errors to the logfile.
        /// </summary>
        /// <param name="Ex">Instance of the Exception class.</param>
        /// <param name="Message">The message which will be logged.</param>
        public static void WriteError(Exception Ex, string Message)
        {
            try
            {
                string LogPath = Path.Combine(BaseApplicationPath, logfilename);
                string LogDirectory = BaseApplicationPath;

                // A newly created file skips the size check, since it is empty.
                if (!File.Exists(LogPath))
                {
                    if (!Directory.Exists(LogDirectory))
                    {
                        Directory.CreateDirectory(LogDirectory);
                    }
                    File.Create(LogPath).Close();
                }
                else
                { CheckLogFileSize(); }
                File.AppendAllText(LogPath, DateTime.Now.ToString() + " -> Error: " + Message + Environment.NewLine);

                // Only the exception's Message is kept, on its own timestamped line; no stack
                // trace is written.
                if (Ex != null)
                    File.AppendAllText(LogPath, DateTime.Now.ToString() + " -> Error message: " + Ex.Message + Environment.NewLine);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Method for writing messages to the logfile.
        /// </summary>
        /// <param name="Message">The message which will be logged.</param>
        public static void WriteProgress(string Message)
        {
            try
            {
                string LogPath = Path.Combine(BaseApplicationPath, logfilename);
                string LogDirectory = BaseApplicationPath;

                if (!File.Exists(LogPath))
                {
                    if (!Directory.Exists(LogDirectory))
                    {
                        Directory.CreateDirectory(LogDirectory);
                    }
                    File.Create(LogPath).Close();
                }
                else
                { CheckLogFileSize(); }
                File.AppendAllText(LogPath, DateTime.Now.ToString() + " -> " + Message + Environment.NewLine);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Method for appending old log content to the _last log file and clearing the log file.
        /// </summary>
        public static void MoveOldContent()
        {
            string LogPath = Path.Combine(BaseApplicationPath, logfilename);
            // Gives CachingService_last.log, which sits beside the live log.
            string LastLogPath = LogPath.Replace(".log", "_last.log");
            string LogDirectory = BaseApplicationPath;

            if (!File.Exists(LogPath))
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }
                File.Create(LogPath).Close();
            }

            if (!File.Exists(LogPath))
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }
                File.Create(LogPath).Close();
            }


            // The _last file is appended to, not overwritten, so it keeps growing across restarts
            // until CheckLogFileSize backs it up. The live log is emptied afterwards. Unlike in
            // the writers, exceptions here are not caught and reach the caller.
            string LogContent = File.ReadAllText(LogPath);
            File.AppendAllText(LastLogPath, LogContent);
            File.WriteAllText(LogPath, string.Empty);

        }
        /// <summary>
        /// Each member's number is the power of 1024 that ConvertBytes divides by; for example, MB
        /// = 2 divides by 1024².
        /// </summary>
        public enum convTo { B = 0, KB = 1, MB = 2, GB = 3, TB = 4, PB = 5, EB = 6, ZI = 7, YI = 8 };
        /// <summary>
        /// Method for limiting size of log files and deleting any backup log files older than 7 days.
        /// </summary>
        static void CheckLogFileSize()
        {
            // Proceeds only when the last completed check is more than ten minutes old. A write
            // five minutes after a check does nothing here.
            if (DateTime.Compare(DateTime.Now.Subtract(new TimeSpan(0, 0, 10, 0)), _lastSizeCheck) > 0)
            {
                string LogPath = Path.Combine(BaseApplicationPath, logfilename);

                if (File.Exists(LogPath))
                {
                    FileInfo fi = new FileInfo(LogPath);
                    long LogFileSize = fi.Length;
                    fi = null;
                    // The limit is strictly greater than 10 MB. For example, 10,485,760 bytes
                    // converts to exactly 10.0 and is kept.
                    if (ConvertBytes(LogFileSize, convTo.MB) > 10.00)
                    {
                        // The backup name inserts _backup_ and a timestamp down to the second.
                        // File.Copy does not overwrite, so if that name already exists it throws,
                        // and the calling writer's catch drops that message.
                        File.Copy(LogPath, LogPath.Replace(".log", "_backup_" + String.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now) + ".log"));
                        File.WriteAllText(LogPath, "");
                    }
                }

                string LastLogPath = LogPath.Replace(".log", "_last.log");
                if (File.Exists(LastLogPath))
                {
                    FileInfo fi = new FileInfo(LastLogPath);
                    long LogFileSize = fi.Length;
                    fi = null;
                    if (ConvertBytes(LogFileSize, convTo.MB) > 10.00)
                    {
                        File.Copy(LastLogPath, LastLogPath.Replace(".log", "_backup_" + String.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now) + ".log"));
                        File.WriteAllText(LastLogPath, "");
                    }
                }

                // The "*_backup_*" pattern matches backups of both the live and the _last log. Age
                // comes from the last write time, so any backup untouched for over seven days is
                // deleted.
                string[] files = Directory.GetFiles(BaseApplicationPath, "*_backup_*", SearchOption.TopDirectoryOnly);
                foreach (string f in files)
                {
                    FileInfo fi = new FileInfo(f);
                    if (DateTime.Compare(DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0)), fi.LastWriteTime) > 0)
                    {
                        fi.Delete();
                    }
                }

                // Set only after every step above succeeds. An exception leaves the old timestamp,
                // so the next write tries again.
                _lastSizeCheck = DateTime.Now;
            }
        }

        public static double ConvertBytes(long bytes, convTo convertTo)
        {
            try
            {
                // Values outside the enum return -1. For example, 15,728,640 bytes to MB is
                // 15,728,640 / 1024² = 15.0.
                if ((Enum.IsDefined(typeof(convTo), convertTo) == true))
                {
                    return (bytes / Math.Pow(1024, (int)convertTo));
                }
                else
                { return -1; }
            }
            catch (Exception)
            { return 1; }
        }
    }
}
