using System;

namespace GarneRel.Core
{
    /// <summary>
    /// CRUD Functions related to ConfigMgr Folders.
    /// </summary>
    public class Folder
    {
        /// <summary>
        /// Object type codes stored in the ObjectType property of folders and folder items;
        /// ROOTFOLDER is the parent ID used for a top-level folder.
        /// </summary>
        public const int SMS_PACKAGE = 2;
        public const int SMS_TASKSEQUENCEPACKAGE = 20;
        public const int SMS_ADVERTISEMENT = 3;
        public const int ROOTFOLDER = 0;
        public const int SMS_APPLICATIONLATEST = 6000;
        public const int SMS_Collection_Device = 5000;
        public const int SMS_Collection_User = 5001;

        /// <summary>
        /// Defaults to the configured server; the second constructor replaces it for every call
        /// made on that instance.
        /// </summary>
        string servername = Settings.ConfigMgr_Server;

        /// <summary>
        /// Initializes a new instance of the <see cref="Folder"/> class.
        /// </summary>
        public Folder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Folder"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        public Folder(string serverName)
        {
            servername = serverName;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string EscapeWql(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Creates a folder in the console.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="parentNodeID">The parent node id.</param>
        /// <returns></returns>
        public int CreateConsoleFolder(string name, int objectType, int parentNodeID)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();

                var resultObject = connection.WqlConnection.CreateInstance("SMS_ObjectContainerNode");
                resultObject["Name"].StringValue = name;
                resultObject["ObjectType"].IntegerValue = objectType;
                resultObject["ParentContainerNodeID"].IntegerValue = parentNodeID;
                // Get is called after Put to reload the instance so the ContainerNodeID assigned
                // by the server can be read.
                resultObject.Put();
                resultObject.Get();

                return resultObject["ContainerNodeID"].IntegerValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.CreateConsoleFolder. Error: " + ex.Message, LogLevel.Error);
                // Any failure returns -1, the same value the lookup methods use for "not found".
                return -1;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Moves a folder to different parent folder in the ConfigMgr Console.
        /// </summary>
        /// <param name="sourceContainerID">The source container identifier.</param>
        /// <param name="destinationContainerID">The destination container identifier.</param>
        public void MoveConsoleFolder(int sourceContainerID, int destinationContainerID)
        {
            var connection = new Connection(servername);

            try
            {
                connection.Connect();

                var methodParameters = new System.Collections.Generic.Dictionary<string, object>();
                // MoveFolders accepts several folders, so the single source ID is wrapped in an
                // array.
                var containerNodeIDs = new int[] { sourceContainerID };
                methodParameters.Add("ContainerNodeIDs", containerNodeIDs);
                methodParameters.Add("TargetContainerNodeID", destinationContainerID);
                connection.WqlConnection.ExecuteMethod("SMS_ObjectContainerNode", "MoveFolders", methodParameters);
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.MoveConsoleFolder. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to move folder. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.MoveConsoleFolder. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to move folder. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Deletes the console folder.
        /// </summary>
        /// <param name="nodeID">The node identifier.</param>
        public void DeleteConsoleFolder(int nodeID)
        {
            var connection = new Connection(servername);

            try
            {
                // -1 is the not-found value returned by the lookups here, so passing it straight
                // through does nothing instead of trying to delete it.
                if (nodeID != -1)
                {
                    connection.Connect();

                    var query = "SMS_ObjectContainerNode.ContainerNodeID=" + nodeID;

                    var resultObject = connection.WqlConnection.GetInstance(query);
                    resultObject.Delete();
                }
            }
            catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.DeleteConsoleFolder. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to delete folder. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.DeleteConsoleFolder. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to delete folder. Error: " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Finds a console folder given a name.
        /// </summary>
        /// <param name="name">The folder name.</param>
        /// <param name="objectType">The object type.</param>
        /// <returns></returns>
        public int GetConsoleFolderID(string name, int objectType)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();
                // Stays -1 when nothing matches. If several folders share the name and type, the
                // last one returned by the query wins.
                var containerNodeID = -1;

                // ObjectType is compared with a quoted value even though it is an integer.
                var query = "SELECT ContainerNodeID from SMS_ObjectContainerNode WHERE Name = '" + EscapeWql(name) + "' AND ObjectType = '" + objectType + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ContainerNodeID"].IntegerValue;
                }

                return containerNodeID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.GetConsoleFolderID. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Unable to get ContainerNodeID. " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Determines whether the given folder exists in the console.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="nodeID">The node identifier.</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool ExistsConsoleFolder(string name, int objectType, int nodeID)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();
                var containerNodeID = -1;

                var query = "SELECT ContainerNodeID from SMS_ObjectContainerNode WHERE Name = '" + EscapeWql(name) + "' AND ObjectType = '" + objectType + "' AND ContainerNodeID = '" + nodeID + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ContainerNodeID"].IntegerValue;
                }

                // Only IDs above 0 count as found, so both -1 (no match) and 0 (the root) return
                // false.
                if (containerNodeID > 0) return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Finds a console folder given a name and its parent folder.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="parentNodeID">The parent node id.</param>
        /// <returns></returns>
        public int GetConsoleFolderID(string name, int objectType, int parentNodeID)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();
                var containerNodeID = -1;

                var query = "SELECT ContainerNodeID from SMS_ObjectContainerNode WHERE Name = '" + EscapeWql(name) + "' AND ObjectType = '" + objectType + "' AND ParentContainerNodeID = '" + parentNodeID + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ContainerNodeID"].IntegerValue;
                }

                return containerNodeID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.GetConsoleFolderID. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Unable to get ContainerNodeID. " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the name of the console folder.
        /// </summary>
        /// <param name="nodeID">The node identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="parentNodeID">The parent node id.</param>
        /// <returns></returns>
        public string GetConsoleFolderName(int nodeID, int objectType, int parentNodeID)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();
                // An empty string is returned when no folder matches all three values.
                var name = string.Empty;

                var query = "SELECT Name from SMS_ObjectContainerNode WHERE ContainerNodeID = " + nodeID + " AND ObjectType = '" + objectType + "' AND ParentContainerNodeID = '" + parentNodeID + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    name = folder["Name"].StringValue;
                }

                return name;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.GetConsoleFolderName. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Unable to get ContainerNodeID. " + ex.Message);
            }
            finally
            {
                connection.Dispose();
            }
        }


