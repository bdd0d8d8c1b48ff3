/*
 * Shows one remote tool as a dialog, for creating a new one or editing an existing one. Page_Load
 * reads the tool ID from the query string on every request, and on the first load it fills the
 * controls from the stored item. Saving checks the input first, then loads or creates the tool and
 * copies the controls into it. It saves the tool and closes the window. Failures appear as warning
 * notifications and leave the dialog open.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net;

using Microsoft.ConfigurationManagement.ManagementProvider;

using Telerik.Web.UI;

using GarneRel.Core;
using GarneRel.Core.Auxiliary;

namespace GarneRel.UI.Pages.Settings
{
    public partial class RemoteTools_AddEdit : Core.UI.BaseDialog
    {
        /// <summary>
        /// 0 means a new tool; the field does not survive postbacks, so Page_Load sets it again
        /// before the button handlers run.
        /// </summary>
        int remoteToolId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or non-numeric id leaves 0, which makes a save create a new tool.
            int.TryParse(Request.QueryString["id"], out remoteToolId);

            if (!IsPostBack)
            {
                // Controls are filled only on the first load; on postback this would overwrite
                // what the user typed.
                if (remoteToolId > 0)
                {
                    var item = Core.DAL.RemoteTool.GetItem(remoteToolId);
                    if (item != null)
                    {
                        RadTextName.Text = item.DisplayName;
                        RadTextBoxUrl.Text = item.URL;
                        WebsiteCheck.Checked = item.IsTab;
                    }
                }
            }
        }

        protected bool ValidateInput()
        {
            string toolName = RadTextName.Text;
            string urlName = RadTextBoxUrl.Text;

            // Messages are appended with no separator. With an empty URL and the website box
            // checked, the result is "URL must be specified.Invalid Url or Url can't be opened on
            // a browser tab.".
            string errorMessage = "";

            //name or url empty
            if (toolName != "")
            {
                if (urlName == "")
                    errorMessage += "URL must be specified.";
            }
            else
            {
                errorMessage += "Name must be specified.";
            }

            //url
            if (WebsiteCheck.Checked)
            {
                try
                {
                HttpWebRequest request = HttpWebRequest.Create(urlName) as HttpWebRequest;
                }
                catch
                {
                    errorMessage += "Invalid Url or Url can't be opened on a browser tab.";
                }
            }

            if (errorMessage != "")
            {
                gui.ShowNotification(errorMessage, GUI.RadAlertIconType.Warning, this.Page);
                // Returning false makes RadButtonSave_Click stop before anything is stored.
                return false;
            }

            return true;
            
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            //validate input
            if (!ValidateInput())
                return;

            //save
            try
            {
                Core.DAL.RemoteToolItem tool = null;
                if (remoteToolId > 0)
                    tool = Core.DAL.RemoteTool.GetItem(remoteToolId);
                else
                    tool = Core.DAL.RemoteTool.AddNew(RadTextName.Text, RadTextBoxUrl.Text, WebsiteCheck.Checked);     

                // Both the new and the existing tool go through the same assignments and Save.
                tool.DisplayName = RadTextName.Text;
                tool.URL = RadTextBoxUrl.Text;
                tool.IsTab = WebsiteCheck.Checked;

                tool.Save();

                // The window closes only after a successful save; any exception keeps it open and
                // shows the exception message.
                GUI.CloseRadWindow(this.Page);
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error saving External Tool entry. " + ex.Message, GUI.RadAlertIconType.Warning, this.Page);
            }
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        protected void RadComboBoxIcon_DataBound(object sender, RadComboBoxItemEventArgs e)
        {
            // "~/Images/Tools/ping.png" is shown as "ping.png"; a value with no "/" gives
            // LastIndexOf -1 and is shown whole.
            e.Item.Text = e.Item.Value.Substring(e.Item.Value.LastIndexOf("/") + 1);
        }
    }
}
