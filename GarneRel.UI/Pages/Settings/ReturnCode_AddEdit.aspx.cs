/*
 * Adds or edits a single return code, which has a numeric value, a type and a description.
 * Page_Load reads the id on every request but fills the form only on the first request. The OK
 * button rejects a missing or fractional number, then either updates the stored item or creates a
 * new one. After that it saves and closes the window.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

using Microsoft.ConfigurationManagement.ManagementProvider;

using Telerik.Web.UI;

using GarneRel.Core;
using GarneRel.Core.Auxiliary;

namespace GarneRel.UI.Pages.Settings
{
    public partial class ReturnCode_AddEdit : Core.UI.BaseDialog
    {
        /// <summary>
        /// Zero stands for a new code. TryParse leaves it at 0 when the query string has no id or a
        /// non-numeric one.
        /// </summary>
        int codeID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on postbacks too, so RadButtonOK_Click sees the same id that LoadData
            // used.
            int.TryParse(Request.QueryString["id"], out codeID);


            if (!Page.IsPostBack)
            {
                LoadData();
            }
        }

        private void LoadData()
        {
            // Lets the box accept the full Int32 range, so negative installer codes can be
            // entered.
            this.RadNumericTextBoxReturnCode.MaxValue = Int32.MaxValue;
            this.RadNumericTextBoxReturnCode.MinValue = Int32.MinValue;

            // An id that no longer matches a stored code leaves the form empty, as it would be for
            // a new code.
            if (codeID > 0)
            {
                var code = Core.DAL.ReturnCode.GetItem(codeID);
                if (code != null)
                {
                    this.RadNumericTextBoxReturnCode.Value = code.Value;
                    this.RadTextBoxType.Text = code.Type;
                    this.RadTextBoxDescription.Text = code.Description;
                }
            }
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            double? enteredValue = RadNumericTextBoxReturnCode.Value;
            // For example, an entered 3.5 fails because Math.Floor gives 3, and an empty box has
            // no value. In both cases the page shows a warning and saves nothing.
            if (!enteredValue.HasValue || enteredValue.Value != Math.Floor(enteredValue.Value))
            {
                gui.ShowNotification("- Return code must be a whole number!", GUI.RadAlertIconType.Warning, this.Page);
                return;
            }

            Core.DAL.ReturnCodeItem code = null;

            if (codeID > 0)
            {
                code = Core.DAL.ReturnCode.GetItem(codeID);
                // When the id no longer exists, code stays null and Save below throws.
                if (code != null)
                {
                    // Value is a nullable double; it is checked above to hold a whole number.
                    code.Value = int.Parse(RadNumericTextBoxReturnCode.Value.ToString());
                    code.Type = this.RadTextBoxType.Text;
                    code.Description = this.RadTextBoxDescription.Text;
                }
                
            }
            else
            {
                // For a value of 1603, ToString gives "1603", and that text is parsed back to an
                // int.
                code = Core.DAL.ReturnCode.AddNew(int.Parse(RadNumericTextBoxReturnCode.Value.ToString()), this.RadTextBoxType.Text, this.RadTextBoxDescription.Text);
            }

            // Save runs for both the updated item and the new item, and the window closes only
            // after it returns.
            code.Save();
            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Cancel closes the window without reading or saving the form.
            GUI.CloseRadWindow(this.Page);
        }
    }
}
