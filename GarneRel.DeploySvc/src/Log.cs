/*
 * Appends timestamped lines to one log file in a logs folder under the application's base
 * directory, creating the folder and file on first use. The two writers swallow every exception,
 * so a logging failure never reaches their callers. Before appending to an existing file they run
 * a size check at most once per ten minutes. That check copies the log and its "_last" companion
 * to timestamped backups once they pass 10 MB, empties them, and deletes backups not written for
 * over seven days. MoveOldContent moves the current log into the "_last" file and does not catch
 * exceptions.
 */
using System;
using System.IO;

namespace GarneRel.DeploySvc
{
    public class Log
    {
        /// <summary>
        /// Public and writable, so changing it at runtime redirects every method here, including
        /// the folder searched for backups to delete.
        /// </summary>
        public static string BaseApplicationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"logs\");
        private static string logfilename = "WakeOnLan.log";
        /// <summary>
        /// Starting at MinValue makes the first size check after startup run immediately.
        /// </summary>
        private static DateTime _lastSizeCheck = DateTime.MinValue;

        public static void WriteError(Exception Ex, string Message)
        {
            try
            {
                string logfile = Path.Combine(BaseApplicationPath, logfilename);
                string logDirectory = BaseApplicationPath;

                // A file just created here is empty, so the size check only runs for a file that
                // already existed.
                if (!File.Exists(logfile))
                {
                    if (!Directory.Exists(logDirectory))
                    {
                        Directory.CreateDirectory(logDirectory);
                    }
                    File.Create(logfile).Close();
                }
                else
                {
                    CheckLogFileSize();
                }

                File.AppendAllText(logfile, DateTime.Now.ToString() + " -> Error: " + Message + Environment.NewLine);

                //Only write exception if it was provided.
                if (Ex != null)
                {
                    // Only the exception's Message is written, not its type, stack trace or inner
                    // exception.
                    File.AppendAllText(logfile, DateTime.Now.ToString() + " -> Error message: " + Ex.Message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void WriteProgress(string Message)
        {
            try
            {
                string logfile = Path.Combine(BaseApplicationPath, logfilename);
                string logDirectory = BaseApplicationPath;

                if (!File.Exists(logfile))
                {
                    if (!Directory.Exists(logDirectory))
                    {
                        Directory.CreateDirectory(logDirectory);
                    }
                    File.Create(logfile).Close();
                }
                else
                {
                    CheckLogFileSize();
                }

                File.AppendAllText(logfile, DateTime.Now.ToString() + " -> " + Message + Environment.NewLine);

            }
            catch (Exception)
            {
            }
        }

        public static void MoveOldContent()
        {
            string logfile = Path.Combine(BaseApplicationPath, logfilename);
            // For example, "...\logs\WakeOnLan.log" becomes "...\logs\WakeOnLan_last.log".
            string lastLogFile = logfile.Replace(".log", "_last.log");
            string logDirectory = BaseApplicationPath;

            if (!File.Exists(logfile))
            {
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }
                File.Create(logfile).Close();
            }
            if (!File.Exists(logfile))
            {
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }
                File.Create(logfile).Close();
            }

            // The content is appended rather than overwritten, so the "_last" file keeps growing
            // across calls until CheckLogFileSize backs it up and empties it.
            string oldLogs = File.ReadAllText(logfile);
            File.AppendAllText(lastLogFile, oldLogs);
            File.WriteAllText(logfile, string.Empty);
        }

        /// <summary>
        /// Called only from the two writers, inside their try blocks, so any IO error here is
        /// swallowed there.
        /// </summary>
        private static void CheckLogFileSize()
        {
            //Only check each 10 minutes
            if (DateTime.Compare(DateTime.Now.Subtract(new TimeSpan(0, 0, 10, 0)), _lastSizeCheck) > 0)
            {
                string logfile = Path.Combine(BaseApplicationPath, logfilename);

                //After 10MB create new file
                if (File.Exists(logfile))
                {
                    // For example, 11,534,336 bytes / 1024^2 = 11.0 MB, which is over the limit
                    // and triggers a backup.
                    double size = ConvertBytes(new FileInfo(logfile).Length, convTo.MB);
                    if (size > 10D)
                    {

                        // The backup is named like "WakeOnLan_backup_yyyy-MM-dd_HHmmss.log".
                        // File.Copy throws if that name already exists, and the exception ends the
                        // whole check.
                        File.Copy(logfile, logfile.Replace(".log", "_backup_" + string.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now) + ".log"));
                        File.WriteAllText(logfile, "");
                    }
                }

                string lastLogFile = logfile.Replace(".log", "_last.log");
                if (File.Exists(lastLogFile))
                {
                    double size = ConvertBytes(new FileInfo(lastLogFile).Length, convTo.MB);
                    if (size > 10D)
                    {
                        File.Copy(lastLogFile, lastLogFile.Replace(".log", "_backup_" + string.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now) + ".log"));
                        File.WriteAllText(lastLogFile, "");
                    }
                }

                //If the backup logfiles are older than a week, delete them (each time we check the version of the logfile)
                string[] files = Directory.GetFiles(BaseApplicationPath, "*_backup_*", SearchOption.TopDirectoryOnly);
                // The "*_backup_*" pattern matches backups of both the main log and the "_last"
                // file, but only in the top-level folder.
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo tempFile = new FileInfo(files[i]);
                    if (DateTime.Compare(DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0)), tempFile.LastWriteTime) > 0)
                    {
                        tempFile.Delete();
                    }
                }
                // Set only after every step succeeded, so a check that threw is retried on the
                // next write instead of waiting ten minutes.
                _lastSizeCheck = DateTime.Now;
            }
        }


        /// <summary>
        /// Each member's ordinal is the power of 1024 used by ConvertBytes: B=0, KB=1, MB=2, and so
        /// on.
        /// </summary>
        public enum convTo
        {
            B,
            KB,
            MB,
            GB,
            TB,
            PB,
            EB,
            ZI,
            YI
        }

        public static double ConvertBytes(long bytes, convTo convertTo)
        {
            try
            {
                // A number cast to convTo outside 0..8 fails this test and yields -1.
                if (Enum.IsDefined(typeof(convTo), convertTo))
                {
                    // The division is done in double, so fractions survive: 1,536 bytes to KB is
                    // 1536 / 1024^1 = 1.5.
                    return bytes / (Math.Pow(1024, (int)convertTo));
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {

                return 1;
            }

        }
    }
}
