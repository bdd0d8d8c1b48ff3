/*
 * Shows every event log entry that shares the thread ID from the query string, oldest first, and
 * selects the entry whose ID matches the ID parameter. Page_Load reads both parameters into
 * fields, and the grid's NeedDataSource and ItemDataBound handlers then read those fields. Rows
 * are coloured red for errors or green when the message mentions success.
 */
using System;
using System.Drawing;
using GarneRel.Core;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Log
{
	public class Details : Core.UI.BaseDialog
	{
		protected RadAjaxManagerProxy RadAjaxManagerLogViewDetails_Proxy;
		protected RadAjaxLoadingPanel RadAjaxLoadingPanelLogDetails;
		protected RadGrid RadGridLogDetails;

		private string threadID = string.Empty;
		private string callerID = string.Empty;

		protected void Page_Load( object sender, EventArgs e )
		{
			if ( Request.QueryString[ "threadId" ] != null )
				threadID = Request.QueryString[ "threadId" ].ToString();

			if ( Request.QueryString[ "ID" ] != null )
				callerID = Request.QueryString[ "ID" ].ToString();
		}

		#region Grid
		protected void RadGridLogDetails_NeedDataSource( object sender, GridNeedDataSourceEventArgs e )
		{
			SelectQueryBuilder builder = new SelectQueryBuilder();

			// Without a threadId there is no where clause, and the builder gets TopRecords = 0
			// instead.
			if ( threadID != string.Empty )
			{
				builder.AddWhere( EventLogItem.Field.ThreadID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, threadID );
				builder.AddOrderBy( EventLogItem.Field.CreatedDate.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Ascending );
				// ID breaks ties between entries that have the same creation time.
				builder.AddOrderBy( EventLogItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Sorting.Ascending );
			}
			else
				builder.TopRecords = 0;

			RadGridLogDetails.DataSource = Logging.GetAll( builder );
		}

		protected void RadGridLogDetails_ItemDataBound( object sender, GridItemEventArgs e )
		{
			if ( e.Item is GridDataItem )
			{
				GridDataItem item = e.Item as GridDataItem;

				string itemLevel = item[ "Level" ].Text;
				string itemMessage = item[ "Message" ].Text;

				// The error level takes priority over the success colouring, and both checks
				// ignore case. "succes" also matches "success" and "successful".
				if ( itemLevel.ToLower() == "error" )
				{
					item.BackColor = Color.FromArgb( 255, 51, 51 );
					item.ForeColor = Color.White;
				}
				else if ( itemMessage.ToLower().IndexOf( "succes" ) > -1 || itemMessage.ToLower().IndexOf( "succeed" ) > -1 )
				{
					item.BackColor = Color.FromArgb( 85, 204, 51 );
					item.ForeColor = Color.White;
				}

				// Multi-line messages are rendered with HTML line breaks in the grid cell.
				item[ "Message" ].Text = itemMessage.Replace( System.Environment.NewLine, "<br/>" );

				// The ID cell text and the ID query value are compared as plain strings.
				if ( item[ "ID" ].Text == callerID )
				{
					e.Item.Selected = true;
				}
			}
		}
		#endregion
	}
}
