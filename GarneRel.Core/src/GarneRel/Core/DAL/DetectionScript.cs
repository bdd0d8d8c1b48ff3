using System;
using System.Collections.Generic;

using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access layer object which contains wrappers for methods related to detection script items
    /// </summary>
    public class DetectionScript
    {
        /// <summary>
        /// One helper, built from the configured connection string, is shared by every call in this
        /// class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = DetectionScriptItem.TableName;

        /// <summary>
        /// Returns all detection script item records which match the selection criteria given.
        /// </summary>
        /// <param name="selectStatement">Selection criteria</param>
        /// <returns>Returns a collection of detection script item records</returns>
        public static IList<DetectionScriptItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // Unlike the other DAL classes, this method is public. A null builder reads every row.
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // Callers supply only conditions. The bracketed table name is always set here.
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            List<DetectionScriptItem> returnList = new List<DetectionScriptItem>();

            DataTable returnTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow returnRow in returnTable.Rows)
            {
                // The ID is parsed strictly, so a row whose ID is not an integer makes the whole
                // read throw.
                int id = int.Parse(returnRow[DetectionScriptItem.Field.ID.ToString()].ToString());

                DetectionScriptItem returnItem = new DetectionScriptItem(id);
                returnItem.Name = returnRow[DetectionScriptItem.Field.Name.ToString()].ToString();
                returnItem.Type = returnRow[DetectionScriptItem.Field.Type.ToString()].ToString();
                returnItem.Description = returnRow[DetectionScriptItem.Field.Description.ToString()].ToString();
                returnItem.Owner = returnRow[DetectionScriptItem.Field.Owner.ToString()].ToString();
                // All text columns are read through ToString(), so a database null arrives as an
                // empty string.
                returnItem.Content = returnRow[DetectionScriptItem.Field.Content.ToString()].ToString();

                returnList.Add(returnItem);
            }

            // The rows have already been copied into items, so the table is released before
            // returning.
            returnTable.Dispose();

            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Returns all detection script item records.
        /// </summary>
        /// <returns>Returns a collection of detection script item records</returns>
        public static IList<DetectionScriptItem> GetAll()
        {
            return GetAll(null);
        }

        #region GetItem
        /// <summary>
        /// Gets the detection script item with the identifier given.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Detection script item</returns>
        public static DetectionScriptItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(DetectionScriptItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DetectionScriptItem> returnList = GetAll(selectStatement);

            // Exactly one match is required here. Zero matches, or several, return null.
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
        /// Gets the detection script item with the name given.
        /// </summary>
        /// <param name="name">Name of wanted item</param>
        /// <returns>Detection script item</returns>
        public static DetectionScriptItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(DetectionScriptItem.Field.Name.ToString(), Comparison.Equals, name);

            IList<DetectionScriptItem> returnList = GetAll(selectStatement);

            // Returns null unless exactly one script has this name.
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
        /// Returns the unique identifier related to the detection script with the name given.
        /// </summary>
        /// <param name="name">Name of detection script</param>
        /// <returns>Unique identifier</returns>
        public static int GetItemID(string name)
        {
            DetectionScriptItem pkg = GetItem(name);

            // Returns 0 when the name does not resolve to exactly one script.
            if (pkg == null)
                return 0;
            else
                return pkg.Id;
        }

        /// <summary>
        /// Returns detection scripts from fields
        /// </summary>
        /// <param name="field">Field name of field make match</param>
        /// <param name="operator">Comparison operator</param>
        /// <param name="compareValue">Value to compare with</param>
        /// <returns>Collection of detection script item records</returns>
        public static IList<DetectionScriptItem> GetByField(DetectionScriptItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The enum member's name is used as the column, so only the columns listed in Field
            // can be matched.
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(selectStatement);
        }
        #endregion

        #region AddNew
        /// <summary>
        /// Adds a new detection script record with the given name, type and content.
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="type">Type</param>
        /// <param name="content">Content</param>
        /// <returns>Newly created detection script item</returns>
        public static DetectionScriptItem AddNew(string name, string type, string content)
        {
            // Only the empty string is rejected here.
            if (name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            // Names must be unique because the new row is read back by name below.
            if (GetItemID(name) > 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(DetectionScriptItem.Field.Name.ToString(), name);
            insertStatement.SetField(DetectionScriptItem.Field.Type.ToString(), type);
            // Only name, type and content are inserted. Description and Owner are not set by this
            // method.
            insertStatement.SetField(DetectionScriptItem.Field.Content.ToString(), content);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1} / Type: {2})", TableName, name, type));

            // Reading the row back by name is the only way this method learns the new id.
            return GetItem(name);
        }

        #endregion
    }
}
