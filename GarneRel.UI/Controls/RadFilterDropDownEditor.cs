/*
 * A RadFilter field editor that shows either one editable combo box filled from a string list or,
 * for range filters, two narrow text boxes with a delimiter between them; IsSingleValue picks the
 * layout. Settings live in ViewState and are copied from a template editor in CopySettings.
 * InitializeEditor then builds the controls, SetEditorValues loads a filter's values into them,
 * and ExtractValues reads them back in the same order, so both assume InitializeEditor already ran
 * in the same mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls
{
    public class RadFilterDropDownEditor : RadFilterDataFieldEditor
    {
        /// <summary>
        /// Only one set of controls exists per instance: the combo in single-value mode, or the two
        /// range boxes otherwise.
        /// </summary>
        private RadComboBox _combo = null;
        private RadTextBox _rangeFrom = null;
        private RadTextBox _rangeTo = null;

        protected override void CopySettings(RadFilterDataFieldEditor baseEditor)
        {
            base.CopySettings(baseEditor);

            RadFilterDropDownEditor myStyledEditor = baseEditor as RadFilterDropDownEditor;
            if (myStyledEditor != null)
            {
                // The delimiter text is always set to "AND" and is not taken from the source
                // editor.
                this.BetweenDelimeterText = "AND";
                this.DataSourceID = myStyledEditor.DataSourceID;
                this.DataTextField = myStyledEditor.DataTextField;
                this.DataValueField = myStyledEditor.DataValueField;
                // The same list object is assigned, so both editors refer to one list.
                this.values = myStyledEditor.values;
            }
        }

        public override ArrayList ExtractValues()
        {
            ArrayList arrayList = new ArrayList();
            if (this.IsSingleValue)
            {
                // Reads Text rather than the selected value, so a typed entry that matches no item
                // is returned as typed.
                arrayList.Add(_combo.Text);
            }
            else
            {
                // Range mode returns two entries in the order from, to, which SetEditorValues
                // expects.
                arrayList.Add(_rangeFrom.Text);
                arrayList.Add(_rangeTo.Text);
            }
            return arrayList;
        }

        public override void InitializeEditor(Control container)
        {
            if (this.IsSingleValue)
            {
                this._combo = new RadComboBox();
                this._combo.ID = "MyCombo";
                this._combo.DataTextField = this.DataTextField;
                this._combo.DataValueField = this.DataValueField;
                this._combo.DataSourceID = this.DataSourceID;
                this._combo.AllowCustomText = true;
                this._combo.MaxHeight = 400;
                this._combo.Width = System.Web.UI.WebControls.Unit.Pixel(200);
                // Items are rebuilt from values, one text-only item per string, e.g. ["A","B"]
                // gives two items, "A" and "B".
                this._combo.Items.Clear();
                foreach (string val in values)
                {
                    this._combo.Items.Add(new RadComboBoxItem(val));
                }
                container.Controls.Add(_combo);
            }
            else
            {
                _rangeFrom = new RadTextBox();
                this._rangeFrom.ID = "MyText";
                this._rangeFrom.Width = System.Web.UI.WebControls.Unit.Pixel(50);
                container.Controls.Add(_rangeFrom);
                // Adding in this order makes the container hold from-box, delimiter, to-box.
                this.AddBetweenDelimeterControl(container);
                this._rangeTo = new RadTextBox();
                this._rangeTo.ID = "MyText2";
                this._rangeTo.Width = System.Web.UI.WebControls.Unit.Pixel(50);
                container.Controls.Add(_rangeTo);
            }
        }

        public override void SetEditorValues(ArrayList values)
        {
            // A null first value leaves the controls as InitializeEditor built them.
            if (values[0] == null) return;

            if (this.IsSingleValue)
            {
                this._combo.Text = values[0].ToString();
            }
            else
            {
                this._rangeFrom.Text = values[0].ToString();
                // Range mode needs at least two entries in values.
                this._rangeTo.Text = values[1].ToString();
            }
        }

        public string DataTextField
        {
            // An unset key reads as an empty string, not null.
            get { return (this.ViewState["DataTextField"] as string) ?? string.Empty; }
            set { this.ViewState["DataTextField"] = value; }
        }

        public List<string> values
        {
            // Unlike the string settings, this returns null when nothing was stored.
            get { return (List<string>)this.ViewState["values"]; }
            set { this.ViewState["values"] = value; }
        }

        public string DataValueField
        {
            get { return (this.ViewState["DataValueField"] as string) ?? string.Empty; }
            set { this.ViewState["DataValueField"] = value; }
        }

        public string DataSourceID
        {
            get { return (this.ViewState["DataSourceID"] as string) ?? string.Empty; }
            set { this.ViewState["DataSourceID"] = value; }
        }
    }
}