        /// <summary>
        /// Moves a package to different folder in the ConfigMgr Console.
        /// </summary>
        /// <param name="itemObjectID">The item object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="sourceContainerID">The source container identifier.</param>
        /// <param name="destinationContainerID">The destination container identifier.</param>
        public void MoveConsoleFolderItem(string itemObjectID, int objectType, int sourceContainerID, int destinationContainerID)
        {
            // The move is skipped entirely when the item is already a member of the destination
            // folder, which makes a repeated call do nothing.
            if (!ConfigMgr.Query.ExistsFolderMember(destinationContainerID, itemObjectID))
            {
                var connection = new Connection(servername);

                try
                {
                    connection.Connect();

                    var methodParameters = new System.Collections.Generic.Dictionary<string, object>();
                    var instanceKeys = new string[] { itemObjectID };
                    methodParameters.Add("InstanceKeys", instanceKeys);
                    // ContainerNodeID must be the folder that currently holds the item; the move
                    // uses it as the source of the move.
                    methodParameters.Add("ContainerNodeID", sourceContainerID);
                    methodParameters.Add("TargetContainerNodeID", destinationContainerID);
                    methodParameters.Add("ObjectType", objectType);
                    connection.WqlConnection.ExecuteMethod("SMS_ObjectContainerItem", "MoveMembers", methodParameters);
                }
                catch (Microsoft.ConfigurationManagement.ManagementProvider.SmsException ex)
                {
                    Logging.AddNew(LogType.Folder, "Error in Folder.MoveConsoleFolderItem. Error: " + ex.Message, LogLevel.Error);
                    throw new Exception("Failed to move folder item. Error: " + ex.Message);
                }
                finally
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the folder ID for specified package.
        /// </summary>
        /// <param name="instanceKey">The instance key.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns></returns>
        public int GetObjectFolderID(string instanceKey, int objectType)
        {
            var connection = new Connection(servername);

            try
            {
                connection.Connect();
                var containerNodeID = -1;

                // Stays -1 when the item is in no folder. An item in several folders returns the
                // last one the query yields.
                var query = "SELECT ContainerNodeID from SMS_ObjectContainerItem WHERE InstanceKey = '" + EscapeWql(instanceKey) + "' AND ObjectType = '" + objectType + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ContainerNodeID"].IntegerValue;
                }

                return containerNodeID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.GetObjectFolderID. Error: " + ex.Message, LogLevel.Error);
                // Errors also return -1, so callers cannot tell a failed query from an item that
                // is in no folder.
                return -1;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Gets the parent folder ID of the specified folder.
        /// </summary>
        /// <param name="sourceContainerID">The source container identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns></returns>
        public int GetParentFolderID(int sourceContainerID, int objectType)
        {
            var connection = new Connection(servername);
            // Declared outside the try so it keeps -1 when no folder matches; a top-level folder
            // gives its parent ID, normally 0.
            int containerNodeID = -1;

            try
            {
                connection.Connect();

                var query = "SELECT ParentContainerNodeID from SMS_ObjectContainerNode WHERE ContainerNodeID = '" + sourceContainerID + "' AND ObjectType = '" + objectType + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ParentContainerNodeID"].IntegerValue;
                }

                return containerNodeID;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Folder, "Error in Folder.GetParentFolderID. Error: " + ex.Message, LogLevel.Error);
                return -1;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Determines whether the given folder exists in the console.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <param name="parentFolderType">Type of the parent folder.</param>
        /// <param name="parentFolderID">The parent folder ID.</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool ExistsConsoleFolderParent(string Name, int parentFolderType, int parentFolderID)
        {
            var connection = new Connection(servername);
            try
            {
                connection.Connect();
                var containerNodeID = -1;

                var query = "SELECT ContainerNodeID from SMS_ObjectContainerNode WHERE Name = '" + EscapeWql(Name) + "' AND ObjectType = '" + parentFolderType + "' AND ParentContainerNodeID = '" + parentFolderID + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var folder in resultObject)
                {
                    containerNodeID = folder["ContainerNodeID"].IntegerValue;
                }

                // Same rule as ExistsConsoleFolder: only a positive ID means a child with this
                // name exists under the given parent.
                if (containerNodeID > 0) return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
