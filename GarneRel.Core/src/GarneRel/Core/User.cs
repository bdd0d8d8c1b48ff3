/*
 * Deletes a Configuration Manager user resource by ResourceID over a WQL connection, and logs each
 * deletion and any failure. The server comes from the constructor, or else from
 * Settings.ConfigMgr_Server.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

using System.DirectoryServices;
using System.Security.Principal;
using GarneRel.Entity;

namespace GarneRel.Core
{
    class User
    {
        #region Public properties
        /// <summary>
        /// Passed as the user argument to each Logging.AddNew call in DeleteUser.
        /// </summary>
        public string logUser = "";

        #endregion

        #region Private properties

        private Log log = new Log();

        private string serverName = "";

        #endregion

        #region Constructor
        public User()
        { }
        public User(string ServerName)
        {
            serverName = ServerName;
        }
        #endregion

        public void DeleteUser(UInt32 ResourceID)
        {
            // The fallback is stored in the field, so later calls on this instance keep using that
            // server.
            if (String.IsNullOrEmpty(serverName)) serverName = Settings.ConfigMgr_Server;
            Connection c = new Connection(serverName);
            try
            {
                c.Connect();
                // For a ResourceID of 16777220, the path is SMS_R_USER.ResourceID='16777220'.
                IResultObject colResources = c.WqlConnection.GetInstance("SMS_R_USER.ResourceID='" + ResourceID + "'");
                foreach (IResultObject resource in colResources)
                {
                    Logging.AddNew(LogType.Computer, "Deleting resource having ResourceID " + ResourceID + " on site server " + serverName, LogLevel.Information, logUser);
                    resource.Delete();
                }
            }
            catch (SmsException crm)
            {
                // SmsException has to be caught before Exception. Both paths log and then throw a
                // plain Exception that carries only the original message.
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.DeleteUser. Error: " + crm.Message, LogLevel.Error, logUser);
                throw new Exception("Failed to delete the user! Details: " + crm.Message);
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.DeleteUser. Error: " + e.Message, LogLevel.Error, logUser);
                throw new Exception("Failed to delete the user! Details: " + e.Message);
            }
            finally
            {
                // Disposes the connection even when Connect or the delete fails.
                c.Dispose();
            }
        }

    }
}
