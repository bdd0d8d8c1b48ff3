/*
 * Code-behind for the log page, whose load handler does nothing.
 */
using System;

namespace GarneRel.UI.Pages.Log
{
	public class Default : Core.UI.BasePage
	{
		protected void Page_Load( object sender, EventArgs e )
		{
		}
	}
}
