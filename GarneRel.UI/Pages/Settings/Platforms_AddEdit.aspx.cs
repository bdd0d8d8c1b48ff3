/*
 * Dialog that adds a platform to the Core.Settings.Platforms table, or renames one, and can make
 * it the default platform. The id query value is the row's position in that table, as passed by
 * the platform list; -1 means a new entry. A new name is rejected if it already appears in the
 * first column. Otherwise the table is copied into a new two-column table, and the new row is
 * appended with the name stored as both Text and Value.
 */
using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.Core.SCCM.Deploy;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Web.UI.WebControls;
using System.Data;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Platforms_AddEdit : BaseDialog
    {
        private int itemId = -1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // TryParse sets itemId to 0 when the value is not a number, which selects the first
            // row for editing.
            if (Request.QueryString["id"] != null)
                int.TryParse(Request.QueryString["id"], out itemId);

            if (!Page.IsPostBack)
            {
                if (itemId != -1)
                {
                    //Edit
                    this.HeaderTitle = "Edit Platfom";
                    LoadControls();
                }
                else
                {
                    //New
                    this.HeaderTitle = "Add Platform";
                }

                Session["Category"] = "Settings";
            }
        }

        private void LoadControls()
        {
            ButtonCancel.Visible = true;
            DataRowCollection dr = Core.Settings.Platforms.Rows;
            // The text box is filled from the Value column, while saving writes column 0. The
            // checkbox shows whether that value equals the default platform.
            TextBoxPlatform.Text = dr[itemId]["Value"].ToString();

            if (dr[itemId]["Value"].ToString() == Core.Settings.DefaultPlatform)
                CheckBoxDefaultPlatform.Checked = true;
            else
                CheckBoxDefaultPlatform.Checked = false;
        }

        protected void ButtonAddPlatforms_Click(object sender, EventArgs e)
        {
            bool cancel = false;
            try
            {
                if (itemId != -1)
                {
                    //Edit
                    DataRowCollection dr = Core.Settings.Platforms.Rows;
                    // An edit changes only the first column and does not test for duplicates.
                    dr[itemId][0] = TextBoxPlatform.Text;
                    Core.Settings.Platforms = dr[itemId].Table;
                }
                else
                {      
                    //New
                    DataRowCollection dr = Core.Settings.Platforms.Rows;
                    // The comparison is exact and case-sensitive against column 0, so "x64" does
                    // not match "X64".
                    foreach (DataRow row in dr)
                    {
                        if (row[0].ToString() == TextBoxPlatform.Text)
                        {
                            cancel = true;
                            gui.ShowNotification("A platform with that name already exists.", GUI.RadAlertIconType.Warning, this.Page);
                        }
                    }

                    if (!cancel)
                    {
                        // Rebuilding copies the first two columns of every existing row into a new
                        // table with columns Text and Value, then appends the new entry.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("Text");
                        dt.Columns.Add("Value");

                        foreach (DataRow row in dr)
                        {
                            DataRow nrow = dt.NewRow();

                            nrow[0] = row[0];
                            nrow[1] = row[1];
                            dt.Rows.Add(nrow);
                        }

                        DataRow drNew = dt.NewRow();
                        drNew[0] = TextBoxPlatform.Text;
                        drNew[1] = TextBoxPlatform.Text;
                        dt.Rows.Add(drNew);

                        Core.Settings.Platforms = dt;
                    }
                }

                if(!cancel)
                {
                    // Only a checked box changes DefaultPlatform; unchecking it leaves an existing
                    // default as it is.
                    if (CheckBoxDefaultPlatform.Checked)
                        Core.Settings.DefaultPlatform = TextBoxPlatform.Text;

                    GUI.CloseRadWindow(this.Page);
                }             
            }
            catch (Exception ex)
            {
                // Any exception, such as an itemId beyond the table's row count, is shown as an
                // error notification and leaves the window open.
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        public void ButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }
    }
}
