using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace GarneRel.Core
{
    public class UserContext
    {
        #region dll imports
        /// <summary>
        /// The enumeration defining the logon type
        /// </summary>
        public enum LogonType
        {
            /// <summary>
            /// These values are passed to LogonUser as int, so each must equal the matching Win32
            /// LOGON32 constant.
            /// </summary>
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        /// <summary>
        /// The enumeration defining the logon provider
        /// </summary>
        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT = 0,
            LOGON32_PROVIDER_WINNT35 = 1,
            LOGON32_PROVIDER_WINNT40 = 2,
            LOGON32_PROVIDER_WINNT50 = 3
        }

        /// <summary>
        /// logon method (function call) 
        /// which return Boolean value
        /// meaning if user can be logon with passed credentials (domain, user name, credentials) 
        /// or logon failed.
        /// Note: the user can be a local machine user or a domain user
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool LogonUser(string lpszUserName, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// close the handle
        /// method calls API function which close the logged on handle
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);
        #endregion

        private WindowsImpersonationContext windowsImpersonationContext;
        private WindowsIdentity windowsIdentity;
        private WindowsIdentity impersonateUser;

        /// <summary>
        /// returns current WindowsIdentity of caller
        /// </summary>
        public WindowsIdentity UserIdentity
        {
            // This stays null until a constructor that takes credentials has logged on.
            get { return impersonateUser; }
        }

        private string _domain = "";
        private string _userName = "";
        private string _password = "";

        public UserContext()
        {
        }
        public UserContext(string username, string password)
        {
            int index = username.IndexOf(@"\");

            // Only a backslash after at least one character splits off a domain: "dom\bob" gives
            // domain "dom" and user "bob", while "\bob" is kept whole as the user name with an
            // empty domain. A null username throws before this point.
            if(index > 0)
            {
                _domain = username.Substring(0, index);
                _userName = username.Substring(index+1);
            }
            else
            {
                _domain = "";
                _userName = username;
            }
            
            _password = password;
            // The logon happens at construction and a failure throws, so no instance exists with
            // bad credentials. The thread is not switched until Impersonate is called.
            this.ImpersonateUser(this._domain, this._userName, this._password);
        }

        public UserContext(string domain, string username, string password)
        {
            _domain = domain;
            _userName = username;
            _password = password;
            this.ImpersonateUser(this._domain, this._userName, this._password);
        }

        /// <summary>
        /// Impersonate method for change security context on current execution thread
        /// Note: Impersonate work on current WindowsIdentity and work only on current execution thread
        /// </summary>
        public void Impersonate()
        {
            try
            {
                // After the parameterless constructor impersonateUser is null, so this call fails
                // and surfaces as "Impersonation failed!".
                windowsIdentity = impersonateUser;
                // create new Windows Impersonation context where is new user reference
                windowsImpersonationContext = windowsIdentity.Impersonate();
            }
            catch
            {
                throw new Exception("Impersonation failed!");
            }
        }

        /// <summary>
        /// Undo method for cancel temporary identity
        /// </summary>
        public void Undo()
        {
            // Calling Undo before Impersonate finds no context and surfaces as "Cancel
            // impersonation failed!".
            try
            {
                // Undo work only in Windows identity where I obtain new WindowsImpersonationContext object
                windowsImpersonationContext.Undo();
            }
            catch
            {
                throw new Exception("Cancel impersonation failed!");
            }
        }

        /// <summary>
        /// Method for impersonate user with user name , password and domain
        /// <param name="username">user name for impersonation</param>
        /// <param name="password">password for specified user</param>
        /// <param name="domain">users domains</param>
        /// </summary>
        private void ImpersonateUser(string domain, string username, string password)
        {
            // logged user
            IntPtr ptrLogonToken = new IntPtr(0);

            try
            {
                // logged 
                bool isLoggedIn = LogonUser(username, domain, password, (int)LogonType.LOGON32_LOGON_NETWORK,
                                            (int)LogonProvider.LOGON32_PROVIDER_DEFAULT, ref ptrLogonToken);
                // Every false return from LogonUser is reported as a credential error, whatever
                // the real cause.
                if (!isLoggedIn)
                {
                    throw new Exception("Incorrect username or password!");
                }

                // logon was OK so you can Impersonate current thread
                // create new identity using the token
                impersonateUser = new WindowsIdentity(ptrLogonToken);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                // The identity built from the token keeps its own handle, so the logon token is
                // closed here whether the logon succeeded or failed.
                if (ptrLogonToken != IntPtr.Zero)
                    CloseHandle(ptrLogonToken);
            }
        }
    }
}
