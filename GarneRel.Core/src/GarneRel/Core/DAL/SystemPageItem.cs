/*
 * Holds one system page row in memory and writes it back. Save validates and updates the row
 * matching Id and Delete removes it. Both log the change and drop the current user's cached page
 * table. SystemPage builds these items from columns named after Field members and uses TableName
 * as its own table. Id and CreatedDate are fixed by the constructor, and Alias is kept in
 * lowercase, which the exact alias match in SystemPage's cached lookup depends on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Web;

namespace GarneRel.Core.DAL
{
    // The SystemPageItem class is the DAL Layer representation of a System Page.
    // It has Get and Set accessors for each property.
    // It also has the .Save() and .Delete() methods provided.

    public class SystemPageItem
    {
        #region "Enums"

        /// <summary>
        /// Member names are used as column names through ToString(). Values are the default
        /// sequential 0 to 10, with ID at 0.
        /// </summary>
        [FlagsAttribute()]
        public enum Field
        {
            ID,
            ParentPageID,
            FK_SystemClassID,
            Alias,
            SysFile,
            Title,
            Description,
            Icon,
            SortIndex,
            Hidden,
            CreatedDate
        }

        #endregion

        #region "Variables"

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "SystemPage";

        private int _Id = 0;
        private int _ParentPageId = 0;
        private int _SystemClassId = 0;
        private string _Alias = "";
        private string _SysFile = "";
        private string _Title = "";
        private string _Description = "";
        private string _Icon = "";
        private int _SortIndex = 0;
        private bool _Hidden = false;
        private DateTime _CreatedDate = DateTime.MinValue;
        #endregion

        #region "Constructors"

        /// <summary>
        /// Id and CreatedDate can only be set here, and Save never writes either column.
        /// </summary>
        public SystemPageItem(int id, DateTime createdDate)
        {
            _Id = id;
            _CreatedDate = createdDate;
        }

        #endregion

        #region "Properties"

        public int Id
        {
            get { return _Id; }
        }

        public int ParentPageId
        {
            get { return _ParentPageId; }
            set { _ParentPageId = value; }
        }

        public int SystemClassId
        {
            get { return _SystemClassId; }
            set { _SystemClassId = value; }
        }


        public string Alias
        {
            get { return _Alias; }
            // Lowercased on assignment; a null value throws NullReferenceException from ToLower.
            set { _Alias = value.ToLower(); }
        }

        public string SysFile
        {
            get { return _SysFile; }
            set { _SysFile = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        public int SortIndex
        {
            get { return _SortIndex; }
            set { _SortIndex = value; }
        }

        public bool Hidden
        {
            get { return _Hidden; }
            set { _Hidden = value; }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }

        /// <summary>
        /// Each call returns a new list. SysFile and Description are searchable but not sortable,
        /// and CreatedDate is sortable only.
        /// </summary>
        public static List<Field> SearchFields()
        {
            List<Field> _tempList = new List<Field>();
            _tempList.Add(Field.Alias);
            _tempList.Add(Field.SysFile);
            _tempList.Add(Field.Title);
            _tempList.Add(Field.Description);

            return _tempList;
        }

        public static List<Field> SortFields()
        {
            List<Field> _tempList = new List<Field>();
            _tempList.Add(Field.Alias);
            _tempList.Add(Field.Title);
            _tempList.Add(Field.CreatedDate);

            return _tempList;
        }
        #endregion

        #region "Methods"
        public void Save()
        {
            #region "Check for Valid Parameters"

            // Check Parameters
            if (SystemClassId == 0)
                throw new System.ArgumentException("Missing value for property!", "SystemClassID");

            if (Alias == "")
                throw new System.ArgumentException("Missing value for property!", "Alias");

            // Throws only when the alias belongs to another, non-zero id; a match on this item's
            // own Id passes. Under caching the lookup is exact, and Alias is already lowercase, so
            // it matches aliases lowercased on load.
            int _verifyID = SystemPage.GetItemID(Alias);
            if (_verifyID != _Id && _verifyID != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Alias));
            #endregion

            #region "Run Query"

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            updateStatement.Table = string.Format("[{0}]", TableName);

            // Add Values
            updateStatement.SetField(Field.FK_SystemClassID.ToString(), SystemClassId);
            // Every editable column is written on each save, while ID and CreatedDate are left as
            // stored.
            updateStatement.SetField(Field.ParentPageID.ToString(), ParentPageId);
            updateStatement.SetField(Field.Alias.ToString(), Alias);
            updateStatement.SetField(Field.SysFile.ToString(), SysFile);
            updateStatement.SetField(Field.Title.ToString(), Title);
            updateStatement.SetField(Field.Description.ToString(), Description);
            updateStatement.SetField(Field.Icon.ToString(), Icon);
            updateStatement.SetField(Field.SortIndex.ToString(), SortIndex);
            updateStatement.SetField(Field.Hidden.ToString(), Hidden);

            // The WHERE on ID limits the update to this item's row. If no row has this Id, nothing
            // is updated, and the change is still logged.
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            // The cache removal that follows needs HttpContext.Current, so Save only completes
            // inside an HTTP request.
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Alias));

            //clear page cache
            Caching.RemoveCustom("SystemPages", HttpContext.Current.User.Identity.Name);

            #endregion
        }

       
        public void Delete()
        {
            #region "Run Query"

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();

            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            // The row is deleted before logging and cache removal, so a missing HTTP context
            // throws only after the delete has taken effect.
            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Alias));

            //clear page cache
            Caching.RemoveCustom("SystemPages", HttpContext.Current.User.Identity.Name);

            #endregion
        }
        #endregion
    }
}
