/*
 * Looks up Active Directory users and groups and acts on them: it checks that a group or user
 * exists, tests the current web user's role membership, reads and clears lockouts, resets
 * passwords and collects profile attributes. Account names arrive as DOMAIN\name, and each method
 * splits them itself. The four user-account methods share one path. The domain part selects a
 * registered domain record, GetPrincipalContext turns that record into a PrincipalContext using
 * stored credentials or the process identity, and UserPrincipal.FindByIdentity resolves the
 * account inside it. Progress and failures go to the application log, and the class keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Web;
using GarneRel.Core.DAL;


namespace GarneRel.Core
{
    /// <summary>
    /// Business layer class used to perform operations on Active Directory users and groups like resetting passwords and account unlocking.
    /// </summary>
    public class AccountManagement
    {

        /// <summary>
        /// Checks if an AD group exists in the domain
        /// </summary>
        /// <param name="ADGroup">ADGroup name (DOMAIN\ADGroup)</param>
        /// <returns></returns>
        public static bool GroupExists(string ADGroup)
        {
            // The only handler here rethrows, so directory and argument errors reach the caller
            // unchanged. A null ADGroup throws from Contains before any lookup.
            try
            {
                string group = string.Empty;
                string domain = string.Empty;
                // The part before the backslash names the domain to search; without it the
                // machine context is used.
                if (ADGroup.Contains(@"\"))
                {
                    // Both parts are split at the first backslash: "CORP\Admins" gives domain
                    // "CORP" and group "Admins", while "CORP\A\B" leaves "A\B" as the group part.
                    domain = ADGroup.Substring(0, ADGroup.IndexOf(@"\"));
                    group = ADGroup.Substring(ADGroup.IndexOf(@"\") + 1);
                }
                else
                    group = ADGroup;

                PrincipalContext pcGrp;
                // An empty domain part, including input such as "\Admins" whose backslash sits at
                // index 0, falls back to the local machine's account store rather than a domain.
                if (domain != string.Empty)
                    pcGrp = new PrincipalContext(ContextType.Domain, domain);
                else
                    pcGrp = new PrincipalContext(ContextType.Machine);

                // FindByIdentity returns null when nothing matches, and that is the only way this
                // returns false. Connection or permission problems throw instead.
                GroupPrincipal aGroup = GroupPrincipal.FindByIdentity(pcGrp, group);
                if ((aGroup != null))
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks if an AD user exists
        /// </summary>
        /// <param name="ADUser">User name (DOMAIN\Username)</param>
        /// <returns></returns>
        public static bool UserExists(string ADUser)
        {
            try
            {
                string user = string.Empty;
                string domain = string.Empty;
                // The domain part names the domain to search; without it the machine context is
                // used.
                if (ADUser.Contains(@"\"))
                {
                    // This uses the same split as GroupExists, taking both parts at the first
                    // backslash, and the same machine fallback when no domain part is given.
                    domain = ADUser.Substring(0, ADUser.IndexOf(@"\"));
                    user = ADUser.Substring(ADUser.IndexOf(@"\") + 1);
                }
                else
                    user = ADUser;

                PrincipalContext pcUser;
                if (domain != string.Empty)
                    pcUser = new PrincipalContext(ContextType.Domain, domain);
                else
                    pcUser = new PrincipalContext(ContextType.Machine);

                // A null result means no user matched. Server or credential problems surface as
                // exceptions rather than as false.
                UserPrincipal aUser = UserPrincipal.FindByIdentity(pcUser, user);
                if (aUser != null)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks if the current logon user is in the AD group.
        /// </summary>
        /// <param name="GroupName"></param>
        /// <returns></returns>
        public static bool IsMemberOf(string GroupName)
        {
            // This asks the authenticated principal of the current HTTP request, so it works only
            // inside a request where HttpContext.Current is set. The group name is passed to
            // IsInRole as given.
            return HttpContext.Current.User.IsInRole(GroupName);
        }

        /// <summary>
        /// Checks if the user account supplied is locked out.
        /// </summary>
        /// <param name="adUser"></param>
        /// <returns></returns>
        public static bool IsUserAccountLocked(string adUser)
        {
            // False is also the result when no context can be built or the user is not found, so
            // callers cannot tell those cases from an unlocked account.
            bool lockedOut = false;

            string domain = string.Empty;
            string username = string.Empty;
            if (adUser.Contains(@"\"))
            {
                domain = adUser.Substring(0, adUser.IndexOf(@"\"));
                username = adUser.Substring(adUser.LastIndexOf(@"\") + 1);
            }
            // Both parts are logged at debug level before any lookup, so the log shows empty
            // values when the input had no backslash.
            Logging.AddNew(LogType.User, "Domain : " + domain, LogLevel.Debug);
            Logging.AddNew(LogType.User, "UserName : " + username, LogLevel.Debug);

            DomainItem aDomain = null;
            // A dot marks a DNS-style name such as "corp.example.com", which GetItem matches. Any
            // other text, including an empty one, is looked up as a NetBIOS name.
            if (domain.Contains("."))
                aDomain = Domain.GetItem(domain);
            else
                aDomain = Domain.GetItemByNetBiosName(domain);

            // An unregistered domain falls back to a context for the domain the host computer
            // belongs to, under the process identity. A registered domain yields null when
            // GetPrincipalContext fails, and the null check below then skips the lookup.
            PrincipalContext principalContext = aDomain != null ? GetPrincipalContext(aDomain) : new PrincipalContext(ContextType.Domain);

            if (principalContext != null)
            {
                UserPrincipal user = null;
                try
                {
                    Logging.AddNew(LogType.User, "Retrieving identity for the user '" + username + "' in AD using passed PrincipalContext object.", LogLevel.Debug);
                    // Lookup errors are logged with their message and then rethrown to the caller.
                    user = UserPrincipal.FindByIdentity(principalContext, username);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.User, "Error getting user identity from AD. " + ex.Message, LogLevel.Error);
                    throw;
                }

                if (user != null)
                {
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " found, getting lock status.", LogLevel.Debug);
                    Logging.AddNew(LogType.User, "End user account '" + username + " is " + ((user.IsAccountLockedOut()) ? "" : "not ") + "locked.", LogLevel.Information);
                    lockedOut = user.IsAccountLockedOut();
                }
                else
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " could not be found.", LogLevel.Debug);

            }

            return lockedOut;
        }

        /// <summary>
        /// Unlocks a user account if it is locked.
        /// </summary>
        /// <param name="adUser"></param>
        /// <returns></returns>
        public static bool UnlockUserAccount(string adUser)
        {
            // This returns true only when the account was locked and UnlockAccount succeeded. An
            // account that was not locked, a missing user, a missing context and a failed unlock
            // all return false.
            bool unlocked = false;

            string domain = string.Empty;
            string username = string.Empty;
            if (adUser.Contains(@"\"))
            {
                domain = adUser.Substring(0, adUser.IndexOf(@"\"));
                username = adUser.Substring(adUser.LastIndexOf(@"\") + 1);
            }
            Logging.AddNew(LogType.User, "Domain : " + domain, LogLevel.Debug);
            Logging.AddNew(LogType.User, "UserName : " + username, LogLevel.Debug);

            DomainItem aDomain = null;
            if (domain.Contains("."))
                aDomain = Domain.GetItem(domain);
            else
                aDomain = Domain.GetItemByNetBiosName(domain);


            PrincipalContext principalContext = aDomain != null ? GetPrincipalContext(aDomain) : new PrincipalContext(ContextType.Domain);

            if (principalContext != null)
            {
                UserPrincipal user = null;
                try
                {
                    Logging.AddNew(LogType.SoftwareOrder, "Retrieving identity for the user '" + username + "' in AD using passed PrincipalContext object.", LogLevel.Debug);
                    user = UserPrincipal.FindByIdentity(principalContext, username);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.User, "Error getting user identity from AD. " + ex.Message, LogLevel.Error);
                    throw;
                }

                if (user != null)
                {
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " found, getting lock status.", LogLevel.Debug);
                    Logging.AddNew(LogType.User, "End user account '" + username + " is " + ((user.IsAccountLockedOut()) ? "" : "not ") + "locked.", LogLevel.Information);
                    // account locked ? unlock it
                    if (user.IsAccountLockedOut())
                    {
                        try
                        {
                            // A failed unlock is logged and swallowed, leaving the result false.
                            // Unlike the lookup failure above, it does not reach the caller.
                            user.UnlockAccount();
                            unlocked = true;
                            Logging.AddNew(LogType.User, "User account '" + username + " has been unlocked.", LogLevel.Information);
                        }
                        catch (Exception ex)
                        {
                            Logging.AddNew(LogType.User, "Unable to unlock account for '" + username + "'. " + ex.Message, LogLevel.Error);
                        }
                    }
                }
                else
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " could not be found.", LogLevel.Debug);

            }

            return unlocked;
        }

        /// <summary>
        /// Resets the password for an AD user.
        /// </summary>
        /// <param name="adUser"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public static string ChangeUserPassword(string adUser, string newPassword, bool forceUserChange)
        {
            // The method returns "OK" on success and otherwise a message for the caller to show.
            // When no context could be built, this empty value is returned unchanged.
            string message = string.Empty;

            string domain = string.Empty;
            string username = string.Empty;
            if (adUser.Contains(@"\"))
            {
                domain = adUser.Substring(0, adUser.IndexOf(@"\"));
                username = adUser.Substring(adUser.LastIndexOf(@"\") + 1);
            }
            Logging.AddNew(LogType.User, "Domain : " + domain, LogLevel.Debug);
            Logging.AddNew(LogType.User, "UserName : " + username, LogLevel.Debug);

            DomainItem aDomain = null;
            if (domain.Contains("."))
                aDomain = Domain.GetItem(domain);
            else
                aDomain = Domain.GetItemByNetBiosName(domain);

            PrincipalContext principalContext = aDomain != null ? GetPrincipalContext(aDomain) : new PrincipalContext(ContextType.Domain);

            if(principalContext != null)
            {
                UserPrincipal user = null;
                try
                {
                    Logging.AddNew(LogType.User, "Retrieving identity for the user '" + username + "' in AD using passed PrincipalContext object.", LogLevel.Debug);
                    // Unlike the other methods here, a lookup failure is returned as the exception
                    // message instead of being rethrown.
                    user = UserPrincipal.FindByIdentity(principalContext, username);
                }
                catch(Exception ex)
                {
                    Logging.AddNew(LogType.User, "Error getting user identity from AD. " + ex.Message, LogLevel.Error);
                    message = ex.Message;
                    return message;
                }

                if(user != null)
                {
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " found, getting lock status.", LogLevel.Debug);
                    Logging.AddNew(LogType.User, "End user account '" + username + " is " + ((user.IsAccountLockedOut()) ? "" : "not ") + "locked.", LogLevel.Information);
                    // account locked ? unlock it
                    if(user.IsAccountLockedOut())
                    {
                        try
                        {
                            // A locked account is unlocked first. A failed unlock is only logged,
                            // and the password change below still goes ahead.
                            user.UnlockAccount();
                            Logging.AddNew(LogType.User, "User account '" + username + " has been unlocked.", LogLevel.Information);
                        }
                        catch(Exception ex)
                        {
                            Logging.AddNew(LogType.User, "Unable to unlock account for '" + username + "'. " + ex.Message, LogLevel.Error);
                        }
                    }

                    // password reset!
                    try
                    {
                        Logging.AddNew(LogType.User, "Changing user password.", LogLevel.Debug);
                        // SetPassword sets the new password without needing the old one. If it
                        // throws, the expiry step and the "OK" result are skipped, and the catch
                        // below shapes the error text.
                        user.SetPassword(newPassword);
                        
                        // This runs only after SetPassword succeeded, so a failed reset never
                        // expires the existing password. Expiring makes the user choose a new
                        // password at next logon.
                        if(forceUserChange)
                            user.ExpirePasswordNow();

                        message = "OK";

                        Logging.AddNew(LogType.User, "Password for user '" + adUser + "' has been changed.", LogLevel.Information);
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.User, "Unable to change password for '" + username + "'. " + ex.Message, LogLevel.Error);
                        string exMsg = ex.Message;
                        // Errors raised through reflection carry a generic wrapper message. The
                        // inner exception holds the directory's own reason, so its message
                        // replaces the text when it exists.
                        if (exMsg.Contains("Exception has been thrown by the target of an invocation"))
                        {
                            if (ex.InnerException != null)
                                exMsg = ex.InnerException.Message;
                        }
                        // Everything from the HRESULT marker onward is cut off, keeping only the
                        // readable sentence before it, including any trailing space. Contains
                        // already found the marker, so IndexOf cannot return -1 here.
                        if (exMsg.Contains("(Exception from HRESULT:"))
                        {
                            exMsg = exMsg.Substring(0, exMsg.IndexOf("(Exception from HRESULT:", StringComparison.OrdinalIgnoreCase));
                        }
                        message = exMsg;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " could not be found.", LogLevel.Debug);
                    // The same not-found text that was logged is returned, so the caller can
                    // display it.
                    message = "AD principal for username: " + username + " could not be found.";
                }

            }

            return message;
        }

        /// <summary>
        /// Returns a dictionary with the AD property names and values.
        /// </summary>
        /// <param name="adUser"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetUserProperties(string adUser)
        {
            // Keys are added in a fixed order, each once per call, so Add never meets a duplicate.
            // An unresolved user or a missing context returns this dictionary empty.
            Dictionary<string, string> properties = new Dictionary<string, string>();

            try
            {
                string domain = string.Empty;
                string username = string.Empty;
                // The split matches the other user methods: the domain comes before the first
                // backslash and the user name after the last. With no backslash, both stay empty.
                if (adUser.Contains(@"\"))
                {
                    domain = adUser.Substring(0, adUser.IndexOf(@"\"));
                    username = adUser.Substring(adUser.LastIndexOf(@"\") + 1);
                }
                Logging.AddNew(LogType.User, "Domain : " + domain, LogLevel.Debug);
                Logging.AddNew(LogType.User, "UserName : " + username, LogLevel.Debug);

                DomainItem aDomain = null;
                if (domain.Contains("."))
                    aDomain = Domain.GetItem(domain);
                else
                    aDomain = Domain.GetItemByNetBiosName(domain);


                // A null context from a registered domain skips the lookup and leaves the
                // dictionary empty instead of throwing.
                PrincipalContext principalContext = aDomain != null ? GetPrincipalContext(aDomain) : new PrincipalContext(ContextType.Domain);

                if (principalContext != null)
                {
                    UserPrincipal user = null;
                    try
                    {
                        Logging.AddNew(LogType.User, "Retrieving identity for the user '" + username + "' in AD using passed PrincipalContext object.", LogLevel.Debug);
                        user = UserPrincipal.FindByIdentity(principalContext, username);
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.User, "Error getting user identity from AD. " + ex.Message, LogLevel.Error);
                        throw;
                    }

                    if (user != null)
                    {
                        // DisplayName and EmailAddress go in exactly as returned and can be null,
                        // unlike the attributes below, which fall back to "N/A".
                        properties.Add("Display Name", user.DisplayName);
                        properties.Add("Email Address", user.EmailAddress);
                        // The underlying DirectoryEntry exposes LDAP attributes that UserPrincipal
                        // has no properties for. If the object is not a DirectoryEntry, the next
                        // six keys are left out entirely.
                        DirectoryEntry entry = user.GetUnderlyingObject() as DirectoryEntry;
                        if (entry != null)
                        {
                            // Each attribute contributes only its first value, with "N/A" when the
                            // attribute is absent or has no values. Manager holds the stored
                            // distinguished name, not a display name.
                            if (entry.Properties["title"] != null && entry.Properties["title"].Count > 0) properties.Add("Title", entry.Properties["title"][0].ToString());
                            else properties.Add("Title", "N/A");
                            if (entry.Properties["description"] != null && entry.Properties["description"].Count > 0) properties.Add("Description", entry.Properties["description"][0].ToString());
                            else properties.Add("Description", "N/A");
                            if (entry.Properties["telephoneNumber"] != null && entry.Properties["telephoneNumber"].Count > 0) properties.Add("Telephone", entry.Properties["telephoneNumber"][0].ToString());
                            else properties.Add("Telephone", "N/A");
                            if (entry.Properties["department"] != null && entry.Properties["department"].Count > 0) properties.Add("Department", entry.Properties["department"][0].ToString());
                            else properties.Add("Department", "N/A");
                            if (entry.Properties["company"] != null && entry.Properties["company"].Count > 0) properties.Add("Company", entry.Properties["company"][0].ToString());
                            else properties.Add("Company", "N/A");
                            if (entry.Properties["manager"] != null && entry.Properties["manager"].Count > 0) properties.Add("Manager", entry.Properties["manager"][0].ToString());
                            else properties.Add("Manager", "N/A");
                        }
                        // Only an EmployeeId exactly equal to string.Empty becomes "N/A". A null
                        // value is not equal to string.Empty, so it is stored as null.
                        properties.Add("Employee Id", user.EmployeeId != string.Empty ? user.EmployeeId : "N/A");
                        properties.Add("Enabled", user.Enabled.ToString());
                        // Nullable dates are formatted through ToString, so their format follows
                        // the current culture. Unset dates become "N/A".
                        properties.Add("Last Logon", user.LastLogon.HasValue ? user.LastLogon.ToString() : "N/A");
                        properties.Add("Password Last Set", user.LastPasswordSet.HasValue ? user.LastPasswordSet.ToString() : "N/A");
                        properties.Add("Account Expire", user.AccountExpirationDate.HasValue ? user.AccountExpirationDate.ToString() : "N/A");
                        properties.Add("Password Never Expires", user.PasswordNeverExpires.ToString());
                        // This holds the inverse of UserCannotChangePassword, matching the label.
                        properties.Add("Can User Change Password", (!user.UserCannotChangePassword).ToString());
                    }
                }
                else
                    Logging.AddNew(LogType.User, "AD principal for username: " + username + " could not be found.", LogLevel.Debug);
            }
            catch(Exception)
            {
                throw;
            }

            return properties;
        }

        /// <summary>
        /// Gets a domain context object using the information on the registered domain.
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        private static PrincipalContext GetPrincipalContext(DomainItem domain)
        {
            // Failures are logged and turned into a null return rather than an exception, so every
            // caller must check the result for null.
            PrincipalContext pc = null;
            try
            {
                if (domain != null)
                    Logging.AddNew(LogType.User, "Domain is registered in the database.", LogLevel.Debug);
                else
                    Logging.AddNew(LogType.User, "Domain is not registered in the database.", LogLevel.Debug);

                // A stored user name selects explicit credentials. An empty one means the process
                // identity, such as the application pool account, performs the bind.
                if (domain.UserName != string.Empty)
                {
                    Logging.AddNew(LogType.User, "Using registered domain credentials. Username: " + domain.UserName, LogLevel.Debug);
                    try
                    {
                        Logging.AddNew(LogType.User, "Obtaining PrincipalContext object in domain '" + domain.Name + "' using credentials for account " + domain.UserName, LogLevel.Debug);
                        // The stored password is decrypted with DPAPI at machine scope, using the
                        // customer key as entropy. If decryption fails, Decrypt yields an empty
                        // string, and the bind is attempted with that.
                        pc = new PrincipalContext(ContextType.Domain, domain.Name, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                        Logging.AddNew(LogType.User, "PrincipalContext object obtained. Validating credentails against server '" + pc.ConnectedServer + "'.", LogLevel.Debug);
                        // The validation result is only logged; the context is returned whether it
                        // is true or false.
                        bool validCred = pc.ValidateCredentials(domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd), ContextOptions.Negotiate);
                        Logging.AddNew(LogType.User, "Validation request returned " + validCred.ToString(), LogLevel.Debug);
                    }
                    catch(Exception ex)
                    {
                        Logging.AddNew(LogType.User, "Unable to create PrincipalCentext. " + ex.Message, LogLevel.Error);
                        // This rethrown error is caught by the outer handler, logged a second time
                        // and turned into a null return.
                        throw;
                    }
                }
                else
                {
                    Logging.AddNew(LogType.User, "Registered domain has no credentials set, using Application Pool identity.", LogLevel.Debug);
                    // Without stored credentials, the context binds to the registered domain name
                    // under the identity the process runs as.
                    pc = new PrincipalContext(ContextType.Domain, domain.Name);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.User, "Unable to get AD PrincipalContext handle. " + ex.Message, LogLevel.Error);
            }

            return pc;
        }
    }
    
}
