/*
 * Builds a Configuration Manager virtual application package from a release folder. CreateVPackage
 * copies Dev\Source into the package source folder and reads the manifest found there. It turns
 * each APP element into a table row, then creates an SMS_Package over WMI. Only when a package ID
 * comes back does it add an SMS_Program, one SMS_VirtualApp per row, and rename the .sft file and
 * rewrite .osd references to that ID. releaseFolder and the name, version, manufacturer and
 * language fields must be set beforehand, while the GUIDs and virtualPackageName are filled from
 * the manifest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Data;
using System.Xml;

namespace GarneRel.Core
{
    public class VirtualApp
    {
        #region Public Constants
        /// <summary>
        /// Written to PkgSourceFlag of the new SMS_Package.
        /// </summary>
        public const int STORAGE_DIRECT = 2;
        #endregion
        #region Public Properties
        /// <summary>
        /// Set from the manifest root's GUID attribute and used only in the program command line.
        /// </summary>
        public string packageGUID = "";
        /// <summary>
        /// Set from the manifest root's VERSIONGUID attribute, then used both as the package
        /// ExtendedData bytes and in the program command line.
        /// </summary>
        public string versionGUID = "";
        public string packageName;

        public string packageVersion;
        public string packageManufacturer;
        public string packageLanguage;
        /// <summary>
        /// Default ProgramName given to the SMS_Program.
        /// </summary>
        public string programName = "[Virtual application]";
        #endregion

        #region Private Properties
        /// <summary>
        /// Scratch row that CreateDataTable reuses for each APP element.
        /// </summary>
        private DataRow row;
        /// <summary>
        /// Root of the release; Dev\Source is read from it, and Settings.PackageSourceFolder plus
        /// \Virtual is appended without a separator to form the package source path.
        /// </summary>
        public string releaseFolder;
        /// <summary>
        /// One row per manifest APP element, with columns NAME, VERSION, ICON and GUID.
        /// </summary>
        private DataTable virtualApplication = new DataTable();
        /// <summary>
        /// Manifest NAME attribute, which ModifyOSDFile uses to find "&lt;name&gt;.sft" references.
        /// </summary>
        private string virtualPackageName = "";
        private XmlDocument manifestXML = new XmlDocument();
        #endregion

        #region Constructor
        public VirtualApp()
        { }
        #endregion

        #region Main methods
        /// <summary>
        /// Returns the new package ID, or "" after logging when any step throws or the package
        /// could not be created.
        /// </summary>
        public string CreateVPackage()
        {
            Connection c = new Connection();
            try
            {
                c.Connect();
                // Example: releaseFolder "R" gives "R\Dev\Source" as the source and "R" +
                // Settings.PackageSourceFolder + "\Virtual" as the package source.
                string PackageSourceFolder = releaseFolder + "\\Dev\\Source";
                string PackageSourcePath = releaseFolder + Settings.PackageSourceFolder + "\\Virtual";
                // Copying comes first because the manifest, OSD files and icons are all read from
                // the destination; CopyFiles rethrows, which ends the run here.
                CopyFiles(PackageSourceFolder, PackageSourcePath);
                // Must run before CreateDataTable, which reads manifestXML, and before
                // CreateVirtualPackage, which needs versionGUID.
                LoadManifestXML(PackageSourcePath);
                CreateDataTable(PackageSourcePath);
                string PackageID = CreateVirtualPackage(packageName, PackageSourcePath, c.WqlConnection);
                // CreateVirtualPackage returns "" on failure, so the program, apps and file
                // changes are skipped.
                if (PackageID != "")
                {
                    // This call rethrows, so a failure here lands in the catch below and "" is
                    // returned even though the SMS_Package already exists.
                    CreateVirtualProgram(PackageID, c.WqlConnection);
                    CreateVirtualApplications(PackageID, c.WqlConnection);
                    // Runs last because renaming the .sft file needs the server-assigned package
                    // ID.
                    ModifySourceFiles(PackageID, PackageSourcePath);
                }
                return PackageID;
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.CreateVPackage. Error: " + crm.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                // The connection is disposed on success and on failure alike.
                c.Dispose();
            }
        }

        /// <summary>
        /// Name is taken from the packageName field. Put commits the instance and Get reloads it so
        /// the server-assigned PackageID can be read.
        /// </summary>
        private string CreateVirtualPackage(string PackageName, string PackageSourcePath, WqlConnectionManager conn)
        {
            try
            {
                IResultObject vPackage = conn.CreateInstance("SMS_Package");
                vPackage["Name"].StringValue = packageName;
                vPackage["Version"].StringValue = packageVersion;
                vPackage["Manufacturer"].StringValue = packageManufacturer;
                vPackage["Language"].StringValue = packageLanguage;
                vPackage["PkgSourceFlag"].IntegerValue = STORAGE_DIRECT;
                vPackage["PkgSourcePath"].StringValue = PackageSourcePath;
                vPackage["PkgFlags"].LongValue = Settings.VirtualPackageFlags;
                vPackage["PackageType"].LongValue = Package.SOFTGRID_PACKAGE;
                // One byte per character of versionGUID; ExtendedDataSize is its length, since
                // GetUpperBound(0) + 1 equals Length.
                byte[] VersionGUID = StrToByteArray(versionGUID);
                vPackage["ExtendedData"].ByteArrayValue = VersionGUID;
                vPackage["ExtendedDataSize"].LongValue = VersionGUID.GetUpperBound(0) + 1;
                vPackage.Put();
                vPackage.Get();
                return vPackage["PackageID"].StringValue;
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.CreateVirtualPackage. Error: " + crm.Message, LogLevel.Error);
                return "";
            }
        }

        private void CreateVirtualProgram(string PackageID, WqlConnectionManager conn)
        {
            try
            {
                IResultObject vProgram = conn.CreateInstance("SMS_Program");
                vProgram["PackageID"].StringValue = PackageID;
                vProgram["ProgramName"].StringValue = programName;
                vProgram["Comment"].StringValue = "";
                // Example: packageGUID "P" and versionGUID "V" give "PkgGUID=P:VersionGUID=V".
                vProgram["CommandLine"].StringValue = "PkgGUID=" + packageGUID + ":VersionGUID=" + versionGUID;
                vProgram["ProgramFlags"].LongValue = Settings.VirtualProgramFlags;
                vProgram.Put();
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.CreateVirtualProgram. Error: " + crm.Message, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// The loop sits inside the try, so the first failure logs and skips the remaining rows,
        /// while apps already Put stay on the server; nothing is rethrown.
        /// </summary>
        private void CreateVirtualApplications(string PackageID, WqlConnectionManager conn)
        {
            try
            {
                foreach (DataRow dr in virtualApplication.Rows)
                {
                    IResultObject vApp = conn.CreateInstance("SMS_VirtualApp");
                    // An icon is attached only when the ICON path is non-empty, and IconSize is
                    // the byte count read from the file.
                    if (dr["ICON"].ToString().Length > 0)
                    {
                        var iconBytes = LoadIconImage(dr["ICON"].ToString());
                        vApp["IconSize"].LongValue = iconBytes.Length;
                        vApp["Icon"].ByteArrayValue = iconBytes;
                    }
                    vApp["PackageID"].StringValue = PackageID;
                    vApp["Name"].StringValue = dr["NAME"].ToString();
                    vApp["GUID"].StringValue = dr["GUID"].ToString();
                    vApp["Version"].StringValue = dr["VERSION"].ToString();
                    vApp.Put();
                }
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.CreateVirtualApplications. Error: " + crm.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// GetFiles takes a snapshot before any rename. The extension tests are case-sensitive, so
        /// ".SFT" or ".OSD" files are left untouched. Example: "App.sft" becomes
        /// "&lt;dir&gt;\ABC00012.sft" for package ID ABC00012.
        /// </summary>
        private void ModifySourceFiles(string PackageID, string PackageSourcePath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(PackageSourcePath);
            try
            {
                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    if (file.Extension == ".sft") file.MoveTo(dirInfo.FullName.ToString() + "\\" + PackageID + file.Extension);
                    if (file.Extension == ".osd") ModifyOSDFile(file.FullName, PackageID);
                }
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.ModifySourceFiles. Error: " + crm.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Reads the whole file, recreates it and writes the text back with every case-sensitive
        /// "&lt;virtualPackageName&gt;.sft" replaced. Example: name "Viewer" and ID "ABC00012" turn
        /// "Viewer.sft" into "ABC00012.sft".
        /// </summary>
        private void ModifyOSDFile(string FileName, string PackageID)
        {
            FileInfo file = new FileInfo(FileName);
            try
            {
                StreamReader rdr = File.OpenText(file.FullName);
                string content = rdr.ReadToEnd();
                rdr.Close();
                StreamWriter writer = File.CreateText(file.FullName);
                writer.Write(content.Replace(virtualPackageName + ".sft", PackageID + ".sft"));
                writer.Close();
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.ModifySourceFiles. Error: " + crm.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Read may return fewer bytes than asked, so the loop keeps filling from offset sum until
        /// Read returns 0. Open errors propagate to CreateVirtualApplications' catch.
        /// </summary>
        private byte[] LoadIconImage(string IconPath)
        {
            byte[] icon;
            FileStream fs = new FileStream(IconPath, FileMode.Open, FileAccess.Read);
            try
            {
                int len = (int)fs.Length;
                icon = new byte[len];
                int count,
                    sum = 0;
                while ((count = fs.Read(icon, sum, len - sum)) > 0)
                    sum += count;
            }
            finally
            {
                fs.Close();
            }
            return icon;
        }

        /// <summary>
        /// Each character's code is turned into a decimal string, parsed back as a byte, formatted
        /// as two hex digits and finally decoded. The net result is one byte per character equal to
        /// its code, so "{A" gives 0x7B, 0x41. A code above 255 makes Convert.ToByte throw, and an
        /// empty string gives an empty array.
        /// </summary>
        private byte[] StrToByteArray(string str)
        {
            string hexString = "";
            foreach (char c in str)
            {
                int tmp = c;
                hexString += String.Format("{0:x2}", System.Convert.ToByte(tmp.ToString()));
            }
            return StringToByteArray(hexString);
        }

        /// <summary>
        /// Parses each pair of hex digits into one byte; StrToByteArray always passes an
        /// even-length string.
        /// </summary>
        private byte[] StringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Picks the first file, in GetFiles order, whose path ends with "manifest.xml"
        /// (case-sensitive). Each root attribute is read by reloading the file, and a missing
        /// attribute yields "".
        /// </summary>
        private void LoadManifestXML(string manifestFolder)
        {
            string FileName = "";
            foreach (string filePath in Directory.GetFiles(manifestFolder))
            {
                if (filePath.EndsWith("manifest.xml"))
                {
                    FileName = filePath;
                    break;
                }
            }
            if (FileName != "")
            {
                // With no resolver, external DTDs and entities are not fetched while loading.
                manifestXML.XmlResolver = null;
                manifestXML.Load(FileName);
                versionGUID = ReadPackageXMLAttribute(FileName, "VERSIONGUID");
                packageGUID = ReadPackageXMLAttribute(FileName, "GUID");
                virtualPackageName = ReadPackageXMLAttribute(FileName, "NAME");
            }
            else
            {
                // Caught by CreateVPackage, which logs it and returns "".
                throw new Exception("Manifest file for Virtual Application Package not found!");
            };
        }

        /// <summary>
        /// Copies top-level files except .sprj ones, compared case-insensitively, and every file
        /// one subdirectory deep, creating those subdirectories and overwriting existing files.
        /// Deeper levels are not copied.
        /// </summary>
        private void CopyFiles(string sourcePath, string destinationPath)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourcePath);
            DirectoryInfo destDir = new DirectoryInfo(destinationPath);
            try
            {
                foreach (FileInfo file in sourceDir.GetFiles())
                {
                    if (file.Extension.ToLower() != ".sprj") file.CopyTo(System.IO.Path.Combine(destDir.ToString(), file.Name), true);
                }
                foreach (DirectoryInfo directory in sourceDir.GetDirectories())
                {
                    if (!Directory.Exists(destDir + "\\" + directory.Name))
                        Directory.CreateDirectory(destDir + "\\" + directory.Name);
                    foreach (FileInfo file in directory.GetFiles())
                    {
                        string Source = System.IO.Path.Combine(sourceDir + "\\" + directory.ToString(), file.Name).ToString();
                        string Destination = System.IO.Path.Combine(destDir + "\\" + directory.ToString(), file.Name).ToString();
                        File.Copy(Source, Destination, true);
                    }
                }
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.CopyFiles. Error: " + crm.Message, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// An APP element missing NAME, VERSION, ICON or OSD raises a NullReferenceException that
        /// propagates to CreateVPackage.
        /// </summary>
        private void CreateDataTable(string SourceFolder)
        {
            virtualApplication.Columns.Add("NAME");
            virtualApplication.Columns.Add("VERSION");
            virtualApplication.Columns.Add("ICON");
            virtualApplication.Columns.Add("GUID");
            XmlElement root = manifestXML.DocumentElement;
            XmlNodeList applicationList = root.GetElementsByTagName("APP");
            for (int index = 0; index < applicationList.Count; index++)
            {
                row = virtualApplication.NewRow();
                row["NAME"] = applicationList[index].Attributes["NAME"].Value.ToString();
                row["VERSION"] = applicationList[index].Attributes["VERSION"].Value.ToString();
                row["VERSION"] = applicationList[index].Attributes["VERSION"].Value.ToString();
                // Example: "%SFT_MIME_SOURCE%/Icons/a.ico" becomes "<SourceFolder>\Icons\a.ico",
                // because slashes are converted before the token is replaced.
                row["ICON"] = applicationList[index].Attributes["ICON"].Value.ToString().Replace("/", "\\").Replace("%SFT_MIME_SOURCE%", SourceFolder);
                // Example: "%SFT_MIME_SOURCE%/x.osd" becomes "x.osd" under SourceFolder, and GUID
                // is read from that OSD file's root element.
                row["GUID"] = ReadXMLAttribute(SourceFolder, applicationList[index].Attributes["OSD"].Value.ToString().Replace("%SFT_MIME_SOURCE%/", ""), "SOFTPKG", "GUID").ToString();
                virtualApplication.Rows.Add(row);
            }
        }

		/// <summary>
		/// Reads the attribute from the root element of FolderName\FileName, returning "" after
		/// logging when the file or attribute is missing.
		/// </summary>
		private static string ReadXMLAttribute(string FolderName, string FileName, string Element, string Attribute)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(FolderName + "\\" + FileName);
                 XmlElement root = doc.DocumentElement;
                 return root.Attributes[Attribute].Value;            
             }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.ReadXMLAttribute. Error: " + crm.Message, LogLevel.Error);
                return "";
            }
        }

        /// <summary>
        /// Returns "" after logging when the file cannot be loaded or the root lacks the attribute.
        /// </summary>
        private static string ReadPackageXMLAttribute(string FileName, string Attribute)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(FileName);
                XmlElement root = doc.DocumentElement;
                return root.Attributes[Attribute].Value;
            }
            catch (Exception crm)
            {
                Logging.AddNew(LogType.Distribution, "Error in VirtualApp.ReadPackageXMLAttribute. Error: " + crm.Message, LogLevel.Error);
                return "";
            }
        }
        #endregion
    }
}
