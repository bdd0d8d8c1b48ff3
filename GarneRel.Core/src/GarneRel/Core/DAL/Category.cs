/*
 * Reads and creates rows of the Category table as CategoryItem objects. Every query goes through
 * GetAll(SelectQueryBuilder), which points the builder at the table, runs it and maps each row;
 * the other lookups only add a WHERE or ORDER BY before calling it. GetItem and GetItemID treat
 * anything other than exactly one match as not found. AddNew relies on that to refuse a name
 * already in use before inserting the row and reading it back by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    public class Category
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = CategoryItem.TableName;

        public static IList<CategoryItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // Null means select all categories, with no filter or ordering.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<CategoryItem> list = new List<CategoryItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            
            foreach (DataRow dr in dt.Rows)
            {
                // Values are parsed from their string form, so a NULL ParentCategoryID or an
                // unparsable date throws and aborts the whole call.
                int id = int.Parse(dr[CategoryItem.Field.ID.ToString()].ToString());
                DateTime createdDate = DateTime.Parse(dr[CategoryItem.Field.CreatedDate.ToString()].ToString());

                CategoryItem c = new CategoryItem(id, createdDate);
                c.ParentCategoryId = int.Parse(dr[CategoryItem.Field.ParentCategoryID.ToString()].ToString());
                c.Name = dr[CategoryItem.Field.Name.ToString()].ToString();

                list.Add(c);
            }
            dt.Dispose();

            // Callers get a read-only wrapper and cannot add to or remove from the result.
            return list.AsReadOnly();
        }

        public static IList<CategoryItem> GetAll(CategoryItem.Field orderByField)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(TableName);
            qb.AddOrderBy(orderByField.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Ascending);

            return GetAll(qb);
        }

        public static IList<CategoryItem> GetAll()
        {
            return Category.GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Walks the tree depth-first: each child is added and immediately followed by all of its
        /// own descendants, with siblings ordered by name. For example, parent 0 with children A
        /// and B, where A has child A1, yields A, A1, B. Each category visited costs one query, and
        /// the result is a plain, modifiable list.
        /// </summary>
        public static IList<CategoryItem> GetAll(int parentCategoryId)
        {
            List<CategoryItem> list = new List<CategoryItem>();

            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(TableName);
            qb.AddWhere(CategoryItem.Field.ParentCategoryID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, parentCategoryId);
            qb.AddOrderBy(CategoryItem.Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Ascending);
            IList<CategoryItem> l = Category.GetAll(qb);
            foreach (CategoryItem i in l)
            {
                list.Add(i);
                IList<CategoryItem> c = GetAll(i.Id);
                if (c != null) list.AddRange(c);
            }
            return list;
        }

        public static CategoryItem GetItem(int id)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(CategoryItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id);
            IList<CategoryItem> categories = GetAll(qb);

            // Zero matches and several matches both give null.
            if (categories.Count == 1)
            {
                return categories[0];
            }
            else
            {
                return null;
            }
        }

        public static CategoryItem GetItem(string name)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(CategoryItem.Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, name);
            IList<CategoryItem> categories = GetAll(qb);

            if (categories.Count == 1)
            {
                return categories[0];
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 0 stands for not found, which includes an ambiguous name, so callers test the result
        /// with &gt; 0 or != 0.
        /// </summary>
        public static int GetItemID(string name)
        {
            CategoryItem i = GetItem(name);
            if (i == null) return 0;
            else return i.Id;
        }

        /// <summary>
        /// Lets the caller choose the column, comparison and value, and returns every match without
        /// ordering.
        /// </summary>
        public static IList<CategoryItem> GetByField(CategoryItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(qb);
        }

        /// <summary>
        /// Only the empty string is rejected; null passes this check. CreatedDate is not set by
        /// this insert. The new item is fetched back by name, which relies on the duplicate check
        /// below keeping the name unique.
        /// </summary>
        public static CategoryItem AddNew(int parentCategoryId, string name)
        {
            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Alias");

            if (GetItemID(name) > 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));
            
            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);            
            qb.SetField(CategoryItem.Field.ParentCategoryID.ToString(), parentCategoryId);
            qb.SetField(CategoryItem.Field.Name.ToString(), name);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));
            
            return GetItem(name);
        }
    }
}
