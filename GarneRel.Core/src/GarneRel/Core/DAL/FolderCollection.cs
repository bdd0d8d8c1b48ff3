/*
 * Reads and creates rows of the FolderCollection table as FolderCollectionItem objects. The
 * private GetAll(SelectQueryBuilder) is the one place where queries run and rows are mapped; the
 * public lookups only add a WHERE clause before calling it. Unlike the Category lookups, GetItem
 * takes the first match when several rows qualify. GetItemID and GetName return 0 or an empty
 * string when nothing matches. AddNew refuses a blank or existing identifier, inserts the row and
 * reads it back by identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    public class FolderCollection
    {
        #region Variables
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = FolderCollectionItem.TableName;

        #endregion
        #region Methods
        /// <summary>
        /// Private, so outside callers cannot pass their own filter; null selects every row.
        /// </summary>
        private static IList<FolderCollectionItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<FolderCollectionItem> list = new List<FolderCollectionItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            
            foreach (DataRow dr in dt.Rows)
            {
                // ID and Type are parsed with int.Parse, so a non-numeric or NULL value throws and
                // aborts the whole load.
                int id = int.Parse(dr[FolderCollectionItem.Field.ID.ToString()].ToString());

                FolderCollectionItem c = new FolderCollectionItem(id);
                c.IdentifierName = dr[FolderCollectionItem.Field.IdentifierName.ToString()].ToString();
                // 0 maps to Folder; 1 and any other integer map to Collection.
                switch (int.Parse(dr[FolderCollectionItem.Field.Type.ToString()].ToString()))
                {
                    case 0:
                        c.Type = FolderCollectionItem.ObjectType.Folder;
                        break;
                    case 1:
                        c.Type = FolderCollectionItem.ObjectType.Collection;
                        break;
                    default:
                        c.Type = FolderCollectionItem.ObjectType.Collection;
                        break;
                }
                c.Name = dr[FolderCollectionItem.Field.Name.ToString()].ToString();
                // TryParse leaves 0 when the column is empty or not a number, so FolderType
                // defaults to 0 instead of throwing.
                int foldertype = 0;
                int.TryParse(dr[FolderCollectionItem.Field.FolderType.ToString()].ToString(), out foldertype);
                c.FolderType = foldertype;
                // A DBNull value becomes an empty string through ToString.
                c.FolderID = dr[FolderCollectionItem.Field.FolderID.ToString()].ToString();
                
                                
                list.Add(c);
            }
            dt.Dispose();

            return list.AsReadOnly();
        }

        public static IList<FolderCollectionItem> GetAll()
        {
            return GetAll((SelectQueryBuilder)null);
        }

        public static FolderCollectionItem GetItem(int id)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(FolderCollectionItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id);
            IList<FolderCollectionItem> items = GetAll(qb);

            // When several rows match, the first row returned by the query is used.
            if (items.Count > 0)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        public static FolderCollectionItem GetItem(string identifierName)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(FolderCollectionItem.Field.IdentifierName.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, identifierName);
            IList<FolderCollectionItem> items = GetAll(qb);

            if (items.Count > 0)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 0 means not found; AddNew and FolderCollectionItem.Save depend on this.
        /// </summary>
        public static int GetItemID(string identifierName)
        {
            FolderCollectionItem i = GetItem(identifierName);
            if (i == null) return 0;
            else return i.Id;
        }

        /// <summary>
        /// Returns an empty string when no row has this identifier.
        /// </summary>
        public static string GetName(string identifierName)
        {
            FolderCollectionItem i = GetItem(identifierName);
            if (i == null) return string.Empty;
            else return i.Name;
        }

        /// <summary>
        /// Only the empty string is rejected; null passes this check. Type is stored as the integer
        /// value of objectType.
        /// </summary>
        public static FolderCollectionItem AddNew(string identifierName, FolderCollectionItem.ObjectType objectType, string Name, string folderID, int folderType)
        {
            if (identifierName == "")
                throw new ArgumentException("Missing value for parameter!", "identifierName");

            if (GetItemID(identifierName) > 0) throw new System.Data.DuplicateNameException(string.Format("FolderCollection already exists! (identifierName: {0})", identifierName));
            
            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            
            qb.SetField(FolderCollectionItem.Field.IdentifierName.ToString(), identifierName);
            qb.SetField(FolderCollectionItem.Field.Type.ToString(), (int)objectType);
            qb.SetField(FolderCollectionItem.Field.Name.ToString(), Name);
            qb.SetField(FolderCollectionItem.Field.FolderID.ToString(), folderID);
            qb.SetField(FolderCollectionItem.Field.FolderType.ToString(), folderType);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("FolderCollection created! (Name: {0})", Name));
            
            // Reads the new row back so the result carries the Id the insert produced.
            return GetItem(identifierName);
        }
        #endregion
    }
}
