/*
 * Turns a Telerik grid button column into one that can be filtered and sorted through a plain
 * TextBox. The grid calls these overrides: SetupFilterControls puts the TextBox at index 0 of the
 * filter cell, and the methods that read and write the filter value expect it there.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls
{
    public class GridButtonColumnWithFilteringSorting : GridButtonColumn
    {
        /// <summary>
        /// An auto-property, so unlike DataField and SortExpression the width is not kept in
        /// ViewState.
        /// </summary>
        public override Unit FilterControlWidth
        {
			get;
			set;
        }


        /// <summary>
        /// Kept in ViewState under "_df"; reads give an empty string until it is set.
        /// </summary>
        public string DataField
        {
			get
            {
                object colDataField = ViewState["_df"];
                return colDataField != null ? ((string)colDataField) : string.Empty;
            }
            set
            {
                ViewState["_df"] = value;
            }
        }


        public override string SortExpression
        {
            get
            {
                object colSortExpression = ViewState["_se"];
                return colSortExpression != null ? ((string)colSortExpression) : string.Empty;
            }
            set
            {
                ViewState["_se"] = value;
            }
        }


        protected override void SetupFilterControls(TableCell cell)
        {
            base.SetupFilterControls(cell);
            // Drops the base filter control at index 0 so the new TextBox takes its place.
            cell.Controls.RemoveAt(0);
            cell.Controls.AddAt(0, new TextBox { Width = FilterControlWidth });
        }


        protected override string GetFilterDataField()
        {
            return DataField;
        }


        protected override void SetCurrentFilterValueToControl(TableCell cell)
        {
            base.SetCurrentFilterValueToControl(cell);
            // An empty filter leaves the TextBox text as it is.
            if (this.CurrentFilterValue != string.Empty)
            {
                ((TextBox)cell.Controls[0]).Text = this.CurrentFilterValue;
            }
        }


        protected override string GetCurrentFilterValueFromControl(TableCell cell)
        {
            return ((TextBox)cell.Controls[0]).Text;
        }


        public override bool SupportsFiltering()
        {
            return true;
        }
    }
}
