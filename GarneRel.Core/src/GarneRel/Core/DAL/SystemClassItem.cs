/*
 * Holds one system class row in memory and writes it back. Save updates the row matching Id and
 * Delete removes it, and each logs the change. SystemClass builds these items from table columns
 * whose names come from Field members via ToString(). Id is fixed by the constructor, and Alias is
 * always stored in lowercase, which the alias lookups in SystemClass depend on when comparing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    // The SystemClassItem class is the DAL Layer representation of a System Class.
    // It has Get and Set accessors for each property.
    // It also has the .Save() and .Delete() methods provided.

    public class SystemClassItem
    {
        #region "Enums"

        /// <summary>
        /// Member names are written into queries as column names through ToString(). Values are the
        /// default sequential 0 to 5, with ID at 0.
        /// </summary>
        [FlagsAttribute()]
        public enum Field
        {
            ID,
            Name,
            Alias,
            ClassPermissions,
            InstancePermissions,
            PagePermissions
        }

        #endregion

        #region "Variables"

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// SystemClass reads this as its own table name, so both classes work on the same table.
        /// </summary>
        public static readonly string TableName = "SystemClass";

        private int _Id = 0;
        private string _Name = "";
        private string _Alias = "";
        private int _ClassPermissions = 0x00;
        private int _InstancePermissions = 0x00;
        private int _PagePermissions = 0x00;
        #endregion

        #region "Constructors"

        /// <summary>
        /// The id can only be given here. Id has no setter, so Save and Delete always target the
        /// row the item was built for.
        /// </summary>
        public SystemClassItem(int id)
        {
            _Id = id;
        }

        #endregion

        #region "Properties"

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Alias
        {
            get { return _Alias; }
            // Lowercased on every assignment, so Alias never holds upper case; a null value throws
            // NullReferenceException from ToLower.
            set { _Alias = value.ToLower(); }
        }

        public int ClassPermissions
        {
            get { return _ClassPermissions; }
            set { _ClassPermissions = value; }
        }

        public int InstancePermissions
        {
            get { return _InstancePermissions; }
            set { _InstancePermissions = value; }
        }

        public int PagePermissions
        {
            get { return _PagePermissions; }
            set { _PagePermissions = value; }
        }

        /// <summary>
        /// Each call returns a new list, so a caller can change it without affecting other callers;
        /// SortFields works the same way.
        /// </summary>
        public static List<Field> SearchFields()
        {
            List<Field> _tempList = new List<Field>();
            _tempList.Add(Field.Alias);

            return _tempList;
        }

        public static List<Field> SortFields()
        {
            List<Field> _tempList = new List<Field>();
            _tempList.Add(Field.Alias);

            return _tempList;
        }
        #endregion

        #region "Methods"

        // The Save method persists the System Class definition
        public void Save()
        {
            #region "Check for Valid Parameters"
            // Check Parameters
            if (Alias == "")
                throw new System.ArgumentException("Missing value for property!", "Alias");

            // Fails only when the alias belongs to a different, existing row. Example: this item
            // has Id 5 and alias admin, and row 7 already has admin. GetItemID returns 7, which is
            // neither 5 nor 0, so the save throws. If it returns 5 or 0, the update goes ahead.
            int _verifyID = SystemClass.GetItemID(Alias);
            if (_verifyID != _Id && _verifyID != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Alias: {1})", TableName, Alias));
            #endregion

            #region "Run Query"

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            updateStatement.Table = string.Format("[{0}]", TableName);

            // Add Values

            updateStatement.SetField(Field.Name.ToString(), Name);
            // All editable columns are written on every save, not just changed ones, so the row
            // ends up matching this object.
            updateStatement.SetField(Field.Alias.ToString(), Alias);
            updateStatement.SetField(Field.ClassPermissions.ToString(), ClassPermissions);
            updateStatement.SetField(Field.InstancePermissions.ToString(), InstancePermissions);
            updateStatement.SetField(Field.PagePermissions.ToString(), PagePermissions);

            // Set where
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            // Execute
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Alias: {2})", TableName, _Id.ToString(), Alias));

            #endregion
        }



        // The Delete method deletes the current System Class from the data store.
        public void Delete()
        {
            #region "Run Query"

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();

            deleteStatement.Table = string.Format("[{0}]", TableName);
            // Only the row with this Id is removed. The object stays usable, and its Alias is
            // still read for the log message.
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Alias: {2})", TableName, Id.ToString(), Alias));

            #endregion
        }
        #endregion
    }
}
