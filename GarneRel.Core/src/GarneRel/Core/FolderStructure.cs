/*
 * Builds a package folder tree on a file share and lists what such trees contain. The
 * five-argument CreateFolderStructure stores its arguments in fields and then calls the
 * parameterless overload, which reads only those fields; they must therefore be set before the
 * parameterless call. That overload creates Share\Manufacturer\Application, optionally adds
 * Version and Release levels, and then fills the release folder with fixed working, media and
 * platform subfolders. CreatePatchFolder adds a numbered Patch folder inside the package source
 * folder of an existing release. The Get methods each return a one-column DataTable named
 * FolderName, built from a different piece of the subfolder names and deduplicated through
 * ExistsInList. Results are reported as string codes, not exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;

namespace GarneRel.Core
{
    public class FolderStructure
    {
        /// <summary>
        /// Passed as the user argument to every Logging.AddNew call in this class. It defaults to
        /// empty, so callers set it first.
        /// </summary>
        public string logUser = "";
        /// <summary>
        /// Set only by the five-argument CreateFolderStructure. A null or non-existent share makes
        /// Directory.Exists return false, so the parameterless overload returns "" without creating
        /// anything.
        /// </summary>
        private string fileShare;
        private string manufacturerFolder;
        private string applicationFolder;
        /// <summary>
        /// An empty or null version skips the version check, and the release folder becomes the
        /// application folder itself.
        /// </summary>
        private string versionFolder;
        /// <summary>
        /// Only used when a version is given. Empty means the version folder doubles as the release
        /// folder.
        /// </summary>
        private string releaseFolder;
        private Log log = new Log();

        private string developmentFolder = "_Dev"; // append string with underscore to make this folder appear at top if sorting by name!
        private string documentationFolder = "Documentation";
        private string mediaFolder = "Media";
        /// <summary>
        /// Read from Settings when the object is constructed. CreatePatchFolder treats the presence
        /// of a folder with this name as proof that a release structure exists, so both methods
        /// must agree on it.
        /// </summary>
        private string packageSourceFolder = Settings.PackageSourceFolder;
        private string captureFolder = "Capture";
        
        private string sourceFolder = "Source";
        private string hotfixFolder = "HotFix";
        private string orgFolder = "Org";
        private string spFolder = "SP";

        public int packageType = 0;
        // Result Variable
        private string manufacturerFolderPath = "";
        private string applicationFolderPath = "";
        private string versionFolderPath = "";
        /// <summary>
        /// Holds the path returned by CreateFolderStructure. CreatePatchFolder overwrites it on the
        /// same instance.
        /// </summary>
        private string releaseFolderPath = "";

        public FolderStructure()
        {
        }

        /// <summary>
        /// Returns the release folder path on success, "-1" when the release folder already exists,
        /// and "" when the share is missing or any step throws. Callers must tell these three
        /// results apart.
        /// </summary>
        public string CreateFolderStructure()
        {

            try
            {
                // The version is added to the message only when present, so a versionless run logs
                // just manufacturer and application.
                Logging.AddNew(LogType.Packages, "Creating new folder structure for " + this.manufacturerFolder + " " + this.applicationFolder + (!string.IsNullOrEmpty(this.versionFolder) ? " " + this.versionFolder : ""), LogLevel.Information, logUser);
                // The share itself is never created. If it is missing, control falls through to
                // return "" at the end of the try block, and nothing is logged for that case.
                if (Directory.Exists(this.fileShare))
                {
                    // Paths are joined with a literal backslash. For example, share "X:\Pkg" and
                    // manufacturer "Vendor" give "X:\Pkg\Vendor".
                    this.manufacturerFolderPath = this.fileShare + "\\" + this.manufacturerFolder;
                    // An existing manufacturer folder is reused, so several applications can share
                    // one manufacturer level.
                    if (!Directory.Exists(this.manufacturerFolderPath)) Directory.CreateDirectory(manufacturerFolderPath);

                    this.applicationFolderPath = this.manufacturerFolderPath + "\\" + this.applicationFolder;
                    if (!Directory.Exists(this.applicationFolderPath)) Directory.CreateDirectory(this.applicationFolderPath);

                    // If an application version was supplied, create a version subfolder
                    if (!string.IsNullOrEmpty(this.versionFolder))
                    {
                        // With a version, the release-level folders go under
                        // Share\Manufacturer\Application\Version, in its release subfolder when one
                        // is given.
                        this.versionFolderPath = this.applicationFolderPath + "\\" + this.versionFolder;
                        // For version "2.0" and release "R1", the path is ...\Application\2.0\R1.
                        // With an empty release it stays ...\Application\2.0.
                        this.releaseFolderPath = string.IsNullOrEmpty(this.releaseFolder) ? this.versionFolderPath : this.versionFolderPath + "\\" + this.releaseFolder;
                        // Only an existing release folder stops the run. An existing manufacturer,
                        // application or version folder is reused, so a second package or release
                        // for the same application still succeeds.
                        if (!Directory.Exists(this.releaseFolderPath)) Directory.CreateDirectory(this.releaseFolderPath);
                        else
                        {
                            Logging.AddNew(LogType.Packages, "Folder structure already exists", LogLevel.Information, logUser);
                            // Returned before any subfolder is touched, so an existing release is
                            // left exactly as it was.
                            return "-1";
                        }

                    }
                    else
                    {
                        // If not, create release folder immediatly under application.
                        this.releaseFolderPath = this.applicationFolderPath;
                    }

                    // Create the rest of the folder structure
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.developmentFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.developmentFolder);
                    // Directory.CreateDirectory also creates missing parent folders, so the order
                    // of these calls does not matter for correctness.
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.documentationFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.documentationFolder);
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.packageSourceFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.packageSourceFolder);
                    // Capture and Source sit under the development folder, so they sort with it at
                    // the top of the release folder.
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.developmentFolder + "\\" + this.captureFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.developmentFolder + "\\" + this.captureFolder);
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.developmentFolder + "\\" + this.sourceFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.developmentFolder + "\\" + this.sourceFolder);
                    // The Media folder is never created on its own line. It comes into existence
                    // as the parent of HotFix here.
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.hotfixFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.hotfixFolder);
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.orgFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.orgFolder);
                    if (!Directory.Exists(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.spFolder)) Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.mediaFolder + "\\" + this.spFolder);

                    // Create application type folders
                    if (!Directory.Exists(this.releaseFolderPath + "\\AppV4")) Directory.CreateDirectory(this.releaseFolderPath + "\\AppV4");
                    // The platform folder names are literals, not fields. Renaming one means
                    // changing both the Exists check and the CreateDirectory argument on its line.
                    if (!Directory.Exists(this.releaseFolderPath + "\\AppV5")) Directory.CreateDirectory(this.releaseFolderPath + "\\AppV5");
                    if (!Directory.Exists(this.releaseFolderPath + "\\Android")) Directory.CreateDirectory(this.releaseFolderPath + "\\Android");
                    if (!Directory.Exists(this.releaseFolderPath + "\\IOS")) Directory.CreateDirectory(this.releaseFolderPath + "\\IOS");
                    if (!Directory.Exists(this.releaseFolderPath + "\\MAC")) Directory.CreateDirectory(this.releaseFolderPath + "\\MAC");
                    if (!Directory.Exists(this.releaseFolderPath + "\\Nokia")) Directory.CreateDirectory(this.releaseFolderPath + "\\Nokia");
                    if (!Directory.Exists(this.releaseFolderPath + "\\WebApp")) Directory.CreateDirectory(this.releaseFolderPath + "\\WebApp");
                    if (!Directory.Exists(this.releaseFolderPath + "\\WinApp")) Directory.CreateDirectory(this.releaseFolderPath + "\\WinApp");
                    if (!Directory.Exists(this.releaseFolderPath + "\\Win8Phone")) Directory.CreateDirectory(this.releaseFolderPath + "\\Win8Phone");

                    // In the versionless case this is the application folder. Repeating that call
                    // recreates any missing subfolders and succeeds again, because no existence
                    // check returns "-1" on that path.
                    return this.releaseFolderPath;
                }
                return "";
            }
            catch (Exception ex)
            {
                // Any IO failure, such as access denied or invalid path characters, ends here.
                // Folders created before the failure are not removed.
                Logging.AddNew(LogType.Packages, "Failed to create folder structure. Error: " + ex.Message, LogLevel.Error, logUser);
                return "";
            }
        }

        /// <summary>
        /// Overwrites all five stored names on each call, so one instance can be reused for several
        /// structures.
        /// </summary>
        public string CreateFolderStructure(string FileShare, string ManufacturerFolder, string ApplicationFolder, string VersionFolder, string ReleaseFolder)
        {
            // The called overload already catches and logs its own exceptions.
            try
            {
                this.fileShare = FileShare;
                this.manufacturerFolder = ManufacturerFolder;
                this.applicationFolder = ApplicationFolder;
                this.versionFolder = VersionFolder;
                this.releaseFolder = ReleaseFolder;
                return this.CreateFolderStructure();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Failed to create folder structure. Error: " + ex.Message, LogLevel.Error, logUser);
                return "";
            }
        }

        /// <summary>
        /// Returns the release path on success, "-1" when the package source folder is missing, and
        /// "" when an exception occurs. Unlike CreateFolderStructure, this method always expects
        /// all five levels in the path.
        /// </summary>
        public string CreatePatchFolder(string FileShare, string ManufacturerFolder, string ApplicationFolder, string VersionFolder, string ReleaseFolder, string PatchNumber)
        {
            try
            {
                Logging.AddNew(LogType.Packages, "Creating new patch for " + ManufacturerFolder + " " + ApplicationFolder + " " + VersionFolder + " " + ReleaseFolder, LogLevel.Information, logUser);
                // Overwrites the shared releaseFolderPath field. After this call, that field no
                // longer holds what CreateFolderStructure returned.
                this.releaseFolderPath = FileShare + "\\" + ManufacturerFolder + "\\" + ApplicationFolder + "\\" + VersionFolder + "\\" + ReleaseFolder;
                // The release structure is recognised only by its package source folder. A release
                // folder without it is reported as missing.
                if (Directory.Exists(this.releaseFolderPath + "\\" + this.packageSourceFolder))
                {
                    // For PatchNumber "3", the folder created is <release>\<package
                    // source>\Patch3. CreateDirectory does not fail on an existing folder, so
                    // reusing a patch number still returns success.
                    Directory.CreateDirectory(this.releaseFolderPath + "\\" + this.packageSourceFolder + "\\Patch" + PatchNumber);
                    return this.releaseFolderPath;
                }
                else
                {
                    Logging.AddNew(LogType.Packages, "Failed to create patch folder. Current folder missing!", LogLevel.Error, logUser);
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Failed to create patch folder. Error: " + ex.Message, LogLevel.Error, logUser);
                return "";
            }
        }

        // Return a list of subfolders in the specified directory
        public System.Data.DataTable GetSubFolders(string SourceFolder)
        {
            // Lists only the immediate subfolders, not nested ones, in the order the file system
            // returns them. A missing folder gives an empty table with the column still defined.
            System.Data.DataTable dtbl = new System.Data.DataTable();
            dtbl.Columns.Add("FolderName");
            if (System.IO.Directory.Exists(SourceFolder))
            {
                System.Data.DataRow dr;
                foreach (string folder in System.IO.Directory.GetDirectories(SourceFolder))
                {
                    dr = dtbl.NewRow();
                    dr["FolderName"] = Path.GetFileName(folder);
                    dtbl.Rows.Add(dr);
                }
            }
            return dtbl;
        }

        /// <summary>
        /// Get platforms contained in a source folder. Will return a split of all values before regular character "_"
        /// </summary>
        /// <param name="SourceFolder"></param>
        /// <param name="SearchPattern"></param>
        /// <returns></returns>
        public DataTable GetPlatforms(string SourceFolder, string SearchPattern)
        {
            // Keeps the text before the first underscore. For example, "Win7_EN_R2" gives "Win7",
            // and several releases of one platform collapse into a single row.
            System.Data.DataTable dtbl = new System.Data.DataTable();
            dtbl.Columns.Add("FolderName");
            if (System.IO.Directory.Exists(SourceFolder))
            {
                DataRow dr;
                string val;
                // SearchPattern uses file-system wildcards, such as "*" or "Win7_*", and filters
                // folder names before any splitting.
                foreach (string folder in System.IO.Directory.GetDirectories(SourceFolder, SearchPattern))
                {
                    val = Path.GetFileName(folder);
                    if (val.Contains("_")) // Applicatiin folder must contain minimum one "_" to be able to split the value into manufacturer and release
                    {
                        val = val.Substring(0, val.IndexOf("_"));
                        if (!this.ExistsInList(dtbl, "FolderName", val))
                        {
                            dr = dtbl.NewRow();
                            dr["FolderName"] = val;
                            dtbl.Rows.Add(dr);
                        }
                    }
                }
            }
            return dtbl;
        }

        /// <summary>
        /// Get languages contained in a soource folder. Will return a split of all values between the first underscore (_) and the last underscore (_) in all folder names
        /// </summary>
        /// <param name="SourceFolder"></param>
        /// <param name="SearchPattern"></param>
        /// <returns></returns>
        public DataTable GetLanguages(string SourceFolder, string SearchPattern)
        {
            System.Data.DataTable dtbl = new System.Data.DataTable();
            dtbl.Columns.Add("FolderName");
            if (System.IO.Directory.Exists(SourceFolder))
            {
                DataRow dr;
                string val;
                foreach (string folder in System.IO.Directory.GetDirectories(SourceFolder, SearchPattern))
                {
                    val = Path.GetFileName(folder);
                    // Takes the text between the first and last underscore, e.g. "Win7_EN_R2"
                    // gives "EN" and "A_B_C_R1" gives "B_C". Names with fewer than two
                    // underscores are skipped.
                    if (val.IndexOf("_") == val.LastIndexOf("_")) continue;
                    // For "Win7_EN_R2", the first underscore is at index 4 and the last at 7, so
                    // Substring(5, 7 - 4 - 1) = Substring(5, 2) = "EN".
                    val = val.Substring(val.IndexOf("_")+1, val.LastIndexOf("_") - val.IndexOf("_") - 1);
                    if (!this.ExistsInList(dtbl, "FolderName", val))
                    {
                        dr = dtbl.NewRow();
                        dr["FolderName"] = val;
                        dtbl.Rows.Add(dr);
                    }
                }
            }
            return dtbl;
        }


        /// <summary>
        /// Get releases contained in a source folder after specified search pattern
        /// </summary>
        /// <param name="SourceFolder"></param>
        /// <param name="SearchPattern"></param>
        /// <returns></returns>
        public DataTable GetReleases(string SourceFolder, string SearchPattern)
        {
            System.Data.DataTable dtbl = new System.Data.DataTable();
            // The column is typed as int, so the view sort below is numeric, putting 2 before 10.
            dtbl.Columns.Add("FolderName", typeof(int));
            if (System.IO.Directory.Exists(SourceFolder))
            {
                DataRow dr;
                string val;
                foreach (string folder in System.IO.Directory.GetDirectories(SourceFolder, SearchPattern))
                {
                    val = Path.GetFileName(folder);
                    // Skips the last underscore and the one character after it. For example,
                    // "Win7_EN_R12" has its last underscore at 7, so Substring(9) gives "12".
                    val = val.Substring(val.LastIndexOf("_") + 2);
                    if (!this.ExistsInList(dtbl, "FolderName", val))
                    {
                        dr = dtbl.NewRow();
                        // Convert.ToInt32 throws FormatException if the remaining text is not a
                        // number. This method has no catch, so the exception reaches the caller.
                        dr["FolderName"] = Convert.ToInt32(val);
                        dtbl.Rows.Add(dr);
                    }
                }
            }
            // Sorting applies only to DefaultView. Rows stays in insertion order, so callers must
            // read the view to get ascending releases.
            dtbl.DefaultView.Sort = "FolderName ASC";
            return dtbl;
        }

        /// <summary>
        /// Get patches contained in a source folder after specified search pattern
        /// </summary>
        /// <param name="SourceFolder"></param>
        /// <param name="SearchPattern"></param>
        /// <returns></returns>
        public DataTable GetPatches(string SourceFolder, string SearchPattern)
        {
            System.Data.DataTable dtbl = new System.Data.DataTable();
            dtbl.Columns.Add("FolderName");
            if (System.IO.Directory.Exists(SourceFolder))
            {
                DataRow dr;
                string val;
                foreach (string folder in System.IO.Directory.GetDirectories(SourceFolder, SearchPattern))
                {
                    val = Path.GetFileName(folder);
                    // Keeps the text after the first occurrence of "Patch", which is five
                    // characters long. For example, "Patch3" gives "3", matching the names
                    // CreatePatchFolder creates.
                    val = val.Substring(val.IndexOf("Patch") + 5);
                    if (!this.ExistsInList(dtbl, "FolderName", val))
                    {
                        dr = dtbl.NewRow();
                        dr["FolderName"] = val;
                        dtbl.Rows.Add(dr);
                    }
                }
            }
            // This column is a string, so the sort is textual: "10" sorts before "2".
            dtbl.DefaultView.Sort = "FolderName ASC";
            return dtbl;
        }

        /// <summary>
        /// Does a linear scan that compares each cell's ToString with Value. Any error, such as an
        /// unknown column name, returns false, so the caller adds the value.
        /// </summary>
        private bool ExistsInList(DataTable DT, string ColumnName, string Value)
        {
            try
            {
                foreach (DataRow row in DT.Rows)
                {
                    if (row[ColumnName].ToString() == Value)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
