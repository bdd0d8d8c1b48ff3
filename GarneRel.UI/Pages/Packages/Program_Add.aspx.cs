/*
 * Asks for a program name in a dialog. If the name is not in the comma-separated "exclude" query
 * list, the window closes and returns that name; otherwise a warning is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Packages
{
    public class Program_Add : BaseDialog
    {
        protected Label LabelAddProgramDesc;
        protected RadTextBox RadTextBoxName;
        protected RadButton RadButtonOK;
        protected RadButton RadButtonCancel;

        private List<string> excludeList = new List<string>();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The list is rebuilt from the query string on every load. "a, b" yields "a" and " b",
            // keeping the space.
            string listItems = Request.QueryString["exclude"] != null ? Request.QueryString["exclude"].ToString() : string.Empty;
            if (listItems != string.Empty) excludeList = listItems.Split(',').ToList();
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            // The check is exact and case-sensitive, so "App" and "app" count as different names.
            if (!excludeList.Contains(RadTextBoxName.Text))
            {
                GUI.CloseRadWindow(Page, RadTextBoxName.Text);
            }
            else
            {
                gui.ShowNotification("A program with the name '" + RadTextBoxName.Text + "' already exists", GUI.RadAlertIconType.Warning, Page);
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
