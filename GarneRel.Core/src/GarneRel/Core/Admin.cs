/*
 * Builds the list of Configuration Manager administrator entries from a query's DataTable and
 * marks which entries one principal belongs to. GetAll turns each row into an AdminItem and
 * decides membership. GetAllAdminIDs calls GetAll and keeps the IDs of the matching entries.
 * Column names come from the names of the AdminItem.Field values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using System.Linq;

namespace GarneRel.Core
{
    public class Admin
    {
        /// <summary>
        /// Returns a read-only wrapper over a new list. A non-numeric AdminID, or an IsGroup value
        /// other than "True" or "False" in any case, makes Parse throw.
        /// </summary>
        public static IList<AdminItem> GetAll(IPrincipal userPrincipal)
        {
            List<AdminItem> admins = new List<AdminItem>();

            DataTable dt = ConfigMgr.Query.GetConfigMgrAdmins();
            foreach (DataRow row in dt.Rows)
            {
                AdminItem a = new AdminItem(userPrincipal.Identity);

                a.AdminID = Int32.Parse(row[AdminItem.Field.AdminID.ToString()].ToString());
                a.AdminSID = row[AdminItem.Field.AdminSID.ToString()].ToString();
                a.LogonName = row[AdminItem.Field.LogonName.ToString()].ToString();
                a.IsGroup = Boolean.Parse(row[AdminItem.Field.IsGroup.ToString()].ToString());
                a.User = userPrincipal.Identity;

                if (a.IsGroup)
                {
                    bool isAdmin = userPrincipal.IsInRole(a.LogonName);
                    a.IsMember = isAdmin;
                }
                else
                {
                    a.IsMember = a.LogonName.ToLower() == a.User.Name.ToLower();
                }

                admins.Add(a);
            }
            dt.Dispose();

            return admins.AsReadOnly();
        }

        /// <summary>
        /// First collects the IDs of entries that GetAll marked as members. It then adds the IDs of
        /// entries whose LogonName equals customAccount ignoring case. An entry matching both is
        /// added twice, and a null or empty customAccount skips the second pass.
        /// </summary>
        public static IList<Int32> GetAllAdminIDs(IPrincipal userPrincipal, string customAccount)
        {
            IList<AdminItem> admins = GetAll(userPrincipal);
            List<Int32> adminIDs = new List<Int32>();

            foreach (AdminItem admin in admins.Where(x => x.IsMember == true))
            {
                adminIDs.Add(admin.AdminID);   
            }

            if (!String.IsNullOrEmpty(customAccount))
            {
                foreach (AdminItem admin in admins.Where(x => x.LogonName.ToLower() == customAccount.ToLower()))
                {
                    adminIDs.Add(admin.AdminID);
                }
            }

            return adminIDs.AsReadOnly();
        }
    }

    public class AdminItem
    {
        /// <summary>
        /// GetAll uses each value's ToString() as a DataTable column name, so renaming a value
        /// changes which column is read.
        /// </summary>
        public enum Field
        {
            AdminID, LogonName, AdminSID, IsGroup, IsMember, User
        }

        private int _AdminID = 0;
        private string _LogonName = "";
        private string _AdminSID = "";
        private bool _IsGroup = false;
        private bool _IsMember = false;
        private IIdentity _User;

        #region Properties
        public int AdminID { get { return _AdminID; } set { _AdminID = value; } }
        public string LogonName { get { return _LogonName; } set { _LogonName = value; } }
        public string AdminSID { get { return _AdminSID; } set { _AdminSID = value; } }
        public bool IsGroup { get { return _IsGroup; } set { _IsGroup = value; } }
        public bool IsMember { get { return _IsMember; } set { _IsMember = value; } }
        public IIdentity User { get{ return _User; } set { _User = value;} }
        #endregion

        #region Constructor
        public AdminItem(IIdentity userIdentity)
        {
            _User = userIdentity;
        }
        #endregion
    }
}
