/*
 * Represents one row of the FolderCollection table as an editable object, plus a plain holder type
 * for browse results. FolderCollectionItem objects come from FolderCollection, either mapped from
 * query rows or returned by AddNew. Callers change the settable properties and then call Save or
 * Delete. Save rejects a blank or clashing IdentifierName and then issues an UPDATE keyed on Id;
 * Delete removes the row by Id. Both write a System log entry after the statement runs.
 * BrowseFolderCollectionItem carries only Name, FolderType and FolderID and touches no database.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    public class FolderCollectionItem
    {

        /// <summary>
        /// Shared by all instances and built once, when the type is first used, from the connection
        /// string in GlobalSettings.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "FolderCollection";

        [Flags]
        public enum Field
        {
            ID,
            IdentifierName,
            Type,
            Name,
            FolderID,
            FolderType
        }
        /// <summary>
        /// Stored in the Type column as its integer value. FolderCollection.GetAll maps 0 back to
        /// Folder and every other integer to Collection.
        /// </summary>
        public enum ObjectType
        {
            Folder = 0,
            Collection = 1
        }
        private int _Id = 0;
        private string _IdentifierName = string.Empty;
        private FolderCollectionItem.ObjectType _Type;
        private string _Name = string.Empty;
        private int _FolderType;
        private string _FolderID;
        public int Id
        {
            get { return _Id; }
        }


        public string IdentifierName
        {
            get { return _IdentifierName; }
            set { _IdentifierName = value; }
        }

        public FolderCollectionItem.ObjectType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int FolderType
        {
            get { return _FolderType; }
            set { _FolderType = value; }
        }

        public string FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// Id is fixed here and has no setter, so Save and Delete always target the row this object
        /// was created for.
        /// </summary>
        public FolderCollectionItem(int id)
        {
            _Id = id;
        }

        public void Save()
        {
            // Only the empty string is rejected here; a null IdentifierName passes this check.
            if (IdentifierName == "")
                throw new ArgumentException("Missing value for property!", "IdentifierName");

            // GetItemID returns 0 when no row has this identifier, so a clash exists only when a
            // row with a different non-zero Id holds it. For example, saving Id 5 with a name that
            // Id 7 already uses throws.
            int Id = FolderCollection.GetItemID(IdentifierName);
            if (Id != _Id && Id != 0) throw new System.Data.DuplicateNameException(string.Format("CollectionFolder entry with that identifier name already exists! (Name: {0})", Name));

            UpdateQueryBuilder qb = new UpdateQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(FolderCollectionItem.Field.IdentifierName.ToString(), IdentifierName);
            qb.SetField(FolderCollectionItem.Field.Type.ToString(), (int)Type);
            qb.SetField(FolderCollectionItem.Field.Name.ToString(), Name);
            qb.SetField(FolderCollectionItem.Field.FolderType.ToString(), FolderType);
            qb.SetField(FolderCollectionItem.Field.FolderID.ToString(), FolderID);
            qb.AddWhere(new WhereClause(FolderCollectionItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("Group with ID {0} updated! (Name: {1})", _Id.ToString(), Name));
        }

        public void Delete()
        {
            DeleteQueryBuilder qb = new DeleteQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.AddWhere(new WhereClause(FolderCollectionItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("CollectionFolder entry with ID {0} deleted! (Name: {1})", this.Id.ToString(), Name));
        }


    }
    /// <summary>
    /// Data holder whose defaults are empty strings for Name and FolderID and 0 for FolderType.
    /// </summary>
    public class BrowseFolderCollectionItem
    {
        private string _Name = string.Empty;
        private int _FolderType = 0;
        private string _FolderID = string.Empty;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int FolderType
        {
            get { return _FolderType; }
            set { _FolderType = value; }
        }

        public string FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }
    }
}
