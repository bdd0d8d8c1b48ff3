/*
 * Holds one Device row in memory and writes it back to the database. Fields start at 0, false, an
 * empty string or DateTime.MinValue, and Device.GetAll fills them from a query. The ID is fixed by
 * the constructor and has no setter. Save, Delete and SetCMPresentState each build one SQL
 * statement on the bracketed table name, keyed by ID or by ResourceID, and Save and Delete also
 * add a log entry. The Field enum supplies every column name through ToString, so each member's
 * name has to match a column.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
namespace GarneRel.Core.DAL
{
    public class DeviceItem
    {
        #region Private Variables
        /// <summary>
        /// A separate static helper built from the same connection string as the one in Device.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Public so that Device reads the same table. Every statement here wraps the name in
        /// brackets.
        /// </summary>
        public static readonly string TableName = "Device";
        /// <summary>
        /// Set only by the constructor. Save and Delete use it to select the row.
        /// </summary>
        private int _Id = 0;
        private string _Name = string.Empty;
        private long _Number = 0;
        private string _Domain = string.Empty;
        /// <summary>
        /// InConfigMgr and InMDT are set on read from ResourceID and MdtID. Save never writes them.
        /// </summary>
        private bool _InConfigMgr = false;
        private bool _InMDT = false;
        private string _ResourceID = string.Empty;
        private string _MACAddress = string.Empty;
        private string _OperatingSystem = string.Empty;
        private string _UserName = string.Empty;
        private int _ClientType = 0;
        private string _CMUniqueIdentifier = string.Empty;
        /// <summary>
        /// DateTime.MinValue marks an unset date, which Save writes as 1 January 2001.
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
        /// <summary>
        /// Read as a long by GetAll and written back as is by Save.
        /// </summary>
        private long _RowVersion = 0;
        private string _MDTOU = string.Empty;
        private string _MDTMacaddress = string.Empty;
        private string _MDTSMBIOSGUID = string.Empty;
        private bool _Active = false;
        private string _PrimaryUser = string.Empty;
        private string _State = string.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// Read-only. The value comes from the constructor.
        /// </summary>
        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public long Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        public bool InConfigMgr
        {
            get { return _InConfigMgr; }
            set { _InConfigMgr = value; }
        }

        /// <summary>
        /// GetAll sets this whenever MdtID parses, even when it parses to 0, so InMDT can be true
        /// while MdtID is 0.
        /// </summary>
        public bool InMDT
        {
            get { return _InMDT; }
            set { _InMDT = value; }
        }

        public string Domain
        {
            get { return _Domain; }
            set {_Domain = value; }
        }

        public string ResourceID
        {
            get { return _ResourceID; }
            set {_ResourceID = value; }
        }

        public string MACAddress
        {
            get { return _MACAddress; }
            set { _MACAddress = value; }
        }

        public string OperatingSystem
        {
            get { return _OperatingSystem; }
            set { _OperatingSystem = value; }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public int ClientType
        {
            get { return _ClientType; }
            set { _ClientType = value; }
        }

        public string CMUniqueIdentifier
        {
            get { return _CMUniqueIdentifier; }
            set { _CMUniqueIdentifier = value; }
        }

        public DateTime CMCreationDate
        {
            get { return _CMCreationDate; }
            set { _CMCreationDate = value; }
        }

        public string SMBIOSGUID
        {
            get { return _SMBIOSGUID; }
            set { _SMBIOSGUID = value; }
        }

        public int CMDecommissioned
        {
            get { return _CMDecommissioned; }
            set { _CMDecommissioned = value; }
        }

        public DateTime LastLogonTime
        {
            get { return _LastLogonTime; }
            set { _LastLogonTime = value; }
        }

        public bool IsVirtualMachine
        {
            get { return _IsVirtualMachine; }
            set { _IsVirtualMachine = value; }
        }

        public string VirtualMachineHostName
        {
            get { return _VirtualMachineHostName; }
            set { _VirtualMachineHostName = value; }
        }

        public string WTGUniqueKey
        {
            get { return _WTGUniqueKey; }
            set { _WTGUniqueKey = value; }
        }

        public int MdtID
        {
            get { return _MdtID; }
            set { _MdtID = value; }
        }

        public bool CMPresent
        {
            get { return _CMPresent; }
            set { _CMPresent = value; }
        }

        public bool Obsolete
        {
            get { return _Obsolete; }
            set { _Obsolete = value; }
        }

        public string SiteCode
        {
            get { return _SiteCode; }
            set { _SiteCode = value; }
        }

        public long RowVersion
        {
            get { return _RowVersion; }
            set { _RowVersion = value; }
        }

        public string MDTOU
        {
            get { return _MDTOU; }
            set { _MDTOU = value; }
        }

        public string MDTMacaddress
        {
            get { return _MDTMacaddress; }
            set { _MDTMacaddress = value; }
        }

        public string MDTSMBIOSGUID
        {
            get { return _MDTSMBIOSGUID; }
            set { _MDTSMBIOSGUID = value; }
        }

        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        public string PrimaryUser
        {
            get { return _PrimaryUser; }
            set { _PrimaryUser = value; }
        }

        public string State
        {
            get { return _State; }
            set { _State = value; }
        }
        #endregion

        #region Field enum

        /// <summary>
        /// Each member's name is also a column name through ToString. Values run 0, 1, 2 and so on
        /// in declaration order, not as powers of two. Combining members with | therefore gives
        /// another member: Name | Number is 1 | 2 = 3, which is Domain. The code here only ever
        /// uses single members.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Name,
            Number,
            Domain,
            InConfigMgr,
            InMDT,
            ResourceID,
            MACAddress,
            OperatingSystem,
            UserName,
            ClientType,
            CMUniqueIdentifier,
            CMCreationDate,
            SMBIOSGUID,
            CMDecommissioned,
            LastLogonTime,
            IsVirtualMachine,
            VirtualMachineHostName,
            WTGUniqueKey,
            MdtID,
            CMPresent,
            Obsolete,
            SiteCode,
            RowVersion,
            /// <summary>
            /// The column name follows this spelling, MDTMacAddress, not the property's spelling,
            /// MDTMacaddress.
            /// </summary>
            MDTMacAddress,
            MDTOU,
            MDTSMBIOSGUID,
            Active,
            PrimaryUser,
            State
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the ID and reads nothing from the database, so the other fields keep their
        /// defaults until they are set.
        /// </summary>
        public DeviceItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Writes every stored column of this item to the row with its Id, then logs the update.
        /// ID, InConfigMgr and InMDT are not written.
        /// </summary>
        public void Save()
        {
            // An empty name throws ArgumentException before any query runs.
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            var i = Device.GetItemID(this.Name);
            // A nonzero ID other than this one means another row already has the name, so the
            // update is refused. A result of 0 (no match, or several matches) lets the update
            // through.
            if(i != _Id && i != 0) throw new System.Data.DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, Name));

            var s = new UpdateQueryBuilder();
            s.Table = String.Format("[{0}]", TableName);
            s.SetField(DeviceItem.Field.Name.ToString(), Name);
            s.SetField(DeviceItem.Field.Domain.ToString(), Domain);
            s.SetField(DeviceItem.Field.MdtID.ToString(), MdtID);
            s.SetField(DeviceItem.Field.Number.ToString(), Number);
            s.SetField(DeviceItem.Field.Obsolete.ToString(), Obsolete);
            s.SetField(DeviceItem.Field.ResourceID.ToString(), ResourceID);
            s.SetField(DeviceItem.Field.MACAddress.ToString(), MACAddress);
            s.SetField(DeviceItem.Field.OperatingSystem.ToString(), OperatingSystem);
            s.SetField(DeviceItem.Field.UserName.ToString(), UserName);
            s.SetField(DeviceItem.Field.ClientType.ToString(), ClientType);
            s.SetField(DeviceItem.Field.CMUniqueIdentifier.ToString(), CMUniqueIdentifier);
            s.SetField(DeviceItem.Field.SMBIOSGUID.ToString(), SMBIOSGUID);
            s.SetField(DeviceItem.Field.CMPresent.ToString(), CMPresent);
            s.SetField(DeviceItem.Field.CMDecommissioned.ToString(), CMDecommissioned);
            s.SetField(DeviceItem.Field.IsVirtualMachine.ToString(), IsVirtualMachine);
            s.SetField(DeviceItem.Field.VirtualMachineHostName.ToString(), VirtualMachineHostName);
            s.SetField(DeviceItem.Field.WTGUniqueKey.ToString(), WTGUniqueKey);
            s.SetField(DeviceItem.Field.SiteCode.ToString(), SiteCode);
            s.SetField(DeviceItem.Field.RowVersion.ToString(), RowVersion);
            s.SetField(DeviceItem.Field.MDTMacAddress.ToString(), MDTMacaddress);
            s.SetField(DeviceItem.Field.MDTOU.ToString(), MDTOU);
            s.SetField(DeviceItem.Field.MDTSMBIOSGUID.ToString(), MDTSMBIOSGUID);
            s.SetField(DeviceItem.Field.Active.ToString(), Active);
            s.SetField(DeviceItem.Field.PrimaryUser.ToString(), PrimaryUser);
            s.SetField(DeviceItem.Field.State.ToString(), State);
            
            // A date equal to DateTime.MinValue is written as MinValue.AddYears(2000), which is 1
            // January 2001. Later dates pass through unchanged.
            s.SetField(DeviceItem.Field.CMCreationDate.ToString(), CMCreationDate > DateTime.MinValue ? CMCreationDate : CMCreationDate.AddYears(2000));
            s.SetField(DeviceItem.Field.LastLogonTime.ToString(), LastLogonTime > DateTime.MinValue ? LastLogonTime : LastLogonTime.AddYears(2000));
            // Only the row with this Id is updated. If no row has it, the statement changes
            // nothing.
            s.AddWhere(new WhereClause(DeviceItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(s.BuildQuery());

            // The log entry is written after the update statement, under LogType.Computer.
            Logging.AddNew(LogType.Computer, String.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        /// <summary>
        /// Sets CMPresent on every row whose ResourceID equals the given text. It loads no items
        /// and writes no log, and it may change zero, one or several rows.
        /// </summary>
        public static void SetCMPresentState(bool present, string resourceID)
        {
            var s = new UpdateQueryBuilder();
            s.Table = String.Format("[{0}]", TableName);
            s.SetField(DeviceItem.Field.CMPresent.ToString(), present);
            s.AddWhere(new WhereClause(DeviceItem.Field.ResourceID.ToString(), Comparison.Equals, resourceID));
            SqlHelper.ExecuteNonQuery(s.BuildQuery());
        }

        /// <summary>
        /// Deletes the row with this Id and logs under LogType.System, unlike Save, which logs
        /// under LogType.Computer. The object keeps its values after the row is gone.
        /// </summary>
        public void Delete()
        {
            var s = new DeleteQueryBuilder();
            s.Table = String.Format("[{0}]", TableName);
            s.AddWhere(new WhereClause(DeviceItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(s.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
        #endregion
    }
}
