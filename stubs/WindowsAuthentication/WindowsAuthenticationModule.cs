// Stand-in for IIS Windows authentication (Mono has no Windows sign-in): an HttpModule that signs every request in
// as the domain account named by the appSettings key StandInWindowsUser (DOMAIN\user, e.g. GARNE\alice), with that
// account itself and its Active Directory groups, nested ones included, read over LDAP, as its roles.
// Mono's WindowsIdentity cannot stand for such an account: it is built only for local Unix users, its IsInRole checks
// Unix groups, and its Groups getter (not virtual, so a subclass cannot mend it) throws NotImplementedException, which
// the portal's Session_Start (ResolveRoles) would meet. The principal is therefore a GenericPrincipal: the portal's
// casts are "as WindowsIdentity"/"as WindowsPrincipal", which give null for it (so no roles go into the CPAuth
// cookie), while Identity.Name, IsAuthenticated, AuthenticationType and IsInRole answer as with Windows sign-in.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Security.Principal;
using System.Web;
using System.Web.Caching;

namespace GarneRel.Stubs.WindowsAuthentication
{
    public class WindowsAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                string account = ConfigurationManager.AppSettings["StandInWindowsUser"];
                if (string.IsNullOrEmpty(account))
                    return;
                HttpContext context = ((HttpApplication)sender).Context;
                // A Windows logon fixes the groups in its token; here they are read again after a minute.
                string[] roles = (string[])HttpRuntime.Cache["StandInWindowsUser|" + account];
                if (roles == null)
                {
                    roles = Groups(account);
                    HttpRuntime.Cache.Insert("StandInWindowsUser|" + account, roles, null, DateTime.UtcNow.AddMinutes(1), Cache.NoSlidingExpiration);
                }
                context.User = new GenericPrincipal(new GenericIdentity(account, "Negotiate"), roles);
            };
        }

        /// <summary>
        /// The account and its groups, each as DOMAIN\name and as name, which are the two forms WindowsPrincipal.IsInRole
        /// accepts (a Windows token holds the account's own SID beside its groups' SIDs, so IsInRole answers for the
        /// account as for a group). The account's domain part is the LDAP server, so it must resolve to a domain controller.
        /// </summary>
        static string[] Groups(string account)
        {
            int slash = account.IndexOf('\\');
            if (slash < 1)
                throw new ConfigurationErrorsException("StandInWindowsUser must be DOMAIN\\user, not " + account);
            string domain = account.Substring(0, slash);
            string user = account.Substring(slash + 1);
            DirectoryEntry rootDse = new DirectoryEntry("LDAP://" + domain, null, null, AuthenticationTypes.None);
            string baseDn = (string)rootDse.Properties["defaultNamingContext"].Value;
            DirectorySearcher searcher = new DirectorySearcher(Entry(domain, baseDn));
            searcher.Filter = "(&(objectCategory=person)(sAMAccountName=" + user + "))";
            SearchResult result = searcher.FindOne();
            if (result == null)
                throw new HttpException(401, "No account " + account + " in the directory");
            List<string> roles = new List<string> { account, user };
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Queue<string> pending = new Queue<string>();
            foreach (object dn in result.Properties["memberOf"])
                pending.Enqueue((string)dn);
            while (pending.Count > 0)
            {
                string dn = pending.Dequeue();
                if (!seen.Add(dn))
                    continue;
                DirectoryEntry group = Entry(domain, dn);
                string name = (string)group.Properties["sAMAccountName"].Value;
                roles.Add(domain + "\\" + name);
                roles.Add(name);
                foreach (object parent in group.Properties["memberOf"])
                    pending.Enqueue((string)parent);
            }
            return roles.ToArray();
        }

        static DirectoryEntry Entry(string domain, string dn)
        {
            return new DirectoryEntry("LDAP://" + domain + "/" + dn, null, null, AuthenticationTypes.None);
        }

        public void Dispose()
        {
        }
    }
}
