using GarneRel.Core;
using GarneRel.Core.DAL;
using System;

namespace GarneRel.Core.Threads
{
    /// <summary>
    /// Threaded delete of a user
    /// </summary>
    public class DeleteUserThread
    {
        /// <summary>
        /// Sets the portal user item
        /// </summary>
        private UserItem portalUser;
        /// <summary>
        /// Sets the user name
        /// </summary>
        private string userName;
        /// <summary>
        /// Sets the resource id
        /// </summary>
        private string cmresourceID;
        /// <summary>
        /// Logs to the database
        /// </summary>
        private Log log = new Log();
        /// <summary>
        /// User name written to the log
        /// </summary>
        public string logUser = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteUserThread()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userEntry">Portal user item</param>
        public DeleteUserThread(UserItem userEntry)
        {
            // userEntry must not be null, since its fields are read immediately. The parameterless
            // constructor leaves every field unset.
            portalUser = userEntry;
            userName = userEntry.Name;
            cmresourceID = userEntry.ResourceID;
        }

        /// <summary>
        /// Deletes the user
        /// </summary>
        public void DeleteUser()
        {

            Logging.AddNew(LogType.User, "**** Deleting user '" + userName + "' ****", LogLevel.Information, logUser);

            try
            {
                User _User = new User();
                _User.logUser = logUser;
                // A null ResourceID converts to 0. A non-numeric or negative value throws, and
                // that failure is logged while the database step still runs.
                _User.DeleteUser(Convert.ToUInt32(cmresourceID));

                Logging.AddNew(LogType.User, "User named '" + userName + "' was successfully deleted from ConfigMgr.", LogLevel.Information, logUser);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.User, "Error deleting user " + userName + " from ConfigMgr. " + ex.Message, LogLevel.Error, logUser);
            }
            
            try
            {
                // The portal record is removed even when the ConfigMgr delete failed, because the
                // two steps are handled independently.
                if (portalUser != null) // delete portal user
                {
                    Logging.AddNew(LogType.Computer, "Deleting computer '" + userName + "' from database", LogLevel.Information, logUser);
                    portalUser.Delete();
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error deleting user " + userName + " from database. " + ex.Message, LogLevel.Error, logUser);
            }
        }
    }
}
