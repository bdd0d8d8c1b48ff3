/*
 * Loads user rows from a database table into UserItem objects, optionally narrowed by ConfigMgr
 * role-based access for the current web user, and filters an in-memory user list with a RadFilter
 * expression. GetAll builds and runs the SELECT, gathers the allowed ResourceIDs, then maps each
 * allowed row field by field. The lookup methods add one WHERE condition to GetAll and return a
 * user only when exactly one row comes back. GetFilteredUsers fills the thread-static portalUsers,
 * fires the filter, and reads portalUsersFiltered, which the event handler
 * testFilter_ApplyExpressions writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class User
    {
		private static Telerik.Web.UI.RadGrid testGrid;
		/// <summary>
		/// One helper, built once from the configured connection string, runs every query this
		/// class issues.
		/// </summary>
		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		private static string TableName = UserItem.TableName;
		/// <summary>
		/// ThreadStatic gives each thread its own copy, so filter calls on different threads do not
		/// share these lists; both start out null on every thread.
		/// </summary>
		[ThreadStatic]
		private static IList<UserItem> portalUsersFiltered = null;
		[ThreadStatic]
		private static IList<UserItem> portalUsers = null;

		#region Methods

		/// <summary>
		/// Callers may pass a query with WHERE conditions already added; this method sets the
		/// table, so callers must not.
		/// </summary>
		public static IList<UserItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means an unconditioned select over the whole table.
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<UserItem> Items = new List<UserItem>();

            DataTable Data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

			//Get users from ConfigMgr (RBAC) that the logged in user has access to
			var limitToAllowedResourceIDs = new HashSet<string>();
			bool filterUsersBasedOnRbac = Settings.ConfigMgr_UseRBAC;
			// RBAC filtering needs a web request with a user; outside one, the allowed set stays
			// empty.
			if (filterUsersBasedOnRbac && HttpContext.Current != null && HttpContext.Current.User != null)
			{
				var adminIDs = Admin.GetAllAdminIDs(HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
				// With no admin IDs, the allowed set stays empty, and every row is then rejected
				// below.
				if (adminIDs.Count > 0)
				{
					var cmAllowedUsers = ConfigMgr.Query.GetAllAllowedUsers(adminIDs);

					Logging.AddNew(Core.LogType.Computer, "Found " + cmAllowedUsers.Rows.Count + " users allowed for the user '" + HttpContext.Current.User.Identity.Name + "' based on ConfigMgr RBAC.", Core.LogLevel.Debug, "System");

					foreach (DataRow record in cmAllowedUsers.Rows)
					{
						// A HashSet keeps each ResourceID once and makes the per-row Contains
						// check a fast lookup.
						limitToAllowedResourceIDs.Add(record["ResourceID"].ToString());
					}
				}
			}

            foreach (DataRow record in Data.Rows)
            {
				// ***** RBAC *****
				var objectIsAllowed = true;
				// With RBAC on and a non-empty allowed set, a row with an empty ResourceID is
				// kept, and a row is dropped only when its ResourceID is missing from the set. For
				// example, with the set {"5","9"}, rows with ResourceID "9" or "" are kept and "7"
				// is dropped. With RBAC on and an empty set, every row is dropped. With RBAC off,
				// every row is kept.
				if (filterUsersBasedOnRbac && limitToAllowedResourceIDs.Count > 0)
				{
					string objectResourceID = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.ResourceID.ToString()].ToString()))
					{
						objectResourceID = record[UserItem.Field.ResourceID.ToString()].ToString();
						if (!limitToAllowedResourceIDs.Contains(objectResourceID))
						{
							objectIsAllowed = false;
						}
					}
				}
				else if (filterUsersBasedOnRbac)
				{
					objectIsAllowed = false;
				}
				// ***************

				if (objectIsAllowed)
				{

					// int.Parse throws on a non-numeric ID and aborts the whole read.
					int Id = int.Parse(record[UserItem.Field.ID.ToString()].ToString());
					UserItem Item = new UserItem(Id);

					Item.Name = record[UserItem.Field.Name.ToString()].ToString();

					string domain = string.Empty;
					// A database NULL comes out of ToString as an empty string, so null columns
					// become "". The same pattern repeats for each string field below.
					if (!string.IsNullOrEmpty(record[UserItem.Field.Domain.ToString()].ToString()))
						domain = record[UserItem.Field.Domain.ToString()].ToString();
					Item.Domain = domain;

					string resourceID = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.ResourceID.ToString()].ToString()))
					{
						resourceID = record[UserItem.Field.ResourceID.ToString()].ToString();
					}
					Item.ResourceID = resourceID;

					string UPN = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.UPN.ToString()].ToString()))
					{
						UPN = record[UserItem.Field.UPN.ToString()].ToString();
					}
					Item.UPN = UPN;

					string uniqueName = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.UniqueName.ToString()].ToString()))
					{
						uniqueName = record[UserItem.Field.UniqueName.ToString()].ToString();
					}
					Item.UniqueName = uniqueName;

					string SID = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.SID.ToString()].ToString()))
					{
						SID = record[UserItem.Field.SID.ToString()].ToString();
					}
					Item.SID = SID;

					string fullname = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.FullName.ToString()].ToString()))
					{
						fullname = record[UserItem.Field.FullName.ToString()].ToString();
					}
					Item.FullName = fullname;

					string distinguishedName = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.DistinguishedName.ToString()].ToString()))
					{
						distinguishedName = record[UserItem.Field.DistinguishedName.ToString()].ToString();
					}
					Item.DistinguishedName = distinguishedName;

					string mail = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.Mail.ToString()].ToString()))
					{
						mail = record[UserItem.Field.Mail.ToString()].ToString();
					}
					Item.Mail = mail;

					Guid cloudUserID = Guid.Empty;
					// If the text is not a valid Guid, TryParse leaves Guid.Empty, so a missing
					// cloud ID never throws.
					Guid.TryParse(record[UserItem.Field.CloudUserID.ToString()].ToString(), out cloudUserID);
					Item.CloudUserID = cloudUserID;

					string primaryComputer = string.Empty;
					if (!string.IsNullOrEmpty(record[UserItem.Field.PrimaryComputer.ToString()].ToString()))
					{
						primaryComputer = record[UserItem.Field.PrimaryComputer.ToString()].ToString();
					}
					Item.PrimaryComputer = primaryComputer;

					Items.Add(Item);
				}
            }
            Data.Dispose();
            // Callers get a read-only wrapper and cannot add or remove users.
            return Items.AsReadOnly();
        }


        public static IList<UserItem> GetAll()
        {
            return GetAll(null);
        }


        /// <summary>
        /// Returns null when no row matches, when several rows match, or when RBAC hides the row.
        /// </summary>
        public static UserItem GetItem(int id)
        {
            SelectQueryBuilder Query = new SelectQueryBuilder();

            Query.AddWhere(UserItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<UserItem> users = GetAll(Query);
            if (users.Count == 1)
            {
                return users[0];
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// The integer is compared against the ResourceID column. As in GetAll, RBAC can hide the
        /// match and make this return null.
        /// </summary>
        public static UserItem GetFromResourceId(int resourceId)
        {
            SelectQueryBuilder Query = new SelectQueryBuilder();

            Query.AddWhere(UserItem.Field.ResourceID.ToString(), Comparison.Equals, resourceId);

            IList<UserItem> users = GetAll(Query);
            if (users.Count == 1)
            {
                return users[0];
            }
            else
            {
                return null;
            }
        }


        public static UserItem GetFromSID(string SID)
        {
            SelectQueryBuilder Query = new SelectQueryBuilder();

            Query.AddWhere(UserItem.Field.SID.ToString(), Comparison.Equals, SID);

            IList<UserItem> users = GetAll(Query);
            if (users.Count == 1)
            {
                return users[0];
            }
            else
            {
                return null;
            }
        }


		public static UserItem GetItem(string name)
		{
			SelectQueryBuilder Query = new SelectQueryBuilder();

			Query.AddWhere(UserItem.Field.Name.ToString(), Comparison.Equals, name);

			IList<UserItem> users = GetAll(Query);
			if (users.Count == 1)
			{
				return users[0];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// 0 stands for "not found or not unique", because GetItem returns null in both cases.
		/// </summary>
		public static int GetItemID(string name)
		{
			UserItem item = GetItem(name);
			if (item == null)
				return 0;
			else
				return item.Id;
		}


		/// <summary>
		/// Used by AddNew for both the duplicate check and the re-read after the insert.
		/// </summary>
		private static UserItem GetFromUPN(string upn)
		{
			SelectQueryBuilder Query = new SelectQueryBuilder();

			Query.AddWhere(UserItem.Field.UPN.ToString(), Comparison.Equals, upn);

			IList<UserItem> users = GetAll(Query);
			if (users.Count == 1)
				return users[0];
			return null;
		}


		/// <summary>
		/// Inserts a row with only the UPN column set, then reads it back through GetFromUPN.
		/// </summary>
		public static UserItem AddNew(string userPrincipalName)
		{
			// The empty string is rejected here; any other value goes on to the duplicate check.
			if (userPrincipalName == "")
				throw new ArgumentException("Missing value for parameter!", "userPrincipalName");

			// The check goes through GetAll, so it sees only rows that pass the RBAC filter.
			if (GetFromUPN(userPrincipalName) != null)
				throw new DuplicateNameException(string.Format("{0} already exists! (UPN: {1})", TableName, userPrincipalName));

			InsertQueryBuilder Query = new InsertQueryBuilder();
			Query.Table = string.Format("[{0}]", TableName);

			Query.SetField(UserItem.Field.UPN.ToString(), userPrincipalName);

			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.System, string.Format("{0} created! (UPN: {1})", TableName, userPrincipalName));

			// The returned item is whatever GetFromUPN finds after the insert, so it is null if no
			// single visible row matches.
			return GetFromUPN(userPrincipalName);
		}

		
		//RadGrid Filters
		//https://docs.telerik.com/devtools/aspnet-ajax/controls/filter/server-side-filtering
		//https://www.telerik.com/forums/radfilter-for-grid--parsing-applying-filter-exp-string-to-object-list
		//https://community.telerik.com/aspnet-ajax/f/158/t/83387#319324
		public static object GetFilteredUsers(string expression, IList<UserItem> allUsers)
		{
			try
			{
				// Both lists are reset first, so a result left from an earlier call on the same
				// thread is never returned.
				portalUsersFiltered = null;
				portalUsers = null;
				Core.Logging.Trace(Core.LogLevel.Debug, "Initializing filter (GetFilteredUsers).");
				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start();

				var filter = new Telerik.Web.UI.RadFilter();

				// The handler runs when FireApplyCommand is called and writes the result into
				// portalUsersFiltered.
				filter.ApplyExpressions += new EventHandler<Telerik.Web.UI.RadFilterApplyExpressionsEventArgs>(testFilter_ApplyExpressions);

				// These editors declare the field names the loaded expression can refer to, all
				// typed as strings. The names must match UserItem property names, because the
				// generated predicate is run against UserItem objects.
				Telerik.Web.UI.RadFilterTextFieldEditor Name = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(Name);
				Name.FieldName = "Name";
				Name.DataType = typeof(string);
				Telerik.Web.UI.RadFilterTextFieldEditor FullName = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(FullName);
				FullName.FieldName = "FullName";
				FullName.DataType = typeof(string);
				Telerik.Web.UI.RadFilterTextFieldEditor Domain = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(Domain);
				Domain.FieldName = "Domain";
				Domain.DataType = typeof(string);
				Telerik.Web.UI.RadFilterTextFieldEditor ResourceID = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(ResourceID);
				ResourceID.FieldName = "ResourceID";
				ResourceID.DataType = typeof(string);
				Telerik.Web.UI.RadFilterTextFieldEditor UniqueName = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(UniqueName);
				UniqueName.FieldName = "UniqueName";
				UniqueName.DataType = typeof(string);
				Telerik.Web.UI.RadFilterTextFieldEditor DistinguishedName = new Telerik.Web.UI.RadFilterTextFieldEditor();
				filter.FieldEditors.Add(DistinguishedName);
				DistinguishedName.FieldName = "DistinguishedName";
				DistinguishedName.DataType = typeof(string);

				// With no list passed in, the users come from GetAll, so RBAC filtering applies to
				// them.
				if (allUsers == null)
				{
					Core.Logging.Trace(Core.LogLevel.Debug, "Getting user list from database (GetFilteredUsers)");
					portalUsers = Core.DAL.User.GetAll();
				}
				else
				{
					Core.Logging.Trace(Core.LogLevel.Debug, "User list being passed as parameter (GetFilteredUsers)");
					portalUsers = allUsers;
				}

				filter.RootGroup.Expressions.Clear();
				// The saved filter settings string is loaded into the empty root group.
				filter.LoadSettings(expression);
				Core.Logging.Trace(Core.LogLevel.Debug, "Firing filter (GetFilteredUsers)");
				filter.FireApplyCommand();
				
				// If the handler did not set portalUsersFiltered, this Count read throws and the
				// catch below returns null.
				int count = portalUsersFiltered.Count;
				Core.Logging.Trace(Core.LogLevel.Debug, "Filter applied. " + count + " users returned.");

				stopWatch.Stop();
				Core.Logging.Trace(Core.LogLevel.Debug, "Returning filtered list (GetFilteredUsers). Filtering took " + stopWatch.ElapsedMilliseconds + " msecs.");
				return portalUsersFiltered;
			}
			catch (Exception ex)
			{
				// Any failure is logged, and the caller gets null rather than an exception.
				Core.Logging.AddNew(Core.LogType.User, "Error filtering resources (GetFilteredUsers) " + ex.Message, LogLevel.Error);
				Core.Logging.Trace(Core.LogLevel.Debug, "Error filtering resources (GetFilteredUsers) " + ex.Message);
				return null;
			}
		}

		
		/// <summary>
		/// Turns the filter's expression tree into a Dynamic LINQ string and applies it to
		/// portalUsers, which GetFilteredUsers must set before firing.
		/// </summary>
		public static void testFilter_ApplyExpressions(object sender, Telerik.Web.UI.RadFilterApplyExpressionsEventArgs e)
		{
			Telerik.Web.UI.RadFilterDynamicLinqQueryProvider dynamicLinqProvider = new Telerik.Web.UI.RadFilterDynamicLinqQueryProvider();

			dynamicLinqProvider.ProcessGroup(e.ExpressionRoot);

			// An empty result means the filter has no conditions, so the whole list passes
			// through.
			if (dynamicLinqProvider.Result != string.Empty)
			{
				var where = dynamicLinqProvider.Result;
				where = where.Replace("<>", "!=");
				// The Dynamic LINQ Where parses the string into a predicate over UserItem
				// properties and throws if the string does not parse.
				List<UserItem> users = portalUsers.AsQueryable().Where(where).ToList();
				portalUsersFiltered = users;
			}
			else
			{
				// The unfiltered list itself is stored here, not a copy.
				portalUsersFiltered = portalUsers;
			}
		}


		#endregion
	}
}
