/*
 * Wraps a TextBox so that, as the user types, the browser appends the fixed characters of a mask.
 * Page_Load scans the mask in Filter and turns each character other than '#' into a JavaScript
 * statement that appends that character once the input reaches its position. RegisterScript then
 * emits two script functions for each control. The textbox's focus and keypress events call the
 * first function, which defers to the second. This class reads Width, CssClass, Filter and
 * Expression only in Page_Load, so they must be set before it runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace CALLEMEX.Controls
{
    public class MaskedTextBox : System.Web.UI.UserControl
    {
        /// <summary>
        /// Collects the JavaScript statements built from the mask; it starts empty for each control
        /// instance and is read by RegisterScript.
        /// </summary>
        string autoinsert = "";
        private string filter = null;
        private string expression = null;
        private string regularExpression;
        private Unit width;
        private string cssClass;
        protected TextBox TextBoxMaskedInput;
        /// <summary>
        /// Mask in which each '#' is a typed position and every other character is inserted
        /// automatically; Page_Load requires it to be set.
        /// </summary>
        public string Filter
        {
            set
            {
                this.filter = value;
            }
            get
            {
                return this.filter;
            }
        }
        /// <summary>
        /// Character class that replaces each '#' when the pattern is built; null or empty falls
        /// back to letters and digits.
        /// </summary>
        public string Expression
        {
            set
            {
                this.expression = value;
            }
            get
            {
                return this.expression;
            }
        }
        public Unit Width
        {
            set
            {
                this.width = value;
            }
            get
            {
                return this.width;
            }
        }

        public string CssClass
        {
            set
            {
                this.cssClass = value;
            }
            get
            {
                return this.cssClass;
            }
        }
        protected void Page_Init(object sender, EventArgs e)
        {

        }
        protected void Page_Load(object sender, EventArgs e)
        {
            this.TextBoxMaskedInput.CssClass = cssClass;
            this.TextBoxMaskedInput.Width = width;
            // The limit also counts the fixed characters, since they go into the same input; mask
            // "##/##" allows 5 characters.
            this.TextBoxMaskedInput.MaxLength = filter.Length;
            if (string.IsNullOrEmpty(this.expression))
                this.expression = "[0-9a-zA-Z]";
            for (int i = 0; i < this.filter.Length; i++)
            {
                // For mask "##/##" only index 2 qualifies, producing "if (control.value.length ==
                // 2) { control.value = control.value + '/'; }", so typing the second character
                // adds the slash.
                if (this.filter.Substring(i, 1) != "#")
                {
                    this.autoinsert += "  if (control.value.length == " + i + ") { control.value = control.value + '" + this.filter.Substring(i, 1) + "'; }";
                }
            }
            // With mask "##-##" and expression "[0-9]" this gives "[0-9][0-9]-[0-9][0-9]".
            this.regularExpression = this.filter.Replace("#", this.expression);
            // Must follow the loop, because the second script block copies autoinsert as it stands
            // at that moment.
            this.RegisterScript();
            this.TextBoxMaskedInput.Attributes.Add("onfocus", "Validate" + this.TextBoxMaskedInput.ClientID + "();");
            this.TextBoxMaskedInput.Attributes.Add("onkeypress", "Validate" + this.TextBoxMaskedInput.ClientID + "();");
        }
        public string Text
        {
            get
            {
                return TextBoxMaskedInput.Text;
            }
            set
            {
                TextBoxMaskedInput.Text = value;
            }
        }
        private void RegisterScript()
        {
            ClientScriptManager clientScript = this.Page.ClientScript;
            // The script blocks are keyed per control, so each instance on a page emits its own
            // ClientID and mask.
            string id = this.TextBoxMaskedInput.ClientID;
            if (!clientScript.IsClientScriptBlockRegistered(this.GetType(), "clientScriptValidate" + id))
            {
                string text = "<script type=\"Text/JavaScript\">";
                text += " function Validate" + id + "()";
                text += " {";
                // The 1 ms timeout runs the check after the current event has been handled, so the
                // typed character is already in control.value when its length is tested.
                text += "  setTimeout(\"reallyValidate" + id + "('" + id + "');\", 1);";
                text += " }";
                text += "</script>";
                clientScript.RegisterClientScriptBlock(this.GetType(), "clientScriptValidate" + id, text);
            }
            if (!clientScript.IsClientScriptBlockRegistered(this.GetType(), "clientScriptReallyValidate" + id))
            {
                string text = "<script type=\"Text/JavaScript\">";
                text += " function reallyValidate" + id + "(id)";
                text += " {";
                text += "  var control = document.getElementById(id);";
                text += this.autoinsert;
                text += " }";
                text += "</script>";
                clientScript.RegisterClientScriptBlock(this.GetType(), "clientScriptReallyValidate" + id, text);
            }
        }

    }
}
