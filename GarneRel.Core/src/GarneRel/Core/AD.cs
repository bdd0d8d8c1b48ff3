/*
 * Wraps System.DirectoryServices calls against Active Directory over LDAP: deleting an object by
 * its distinguished name, testing whether a path or a child entry exists, creating and deleting
 * groups, looking up an object's distinguished name or GUID by name, and finding a domain
 * controller. Credentials come from one of two places: the public userName/password fields, used
 * by Delete and the first GetObjectDistinguishedName overload, or a DAL.DomainItem that is routed
 * through GetDirectoryEntry. CreateGroup and DeleteGroup first call ExistsOU and then ExistsGroup,
 * and only then bind again to write, so one call opens several separate entries. Apart from
 * Delete, which rethrows, the public methods report failures through Logging and return false, an
 * empty string or null.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Generic;
using System.Text;

namespace GarneRel.Core
{
    public class AD
    {
        /// <summary>
        /// Tells GetObjectDistinguishedName which value to return for the object it finds.
        /// </summary>
        public enum returnType
        {
            distinguishedName = 0,
            ObjectGUID = 1
        }
        /// <summary>
        /// Chooses the objectClass term and the attributes that the lookup filter matches on.
        /// </summary>
        public enum objectClass
        {
            user = 0,
            group = 1,
            computer = 2
        }
        /// <summary>
        /// These credentials are used only when both are non-empty; otherwise binding uses the
        /// process identity. The overloads that take a DAL.DomainItem ignore them.
        /// </summary>
        public string userName = "";
        public string password = "";

        public AD()
        {
        }

        private enum NetApiStatus
        {
            Success = 0,
            DCNotFound = 2453,
        }

        /// <summary>
        /// Deletes an AD Object by its DistinguishedName
        /// </summary>
        /// <param name="objectDn">Distinguished Name</param>
        public void Delete(string objectDn)
        {
            try
            {
                DirectoryEntry entry;
                // If only one of the two values is set, the bind falls back to default credentials
                // rather than failing.
                if (this.userName != "" && this.password != "")
                    entry = new DirectoryEntry("LDAP://" + objectDn, this.userName, this.password);
                else
                    entry = new DirectoryEntry("LDAP://" + objectDn);
                // The entry is removed through its parent's Children collection. Reading Parent
                // needs a bind, so a wrong DN or bad credentials usually fail here and not at
                // construction.
                entry.Parent.Children.Remove(entry);
                entry.CommitChanges();
            }
            catch (Exception e)
            {
                // Callers receive a plain Exception that carries only the message text, without
                // the original exception type or inner exception.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Credentials are chosen per call: a non-null domain with a non-empty UserName binds with
        /// that user and the password returned by DPAPICrypt.Decrypt(UserPwd); otherwise it binds
        /// as the application pool identity. Only the entry object is built here, and connection
        /// errors surface later, when callers first read from it.
        /// </summary>
        private DirectoryEntry GetDirectoryEntry(DAL.DomainItem domain, string LDAPPath)
        {
            DirectoryEntry retVal = null;
            try
            {
                if (domain != null && domain.UserName != String.Empty)
                {
                    Logging.AddNew(LogType.System, "Connecting to LDAP path '" + LDAPPath + "' using credentials for user '" + domain.UserName + "'", LogLevel.Debug);
                    retVal = new DirectoryEntry(LDAPPath, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                }
                else
                {
                    Logging.AddNew(LogType.System, "Connecting to LDAP path '" + LDAPPath + "' using AppPool credentials.", LogLevel.Debug);
                    retVal = new DirectoryEntry(LDAPPath);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Reports whether anything can be bound at LDAPPath, whatever its object class. Reading
        /// Guid forces the bind, and any failure there gives false. A failure while building the
        /// entry is logged at Debug level and also gives false.
        /// </summary>
        public bool ExistsOU(DAL.DomainItem domain, string LDAPPath)
        {
            bool retVal = false;
            try
            {
                var de = GetDirectoryEntry(domain, LDAPPath);
                try
                {
                    Guid objGuid = de.Guid;
                    retVal = true;
                }
                catch (Exception)
                {
                    retVal = false;
                }
            }
            catch (Exception exc)
            {
                Logging.AddNew(LogType.System, "Unable to connect the specified LDAP path. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Debug);
            }
            return retVal;
        }

        /// <summary>
        /// groupName is handed to Children.Find as a relative name. Find throws when no child
        /// matches, and that exception becomes false. A child of any object class with that name
        /// counts as a match.
        /// </summary>
        public bool ExistsGroup(DAL.DomainItem domain, string LDAPPath, string groupName)
        {
            bool retVal = false;
            try
            {
                var de = GetDirectoryEntry(domain, LDAPPath);
                try
                {
                    var child = de.Children.Find(groupName);
                    Guid objGuid = child.Guid;
                    retVal = true;
                }
                catch (Exception)
                {
                    retVal = false;
                }
            }
            catch (Exception exc)
            {
                Logging.AddNew(LogType.System, "Unable to connect the specified LDAP path. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Debug);
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only after both commits succeed. Before writing, it checks that LDAPRoot
        /// exists and that cnName is not already a child. Failures are logged, not thrown.
        /// </summary>
        public bool CreateGroup(DAL.DomainItem domain, string LDAPRoot, string groupName, string packageID, string description)
        {
            bool retVal = false;
            // The name is normalised to relative-name form. For example, "Sales" becomes
            // "CN=Sales", "cn=Sales" is kept as given, and a null name becomes "CN=".
            string cnName = groupName != null && groupName.StartsWith("CN=", StringComparison.OrdinalIgnoreCase) ? groupName : "CN=" + groupName;
            // Drops the three-character prefix in whatever case it was written, so both "CN=Sales"
            // and "cn=Sales" give "Sales".
            string plainName = cnName.Substring(3);
            if (this.ExistsOU(domain, LDAPRoot))
            {
                if (!this.ExistsGroup(domain, LDAPRoot, cnName))
                {
                    try
                    {
                        var de = GetDirectoryEntry(domain, LDAPRoot);
                        try
                        {
                            var newGroup = de.Children.Add(cnName, "group");
                            newGroup.Properties["sAmAccountName"].Value = plainName;
                            // The first commit creates the group with only sAMAccountName set.
                            // RefreshCache then reloads it from the directory before description
                            // and info are written and committed separately. If that second commit
                            // fails, the group exists but the method returns false.
                            newGroup.CommitChanges();
                            newGroup.RefreshCache();
                            newGroup.Properties["description"].Value = description;
                            newGroup.Properties["info"].Value = ("Created by " + GlobalSettings.CopyrightNotice(false) + " " + DateTime.Now.ToString());
                            newGroup.CommitChanges();
                            retVal = true;
                            Logging.AddNew(LogType.System, "The AD group '" + groupName + "' was succesfully created in the LDAP root '" + LDAPRoot + "'", LogLevel.Information);
                        }
                        catch (Exception exc)
                        {
                            Logging.AddNew(LogType.System, "Unable to create the AD group '" + groupName + "'. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Error);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.AddNew(LogType.System, "Unable to connect the specified LDAP path. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Debug);
                    }
                }
                else
                {
                    Logging.AddNew(LogType.System, "The group '" + groupName + "' already exists.", LogLevel.Error);
                }
            }
            else
            {
                Logging.AddNew(LogType.System, "The LDAP root '" + LDAPRoot + "' could not be found.", LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Unlike CreateGroup, this method does not add a "CN=" prefix, so groupName reaches
        /// ExistsGroup and Children.Find exactly as the caller passed it. It returns true only when
        /// the removal completes without an exception.
        /// </summary>
        public bool DeleteGroup(DAL.DomainItem domain, string LDAPRoot, string groupName)
        {
            bool retVal = false;
            if (this.ExistsOU(domain, LDAPRoot))
            {
                if (ExistsGroup(domain, LDAPRoot, groupName))
                {
                    try
                    {
                        var de = GetDirectoryEntry(domain, LDAPRoot);
                        try
                        {
                            var group = de.Children.Find(groupName);
                            de.Children.Remove(group);
                            group.CommitChanges();
                            retVal = true;
                            Logging.AddNew(LogType.System, "The AD group '" + groupName + "' was succesfully deleted from the LDAP root '" + LDAPRoot + "'", LogLevel.Information);
                        }
                        catch (Exception exc)
                        {
                            Logging.AddNew(LogType.System, "Unable to delete the AD group '" + groupName + "'. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Error);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.AddNew(LogType.System, "Unable to connect the specified LDAP path. " + exc.Message + " (" + (exc.InnerException != null ? exc.InnerException.Message : String.Empty) + ")", LogLevel.Debug);
                    }
                }
                else
                {
                    Logging.AddNew(LogType.System, "The group '" + groupName + "' does not exist.", LogLevel.Error);
                }
            }
            else
            {
                Logging.AddNew(LogType.System, "The LDAP root '" + LDAPRoot + "' could not be found.", LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter
        /// </summary>
        /// <param name="value">the value to place in a filter</param>
        /// <returns>the escaped value</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // A null value is returned as null, and an empty string comes back empty.
            if (value == null)
                return value;
            StringBuilder escaped = new StringBuilder();
            // Each filter metacharacter becomes a backslash followed by the two hex digits of its
            // character code. For example, "a*(b)" becomes "a\2a\28b\29". Every other character,
            // including non-ASCII, is copied unchanged.
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// retrieves an AD objects distinguished name or GUID as a string
        /// </summary>
        /// <param name="objectCls">enum, user, group or computer</param>
        /// <param name="returnValue">enum, distinguishedName or ObjectGUID</param>
        /// <param name="objectName">the FQDN for the object</param>
        /// <param name="LdapDomain">the LDAPDomain ex: domain.example</param>
        /// <returns>String,value will be empty if error</returns>
        public string GetObjectDistinguishedName(objectClass objectCls, returnType returnValue, string objectName, string LdapDomain)
        {
            //returnValue = Distinguished or GUID
            try
            {
                string result = String.Empty;
                string domainAndRoot = "LDAP://" + LdapDomain;
                DirectoryEntry entry;
                if (this.userName != "" && this.password != "")
                    entry = new DirectoryEntry(domainAndRoot, this.userName, this.password);
                else
                    entry = new DirectoryEntry(domainAndRoot);
                DirectorySearcher mySearcher = new DirectorySearcher(entry);

                // Users match on cn or sAMAccountName; groups and computers match on cn or dn. For
                // example, the user "svc01" produces
                // "(&(objectClass=user)(|(cn=svc01)(sAMAccountName=svc01)))". Both terms receive
                // the escaped name.
                switch (objectCls)
                {
                    case objectClass.user:
                        mySearcher.Filter = ("(&(objectClass=user)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(sAMAccountName=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                    case objectClass.group:
                        mySearcher.Filter = ("(&(objectClass=group)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(dn=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                    case objectClass.computer:
                        mySearcher.Filter = ("(&(objectClass=computer)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(dn=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                }
                // FindOne returns a single result, so when several objects share a cn, only one of
                // them is reported.
                SearchResult searchResult = mySearcher.FindOne();
                if (searchResult == null)
                {
                    // This exception never reaches the caller. The bare catch below turns it into
                    // an empty string.
                    throw new System.NullReferenceException("unable to locate the distinguishedName for the object " + objectName + " in the " + LdapDomain + " domain");
                }
                DirectoryEntry itemFound = searchResult.GetDirectoryEntry();
                if (returnValue.Equals(returnType.distinguishedName))
                {
                    // A distinguishedName request reads the directory attribute; an ObjectGUID
                    // request formats Guid with Guid.ToString(), which gives hyphenated hex such
                    // as "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx".
                    result = itemFound.Properties["distinguishedName"].Value.ToString();
                }
                if (returnValue.Equals(returnType.ObjectGUID))
                {
                    result = itemFound.Guid.ToString();
                }
                entry.Close();
                entry.Dispose();
                mySearcher.Dispose();

                return result;
            }

            catch
            {
                // Every failure yields the same empty string as a missing object: a bind error, a
                // search error or a missing attribute.
                return "";
            }
        }

        /// <summary>
        /// retrieves an AD objects distinguished name or GUID as a string
        /// </summary>
        /// <param name="domain">the domain whose credentials are used</param>
        /// <param name="objectCls">enum, user, group or computer</param>
        /// <param name="returnValue">enum, distinguishedName or ObjectGUID</param>
        /// <param name="objectName">the FQDN for the object</param>
        /// <param name="LdapDomain">the LDAPDomain ex: domain.example</param>
        /// <returns>String,value will be empty if error</returns>
        public string GetObjectDistinguishedName(DAL.DomainItem domain, objectClass objectCls, returnType returnValue, string objectName, string LdapDomain)
        {
            //returnValue = Distinguished or GUID
            try
            {
                string result = String.Empty;
                string domainAndRoot = "LDAP://" + LdapDomain;
                // The only difference from the overload above is that binding goes through
                // GetDirectoryEntry with the DomainItem credentials.
                DirectoryEntry entry = GetDirectoryEntry(domain, domainAndRoot);
                DirectorySearcher mySearcher = new DirectorySearcher(entry);

                switch (objectCls)
                {
                    case objectClass.user:
                        mySearcher.Filter = ("(&(objectClass=user)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(sAMAccountName=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                    case objectClass.group:
                        mySearcher.Filter = ("(&(objectClass=group)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(dn=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                    case objectClass.computer:
                        mySearcher.Filter = ("(&(objectClass=computer)(|(cn=" + EscapeLdapFilterValue(objectName) + ")(dn=" + EscapeLdapFilterValue(objectName) + ")))");
                        break;
                }
                SearchResult searchResult = mySearcher.FindOne();
                if (searchResult == null)
                {
                    throw new System.NullReferenceException("unable to locate the distinguishedName for the object " + objectName + " in the " + LdapDomain + " domain");
                }
                DirectoryEntry itemFound = searchResult.GetDirectoryEntry();
                if (returnValue.Equals(returnType.distinguishedName))
                {
                    result = itemFound.Properties["distinguishedName"].Value.ToString();
                }
                if (returnValue.Equals(returnType.ObjectGUID))
                {
                    result = itemFound.Guid.ToString();
                }
                entry.Close();
                entry.Dispose();
                mySearcher.Dispose();

                return result;
            }

            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Releases the buffer that NetGetDCName allocates for its result.
        /// </summary>
        [DllImport("Netapi32.dll", EntryPoint = "NetApiBufferFree")]
        static extern AD.NetApiStatus NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Writes a pointer to a Unicode string holding the domain controller name, which Windows
        /// returns prefixed with two backslashes; callers trim those off.
        /// </summary>
        [DllImport("Netapi32.dll", EntryPoint = "NetGetDCName", CharSet = CharSet.Unicode)]
        static extern AD.NetApiStatus NetGetDCName(string serverName, string domainName, out IntPtr buffer);

        /// <summary>
        /// Gets the Domain Controllers DNS Hostname
        /// </summary>
        /// <param name="server">String</param>
        /// <param name="domain">String </param>
        /// <returns>Returns the Domain Controllers DNS Hostname</returns>
        private static string GetDCName(string server, string domain)
        {
            IntPtr pDCName = IntPtr.Zero;
            string retVal = string.Empty;
            try
            {
                AD.NetApiStatus status = NetGetDCName(server, domain, out pDCName);
                if (status == AD.NetApiStatus.Success)
                {
                    // The buffer is read only on Success. Any other status, including DCNotFound,
                    // leaves the result as an empty string.
                    retVal = Marshal.PtrToStringUni(pDCName);
                }
            }
            finally
            {
                // The free call runs in finally, so the buffer is released even if marshalling
                // throws; pDCName starts as IntPtr.Zero for the case where nothing was assigned.
                NetApiBufferFree(pDCName);
            }
            return retVal;
        }

        /// <summary>
        /// Keeps the text before the first dot: "dc01.corp.example" gives "dc01", and a name
        /// without a dot is returned unchanged.
        /// </summary>
        private static string GetNetBiosName(string server)
        {
            int position = server.IndexOf(".");
            if (position != -1)
            {
                return server.Substring(0, position);
            }

            return server;
        }

        /// <summary>
        /// Gets the Domain Controllers DNS Hostname
        /// </summary>
        /// <param name="domain">String</param>
        /// <param name="netbiosdomainname">String </param>
        /// <param name="userName">String</param>
        /// <param name="password">String</param>
        /// <returns>Returns the Domain Controllers DNS Hostname</returns>
        public static string GetDomainControllerFromDomain(string domain, string netbiosdomainname, string userName, string password)
        {
            // The controller is found in three stages. First, NetGetDCName is asked locally for
            // netbiosdomainname. Next, each controller of the default domain context is asked, by
            // full name and then by short name. Last, DomainController.FindOne runs against domain
            // with the given credentials. Each stage runs only if the earlier ones left server
            // empty.
            string server = "";

            try
            {
                char[] trimChars = new char[1];
                trimChars[0] = '\\';
                // Trim removes backslashes at both ends, so "\\DC01" becomes "DC01".
                server = GetDCName("", netbiosdomainname).Trim(trimChars);


                if (server == "")
                {
                    DirectoryContext dcc = new DirectoryContext(DirectoryContextType.Domain);
                    DomainControllerCollection dnsColl = DomainController.FindAll(dcc);
                    foreach (DomainController domainController in dnsColl)
                    {
                        // After one controller answers, the remaining items are still enumerated
                        // but no longer queried.
                        if (server == "")
                        {
                            server = GetDCName(domainController.Name, netbiosdomainname).Trim(trimChars);
                            if (server == "")
                            {
                                // Retries with the short host name, for example "dc01" from
                                // "dc01.corp.example", when the fully qualified name gets no
                                // answer.
                                var serverNetbios = GetNetBiosName(domainController.Name);
                                server = GetDCName(serverNetbios, netbiosdomainname).Trim(trimChars);
                            }
                        }
                    }
                }

                if (server == "")
                {
                    // The userName and password here are the method's parameters; this static
                    // method cannot see the instance fields.
                    DirectoryContext context = new DirectoryContext(DirectoryContextType.Domain, domain, userName, password);
                    DomainController dc = DomainController.FindOne(context);
                    Logging.AddNew(LogType.Settings, "domain controller:" + dc.Name, LogLevel.Information);
                    if (dc == null)
                    { Logging.AddNew(LogType.Settings, "domain controller could not be found. ", LogLevel.Information); }
                    else
                    {
                        if (dc.Name.Trim() == "")
                        {
                            Logging.AddNew(LogType.Settings, "domain controller could not be found.", LogLevel.Information);
                        }
                        else
                        {
                            Logging.AddNew(LogType.Settings, "domain controller:" + dc.Name, LogLevel.Information);
                            // dc.Name is returned as is, without trimming backslashes.
                            server = dc.Name;
                        }
                    }
                }


                return server;

            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.Settings, "Error in Presentation.ADBrowser.GetDomainControllerFromDomain. Error: " + e.Message, LogLevel.Error);
                // Any exception is logged at Error level and gives null, so callers can get null
                // on an exception but an empty string when no stage finds a name.
                return null;
            }
        }
    }
}
