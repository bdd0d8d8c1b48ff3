using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using QueryBuilder = CodeEngine.Framework.QueryBuilder;
using GarneRel.Core.DAL;

namespace GarneRel.Core.SoftwareOrder
{
    /// <summary>
    /// This class contains all static methods for interacting with the Support_MailTemplateStrings table in the database
    /// </summary>
    public class MailTemplateString
    {
        /// <summary>
        /// This helper is shared by every call and built from the connection string once, when the
        /// type is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        // This class is a tranlation of the Table_name table
        private static string TableName = MailTemplateStringItem.TableName;
        
        /// <summary>
        /// Get all MailTemplateString objects
        /// </summary>
        /// <param name="selectStatement">Optional SelectQueryBuilder with specific arguments for select statement</param>
        /// <returns>Returns all MailTemplateString objects</returns>
        public static IList<MailTemplateStringItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();
            // The table is set here, so callers only add WHERE conditions.
            selectStatement.SelectFromTable("[" + TableName + "]");
            List<MailTemplateStringItem> MailTemplateStrings = new List<MailTemplateStringItem>();
            DataTable MailTemplateStringsTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow row in MailTemplateStringsTable.Rows)
            {
                // The ID and LCID columns are parsed from text. A DBNull value in either column
                // makes int.Parse throw.
                int ID = int.Parse(row[MailTemplateStringItem.Field.ID.ToString()].ToString());
                MailTemplateStringItem MailTemplateString = new MailTemplateStringItem(ID);
                MailTemplateString.Type = row[MailTemplateStringItem.Field.Type.ToString()].ToString();
                MailTemplateString.LCID = int.Parse(row[MailTemplateStringItem.Field.LCID.ToString()].ToString());
                MailTemplateString.EnglishString = row[MailTemplateStringItem.Field.EnglishString.ToString()].ToString();
                MailTemplateString.LocalizedString = row[MailTemplateStringItem.Field.LocalizedString.ToString()].ToString();

                MailTemplateStrings.Add(MailTemplateString);
            }
            MailTemplateStringsTable.Dispose();
            // The list is returned read-only, so callers cannot add items to the result.
            return MailTemplateStrings.AsReadOnly();
        }

        /// <summary>
        /// Overloaded: Get all MailTemplateString objects
        /// </summary>
        /// <returns>Returns all MailTemplateString objects</returns>
        public static IList<MailTemplateStringItem> GetAll() { return GetAll(null); }

        /// <summary>
        /// Returns a MailTemplateStringItem object with the ID specified
        /// </summary>
        /// <param name="ID">ID of the MailTemplateStringItem</param>
        /// <returns>MailTemplateStringItem or null</returns>
        public static MailTemplateStringItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(MailTemplateStringItem.Field.ID.ToString(), QueryBuilder.Enums.Comparison.Equals, id);
            IList<MailTemplateStringItem> itemList = GetAll(selectStatement);
            // Zero matches and more than one match both return null. Duplicate IDs are treated as
            // not found.
            if (itemList.Count == 1)
                return itemList[0];
            else return null;
        }

        /// <summary>
        /// Returns the a MailTemplateStringItem object with criteria Type = string type, LCID = string LCID and EnglishString like string
        /// </summary>
        /// <param name="type">Type, part of select criteria</param>
        /// <param name="LCID">LCID, part of select criteria</param>
        /// <param name="englishString">EnglishString, part of select criteria</param> 
        /// <returns>MailTemplateStringItem or null</returns>
        public static MailTemplateStringItem GetItem(string type, int LCID, string englishString)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(MailTemplateStringItem.Field.Type.ToString(), QueryBuilder.Enums.Comparison.Equals, type);
            selectStatement.AddWhere(MailTemplateStringItem.Field.LCID.ToString(), QueryBuilder.Enums.Comparison.Equals, LCID);
            selectStatement.AddWhere(MailTemplateStringItem.Field.EnglishString.ToString(), QueryBuilder.Enums.Comparison.Equals, englishString);
            IList<MailTemplateStringItem> itemList = GetAll(selectStatement);
            // The key is the triple of type, LCID and English string. AddNew refuses to create a
            // duplicate triple, and this lookup needs exactly one match.
            if (itemList.Count == 1)
                return itemList[0];
            else return null;
        }

        /// <summary>
        /// Returns the a string with localized string from MailTemplateStringItem object with criteria Type = type, LCID = LCID and EnglishString like englishString
        /// </summary>
        /// <param name="type">Type, part of select criteria</param>
        /// <param name="LCID">LCID, part of select criteria</param>
        /// <param name="englishString">EnglishString, part of select criteria</param>
        /// <returns></returns>
        public static string GetItemString(string type, int LCID, string englishString)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(MailTemplateStringItem.Field.Type.ToString(), QueryBuilder.Enums.Comparison.Equals, type);
            selectStatement.AddWhere(MailTemplateStringItem.Field.LCID.ToString(), QueryBuilder.Enums.Comparison.Equals, LCID);
            selectStatement.AddWhere(MailTemplateStringItem.Field.EnglishString.ToString(), QueryBuilder.Enums.Comparison.Equals, englishString);
            IList<MailTemplateStringItem> itemList = GetAll(selectStatement);
            // Callers get null when the text is missing, and string.Format writes null as an empty
            // string. A missing template row therefore leaves a blank in the mail instead of an
            // error.
            if (itemList.Count == 1)
                return itemList[0].LocalizedString;
            else return null;
        }

        /// <summary>
        /// Returns the ID from MailTemplateStringItem object with criteria Type = type, LCID = LCID and EnglishString like englishString
        /// </summary>
        /// <param name="type">Type, part of select criteria</param>
        /// <param name="LCID">LCID, part of select criteria</param>
        /// <param name="englishString">EnglishString, part of select criteria</param>
        /// <returns>int or 0</returns>
        public static int GetItemID(string type, int LCID, string englishString)
        {
            MailTemplateStringItem item = GetItem(type, LCID, englishString);
            // Zero means not found, which relies on stored IDs being greater than 0.
            if (item == null) return 0;
            else return item.Id;
        }

        /// <summary>
        /// Get MailTemplateStringItem by field and value
        /// </summary>
        /// <param name="field">MailTemplateStringItem.Field field</param>
        /// <param name="operator">QueryBuilder.Enums.Comparison operator</param>
        /// <param name="compareValue">Value to compare with</param>
        /// <returns>All MailTemplateStringItem objects that is found</returns>
        public static IList<MailTemplateStringItem> GetByField(MailTemplateStringItem.Field field, QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns one culture for each distinct LCID stored in the table. An LCID that .NET does
        /// not know makes GetCultureInfo throw.
        /// </summary>
        public static List<System.Globalization.CultureInfo> GetInstalledLanguages()
        {
            System.Collections.Generic.List<CultureInfo> result = new System.Collections.Generic.List<CultureInfo>();
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");
            selectStatement.Distinct = true;
            selectStatement.SelectColumn(MailTemplateStringItem.Field.LCID.ToString());
            DataTable dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow row in dataTable.Rows)
            {
                CultureInfo culture = CultureInfo.GetCultureInfo(int.Parse(row["LCID"].ToString()));
                result.Add(culture);
            }
            return result;
        }
        
        /// <summary>
        /// Add new MailTemplateStringItem
        /// </summary>
        /// <param name="type">Type of MailTemplateStringItem</param>
        /// <param name="LCID">LCID of MailTemplateStringItem</param>
        /// <param name="englishString">Whats the string in 1033 - English </param>
        /// <param name="localizedString">whats the translated string in the localized culture</param>
        /// <returns>New MailTemplateStringItem</returns>
        public static MailTemplateStringItem AddNew(string type, int LCID, string englishString, string localizedString)
        {
            // Throw exception if missing type argument
            if (type == "")
                throw new ArgumentException("Missing value for parameter!", "Type");

            // Throw exception if missing Engklish string refernce to look up
            if (englishString == "")
                throw new ArgumentException("Missing value for parameter!", "EnglishString");

            // Throw exception if MailTemplateStringItem already excists
            if (GetItemID(type, LCID, englishString) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Type: {1}, LCID: {2}, EnglishString: {3})", TableName, type, LCID.ToString(), englishString));

            // Insert MailTemplateStringItem
            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(MailTemplateStringItem.Field.Type.ToString(), type);
            qb.SetField(MailTemplateStringItem.Field.LCID.ToString(), LCID);
            qb.SetField(MailTemplateStringItem.Field.EnglishString.ToString(), englishString);
            qb.SetField(MailTemplateStringItem.Field.LocalizedString.ToString(), localizedString);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            // Create log
            Logging.AddNew(LogType.System, string.Format("{0} created!", TableName));

            // Return new item
            return GetItem(type, LCID, englishString);
        }

        /// <summary>
        /// Copies every string of the source language to the target language, keeping the localized
        /// text. The first string that already exists in the target throws DuplicateNameException
        /// and stops the copy, and the strings copied before it stay in place.
        /// </summary>
        public static void Clone(int sourceLCID, int targetLCID)
        {
            IList<MailTemplateStringItem> sourceItems = GetByField(MailTemplateStringItem.Field.LCID, QueryBuilder.Enums.Comparison.Equals, sourceLCID);
            foreach (MailTemplateStringItem sourceItem in sourceItems)
            {
                AddNew(sourceItem.Type, targetLCID, sourceItem.EnglishString, sourceItem.LocalizedString);
            }
        }
    }
}
