using System;
using System.Management;
using System.Collections.Generic;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    /// <summary>
    /// Business layer class to perform basic DNS management operations.
    /// </summary>
    public class DNS
    {

        /// <summary>
        /// Deletes the DNS Record entries in all registered DNS servers.
        /// </summary>
        /// <param name="record"></param>
        /// <param name="domainName"></param>
        /// <returns></returns>
        public static int DeleteDNSEntry(string record, string domainName)
        {
            // Deletes records on each matching server and returns how many were removed. Errors
            // are logged rather than thrown: a connection failure stops processing of all
            // remaining servers, and the count reached so far is returned.
            string username = string.Empty;

            int removed = 0;

            try
            {
                Logging.Trace(LogLevel.Debug, "DNS", "Attempting to remove the record '" + record + "' from DNS.");

                // This single options object is reused for every server. Credentials are set or
                // cleared for each server before it is contacted.
                ConnectionOptions options = new ConnectionOptions();
                options.EnablePrivileges = true;
                options.Impersonation = ImpersonationLevel.Impersonate;

                // get all registered DNS Servers in DB
                IList<DNSItem> servers = DAL.DNS.GetAll();

                // An empty list logs a warning and returns 0.
                if (servers.Count > 0)
                {
                    foreach (DNSItem svr in servers)
                    {
                        // make sure if a doman was selected we only touch the DNS server for that domain
                        if ((domainName != string.Empty && svr.DomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase)) | domainName == string.Empty)
                        {
                            // does the DNSItem has a username (not empty) and it is not local machine (the one hosting the website)
                            if (!string.IsNullOrEmpty(svr.UserName) && !svr.ServerName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                            {
                                // now try to connect
                                Logging.Trace(LogLevel.Debug, "WMI", "Connecting to DNS Server '" + svr.ServerName + "' using credentials for account '" + svr.UserName + "' for the WMI connection.");
                                options.Username = svr.UserName;
                                // Stored passwords are DPAPI-protected on this machine; Decrypt
                                // returns an empty string if they cannot be unprotected.
                                options.Password = DPAPICrypt.Decrypt(svr.UserPwd);
                            }
                            else
                            {
                                Logging.Trace(LogLevel.Debug, "WMI", "Connecting to DNS Server '" + svr.ServerName + "' using App Pool credentials");
                                options.Username = null;
                                options.Password = null;
                            }

                            // The root\microsoftdns namespace is the DNS server's WMI provider;
                            // the record classes queried below live there.
                            ManagementScope scope = new ManagementScope(@"\\" + svr.ServerName + @"\root\microsoftdns", options);

                            // We need to connect to the namespace
                            try
                            {
                                Logging.Trace(LogLevel.Debug, "WMI", "Connecting to WMI DNS namespace on the DNS Server '" + svr.ServerName + "'.");
                                scope.Connect();
                            }
                            catch (Exception ex)
                            {
                                Logging.Trace(LogLevel.Error, "WMI", "Unable to connect to WMI namespace root\\microsoftdns. " + ex.Message);
                                try { Logging.AddNew(LogType.Computer, @"Unable to connect to WMI namespace \\" + svr.ServerName + @"\root\microsoftdns. " + ex.Message, LogLevel.Error); }
                                catch { }
                                // This throw leaves the loop and is caught by the outer catch, so
                                // servers after this one are not processed.
                                throw new Exception(@"Error connecting to namespace \\" + svr.ServerName + @"\root\microsoftdns", ex);
                            }

                            // connect to winmgmt and check that the returned string is not null
                            Logging.Trace(LogLevel.Debug, "WMI", "WMI connection succeed, now querying for basic answer.");
                            // A check after Connect in case the connection did not throw but is
                            // still not established.
                            if (!scope.IsConnected)
                            {
                                Logging.Trace(LogLevel.Error, "WMI", "WMI did not respond as expected on the IsConnected() method.");
                                throw new Exception("Not connected to root namespace on server '" + svr.ServerName + "'.");
                            }
                            Logging.Trace(LogLevel.Debug, "WMI", "Successfully retrieved info from WMI, now querying for dns.");

                            // First, we'll query WMI to find all host-specific records
                            string dnsQuery = string.Format("SELECT * FROM MicrosoftDNS_AType WHERE DomainName = '{1}' AND OwnerName = '{0}.{1}'", EscapeWql(record), EscapeWql(svr.DomainName));

                            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery(dnsQuery));
                            ManagementObjectCollection semc = searcher.Get();
                            foreach (ManagementObject dnsRecord in semc)
                            {
                                // Record properties are read before Delete, so the log entry still
                                // has the owner name and address.
                                Logging.AddNew(LogType.Computer, "Deleting DNS A record for computer '" + dnsRecord.Properties["OwnerName"].Value + "' (IP Address " + dnsRecord.Properties["RecordData"].Value + ") on DNS server '" + svr.ServerName + "'.", LogLevel.Information);
                                try
                                {
                                    dnsRecord.Delete();
                                    // Only successful deletions are counted. A failed record is
                                    // logged and the loop goes on to the next one.
                                    removed++;
                                }
                                catch (Exception ex)
                                {
                                    Logging.AddNew(LogType.Computer, "Error deleting DNS A record for computer '" + record + "' on DNS server '" + svr.ServerName + "'. " + ex.Message, LogLevel.Error);
                                }
                            }

                            // If we deleted the host record, we must also look up the PTR record (IP Reference Record) and remove it
                            dnsQuery = string.Format("SELECT * FROM MicrosoftDNS_PTRType WHERE RecordData = '{0}.{1}.'", EscapeWql(record), EscapeWql(svr.DomainName));

                            // PTR RecordData holds the fully qualified name with a trailing dot,
                            // for example "pc1.corp.local.". The query matches across all zones on
                            // the server, not just one domain.
                            searcher = new ManagementObjectSearcher(scope, new ObjectQuery(dnsQuery));
                            semc = searcher.Get();
                            foreach (ManagementObject dnsRecord in semc)
                            {
                                Logging.AddNew(LogType.Computer, "Deleting DNS PTR record for computer '" + dnsRecord.Properties["RecordData"].Value + "' on DNS server '" + svr.ServerName + "'.", LogLevel.Information);
                                try
                                {
                                    dnsRecord.Delete();
                                    removed++;
                                }
                                catch (Exception ex)
                                {
                                    Logging.AddNew(LogType.Computer, "Error deleting DNS PTR record for computer '" + record + "' on DNS server '" + svr.ServerName + "'. " + ex.Message, LogLevel.Error);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Computer, "There are no DNS Servers registered in the database.", LogLevel.Warning);
                }
            }
            catch (Exception ex)
            {
                Logging.Trace(LogLevel.Error, "WMI", "General exception. " + ex.Message);
                Logging.AddNew(LogType.Computer, "Error in DeleteDNSEntry. " + ex.Message, LogLevel.Error);
            }

            return removed;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string literal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeWql(string value)
        {
            if (value == null) return string.Empty;
            // Backslashes are escaped first. Otherwise the backslashes added for quotes would be
            // doubled: "o'b" becomes "o\'b".
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
