using System;
using System.Linq;
using System.Management;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    // This requires access from the app pool account running the installation to WMI on the remote client
    // In essence, it require that the account is local administrator on that client.
    public class WMIConnection
    {
        /// <summary>
        /// Opens root\cimv2 on the given server with the app pool identity, as no username or
        /// password is set. Packet authentication checks every packet, not just the first call.
        /// Returns null on any failure after logging it, so callers must test for null.
        /// </summary>
        public static ManagementScope Connect(string server)
        {
            ManagementScope wmiScope = null;

            ManagementPath connectionPath = null;
            try
            {
                ConnectionOptions connec = new ConnectionOptions();
                connec.Authentication = AuthenticationLevel.Packet;

                connectionPath = new ManagementPath(@"\\" + server + @"\root\cimv2");
                wmiScope = new ManagementScope(connectionPath, connec);
                wmiScope.Connect();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Settings,
                    "Error in WMIConnection.Connect " +
                    "Error: " + ex.Message,
                        LogLevel.Error);
                return null;
            }
            return wmiScope;

        }

        /// <summary>
        /// Same as the one-argument overload but with explicit credentials on the connection.
        /// Failure is logged and returns null rather than throwing.
        /// </summary>
        public static ManagementScope Connect(string server, string username, string password)
        {
            ManagementScope wmiScope = null;

            ManagementPath connectionPath = null;
            try
            {
                ConnectionOptions connec = new ConnectionOptions();
                connec.Username = username;
                connec.Password = password;
                connec.Authentication = AuthenticationLevel.Packet;
                connectionPath = new ManagementPath(@"\\" + server + @"\root\cimv2");
                wmiScope = new ManagementScope(connectionPath, connec);
                wmiScope.Connect();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Settings,
                    "Error in WMIConnection.Connect " +
                    "Error: " + ex.Message,
                        LogLevel.Error);
                return null;
            }
            return wmiScope;
        }

        /// <summary>
        /// Resolves a computer name by asking WMI on the given IP address. Credentials come from
        /// the registered domain matching the user's domain part, otherwise the app pool account is
        /// used. Returns an empty string when nothing is found or anything fails, and never throws.
        /// </summary>
        public static string GetComputerNameByIPAddress(string ipAddress, string username)
        {
            string computerName = string.Empty;

            try
            {
                Logging.Trace(LogLevel.Debug, "WMI", "Getting computername from computer having IP Address " + ipAddress +
                    " using domain specification from user '" + username + "'");

                // Setup the ConnectionOptions
                ConnectionOptions options = new ConnectionOptions();
                // Impersonation lets the remote provider act as the calling identity, which the
                // Win32_ComputerSystem query runs under.
                options.EnablePrivileges = true;
                options.Impersonation = ImpersonationLevel.Impersonate;

                // Check if user is set on form domain\samaccount or that it has no domain specified
                // If so, we do NOT set the username or password.
                // This causes the WMI query to use the App Pool Account (as it is executed), which hopefully has correct permissions.
                // If username in a domain, we have to use pass along the username and password
                if (username.Contains("\\"))
                {
                    // GetDomain
                    string netBiosDomain = username.Substring(0, username.IndexOf("\\"));
                    string samAccountName = username.Substring(username.LastIndexOf("\\") + 1);

                    // Account Format <domain>\<user>
                    // Get the info - need to check if LDAP Name or NetBios name. Uses Name as key, 1st check for '.'
                    DomainItem domain = null;
                    // A dot means a DNS-style name, looked up by Name; otherwise it is treated as
                    // a NetBIOS name. For example "corp.local" goes to GetItem and "CORP" to
                    // GetItemByNetBiosName.
                    if (netBiosDomain.Contains("."))
                        domain = DAL.Domain.GetItem(netBiosDomain);
                    else
                        domain = DAL.Domain.GetItemByNetBiosName(netBiosDomain);
                    if (domain != null)
                    {
                        Logging.Trace(LogLevel.Debug, "WMI", "Found registered domain '" + domain.Name + "'");

                        // If www Site has no username defined, we assume it is using App Pool account
                        if (domain.UserName != string.Empty)
                        {
                            Logging.Trace(LogLevel.Debug, "WMI", "Found using credentials for account '" + domain.UserName + "' for the WMI connection.");
                            options.Username = domain.UserName;
                            // The stored password is DPAPI protected, so it decrypts only under
                            // the same machine or user context that encrypted it.
                            options.Password = DPAPICrypt.Decrypt(domain.UserPwd);
                        }
                        else
                            Logging.Trace(LogLevel.Debug, "WMI", "No account specified for this domain, using App Pool account for the WMI connection.");
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "WMI", "No registered domain found in matching '" + netBiosDomain + "', using App Pool account for the WMI connection.");
                    }
                }
                else
                    Logging.Trace(LogLevel.Debug, "WMI", "No domain passed along the username, using App Pool account for the WMI connection.");

                // Setup the ManagementScope
                ManagementScope scope = new ManagementScope("\\\\" + ipAddress + "\\root\\cimv2", options);

                // The inner catch wraps the connect error with the IP address; the outer catch
                // then logs it and turns it into an empty result.
                try
                {
                    // Try connecting
                    Logging.Trace(LogLevel.Debug, "WMI", "Connecting to WMI on IP Address " + ipAddress + ".");
                    scope.Connect();
                }
                catch (Exception e)
                {
                    Logging.Trace(LogLevel.Error, "WMI", "Unable to connect to WMI. " + e.Message);
                    throw new Exception("Error connecting to root namespace on " + ipAddress, e);
                };

                Logging.Trace(LogLevel.Debug, "WMI", "WMI connection succeed, now querying for basic answer.");
                // This is a second guard after Connect so that the query below never runs on an
                // unconnected scope.
                if (!scope.IsConnected)
                {
                    Logging.Trace(LogLevel.Error, "WMI", "WMI did not resond as expected on the IsConnected() method.");
                    throw new Exception("Not connected to root namespace on " + ipAddress);
                }
                Logging.Trace(LogLevel.Debug, "WMI", "Successfully retrieved info from WMI, now querying for computername.");

                // Setup Query
                ObjectQuery query = new ObjectQuery("Select Name from Win32_ComputerSystem");

                // Perform the query
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                // Get() runs the query here, and the foreach below runs it a second time. With
                // several results, the last Name returned wins.
                if (searcher.Get().Count == 0)
                {
                    Logging.Trace(LogLevel.Error, "WMI", "Query for computername did not return any data.");
                    return string.Empty;
                }
                // Get Result
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // Get WMICompSysResult
                    computerName = (string)queryObj["Name"];
                    Logging.Trace(LogLevel.Debug, "WMI", "Query for computername returned '" + computerName + "'");
                }
            }
            catch (Exception ex)
            {
                Logging.Trace(LogLevel.Error, "WMI", "General exception. " + ex.Message);
                Logging.AddNew(LogType.Distribution, "Error in GetComputerNameByIPAddress. " + ex.Message, LogLevel.Error);
            }

            return computerName;
        }
    }
}
