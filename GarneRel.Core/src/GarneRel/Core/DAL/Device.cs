/*
 * Reads rows of the Device table into DeviceItem objects and inserts new rows. Every read goes
 * through GetAll(SelectQueryBuilder). The other lookups only add a where or order-by clause to a
 * builder and hand it on. The single-item lookups keep a result only when exactly one row comes
 * back. Column names come from the names of DeviceItem.Field members, and the table name comes
 * from DeviceItem.TableName. AddNew checks that the name is unused, inserts the row, logs it, then
 * reads the row back so the returned item carries its database ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
namespace GarneRel.Core.DAL
{
    public class Device
    {
        /// <summary>
        /// Shared by every method of the class and created once from GlobalSettings.DBConnString
        /// when the class is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Taken from DeviceItem so that reads here and updates and deletes there target the same
        /// table.
        /// </summary>
        private static string TableName = DeviceItem.TableName;
        private static Telerik.Web.UI.RadGrid testGrid;
        #region Get single item
        /// <summary>
        /// Runs the built query and turns each row into a DeviceItem. A null builder selects the
        /// whole table. Most columns go through TryParse or an empty check, so a null or unparsable
        /// value becomes 0, false, an empty string or DateTime.MinValue instead of throwing. The
        /// result is empty when no row matches.
        /// </summary>
        public static IList<DeviceItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // The table name is wrapped in brackets so it is quoted as an identifier in the SQL.
            selectStatement.SelectFromTable("[" + TableName + "]");
            var returnList = new List<DeviceItem>();
            var sqltable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow sqlrow in sqltable.Rows)
            {
                // Only ID uses int.Parse. A null or non-numeric ID throws FormatException and
                // aborts the whole read.
                var id = int.Parse(sqlrow[DeviceItem.Field.ID.ToString()].ToString());
                var newitem = new DeviceItem(id);
                newitem.Name = sqlrow[DeviceItem.Field.Name.ToString()].ToString();

                long number = 0;
                // A null column gives empty text from ToString, so TryParse fails and Number stays
                // 0.
                long.TryParse(sqlrow[DeviceItem.Field.Number.ToString()].ToString(), out number);
                newitem.Number = number;

                var domain = string.Empty;
                // A null Domain reads as empty text, so the check leaves the empty string in
                // place. The same pattern repeats for the other text columns below.
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.Domain.ToString()].ToString()))
                    domain = sqlrow[DeviceItem.Field.Domain.ToString()].ToString();
                newitem.Domain = domain;
                
                var MDTId = 0;
                // InMDT is true exactly when MdtID parses as an integer. "0" gives InMDT true with
                // MdtID 0, while a null column gives InMDT false with MdtID 0, so MdtID alone
                // can't tell these two cases apart.
                if(int.TryParse(sqlrow[DeviceItem.Field.MdtID.ToString()].ToString(), out MDTId))
                    newitem.InMDT = true;

                newitem.MdtID = MDTId;

                var ResourceID = string.Empty;
                // Any non-empty ResourceID marks the device as in ConfigMgr. The value is kept as
                // text and is not parsed.
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.ResourceID.ToString()].ToString()))
                {
                    ResourceID = sqlrow[DeviceItem.Field.ResourceID.ToString()].ToString();
                    newitem.InConfigMgr = true;
                }
                newitem.ResourceID = ResourceID;

                var MACAddress = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.MACAddress.ToString()].ToString()))
                {
                    MACAddress = sqlrow[DeviceItem.Field.MACAddress.ToString()].ToString();
                }
                newitem.MACAddress = MACAddress;

                var OperatingSystem = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.OperatingSystem.ToString()].ToString()))
                {
                    OperatingSystem = sqlrow[DeviceItem.Field.OperatingSystem.ToString()].ToString();
                }
                newitem.OperatingSystem = OperatingSystem;

                var UserName = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.UserName.ToString()].ToString()))
                    UserName = sqlrow[DeviceItem.Field.UserName.ToString()].ToString();

                newitem.UserName = UserName;

                var ClientType = 0;
                int.TryParse(sqlrow[DeviceItem.Field.ClientType.ToString()].ToString(), out ClientType);
                newitem.ClientType = ClientType;

                var CMUniqueIdentifier = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.CMUniqueIdentifier.ToString()].ToString()))
                    CMUniqueIdentifier = sqlrow[DeviceItem.Field.CMUniqueIdentifier.ToString()].ToString();
                newitem.CMUniqueIdentifier = CMUniqueIdentifier;

                DateTime CMCreatedDate = DateTime.MinValue;
                // When the value is null or unparsable, TryParse leaves DateTime.MinValue. A row
                // written by AddNew or Save with an unset date holds 1 January 2001 and reads back
                // as that date, not MinValue.
                DateTime.TryParse(sqlrow[DeviceItem.Field.CMCreationDate.ToString()].ToString(), out CMCreatedDate);
                newitem.CMCreationDate = CMCreatedDate;
                        
                var SMBIOSGUID = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.SMBIOSGUID.ToString()].ToString()))
                    SMBIOSGUID = sqlrow[DeviceItem.Field.SMBIOSGUID.ToString()].ToString();
                newitem.SMBIOSGUID = SMBIOSGUID;

                var CMDecommissioned = 0;
                int.TryParse(sqlrow[DeviceItem.Field.CMDecommissioned.ToString()].ToString(), out CMDecommissioned);
                newitem.CMDecommissioned = CMDecommissioned;

                DateTime lastLogon = DateTime.MinValue;
                DateTime.TryParse(sqlrow[DeviceItem.Field.LastLogonTime.ToString()].ToString(), out lastLogon);
                newitem.LastLogonTime = lastLogon;

                //Virtual information to convert from SQL table.
                bool isVM = false;
                // bool.TryParse accepts only the text "True" or "False", ignoring case. Anything
                // else, such as "1", leaves false.
                bool.TryParse(sqlrow[DeviceItem.Field.IsVirtualMachine.ToString()].ToString(), out isVM);
                newitem.IsVirtualMachine = isVM;

                var vmHostName = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.VirtualMachineHostName.ToString()].ToString()))
                    vmHostName = sqlrow[DeviceItem.Field.VirtualMachineHostName.ToString()].ToString();
                newitem.VirtualMachineHostName = vmHostName;

                var WTGUniqueKey = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.WTGUniqueKey.ToString()].ToString()))
                    WTGUniqueKey = sqlrow[DeviceItem.Field.WTGUniqueKey.ToString()].ToString();
                newitem.WTGUniqueKey = WTGUniqueKey;

                var SiteCode = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.SiteCode.ToString()].ToString()))
                    SiteCode = sqlrow[DeviceItem.Field.SiteCode.ToString()].ToString();
                newitem.SiteCode = SiteCode;

                //Bool conversions

                bool Obsolete = false;
                bool.TryParse(sqlrow[DeviceItem.Field.Obsolete.ToString()].ToString(), out Obsolete);
                newitem.Obsolete = Obsolete;

                //Timestamps
                long RowVer = 0;
                // Read as a long, with 0 for unparsable text. Save writes the value back
                // unchanged.
                long.TryParse(sqlrow[DeviceItem.Field.RowVersion.ToString()].ToString(), out RowVer);
                newitem.RowVersion = RowVer;

                //MDT server info
                var MDTOU = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.MDTOU.ToString()].ToString()))
                    MDTOU = sqlrow[DeviceItem.Field.MDTOU.ToString()].ToString();
                newitem.MDTOU = MDTOU;

                var MDTmacad = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.MDTMacAddress.ToString()].ToString()))
                    MDTmacad = sqlrow[DeviceItem.Field.MDTMacAddress.ToString()].ToString();
                newitem.MDTMacaddress = MDTmacad;

                var smbGUID = string.Empty;
                if (!string.IsNullOrEmpty(sqlrow[DeviceItem.Field.MDTSMBIOSGUID.ToString()].ToString()))
                    smbGUID = sqlrow[DeviceItem.Field.MDTSMBIOSGUID.ToString()].ToString();
                newitem.MDTSMBIOSGUID = smbGUID;

                bool cmpresnt = false;
                bool.TryParse(sqlrow[DeviceItem.Field.CMPresent.ToString()].ToString(), out cmpresnt);
                newitem.CMPresent = cmpresnt;

                bool act = false;
                bool.TryParse(sqlrow[DeviceItem.Field.Active.ToString()].ToString(), out act);
                newitem.Active = act;

                // PrimaryUser and State are copied without an empty check, but a null column still
                // gives the empty string through ToString.
                newitem.PrimaryUser = sqlrow[DeviceItem.Field.PrimaryUser.ToString()].ToString();
                newitem.State = sqlrow[DeviceItem.Field.State.ToString()].ToString();
                returnList.Add(newitem);
            }
            // The DataTable is disposed only after every row has been copied into new objects.
            sqltable.Dispose();
            // Returned as a read-only wrapper, so callers can't add or remove items in the list.
            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Returns all rows sorted ascending by the column named after the given Field member.
        /// </summary>
        public static IList<DeviceItem> GetAll(DeviceItem.Field orderByField)
        {
            var s = new SelectQueryBuilder();
            s.SelectFromTable(TableName);
            s.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            return GetAll(s);
        }

        /// <summary>
        /// Passing null makes GetAll select the whole table with no filter or order.
        /// </summary>
        public static IList<DeviceItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Adds one where clause on the named column. The operator and value go to the query
        /// builder as given.
        /// </summary>
        public static IList<DeviceItem> GetByField(DeviceItem.Field field, Comparison @operator, object compareValue)
        {
            var s = new SelectQueryBuilder();
            s.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(s);
        }

        /// <summary>
        /// Returns null when no row matches, and also when more than one row comes back.
        /// </summary>
        public static DeviceItem GetItem(int id)
        {
            var s = new SelectQueryBuilder();
            s.AddWhere(DeviceItem.Field.ID.ToString(), Comparison.Equals, id);
            var returnList = GetAll(s);
            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The property ResourceID is a string, but the value compared in the where clause is an
        /// int. Returns null unless exactly one row matches.
        /// </summary>
        public static DeviceItem GetFromResourceId(int resourceId)
        {
            var s = new SelectQueryBuilder();
            s.AddWhere(DeviceItem.Field.ResourceID.ToString(), Comparison.Equals, resourceId);
            var returnList = GetAll(s);
            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null unless exactly one row has this name.
        /// </summary>
        public static DeviceItem GetItem(string name)
        {
            var s = new SelectQueryBuilder();
            s.AddWhere(DeviceItem.Field.Name.ToString(), Comparison.Equals, name);
            var returnList = GetAll(s);
            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 for a missing name. It also returns 0 when several rows share the name,
        /// because GetItem then yields null. AddNew and DeviceItem.Save both treat 0 as "no clash".
        /// </summary>
        public static int GetItemID(string name)
        {
            var item = GetItem(name);
            if (item == null) return 0;
            else return item.Id;
        }

        /// <summary>
        /// Inserts a device with only its name, Active set to true and both dates set, then returns
        /// the row read back so the caller gets the ID assigned by the database.
        /// </summary>
        public static DeviceItem AddNew(string name)
        {
            // Only the empty string is rejected here. The duplicate check runs before the insert,
            // so an existing name throws DuplicateNameException and nothing is written.
            if (name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            if (GetItemID(name) > 0) throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, name));

            var s = new InsertQueryBuilder();
            s.Table = String.Format("[{0}]", TableName);
            s.SetField(DeviceItem.Field.Name.ToString(), name);
            s.SetField(DeviceItem.Field.Active.ToString(), true);
            // DateTime.MinValue.AddYears(2000) is 1 January 2001. It is stored for both dates
            // instead of year 1, the same substitution Save makes for an unset date.
            s.SetField(DeviceItem.Field.CMCreationDate.ToString(), DateTime.MinValue.AddYears(2000));
            s.SetField(DeviceItem.Field.LastLogonTime.ToString(), DateTime.MinValue.AddYears(2000));

            SqlHelper.ExecuteNonQuery(s.BuildQuery());

            // The log entry is written only after the insert statement has run.
            Logging.AddNew(LogType.Computer, String.Format("{0} created! (Name: {1})", TableName, name));

            // The new ID is obtained only by reading the row back by name. If GetItem finds no
            // single match, the caller receives null even though the insert ran.
            return GetItem(name);
        }
        #endregion
    }
}
