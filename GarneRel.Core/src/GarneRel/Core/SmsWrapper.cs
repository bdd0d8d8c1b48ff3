/*
 * Holds the settings of one SMS package and writes or reads them in a wrapper XML file.
 * WriteWrapperXML creates the file with a Package root holding global settings and a final Version
 * element. WriteNewProgram then loads that file and inserts a program element built from the
 * install fields, right after Version, so it should run after WriteWrapperXML. The static readers
 * return element text, with "" for anything missing. GetPrograms recovers program names from the
 * parents of File elements.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace GarneRel.Core
{
    public class SMSWrapper
    {
        /// <summary>
        /// Enum values are written with ToString, so the XML holds member names such as "Yes" or
        /// "Prompt". Renaming a member changes what existing readers of the file see.
        /// </summary>
        public enum UseWrapperType
        {
            Yes,
            No
        }
        public enum MSILoggingType
        {
            Yes,
            No
        }

        public enum PatchApplyType
        {
            All,
            Latest
        }

        public enum RebootType
        {
            Yes,
            No,
            Prompt
        }


        // Package class variables
        public string name;
        public string applicationName;
        public string applicationManufacturer;
        public string applicationVersion;
        public string applicationRelease;
        /// <summary>
        /// Written to the XML as its decimal number, not as a name.
        /// </summary>
        public int applicationType;
        private Log log = new Log();
        public string logUser = "";
        
        // Package wrapper default values
        public string version = "3.0.0";
        // Install variables
        public UseWrapperType useWrapper = UseWrapperType.Yes;
        public MSILoggingType msiLogging = MSILoggingType.Yes;
        public PatchApplyType patchesToApply = PatchApplyType.Latest;
        public RebootType reboot = RebootType.No;

        /// <summary>
        /// These install defaults are copied into a new program element by WriteNewProgram unless
        /// they are changed beforehand.
        /// </summary>
        public string installFile = "Install.msi";
        public string installParameters = "";
        public string installMode = "/qb!";
        public string installProcessToCheck = "";
        public string installProcessToKill = "";
        public string installTransforms = "";
        public string installPreScript = "";
        public string installPostScript = "";
        /// <summary>
        /// Stored and written as plain text, not parsed as a number.
        /// </summary>
        public string installAllowedReturnCodes = "0";

        public string uninstallFile = "Install.msi";
        public string uninstallParameters = "";
        public string uninstallMode = "/qb!";
        public string uninstallProcessToCheck = "";
        public string uninstallProcessToKill = "";
        public string uninstallPreScript = "";
        public string uninstallPostScript = "";
        public string uninstallAllowedReturnCodes = "0";

        public string repairFile = "Install.msi";
        public string repairParameters = "";
        public string repairMode = "/qb!";
        public string repairProcessToCheck = "";
        public string repairProcessToKill = "";
        public string repairPreScript = "";
        public string repairPostScript = "";
        public string repairAllowedReturnCodes = "0";

        

        public SMSWrapper()
        {

        }

        /// <summary>
        /// Sets only the global values. All install, uninstall and repair settings keep their field
        /// defaults.
        /// </summary>
        public SMSWrapper(string Name, string ApplicationName, string ApplicationManufacturer, string ApplicationVersion, string ApplicationRelease, int ApplicationType)
        {
            this.name = Name;
            this.applicationName = ApplicationName;
            this.applicationManufacturer = ApplicationManufacturer;
            this.applicationVersion = ApplicationVersion;
            this.applicationRelease = ApplicationRelease;
            this.applicationType = ApplicationType;
        }

        public void WriteWrapperXML(string xmlFilePath)
        {
            Logging.AddNew(LogType.Packages, "Creating new XML file...", LogLevel.Debug, logUser);
            // Creates the file, or overwrites an existing one, at xmlFilePath. The encoding given
            // here matches the declaration written below.
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(xmlFilePath, Encoding.GetEncoding("ISO-8859-1"));
            xmlWriter.Formatting = System.Xml.Formatting.Indented;
            xmlWriter.Namespaces = true;
            xmlWriter.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=""ISO-8859-1""");
            // The root element is Package, with no namespace. WriteNewProgram and the readers all
            // start from this root.
            xmlWriter.WriteStartElement("", "Package", "");
            // Global Settings
            xmlWriter.WriteElementString("Name", this.name);
            xmlWriter.WriteElementString("ApplicationName", this.applicationName);
            xmlWriter.WriteElementString("ApplicationManufacturer", this.applicationManufacturer);
            xmlWriter.WriteElementString("ApplicationVersion", this.applicationVersion);
            xmlWriter.WriteElementString("ApplicationRelease", this.applicationRelease);
            xmlWriter.WriteElementString("ApplicationType", this.applicationType.ToString());
            xmlWriter.WriteElementString("UseWrapper", this.useWrapper.ToString());
            xmlWriter.WriteElementString("MSILogging", this.msiLogging.ToString());
            xmlWriter.WriteElementString("PatchesToApply", this.patchesToApply.ToString());
            xmlWriter.WriteElementString("Reboot", this.reboot.ToString());
            // WriteRaw bypasses the writer's indentation, so this newline and the two leading
            // spaces keep Version aligned with its siblings.
            xmlWriter.WriteWhitespace(Environment.NewLine);
            // WriteRaw does not escape its text, so version must be plain text without XML special
            // characters. WriteNewProgram later looks up this element as its insertion point.
            xmlWriter.WriteRaw("  <Version>" + this.version + "</Version>" + Environment.NewLine);
            xmlWriter.WriteEndElement();
            xmlWriter.Close();
        }

        public void WriteNewProgram(string xmlFilePath, string programName)
        {
            // Load wrapper XML
            System.Xml.XmlDocument xmlFile = new System.Xml.XmlDocument();
            xmlFile.Load(xmlFilePath);

            // Check if program alredy exists
            System.Xml.XmlNodeList programNode = xmlFile.GetElementsByTagName(programName);
            if (programNode.Count == 0)
            {
                // INSTALL ACTION
                // Create node
                System.Xml.XmlElement installNode = xmlFile.CreateElement(programName);
                // Create subnodes
                System.Xml.XmlElement fileNode = xmlFile.CreateElement("File");
                if (this.installFile != "")
                {
                    System.Xml.XmlText fileValue = xmlFile.CreateTextNode(this.installFile);
                    fileNode.AppendChild(fileValue);
                }
                installNode.AppendChild(fileNode);
                System.Xml.XmlElement parametersNode = xmlFile.CreateElement("Parameters");
                if (this.installParameters != "")
                {
                    System.Xml.XmlText parametersValue = xmlFile.CreateTextNode(this.installParameters);
                    parametersNode.AppendChild(parametersValue);
                }
                installNode.AppendChild(parametersNode);
                System.Xml.XmlElement modeNode = xmlFile.CreateElement("Mode");
                if (this.installMode != "")
                {
                    System.Xml.XmlText modeValue = xmlFile.CreateTextNode(this.installMode);
                    modeNode.AppendChild(modeValue);
                }
                installNode.AppendChild(modeNode);
                System.Xml.XmlElement checkNode = xmlFile.CreateElement("ProcessToCheck");
                if (this.installProcessToCheck != "")
                {
                    System.Xml.XmlText checkValue = xmlFile.CreateTextNode(this.installProcessToCheck);
                    checkNode.AppendChild(checkValue);
                }
                installNode.AppendChild(checkNode);
                System.Xml.XmlElement processKillNode = xmlFile.CreateElement("ProcessToKill");
                if (this.installProcessToKill != "")
                {
                    System.Xml.XmlText processKillValue = xmlFile.CreateTextNode(this.installProcessToKill);
                    processKillNode.AppendChild(processKillValue);
                }
                installNode.AppendChild(processKillNode);
                System.Xml.XmlElement transformsNode = xmlFile.CreateElement("Transforms");
                if (this.installTransforms != "")
                {
                    System.Xml.XmlText transformsValue = xmlFile.CreateTextNode(this.installTransforms);
                    transformsNode.AppendChild(transformsValue);
                }
                installNode.AppendChild(transformsNode);
                System.Xml.XmlElement preScriptNode = xmlFile.CreateElement("PreScript");
                if (this.installPreScript != "")
                {
                    System.Xml.XmlText preScriptValue = xmlFile.CreateTextNode(this.installPreScript.Trim());
                    preScriptNode.AppendChild(preScriptValue);
                }
                installNode.AppendChild(preScriptNode);
                System.Xml.XmlElement postScriptNode = xmlFile.CreateElement("PostScript");
                if (this.installPostScript != "")
                {
                    System.Xml.XmlText postScriptValue = xmlFile.CreateTextNode(this.installPostScript);
                    postScriptNode.AppendChild(postScriptValue);
                }
                installNode.AppendChild(postScriptNode);
                System.Xml.XmlElement exitCodesNode = xmlFile.CreateElement("AllowedReturnCodes");
                if (this.installAllowedReturnCodes != "")
                {
                    System.Xml.XmlText exitCodesValue = xmlFile.CreateTextNode(this.installAllowedReturnCodes);
                    exitCodesNode.AppendChild(exitCodesValue);
                }
                installNode.AppendChild(exitCodesNode);
                // Insert install node

                System.Xml.XmlNodeList nodeList = xmlFile.GetElementsByTagName("Version");
                // Inserts the program as the root's child directly after the first Version
                // element. Each later program therefore appears before earlier ones. If Version is
                // missing, the null reference makes InsertAfter place the program at the start of
                // the root's children.
                xmlFile.DocumentElement.InsertAfter(installNode, nodeList[0]);
                // Rewrites the whole file at the path it was loaded from.
                xmlFile.Save(xmlFilePath);
            }
        }

        public static string ReadWrapperXMLElement(string xmlFilePath, string elementName)
        {
            string returnValue;
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(xmlFilePath);
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                // The indexer returns the first direct child with this name, or null. A null
                // result throws on InnerText and is caught, so "" covers a missing file, a missing
                // element and an empty element alike.
                System.Xml.XmlElement node = root[elementName];
                returnValue = node.InnerText;
            }
            catch
            {
                returnValue = "";
            }
            return returnValue;
        }

        /// <summary>
        /// Reads a value nested one level down, for example the File element of a program element
        /// named by parentNodeName.
        /// </summary>
        public static string ReadWrapperXMLElement(string xmlFilePath, string parentNodeName, string elementName)
        {
            string returnValue;
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(xmlFilePath);
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                System.Xml.XmlElement parentNode = root[parentNodeName];
                System.Xml.XmlElement node = parentNode[elementName];
                returnValue = node.InnerText;
            }
            catch
            {
                returnValue = "";
            }
            return returnValue;
        }

        public static List<string> GetPrograms(string xmlFilePath)
        {
            List<string> returnValue = new List<string>();
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(xmlFilePath);
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                // The path //File matches File elements anywhere in the document. WriteNewProgram
                // gives each program exactly one File child, so the parent names are the program
                // names, in document order.
                System.Xml.XmlNodeList nodeList = root.SelectNodes("//File");
                foreach (System.Xml.XmlNode node in nodeList)
                {
                    // An exception part-way through leaves the names gathered so far in the list.
                    // A file that fails to load yields an empty list.
                    returnValue.Add(node.ParentNode.Name);
                }
            }
            catch
            {

            }
            return returnValue;
        }
    }
}
