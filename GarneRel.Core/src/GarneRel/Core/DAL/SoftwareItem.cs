using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using GarneRel.Core.Utilities;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Domain Object representing a Software
    /// </summary>
    [Serializable]
    public class SoftwareItem
    {
        #region Inner Enum
        /// <summary>
        /// Flag Enum representing the columns in Software table
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// Represents the ID Column
            /// </summary>
            ID = 0,
            /// <summary>
            /// Represents the Name Column
            /// </summary>
            Name,
            /// <summary>
            /// Represents the ShortName Column
            /// </summary>
            ShortName,
            /// <summary>
            /// Represents the Description Column
            /// </summary>
            Description,
            /// <summary>
            /// Represents the Version Column
            /// </summary>
            Version,
            /// <summary>
            /// Represents the Manufacturer Column
            /// </summary>
            Manufacturer,
            /// <summary>
            /// Represents the Language Column
            /// </summary>
            Language,
            /// <summary>
            /// Represents the Price Column
            /// </summary>
            Price,
            /// <summary>
            /// Represents the Owner Column
            /// </summary>
            Owner,
            /// <summary>
            /// Represents the SoftwareOrder Column
            /// </summary>
            SoftwareOrder,
            /// <summary>
            /// Represents the ApprovalMethod Column
            /// </summary>
            ApprovalMethod,
            /// <summary>
            /// Represents the PackageTypeID Column
            /// </summary>
            PackageTypeID,
            /// <summary>
            /// Represents the PackageID Column
            /// </summary>
            PackageID,
            /// <summary>
            /// Represents the UpdatedDate Column
            /// </summary>
            UpdatedDate, 
            /// <summary>
            /// Represents the CreatedDate Column
            /// </summary>
            CreatedDate,
            /// <summary>
            /// Represents the times this Software Item has been Deployed
            /// </summary>
            DPCount,
            /// <summary>
            /// Columns below have no summary of their own; each name must match the Software table
            /// column, since AddField writes the enum name as the column name.
            /// </summary>
            IsSuperseded,
            IsSuperseding,
            IsExpired,
            CI_ID,
            BootImage,
            TaskSequenceType,
            IsOSDTaskSequence,
            TaskSequenceCategory,
            LogonRequirement
        }
        #endregion Inner Enum

        /// <summary>
        /// Shared by every SoftwareItem instance and built once from GlobalSettings.DBConnString
        /// when the type is first used.
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        
        #region Public constants

        /// <summary>
        /// Table name used to query and manipulate software data
        /// </summary>
        public static readonly string TableName = "Software";
        #endregion

        /// <summary>
        /// User name attached to every log entry written by Save and Delete.
        /// </summary>
        public string LogUser
        {
            get { return _LogUser; }
            set { _LogUser = value; }
        }

        #region Public properties
        /// <summary>
        /// Gets the unique id of the SoftwareItem object.
        /// </summary>
        public int Id
        {
            get
            {
                return _Id;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Name
        /// </summary>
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
        /// Gets or sets the Software Item Short Name
        /// </summary>
        public string ShortName
        {
            get
            {
                return _ShortName;
            }
            set
            {
                _ShortName = value;
            }
        }


        /// <summary>
        /// Gets or sets the Software Item Price
        /// </summary>
        public int Price
        {
            get
            {
                return _Price;
            }
            set
            {
                _Price = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Description
        /// </summary>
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

        /// <summary>
        /// Gets or sets the Software Item Version
        /// </summary>
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Language
        /// </summary>
        public string Language
        {
            get
            {
                return _Language;
            }
            set
            {
                _Language = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return _Manufacturer;
            }
            set
            {
                _Manufacturer = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Price, Formatted.
        /// </summary>
        public string PriceFormatted
        {
            get
            {
                return _PriceFormatted;
            }
            set 
            { 
                _PriceFormatted = value; 
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Owner
        /// </summary>
        public string Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                _Owner = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this software item should require approval when ordered.
        /// </summary>
        public bool SoftwareOrder
        {
            get
            {
                return _SoftwareOrder;
            }
            set
            {
                _SoftwareOrder = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating the default ApprovalMethod of the order towards an approver.
        /// </summary>
        public byte ApprovalMethod
        {
            get
            {
                return _ApprovalMethod;
            }
            set
            {
                _ApprovalMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Package Type ID
        /// </summary>
        public int PackageTypeId
        {
            get
            {
                return _PackageTypeId;
            }
            set
            {
                _PackageTypeId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Package Type ID, Formatted.
        /// </summary>
        public string PackageTypeIdFormatted
        {
            get
            {
                return _PackageTypeIdFormatted;
            }
            set
            {
                _PackageTypeIdFormatted = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Package ID
        /// </summary>
        public string PackageId
        {
            get
            {
                return _PackageId;
            }
            set
            {
                _PackageId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Software Item Updated Date
        /// </summary>
        public DateTime UpdatedDate
        {
            get
            {
                return _UpdatedDate;
            }
            set
            {
                _UpdatedDate = value;
            }
        }

        /// <summary>
        /// Gets the Software Item Created Date.
        /// [Created Date is Read-Only]
        /// </summary>
        public DateTime CreatedDate
        {
            get
            {
                return _CreatedDate;
            }
        }

        /// <summary>
        /// Gets or sets the times this Software Item has been Deployed
        /// </summary>
        public int DPCount
        {
            get
            {
                return _DPCount;
            }
            set
            {
                _DPCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the times this Software Item has been Deployed, Formatted.
        /// </summary>
        public string DPCountFormatted
        {
            get
            {
                return _DPCountFormatted;
            }
            set
            {
                _DPCountFormatted = value;
            }
        }


        public bool IsSuperseded
        {
            get { return _IsSuperseded; }
            set { _IsSuperseded = value; }
        }

        public bool IsSuperseding
        {
            get { return _IsSuperseding; }
            set { _IsSuperseding = value; }
        }

        public bool IsExpired
        {
            get { return _IsExpired; }
            set { _IsExpired = value; }
        }

        public int CI_ID
        {
            get { return _CI_ID; }
            set { _CI_ID = value; }
        }

        public string BootImage
        {
            get { return _BootImage; }
            set { _BootImage = value; }
        }

        public int TaskSequenceType
        {
            get { return _TaskSequenceType; }
            set { _TaskSequenceType = value; }
        }

        public bool IsOSDTaskSequence
        {
            get { return _IsOSDTaskSequence; }
            set { _IsOSDTaskSequence = value; }
        }

        public string TaskSequenceCategory
        {
            get { return _TaskSequenceCategory; }
            set { _TaskSequenceCategory = value; }
        }

        /// <summary>
        /// Nullable so that an unset value is written as SQL NULL: AddField maps null to
        /// DBNull.Value.
        /// </summary>
        public bool? LogonRequirement { get; set; }
        #endregion

        #region Private properties
        /// <summary>
        /// Defaults are empty strings and zeros rather than null, so the required-field checks in
        /// Save compare against "" and 0.
        /// </summary>
        private int _Id = 0;
        private string _Name = "";
        private string _ShortName = "";
        private int _Price = 0;
        private string _PriceFormatted = "";
        private string _Description = "";
        private string _Version = "";
        private string _Language = "";
        private string _Manufacturer = "";
        private string _Owner = "";
        private bool _SoftwareOrder = false;
        private Byte _ApprovalMethod = 0;
        private int _PackageTypeId = 0;
        private string _PackageTypeIdFormatted = "";
        private string _PackageId = "";
        /// <summary>
        /// DateTime.MinValue marks a date that was never set.
        /// </summary>
        private DateTime _UpdatedDate = DateTime.MinValue;
        private DateTime _CreatedDate = DateTime.MinValue;
        private string _LogUser = "";
        private int _DPCount = 0;
        private string _DPCountFormatted = "";

        private bool _IsSuperseded = false;
        private bool _IsSuperseding = false;
        private bool _IsExpired = false;
        private int _CI_ID = 0;

        private string _BootImage = "";
        private int _TaskSequenceType = 0;
        private bool _IsOSDTaskSequence = false;
        private string _TaskSequenceCategory = "";
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the SoftwareItem object.
        /// </summary>
        public SoftwareItem(int id, DateTime createdDate)
        {
            // Id and CreatedDate can only be set here; Save never writes either of them.
            _Id = id;
            _CreatedDate = createdDate;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the categories linked to this item. Links whose category cannot be loaded are
        /// skipped, so the list may be shorter than the link count and is empty when there are no
        /// links.
        /// </summary>
        public IList<CategoryItem> GetCategories()
        {
            List<CategoryItem> items = new List<CategoryItem>();

            var cats = SoftwareToCategory.GetByField(SoftwareToCategoryItem.Field.FK_SoftwareID, 
                Comparison.Equals, Id);
            foreach (var c in cats)
            {
                CategoryItem ci = Category.GetItem(c.CategoryId);
                if (ci != null) items.Add(ci);
            }

            return items;
        }

        /// <summary>
        /// Updates the existing row that has this Id and never inserts one. When no row matches,
        /// the UPDATE affects zero rows and the method still logs success.
        /// </summary>
        public void Save()
        {
            // Check for missing required data
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            // Zero counts as missing, so PackageTypeId must be a nonzero value.
            if (PackageTypeId == 0) throw new ArgumentException("Missing value for property!", "PackageTypeID");
            if (PackageId == "") throw new ArgumentException("Missing value for property!", "PackageID");

            // Check for duplicate name in table
            int itemId = Software.GetItemID(Name);
            // A match on this item's own Id is allowed so the item can be saved again under the
            // same name. Zero means no row carries the name.
            if (itemId != Id && itemId != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            // Check for duplicate SoftwareId in table
            SoftwareItem item = Software.GetItemByPackageID(PackageId);
            // GetItemByPackageID returns null when no row has this PackageId, so the check only
            // runs when a row is found.
            if (item != null)
            {
                itemId = item.Id;
                if (itemId != Id && itemId != 0)
                    throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Package ID: {1})", TableName, PackageId));
            }


            // Each AddField call adds a "[Column] = @Column" pair and a parameter of the same
            // name, so the two lists stay aligned in order.
            List<string> assignments = new List<string>();
            List<SqlParameter> parameters = new List<SqlParameter>();
            AddField(assignments, parameters, SoftwareItem.Field.Name, Name);
            AddField(assignments, parameters, SoftwareItem.Field.ShortName, ShortName);
            AddField(assignments, parameters, SoftwareItem.Field.Version, Version);
            AddField(assignments, parameters, SoftwareItem.Field.Manufacturer, Manufacturer);
            AddField(assignments, parameters, SoftwareItem.Field.Language, Language);
            AddField(assignments, parameters, SoftwareItem.Field.Description, Description);
            AddField(assignments, parameters, SoftwareItem.Field.Price, Price);
            AddField(assignments, parameters, SoftwareItem.Field.Owner, Owner);
            AddField(assignments, parameters, SoftwareItem.Field.SoftwareOrder, SoftwareOrder);
            AddField(assignments, parameters, SoftwareItem.Field.ApprovalMethod, ApprovalMethod);
            AddField(assignments, parameters, SoftwareItem.Field.PackageTypeID, PackageTypeId);
            AddField(assignments, parameters, SoftwareItem.Field.PackageID, PackageId);
            // UpdatedDate is sent as a formatted database string, not as a DateTime parameter.
            AddField(assignments, parameters, SoftwareItem.Field.UpdatedDate, DateTimeConverter.DatetimeValueToDatabaseString(UpdatedDate, false, null));
            AddField(assignments, parameters, SoftwareItem.Field.IsSuperseded, IsSuperseded);
            AddField(assignments, parameters, SoftwareItem.Field.IsSuperseding, IsSuperseding);
            AddField(assignments, parameters, SoftwareItem.Field.IsExpired, IsExpired);
            AddField(assignments, parameters, SoftwareItem.Field.CI_ID, CI_ID);
            AddField(assignments, parameters, SoftwareItem.Field.BootImage, BootImage);
            AddField(assignments, parameters, SoftwareItem.Field.TaskSequenceType, TaskSequenceType);
            AddField(assignments, parameters, SoftwareItem.Field.TaskSequenceCategory, TaskSequenceCategory);
            // DPCount, CreatedDate and IsOSDTaskSequence are never written here, so their stored
            // values remain unchanged by Save.
            AddField(assignments, parameters, SoftwareItem.Field.LogonRequirement, LogonRequirement);
            string idName = SoftwareItem.Field.ID.ToString();
            // The ID parameter is added separately because it belongs to the WHERE clause and not
            // the SET list.
            parameters.Add(new SqlParameter("@" + idName, Id));
            // Only bracketed column names and parameter names go into the text; every value is
            // passed as a parameter. Example: "UPDATE [Software] SET [Name] = @Name, ... WHERE
            // [ID] = @ID".
            string cmdText = string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = @{2}",
                TableName, string.Join(", ", assignments), idName);

            try
            {
                // This overload catches its own exceptions, logs them and returns -1, so a -1 result
                // is turned into an exception here.
                if (SqlHelper.ExecuteNonQuery(cmdText, parameters.ToArray()) == -1)
                    throw new DataException(string.Format("Unable to update {0} {1}.", TableName, _Id));
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.Packages, "Unable to execute query. " + e.Message, LogLevel.Debug, LogUser);
                throw;
            }
            Logging.AddNew(LogType.Packages, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id, Name), LogUser);
        }

        /// <summary>
        /// Runs Delete, but when returnLogAsEventString is true the log lines are collected and
        /// returned as one string instead of being written to the log. The flag stays set on the
        /// object after the call.
        /// </summary>
        public string Delete(bool returnLogAsEventString)
        {
            // Clears text left over from an earlier call so the returned string covers only this
            // delete.
            eventLogString = string.Empty;
            returnLogAsEventstring = returnLogAsEventString;
            Delete();
            return eventLogString;
        }

        /// <summary>
        /// Links are removed before the software row itself, so no category, group, department, OS,
        /// approver or metadata row is left pointing at a deleted Id.
        /// </summary>
        public void Delete()
        {
            try
            {
                //Delete Software-Category links
                var links = SoftwareToCategory.GetByField(SoftwareToCategoryItem.Field.FK_SoftwareID, 
                    Comparison.Equals, Id);
                foreach (var link in links)
                {
                    var category = Category.GetItem(link.CategoryId);
                    // Uses the name of the linked category in the log, so a link whose category no
                    // longer exists fails here and stops the whole delete.
                    LogDeleteEntry("Removing Software->Category link for category '" + category.Name + "'");
                    link.Delete();
                }

                //Delete Software-ADGroupName links
                var groupLinks = SoftwareToADGroupName.GetByField(SoftwareToADGroupNameItem.Field.SoftwareID,
                    Comparison.Equals, Id);
                foreach (var groupLink in groupLinks)
                {
                    var adgroupname = ADGroupName.GetItem(groupLink.ADGroupID);
                    LogDeleteEntry("Removing Software->ADGroupName link for ADGroupName '" + adgroupname.Name + "'");
                    groupLink.Delete();
                }

                //Delete Software-Department links
                var departmentLinks = SoftwareToDepartment.GetByField(SoftwareToDepartmentItem.Field.SoftwareID,
                    Comparison.Equals, Id);
                foreach (var departmentLink in departmentLinks)
                {
                    var department = Department.GetItem(departmentLink.DepartmentId);
                    LogDeleteEntry("Removing Software->Department link for Department '" + department.Name + "'");
                    departmentLink.Delete();
                }

                //Delete Software-OS links
                var osLinks = SoftwareToOperatingSystem.GetByField(SoftwareToOperatingSystemItem.Field.FK_SoftwareID,
                    Comparison.Equals, Id);
                foreach (var osLink in osLinks)
                {
                    var os = OperatingSystem.GetItem(osLink.OperatingSystemId);
                    LogDeleteEntry("Removing Software->OperatingSystem link for OS '" + os.Name + "'");
                    osLink.Delete();
                }

                //Delete SoftwareApprover-Software links
                var approverLinks =
                    GarneRel.Core.DAL.SoftwareOrder.SoftwareApprover.GetItemsByField(
                        GarneRel.Core.DAL.SoftwareOrder.SoftwareApproverItem.Field.SoftwareId, Comparison.Equals, Id);
                foreach (var approverLink in approverLinks)
                {
                    //Find Approver for log
                    var approver = GarneRel.Core.DAL.SoftwareOrder.Approver.GetItem(approverLink.ApproverId);
                    LogDeleteEntry("Removing Software->SoftwareApprover link for Approver '" + approver.FullName + "'");
                    approverLink.Delete();
                }

                //Delete connection to an Orders
                var orders =
                    GarneRel.Core.DAL.SoftwareOrder.Order.GetItemsByField(
                        GarneRel.Core.DAL.SoftwareOrder.OrderItem.Field.SoftwareId, Comparison.Equals, Id);
                foreach (var order in orders)
                {
                    // Orders are kept rather than deleted; only their link to this software is
                    // broken.
                    LogDeleteEntry("Removing Software->Order link for Order issued by '" + order.UserName + " on " + order.ComputerName + "'");
                    // -1 means the order no longer points to any software entry.
                    order.SoftwareId = -1;
                    order.Save();
                }

                //Delete package variables (metadata)
                var metadata = MetaData.GetAll(Id);
                foreach (var meta in metadata)
                {
                    LogDeleteEntry("Deleting Package Variable '" + meta.Variable + "' linked to this software entry.");
                    meta.Delete();
                }

                // The software row is deleted last, after every dependent link has been handled.
                LogDeleteEntry("Deleting software entry.");
                DeleteQueryBuilder query = new DeleteQueryBuilder();
                query.Table = TableName;
                WhereClause wc = new WhereClause(SoftwareItem.Field.ID.ToString(), Comparison.Equals, Id);
                query.AddWhere(wc);

                // Each link above was removed by its own call, with no shared transaction. When a
                // later step fails, the steps already done stay in effect.
                SqlHelper.ExecuteNonQuery(query.BuildQuery());
                // This log line is written even when the delete affected no rows.
                LogDeleteEntry(string.Format("{0} {1} deleted! (Name: {2} / Software ID: {3})", TableName, Id, Name, PackageId));
            }
            catch (Exception e)
            {
                // Always goes straight to the log, even when the entries are being collected as a
                // string, so failures are not lost. The exception is then rethrown.
                Logging.AddNew(LogType.Packages, string.Format("Unable to delete '{1}' from table '{0}'. ", TableName, Name) + e.Message, LogUser);
                throw;
            }
        }

        private static void AddField(List<string> assignments, List<SqlParameter> parameters, Field field, object value)
        {
            string name = field.ToString();
            assignments.Add(string.Format("[{0}] = @{0}", name));
            parameters.Add(new SqlParameter("@" + name, value ?? DBNull.Value));
        }

        /// <summary>
        /// Sends a delete step either to eventLogString or straight to the Packages log, depending
        /// on returnLogAsEventstring.
        /// </summary>
        private void LogDeleteEntry(string logEntry)
        {
            if (returnLogAsEventstring)
                eventLogString += logEntry + System.Environment.NewLine;
            else
                Logging.AddNew(LogType.Packages, logEntry, LogLevel.Information, LogUser);
        }
        #endregion

        public bool returnLogAsEventstring = false;
        public string eventLogString = string.Empty;
    }
}
