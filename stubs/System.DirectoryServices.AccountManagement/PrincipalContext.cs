// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): PrincipalContext, the store that
// principals are found in. A domain context talks LDAP to the named host through Mono's System.DirectoryServices
// and takes its base DN from that server's rootDSE; a machine context reads the local /etc/passwd and /etc/group.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>A domain (LDAP server) or the local machine, with the credentials used to reach it.</summary>
    public class PrincipalContext
    {
        // Attributes a principal reads; the constructed lockout flag is returned only when asked for by name.
        static readonly string[] Attributes = { "sAMAccountName", "name", "displayName", "distinguishedName", "userPrincipalName",
            "mail", "telephoneNumber", "employeeID", "userAccountControl", "msDS-User-Account-Control-Computed",
            "lastLogon", "lastLogonTimestamp", "pwdLastSet", "accountExpires", "memberOf" };

        readonly string host, baseDn, userName, password;

        public PrincipalContext(ContextType contextType) : this(contextType, null, null, null) { }

        public PrincipalContext(ContextType contextType, string name) : this(contextType, name, null, null) { }

        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            ContextType = contextType;
            if (contextType == ContextType.Machine)
            {
                ConnectedServer = Environment.MachineName;
                return;
            }
            // Without a name, the domain this machine belongs to, as Windows gives it for a domain logon.
            host = string.IsNullOrEmpty(name) ? Environment.GetEnvironmentVariable("USERDNSDOMAIN") ?? IPGlobalProperties.GetIPGlobalProperties().DomainName : name;
            // The rootDSE (the server's entry with no DN) is readable without signing in.
            DirectoryEntry rootDse = new DirectoryEntry("LDAP://" + host, null, null, AuthenticationTypes.None);
            baseDn = (string)rootDse.Properties["defaultNamingContext"].Value;
            ConnectedServer = (string)rootDse.Properties["dnsHostName"].Value ?? host;
            this.userName = Qualify(userName);
            this.password = password;
        }

        public ContextType ContextType { get; }

        /// <summary>The DNS name of the domain controller the context talks to.</summary>
        public string ConnectedServer { get; }

        /// <summary>True when the server accepts a bind with these credentials.</summary>
        public bool ValidateCredentials(string userName, string password, ContextOptions options)
        {
            // An empty password would be an anonymous bind, which the server accepts for anyone.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return false;
            try
            {
                new DirectoryEntry("LDAP://" + host + "/" + baseDn, Qualify(userName), password, AuthenticationTypes.None).RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // A bare account name is made user@dnsdomain, the form a simple bind to Active Directory accepts.
        string Qualify(string user)
        {
            if (string.IsNullOrEmpty(user) || user.IndexOfAny(new[] { '@', '\\', '=' }) >= 0)
                return user;
            return user + "@" + string.Join(".", baseDn.Split(',').Where(p => p.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase)).Select(p => p.Trim().Substring(3)));
        }

        internal DirectoryEntry Entry(string dn)
        {
            return new DirectoryEntry("LDAP://" + host + "/" + dn, userName, password, AuthenticationTypes.None);
        }

        /// <summary>Runs an LDAP filter over the whole domain and makes a principal of each object found.</summary>
        internal List<T> Search<T>(string filter, Func<T> make) where T : Principal
        {
            List<T> found = new List<T>();
            DirectorySearcher searcher = new DirectorySearcher(Entry(baseDn), filter, Attributes, SearchScope.Subtree);
            using (SearchResultCollection results = searcher.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    T principal = make();
                    principal.Context = this;
                    foreach (string attribute in Attributes)
                        if (result.Properties.Contains(attribute))
                            principal.Values[attribute] = result.Properties[attribute].Cast<object>().Select(v => v.ToString()).ToArray();
                    found.Add(principal);
                }
            }
            return found;
        }

        /// <summary>Local accounts: /etc/passwd (name:x:uid:gid:gecos:...) or /etc/group (name:x:gid:members).</summary>
        internal List<T> SearchLocal<T>(bool groups, Func<string[], bool> match, Func<T> make) where T : Principal
        {
            List<T> found = new List<T>();
            foreach (string line in File.ReadAllLines(groups ? "/etc/group" : "/etc/passwd"))
            {
                string[] fields = line.Split(':');
                if (fields.Length < 4 || !match(fields))
                    continue;
                T principal = make();
                principal.Context = this;
                principal.Values["sAMAccountName"] = principal.Values["name"] = new[] { fields[0] };
                principal.Values["gidNumber"] = new[] { fields[groups ? 2 : 3] };
                if (!groups && fields.Length > 4 && fields[4].Split(',')[0] != "")
                    principal.Values["displayName"] = new[] { fields[4].Split(',')[0] };
                found.Add(principal);
            }
            return found;
        }

        /// <summary>Escapes a value for an LDAP filter (RFC 4515).</summary>
        internal static string Escape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                    sb.Append('\\').Append(((int)c).ToString("x2"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
