// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): Principal and the user, group and
// computer principals, found by identity over LDAP (Active Directory attributes) or among local accounts.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>A user, group or computer as its context's store holds it.</summary>
    public abstract class Principal
    {
        internal PrincipalContext Context;
        internal readonly Dictionary<string, string[]> Values = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        internal string Value(string attribute)
        {
            return Values.TryGetValue(attribute, out string[] values) && values.Length > 0 ? values[0] : null;
        }

        public string SamAccountName => Value("sAMAccountName");

        public string Name => Value("name");

        public string DisplayName => Value("displayName");

        public string UserPrincipalName => Value("userPrincipalName");

        public string DistinguishedName => Value("distinguishedName");

        /// <summary>The DirectoryEntry of the object, bound with the context's credentials (null for local accounts).</summary>
        public object GetUnderlyingObject()
        {
            return Context.ContextType == ContextType.Domain ? Context.Entry(DistinguishedName) : null;
        }

        /// <summary>The groups this principal is a direct member of (memberOf; /etc/group for local accounts).</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            if (Context.ContextType == ContextType.Machine)
                return new PrincipalSearchResult<Principal>(Context.SearchLocal(true,
                    f => this is UserPrincipal && f[2] == Value("gidNumber") || f[3].Split(',').Contains(SamAccountName), () => new GroupPrincipal()));
            string[] memberOf = Values.TryGetValue("memberOf", out string[] dns) ? dns : new string[0];
            if (memberOf.Length == 0)
                return new PrincipalSearchResult<Principal>(new Principal[0]);
            string filter = "(&(objectClass=group)(|" + string.Concat(memberOf.Select(dn => "(distinguishedName=" + PrincipalContext.Escape(dn) + ")")) + "))";
            return new PrincipalSearchResult<Principal>(Context.Search(filter, () => new GroupPrincipal()));
        }

        /// <summary>
        /// Finds the one principal of an LDAP object class whose identity matches; with no identity type the value
        /// may be any of them. Throws when more than one matches, as the real one does.
        /// </summary>
        internal static T Find<T>(PrincipalContext context, IdentityType? type, string value, string objectClass, Func<T> make) where T : Principal
        {
            if (value == null)
                throw new ArgumentException("identityValue");
            // DOMAIN\name and MACHINE\name give the account name.
            string account = value.Substring(value.IndexOf('\\') + 1);
            List<T> found;
            if (context.ContextType == ContextType.Machine)
            {
                if (objectClass != "group" && objectClass != "user" || type != null && type != IdentityType.SamAccountName && type != IdentityType.Name)
                    return null;
                found = context.SearchLocal(objectClass == "group", f => string.Equals(f[0], account, StringComparison.OrdinalIgnoreCase), make);
            }
            else
            {
                List<string> terms = new List<string>();
                string escaped = PrincipalContext.Escape(value);
                if (type == null || type == IdentityType.SamAccountName)
                    terms.Add("(sAMAccountName=" + PrincipalContext.Escape(account) + ")");
                if (type == null || type == IdentityType.Name)
                    terms.Add("(name=" + escaped + ")");
                if (type == null || type == IdentityType.UserPrincipalName)
                    terms.Add("(userPrincipalName=" + escaped + ")");
                if (type == null || type == IdentityType.DistinguishedName)
                    terms.Add("(distinguishedName=" + escaped + ")");
                if ((type == null || type == IdentityType.Sid) && value.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
                    terms.Add("(objectSid=" + escaped + ")");
                // objectGUID is matched on its 16 bytes, each escaped.
                if ((type == null || type == IdentityType.Guid) && Guid.TryParse(value, out Guid guid))
                    terms.Add("(objectGUID=" + string.Concat(guid.ToByteArray().Select(b => "\\" + b.ToString("x2"))) + ")");
                if (terms.Count == 0)
                    return null;
                // Computers are users in AD too, so a user search leaves them out.
                string classFilter = objectClass == "user" ? "(objectClass=user)(!(objectClass=computer))" : "(objectClass=" + objectClass + ")";
                found = context.Search("(&" + classFilter + "(|" + string.Concat(terms) + "))", make);
            }
            if (found.Count > 1)
                throw new InvalidOperationException("Multiple principals contain a matching Identity.");
            return found.FirstOrDefault();
        }
    }

    /// <summary>A principal that signs in: its account state from userAccountControl and the logon times.</summary>
    public abstract class AuthenticablePrincipal : Principal
    {
        // userAccountControl flags.
        const int AccountDisable = 0x2, Lockout = 0x10, PasswordCantChange = 0x40, DontExpirePassword = 0x10000;

        bool Flag(int flag)
        {
            return ((Int(Value("userAccountControl")) | Int(Value("msDS-User-Account-Control-Computed"))) & flag) != 0;
        }

        static int Int(string value)
        {
            return int.TryParse(value, out int i) ? i : 0;
        }

        // AD times are FILETIME ticks; 0 and the largest value mean "never".
        DateTime? Time(string attribute)
        {
            return long.TryParse(Value(attribute), out long ticks) && ticks > 0 && ticks != long.MaxValue ? DateTime.FromFileTimeUtc(ticks) : (DateTime?)null;
        }

        public bool? Enabled => Value("userAccountControl") == null ? (bool?)null : !Flag(AccountDisable);

        /// <summary>The later of lastLogon (this DC) and lastLogonTimestamp (replicated).</summary>
        public DateTime? LastLogon
        {
            get
            {
                DateTime? logon = Time("lastLogon"), stamp = Time("lastLogonTimestamp");
                return logon == null || stamp > logon ? stamp : logon;
            }
        }

        public DateTime? LastPasswordSet => Time("pwdLastSet");

        public DateTime? AccountExpirationDate => Time("accountExpires");

        public bool PasswordNeverExpires => Flag(DontExpirePassword);

        public bool UserCannotChangePassword => Flag(PasswordCantChange);

        /// <summary>Asked of the server each time (the DC's constructed msDS-User-Account-Control-Computed).</summary>
        public bool IsAccountLockedOut()
        {
            if (Context.ContextType == ContextType.Domain)
                foreach (Principal fresh in Context.Search("(distinguishedName=" + PrincipalContext.Escape(DistinguishedName) + ")", () => new UserPrincipal()))
                    foreach (KeyValuePair<string, string[]> pair in fresh.Values)
                        Values[pair.Key] = pair.Value;
            return Flag(Lockout);
        }

        public void UnlockAccount()
        {
            Write("lockoutTime", "0");
        }

        /// <summary>Sets unicodePwd: the password in double quotes, UTF-16LE.</summary>
        public void SetPassword(string newPassword)
        {
            // Mono sends a string attribute value as UTF-8, so each UTF-16LE byte goes as one char; the bytes then
            // arrive as they should for passwords in the ASCII range.
            byte[] bytes = Text.Encoding.Unicode.GetBytes("\"" + newPassword + "\"");
            Write("unicodePwd", new string(bytes.Select(b => (char)b).ToArray()));
        }

        /// <summary>pwdLastSet 0: the user must change the password at next logon.</summary>
        public void ExpirePasswordNow()
        {
            Write("pwdLastSet", "0");
        }

        void Write(string attribute, string value)
        {
            DirectoryEntry entry = (DirectoryEntry)GetUnderlyingObject();
            if (entry == null)
                throw new InvalidOperationException("Local accounts cannot be changed.");
            entry.Properties[attribute].Value = value;
            entry.CommitChanges();
        }
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        internal UserPrincipal() { }

        public string EmailAddress => Value("mail");

        public string VoiceTelephoneNumber => Value("telephoneNumber");

        public string EmployeeId => Value("employeeID");

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return Find(context, null, identityValue, "user", () => new UserPrincipal());
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return Find(context, identityType, identityValue, "user", () => new UserPrincipal());
        }
    }

    public class ComputerPrincipal : AuthenticablePrincipal
    {
        internal ComputerPrincipal() { }

        public static ComputerPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return Find(context, null, identityValue, "computer", () => new ComputerPrincipal());
        }
    }

    public class GroupPrincipal : Principal
    {
        internal GroupPrincipal() { }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return Find(context, null, identityValue, "group", () => new GroupPrincipal());
        }
    }

    /// <summary>The principals a query returned.</summary>
    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        readonly List<T> items;

        internal PrincipalSearchResult(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose() { }
    }
}
