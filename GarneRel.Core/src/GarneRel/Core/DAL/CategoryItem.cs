/*
 * Models one Category row, with its Id and CreatedDate fixed when Category.GetAll constructs it.
 * Name and ParentCategoryId may be changed and written back with Save, which refuses a blank name
 * or one held by another category; Delete removes the row by Id. Path builds a backslash-separated
 * trail of names by walking parent ids through Category.GetItem, running a query for each level on
 * every read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    public class CategoryItem
    {
        private int _Id = 0;
        private int _ParentCategoryId = 0;
        private string _Name = "";
        private DateTime _CreatedDate = DateTime.MinValue;
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "Category";

        /// <summary>
        /// Member names double as column names through ToString.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID, 
            ParentCategoryID,
            Name,
            CreatedDate
        }

        /// <summary>
        /// This list and SortFields are rebuilt on every call, so a caller changing one list does
        /// not affect later calls.
        /// </summary>
        public static List<Field> SearchFields()
        {
            List<Field> l = new List<Field>();
            l.Add(Field.ID);
            l.Add(Field.Name);
            return l;
        }

        public static List<Field> SortFields()
        {
            List<Field> l = new List<Field>();
            l.Add(Field.Name);
            l.Add(Field.CreatedDate);
            return l;
        }

        public int Id
        {
            get { return _Id; }
        }

        public int ParentCategoryId
        {
            get { return _ParentCategoryId; }
            set { _ParentCategoryId = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Computed on each access by querying the database, not cached.
        /// </summary>
        public string Path
        {
            get {return GetPath(_Id); }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }

        public CategoryItem(int id, DateTime createdDate)
        {
            _Id = id;
            _CreatedDate = createdDate;
        }

        public void Save()
        {
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");

            // Returns 0 when no single category has this name, so only a different existing Id
            // counts as a clash. Saving under the item's own current name passes.
            int catId = Category.GetItemID(Name);
            if (catId != _Id && catId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));
                        
            UpdateQueryBuilder qb = new UpdateQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(Field.ParentCategoryID.ToString(), ParentCategoryId);
            qb.SetField(Field.Name.ToString(), Name);
            qb.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        public void Delete()
        {
            DeleteQueryBuilder qb = new DeleteQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, this.Id.ToString(), Name));
        }

        /// <summary>
        /// Recursion stops at a ParentCategoryId of 0 or less. An id that is not found contributes
        /// an empty string for that level. For example, "Sub" whose parent is "Root", where Root
        /// has parent 0, gives Root\Sub.
        /// </summary>
        private string GetPath(int itemId)
        {
            string path = "";
            CategoryItem c = Category.GetItem(itemId);

            if(c != null)
            {
                path = c.Name;
                if(c.ParentCategoryId > 0)
                {
                    path = GetPath(c.ParentCategoryId) + "\\" + path;
                }
            }

            return path;
        }
    }
}
