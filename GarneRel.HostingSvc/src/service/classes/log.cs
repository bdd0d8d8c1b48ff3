/*
 * Appends timestamped lines to a log file under `HostingService.BaseApplicationPath` and creates
 * the directory and file when they are missing. Before each write, if the existing file is over 10
 * MB it is emptied, so the log restarts rather than growing without limit. `WriteError` writes
 * three lines per call and `WriteProgress` writes one. Every method swallows its own exceptions,
 * so a logging failure never reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;


namespace service.classes
{
    class Log
    {
        /// <summary>
        /// Joined with the base application path on every call rather than stored as a full path.
        /// </summary>
        private static string logfilename = "hostingService.log";
        /// <summary>
        /// Each value is the power of 1024 that `ConvertBytes` divides by: `B` = 0 gives 1, `MB` =
        /// 2 gives 1,048,576.
        /// </summary>
        public enum convTo
        {
            B = 0,
            KB = 1,
            MB = 2,
            GB = 3,
            TB = 4,
            PB = 5,
            EB = 6,
            ZI = 7,
            YI = 8
        }

        public static void WriteError(Exception Ex, string Message)
        {
            try
            {
                string filename = Path.Combine(GarneRel.HostingSvc.HostingService.BaseApplicationPath, logfilename);
                string directory = GarneRel.HostingSvc.HostingService.BaseApplicationPath;
                if (!File.Exists(filename))
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    // `File.Create` returns an open stream; closing it releases the handle so the
                    // appends below can open the file.
                    File.Create(filename).Close();
                }
                else
                {
                    FileInfo fi = new FileInfo(filename);
                    long size = fi.Length;
                    fi = null;
                    // Example: 11,010,048 bytes / 1,048,576 = 10.5, which is over 10, so the file
                    // is emptied; exactly 10,485,760 bytes gives 10.0 and is kept.
                    if (ConvertBytes(size, Log.convTo.MB) > 10) // more than 10 Mb
                    {
                        File.WriteAllText(filename, "");
                    }

                }
                // Each append reopens the file and takes its own timestamp, so the three lines of
                // one error can show slightly different times.
                File.AppendAllText(filename, DateTime.Now.ToString() + " -> Error: " + Message + Environment.NewLine);
                File.AppendAllText(filename, DateTime.Now.ToString() + " -> Error message: " + Ex.Message + Environment.NewLine);
                File.AppendAllText(filename, DateTime.Now.ToString() + " -> Stack Trace: " + Ex.StackTrace + Environment.NewLine);
            }
            catch (Exception) { }
        }
        public static void WriteProgress(string Message)
        {
            try
            {
                string filename = Path.Combine(GarneRel.HostingSvc.HostingService.BaseApplicationPath, logfilename);
                string directory = GarneRel.HostingSvc.HostingService.BaseApplicationPath;

                if (!File.Exists(filename))
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    File.Create(filename).Close();
                }
                else
                {
                    FileInfo fi = new FileInfo(filename);
                    long size = fi.Length;
                    fi = null;
                    if (ConvertBytes(size, Log.convTo.MB) > 10) // more than 10 Mb
                    {
                        File.WriteAllText(filename, "");
                    }
                }
                File.AppendAllText(filename, DateTime.Now.ToString() + " -> " + Message + Environment.NewLine);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Empties the log without checking that the directory exists; any failure is silently
        /// ignored.
        /// </summary>
        public static void FlushLog()
        {
            try
            {
                string filename = Path.Combine(GarneRel.HostingSvc.HostingService.BaseApplicationPath, logfilename);
                File.WriteAllText(filename, "");
            }
            catch (Exception) { }
        }
        public static double ConvertBytes(long bytes, convTo convertTo)
        {
            try
            {
                // Rejects values cast from integers outside 0–8 and returns -1 for them; for a
                // valid unit, 2048 bytes with `KB` gives 2048 / 1024 = 2.0.
                if (Enum.IsDefined(typeof(convTo), convertTo))
                {
                    return bytes / Math.Pow(1024, (int)convertTo);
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
