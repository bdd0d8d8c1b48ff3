/*
 * Reads user accounts from Active Directory through System.DirectoryServices and wraps each one in
 * an ADUserItem. ADUser turns a field, an operator and a value into an LDAP filter, wraps it so
 * only user objects match, searches from a DirectoryEntry that defaults to the computer's own
 * domain, and then binds to each hit to copy its attributes. Single-item lookups return an item
 * only when exactly one account matches, and null otherwise. ADUserItem keeps the copied values
 * and derives the DNS domain, NetBIOS domain and logon name from them on first use, caching each
 * one in a field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;


using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// A collection of ADUserItem objects.
    /// </summary>
    public class ADUser
    {
        /// <summary>
        /// Builds a search root bound with the current process credentials; a null or empty path
        /// falls back to the domain the computer belongs to.
        /// </summary>
        public static DirectoryEntry GetDirectoryEntry(string distinguishedName)
        {
            if (string.IsNullOrEmpty(distinguishedName))
            {
                //default to the computer's domain
                distinguishedName = "LDAP://" + IPGlobalProperties.GetIPGlobalProperties().DomainName;
            }

            if (distinguishedName == "")
            {
                return null;
            }

            //// repair it
            distinguishedName = distinguishedName.Replace("ldap://", "LDAP://");

            DirectoryEntry root = new DirectoryEntry(distinguishedName);

            return root;
        }

        /// <summary>
        /// The return value has three outcomes: the computer's distinguished name, null when the
        /// domain has no such computer, and an empty string when the lookup itself throws, for
        /// example because no domain can be reached.
        /// </summary>
        public static string GetComputerDistinguishedName(string computerName)
        {
            try
            {
                // establish domain context
                PrincipalContext ctx = new PrincipalContext(ContextType.Domain);

                // find the workstation in question
                ComputerPrincipal foundWorkstation = ComputerPrincipal.FindByIdentity(ctx, computerName);

                // did we find anything?
                if (foundWorkstation != null)
                {
                    return foundWorkstation.DistinguishedName;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed here, so callers only see an empty string and get no
                // error details.
                return string.Empty;
            }
        }

        /// <summary>
        /// Same as the one-argument overload, but it binds with explicit credentials and returns
        /// null when no path is given and the computer reports no domain name.
        /// </summary>
        public static DirectoryEntry GetDirectoryEntry(string distinguishedName, string username, string password)
        {
            if (string.IsNullOrEmpty(distinguishedName))
            {
                //default to the computer's domain
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                distinguishedName = domainName == "" ? "" : "LDAP://" + domainName;
            }

            if (distinguishedName == "")
            {
                return null;
            }

            //// repair it
            distinguishedName = distinguishedName.Replace("ldap://", "LDAP://");

            // The entry is only constructed here; the credentials are not checked until the entry
            // is first used, such as by a search.
            DirectoryEntry root = new DirectoryEntry(distinguishedName, username, password);

            return root;
        }

        // ----------------------------------------------------
        // -- GetAll methods
        // ----------------------------------------------------
        // Uses .Net Framework: System.DirectoryServices
        /// <summary>
        /// Gets a collection of AD users using the given filter
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static IList<ADUserItem> GetAll(DirectoryEntry entry, string filter, SortOption sortOption)
        {
            // Both defaults lead to an empty list instead of an exception when no search root can
            // be made.
            if (entry == null)
                entry = GetDirectoryEntry(null);
            if (entry == null)
                return new List<ADUserItem>();

            // With no filter every account that has any sAMAccountName matches, giving
            // "(SAMAccountName=*)".
            if (string.IsNullOrEmpty(filter))
                filter = string.Format("({0}={1})", ADUserItem.Field.SAMAccountName.ToString(), "*");

            //// establish default sort order, ascending by member name
            if (sortOption == null)
                sortOption = new SortOption(ADUserItem.Field.SAMAccountName.ToString(), SortDirection.Ascending);

            DirectorySearcher searcher = new DirectorySearcher(entry);

            // The caller's filter must be one complete parenthesized expression; "(Mail=x)"
            // becomes "(&(objectClass=user)(Mail=x))".
            searcher.Filter = "(&(objectClass=user)" + filter + ")";
            // looking for user instances
            try { searcher.Sort = sortOption; } catch (NotImplementedException) { } // Mono cannot sort server-side: there the users come in directory order

            // Tombstone objects save most attribute information, as first stable replicated version of object, 
            // but they do not save link-valued attribute values or multivalued attribute values. 
            // Due to this loss of information, Tombstone objects are usually restored only for accounting purposes.
            // Set where the runtime has the option (Mono's DirectorySearcher has no Tombstone); false is also its default.
            typeof(DirectorySearcher).GetProperty("Tombstone")?.SetValue(searcher, false);

            // only property names are returned, the values are read from each directory entry
            searcher.PropertyNamesOnly = true;

            // Filled as results are read, so on a failure partway through it still holds the users
            // read before the error.
            List<ADUserItem> users = new List<ADUserItem>();
            try
            {
                // Because PropertyNamesOnly is set, the results carry no values, so each hit is
                // bound again below to read its attributes, at the cost of one extra directory
                // request per user.
                SearchResultCollection resultCollection = searcher.FindAll();
                if (resultCollection.Count == 0)
                    return users.AsReadOnly();

                foreach (SearchResult result in resultCollection)
                {
                    // Attributes are read from the bound entry, so absent attributes are tested
                    // with Contains before reading and become empty strings.
                    DirectoryEntry member = result.GetDirectoryEntry();

                    Guid objectGuid = member.Guid;
                    string name = member.Properties.Contains(ADUserItem.Field.Name.ToString()) ? member.Properties[ADUserItem.Field.Name.ToString()].Value.ToString() : "";
                    string distinguishedName = member.Properties.Contains(ADUserItem.Field.DistinguishedName.ToString()) ? member.Properties[ADUserItem.Field.DistinguishedName.ToString()].Value.ToString() : "";
                    // objectSid is a byte array, so it is converted to the SID text.
                    string sid = member.Properties.Contains(ADUserItem.Field.ObjectSid.ToString()) ? new SecurityIdentifier((byte[])member.Properties[ADUserItem.Field.ObjectSid.ToString()].Value, 0).Value : "";
                    string sAMAccountName = member.Properties.Contains(ADUserItem.Field.SAMAccountName.ToString()) ? member.Properties[ADUserItem.Field.SAMAccountName.ToString()].Value.ToString() : "";
                    string firstName = member.Properties.Contains(ADUserItem.Field.GivenName.ToString()) ? member.Properties[ADUserItem.Field.GivenName.ToString()].Value.ToString() : "";
                    string lastName = member.Properties.Contains(ADUserItem.Field.SN.ToString()) ? member.Properties[ADUserItem.Field.SN.ToString()].Value.ToString() : "";

                    // The constructor sets the identity fields; the optional attributes below are
                    // copied afterwards through the property setters.
                    ADUserItem user = new ADUserItem(objectGuid, distinguishedName, sid, sAMAccountName, firstName, lastName);

                    if (member.Properties.Contains(ADUserItem.Field.Name.ToString()))
                        user.Name = member.Properties[ADUserItem.Field.Name.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Title.ToString()))
                        user.Title = member.Properties[ADUserItem.Field.Title.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Mail.ToString()))
                        user.Email = member.Properties[ADUserItem.Field.Mail.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.TelephoneNumber.ToString()))
                        user.Phone = member.Properties[ADUserItem.Field.TelephoneNumber.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Mobile.ToString()))
                        user.Mobile = member.Properties[ADUserItem.Field.Mobile.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Company.ToString()))
                        user.Company = member.Properties[ADUserItem.Field.Company.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Department.ToString()))
                        user.Department = member.Properties[ADUserItem.Field.Department.ToString()].Value.ToString();
                    // The directory's comment attribute is exposed as Description.
                    if (member.Properties.Contains(ADUserItem.Field.Comment.ToString()))
                        user.Description = member.Properties[ADUserItem.Field.Comment.ToString()].Value.ToString();
                    if (member.Properties.Contains(ADUserItem.Field.Manager.ToString()))
                        user.Manager = member.Properties[ADUserItem.Field.Manager.ToString()].Value.ToString();

                    users.Add(user);
                }

                resultCollection.Dispose();
            }
            catch (Exception ex)
            {
                // Every failure, from the search or from reading any single entry, ends the loop,
                // is written to the event log and is not rethrown.
                Logging.WriteToEventLog(EventLogEntryType.Error, "Error searching Active Directory!", ex);
            }

            // The list is wrapped read-only, so callers cannot add or remove users from the
            // returned collection.
            return users.AsReadOnly();
        }


        /// <summary>
        /// Get all ADUser records ordered by the given Ordinal.
        /// </summary>
        public static IList<ADUserItem> GetAll(ADUserItem.Field orderByField)
        {
            // Sorts ascending on the chosen attribute across all users in the default domain; on
            // Mono the sort is ignored, as noted in the search above.
            SortOption so = new SortOption(orderByField.ToString(), SortDirection.Ascending);
            return GetAll(null, "", so);
        }

        public static IList<ADUserItem> GetAll()
        {
            // Returns every user in the computer's domain, sorted by sAMAccountName.
            return GetAll(null, "", null);
        }

        /// <summary>
        /// objectGUID is matched against its binary value, so each of the 16 bytes of
        /// Guid.ToByteArray is written as a backslash and two lowercase hex digits, giving a
        /// 48-character value; a byte of 10 becomes "\0a".
        /// </summary>
        public static ADUserItem GetItem(Guid objectGUID)
        {
            // A search on objectGUID needs the binary form, so each byte is written as an escaped
            // hex pair.
            string filter = string.Format("({0}={1})", ADUserItem.Field.ObjectGuid.ToString(), string.Concat(Array.ConvertAll(objectGUID.ToByteArray(), b => "\\" + b.ToString("x2"))));

            // No search root is passed, so the lookup covers the computer's default domain.
            IList<ADUserItem> col = GetAll(null, filter, null);

            // Zero matches and more than one match both yield null.
            if (col.Count == 1)
            {
                return col[0]; // return single record
            }
            else
            {
                return null; 
            }
        }

        /// <summary>
        /// Accepts a bare account name or a "DOMAIN\name" form; an empty string returns null
        /// without a search.
        /// </summary>
        public static ADUserItem GetItem(string sAMAccountName)
        {
            if (sAMAccountName == "")
                return null;

            // For "CORP\jdoe" the backslash is at index 4, so the substring from index 5 leaves
            // "jdoe"; only the text after the first backslash is kept.
            int ecoPos = sAMAccountName.IndexOf(@"\", System.StringComparison.OrdinalIgnoreCase);
            if (ecoPos > -1)
                sAMAccountName = sAMAccountName.Substring(ecoPos + 1, sAMAccountName.Length - (ecoPos + 1));
            
            // The domain part is dropped before searching, so accounts with the same name are
            // looked up in the computer's domain only.
            IList<ADUserItem> col = GetByField(ADUserItem.Field.SAMAccountName, Comparison.Equals, sAMAccountName);

            if (col.Count == 1)
            {
                return col[0]; // return single record
            }
            else
            {
                return null; 
            }
        }

        /// <summary>
        /// Returns the SID in its text form, or an empty string when no single account matches the
        /// name.
        /// </summary>
        public static string GetItemSID(string sAMAccountName)
        {
            ADUserItem aduser = GetItem(sAMAccountName);
            if (aduser == null)
                return "";

            return aduser.SID;
        }

        /// <summary>
        /// The given distinguished name becomes the search root, so the lookup succeeds only when
        /// exactly one user object is found at or below that entry.
        /// </summary>
        public static ADUserItem GetItemByDistinguishedName(string distinguishedName)
        {
            DirectoryEntry entry = GetDirectoryEntry(distinguishedName);
        
            // A null filter selects the default "(SAMAccountName=*)" filter, so any user beneath
            // the root counts toward the single-match test.
            IList<ADUserItem> col = GetAll(entry, null, null);

            if (col.Count == 1)
            {
                return col[0]; // return single record
            }
            else
            {
                return null; 
            }
        }

        /// <summary>
        /// Get single ADUser by email.
        /// </summary>
        public static ADUserItem GetItemByEmail(string email)
        {
            // An address shared by several accounts yields null, just like an address that no
            // account has.
            IList<ADUserItem> col = GetByField(ADUserItem.Field.Mail, Comparison.Equals, email);

            if (col.Count == 1)
            {
                return col[0]; // return single record
            }
            else
            {
                return null; 
            }
        }

        /// <summary>
        /// Get all ADUser records that match a particular field value.
        /// </summary>
        public static IList<ADUserItem> GetByField(ADUserItem.Field field, Comparison @operator, object compareValue)
        {
            // The value is escaped once before the switch, so every filter built below carries the
            // same safe text.
            string filter = "";
            // For field Mail, Equals and "a(b" the filter becomes "(Mail=a\28b)".
            string value = EscapeLdapValue(compareValue);
            switch (@operator)
            {
                case Comparison.Equals:
                    filter = string.Format("({0}={1})", field.ToString(), value);
                    break;

                case Comparison.NotEqualTo:
                    filter = string.Format("(!({0}={1}))", field.ToString(), value);
                    break;

                case Comparison.GreaterThanOrEqualTo:
                    filter = string.Format("({0}>={1})", field.ToString(), value);
                    break;

                case Comparison.LessThanOrEqualTo:
                    filter = string.Format("({0}<={1})", field.ToString(), value);
                    break;

                // Matches users whose attribute does not contain the value anywhere, including
                // users that lack the attribute.
                case Comparison.DoesNotContain:
                    filter = string.Format("(!({0}=*{1}*))", field.ToString(), value);
                    break;

                // Every operator not listed above, including the strict greater-than and less-than
                // comparisons, becomes a substring match of the form "(field=*value*)".
                default:
                    filter = string.Format("({0}=*{1}*)", field.ToString(), value);
                    break;              
            }



            // The filter is combined with the user-object test in GetAll and searched from the
            // computer's domain.
            return GetAll(null, filter, null);
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter
        /// </summary>
        private static string EscapeLdapValue(object value)
        {
            // Convert.ToString turns the value into text first, so numbers and other types can be
            // compared as well.
            string text = Convert.ToString(value) ?? "";
            // The backslash is replaced first; otherwise the backslashes added by the later
            // escapes would be escaped again. "a*b" becomes "a\2ab".
            return text.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }
    }

    // ----------------------------------------------------
    // -- ADUserItem item(table) class
    // ----------------------------------------------------

    /// <summary>
    /// Represents a single ADUserItem record.
    /// </summary>
    public class ADUserItem
    {
        /// <summary>
        /// An enum that identifies each database table field.                        
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// Member names are used as LDAP attribute names through ToString, and the directory
            /// compares these names case-insensitively; renaming a member changes which attribute
            /// is queried.
            /// </summary>
            Name = 0,
            ObjectGuid,
            DistinguishedName,
            ObjectSid,
            SAMAccountName,
            GivenName,
            SN,
            Title,
            Mail,
            TelephoneNumber,
            Mobile,
            Company,
            Department,
            Comment,
            Manager
        }

        /// <summary>
        /// Return a collection of fields which can be used to search for
        /// </summary>
        public static List<Field> SearchFields()
        {
            // Eleven attributes offered for searching; the name, GUID, distinguished name and SID
            // attributes are left out.
            List<Field> fields = new List<Field>();
            fields.Add(ADUserItem.Field.SAMAccountName);
            fields.Add(ADUserItem.Field.GivenName);
            fields.Add(ADUserItem.Field.SN);
            fields.Add(ADUserItem.Field.Title);
            fields.Add(ADUserItem.Field.Mail);
            fields.Add(ADUserItem.Field.TelephoneNumber);
            fields.Add(ADUserItem.Field.Mobile);
            fields.Add(ADUserItem.Field.Company);
            fields.Add(ADUserItem.Field.Department);
            fields.Add(ADUserItem.Field.Comment);
            fields.Add(ADUserItem.Field.Manager);

            return fields;
        }

        /// <summary>
        /// Return a collection of fields which can be used to sort with
        /// </summary>
        public static List<Field> SortFields()
        {
            // Sorting is limited to account name, given name and surname.
            List<Field> fields = new List<Field>();
            fields.Add(ADUserItem.Field.SAMAccountName);
            fields.Add(ADUserItem.Field.GivenName);
            fields.Add(ADUserItem.Field.SN);

            return fields;
        }

        /// <summary>
        /// An empty string marks a value as not set; the lazy properties below use it to decide
        /// whether to compute their value.
        /// </summary>
        private string _Name = "";
        private Guid _Guid = new Guid();
        private string _DistinguishedName = "";
        private string _SID = "";
        private string _SAMAccountName = "";
        private string _LogonName = "";
        private string _FirstName = "";
        private string _LastName = "";
        private string _Title = "";
        private string _Email = "";
        private string _Phone = "";
        private string _Mobile = "";
        private string _Company = "";
        private string _Department = "";
        private string _Description = "";
        private string _Manager = "";

        /// <summary>
        /// The identity values have getters only and are set once, in the constructor.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return _Guid;
            }
        }

        public string DistinguishedName
        {
            get
            {
                return _DistinguishedName;
            }
        }

        public string SID
        {
            get
            {
                return _SID;
            }
        }

        public string SAMAccountName
        {
            get
            {
                return _SAMAccountName;
            }
        }

        /// <summary>
        /// Caches filled on first access; if a lookup yields an empty string it runs again on the
        /// next access.
        /// </summary>
        private string _DomainName = "";
        private string _NetBiosDomainName = "";

        public string LogonName
        {
            get
            {
                // The computed name always contains a backslash, so it is worked out only once per
                // item.
                if (_LogonName == "")
                    _LogonName = GetLogonName();

                return _LogonName;
            }
        }

        public string FirstName
        {
            get
            {
                return _FirstName;
            }

            set
            {
                _FirstName = value;
            }
        }

        public string LastName
        {
            get
            {
                return _LastName;
            }

            set
            {
                _LastName = value;
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }

            set
            {
                _Title = value;
            }
        }

        public string Email
        {
            get
            {
                return _Email;
            }

            set
            {
                _Email = value;
            }
        }

        public string Phone
        {
            get
            {
                return _Phone;
            }

            set
            {
                _Phone = value;
            }
        }

        public string Mobile
        {
            get
            {
                return _Mobile;
            }

            set
            {
                _Mobile = value;
            }
        }

        public string Company
        {
            get
            {
                return _Company;
            }

            set
            {
                _Company = value;
            }
        }

        public string Department
        {
            get
            {
                return _Department;
            }

            set
            {
                _Department = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                _Description = value;
            }
        }

        public string Manager
        {
            get
            {
                return _Manager;
            }

            set
            {
                _Manager = value;
            }
        }

        /// <summary>
        /// Derived from the distinguished name on first access, then kept.
        /// </summary>
        public string DomainName
        {
            get
            {
                if (_DomainName == "")
                    _DomainName = GetDomainName();

                return _DomainName;
            }
        }

        /// <summary>
        /// Needs DomainName first, which the lookup in GetNetBiosDomainName reads.
        /// </summary>
        public string NetBiosDomainName
        {
            get
            {
                if (_NetBiosDomainName == "")
                    _NetBiosDomainName = GetNetBiosDomainName();

                return _NetBiosDomainName;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Create a new instance for a single ADUser
        /// </summary>
        public ADUserItem(Guid guid, string distinguishedName, string sid, string sAMAccountName, string firstName, string lastName)
        {
            // The distinguished name set here is the only source for the domain and logon name
            // derived later.
            _Guid = guid;
            _DistinguishedName = distinguishedName;
            _SID = sid;
            _SAMAccountName = sAMAccountName;
            _FirstName = firstName;
            _LastName = lastName;
        }

        /// <summary>
        /// Joins the dc components of the distinguished name in order:
        /// "CN=Jo,OU=Staff,DC=corp,DC=example,DC=com" gives "corp.example.com".
        /// </summary>
        private string GetDomainName()
        {
            string domain = "";
            // Escaped commas inside a name also split here, but those pieces do not start with
            // "dc=" and are ignored.
            string[] pieces = DistinguishedName.Split(',');

            if (pieces == null) return "";

            for (int i = 0; i < pieces.Length; i++)
            {
                string[] nameValue = pieces[i].Split('=');

                // Lowercasing makes "DC" and "dc" match alike; other components such as CN and OU
                // fall through.
                switch (nameValue[0].ToLower())
                {
                    case "dc":
                        if (domain != "")
                            domain += ".";
                        // A dot is added only before the second and later parts, so no dot leads
                        // or trails.
                        domain += nameValue[1];
                        break;
                }
            }

            return domain;
        }

        /// <summary>
        /// Looks up the domain in the application's configured domains; an unknown domain gives an
        /// empty string.
        /// </summary>
        private string GetNetBiosDomainName()
        {
            DomainItem localDomain = GlobalSettings.GetDomainByName(DomainName);
            if (localDomain != null)
            {
                return localDomain.NetBiosName;
            }
            else
                return "";
        }

        /// <summary>
        /// Builds a Windows-style "DOMAIN\account" name, for example "CORP\jdoe".
        /// </summary>
        private string GetLogonName()
        {
            string logonName = NetBiosDomainName;
            // When no NetBIOS name is known, "." stands in for the domain, giving ".\jdoe".
            if (logonName == "")
                logonName = ".";

            return logonName + "\\" + SAMAccountName;
        }
    }
}
