namespace GarneRel.Core
{
    using System;
    using System.Collections.Generic;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

    /// <summary>
    /// Reads and changes machine variables on SMS_MachineSettings through WMI, and repeats every
    /// add or delete against the MDT record found for the same resource.
    /// </summary>
    public class ComputerVariable
    {
        /// <summary>
        /// Shared by every method and replaced on each call, so one instance must not serve two
        /// calls at once.
        /// </summary>
        private WqlConnectionManager connectionManager = null;
        private Connection connection = new Connection();

        /// <summary>
        /// Class to manage computer variables, create new, delete and view existing variables in configmgr.
        /// </summary>
        public ComputerVariable()
        {
            // Empty constructor
        }

        /// <summary>
        /// Class to manage computer variables, create new, delete and view existing variables in configmgr.
        /// </summary>
        /// <param name="ConnectionManager">An open connection to the configmgr site</param>
        public ComputerVariable(WqlConnectionManager ConnectionManager)
        {
            connectionManager = ConnectionManager;
        }

        /// <summary>
        /// Get value of specific variable.
        /// </summary>
        /// <param name="resourceID">ResourceID of system</param>
        /// <param name="siteserver">Site server to connect to</param>
        /// <param name="key">Name of variable</param>
        /// <returns>Value of variable</returns>
        public string GetValue(int resourceID, string siteserver, string key)
        {
            try
            {
                string val = string.Empty;
                Dictionary<string, string> allVariables = GetVariables(resourceID, siteserver);
                // A missing key leaves val null, so callers get null rather than an exception for
                // an unknown variable.
                allVariables.TryGetValue(key, out val);
                return val;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get all variables from a configmgr device.
        /// </summary>
        /// <param name="resourceID">ResourceID of system</param>
        /// <param name="siteServer">Site server to connect to</param>
        /// <returns>Dictionary of variables and their values present on configmgr object</returns>
        public Dictionary<string, string> GetVariables(int resourceID, string siteServer)
        {
            Dictionary<string, string> allVariables = new Dictionary<string, string>();

            try
            {
                // A resource ID of zero or below, or no server name, skips the query and returns
                // an empty dictionary.
                if (resourceID > 0 && !string.IsNullOrEmpty(siteServer))
                {
                    // Create new WQL connection
                    connection = new Connection(siteServer);
                    connectionManager = connection.Connect();

                    IResultObject variables = this.connectionManager.QueryProcessor.ExecuteQuery("Select * from SMS_MachineSettings where ResourceId = '" + resourceID + "'");
                    foreach (IResultObject variable in variables)
                    {
                        // Query results come back without lazy properties such as
                        // MachineVariables; Get() loads the full object before the array is read.
                        variable.Get();

                        List<IResultObject> varItems = variable.GetArrayItems(@"MachineVariables");
                        foreach (IResultObject item in varItems)
                        {
                            // Add throws on a repeated name, so two variables with the same name
                            // on one machine make this call fail.
                            allVariables.Add(item["Name"].StringValue, item["Value"].StringValue);
                        }
                    }
                }
                return allVariables;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Also runs when the query was skipped, so a manager handed in through the
                // constructor is disposed by the first call.
                if (connectionManager != null)
                {
                    connectionManager.Dispose();
                    connectionManager.Close();
                }
            }
        }

        /// <summary>
        /// Add a variable to a configmgr device.
        /// </summary>
        /// <param name="resourceID">ResourceID of system</param>
        /// <param name="siteCode">SiteCode of site to connect to</param>
        /// <param name="siteServer">Site server to connect to</param>
        /// <param name="variable">Variable to add</param>
        /// <param name="value">Value of variable</param>
        public void AddVariable(int resourceID, string siteCode, string siteServer, string variable, string value)
        {
            try
            {
                // Stays null unless the query returns a row; with several rows the last one wins.
                IResultObject objMachineSettings = null;
                try
                {
                    // Create new WQL connection
                    Logging.AddNew(LogType.Computer, "AddVariable. Creating new WQL connection to siteserver '" + siteServer + " (sitecode " + siteCode + ").", LogLevel.Debug);
                    connection = new Connection(siteServer);
                    connectionManager = connection.Connect();
                    Logging.AddNew(LogType.Computer, "AddVariable. WQL connection created. Getting computer variable object for resource " + resourceID.ToString(), LogLevel.Debug);

                    // Get Machine Settings
                    IResultObject rSet = this.connectionManager.QueryProcessor.ExecuteQuery("Select * from SMS_MachineSettings where ResourceId = '" + resourceID.ToString() + "'");
                    foreach (IResultObject itmMachineSettings in rSet)
                    {
                        objMachineSettings = itmMachineSettings;
                    }

                    // A machine with no variables yet has no SMS_MachineSettings object, so one is
                    // created for this resource and site, saved, then queried back.
                    if (objMachineSettings == null)
                    { 
                        Logging.AddNew(LogType.Computer, "AddVariable. SMS_MachineSettings object does not exist, trying to create it.", LogLevel.Debug);
                        objMachineSettings = this.connectionManager.CreateInstance("SMS_MachineSettings");
                        objMachineSettings["ResourceID"].StringValue = resourceID.ToString();
                        objMachineSettings["SourceSite"].StringValue = siteCode;
                        objMachineSettings["LocaleID"].IntegerValue = 1033;
                        Logging.AddNew(LogType.Computer, "AddVariable. Saving newly created SMS_MachineSettings object. (Put())", LogLevel.Debug);
                        objMachineSettings.Put();
                        Logging.AddNew(LogType.Computer, "AddVariable. SMS_MachineSettings object was created, now reloading the object to start using it.", LogLevel.Debug);

                        // Now reget object (creates new object which we can then use)
                        rSet = this.connectionManager.QueryProcessor.ExecuteQuery("Select * from SMS_MachineSettings where ResourceId = '" + resourceID.ToString() + "'");
                        foreach (IResultObject itmMachineSettings in rSet)
                        {
                            objMachineSettings = itmMachineSettings;
                        }

                        // If the fresh query still finds nothing, the method throws without
                        // touching MDT.
                        if (objMachineSettings == null)
                        {
                            Logging.AddNew(LogType.Computer, "AddVariable. SMS_MachineSettings object could not be created.", LogLevel.Error);
                            throw new Exception("SMS_MachineSettings object could not be created.");
                        }

                        objMachineSettings.Get();
                        Logging.AddNew(LogType.Computer, "AddVariable. SMS_MachineSettings object successfully reloaded (Get()).", LogLevel.Debug);
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "AddVariable. SMS_MachineSettings object exists, proceeding...", LogLevel.Debug);
                    }

                    // Add variable
                    objMachineSettings.Get();
                    Logging.AddNew(LogType.Computer, "AddVariable. Creating/updating variable '" + variable + "' with value '" + value + "'.", LogLevel.Debug);
                    List<IResultObject> VarItems = null;

                    // Any entry of the same name is replaced by the new one, so this is how both
                    // add and update reach ConfigMgr.
                    VarItems = objMachineSettings.GetArrayItems("MachineVariables");
                    VarItems.RemoveAll(item => string.Equals(item["Name"].StringValue, variable, StringComparison.OrdinalIgnoreCase));
                    IResultObject newVariable = this.connectionManager.CreateEmbeddedObjectInstance("SMS_MachineVariable");
                    newVariable["Name"].StringValue = variable;
                    newVariable["Value"].StringValue = value;
                    newVariable["IsMasked"].BooleanValue = false;
                    Logging.AddNew(LogType.Computer, "AddVariable. Saving machine variables.", LogLevel.Debug);
                    VarItems.Add(newVariable);
                    objMachineSettings.SetArrayItems("MachineVariables", VarItems);
                    // ConfigMgr is saved before MDT; if the MDT step throws, the ConfigMgr change
                    // stays and the error is passed on to the caller.
                    objMachineSettings.Put();
                    Logging.AddNew(LogType.Computer, "AddVariable. Machine variables saved to ConfigMgr, now saving to MDT.", LogLevel.Debug);

                    DAL.ComputerItem computerObject = DAL.Computer.GetFromResourceId(resourceID);
                    if (computerObject != null)
                    {
                        // A stored MDT ID wins; otherwise the MDT record is looked up by the
                        // stored computer name.
                        if(computerObject.MdtID > 0)
                        {
                            Logging.AddNew(LogType.Computer, "AddVariable. Found MDTID " + computerObject.MdtID + " in computer object, using this.", LogLevel.Debug);
                            MDT.Query.AddComputerVariable(computerObject.MdtID, variable, value);
                        }
                        else
                        { 
                            int mdtID = MDT.Query.GetComputerIDByName(computerObject.Name);
                            Logging.AddNew(LogType.Computer, "AddVariable. Found MDTID " + mdtID + " in computer object based on netbios name, using this.", LogLevel.Debug);
                            MDT.Query.AddComputerVariable(mdtID, variable, value);
                        }
                    }
                    else
                    { 
                        // Computer object doesn't exist, perform a query against wmi for computer info for standardized name
                        Computer computer = new Computer(siteServer);
                        // With no portal record, the name is read from WMI by resource ID and used
                        // to find the MDT ID.
                        string computerName = computer.WMIComputerName((uint)resourceID, true);
                        int mdtID = MDT.Query.GetComputerIDByName(computerName);
                        Logging.AddNew(LogType.Computer, "AddVariable. Found MDTID " + mdtID + " by cm resourceid -> name -> mdtid, using this.", LogLevel.Debug);
                        MDT.Query.AddComputerVariable(mdtID, variable, value);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure here is logged at debug level and rethrown, so callers can
                    // tell that the variable was not saved.
                    Logging.AddNew(LogType.Computer, "AddVariable. Error saving machine variables. " + ex.Message, LogLevel.Debug);
                    if (ex.InnerException != null)
                    {
                        Logging.AddNew(LogType.Computer, "AddVariable. Error saving machine variables. " + ex.InnerException, LogLevel.Debug);
                    }
                    throw;
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "AddVariable. error creating IResultSet. " + ex.Message, LogLevel.Debug);
                if (ex.InnerException != null)
                {
                    Logging.AddNew(LogType.Computer, "AddVariable. Error saving machine variables. " + ex.InnerException, LogLevel.Debug);
                }
                throw;
            }
        }

        /// <summary>
        /// Delete a variable from a configmgr device.
        /// </summary>
        /// <param name="resourceID">ResourceID of system</param>
        /// <param name="siteCode">SiteCode of site to connect to</param>
        /// <param name="siteServer">Site server to connect to</param>
        /// <param name="variable">Variable to delete</param>
        public void DeleteVariable(int resourceID, string siteCode, string siteServer, string variable)
        {
            IResultObject objMachineSettings = null;

            try
            {
                // Create new WQL connection
                Logging.AddNew(LogType.Computer, "DeleteVariable. Creating new WQL connection to siteserver '" + siteServer + " (sitecode " + siteCode + ").", LogLevel.Debug);
                connection = new Connection(siteServer);
                connectionManager = connection.Connect();
                Logging.AddNew(LogType.Computer, "DeleteVariable. WQL connection created. Getting computer variable object for resource " + resourceID.ToString(), LogLevel.Debug);
                
                // Create new machine settings object
                objMachineSettings = this.connectionManager.CreateInstance("SMS_MachineSettings");
                objMachineSettings["ResourceID"].IntegerValue = resourceID;
                objMachineSettings["SourceSite"].StringValue = siteCode;
                objMachineSettings["LocaleID"].IntegerValue = 1033;
                objMachineSettings.Put();
                objMachineSettings.Get();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "DeleteVariable. Error getting machine variables. " + ex.Message, LogLevel.Debug);
                // A failure while connecting or loading ends the method quietly, leaving both
                // ConfigMgr and MDT untouched.
                return;
            }

            Logging.AddNew(LogType.Computer, "DeleteVariable. Machine variables to remove: '" + variable + "'.", LogLevel.Debug);

            // Load Machine Variables
            List<IResultObject> MachineVariables = objMachineSettings.GetArrayItems("MachineVariables");

            // Find variable we want to delete
            IResultObject delVar = null;
            foreach (IResultObject varMachineVariable in MachineVariables)
            {
                string name = varMachineVariable["Name"].StringValue.ToLower();

                // Names are compared case-insensitively; with duplicates only the last match is
                // removed.
                if (name == variable.ToLower())
                {
                    delVar = varMachineVariable;
                }
            }

            // If we found the variable we want to delete = delete it
            if (delVar != null)
            {
                Logging.AddNew(LogType.Computer, "DeleteVariable. Requested Machine variable found, deleting..", LogLevel.Debug);
                try
                {
                    MachineVariables.Remove(delVar);
                    Logging.AddNew(LogType.Computer, "DeleteVariable. Requested Machine variable succesfully deleted.", LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Computer, "DeleteVariable. Unable to delete requeted Machine variable. " + ex.Message, LogLevel.Debug);
                }
            }

            // Save the modified Machine Variables
            Logging.AddNew(LogType.Computer, "DeleteVariable. Saving Machine variables in order to commit changes.", LogLevel.Debug);

            // Saved even when no match was found, so the list is written back unchanged in that
            // case.
            try
            {
                objMachineSettings.Get();
                objMachineSettings.SetArrayItems("MachineVariables", MachineVariables);
                objMachineSettings.Put();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "DeleteVariable. Unable commit changes made to Machine variable. " + ex.Message, LogLevel.Debug);
                // Unlike the earlier steps, a failed save is rethrown, and MDT is then left
                // untouched.
                throw;
            }

            // Delete variable from MDT
            Logging.AddNew(LogType.Computer, "DeleteVariable. Deleting Machine variables from MDT.", LogLevel.Debug);
            // Runs even when the variable was not found in ConfigMgr, so MDT is always asked to
            // delete it.
            DAL.ComputerItem computerObject = DAL.Computer.GetFromResourceId(resourceID);
            if (computerObject != null)
            {
                if (computerObject.MdtID > 0)
                {
                    Logging.AddNew(LogType.Computer, "DeleteVariable. Found MDTID " + computerObject.MdtID + " in computer object, using this.", LogLevel.Debug);
                    MDT.Query.DeleteComputerVariable(computerObject.MdtID, variable);
                }
                else
                {
                    int mdtID = MDT.Query.GetComputerIDByName(computerObject.Name);
                    Logging.AddNew(LogType.Computer, "DeleteVariable. Found MDTID " + mdtID + " in computer object based on netbios name, using this.", LogLevel.Debug);
                    MDT.Query.DeleteComputerVariable(mdtID, variable);
                }
            }
            else
            {
                // Computer object doesn't exist, perform a query against wmi for computer info for standardized name
                Computer computer = new Computer(siteServer);
                string computerName = computer.WMIComputerName((uint)resourceID, true);
                int mdtID = MDT.Query.GetComputerIDByName(computerName);
                Logging.AddNew(LogType.Computer, "DeleteVariable. Found MDTID " + mdtID + " by cm resourceid -> name -> mdtid, using this.", LogLevel.Debug);
                MDT.Query.DeleteComputerVariable(mdtID, variable);
            }
        }

        /// <summary>
        /// Update a variable.
        /// </summary>
        /// <param name="resourceID">ResourceID of system</param>
        /// <param name="siteCode">SiteCode of site to connect to</param>
        /// <param name="siteServer">Site server to connect to</param>
        /// <param name="variable">Variable to update</param>
        /// <param name="value">New value of variable</param>
        public void UpdateValue(int resourceID, string siteCode, string siteServer, string variable, string value)
        {
            // An update is an add: the new entry is appended to the ConfigMgr list and passed to
            // MDT through AddComputerVariable.
            AddVariable(resourceID, siteCode, siteServer, variable, value);
        }
    }
}
