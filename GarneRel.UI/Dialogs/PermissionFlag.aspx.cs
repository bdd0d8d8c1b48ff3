/*
 * Dialog page that lets a user tick permission types and returns the sum of their integer values
 * to the window that opened it. Page_Load reads the starting flags and the caption from the
 * request, and on the first request only it builds the checkbox list. Each change in selection
 * recomputes the total into TextBoxPermissionFlag, and the submit button sends that text back
 * through a startup script.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Telerik.Web.UI;

using GarneRel.Core;
using System.Collections.Generic;

namespace GarneRel.UI.Dialogs
{
    public partial class PermissionFlag : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int selectedFlags = 0;
            // A missing or non-numeric value leaves selectedFlags at 0, which leaves every type
            // out of the pre-checked set.
            int.TryParse(Request["value"], out selectedFlags);
            string label = Request["label"];

            if (string.IsNullOrEmpty(label))
                label = "Permission Flag";

            // HTML-encoded because the caption comes straight from the request.
            this.LabelPermissionFlag.Text = HttpUtility.HtmlEncode(label);

            if (!this.Page.IsPostBack)
            {
                this.LoadData(selectedFlags);
            }
        }

        private void LoadData(int selectedFlags)
        {
            IList<Security.PermissionType> selectedPermissionTypes = Security.GetAllPermissionTypes(selectedFlags);

            // One checkbox per permission type. Its value is the type's integer, and it starts
            // checked when the type is in the list derived from the incoming flags.
            foreach (Security.PermissionType t in Security.GetAllPermissionTypes())
            {
                int flagValue = (int)t;
                string flagName = t.ToString();
                bool checkFlag = selectedPermissionTypes.Contains(t);
                ListItem li = new ListItem(flagName, flagValue.ToString());
                li.Selected = checkFlag;

                this.CheckBoxListFlags.Items.Add(li);
            }


        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            String csname = "Script";
            String csscript;
            csscript = "<script language='javascript'>";
            // JavaScriptStringEncode stops quotes in the text from ending the string literal, and
            // window.returnValue is what a modal-dialog opener receives.
            csscript += "window.returnValue='" + HttpUtility.JavaScriptStringEncode(this.TextBoxPermissionFlag.Text) + "';window.close();";
            csscript += "</script>";
            this.Page.ClientScript.RegisterStartupScript(typeof(String), csname, csscript);
        }
        protected void CheckBoxListFlags_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sums the integer values of the checked items, so items worth 1 and 4 give 5.
            uint selectedFlagTotal = 0;

            foreach (ListItem li in CheckBoxListFlags.Items)
            {
                if (li.Selected)
                    selectedFlagTotal += System.Convert.ToUInt32(li.Value);
            }

            this.TextBoxPermissionFlag.Text = selectedFlagTotal.ToString();
        }
    }
}
