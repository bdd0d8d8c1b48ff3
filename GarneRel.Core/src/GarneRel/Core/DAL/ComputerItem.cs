/*
 * Maps one row of the Computer table to an object and writes it back. An instance is built from an
 * existing row ID, and callers fill in or edit its properties. Save first checks through
 * Computer.GetItemID that no other row has the same name, then rewrites every mapped column of
 * that row with an UPDATE keyed on the ID. Nothing here inserts a row, so the row must already
 * exist. Delete removes the department links before the row itself, and SetCMPresentState changes
 * one flag by resource ID without loading an object.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data;
using GarneRel.Core.Utilities;

namespace GarneRel.Core.DAL
{
    [Serializable]
    public class ComputerItem : Interfaces.IDbObject
    {
        /// <summary>
        /// One helper shared by all instances, built from the connection string when the class is
        /// first used; every statement of this class runs through it.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Holds only the bare name; each statement wraps it in square brackets as [Computer].
        /// </summary>
        public static readonly string TableName = "Computer";

        /// <summary>
        /// Each member's name, taken through ToString, is used as a database column name, so
        /// renaming a member changes the column that Save and Delete address. Only the names are
        /// used here, not the numeric values.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID, Name, Number, Domain, InConfigMgr, InMDT, ResourceID, MACAddress, OperatingSystem, UserName, ClientType, CMUniqueIdentifier, CMCreationDate, SMBIOSGUID, CMDecommissioned, LastLogonTime, IsVirtualMachine, VirtualMachineHostName, WTGUniqueKey, MdtID, CMPresent, Obsolete, SiteCode, RowVersion, MDTMacAddress, MDTOU, MDTSMBIOSGUID, Active, PrimaryUser, State, Client, ClientHealthy, LastDiscoveryUpdate, LastPolicyUpdate, DistinguishedName
        }

        /// <summary>
        /// This field is assigned only in the constructor and has no setter, so it keeps naming the
        /// row that Save and Delete target.
        /// </summary>
        private int _Id = 0;
        private string _Name = string.Empty;
        private long _Number = 0;
        private string _Domain = string.Empty;
        private bool _InConfigMgr = false;
        private bool _InMDT = false;
        private string _ResourceID = string.Empty;
        private string _MACAddress = string.Empty;
        private string _OperatingSystem = string.Empty;
        private string _UserName = string.Empty;
        private int _ClientType = 0;
        private string _CMUniqueIdentifier = string.Empty;
        /// <summary>
        /// DateTime.MinValue marks a date that was never set; Save writes 1 January 2000 in its
        /// place.
        /// </summary>
        private DateTime _CMCreationDate = DateTime.MinValue;
        private string _SMBIOSGUID = string.Empty;
        private int _CMDecommissioned = 0;
        private DateTime _LastLogonTime = DateTime.MinValue;
        private bool _IsVirtualMachine = false;
        private string _VirtualMachineHostName = string.Empty;
        private string _WTGUniqueKey = string.Empty;
        private int _MdtID = 0;
        private bool _Obsolete = false;
        private bool _CMPresent = false;
        private string _SiteCode = string.Empty;
        private long _RowVersion = 0;
        private string _MDTOU = string.Empty; 
        /// <summary>
        /// The property spells this MDTMacaddress, but Save writes it to the column named by
        /// Field.MDTMacAddress.
        /// </summary>
        private string _MDTMacaddress = string.Empty;
        private string _MDTSMBIOSGUID = string.Empty;
        bool _Active = false;
        string _PrimaryUser = string.Empty;
        string _State = string.Empty;
        bool _Client = false;

        string _DistinguishedName = string.Empty;

        public int Id { get { return _Id; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public long Number { get { return _Number; } set { _Number = value; } }
        public bool InConfigMgr { get { return _InConfigMgr; } set { _InConfigMgr = value; } }
        public bool InMDT { get { return _InMDT; } set { _InMDT = value; } }
        public string Domain { get { return _Domain; } set { _Domain = value; } }
        public string ResourceID { get { return _ResourceID; } set { _ResourceID = value; } }
        public string MACAddress { get { return _MACAddress; } set { _MACAddress = value; } }
        public string OperatingSystem { get { return _OperatingSystem; } set { _OperatingSystem = value; } }
        public string UserName { get { return _UserName; } set { _UserName = value; } }
        public int ClientType { get { return _ClientType; } set { _ClientType = value; } }
        public string CMUniqueIdentifier { get { return _CMUniqueIdentifier; } set { _CMUniqueIdentifier = value; } }
        public DateTime CMCreationDate { get { return _CMCreationDate; } set { _CMCreationDate = value; } }
        public string SMBIOSGUID { get { return _SMBIOSGUID; } set { _SMBIOSGUID = value; } }
        public int CMDecommissioned { get { return _CMDecommissioned; } set { _CMDecommissioned = value; } }
        public DateTime LastLogonTime { get { return _LastLogonTime; } set { _LastLogonTime = value; } }
        public bool IsVirtualMachine { get { return _IsVirtualMachine; } set { _IsVirtualMachine = value; } }
        public string VirtualMachineHostName { get { return _VirtualMachineHostName; } set { _VirtualMachineHostName = value; } }
        public string WTGUniqueKey { get { return _WTGUniqueKey; } set { _WTGUniqueKey = value; } }
        public int MdtID { get { return _MdtID; } set { _MdtID = value; } }
        public bool CMPresent { get { return _CMPresent; } set { _CMPresent = value; } }
        public bool Obsolete { get { return _Obsolete; } set { _Obsolete = value; } }
        public string SiteCode { get { return _SiteCode; } set { _SiteCode = value; } }
        public long RowVersion { get { return _RowVersion; } set { _RowVersion = value; } }
        public string MDTOU { get { return _MDTOU; } set { _MDTOU = value; } }
        public string MDTMacaddress { get { return _MDTMacaddress; } set { _MDTMacaddress = value; } }
        public string MDTSMBIOSGUID { get { return _MDTSMBIOSGUID; } set { _MDTSMBIOSGUID = value; } }
        public bool Active { get { return _Active; } set { _Active = value; } }
        public string PrimaryUser { get { return _PrimaryUser; } set { _PrimaryUser = value; } }
        public string State { get { return _State; } set { _State = value; } }
        public bool Client { get { return _Client; } set { _Client = value; } }
        public string DistinguishedName { get { return _DistinguishedName; } set { _DistinguishedName = value; } }
        /// <summary>
        /// Nullable, so an unknown health state reaches the query builder as null rather than as
        /// false.
        /// </summary>
        public bool? ClientHealthy { get; set; }
        /// <summary>
        /// These auto-properties start at default(DateTime), which equals DateTime.MinValue, so
        /// Save writes them as 1 January 2000 until they are set.
        /// </summary>
        public DateTime LastPolicyUpdate { get; set; }
        public DateTime LastDiscoveryUpdate { get; set; }

        #region Ctor
        /// <summary>
        /// Only records the row ID and reads nothing, so every other property keeps its default
        /// until a caller fills it.
        /// </summary>
        public ComputerItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region DAL
        /// <summary>
        /// Overwrites every column set below for the row with this ID, including properties left at
        /// their defaults. Example: new ComputerItem(5) given only a Name would, once saved, set
        /// Domain in row 5 to an empty string.
        /// </summary>
        public void Save()
        {
            // Only the empty string is rejected; a null Name is not caught by this test.
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");

            // A result of 0 is taken to mean no row has this name. Example: saving ID 5 under a
            // name held by ID 9 gives 9 != 5 and 9 != 0, so DuplicateNameException is raised
            // before anything is written.
            int idToCompare = Computer.GetItemID(this.Name);
            if (idToCompare != this._Id && idToCompare != 0) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            UpdateQueryBuilder sql = new UpdateQueryBuilder();
            sql.Table = string.Format("[{0}]", TableName);

            sql.SetField(Field.Name.ToString(), Name);
            sql.SetField(Field.Domain.ToString(), this.Domain);
            sql.SetField(Field.InConfigMgr.ToString(), this.InConfigMgr);
            sql.SetField(Field.InMDT.ToString(), this.InMDT);
            sql.SetField(Field.MdtID.ToString(), this.MdtID);
            sql.SetField(Field.Number.ToString(), this.Number);
            sql.SetField(Field.Obsolete.ToString(), this.Obsolete);
            sql.SetField(Field.ResourceID.ToString(), this.ResourceID);
            sql.SetField(Field.MACAddress.ToString(), this.MACAddress);
            sql.SetField(Field.OperatingSystem.ToString(), this.OperatingSystem);
            sql.SetField(Field.UserName.ToString(), this.UserName);
            sql.SetField(Field.ClientType.ToString(), this.ClientType);
            sql.SetField(Field.CMUniqueIdentifier.ToString(), this.CMUniqueIdentifier);
            sql.SetField(Field.SMBIOSGUID.ToString(), this.SMBIOSGUID);
            sql.SetField(Field.CMPresent.ToString(), this.CMPresent);
            sql.SetField(Field.CMDecommissioned.ToString(), this.CMDecommissioned);
            sql.SetField(Field.IsVirtualMachine.ToString(), this.IsVirtualMachine);
            sql.SetField(Field.VirtualMachineHostName.ToString(), this.VirtualMachineHostName);
            sql.SetField(Field.WTGUniqueKey.ToString(), this.WTGUniqueKey);
            sql.SetField(Field.SiteCode.ToString(), this.SiteCode);
            sql.SetField(Field.RowVersion.ToString(), this.RowVersion);
            sql.SetField(Field.MDTMacAddress.ToString(), this.MDTMacaddress);
            sql.SetField(Field.MDTOU.ToString(), this.MDTOU);
            sql.SetField(Field.MDTSMBIOSGUID.ToString(), this.MDTSMBIOSGUID);
            sql.SetField(Field.Active.ToString(), this.Active);
            sql.SetField(Field.PrimaryUser.ToString(), this.PrimaryUser);
            sql.SetField(Field.State.ToString(), this.State);
            // A date still at DateTime.MinValue is swapped for 1 January 2000 before conversion;
            // LastLogonTime, LastPolicyUpdate and LastDiscoveryUpdate below follow the same rule.
            sql.SetField(Field.CMCreationDate.ToString(), this.CMCreationDate > DateTime.MinValue ? DateTimeConverter.DatetimeValueToDatabaseString(this.CMCreationDate, false) : DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            sql.SetField(Field.LastLogonTime.ToString(), this.LastLogonTime > DateTime.MinValue ? DateTimeConverter.DatetimeValueToDatabaseString(this.LastLogonTime, false) : DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            sql.SetField(Field.Client.ToString(), this.Client);
            sql.SetField(Field.ClientHealthy.ToString(), this.ClientHealthy);
            sql.SetField(Field.LastPolicyUpdate.ToString(), this.LastPolicyUpdate > DateTime.MinValue ? DateTimeConverter.DatetimeValueToDatabaseString(this.LastPolicyUpdate, false) : DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            sql.SetField(Field.LastDiscoveryUpdate.ToString(), this.LastDiscoveryUpdate > DateTime.MinValue ? DateTimeConverter.DatetimeValueToDatabaseString(this.LastDiscoveryUpdate, false) : DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            sql.SetField(Field.DistinguishedName.ToString(), this.DistinguishedName);

            // The WHERE on ID limits the update to this object's row. If no row has that ID,
            // nothing changes; the affected count is not checked, so the log entry is written
            // anyway.
            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            ComputerItem.SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.Computer, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        /// <summary>
        /// Sets only the CMPresent column and matches on ResourceID rather than ID. It therefore
        /// changes every row with that resource ID, or none if there is no match, and no object or
        /// name check is involved.
        /// </summary>
        public static void SetCMPresentState(bool present, string resourceID)
        {
            UpdateQueryBuilder sql = new UpdateQueryBuilder();
            sql.Table = string.Format("[{0}]", TableName);

            sql.SetField(Field.CMPresent.ToString(), present);
            sql.AddWhere(new WhereClause(Field.ResourceID.ToString(), Comparison.Equals, resourceID));

            ComputerItem.SqlHelper.ExecuteNonQuery(sql.BuildQuery());
        }

        /// <summary>
        /// The link rows for this ID are removed first, so no link is left referring to the
        /// computer being deleted; the Computer row is deleted after.
        /// </summary>
        public void Delete()
        {
            ComputerToDepartment.ClearComputerLinks(this.Id);

            DeleteQueryBuilder sql = new DeleteQueryBuilder();
            sql.Table = string.Format("[{0}]", TableName);

            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

           ComputerItem.SqlHelper.ExecuteNonQuery(sql.BuildQuery());
           // This entry is logged under LogType.System, while Save logs under LogType.Computer.
           Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, this.Id.ToString(), Name));
        }
        #endregion
    }
}
