using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Threads;
using GarneRel.MDT;
using Log = GarneRel.Core.Log;
using Computer = GarneRel.Core.Computer;
using Assembly = System.Reflection.Assembly;

namespace GarneRel.DeploySvc
{
    /// <summary>
    /// The only state is held in the instance fields ctx and HasClientAccess. How long a permission
    /// verdict stays valid therefore depends on how long one instance keeps serving the same
    /// caller.
    /// </summary>
    public class DeploymentService : iDeploymentService
    {
        #region Variables

        /// <summary>
        /// Assigned only by Connect(userName, passWord). While it is null, WhoAmI reports the
        /// Windows identity of the current service call instead of a UserContext identity.
        /// </summary>
        public UserContext ctx = null;
        /// <summary>
        /// Static, so a single helper is built from Settings.Portal_DBConnString when the type is
        /// initialized and is shared by every instance of the service.
        /// </summary>
        public static SQLHelper sqlHelp = new SQLHelper(Settings.Portal_DBConnString);
        /// <summary>
        /// Starts false and is written only by HasAccess. Every guarded method reads it, so until
        /// HasAccess has run on this instance those methods refuse the call and return their
        /// neutral value.
        /// </summary>
        public bool HasClientAccess = false;

        #endregion Variables

        #region Connect

