/*
 * Holds one computer's record as a plain data object with no behaviour. Identity values are fixed
 * by the constructor and exposed read-only. Deployment settings such as organizational unit, site
 * code, collection, MDT roles and flags can be changed afterwards through setters.
 */
namespace GarneRel.Core.DataObjects
{
    using System.Management;
    using System.DirectoryServices;
    using System.Data;

    public class ComputerItem
    {
        /// <summary>
        /// These six properties have no setter, so after construction they only reflect what the
        /// constructor was given. A null argument stays null rather than falling back to the
        /// empty-string default.
        /// </summary>
        public int Id { get { return _id; } }
        public string ComputerName { get { return _computerName; } }
        public string MacAddress { get { return _macAddress; } }
        public string AssetTag { get { return _assetTag; } }
        public string Uuid { get { return _uuid; } }
        public string SerialNumber { get { return _serialNumber; } }
        /// <summary>
        /// Apart from PrimaryUser, settable values are not passed to the constructor. A new item
        /// starts with empty strings, false flags and a null roles table until a caller assigns
        /// them.
        /// </summary>
        public string OrganizationalUnit { get { return _organizationalUnit; } set { _organizationalUnit = value; } }
        public string SiteCode { get { return _siteCode; } set { _siteCode = value; } }
        public string CollectionID { get { return _collectionID; } set { _collectionID = value; } }
        /// <summary>
        /// Returns null when nothing has been assigned, so callers must check before reading rows.
        /// </summary>
        public DataTable MdtRoles { get { return _mdtRoles; } set { _mdtRoles = value; } }
        public bool Usmt { get { return _usmt; } set { _usmt = value; } }
        public bool AllowInstall { get { return _allowInstall; } set { _allowInstall = value; } }
        public string PrimaryUser { get { return _primaryUser; } set { _primaryUser = value; } }

        private int _id = 0;
        private string _computerName = "";
        private string _macAddress = "";
        private string _assetTag = "";
        private string _uuid = "";
        private string _serialNumber = "";
        private string _organizationalUnit = "";
        private string _siteCode = "";
        private string _collectionID = "";
        private DataTable _mdtRoles = null;
        private bool _usmt = false;
        private bool _allowInstall = false;
        private string _primaryUser = "";

        /// <summary>
        /// Computer object.
        /// </summary>
        /// <param name="id">ID of database record</param>
        /// <param name="computerName">Name of computer</param>
        /// <param name="macAddress">MAC address of computer (lower case format '112233445566')</param>
        /// <param name="assetTag">Asset tag of computer</param>
        /// <param name="uuid">UUID of computer</param>
        /// <param name="serialNumber">Serial number of computer</param>
        /// <param name="primaryUser">Primary user of computer</param>
        public ComputerItem(int id, string computerName, string macAddress, string assetTag, string uuid, string serialNumber, string primaryUser)
        {
            _id = id;
            _computerName = computerName;
            _macAddress = macAddress;
            _assetTag = assetTag;
            _uuid = uuid;
            _serialNumber = serialNumber;

            // Primary user is the only settable value the constructor fills in; its setter can
            // still replace it later.
            _primaryUser = primaryUser;
        }
    }
}
