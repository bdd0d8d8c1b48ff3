/*
 * Wraps Configuration Manager SMS_Program instances over WMI. Each create, modify, copy, delete
 * and existence method opens its own Connection, builds or queries SMS_Program objects, and calls
 * Put or Delete. It then logs the outcome and disposes the connection in a finally block, so
 * errors are logged rather than thrown to the caller. The public fields carry program data for the
 * parameterless CreateProgram and CreateVirtualProgram, while the overloads take their values as
 * arguments or from a DAL.PackageTemplateItem. ProgramFlags and its static helpers treat program
 * flags as a uint bit mask, and the template overload derives that mask and the supported OS list
 * from the template's settings. The argument-taking create overloads call ExistsProgram first, and
 * CopyProgram reads an existing program and hands its values to one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using GarneRel.ConfigMgr;

namespace GarneRel.Core
{
    /// <summary>
    /// Instances hold state only in the public fields; among the methods, only the parameterless
    /// CreateProgram and CreateVirtualProgram read them.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Backed by uint because SHOW_IN_ARP is 2^31, which does not fit in an int. Each member is
        /// a single bit, so members combine into one mask; the values 4, 8, 512 and 2^30 have no
        /// member, so IsFlagsValid rejects masks containing them.
        /// </summary>
        public enum ProgramFlags : uint
        {
            AUTHORIZED_DYNAMIC_INSTALL = 1, //The program can be run by only a restricted set of authorized computers. SCCM 2007
            USECUSTOMPROGRESSMSG = 2,
            DEFAULT_PROGRAM = 16,
            DISABLEMOMALERTONRUNNING = 32,
            MOMALERTONFAIL = 64,
            RUN_DEPENDANT_ALWAYS = 128, //Configuration Manager always reruns the associated program before it runs this one. 
            WINDOWS_CE = 256,
            COUNTDOWN = 1024,
            FORCERERUN = 2048,
            DISABLED = 4096,
            UNATTENDED = 8192,
            USERCONTEXT = 16384,
            ADMINRIGHTS = 32768,
            EVERYUSER = 65536,
            NOUSERLOGGEDIN = 131072,
            OKTOQUIT = 262144,
            OKTOREBOOT = 524288,
            USEUNCPATH = 1048576,
            PERSISTCONNECTION = 2097152,
            RUNMINIMIZED = 4194304,
            RUNMAXIMIZED = 8388608,
            HIDEWINDOW = 16777216,
            OKTOLOGOFF = 33554432,
            RUNACCOUNT = 67108864,
            ANY_PLATFORM = 134217728,
            STILL_RUNNING = 268435456,
            SUPPORT_UNINSTALL = 536870912,
            SHOW_IN_ARP = 2147483648
        }

        //Initialise program properties
        public string packageID;
        public string programName;
        public string commandLine = "";
        public string workingDirectory;
        public string comment = "";
        public string description = "";
        public string msiProductID = "";
        public string msiFilePath = "";
        public string driveLetter = "";
        public string diskSpaceReq = "";
        public string removalKey;
        /// <summary>
        /// Bit mask of ProgramFlags members, written as is by CreateProgram(); single bits can be
        /// changed in place with SetProgramFlags(ref programFlags, flag, state).
        /// </summary>
        public uint programFlags = 0;
        public uint duration = 0;
        public uint iconSize = 0;
        public int[] icon;
        public uint isvDataSize = 0;
        public int[] isvData;
        public uint extendedDataSize = 0;
        public int[] extendedData;
        public string requirements;
        public uint deviceFlags = 0;
        /// <summary>
        /// Only CreateVirtualProgram reads these two GUIDs, joining them into the command line in
        /// place of the commandLine field.
        /// </summary>
        public string virtualPackageGUID = "";
        public string virtualVersionGUID = "";

        //Check if the supplied program flag is set
        public static bool IsProgramFlagsSet(uint ProgramFlagValues, ProgramFlags flag) {
			// Compares against the whole flag value rather than testing for non-zero, so a
			// multi-bit value would count as set only when all its bits are set; e.g. mask 40960
			// (ADMINRIGHTS 32768 + UNATTENDED 8192) tested for UNATTENDED gives 8192 == 8192,
			// true.
			uint FlagValues = (uint)flag;
			return ((ProgramFlagValues & FlagValues) == FlagValues);
		}

		/// <summary>
		/// Adds or subtracts the flag only after IsProgramFlagsSet shows the bit is in the opposite
		/// state, so repeated calls with the same state change nothing: setting UNATTENDED on 32768
		/// gives 40960, setting it again leaves 40960, and clearing it returns 32768. For
		/// single-bit flags the guard rules out carries and borrows, so + and - act like | and
		/// &amp; ~.
		/// </summary>
		public static void SetProgramFlags(ref uint ProgramFlagValues, ProgramFlags flag, bool state) {
            uint FlagValues = (uint)flag;
			bool bIsFlagSet = IsProgramFlagsSet(ProgramFlagValues, flag);
			if ((!bIsFlagSet) && (state))
                ProgramFlagValues += FlagValues;
			else if ((bIsFlagSet) && (!state))
                ProgramFlagValues -= FlagValues;
		}

        /// <summary>
        /// Check whether the supplied flag value is valid
        /// </summary>
        /// <typeparam name="T">The enum type</typeparam>
        /// <param name="value">The value to test</param>
        /// <returns>True if the value is valid</returns>
        public static bool IsFlagsValid<T>(uint value) {
            // ORs every member of T into allValues, then rejects any bit of value outside that
            // union; for ProgramFlags, 8192 passes while 8196 fails because 4 has no member, and 0
            // always passes. T is not constrained to an enum, so Enum.GetValues throws
            // ArgumentException for a non-enum type.
            Type enumType = typeof(T);

            uint allValues = 0;
            foreach (var enumValue in Enum.GetValues(enumType))
                allValues |= Convert.ToUInt32(enumValue);

            return (~allValues & value) == 0;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string literal
        /// </summary>
        /// <param name="value">The value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeWql(string value)
        {
            // Null and empty come back unchanged; a null concatenated into a query reads as an
            // empty literal.
            if (string.IsNullOrEmpty(value))
                return value;

            // Backslashes are doubled before quotes are escaped, so the backslash put in front of
            // a quote is not doubled again: a'b\c becomes a\'b\\c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Create a new (non virtual) program
        /// </summary>
        public void CreateProgram()
        {
            // Unlike the overloads, this version does not call ExistsProgram first, and it writes
            // the public fields rather than arguments.
            Connection conn = new Connection();
            try
            {
                conn.Connect();

                IResultObject wmiProgram = conn.WqlConnection.CreateInstance("SMS_Program");
                wmiProgram["PackageID"].StringValue = packageID;
                wmiProgram["ProgramName"].StringValue = programName;
                wmiProgram["Comment"].StringValue = comment;
                wmiProgram["CommandLine"].StringValue = commandLine;
                wmiProgram["Description"].StringValue = description;
                // The uint mask widens implicitly to the long that LongValue holds.
                wmiProgram["ProgramFlags"].LongValue = programFlags;
                wmiProgram["MSIProductID"].StringValue = msiProductID;
                wmiProgram["MSIFilePath"].StringValue = msiFilePath; 
                // Nothing is saved until Put; if it throws, the catch below only logs, so the
                // caller gets no signal that creation failed.
                wmiProgram.Put();

                Logging.AddNew(LogType.Distribution, "The virtual program ('" + packageID + "'/'" + programName + "') has been created.", LogLevel.Information);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.CreateProgram. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Create a new virtual program
        /// </summary>
        public void CreateVirtualProgram()
        {
            Connection conn = new Connection();
            try
            {
                conn.Connect();

                IResultObject wmiProgram = conn.WqlConnection.CreateInstance("SMS_Program");
                wmiProgram["PackageID"].StringValue = packageID;
                wmiProgram["ProgramName"].StringValue = programName;
                wmiProgram["Comment"].StringValue = comment;
                // The command line is composed from the two GUID fields, e.g. GUIDs A and B give
                // PkgGUID=A:VersionGUID=B, so the commandLine field is not used here.
                wmiProgram["CommandLine"].StringValue = "PkgGUID=" + virtualPackageGUID + ":VersionGUID=" + virtualVersionGUID;
                // Flags come from application settings, not from the programFlags field.
                wmiProgram["ProgramFlags"].LongValue = Core.Settings.VirtualProgramFlags;
                wmiProgram.Put();

                Logging.AddNew(LogType.Distribution, "The virtual program ('" + packageID + "'/'" + programName + "') has been created.", LogLevel.Information);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.CreateVirtualProgram. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Create a new (non virtual) program
        /// </summary>
        /// <param name="PackageID">The package ID</param>
        /// <param name="ProgramName">The program name</param>
        /// <param name="Comment">The comment</param>
        /// <param name="Description">The description</param>
        /// <param name="CommandLine">The command line</param>
        /// <param name="ProgramFlags">The program flags</param>
        public void CreateProgram(
            string PackageID,
            string ProgramName,
            string Comment,
            string Description,
            string CommandLine,
            uint ProgramFlags)
        {
            // ExistsProgram opens and disposes a connection of its own before this one is opened,
            // and it returns false when its query fails, so a failed lookup still leads to a
            // create attempt.
            if (!this.ExistsProgram(PackageID, ProgramName))
            {
                Connection conn = new Connection();
                try
                {
                    conn.Connect();

                    IResultObject wmiProgram = conn.WqlConnection.CreateInstance("SMS_Program");
                    wmiProgram["PackageID"].StringValue = PackageID;
                    wmiProgram["ProgramName"].StringValue = ProgramName;
                    wmiProgram["Comment"].StringValue = Comment;
                    wmiProgram["Description"].StringValue = Description;
                    wmiProgram["CommandLine"].StringValue = CommandLine;
                    wmiProgram["ProgramFlags"].LongValue = ProgramFlags;
                    wmiProgram.Put();

                    Logging.AddNew(LogType.Packages, "The program ('" + PackageID + "'/'" + Comment + "') has been created.", LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Packages, "Error in Program.CreateProgram. Error: " + ex.Message, LogLevel.Error);
                }
                finally
                {
                    conn.Dispose();
                }
            }
            else
                Logging.AddNew(LogType.Packages, "Program '" + Comment + "' for packageID '" + PackageID + "' already exists.", LogLevel.Warning);
        }

        /// <summary>
        /// Create a new (non virtual) MSI program
        /// </summary>
        /// <param name="PackageID">The package ID</param>
        /// <param name="ProgramName">The program name</param>
        /// <param name="Comment">The comment</param>
        /// <param name="Description">The description</param>
        /// <param name="CommandLine">The command line</param>
        /// <param name="ProgramFlags">The program flags</param>
        /// <param name="MSIProductID">The product id of the application</param>
        public void CreateProgram(
            string PackageID,
            string ProgramName,
            string Comment,
            string Description,
            string CommandLine,
            uint ProgramFlags,
            string MSIProductID,
            string MSIFilePath)
        {
            // Same flow as the previous overload, with the MSI product ID and MSI file path also
            // written.
            if (!this.ExistsProgram(PackageID, ProgramName))
            {
                Connection conn = new Connection();
                try
                {
                    conn.Connect();

                    IResultObject wmiProgram = conn.WqlConnection.CreateInstance("SMS_Program");
                    wmiProgram["PackageID"].StringValue = PackageID;
                    wmiProgram["ProgramName"].StringValue = ProgramName;
                    wmiProgram["Comment"].StringValue = Comment;
                    wmiProgram["Description"].StringValue = Description;
                    wmiProgram["CommandLine"].StringValue = CommandLine;
                    wmiProgram["ProgramFlags"].LongValue = ProgramFlags;
                    wmiProgram["MSIProductID"].StringValue = MSIProductID;
                    wmiProgram["MSIFilePath"].StringValue = MSIFilePath; 
                    wmiProgram.Put();

                    Logging.AddNew(LogType.Packages, "The program ('" + PackageID + "'/'" + Comment + "') has been created.", LogLevel.Information);
                }
                catch (Exception ex)
                {
                    // Appends the inner exception's message when there is one; otherwise only the
                    // outer message is logged.
                    if(ex.InnerException != null)
                        Logging.AddNew(LogType.Packages, "Error in Program.CreateProgram. Error: " + ex.Message + " InnerExeption: " + ex.InnerException.Message, LogLevel.Error);
                    else
                        Logging.AddNew(LogType.Packages, "Error in Program.CreateProgram. Error: " + ex.Message, LogLevel.Error);
                }
                finally
                {
                    conn.Dispose();
                }
            }
            else
                Logging.AddNew(LogType.Packages, "Program '" + Comment + "' for packageID '" + PackageID + "' already exists.", LogLevel.Warning);
        }


        /// <summary>
        /// Create a new (non virtual) MSI program
        /// </summary>
        /// <param name="PackageID">The package ID</param>
        /// <param name="programProperties">The object that holds the programs properties</param>
        public void CreateProgram(
            string PackageID,
            DAL.PackageTemplateItem programProperties)
        {
            // Existence is checked by the template's ProgramName, and the log messages name the
            // template's TemplateName rather than the package ID.
            if (!this.ExistsProgram(PackageID, programProperties.ProgramName))
            {
                Connection conn = new Connection();
                try
                {
                    conn.Connect();

                    IResultObject wmiProgram = conn.WqlConnection.CreateInstance("SMS_Program");
                    wmiProgram["PackageID"].StringValue = PackageID;
                    wmiProgram["PackageVersion"].StringValue = programProperties.PackageVersion;
                    wmiProgram["ProgramName"].StringValue = programProperties.ProgramName;
                    // Template-based programs always get an empty Comment.
                    wmiProgram["Comment"].StringValue = "";
                    wmiProgram["Description"].StringValue = programProperties.ProgramDescription;
                    wmiProgram["CommandLine"].StringValue = programProperties.ProgramCommandLine;
                    wmiProgram["WorkingDirectory"].StringValue = programProperties.ProgramStartIn;
                    // CalculateProgramFlags sets ANY_PLATFORM from the same
                    // ProgramPlatforms.Contains(0) test that IsAnyPlatformSupported uses below, so
                    // the flag and the OS list follow one rule.
                    wmiProgram["ProgramFlags"].LongValue = CalculateProgramFlags(programProperties);
                    wmiProgram["MSIProductID"].StringValue = programProperties.ProgramMSIProductGUID;
                    wmiProgram["MSIFilePath"].StringValue = programProperties.ProgramMSIFileName;

                    // DependentProgram is the package ID and program name joined by two
                    // semicolons, e.g. P1;;Setup, and is written only when neither template value
                    // equals the empty string.
                    if (programProperties.ProgramPreRunPackageID != string.Empty && programProperties.ProgramPreRunProgramName != string.Empty)
                        wmiProgram["DependentProgram"].StringValue = programProperties.ProgramPreRunPackageID + ";;" + programProperties.ProgramPreRunProgramName; //Fails when you do not use it
                    
                    wmiProgram["DriveLetter"].StringValue = programProperties.ProgramDriveLetter; //empty value is sufficiënt

                    // Duration is the template's estimated run time in minutes, copied unchanged.
                    wmiProgram["Duration"].LongValue = programProperties.ProgramEstimatedRunTimeMinutes;

                    // DiskSpaceReq is the number and the unit text joined by a space, e.g. 500 and
                    // MB give "500 MB"; at 0 or below the property is left unset.
                    if (programProperties.ProgramEstimatedDiskSpace > 0)
                    {
                        wmiProgram["DiskSpaceReq"].StringValue = programProperties.ProgramEstimatedDiskSpace.ToString() + " " + programProperties.ProgramEstimatedDiskSpaceType; //Only necessary if size > 0
                    }

                    //SupportedOperatingSystems
                    //Value can not be null, otherwise the object can not be put.
                    //So only set when specific platforms are defined and the values are set correct.
                    if (!IsAnyPlatformSupported(programProperties))
                    {
                        // GetSelectedPlatforms opens its own connection; it is called inside this
                        // try, so an exception it does not catch itself lands in the catch below.
                        wmiProgram.SetArrayItems("SupportedOperatingSystems", GetSelectedPlatforms(programProperties));
                    }

                    wmiProgram.Put();

                    Logging.AddNew(LogType.Packages, "The program '" + programProperties.ProgramName + "' for package '" + programProperties.TemplateName + "' has been created.", LogLevel.Information);
                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null)
                        Logging.AddNew(LogType.Packages, "Error in Program.CreateProgram. Error: " + ex.Message + " InnerExeption: " + ex.InnerException.Message, LogLevel.Error);
                    else
                        Logging.AddNew(LogType.Packages, "Error in Program.CreateProgram. Error: " + ex.Message, LogLevel.Error);
                }
                finally
                {
                    conn.Dispose();
                }
            }
            else
                Logging.AddNew(LogType.Packages, "Program '" + programProperties.ProgramName + "' for package '" + programProperties.TemplateName + "' already exists.", LogLevel.Warning);
        }

        /// <summary>
        /// Calculates the program flags based on the supplied program properties
        /// </summary>
        /// <param name="programProperties">The program properties</param>
        /// <returns>A flag value with the ProgramFlags set according to the program properties</returns>
        private long CalculateProgramFlags(DAL.PackageTemplateItem programProperties)
        {
            // Each template setting adds at most one bit, and the checks on a single property
            // (logon 0/1, run mode 1/2, after-run action 1/2/3, drive mode 1/3, run type 0/2/3)
            // exclude each other, so the sum equals a bitwise OR. For example, RunMode 2,
            // LogonRequirement 0 and RunType 0 with nothing else set give 32768 + 16384 + 16777216
            // = 16826368. Codes not listed, such as RunType 1 or DriveMode 2, add no bit.
            uint retValue = 0;

            if (programProperties.ProgramAllowAsTS) { retValue += (uint)ProgramFlags.AUTHORIZED_DYNAMIC_INSTALL; }
            if (programProperties.ProgramDisableOpsMgrAlerts) { retValue += (uint)ProgramFlags.DISABLEMOMALERTONRUNNING; }
            if (programProperties.ProgramOpsMgrAlertOnFailure) { retValue += (uint)ProgramFlags.MOMALERTONFAIL; }
            if (programProperties.ProgramAlwaysRunPreRun) { retValue += (uint)ProgramFlags.RUN_DEPENDANT_ALWAYS; }
            if (programProperties.ProgramSuppressNotifications) { retValue += (uint)ProgramFlags.COUNTDOWN; }
            if (programProperties.ProgramLogonRequirement == 0) { retValue += (uint)ProgramFlags.USERCONTEXT; }
            if (programProperties.ProgramLogonRequirement == 1) { retValue += (uint)ProgramFlags.NOUSERLOGGEDIN; }
            if (programProperties.ProgramRunMode == 2) { retValue += (uint)ProgramFlags.ADMINRIGHTS; }
            if (programProperties.ProgramRunMode == 1) { retValue += (uint)ProgramFlags.UNATTENDED; }
            if (programProperties.ProgramRunBehavior == 2) { retValue += (uint)ProgramFlags.EVERYUSER; }
            if (programProperties.ProgramAfterRunAction == 2) { retValue += (uint)ProgramFlags.OKTOQUIT; }
            if (programProperties.ProgramAfterRunAction == 1) { retValue += (uint)ProgramFlags.OKTOREBOOT; }
            if (programProperties.ProgramDriveMode == 1) { retValue += (uint)ProgramFlags.USEUNCPATH; }
            if (programProperties.ProgramDriveMode == 3) { retValue += (uint)ProgramFlags.PERSISTCONNECTION; }
            if (programProperties.ProgramRunType == 2) { retValue += (uint)ProgramFlags.RUNMINIMIZED; }
            if (programProperties.ProgramRunType == 3) { retValue += (uint)ProgramFlags.RUNMAXIMIZED; }
            if (programProperties.ProgramRunType == 0) { retValue += (uint)ProgramFlags.HIDEWINDOW; }
            if (programProperties.ProgramAfterRunAction == 3) { retValue += (uint)ProgramFlags.OKTOLOGOFF; }            
            // Platform ID 0 anywhere in the list means any platform, whatever other IDs are listed
            // with it.
            if (programProperties.ProgramPlatforms.Contains(0)) { retValue += (uint)ProgramFlags.ANY_PLATFORM; }

            // The uint total is returned as long to match the provider's LongValue.
            return retValue;
        }

        private bool IsAnyPlatformSupported(DAL.PackageTemplateItem programProperties)
        {
            // True when ID 0 appears anywhere in the list, even alongside specific platform IDs.
            return programProperties.ProgramPlatforms.Contains(0);
        }

        private List<IResultObject> GetSelectedPlatforms(DAL.PackageTemplateItem programProperties)
        {
            // Builds one embedded SMS_OS_Details object per selected platform ID, using that ID's
            // row in the platform table.
            var result = new List<IResultObject>();

            // An empty platform list or one containing ID 0 returns the empty list without
            // querying the table or opening a connection.
            if (programProperties.ProgramPlatforms.Count > 0 && !programProperties.ProgramPlatforms.Contains(0))
            {
                // The platform table is fetched outside the try, so an exception here is not
                // caught by this method and passes to the caller.
                DataTable dt = GarneRel.ConfigMgr.Query.GetPackagePlatforms();

                Connection conn = new Connection();
                try
                {
                    conn.Connect();

                    foreach (int platformID in programProperties.ProgramPlatforms)
                    {
                        // IDs of 0 or below are skipped, and IDs with no matching StringID row are
                        // left out without any log entry.
                        if (platformID > 0)
                        {
                            var row = dt.AsEnumerable().FirstOrDefault(x => x.Field<int>("StringID") == platformID);
                            if (row != null)
                            {
                                // Each OS entry copies the max version, min version, name and
                                // platform columns of the matched row into a new embedded
                                // instance.
                                IResultObject OSDetailsInstance = conn.WqlConnection.CreateEmbeddedObjectInstance("SMS_OS_Details");
                                OSDetailsInstance["MaxVersion"].StringValue = row.Field<string>("OSMaxVersion").ToString();
                                OSDetailsInstance["MinVersion"].StringValue = row.Field<string>("OSMinVersion").ToString();
                                OSDetailsInstance["Name"].StringValue = row.Field<string>("OSName").ToString();
                                OSDetailsInstance["Platform"].StringValue = row.Field<string>("OSPlatform").ToString();

                                result.Add(OSDetailsInstance);
                            }                                                      
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    // After an error the entries added before the failure are still returned.
                    Logging.AddNew(LogType.Distribution, "Error in Program.GetSelectedPlatforms. Error: " + ex.Message, LogLevel.Error);
                }
                finally
                {
                    conn.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Modify program
        /// </summary>
        /// <param name="existingPackageID">The existing package ID</param>
        /// <param name="existingProgramName">The existing program name</param>
        /// <param name="newProgramComment">The new program comment</param>
        /// <param name="newProgramDescription">The new program description</param>
        /// <param name="newProgramCommandLine">The new program command line</param>
        /// <param name="newProgramFlags">the new program flags</param>
        public void ModifyProgram(
            string existingPackageID,
            string existingProgramName,
            string newProgramComment,
            string newProgramDescription,
            string newProgramCommandLine,
            uint newProgramFlags)
        {
            // Every instance matching the package ID and program name is updated and saved; when
            // none match, nothing is written and the modified message is logged anyway.
            Connection conn = new Connection();
            try
            {
                conn.Connect();

                //Get program
                String Query = "SELECT Comment, Description, CommandLine, ProgramFlags FROM SMS_Program WHERE PackageID = '" + EscapeWql(existingPackageID) + "' AND ProgramName = '" + EscapeWql(existingProgramName) + "'";
                // Both values pass through EscapeWql, so quotes or backslashes in them stay inside
                // the WQL string literals.
                IResultObject wmiProgram = conn.WqlConnection.QueryProcessor.ExecuteQuery(Query);
                foreach (IResultObject oPackage in wmiProgram)
                {
                    //Change properties
                    oPackage["Comment"].StringValue = newProgramComment;
                    oPackage["Description"].StringValue = newProgramDescription;
                    oPackage["CommandLine"].StringValue = newProgramCommandLine;
                    oPackage["ProgramFlags"].LongValue = newProgramFlags;

                    //Write changes to ConfigMgr database
                    oPackage.Put();
                }

                Logging.AddNew(LogType.Distribution, "The program ('" + existingPackageID + "'/'" + newProgramComment + "') has been modified.", LogLevel.Information);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.ModifyProgram. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Checks whether a program exists in ConfigMgr
        /// </summary>
        /// <param name="packageID">The ID of the package (program)</param>
        /// <param name="programName">The name of the program</param>
        /// <returns>Boolean Exist/NotExists=True/False</returns>
        public bool ExistsProgram(string packageID, string programName)
        {
            // Starts false and becomes true only when a result row is seen; a failing query is
            // logged and also returns false, so callers cannot tell a missing program from a
            // failed check.
            bool retVal = false;

            Connection conn = new Connection();
            try { 
                conn.Connect();

                //Get program
                String Query = "SELECT Comment, Description, CommandLine, ProgramFlags FROM SMS_Program WHERE PackageID = '" + EscapeWql(packageID) + "' AND ProgramName = '" + EscapeWql(programName) + "'";
                IResultObject wmiProgram = conn.WqlConnection.QueryProcessor.ExecuteQuery(Query);
                // Only the presence of a row matters; the loop stops at the first match.
                foreach (IResultObject oPackage in wmiProgram)
                {                    
                    retVal = true;
                    break;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.ExistsProgram. Error: " + ex.Message, LogLevel.Error);
                return retVal;
            }
            finally
            {
                // The finally block runs after either return, so the connection is disposed before
                // the result reaches the caller.
                conn.Dispose();
            }
        }

        /// <summary>
        /// Delete program
        /// </summary>
        /// <param name="existingPackageID">The existing package ID</param>
        /// <param name="existingProgramName">The existing program name</param>
        public void DeleteProgram(string existingPackageID, string existingProgramName)
        {
            // Deletes every instance matching the package ID and name; with no match the loop does
            // nothing and the deleted message is still logged.
            Connection conn = new Connection();
            try
            {
                conn.Connect();

                //Get program
                String Query = "SELECT ProgramName FROM SMS_Program WHERE PackageID = '" + EscapeWql(existingPackageID) + "' AND ProgramName = '" + EscapeWql(existingProgramName) + "'";
                IResultObject wmiProgram = conn.WqlConnection.QueryProcessor.ExecuteQuery(Query);
                foreach (IResultObject oPackage in wmiProgram)
                {
                    //Delete program
                    oPackage.Delete();
                }

                Logging.AddNew(LogType.Distribution, "The program ('" + existingPackageID + "'/'" + existingProgramName + "') has been deleted.", LogLevel.Information);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.DeleteProgram. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Copy program
        /// </summary>
        /// <param name="existingPackageID">The existing package ID</param>
        /// <param name="existingProgramName">The existing program name</param>
        /// <param name="newProgramName">The new program name</param>
        public void CopyProgram(string existingPackageID, string existingProgramName, string newProgramName)
        {
            // The copy stays in the same package; only its name differs.
            Connection conn = new Connection();
            try
            {
                conn.Connect();

                //Get program
                String Query = "SELECT * FROM SMS_Program WHERE PackageID = '" + EscapeWql(existingPackageID) + "' AND ProgramName = '" + EscapeWql(existingProgramName) + "'";
                IResultObject wmiProgram = conn.WqlConnection.QueryProcessor.ExecuteQuery(Query);

                //Initialise variables with empty strings
                string programComment = string.Empty;
                string programDescription = string.Empty;
                string programCommandLine = string.Empty;
                // If several programs matched, the values of the last one are kept; if none
                // matched, the copy is created with empty strings and zero flags.
                long programFlags = 0;

                //Change program
                foreach (IResultObject oPackage in wmiProgram)
                {
                    //Retrieve original variables
                    programComment = oPackage["Comment"].StringValue;
                    programDescription = oPackage["Description"].StringValue;
                    programCommandLine = oPackage["CommandLine"].StringValue;
                    programFlags = oPackage["ProgramFlags"].LongValue;
                }

                //Create copy of program
                this.CreateProgram(existingPackageID, newProgramName, programComment, programDescription, programCommandLine, Convert.ToUInt32(programFlags));

                Logging.AddNew(LogType.Distribution, "A copy of the program ('" + existingPackageID + "'/'" + existingProgramName + "') has been copied made as ('" + existingPackageID + "'/'" + newProgramName + "').", LogLevel.Information);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Error in Program.CopyProgram. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                conn.Dispose();
            }
        }
    }
}