        /// <summary>
        /// Connect to the server
        /// </summary>
        /// <returns>Returns a boolean</returns>
        public bool Connect()
        {
            // The parameterless overload does no connection work and always returns true, whatever
            // the state of ctx or HasClientAccess.
            try
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Connect to the server with username & password
        /// </summary>
        /// <param name="userName">The username</param>
        /// <param name="passWord">The password</param>
        /// <returns>Returns a boolean</returns>
        public bool Connect(string userName, string passWord)
        {
            try
            {
                // Constructing a UserContext from the credentials is the authentication step. If
                // the constructor throws, ctx keeps its earlier value and false is returned. If it
                // succeeds but yields a null UserIdentity, ctx still holds the new object and
                // false is returned.
                ctx = new UserContext(userName, passWord);

                // A non-null UserIdentity is the only thing treated as a successful sign-in. No
                // other property of the context is checked here.
                if (ctx.UserIdentity != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Connect

        #region isAdmin

        /// <summary>
        /// Check if logged on user is admin
        /// </summary>
        /// <returns>Returns a bool</returns>
        public bool IsAdmin()
        {
            // Asks Security directly and does not look at ctx or HasClientAccess.
            // HasClassPermission relies on this result to let administrators through before any
            // class permissions are read.
            return Security.IsPortalSuperAdmin();
        }

        #endregion isAdmin

        #region whoAmI

        /// <summary>
        /// Return the username of the logged on user
        /// </summary>
        /// <returns>Returns a string</returns>
        public string WhoAmI()
        {
            // No username passed, we use the Windows Identity
            if (ctx == null)
            {
                // ServiceSecurityContext.Current is set only while a service operation is running,
                // so this branch needs a call context that carries a Windows identity. Most
                // logging in this class reads the same property for the same reason.
                return System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
            }
            // Username & password passed
            return ctx.UserIdentity.Name;
        }

        #endregion whoAmI

        #region HasAccess

        /// <summary>
        /// Check if current user has access to the service
        /// </summary>
        /// <returns>Returns a bool</returns>
        public bool HasAccess()
        {
            // This is the gate every guarded method depends on. Callers must invoke it before the
            // other operations, or those operations see HasClientAccess as false.
            try
            {
                // The class ID for "externalaccess" is looked up by name on each call, and
                // HasClassPermission allows administrators and otherwise requires manage on that
                // class. The verdict is stored for later calls. If GetItemID itself throws, the
                // method returns false and leaves HasClientAccess at its earlier value. A failure
                // inside HasClassPermission returns false from there and is stored as false.
                HasClientAccess = HasClassPermission(SystemClass.GetItemID("externalaccess"), Security.PermissionType.manage);
                return HasClientAccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion HasAccess

        #region ExistsComputerName

        /// <summary>
        /// Check if computer with given name exists in ConfigMgr
        /// </summary>
        /// <param name="name">Name of the computer</param>
        /// <returns>Returns a bool</returns>
        public bool ExistsComputerName(string name, bool includeObsolete)
        {
            // Each guarded method branches on this field first. Without a successful HasAccess on
            // this instance, it writes a Debug entry naming the caller and returns false without
            // touching ConfigMgr.
            if (HasClientAccess)
            {
                string computername = "";

                try
                {
                    // The query returns the matching name, and an empty string means no match.
                    // includeObsolete is passed through unchanged, so the caller decides which
                    // records the query may consider.
                    computername = GarneRel.ConfigMgr.Query.GetComputerNameByName(name, includeObsolete);
                    // Logged at Debug level with both the requested name and the returned name,
                    // which makes a mismatch in spelling or case visible in the log.
                    Logging.AddNew(LogType.Webservice, "Checking if computer with name '" + name + "' exists... returning '" + computername + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                catch (Exception ex)
                {
                    // Exception text goes to the log at Error level. The caller only ever sees
                    // false, never the exception.
                    Logging.AddNew(LogType.Webservice, "Failed to check if computer name exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Resetting to empty makes an error look exactly like "not found" to the
                    // caller, because the result is decided solely by whether the name is
                    // non-empty.
                    computername = "";
                }

                // All verified, return true
                return !computername.Equals("");
            }
            else
            {
                // Both the message and the user field carry the service call's Windows identity,
                // so denied attempts can be traced even though nothing was queried.
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsComputerName

        #region ExistsInactiveComputerName

        /// <summary>
        /// Check if computer with given name exists in ConfigMgr
        /// </summary>
        /// <param name="name">Name of the computer</param>
        /// <returns>Returns a bool</returns>
        public bool ExistsInactiveComputerName(string name)
        {
            if (HasClientAccess)
            {
                string computername = "";

                try
                {
                    // Same flow as ExistsComputerName but against the inactive-name query, which
                    // takes no includeObsolete flag. A non-empty name is again the only sign of a
                    // match.
                    computername = GarneRel.ConfigMgr.Query.GetInactiveComputerNameByName(name);
                    Logging.AddNew(LogType.Webservice, "Checking if an inactive computer with name '" + name + "' exists...returning '" + computername + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if inactive computer name exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // As above, an error becomes an empty name and so a false result.
                    computername = "";
                }

                // All verified, return true
                return !computername.Equals("");
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsInactiveComputerName

        #region ExistsComputerMAC

        /// <summary>
        /// Check if computer with given MACAddress exists in ConfigMgr
        /// </summary>
        /// <param name="MACAddress">MACAddress of a computer</param>
        /// <returns>Returns a bool</returns>
        public bool ExistsComputerMAC(string MACAddress)
        {
            if (HasClientAccess)
            {
                // Holds the value from ComputerExists; anything above zero counts as found.
                int computerExists = 0;
                try
                {
                    // ComputerExists receives the column name "MAC_Addresses0" and the MAC text.
                    // Its integer result is read so that a value above zero means found. Zero or a
                    // negative value is returned as false and produces no log line.
                    computerExists = GarneRel.Core.Computer.ComputerExists("MAC_Addresses0", MACAddress);
                    // Only the found case is logged; a miss is silent apart from the false result.
                    if (computerExists > 0)
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if computer with MACAddress '" + MACAddress + "' exists. Found, returning " + computerExists + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if computer exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // An exception sets the value to 1, so a failed lookup reports the MAC as
                    // present rather than absent. This differs from the SMBIOS checks below, where
                    // an error yields false.
                    computerExists = 1;
                }
                // All verified, return true
                return computerExists > 0;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsComputerMAC

        #region ExistsSMBios

        /// <summary>
        /// Returns true only when the SMBIOS GUID resolves to a positive resource ID. A non-numeric
        /// result, zero, a negative value, an exception or a denied caller all give false.
        /// </summary>
        public bool ExistsComputerSMBios(string SMBios, bool includeObsolete)
        {
            if (HasClientAccess)
            {
                int resourceID = 0;
                try
                {
                    // A new Computer object is created only to run the WMI lookup; none of its
                    // other state is set or used.
                    Computer comp = new Computer();
                    int returnValue = 0;
                    // The lookup result is turned into text and parsed, so whatever type it
                    // returns only counts when its text is an integer. For example, a result of
                    // 1234 parses and, being positive, becomes the resource ID. An empty result
                    // fails the parse and is logged as not found.
                    if (int.TryParse(comp.WMIComputerIDBySMBIOSGUID(SMBios, includeObsolete).ToString(), out returnValue))
                    {
                        // A parsed value of zero or less is treated the same as a failed parse:
                        // logged as not found and returned as false.
                        if (returnValue > 0)
                        {
                            resourceID = returnValue;
                            Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' exists. Found, returning " + resourceID + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment"); 
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if computer exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Unlike the MAC checks, an exception here leaves the ID at 0, so the method
                    // reports the computer as not existing.
                    resourceID = 0;
                }

                // All verified, return true
                return resourceID > 0;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsSMBios

        #region ExistsComputerNameAndSMBios

        /// <summary>
        /// Confirms that the SMBIOS GUID and the computer name point at the same record. The ID
        /// found from the GUID must be positive and equal to the ID that WMIInactiveComputerID
        /// returns for the name.
        /// </summary>
        public bool ExistsComputerNameAndSMBios(string SMBios, string computerName, bool includeObsolete)
        {
            if (HasClientAccess)
            {
                int resourceID = 0;
                try
                {
                    // The same Computer instance serves both lookups, the GUID one and the name
                    // one.
                    Computer comp = new Computer();
                    int returnValue = 0;

                    // Check SMBios
                    if (int.TryParse(comp.WMIComputerIDBySMBIOSGUID(SMBios, includeObsolete).ToString(), out returnValue))
                    {
                        // The name is resolved only after the GUID gave a positive ID, so an
                        // unknown GUID never triggers the second query.
                        if (returnValue > 0)
                        {
                            // If the two IDs differ, for example 1001 from the GUID and 1002 from
                            // the name, resourceID stays 0 and no log line is written for that
                            // case. Only an exact match sets the result.
                            int resourceIDFromName = (Int32)comp.WMIInactiveComputerID(computerName);
                            if (returnValue == resourceIDFromName)
                            {
                                resourceID = returnValue;
                                Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' and name '" + computerName + "' exists. Found, returning " + resourceID + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' and name '" + computerName + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if computer with SMBios '" + SMBios + "' and name '" + computerName + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if computer exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Any exception, including one from the name lookup or the cast, yields false.
                    resourceID = 0;
                }
                // All verified, return true
                return resourceID > 0;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        /// <summary>
        /// Same pairing rule as ExistsComputerNameAndSMBios, except that the first ID comes from
        /// the MAC address lookup, which also honours includeObsolete.
        /// </summary>
        public bool ExistsComputerNameAndMacAddress(string macAddress, string computerName, bool includeObsolete)
        {
            if (HasClientAccess)
            {
                int resourceID = 0;
                try
                {
                    Computer comp = new Computer();
                    int returnValue = 0;

                    // Check MAC address
                    if (int.TryParse(comp.WMIComputerIDByMACAddress(macAddress, includeObsolete).ToString(), out returnValue))
                    {
                        if (returnValue > 0)
                        {
                            // The name is resolved with the same WMIInactiveComputerID call used
                            // in the SMBIOS variant. Only an exact ID match sets resourceID.
                            int resourceIDFromName = (Int32)comp.WMIInactiveComputerID(computerName);
                            if (returnValue == resourceIDFromName)
                            {
                                resourceID = returnValue;
                                Logging.AddNew(LogType.Webservice, "Checking if computer with macAddress '" + macAddress + "' and name '" + computerName + "' exists. Found, returning " + resourceID + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Checking if computer with macAddress '" + macAddress + "' and name '" + computerName + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if computer with macAddress '" + macAddress + "' and name '" + computerName + "' exists. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if computer exists. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // An exception yields false here, unlike ExistsMAC, which reports in-use on
                    // error.
                    resourceID = 0;
                }
                // All verified, return true
                return resourceID > 0;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsComputerNameAndSMBios

        #region ExistsMAC

        /// <summary>
        /// Check if the given MAC address is in use by an active computer in ConfigMgr
        /// </summary>
        /// <param name="MACAddress">MAC address to check</param>
        /// <returns>Returns a bool</returns>
        public bool ExistsMAC(string MACAddress)
        {
            if (HasClientAccess)
            {
                // Starts at 0. Only a parsed positive value or the error fallback below makes the
                // method return true.
                int computerExists = 0;
                try
                {
                    int returnValue = 0;
                    // Queries through GetComputerIDByMACAddressOnlyActive and parses its text. Any
                    // value that parses, zero included, is logged as Found, but only a positive
                    // value makes the method return true.
                    if (int.TryParse(GarneRel.ConfigMgr.Query.GetComputerIDByMACAddressOnlyActive(MACAddress).ToString(), out returnValue))
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if MACAdress '" + MACAddress + "' is in use. Found, returning " + returnValue + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        computerExists = returnValue;
                    }
                    else
                    {
                        Logging.AddNew(LogType.Webservice, "Checking if MACAdress '" + MACAddress + "' is in use. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to check if MAC address is in use. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // As in ExistsComputerMAC, an exception forces 1, so a failed check reports
                    // the MAC as in use.
                    computerExists = 1;
                }

                // All verified, return true
                return computerExists > 0;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ExistsMAC

        #region GetComputerNameByMAC

        /// <summary>
        /// Returns the ConfigMgr name for the MAC. An empty string comes back when the MAC is not
        /// found, when the lookup fails or when access is denied, so the return value alone cannot
        /// tell these cases apart.
        /// </summary>
        public string GetComputerNameByMAC(string MACAddress)
        {
            if (HasClientAccess)
            {
                string computername = "";
                try
                {
                    // The name is read directly by MAC; no resource ID is involved in this lookup.
                    computername = GarneRel.ConfigMgr.Query.GetComputerNameByMACAddress(MACAddress);
                    // The found/not-found split only chooses which Debug line is written. The name
                    // is returned either way.
                    if (computername != String.Empty)
                        Logging.AddNew(LogType.Webservice, "Getting name of computer with MACAdress '" + MACAddress + "'. Found, returning " + computername + ".  ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    else
                        Logging.AddNew(LogType.Webservice, "Getting name of computer with MACAdress '" + MACAddress + "'. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // On error the name is cleared, so the caller receives an empty string.
                    computername = "";
                }
                return computername;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return "";
            }

        }

        #endregion GetComputerNameByMAC

        #region GetComputerNameBySMBios

        public string GetComputerNameBySMBios(string SMBios)
        {
            if (HasClientAccess)
            {
                string computername = "";
                try
                {
                    // Two steps. ComputerExists with the column "SMBIOS_GUID0" yields a resource
                    // ID, and the name is then read by that ID. The ID is passed on whatever its
                    // value, so the empty-name check after the second call is what reports a miss.
                    int resourceID = GarneRel.Core.Computer.ComputerExists("SMBIOS_GUID0", SMBios);
                    computername = GarneRel.ConfigMgr.Query.GetComputerNameByID(resourceID);
                    // The resource ID appears in the Found log line in parentheses, which ties the
                    // name to the record it came from.
                    if (computername != String.Empty)
                        Logging.AddNew(LogType.Webservice, "Getting name of computer with SMBios '" + SMBios + "'. Found, returning " + computername + " (" + resourceID + ").   ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    else
                        Logging.AddNew(LogType.Webservice, "Getting name of computer with SMBios '" + SMBios + "'. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    computername = "";
                }
                return computername;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return "";
            }

        }

        #endregion GetComputerNameBySMBios

        #region GetMDTComputerNameByMAC

        public string GetMDTComputerNameByMAC(string MACAddress)
        {
            if (HasClientAccess)
            {
                string computername = "";
                // With MDT integration off, an empty string is returned without any log line. That
                // is the same value the method returns for "not found".
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        // MDT IDs above zero mean found, and the name is then read by that ID in a
                        // second query. Zero or below returns an empty string after a Debug entry.
                        int computerID = MDT.Query.GetComputerIDByMACAddress(MACAddress);
                        if (computerID > 0)
                        {
                            computername = MDT.Query.GetComputerName(computerID);
                            Logging.AddNew(LogType.Webservice, "Getting name of computer in MDT with MACAdress '" + MACAddress + "'. Found, returning " + computername + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Getting name of computer in MDT with MACAdress '" + MACAddress + "'. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // An error in either MDT query clears the name, so the caller gets an
                        // empty string.
                        computername = "";
                    }
                }
                return computername;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return "";
            }

        }

        #endregion GetMDTComputerNameByMAC

        #region GetMDTComputerNameBySMBios

        public string GetMDTComputerNameBySMBios(string SMBios)
        {
            if (HasClientAccess)
            {
                string computername = "";
                // Same MDT switch as the MAC variant. When it is off the result stays empty and
                // nothing is logged.
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        // Mirrors GetMDTComputerNameByMAC, but keyed by SMBIOS GUID through
                        // GetComputerIDBySMBIOSGUID.
                        int computerID = MDT.Query.GetComputerIDBySMBIOSGUID(SMBios);
                        if (computerID > 0)
                        {
                            // The name is fetched only for a positive MDT ID, so a miss never
                            // reaches GetComputerName.
                            computername = MDT.Query.GetComputerName(computerID);
                            Logging.AddNew(LogType.Webservice, "Getting name of computer in MDT with SMBIOS GUID '" + SMBios + "'. Found, returning " + computername + ". ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Getting name of computer in MDT with SMBIOS GUID '" + SMBios + "'. Not found. ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        computername = "";
                    }
                }
                return computername;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return "";
            }

        }

        #endregion GetMDTComputerNameBySMBios

        #region GetNextComputerName

        /// <summary>
        /// Returns the next available computer name in the template name
        /// </summary>
        /// <param name="OSDTemplate">The OSD template ID</param>
        /// <returns>Returns a string with the next available name</returns>
        public string GetNextComputerName(int OSDTemplate)
        {
            if (HasClientAccess)
            {
                string computername = "";
                try
                {
                    // The request is logged before the name is generated, so a failing generation
                    // still leaves a record of which template was asked for.
                    Logging.AddNew(LogType.Webservice, "Getting next name available in OSD Template with ID '" + OSDTemplate + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // A fresh NameGenerator is created per call. The name comes from the template
                    // ID with the second argument set to false, and any exception returns an empty
                    // string.
                    NameGenerator nameGenerator = new NameGenerator();
                    computername = nameGenerator.GetComputerName(OSDTemplate, false);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get next available computer name. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // An empty string signals failure, because a generated name is never reported
                    // through any other channel.
                    computername = "";
                }

                return computername;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return "";
            }
        }

        #endregion GetNextComputerName

        #region DeleteComputerByName

        public bool DeleteComputerByName(string name)
        {
            if (HasClientAccess)
            {
                bool success = false;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Deleting computer with name '" + name + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    int MDTcomputerID = 0;
                    string MAC = string.Empty;
                    // MDT data is gathered only when integration is on. Otherwise
                    // DeleteComputerThread receives an empty MAC and MDT ID 0 and works with the
                    // name alone.
                    if (Settings.MDT_Enabled)
                    {
                        // The MAC comes from the MDT record found by name, so it depends on the
                        // first lookup returning that computer's ID.
                        MDTcomputerID = MDT.Query.GetComputerIDByName(name);
                        MAC = GarneRel.MDT.Query.GetMACAddress(MDTcomputerID);
                    }
                    DeleteComputerThread deleteThread = new DeleteComputerThread(name, MAC, MDTcomputerID);
                    // The caller's identity is copied onto the worker before it runs, so its own
                    // log entries can name who asked for the delete.
                    deleteThread.logUser = System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
                    // DeleteComputer is called directly, not through a new Thread. success is
                    // therefore set only once that call returns without throwing, and any
                    // exception from it becomes false.
                    deleteThread.DeleteComputer();
                    success = true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to delete computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Failure of any step, including the MDT lookups, returns false after an Error
                    // log entry.
                    success = false;
                }

                // All verified, return true
                return success;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion DeleteComputerByName

        #region DeleteComputerByMAC

        public bool DeleteComputerByMAC(string MACAdress)
        {
            if (HasClientAccess)
            {
                bool success = false;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Deleting computer with MAC Address '" + MACAdress + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    string name = string.Empty;
                    int MDTcomputerID = 0;
                    // With MDT on, the name comes from the MDT record for the MAC. With it off,
                    // the name comes from ConfigMgr and the MDT ID stays 0. Either way the MAC
                    // passed in is handed to the delete unchanged.
                    if (Settings.MDT_Enabled)
                    {
                        MDTcomputerID = MDT.Query.GetComputerIDByMACAddress(MACAdress);
                        name = GarneRel.MDT.Query.GetComputerName(MDTcomputerID);
                    }
                    else
                    {
                        // Without MDT, the ConfigMgr name lookup supplies the name. An empty
                        // result is still passed on to the delete.
                        name = GarneRel.ConfigMgr.Query.GetComputerNameByMACAddress(MACAdress);
                    }

                    DeleteComputerThread deleteThread = new DeleteComputerThread(name, MACAdress, MDTcomputerID);
                    deleteThread.logUser = System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
                    // Runs on this thread like the delete-by-name path, so true means
                    // DeleteComputer completed without throwing.
                    deleteThread.DeleteComputer();
                    success = true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to delete computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    success = false;
                }

                // All verified, return true
                return success;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion DeleteComputerByMAC

        #region GetOSDTemplates

        /// <summary>
        /// Returns a list of all OSD Templates
        /// </summary>
        /// <returns>A datatable of all OSD Templates</returns>
        public DataTable GetOSDTemplates()
        {
            if (HasClientAccess)
            {
                // Stays null if anything fails, and null is what the method returns in that case.
                List<OSDTemplateItem> OSDTemplates = null;
                try
                {
                    // The class ID for "settings/namingtemplates" decides whether the caller sees
                    // every template. An error here or in any later step returns null rather than
                    // a partial list.
                    int SystemClassId = Core.Library.GetSystemClassID("settings/namingtemplates");
                    Logging.AddNew(LogType.Webservice, "Getting OSD Templates... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    OSDTemplates = OSDTemplate.GetAll().ToList();
                    // The unfiltered count is kept for the summary log line written after
                    // filtering.
                    int total = OSDTemplates.Count;
                    // The | operators do not short-circuit, so both HasGlobalClassPermission calls
                    // run even for a super admin. An exception from either sends the method to the
                    // catch and a null result. Filtering applies only when none of the three
                    // checks is true.
                    if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                    {
                        // Remove not authorized naming templates
                        Dictionary<int, List<int>> dict = Security.UserNamingTemplates();
                        // First pass. It drops templates whose entry in the caller's map holds at
                        // least four values with the first equal to 0. Removing at i and stepping
                        // i back keeps the loop on the element that slid into that slot.
                        for (int i = 0; i < OSDTemplates.Count; i++)
                        {
                            bool remove = false;
                            if (dict.ContainsKey(OSDTemplates[i].Id))
                            {
                                // The new list is immediately replaced by TryGetValue's output. It
                                // only matters that the key was confirmed present beforehand.
                                List<int> val = new List<int>();
                                dict.TryGetValue(OSDTemplates[i].Id, out val);
                                // The first value of an entry with at least four values being 0 is
                                // the removal rule. An entry with fewer than four values is kept
                                // by this pass.
                                if (val.Count >= 4 && val[0] == 0)
                                {
                                    remove = true;
                                }
                            }
                            if (remove == true)
                            {
                                OSDTemplates.RemoveAt(i);
                                i--;
                            }
                        }

                        // Second pass, which keeps only templates that appear in the map at all.
                        // Worked example: map {5: [0,1,1,1], 7: [1,0,0,0]} and templates 5, 7 and
                        // 9. The first pass drops 5, the second drops 9, and 7 remains.
                        List<OSDTemplateItem> filtered = new List<OSDTemplateItem>();
                        foreach (OSDTemplateItem osd in OSDTemplates)
                        {
                            if (dict.ContainsKey(osd.Id))
                            {
                                filtered.Add(osd);
                            }
                        }
                        OSDTemplates = filtered;
                    }
                    // Logged for every caller, filtered or not, so the log shows how many of the
                    // total templates were returned.
                    Logging.AddNew(LogType.Webservice, "Caller has access to " + OSDTemplates.Count + " of " + total + " OSD Templates.", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get OSD Templates. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    OSDTemplates = null;
                }
                // A null list, which comes from an error, stays null. Otherwise the items become a
                // DataTable with one column per property of OSDTemplateItem.
                return OSDTemplates == null ? null : ConvertToDataTable(OSDTemplates);
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOSDTemplates

        #region GetOSDTemplateByID

        /// <summary>
        /// Returns a OSD Template with the selected id
        /// </summary>
        /// <param name="OSDTemplateID">OS Deployment Template ID</param>
        /// <returns>A datatable of a OSD Template</returns>
        public DataTable GetOSDTemplateByID(int OSDTemplateID)
        {
            if (HasClientAccess)
            {
                // The list starts empty and receives the single requested template, so filtering
                // can reduce it to zero items.
                List<OSDTemplateItem> OSDTemplates = new List<OSDTemplateItem>();
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting OSD Template with ID '" + OSDTemplateID + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // The list holds a single template, so the filter loop below runs at most
                    // once. It uses the same two-pass rule as GetOSDTemplates.
                    OSDTemplates.Add(OSDTemplate.GetItem(OSDTemplateID));
                    int SystemClassId = Core.Library.GetSystemClassID("settings/namingtemplates");
                    // Same three-way permission test as GetOSDTemplates, including the
                    // non-short-circuit |.
                    if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                    {
                        // Remove not authorized naming templates
                        Dictionary<int, List<int>> dict = Security.UserNamingTemplates();
                        for (int i = 0; i < OSDTemplates.Count; i++)
                        {
                            bool remove = false;
                            if (dict.ContainsKey(OSDTemplates[i].Id))
                            {
                                List<int> val = new List<int>();
                                dict.TryGetValue(OSDTemplates[i].Id, out val);
                                if (val.Count >= 4 && val[0] == 0)
                                {
                                    remove = true;
                                }
                            }
                            if (remove == true)
                            {
                                OSDTemplates.RemoveAt(i);
                            }
                        }

                        // A template missing from the caller's map is dropped here even when the
                        // first pass kept it.
                        List<OSDTemplateItem> filtered = new List<OSDTemplateItem>();
                        foreach (OSDTemplateItem osd in OSDTemplates)
                        {
                            if (dict.ContainsKey(osd.Id))
                            {
                                filtered.Add(osd);
                            }
                        }
                        OSDTemplates = filtered;
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get OSD Template. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    OSDTemplates = null;
                }
                // Returns an empty DataTable, not null, when the template was filtered out. null
                // means an error occurred.
                return OSDTemplates == null ? null : ConvertToDataTable(OSDTemplates);
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOSDTemplateByID

        #region GetOSDTemplateByName

        /// <summary>
        /// Returns a OSD Template with the selected name
        /// </summary>
        /// <param name="OSDTemplateName">OS Deployment Template Name</param>
        /// <returns>A datatable of a OSD Template</returns>
        public DataTable GetOSDTemplateByName(string OSDTemplateName)
        {
            if (HasClientAccess)
            {
                List<OSDTemplateItem> OSDTemplates = new List<OSDTemplateItem>();
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting OSD Template with name '" + OSDTemplateName + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // The name is turned into an ID first and the item is then read by that ID.
                    // From there the flow matches GetOSDTemplateByID.
                    OSDTemplates.Add(OSDTemplate.GetItem(OSDTemplate.GetItemID(OSDTemplateName)));
                    int SystemClassId = Core.Library.GetSystemClassID("settings/namingtemplates");
                    // Permission check and filtering are identical to the by-ID variant, applied
                    // to a one-item list.
                    if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                    {
                        // Remove not authorized naming templates
                        Dictionary<int, List<int>> dict = Security.UserNamingTemplates();
                        for (int i = 0; i < OSDTemplates.Count; i++)
                        {
                            bool remove = false;
                            if (dict.ContainsKey(OSDTemplates[i].Id))
                            {
                                List<int> val = new List<int>();
                                dict.TryGetValue(OSDTemplates[i].Id, out val);
                                if (val.Count >= 4 && val[0] == 0)
                                {
                                    remove = true;
                                }
                            }
                            if (remove == true)
                            {
                                OSDTemplates.RemoveAt(i);
                            }
                        }

                        List<OSDTemplateItem> filtered = new List<OSDTemplateItem>();
                        foreach (OSDTemplateItem osd in OSDTemplates)
                        {
                            if (dict.ContainsKey(osd.Id))
                            {
                                filtered.Add(osd);
                            }
                        }
                        OSDTemplates = filtered;
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get OSD Template. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    OSDTemplates = null;
                }
                // As with the by-ID method, an empty table means filtered out and null means an
                // error.
                return OSDTemplates == null ? null : ConvertToDataTable(OSDTemplates);
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOSDTemplateByName

        #region GetMDTRoles

        /// <summary>
        /// Returns a datatable with MDT Roles
        /// </summary>
        /// <returns>Datatable of MDT Roles</returns>
        public DataTable GetMDTRoles()
        {
            if (HasClientAccess)
            {
                // Stays null when MDT is off or on error; both cases return null.
                DataTable roles = null;
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting MDT Roles... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // The roles table comes from MDT; its "ID" column is what the filter below
                        // reads.
                        roles = GarneRel.MDT.Query.GetRoles();

                        // Captured before filtering, so the summary line reports visible roles
                        // against the full count.
                        int total = roles.Rows.Count;
                        // Permissions for roles are checked against the "mdtroles" class, not the
                        // naming-template class.
                        int SystemClassId = Core.Library.GetSystemClassID("mdtroles");
                        if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                        {
                            // Remove not authorized roles
                            Dictionary<int, List<int>> dict = Security.UserMDTRolesService();
                            // Unlike the template filter, this single pass removes a role that is
                            // missing from the map as well as one whose entry has at least four
                            // values starting with 0. IDs are read from the "ID" column as text
                            // and parsed, so a non-numeric ID throws and the method returns null.
                            for (int i = 0; i < roles.Rows.Count; i++)
                            {
                                bool remove = false;
                                // Read once per row and parsed twice, for the key test and for
                                // TryGetValue.
                                string compare = roles.Rows[i]["ID"].ToString();
                                if (dict.ContainsKey(int.Parse(compare)))
                                {
                                    List<int> val = new List<int>();
                                    dict.TryGetValue(int.Parse(compare), out val);
                                    if (val.Count >= 4 && val[0] == 0)
                                    {
                                        remove = true;
                                    }
                                }
                                else
                                {
                                    // A role absent from the map is hidden; there is no second
                                    // pass here.
                                    remove = true;
                                }
                                if (remove == true)
                                {
                                    // For rows loaded as unchanged, Delete only marks them, so the
                                    // indexes stay stable during the loop. No step back is needed,
                                    // unlike the list-based filters.
                                    roles.Rows[i].Delete();
                                }
                            }
                            // AcceptChanges removes the marked rows from the table, which is why
                            // the count logged next reflects only the roles the caller may see.
                            roles.AcceptChanges();
                        }
                        Logging.AddNew(LogType.Webservice, "Caller has access to " + roles.Rows.Count + " of " + total + " MDT Roles.", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        roles = null;
                    }
                }
                else
                {
                    // With MDT off, roles stays null and a Warning is logged.
                    Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. MDT Integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                return roles;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetMDTRoles

        #region GetMDTRolesByComputerName

        /// <summary>
        /// Returns a datatable with MDT Roles for a single computer
        /// </summary>
        /// <returns>A datatable of a single computers MDT Roles</returns>
        public DataTable GetMDTRolesByComputerName(string name)
        {
            if (HasClientAccess)
            {
                DataTable roles = null;
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting MDT roles for Computer with Name: '" + name + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // The MDT ID for the name feeds GetLinkedRoleIds in one expression. The
                        // returned table lists the roles linked to that computer.
                        roles = GarneRel.MDT.Query.GetLinkedRoleIds(GarneRel.MDT.Query.GetComputerIDByName(name));
                        // Uses the same "mdtroles" class and the same three-way test as
                        // GetMDTRoles.
                        int SystemClassId = Core.Library.GetSystemClassID("mdtroles");
                        if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                        {
                            // Remove not authorized roles
                            Dictionary<int, List<int>> dict = Security.UserMDTRolesService();
                            for (int i = 0; i < roles.Rows.Count; i++)
                            {
                                bool remove = false;
                                // Only presence in the role map matters here; the four-value rule
                                // used by GetMDTRoles is not applied to linked roles.
                                if (!dict.ContainsKey(int.Parse(roles.Rows[i]["ID"].ToString())))
                                {
                                    remove = true;
                                }
                                if (remove == true)
                                {
                                    // Rows are only marked during the loop and removed by
                                    // AcceptChanges afterwards, so the index stays aligned with
                                    // the unfiltered rows.
                                    roles.Rows[i].Delete();
                                }
                            }
                            roles.AcceptChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        roles = null;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. MDT integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                return roles;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetMDTRolesByComputerName

        #region GetMDTRolesByOSDID

        /// <summary>
        /// Returns a list of ints with MDT Roles for a single OSD Template
        /// </summary>
        /// <returns>A list of a single OSD Template MDT Roles</returns>
        public List<int> GetMDTRolesByOSDID(int OSDTemplateID)
        {
            if (HasClientAccess)
            {
                List<int> roles = null;
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting MDT roles for the OSD Template with ID '" + OSDTemplateID + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // The roles come from the template's MDTRoles list, and the filter removes
                        // entries from that list object in place.
                        roles = OSDTemplate.GetItem(OSDTemplateID).MDTRoles;
                        int SystemClassId = Core.Library.GetSystemClassID("mdtroles");
                        if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                        {
                            // Remove not authorized roles
                            Dictionary<int, List<int>> dict = Security.UserMDTRolesService();
                            // Works on plain integers, so no parsing can fail in this loop.
                            for (int i = 0; i < roles.Count; i++)
                            {
                                bool remove = false;
                                // A role ID not in the caller's map is removed, and stepping i
                                // back after RemoveAt keeps the scan from skipping the next ID.
                                // For [3, 8, 12] with only 8 in the map, the result is [8].
                                if (!dict.ContainsKey(roles[i]))
                                {
                                    remove = true;
                                }
                                if (remove == true)
                                {
                                    roles.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // On error, null is returned instead of a partly filtered list.
                        roles = null;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get MDT roles. MDT integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                return roles;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetMDTRolesByOSDID

        #region GetOUs

        /// <summary>
        /// Returns a datatable with Organizational Units
        /// </summary>
        /// <returns>Datatable of Organizational Units</returns>
        public DataTable GetOUs()
        {
            if (HasClientAccess)
            {
                // Remains null when MDT is off, which is what turns into a null result below.
                List<OrganizationalUnit> ous = null;
                // OUs are loaded only when MDT integration is on, even though the list itself
                // comes from OrganizationalUnits.
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting Organizational Units... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        List<OrganizationalUnit> oudata = OrganizationalUnits.GetAll().ToList();
                        // Logs the unfiltered size before any permission filtering.
                        Logging.AddNew(LogType.Webservice, "Entire OU list holds " + oudata.Count + " entries.", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        ous = oudata;

                        // Permissions come from the "settings/ou" class, and the caller's map
                        // comes from Security.UserOU.
                        int SystemClassId = Core.Library.GetSystemClassID("settings/ou");
                        if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                        {
                            // Remove not authorized ous
                            Dictionary<int, List<int>> dict = Security.UserOU();
                            // Same two-pass rule as the template filter. It first drops entries
                            // whose first of at least four values is 0, then keeps only IDs
                            // present in the map.
                            for (int i = 0; i < ous.Count; i++)
                            {
                                bool remove = false;
                                if (dict.ContainsKey(ous[i].Id))
                                {
                                    List<int> val = new List<int>();
                                    dict.TryGetValue(ous[i].Id, out val);
                                    if (val.Count >= 4 && val[0] == 0)
                                    {
                                        remove = true;
                                    }
                                }
                                if (remove == true)
                                {
                                    ous.RemoveAt(i);
                                    i--;
                                }
                            }

                            // Second pass: an OU the caller's map does not mention is left out of
                            // the result.
                            List<OrganizationalUnit> filteredOus = new List<OrganizationalUnit>();
                            foreach (OrganizationalUnit ou in ous)
                            {
                                if (dict.ContainsKey(ou.Id))
                                {
                                    filteredOus.Add(ou);
                                }
                            }
                            ous = filteredOus;

                            // Written only when filtering ran; callers with full access get no
                            // count line.
                            Logging.AddNew(LogType.Webservice, "Caller has access to " + ous.Count + " of " + oudata.Count + " Organizational Units.", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get Organizational Units. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        ous = null;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get Organizational Units. MDT integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                // null covers both an error and MDT being off. Otherwise the list becomes a
                // DataTable whose columns are OrganizationalUnit's properties.
                if (ous == null)
                {
                    return null;
                }
                else
                {
                    return ConvertToDataTable(ous);
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOUs

        #region GetOUsByOSDID

        /// <summary>
        /// Returns a datatable with Organizational Units for a single OSD Template
        /// </summary>
        /// <returns>A datatable of a OSD Templates Organizational Units</returns>
        public DataTable GetOUsByOSDID(int OSDTemplateID)
        {
            if (HasClientAccess)
            {
                List<OrganizationalUnit> ous = null;
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting Organizational Units linked to the OS Deployment Template with ID '" + OSDTemplateID + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // All OUs are loaded first and then narrowed to the template's OU.
                        ous = OrganizationalUnits.GetAll().ToList();
                        OSDTemplateItem osdtemp = OSDTemplate.GetItem(OSDTemplateID);
                        // RemoveAll keeps only OUs whose LDAPPath equals the template's OUPath
                        // under the default ordinal, case-sensitive string comparison. An OU with
                        // a null LDAPPath throws here, and the method returns null.
                        ous.RemoveAll(ou => !ou.LDAPPath.Equals(osdtemp.OUPath));

                        int SystemClassId = Core.Library.GetSystemClassID("settings/ou");
                        // Permission filtering runs after the path match, so a caller may receive
                        // an empty table even when the template's OU exists.
                        if (!(Security.IsPortalSuperAdmin() | HasGlobalClassPermission(SystemClassId, Security.PermissionType.view) | HasGlobalClassPermission(SystemClassId, Security.PermissionType.manage)))
                        {
                            // Remove not authorized ous
                            Dictionary<int, List<int>> dict = Security.UserOU();
                            // Same four-value removal rule and map-presence pass as GetOUs.
                            for (int i = 0; i < ous.Count; i++)
                            {
                                bool remove = false;
                                if (dict.ContainsKey(ous[i].Id))
                                {
                                    List<int> val = new List<int>();
                                    dict.TryGetValue(ous[i].Id, out val);
                                    if (val.Count >= 4 && val[0] == 0)
                                    {
                                        remove = true;
                                    }
                                }
                                if (remove == true)
                                {
                                    ous.RemoveAt(i);
                                    i--;
                                }
                            }

                            List<OrganizationalUnit> filteredOus = new List<OrganizationalUnit>();
                            foreach (OrganizationalUnit ou in ous)
                            {
                                if (dict.ContainsKey(ou.Id))
                                {
                                    filteredOus.Add(ou);
                                }
                            }
                            ous = filteredOus;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get Organizational Units. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        ous = null;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get Organizational Units. MDT integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                if (ous == null)
                {
                    return null;
                }
                else
                {
                    // Reached with an empty list when nothing matched, which gives a table with
                    // columns but no rows.
                    return ConvertToDataTable(ous);
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOUsByOSDID

        #region GetMDTComputerSetting

        /// <summary>
        /// Returns the setting value for a selected computer name in the MDT settings database
        /// </summary>
        /// <param name="computerName">Computer name to be queried</param>
        /// <param name="setting">Setting to be returned</param>
        /// <returns>A string containing the setting value</returns>
        public string GetMDTComputerSetting(string computerName, string setting)
        {
            if (HasClientAccess)
            {
                // Starts empty, and empty is the value returned when MDT is off.
                string result = string.Empty;
                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        Logging.AddNew(LogType.Webservice, "Getting MDT setting entry for Computer with name '" + computerName + "' and setting property '" + setting + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // Three outcomes to tell apart. null comes back when the computer is not
                        // in MDT, on error, or when access is denied. An empty string comes back
                        // when MDT is off. Otherwise the stored value for the setting is returned.
                        int resourceID = GarneRel.MDT.Query.GetComputerIDByName(computerName);
                        if (resourceID > 0)
                        {
                            // The setting name is passed straight to GetComputerProperty together
                            // with the MDT ID.
                            result = GarneRel.MDT.Query.GetComputerProperty(resourceID, setting);
                            Logging.AddNew(LogType.Webservice, "Data for setting property '" + setting + "' is '" + result + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        }
                        else
                        {
                            Logging.AddNew(LogType.Webservice, "Computer with the name '" + computerName + "' was not found in MDT... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                            // Returns from inside the try, skipping the final return, so a missing
                            // computer yields null.
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Webservice, "Failed to get MDT Setting. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // An error sets null, matching the not-found case rather than the MDT-off
                        // case.
                        result = null;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Webservice, "Failed to getMDT settings. MDT integration is not enabled.", LogLevel.Warning, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                }
                return result;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetMDTComputerSetting

        #region GetSites

        /// <summary>
        /// Returns a list of sitecodes and their friendly name
        /// </summary>
        /// <returns>A datatable with no entries if no data</returns>
        public DataTable GetSites()
        {
            if (HasClientAccess)
            {
                DataTable sites = null;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting ConfigMgr Sites... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // No filtering; the ConfigMgr table is returned as the query built it, or null
                    // on error.
                    sites = GarneRel.ConfigMgr.Query.GetSites();
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get sites. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    sites = null;
                }
                return sites;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetSites

        #region GetCollections

        /// <summary>
        /// Returns a list of collections starting from a folder
        /// </summary>
        /// <returns>A datatable with no entries if no data</returns>
        public DataTable GetCollections(string startingPoint)
        {
            if (HasClientAccess)
            {
                DataTable collections = null;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting OSD Collections starting from '" + startingPoint + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // The folder is looked up from the starting point text. An ID of zero or less
                    // leaves collections null, so a missing folder and an error both return null.
                    int folderID = GarneRel.ConfigMgr.Query.GetFolderID(startingPoint);
                    if (folderID > 0)
                    {
                        // Only reached with a positive folder ID; the collections are read for
                        // that folder.
                        collections = GarneRel.ConfigMgr.Query.GetFolderCollections(folderID);
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get OSD Collections. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    collections = null;
                }
                return collections;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetCollections

        #region GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv

        /// <summary>
        /// Gets a list of collections with a mandatory assignment for Task Sequences (USE THIS!!!)
        /// </summary>
        /// <returns>A datatable with no entries if no data</returns>
        public DataTable GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv()
        {
            if (HasClientAccess)
            {
                DataTable adverts = null;
                try
                {
                    Deployment dep = new Deployment(LogType.Webservice);
                    Logging.AddNew(LogType.Webservice, "Getting collections with a mandatory assignment on OSD Task Sequences... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    
                    // Keeps only rows whose Action column reads "0". Other rows are marked deleted
                    // and AcceptChanges removes them before the table is returned.
                    DataTable temp = GarneRel.ConfigMgr.Query.GetCollectionsWithOSDTS();
                    foreach (DataRow row in temp.Rows)
                        if (row["Action"].ToString() != "0")
                            row.Delete();
                    // Commits the deletions, so the returned table holds only the kept rows.
                    temp.AcceptChanges();

                    adverts = temp;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to complete. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    adverts = null;
                }
                return adverts;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv

        #region GetOSDCollections

        /// <summary>
        /// Returns a list of collections starting from OSD Root Folder
        /// </summary>
        /// <returns>A datatable with no entries if no data</returns>
        public DataTable GetOSDCollections()
        {
            if (HasClientAccess)
            {
                DataTable collections = null;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting OSD Collections starting from OSD Root Collection... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Returns the same unfiltered query as GetCollectionsWithOSDTaskSequences;
                    // only the log text differs.
                    collections = GarneRel.ConfigMgr.Query.GetCollectionsWithOSDTS();
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to get OSD Collections. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    collections = null;
                }
                return collections;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }

        #endregion GetOSDCollections

        #region CreateComputer

        /// <summary>
        /// Creates a new ConfigMgr computer
        /// </summary>
        /// <param name="Name">Name of the computer the client will get after osd</param>
        /// <param name="MACAddress">MACAddress of the computer</param>
        /// <param name="SMBios">SMBios GUID of the computer</param>
        /// <param name="SiteServerName">Sitecode of the siteserver</param>
        /// <param name="CollectionID">Collection ID to import the computer to. Needs to be a linked OSD collection</param>
        /// <param name="ComputerOU">The OU path of the OSD Template</param>
        /// <param name="mdtRoles">The MDT roles selected</param>
        /// <param name="primaryUser">Primary user of the system</param>
        /// <param name="AllowInstall">Allow ConfigMgr Client to install when full OS is installed</param>
        /// /// <param name="USMT">Run User State Migration Task</param>
        /// <returns>A bool with status</returns>
        public bool CreateComputer(string Name, string MACAddress, string SMBios, string SiteServerName, string CollectionID, string ComputerOU, DataTable mdtRoles, string primaryUser, bool AllowInstall, bool USMT)
        {
            if (HasClientAccess)
            {
                bool success = false;
                try
                {
                    // Every input is logged before any work starts, so a failed creation still
                    // records what was requested.
                    Logging.AddNew(LogType.Webservice, "Creating computer (Name: '" + Name + "', SiteServer: '" + SiteServerName + "', MAC Address: '" + MACAddress + "', SMBios: '" + SMBios + "', CollectionID: '" + CollectionID + "', ComputerOU: '" + ComputerOU + "', PrimaryUser: '" + primaryUser + "')... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // All deployment details go into the Computer constructor. SMBios and logUser
                    // are set afterwards but before the thread starts, so the worker sees them.
                    Computer comp = new Computer(SiteServerName, Name, MACAddress, CollectionID, ComputerOU, mdtRoles, AllowInstall, USMT, primaryUser);
                    comp.SMBios = SMBios;
                    comp.logUser = System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
                    // The creation work runs on a background thread, and returning true only means
                    // the thread was started. Because IsBackground is true, the thread does not
                    // keep the process alive, and its failures are not reported through this
                    // return value.
                    Thread thread = new Thread(comp.CreateComputerThread);
                    // The thread name packs five fields separated by '|': the operation, the
                    // caller identity, a new GUID, "Deployment" and "true".
                    thread.Name = "CreateComputer" + "|" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "|" + System.Guid.NewGuid().ToString() + "|" + "Deployment" + "|" + "true";
                    thread.Priority = ThreadPriority.AboveNormal;
                    thread.IsBackground = true;
                    thread.Start();
                    success = true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to create computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // false here means the thread could not be set up or started; errors inside
                    // the running thread never reach this catch.
                    success = false;
                }

                return success;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion CreateComputer

        #region RequestCollectionUpdate

        /// <summary>
        /// Request a evaluation of membership rules for a selected collection
        /// </summary>
        /// <param name="CollectionID">Collection ID to evaluate</param>
        /// <returns>A bool with status</returns>
        public bool RequestCollectionUpdate(string CollectionID)
        {
            if (HasClientAccess)
            {
                bool success = false;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Requesting Collection Membership update for CollectionID: '" + CollectionID + "')... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    GarneRel.Core.Collection collRefresh = new GarneRel.Core.Collection();
                    // Runs on this thread; success means UpdateCollectionMembership returned
                    // without throwing.
                    collRefresh.UpdateCollectionMembership(CollectionID);
                    success = true;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to refresh collection. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    success = false;
                }
                // All verified, return true
                return success;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion RequestCollectionUpdate

        #region ReinstallComputer

        /// <summary>
        /// Reinstalls a computer with new information
        /// </summary>
        /// <param name="Name">Name of the computer the client will get after osd</param>
        /// <param name="MACAddress">MACAddress of the computer</param>
        /// <param name="SMBios">SMBios GUID of the computer</param>
        /// <param name="CollectionID">Collection ID to import the computer to. Needs to be a linked OSD collection</param>
        /// <param name="ComputerOU">The OU path of the OSD Template</param>
        /// <param name="mdtRoles">The MDT roles selected</param>
        /// <param name="AllowInstall">Allow ConfigMgr Client to install when full OS is installed</param>
        /// /// <param name="USMT">Run User State Migration Task</param>
        /// <returns>A bool with status</returns>
        public bool ReinstallComputer(string Name, string MACAddress, string SMBios, string CollectionID, string ComputerOU, DataTable mdtRoles, bool AllowInstall, bool USMT)
        {
            if (HasClientAccess)
            {
                bool success = false;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Preparing reinstalling of computer (Name: '" + Name + "', MAC Address: '" + MACAddress + "', SMBios: '" + SMBios + "', CollectionID: '" + CollectionID + "', ComputerOU: '" + ComputerOU + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // The computer must already be known to ConfigMgr by name. An ID of 0 ends the
                    // call with false before any thread is started.
                    int resourceID = GarneRel.ConfigMgr.Query.GetComputerIDByName(Name);
                    if (resourceID == 0)
                    {
                        Logging.AddNew(LogType.Webservice, "Error retrieving the ID of the computer... ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        return false;
                    }
                    Logging.AddNew(LogType.Webservice, "The ID of the computer to be reinstalled has been retrieved... ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // A ComputerItem, if found, supplies the site server and primary user. If none
                    // is found, the site code is read from ConfigMgr by resource ID instead and
                    // the primary user stays empty.
                    ComputerItem comp = GarneRel.Core.DAL.Computer.GetFromResourceId(resourceID);
                    string PrimaryUser = string.Empty;
                    string SiteServerName = string.Empty;
                    if (comp != null)
                    {
                        Logging.AddNew(LogType.Webservice, "The computer has been instantiated... ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        // The site server is derived from the record's site code, and its result
                        // is used without an emptiness check.
                        SiteServerName = GarneRel.ConfigMgr.Query.GetSiteServer(comp.SiteCode);
                        PrimaryUser = comp.PrimaryUser;
                    }
                    else // Computer does not exist in ConfigMgr but has MDT information.
                    {
                        // int.Parse of resourceID.ToString() gives back the same integer. An empty
                        // site code leaves SiteServerName empty, which is the failure tested next.
                        string computerSiteCode = GarneRel.ConfigMgr.Query.GetComputerSiteCode(int.Parse(resourceID.ToString()));
                        if (computerSiteCode != String.Empty)
                        {
                            SiteServerName = GarneRel.ConfigMgr.Query.GetSiteServer(computerSiteCode);
                        }
                        // Only this fallback branch rejects an empty site server; the found-record
                        // branch uses whatever GetSiteServer returned.
                        if (SiteServerName == String.Empty)
                        {
                            Logging.AddNew(LogType.Webservice, "Error getting computer siteserver...", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                            return false;
                        }
                    }

                    Logging.AddNew(LogType.Webservice, "Reinstallation information: SiteServer=" + SiteServerName + ", ComputerName=" + Name + ", MACAddress" + MACAddress + ", OSDCollectionID=" + CollectionID + ", OU=" + ComputerOU + ", MDTRoles=" + mdtRoles + ", AllowInstall=" + AllowInstall + ", USMT=" + USMT + ", PrimaryUser=" + PrimaryUser + "...", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Uses the same constructor as CreateComputer, with SiteServerName and
                    // PrimaryUser taken from the existing record rather than from the caller.
                    Computer comp2 = new Computer(SiteServerName, Name, MACAddress, CollectionID, ComputerOU, mdtRoles, AllowInstall, USMT, PrimaryUser);
                    Logging.AddNew(LogType.Webservice, "The computer object is now prepared for reinstallation, creating background thread and passing data... ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    comp2.SMBios = SMBios;
                    comp2.logUser = System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
                    // UpdateMDTSettings is switched on only when MDT integration is on.
                    if (GarneRel.Core.Settings.MDT_Enabled)
                    {
                        comp2.UpdateMDTSettings = true;
                    }
                    // As with CreateComputer, true means the background thread started, not that
                    // reinstallation finished.
                    Thread thread = new Thread(comp2.ReinstallComputerThread);
                    thread.Priority = ThreadPriority.AboveNormal;
                    thread.Name = "ReinstallComputer" + "|" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "|" + System.Guid.NewGuid().ToString() + "|" + "Deployment" + "|" + "true";
                    thread.IsBackground = true;
                    thread.Start();
                    success = true;
                }
                catch (Exception ex)
                {
                    // Unlike the other log calls in this class, this one omits the final
                    // "Deployment" argument.
                    Logging.AddNew(LogType.Webservice, "Failed to reinstall computer. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name);
                    success = false;
                }

                return success;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion ReinstallComputer

        #region HasPermission

        /// <summary>
        /// Check if current user has permission set in the SecurityClassPermission table.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="permType"></param>
        /// <returns></returns>
        private bool HasGlobalClassPermission(int classId, GarneRel.Core.Security.PermissionType permType)
        {
            // Builds a map from system class ID to the combined permission flags of every security
            // group the caller belongs to, then tests one class. For example, if one group grants
            // view on a class and another grants manage, the entry holds both, so asking for view,
            // manage or both returns true.
            Dictionary<int, Security.PermissionType> UserClassPermission = new Dictionary<int, Security.PermissionType>();
            try
            {
                // Group membership is recomputed on every call through GetSecurityGroups; nothing
                // is cached between checks.
                foreach (int groupId in GetSecurityGroups().Keys)
                {
                    foreach (SecurityClassPermissionItem perm in SecurityClassPermission.GetAllBySecurityGroup(groupId))
                    {
                        // Starts with no flags, so a class seen for the first time receives
                        // exactly that group's permission.
                        Security.PermissionType tmpPermission = 0;

                        if (UserClassPermission.ContainsKey(perm.SystemClassId))
                        {
                            tmpPermission = UserClassPermission[perm.SystemClassId];
                        }

                        // Flags are OR-ed together, so a later group can only add permissions to a
                        // class, never remove them.
                        tmpPermission = tmpPermission | perm.GetPermissionType();

                        if (UserClassPermission.ContainsKey(perm.SystemClassId))
                        {
                            UserClassPermission[perm.SystemClassId] = tmpPermission;
                        }
                        else
                        {
                            UserClassPermission.Add(perm.SystemClassId, tmpPermission);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Webservice, "Error in HasGlobalClassPermission. " + ex.Message + " Stack: " + ex.StackTrace, LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                Logging.Trace(LogLevel.Information, "Error building UserClassPermission. " + ex.Message);
                // A failure is logged, traced and rethrown as a new Exception carrying the
                // message. Callers' catch blocks then turn it into their null or false result.
                throw new Exception("Error building UserClassPermission. " + ex.Message);
            }
            // Every bit of permType must be present. A class absent from the map gives false.
            return ((UserClassPermission.ContainsKey(classId) && (UserClassPermission[classId] & permType) == permType));
        }

        /// <summary>
        /// Returns a dictionary with Id and Name of security groups.
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, string> GetSecurityGroups()
        {
            // Keyed by group Id; Add throws if the same Id appears twice in SecurityGroup.GetAll.
            Dictionary<int, string> UserGroup = new Dictionary<int, string>();
            foreach (SecurityGroupItem group in SecurityGroup.GetAll())
            {
                // Membership is decided by Security.IsMemberOf on the group's Roles. Groups the
                // caller is not in are left out entirely.
                if (GarneRel.Core.Security.IsMemberOf(group.Roles))
                {
                    UserGroup.Add(group.Id, group.Name);
                }
            }
            return UserGroup;
        }

        /// <summary>
        /// classId and permType are not read. The answer depends only on IsAdmin and on the
        /// caller's entry for the "externalaccess" class.
        /// </summary>
        public bool HasClassPermission(int classId, GarneRel.Core.Security.PermissionType permType)
        {
            bool returnValue = false;
            try
            {
                // Administrators pass before any permission map is built.
                if (IsAdmin())
                {
                    returnValue = true;
                }
                else
                {
                    // We only care about externalaccess. If it's not set in portal, the user has no access
                    Dictionary<Int32, GarneRel.Core.Security.PermissionType> permissions = Security.UserClassPermissions();
                    // The indexer throws when the caller has no entry for that class, and the
                    // catch turns that into false. The entry must equal manage exactly, so a
                    // combined value holding manage plus other flags does not match.
                    if (permissions[SystemClass.GetItemID("externalaccess")] == GarneRel.Core.Security.PermissionType.manage)
                    {
                        returnValue = true;
                    }
                    
                }
            }
            catch (Exception)
            {
                return false;
            }
            return returnValue;
        }
        #endregion HasPermission

        #region Helper

        /// <summary>
        /// Convert from Generic List to a datatable
        /// </summary>
        /// <typeparam name="T">The generic list</typeparam>
        /// <param name="data">The data stored in the list</param>
        /// <returns>A converted datatable with columns of the generic list</returns>
        public DataTable ConvertToDataTable<T>(IList<T> data)
        {
            // Columns come from CreateTable<T> and values from the same property descriptors, so
            // the names line up. A null property value is stored as DBNull.Value, and an empty
            // list gives a table with columns but no rows.
            DataTable table = CreateTable<T>();
            PropertyDescriptorCollection props =
                TypeDescriptor.GetProperties(typeof(T));
            foreach (T item in data)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
        /// <summary>
        /// Create a data table based on the generic list type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static DataTable CreateTable<T>()
        {
            Type entType = typeof(T);
            // The table is named after T, for example "OSDTemplateItem" for the template lists.
            DataTable tbl = new DataTable(entType.Name);
            
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entType);
            foreach (PropertyDescriptor prop in properties)
            {
                // For a Nullable<T> property the column uses the underlying type, since a
                // DataColumn cannot hold Nullable types. For example, an int? property becomes an
                // Int32 column whose missing values are DBNull.
                tbl.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            return tbl;
        }

        /// <summary>
        /// Get the version of the product from this application.
        /// </summary>
        /// <returns>A string containing the version number</returns>
        public string GetVersion()
        {
            try
            {
                // Reads ProductVersion from the file version resource of this service assembly;
                // any failure returns "-1".
                return FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion.ToString();
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        /// <summary>
        /// Gets the assembly execution location and returns the productversion
        /// </summary>
        /// <returns>String</returns>
        public string GetProductVersion()
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            string productVersion = "0.0.0.0";

            if (assemblyLocation != null)
                productVersion = FileVersionInfo.GetVersionInfo(assemblyLocation).ProductVersion;

            return productVersion;
        }

        #endregion Helper

        #region GetComputers

        /// <summary>
        /// Return all computer names
        /// </summary>
        /// <returns>A list of all computer names</returns>
        public List<string> GetComputers()
        {
            // Runs without the HasClientAccess check and writes progress through Log.WriteProgress
            // instead of Logging.AddNew.
            List<string> result = new List<string>();
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("GetComputers initiated.");

                // Gets all computers from db
                Log.WriteProgress("Getting all computers with a ressource ID.");
                // Loads every computer record before filtering, so the cost grows with the size of
                // the whole table.
                List<ComputerItem> computers = GarneRel.Core.DAL.Computer.GetAll().ToList();


                // Adds the name of all computers to our result list, they have to be active
                foreach (ComputerItem c in computers)
                {
                    // ResourceID is nullable here, and only records with a value are counted as
                    // active.
                    if (c.ResourceID != null) // is active
                    {
                        result.Add(c.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in GetComputers.");
                // On error the whole result becomes null rather than a partial list.
                result = null;
            }

            return result;
        }
        #endregion GetComputers

        #region IsServer

        /// <summary>
        /// Check if a gievn, active, computer is acually a server or not based on operating system name
        /// </summary>
        /// <param name="computerName">The name of the computer to check.</param>
        /// <returns>True if its a server otherwise false.</returns>
        public bool IsServer(string computerName)
        {
            // Also unguarded by HasClientAccess; only the early returns and the catch decide the
            // value.
            bool result = false;
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("IsServer initiated.");

                // Get current os version from db
                Log.WriteProgress("Checking if computer with name '" + computerName + "' is a server.");

                // The second argument is passed as true. Exactly one matching row is required;
                // zero rows or several rows return false.
                DataTable data = GarneRel.ConfigMgr.Query.GetComputersByName(computerName, true);
                if (data.Rows.Count == 1)
                {
                    // An empty or missing operating system name gives false rather than an error.
                    if (!String.IsNullOrEmpty(data.Rows[0]["Operating_System_Name_and0"].ToString()))
                    {
                        // A case-insensitive substring test: any operating system name containing
                        // "server" in any casing returns true, for example "Microsoft Windows NT
                        // Server".
                        if (data.Rows[0]["Operating_System_Name_and0"].ToString().IndexOf("server", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // No computer with the given was found.
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in IsServer.");
                // Errors are logged through Log.WriteError and reported as "not a server".
                result = false;
            }

            return result;
        }
        #endregion IsServer

        #region GetLastCollectionFlush

        /// <summary>
        /// Gets the time of the last collection flush based in a given collections comment.
        /// </summary>
        /// <param name="collectionID">The id of a collection.</param>
        /// <returns>Datetime for last flush</returns>
        public DateTime GetLastCollectionFlush(string collectionID)
        {
            // DateTime.MinValue is the "no flush recorded" result, and callers should compare
            // against it.
            DateTime result = DateTime.MinValue;
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("GetLastCollectionFlush initiated.");

                Log.WriteProgress("Getting time of last collection flush for collection with ID '" + collectionID + "'.");

                // The first column of a single returned row holds the timestamp text that
                // SetLastCollectionFlush writes. DateTime.MinValue means none was found or it
                // could not be read.
                DataTable adv = GarneRel.ConfigMgr.Query.GetCollectionADGroupsByID(collectionID);

                if (adv.Rows.Count == 1 && !String.IsNullOrEmpty(adv.Rows[0][0].ToString()))
                {
                    // DateTime.Parse uses the current culture. It reads the
                    // DateTime.Now.ToString() text written by SetLastCollectionFlush reliably only
                    // when both run under the same culture. Unparseable text throws, and the catch
                    // leaves MinValue.
                    result = DateTime.Parse(adv.Rows[0][0].ToString());
                }
                else
                {
                    // Distinguishes a collection with an empty value from no row or several rows,
                    // but only in the progress log.
                    if (adv.Rows.Count == 1)
                    {
                        Log.WriteProgress("This collection has not been flushed yet.");
                    }
                    else
                    {
                        Log.WriteProgress("No items found.");
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in GetLastCollectionFlush.");
            }

            return result;
        }
        #endregion GetLastCollectionFlush

        #region FlushCollectionMemberships

        /// <summary>
        /// Removes all direct rules from a given collection
        /// and creates a new assigned schedule for a given advertisements and deletes old ones.
        /// </summary>
        /// <param name="collectionID">The id of the given collection.</param>
        /// <param name="advertisementID">The id of the given advertisement.</param>
        /// <returns>True if success otherwise false.</returns>
        public bool FlushCollectionMemberships(string collectionID, string advertisementID)
        {
            bool result = false;
            // Checked before any work, so a denied caller changes nothing.
            if (!HasClientAccess)
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("FlushCollectionMemberships initiated.");

                // Flushing direct rules from collections
                GarneRel.Core.Collection coll = new GarneRel.Core.Collection();
                Log.WriteProgress("Deleting Direct Rules connected to collection with ID '" + collectionID + "'");
                // Order matters: direct rules are removed first and the assignment is renewed
                // afterwards. If the first step throws, the second never runs and false is
                // returned.
                coll.DeleteDirectRule(collectionID);

                // Renewing the assigned schedule so that deleted rules in collections will be deleted instantly
                GarneRel.Core.Deployment dep = new GarneRel.Core.Deployment(LogType.Webservice);
                Log.WriteProgress("Creating new assigned schedule and deleting old ones for collection with ID '" + advertisementID + "'.");
                // The advertisement ID, not the collection ID, selects which assignment is
                // recreated.
                dep.DeleteOldAssignment(advertisementID);
                result = true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in FlushCollectionMemberships.");
                result = false;
            }

            return result;
        }
        #endregion FlushCollectionMemberships

        #region SetLastCollectionFlush

        /// <summary>
        /// Adds a time comment to a collection showing when the last flush was done.
        /// </summary>
        /// <param name="collectionID">The id of the collection.</param>
        /// <returns>True if success otherwise false.</returns>
        public bool SetLastCollectionFlush(string collectionID)
        {
            bool result = false;
            // Denied callers return before the collection comment is touched.
            if (!HasClientAccess)
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("SetLastCollectionFlush initiated.");

                // Set a comment on the collection
                Log.WriteProgress("Setting timestamp to collection with ID '" + collectionID + "'");
                GarneRel.Core.Collection coll = new GarneRel.Core.Collection();
                // The timestamp is local time formatted with the current culture, which
                // GetLastCollectionFlush later parses.
                coll.UpdateCollectionComment(collectionID, DateTime.Now.ToString());
                result = true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in SetLastCollectionFlush.");
                result = false;
            }

            return result;
        }
        #endregion SetLastCollectionFlush

        #region AddCollectionMemberShip

        /// <summary>
        /// Take a computer name and a collection ID as a parameter and check if computer name exists. 
        /// if computer name exists, get its resourceID and create a direct connect rule between tha in the given collection.
        /// </summary>
        /// <param name="computerName">The name of a computer.</param>
        /// <param name="collectionID">The collectionID of the collection.</param>
        /// <returns>True if success otherwise false.</returns>
        public bool AddCollectionMemberShip(string computerName, string collectionID)
        {
            bool result = false;
            // Guarded, unlike the neighbouring ExistsCollection and ExistsAdvertisement checks.
            if (!HasClientAccess)
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("AddCollectionMemberShip initiated.");

                // Get resourceID for computer
                Log.WriteProgress("Getting ressource id for computer '" + computerName + "'.");
                GarneRel.Core.Collection coll = new GarneRel.Core.Collection();
                // The resource ID is looked up by name, then cast to uint for a direct rule on the
                // "SMS_R_System" class. Success means CreateDirectRule returned without throwing.
                int computerID = GarneRel.ConfigMgr.Query.GetComputerIDByName(computerName);
                
                // Create a direct rule between the computer and the selected collection
                Log.WriteProgress("Creating Rule between '" + computerName + "' and '" + collectionID + "'.");
                // The rule links the resource ID to the collection; the computer name is used only
                // for the lookup and the log line.
                coll.CreateDirectRule(collectionID, "SMS_R_System", (uint)computerID);
                result = true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in AddCollectionMemberShip.");
                result = false;
            }

            return result;
        }
        #endregion AddCollectionMemberShip

        #region ExistsCollection

        /// <summary>
        /// Check if a given collection id exists
        /// </summary>
        /// <param name="collectionID">The ID of the collection.</param>
        /// <returns>True if exists otherwise false.</returns>
        public bool ExistsCollection(string collectionID)
        {
            // No access check; the method can be called before HasAccess.
            bool result = false;
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("ExistsCollection initiated.");

                // Check for collectionID
                Log.WriteProgress("Checking if collection with ID '" + collectionID + "' exists.");

                // A non-empty collection name from the query means the ID exists. A null or empty
                // name and any exception both give false.
                if (!String.IsNullOrEmpty(GarneRel.ConfigMgr.Query.GetCollectionName(collectionID)))
                {
                    result = true;
                }

            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in ExistsCollection.");
                result = false;
            }

            return result;
        }
        #endregion ExistsCollection

        #region ExistsAdvertisement

        /// <summary>
        /// Check if a given advertisement id exists
        /// </summary>
        /// <param name="advertisementID">The ID of the advertisement.</param>
        /// <returns>True is they exist otherwise false.</returns>
        public bool ExistsAdvertisement(string advertisementID)
        {
            bool result = false;
            try
            {
                Log.WriteProgress("---------------------");
                Log.WriteProgress("ExistsAdvertisement initiated.");

                // Check for advertisementID
                Log.WriteProgress("Checking if advertisement with ID '" + advertisementID + "' exists.");
                GarneRel.Core.Deployment dep = new GarneRel.Core.Deployment(LogType.Webservice);
                // Also unguarded; the answer comes from Deployment.ExistsDeploymentByID, and any
                // exception gives false.
                if (dep.ExistsDeploymentByID(advertisementID))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "Error in ExistsAdvertisement.");
                result = false;
            }

            return result;
        }
        #endregion ExistsAdvertisement

        #region HasMandatoryAssignment

        /// <summary>
        /// Takes a resourceID of a computer and a collectionID and checks for mandatory assignments
        /// </summary>
        /// <param name="resourceID">The resourceid of a computer.</param>
        /// <param name="collectionID">The collectionID of a collection.</param>
        /// <returns>True if exists otherwise false.</returns>
        public bool HasMandatoryAssignment(string resourceID, string collectionID, int packagetype)
        {
            // Defaults to false, which is returned when no required assignment is found.
            bool result = false;
            if (HasClientAccess)
            {
                try
                {
                    GarneRel.Core.Deployment dep = new GarneRel.Core.Deployment(LogType.Webservice);
                    // The required-assignment check decides the result; the switch below only
                    // picks a label for the log line.
                    if (dep.ExistsRequiredAssignmentInLinkedCollection(resourceID, collectionID, packagetype))
                    {
                        string strDep = String.Empty;
                        // Package types 0, 3, 4 and 7 and the application type from SMSPackageType
                        // get labels. Any other value leaves the label empty but still returns
                        // true.
                        switch (packagetype)
                        {
                            case 0:
                                strDep = "Normal Package";
                                break;
                            case 3:
                                strDep = "Driver Package";
                                break;
                            case 4:
                                strDep = "Task Sequence Package";
                                break;
                            case 7:
                                strDep = "AppV Package";
                                break;
                            case (int)SMSPackageType.SMS_PackageType_Application:
                                strDep = "Application";
                                break;
                        }
                        // resourceID is parsed as an int for the log line, so a non-numeric ID
                        // throws here and the method returns false even though the assignment
                        // check passed.
                        Logging.AddNew(LogType.Webservice, "Collection '" + GarneRel.ConfigMgr.Query.GetCollectionName(collectionID) + "' has a " + strDep + " mandatory assignment for the computer '" + GarneRel.ConfigMgr.Query.GetComputerNameByID(int.Parse(resourceID), true) + ". ", LogLevel.Information, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Error in HasMandatoryAssignment. Error: " + ex.Message, LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    result = false;
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }

            return result;
        }
        #endregion HasMandatoryAssignment

        #region HasAvailableDeployment

        /// <summary>
        /// Takes a resourceID of a computer and a collectionID and checks for availible deployments
        /// </summary>
        /// <param name="resourceID">The resourceid of a computer.</param>
        /// <param name="collectionID">The collectionID of a collection.</param>
        /// <returns>True if exists otherwise false.</returns>
        public bool HasAvailableDeployment(string resourceID, string collectionID, int packagetype)
        {
            // Defaults to false, returned when no available deployment is found.
            bool result = false;
            if (HasClientAccess)
            {
                try
                {
                    GarneRel.Core.Deployment dep = new GarneRel.Core.Deployment(LogType.Webservice);
                    // Same structure as HasMandatoryAssignment, using the available-assignment
                    // check. The log line carries the same int.Parse of resourceID and the same
                    // consequence for non-numeric IDs.
                    if (dep.ExistsAvailableAssignmentInLinkedCollection(resourceID, collectionID, packagetype))
                    {
                        string strDep = String.Empty;
                        switch (packagetype)
                        {
                            case 0:
                                strDep = "Normal Package";
                                break;
                            case 3:
                                strDep = "Driver Package";
                                break;
                            case 4:
                                strDep = "Task Sequence Package";
                                break;
                            case 7:
                                strDep = "AppV Package";
                                break;
                            case (int)SMSPackageType.SMS_PackageType_Application:
                                strDep = "Application";
                                break;
                        }
                        Logging.AddNew(LogType.Webservice, "Collection '" + GarneRel.ConfigMgr.Query.GetCollectionName(collectionID) + "' has a " + strDep + " available deployment for the computer '" + GarneRel.ConfigMgr.Query.GetComputerNameByID(int.Parse(resourceID), true) + ". ", LogLevel.Information, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Error in HasAvailableDeployment. Error: " + ex.Message, LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    result = false;
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }

            return result;
        }
        #endregion HasAvailableDeployment

        #region GetInactiveComputerResourceID

        /// <summary>
        /// Takes the name of a computer and returns its ressouceID if found
        /// </summary>
        /// <param name="computername">The name of a computer.</param>
        /// <returns>The resource id of a computer or 0.</returns>
        public int GetInactiveComputerResourceID(string computername)
        {
            // Zero is the "not found" value and also what a denied caller receives.
            int resourceID = 0;
            if (HasClientAccess)
            {
                try
                {
                    // Only positive IDs are copied into the result; zero, a negative value or an
                    // error gives 0.
                    int computerID = GarneRel.ConfigMgr.Query.GetInactiveComputerIDByName(computername);
                    if(computerID > 0)
                    {
                        Logging.AddNew(LogType.Webservice, "Getting resource ID for inactive computer with name '" + computername + "'. Found, returning resourceid " + computerID + ". ", LogLevel.Information, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                        resourceID = computerID;
                    }
                    
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Error getting resource ID for computer with name '" + computername + "'. " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    resourceID = 0;
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return 0;
            }

            return resourceID;
        }

        #endregion GetInactiveComputerResourceID

        #region GetComputerResourceID

        /// <summary>
        /// Takes the name of a computer and returns its ressouceID if found
        /// </summary>
        /// <param name="computername">The name of a computer.</param>
        /// <returns>The resource id of a computer or 0.</returns>
        public int GetComputerResourceID(string computername, bool includeObsolete)
        {
            // Zero is returned for a denied caller and on error.
            int resourceID = 0;
            if (HasClientAccess)
            {
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting resource ID for computer with name '" + computername + "'... ", LogLevel.Information, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // includeObsolete is passed through. The query's value is returned as is,
                    // including zero or a negative value, and only positive IDs are logged.
                    int returnID = GarneRel.ConfigMgr.Query.GetComputerIDByName(computername, includeObsolete);
                    if (returnID > 0)
                    {
                        Logging.AddNew(LogType.Webservice, "'" + computername + "' has resource ID '" + returnID + "'... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    }
                    resourceID = returnID;
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Error getting resource ID for computer with name '" + computername + "'." + ex.Message + ". ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    resourceID = 0;
                }
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return 0;
            }

            return resourceID;
        }
        #endregion GetComputerResourceID

        #region AddLogEntry

        /// <summary>
        /// Takes a string and adds it as a entry in the logs table
        /// </summary>
        /// <param name="logEntry">The entry to logg.</param>
        public void AddLogEntry(string logEntry)
        {
            if (HasClientAccess)
            {
                // Writes the caller's text at Information level with a trailing space. A denied
                // caller's text is discarded and only the denial is logged.
                Logging.AddNew(LogType.Webservice, logEntry + " ", LogLevel.Information, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
            }
        }
        #endregion AddLogEntry

        #region GetCollectionsWithOSDTaskSequences

        /// <summary>
        /// Fetches a list of collectionids where a osdeployment task sequence is linked to (it also includes every regular deployment)
        /// </summary>
        /// <returns>A list of collections in pure database format.</returns>
        public DataTable GetCollectionsWithOSDTaskSequences()
        {
            if (HasClientAccess)
            {
                DataTable coll = null;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting collections with OSD Task Sequence deployments... ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // Same query as GetOSDCollections, and unfiltered, unlike
                    // GetCollectionsWithMandatoryAssignmentOnTaskSequenceAdv.
                    coll = GarneRel.ConfigMgr.Query.GetCollectionsWithOSDTS();
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to complete. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    coll = null;
                }
                return coll;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }
        #endregion GetCollectionsWithOSDTaskSequences

        #region GetTaskSequenceOSImage

        /// <summary>
        /// Fetches a os id for a task sequence
        /// </summary>
        /// <returns>A list of task sequences in pure database format.</returns>
        public DataTable GetTaskSequenceOSImage(string packageID)
        {
            if (HasClientAccess)
            {
                System.Data.DataTable ots = null;
                try
                {
                    Logging.AddNew(LogType.Webservice, "Getting OS Image for passed Task Sequence.", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    // The package ID is passed straight to the ConfigMgr query; null is returned
                    // on error.
                    ots = GarneRel.ConfigMgr.Query.GetTaskSequenceOSImage(packageID);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Webservice, "Failed to complete. Exception: " + ex.Message + " ", LogLevel.Error, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                    ots = null;
                }
                return ots;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }
        #endregion GetTaskSequenceOSImage

        #region IsMDTEnabled

        /// <summary>
        /// Returns true of false if MDT integration is enabled within ConfigMgr Portal
        /// </summary>
        /// <returns>Boolean if MDT integration is enabled within ConfigMgr Portal</returns>
        public bool IsMDTEnabled()
        {
            if (HasClientAccess)
            {
                // Access is required even to read this flag. A denied caller gets false, which
                // looks the same as MDT being off.
                return Settings.MDT_Enabled;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return false;
            }
        }

        #endregion IsMDTEnabled

        #region GetUsers

        /// <summary>
        /// Returns a Dictionary with all portal users Fullname & Username
        /// </summary>
        /// <returns>A Dictionary with all portal users</returns>
        public Dictionary<String, String> GetUsers()
        {
            if (HasClientAccess)
            {
                // Maps each user's FullName to their UniqueName.
                Dictionary<String, String> userAccounts = new Dictionary<String, String>();
                
                // No try block, so an error from User.GetAll propagates to the caller instead of
                // becoming null.
                foreach (UserItem user in User.GetAll())
                {
                    // Dictionary will fail on Add when we have duplicate fullnames, so duplicates are skipped
                    string tmpfullname = string.Empty;
                    // Only TryGetValue's boolean matters; its output is discarded. The first user
                    // seen with a given full name wins, and later users with the same full name
                    // are left out.
                    if (!userAccounts.TryGetValue(user.FullName, out tmpfullname))
                    {
                        userAccounts.Add(user.FullName, user.UniqueName);
                    }
                    
                }

                // Denied callers get null; an allowed caller with no users gets an empty
                // dictionary.
                return userAccounts;
            }
            else
            {
                Logging.AddNew(LogType.Webservice, "Failed to validate user attempting to access the Deployment Service. Windows Identity: '" + System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name + "' ", LogLevel.Debug, System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name, "Deployment");
                return null;
            }
        }
        
        #endregion GetUsers
    }
}
